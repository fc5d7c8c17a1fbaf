/*
 * Pairs an age id with a burn set id under an integer index.
 */
namespace TBSACalc.DAL.Models
{
    public class LookUpBurnAgeIndex
    {
        public int BurnAgeIndex { get; set; }

        public int BurnAgeId { get; set; }

        public int BurnSetId { get; set; }
    }
}
