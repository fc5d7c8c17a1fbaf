/*
 * Describes a keyed age band, from AgeStart to AgeEnd, as a SQLite table row.
 */
using SQLite;

namespace TBSACalc.DAL.Models
{
    public class LookUpBodyAge
    {
        [PrimaryKey]
        public int AgeId { get; set; }
        
        public double AgeStart { get; set; }

        public double AgeEnd { get; set; }

        public string desc { get; set; }

        /// <summary>
        /// AgeId 3, AgeStart 1 and AgeEnd 4 give "3: &lt;1 - 4&gt;"; desc is left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: <{1} - {2}>", AgeId, AgeStart, AgeEnd);
        }
    }
}
