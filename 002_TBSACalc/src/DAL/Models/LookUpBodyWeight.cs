/*
 * Describes a keyed weight band, from WeightStart to WeightEnd, with a text description, as a
 * SQLite row.
 */
using SQLite;

namespace TBSACalc.DAL.Models
{
    public class LookUpBodyWeight
    {
        [PrimaryKey]
        public int WeightId { get; set; }
        
        public double WeightStart { get; set; }

        public double WeightEnd { get; set; }

        public string Description { get; set; }
    }
}
