/*
 * Drives the results page through typed commands. Each test starts the app, saves burn pictures as
 * the paint page would, fills in the patient, and clicks through to the results. It then checks
 * the percentages, the e-mail report or the restart sheet. The numbers it pins are these: an area
 * that is all red gives its full share in the set, a half-red one gives half of it, and the
 * estimated TBSA is their sum.
 */
using System.IO;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace TBSACalc.Tests
{
    public class AssessmentResultsTests
    {
        /// <summary>
        /// Saves a picture for the area as the paint page would, with the given numbers of red,
        /// white and grey pixels.
        /// </summary>
        private static void Picture(string area, int red, int white, int grey = 0)
        {
            // The bitmap is one pixel tall and as wide as the three counts together, so each count
            // is exactly its number of pixels.
            using (SKBitmap bitmap = new SKBitmap(red + white + grey, 1))
            {
                bitmap.Pixels = Enumerable.Repeat(SKColors.Red, red).Concat(Enumerable.Repeat(SKColors.White, white)).Concat(Enumerable.Repeat(SKColors.Gray, grey)).ToArray();
                // The file is named after the area, which is how the results page tells the areas
                // apart.
                using (FileStream stream = File.Create(Path.Combine(Run.Images, area + ".png")))
                    bitmap.Encode(stream, SKEncodedImageFormat.Png, 100);
            }
        }

        private static string Results(string age, string ageUnit, string weight, string weightUnit)
        {
            Run.Patient(age, ageUnit, weight, weightUnit);
            string screen = Run.Commands("click btnNext", "click btnCalculate");
            // Commands prints a screen after each command, so cutting at the last == keeps only
            // the results screen.
            return screen.Substring(screen.LastIndexOf("== "));
        }

        /// <summary>
        /// Starts the app with Head Anterior burnt all over and opens the results of a 30 of 70.
        /// </summary>
        private static string HeadAnteriorResults(string ageUnit = "Years", string weightUnit = "kg")
        {
            Run.Start();
            Picture("Head Anterior", 10, 0);
            return Results("30", ageUnit, "70", weightUnit);
        }

        [Fact]
        public void PaintedAreasGiveTheirPercentagesAndTheEstimatedTBSA()
        {
            Run.Start();
            Run.Patient("30", "Years", "70", "kg");
            // Both areas are painted fully, so Head Anterior gives 3.50, Genitalia gives 1.00, and
            // the total is 4.50.
            Run.PaintAll("Head Anterior");
            Run.PaintAll("Genitalia");

            string screen = Run.Commands("click btnNext", "click btnCalculate");

            Assert.Contains("== AssessmentResults", screen);
            Assert.Contains("Selected Age: 30 Years\nWeight: 70 kg", screen);
            Assert.Contains("[txtEstimatedTBSA] 4.50", screen);
            Assert.Contains("Head Anterior\n3.50", screen);
            Assert.Contains("Genitalia\n1.00", screen);
        }

        [Theory]
        [InlineData("1", "Years", "10", "kg", "8.50")]
        [InlineData("18", "Months", "30", "lbs", "8.50")]
        [InlineData("3", "Years", "8", "kg", "9.50")]
        public void TheSetComesFromTheWeightsBracketEvenWhereTheAgesDiffers(string age, string ageUnit, string weight, string weightUnit, string percentage)
        {
            Run.Start();
            Picture("Head Anterior", 10, 0);

            // The share follows the weight: 3 years with 8 kg gives 9.50, while 1 year with 10 kg
            // and 18 months with 30 lbs both give 8.50.
            Assert.Contains($"[txtEstimatedTBSA] {percentage}", Results(age, ageUnit, weight, weightUnit));
        }

        [Fact]
        public void OnlyRedAndWhitePixelsCountAndAnUnknownAreaGivesNothing()
        {
            Run.Start();
            // Grey is left out of the count, so 3 red of 6 counted pixels burn half of Back, 6.50.
            // Elbow names no area and gives 0.00 even when it is all red.
            Picture("Back", 3, 3, 4);
            Picture("Elbow", 5, 0);

            string screen = Results("30", "Years", "70", "kg");

            Assert.Contains("Back\n6.50", screen);
            Assert.Contains("Elbow\n0.00", screen);
            Assert.Contains("[txtEstimatedTBSA] 6.50", screen);
        }

        [Fact]
        public void EMailComposesTheReportAndRemembersTheAddress()
        {
            HeadAnteriorResults();

            // The address is remembered in Application.Properties, so going back and calculating
            // again shows it already typed.
            string mail = Run.Commands("type txtCcAdress nurse@example.org", "click btnEmail");

            Assert.Contains("MAIL to: nurse@example.org\nsubject: Estimated TBSA Report", mail);
            Assert.Contains("Reported Age: 30 Years", mail);
            Assert.Contains("Reported Weight: 70 kg", mail);
            Assert.Contains("Estimated TBSA: 3.50%", mail);
            Assert.Contains("• Head Anterior: 3.50%", mail);
            Assert.Equal("nurse@example.org", Application.Current.Properties["Email"]);
            Assert.Contains("[txtCcAdress] nurse@example.org", Run.Commands("back", "click btnCalculate"));
        }

        [Fact]
        public void EMailWantsAValidAddress()
        {
            HeadAnteriorResults();

            // After type, the text txtCcAdress and a space splits into the name and an empty
            // string, so the entry is cleared. An alert with no title prints as ALERT followed by
            // a colon.
            Assert.Contains("ALERT : Please enter To address. [OK]", Run.Commands("type txtCcAdress ", "click btnEmail"));
            string invalid = Run.Commands("type txtCcAdress nurse@", "click btnEmail");
            Assert.Contains("ALERT : Please enter valid e-mail address. [OK]", invalid);
            Assert.DoesNotContain("MAIL", invalid);
        }

        [Fact]
        public void RestartWithYesStartsANewRecord()
        {
            // Months and lbs are used so that the new record can be seen to keep the chosen units
            // while the numbers are cleared.
            HeadAnteriorResults("Months", "lbs");

            Assert.Contains("SHEET Do you want to proceed with a new record? [Yes, No]", Run.Commands("click btnFinish"));
            string screen = Run.Commands("answer Yes");

            Assert.StartsWith("== PatientInfo", screen);
            Assert.Contains("[txtPatientAge] \n[pickerAgeSelection] Months\nWeight:\n[txtPatientWeight] \n[pickerWeight] lbs", screen);
            // Starting a new record removes every saved picture.
            Assert.Empty(Directory.GetFiles(Run.Images));
        }

        [Fact]
        public void RestartWithNoOrADismissalKeepsTheRecord()
        {
            HeadAnteriorResults();

            Assert.StartsWith("== AssessmentResults", Run.Commands("click btnFinish", "answer No").Split('\n').Last(line => line.StartsWith("== ")));
            // A bare answer passes an empty argument, which dismisses the sheet with its cancel
            // result, so the record stays just as it does after No.
            Assert.StartsWith("== AssessmentResults", Run.Commands("click btnFinish", "answer").Split('\n').Last(line => line.StartsWith("== ")));
            Assert.Single(Directory.GetFiles(Run.Images));
            // The record's age is kept in the properties as the typed text.
            Assert.Equal("30", Application.Current.Properties["Age"]);
        }
    }
}
