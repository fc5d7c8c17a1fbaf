/*
 * Checks the patient form: Next with every field filled stores age, weight and both units in
 * Application.Current.Properties and opens the paint page, typed text is cut back as it is
 * entered, an incomplete form raises an alert, and stored values survive a second run of the
 * program.
 */
using System.IO;
using Xamarin.Forms;
using Xunit;

namespace TBSACalc.Tests
{
    public class PatientInfoTests
    {
        [Fact]
        public void NextWithAFullFormSavesTheValuesAndOpensThePaintPage()
        {
            Run.Start();

            Assert.Contains("== PaintPage", Run.Patient("30", "Months", "72.5", "lbs"));

            Assert.Equal("30", Application.Current.Properties["Age"]);
            Assert.Equal("72.5", Application.Current.Properties["Weight"]);
            Assert.Equal("Months", Application.Current.Properties["AgeMetric"]);
            Assert.Equal("lbs", Application.Current.Properties["WeightMetric"]);
            // Reopening the form from the menu must show the stored values.
            string again = Run.Commands("menu", "select menuList Patient Information");
            Assert.Contains("[txtPatientAge] 30\n[pickerAgeSelection] Months\nWeight:\n[txtPatientWeight] 72.5\n[pickerWeight] lbs", again);
        }

        [Fact]
        public void AgeAndWeightAreCheckedAsTyped()
        {
            Run.Start();

            // A typed value loses its last character when that makes it invalid: "1a" keeps "1",
            // "200" keeps "20", "600" keeps "60" and "7x" keeps "7", while "72.5" is kept whole.
            string letter = Run.Commands("type txtPatientAge 1a");
            Assert.Contains("[txtPatientAge] 1\n", letter);
            Assert.Contains("ALERT Alert!: Please enter valid age. [OK]", letter);
            Assert.Contains("[txtPatientAge] 20\n", Run.Commands("type txtPatientAge 200"));
            string heavy = Run.Commands("type txtPatientWeight 600");
            Assert.Contains("[txtPatientWeight] 60\n", heavy);
            Assert.Contains("ALERT Alert!: Please enter valid weight. [OK]", heavy);
            Assert.Contains("[txtPatientWeight] 72.5\n", Run.Commands("type txtPatientWeight 72.5"));
            Assert.Contains("[txtPatientWeight] 7\n", Run.Commands("type txtPatientWeight 7x"));
        }

        [Fact]
        public void NextAsksForEveryFieldAndUnit()
        {
            Run.Start();

            string noWeight = Run.Patient("30", "Years", "", "kg");
            Assert.Contains("ALERT Message: Please complete all the fields. [Ok]", noWeight);
            Assert.DoesNotContain("== PaintPage", noWeight);
            // The picker's "---Select---" entry counts as an empty field.
            string noUnit = Run.Patient("30", "---Select---", "70", "kg");
            Assert.Contains("ALERT Message: Please complete all the fields. [Ok]", noUnit);
            Assert.DoesNotContain("== PaintPage", noUnit);
        }

        [Fact]
        public void SavedValuesComeBackAfterARestart()
        {
            string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Both runs are separate processes sharing only the random data folder, so the second
            // run can show the values only if the first one stored them there.
            Run.Terminal(data, "type txtPatientAge 18\npick pickerAgeSelection Months\ntype txtPatientWeight 30\npick pickerWeight lbs\nclick btnNext\n");

            Assert.Contains("[txtPatientAge] 18\n[pickerAgeSelection] Months\nWeight:\n[txtPatientWeight] 30\n[pickerWeight] lbs", Run.Terminal(data, "show\n"));
            Directory.Delete(data, true);
        }
    }
}
