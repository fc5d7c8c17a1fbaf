/*
 * Extension helpers for Xamarin.Forms views and pages: tap handling and simple dialogs. Every
 * message and error overload funnels into one DisplayAlert call with a single OK button, and the
 * yes/no prompt maps an action sheet's chosen text to a nullable bool.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RalraVio.Xamarin.Forms.Lib.Ext
{
    public static class __Ext__
    {
        #region View
        public static void AddClickHandler(this View V, System.Action Handler)
        {
            // Each call adds a separate recognizer, so registering twice runs Handler twice per
            // tap.
            V.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(Handler) });
        }
        #endregion

        #region Page
        public static Task ShowMessage(this Page page, string title, string message)
        {
            return page.DisplayAlert(title, message, "OK");
        }
        public static Task ShowMessage(this Page page, string message)
        {
            // Passes an empty title.
            return page.ShowMessage("", message);
        }
        public static Task ShowError(this Page page, string message)
        {
            return page.ShowMessage("Error", message);
        }
        public static Task ShowError(this Page page, Exception ex)
        {
            return page.ShowError(ex.Message);
        }
        public static async Task<bool?> ShowYesNoPrompt(this Page page, string message)
        {
            // Null cancel and destruction leave only the Yes and No buttons.
            var Result = await page.DisplayActionSheet(message, null, null, "Yes", "No");
            switch (Result)
            {
                case "Yes":
                    return true;
                case "No":
                    return false;
                // Any result other than those two button texts gives null.
                default:
                    return null;
            }
        }
        #endregion
    }
}
