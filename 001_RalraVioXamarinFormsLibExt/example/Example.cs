// The library's example on the stand-in device: tap the label, then answer the sheet.
using System;
using RalraVio.Xamarin.Forms.Lib.Ext;
using StandInDevice;
using Xamarin.Forms;

namespace RalraVio.Xamarin.Forms.Lib.Ext.Example
{
    public static class Example
    {
        public static int Main()
        {
            // Ready comes first so that the platform services and the dialog queue exist before
            // the Application and its page are made.
            Phone.Ready();
            Phone.Start(new Application { MainPage = CreatePage() });
            // The exit code comes from Run: 0 when the input ends, 1 when an exception escapes the
            // app.
            return Phone.Run(Console.In);
        }

        public static ContentPage CreatePage()
        {
            ContentPage page = new ContentPage { Title = "Example" };
            Label label = new Label { Text = "Tap here" };
            label.AddClickHandler(async () =>
            {
                bool? answer = await page.ShowYesNoPrompt("Shall we go on?");
                // The answer is a nullable bool, so a null that is neither true nor false falls
                // through to the error branch.
                if (answer == true) await page.ShowMessage("Yes", "We go on.");
                else if (answer == false) await page.ShowMessage("We stop here.");
                else await page.ShowError(new InvalidOperationException("No answer was given."));
            });
            page.Content = label;
            return page;
        }
    }
}
