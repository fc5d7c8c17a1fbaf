/*
 * Gives the burn percentage for one body area within a numbered burn set.
 */
namespace TBSACalc.DAL.Models
{
    public class LookUpBurnSet
    {
        public int BurnSetId { get; set; }
        
        public int BurnAreaId { get; set; }

        public double BurnPercent { get; set; }
    }
}
