/*
 * Names one body area, keyed by AreaId, as a SQLite table row.
 */
using SQLite;

namespace TBSACalc.DAL.Models
{
    public class LookupBodyArea
    {
        [PrimaryKey]
        public int AreaId { get; set; }

        public string BodyArea { get; set; }
    }
}
