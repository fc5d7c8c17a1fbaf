using SQLite;

namespace TBSACalc.DAL.Models
{
    public class BurnPercentageCalculation
    {

        /// <summary>
        /// AutoIncrement lets the database assign RowId on insert, so a new row can leave it at
        /// zero.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId {get; set;}

        public string HeadAnterior { get; set; }

        public string HeadPosterior { get; set; }

        public string NeckAnterior { get; set; }

        public string NeckPosterior { get; set; }

        public string RightHandAnterior { get; set; }

        public string RightHandPosterior { get; set; }

        public string LeftHandAnterior { get; set; }

        public string LeftHandPosterior { get; set; }

        public string RightUpperArmAnterior { get; set; }

        public string RightUpperArmPosterior { get; set; }

        public string RightLowerArmAnterior { get; set; }

        public string RightLowerArmPosterior { get; set; }

        /// <summary>
        /// Unlike the right arm, the left arm has one anterior and posterior pair, not separate
        /// upper and lower parts.
        /// </summary>
        public string LeftArmAnterior { get; set; }

        public string LeftArmPosterior { get; set; }

        /// <summary>
        /// ChestOrAbdomen, Back, Genitalia and Buttocks each hold one value, with no anterior or
        /// posterior split.
        /// </summary>
        public string ChestOrAbdomen { get; set; }

        public string Back { get; set; }

        public string Genitalia { get; set; }

        public string Buttocks { get; set; }

        public string LeftThighAnterior { get; set; }

        public string LeftThighPosterior { get; set; }

        public string LeftLowerLegAnterior { get; set; }

        public string LeftLowerLegPosterior { get; set; }

        public string RightThighAnterior { get; set; }

        public string RightThighPosterior { get; set; }

        public string RightLowerLegAnterior { get; set; }

        public string RightLowerLegPosterior { get; set; }

        public string RightFootAnterior { get; set; }

        public string RightFootPosterior { get; set; }

        public string LeftFootAnterior { get; set; }

        public string LeftFootPosterior { get; set; }
        
    }
}
