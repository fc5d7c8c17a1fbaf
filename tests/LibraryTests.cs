using RalraVio.Xamarin.Forms.Lib.Ext;
using RalraVio.Xamarin.Forms.Lib.Ext.Example;
using StandInDevice;
using Xamarin.Forms;
using Xunit;

namespace TBSACalc.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void TheExamplesPromptEndsInAMessageForYesNoAndADismissal()
        {
            Phone.Ready();
            Phone.Start(new Application { MainPage = Example.CreatePage() });

            Assert.Contains("SHEET Shall we go on? [Yes, No]", Run.Commands("tap Tap here"));
            // No tap comes before this answer, so it answers the sheet left open by the previous
            // Commands call; device state carries across calls.
            Assert.Contains("ALERT Yes: We go on. [OK]", Run.Commands("answer Yes"));
            Assert.Contains("ALERT : We stop here. [OK]", Run.Commands("tap Tap here", "answer No"));
            Assert.Contains("ALERT Error: No answer was given. [OK]", Run.Commands("tap Tap here", "answer"));
        }

        [Fact]
        public void EachClickHandlerAddedRunsOnATap()
        {
            Phone.Ready();
            Label label = new Label { Text = "Twice" };
            int clicks = 0;
            label.AddClickHandler(() => clicks++);
            // Both handlers stay attached, so the one tap below counts 2.
            label.AddClickHandler(() => clicks++);
            Phone.Start(new Application { MainPage = new ContentPage { Content = label } });

            Run.Commands("tap Twice");

            Assert.Equal(2, clicks);
        }
    }
}
