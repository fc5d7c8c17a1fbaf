/*
 * Maps a weight id to a burn set id, keyed in SQLite by BurnWeightIndex.
 */
using SQLite;

namespace TBSACalc.DAL.Models
{
    public class LookUpBurnWeightIndex
    {
        [PrimaryKey]
        public int BurnWeightIndex { get; set; }

        public int BurnWeightId { get; set; }

        public int BurnSetId { get; set; }
    }
}
