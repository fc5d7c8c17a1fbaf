using System.IO;
using TBSACalc.Pages;
using Xamarin.Forms;
using Xunit;

namespace TBSACalc.Tests
{
    public class AppTests
    {
        [Fact]
        public void StartShowsPatientInformationInANavigationPageWithTheMenu()
        {
            string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string screen = Run.Terminal(data, "show\n");
            Directory.Delete(data, true);

            // Empty entries print their name and a trailing space, and pickers print their
            // selected item, here Years and kg.
            Assert.Equal("== PatientInfo: \nPatient Information\nPatient Age:\n[txtPatientAge] \n[pickerAgeSelection] Years\n"
                + "Weight:\n[txtPatientWeight] \n[pickerWeight] kg\n[btnNext] Next  \n", screen);
            Run.Start();
            FlyoutPage flyout = Assert.IsType<FlyoutPage>(Application.Current.MainPage);
            Assert.IsType<MenuPage>(flyout.Flyout);
            Assert.IsType<PatientInfo>(Assert.IsType<NavigationPage>(flyout.Detail).CurrentPage);
        }

        [Fact]
        public void MenuOpensAboutInAWebViewAndPatientInformationAgain()
        {
            Run.Start();
            // Each menu cell prints after a one-character selection marker and a space, so About,
            // which is unselected, follows two spaces.
            Assert.Contains("Patient Information\n  About", Run.Commands("menu"));

            string about = Run.Commands("select menuList About");

            Assert.StartsWith("== WebViewPage: About", about);
            // The web view's line holds its file URL base, and the HTML starts on the next line.
            Assert.Matches(@"\[WV\] file:///.*/\n<html>", about);
            Assert.Contains("src=\"logo.png\"", about);
            Assert.Contains("== PatientInfo", Run.Commands("menu", "select menuList Patient Information"));
        }
    }
}
