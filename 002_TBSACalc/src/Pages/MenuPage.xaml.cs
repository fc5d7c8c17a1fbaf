/*
 * Switches the detail of the app's flyout to match the tapped menu text: Patient Information sets
 * a PatientInfo page, and About reads the About.html resource into a WebViewPage. The menu is
 * hidden after every tap, even one whose text matches neither case.
 */
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TBSACalc.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        public MenuPage()
        {
            InitializeComponent();
        }

        private void MenuList_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // An item that is not a string becomes null and matches no case.
            switch (e.Item as string)
            {
                case "Patient Information":
                    App.Instance.SetDetailPage<PatientInfo>();
                    break;
                case "About":
                    using (StreamReader reader = new StreamReader(Global.GetResourceStream("About.html")))
                        App.Instance.DetailPage = new WebViewPage { Title = "About", HTML = reader.ReadToEnd() };
                    break;
            }
            App.Instance.HideMenu();
        }
    }
}
