/*
 * Holds shared string constants used across the app: an image file extension, picker unit labels
 * for age in years and weight in kg, a placeholder picker entry, and the file names of six lookup
 * text files.
 */
namespace TBSACalc.Constants
{
    public class TBSAConstants
    {
        public const string burnAreaFileExtension = ".jpeg";
        public const string pickerAgeYearText = "Years";
        public const string pickerWeightKgText = "kg";
        public const string pickerSelectText = "---Select---";
        public const string lookUpAgeTextFileName = "LookupBodyAge.txt";
        public const string lookupBodyAreaTextFileName = "LookupBodyArea.txt";
        public const string lookUpBodyWeightTextFileName = "LookupBodyWeight.txt";
        public const string lookUpBurnAgeIndexTextFileName = "LookupBurnAgeIndex.txt";
        public const string lookUpBurnSetTextFileName = "LookupBurnSet.txt";
        public const string lookUpBurnWeightIndexTextFileName = "LookupBurnWeightIndex.txt";
    }
}
