/*
 * Builds the app shell as a flyout page with a menu and a detail area, and exposes the static
 * instance so other pages can swap the detail page or close the menu.
 */
using RalraVio.Xamarin.Forms.Lib;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TBSACalc.Pages;

namespace TBSACalc
{
    public partial class App : Application
    {
        public static App Instance { get; private set; }

        /// <summary>
        /// The swipe gesture is turned off only on iOS.
        /// </summary>
        private readonly FlyoutPage MDP = new FlyoutPage() { IsGestureEnabled = Device.RuntimePlatform != Device.iOS };

        public App()
        {
            Instance = this;

            InitializeComponent();

            MDP.Flyout = new MenuPage();
            SetDetailPage<PatientInfo>();
            MainPage = MDP;
        }

        public Page DetailPage
        {
            get { return MDP.Detail; }
            // Each assigned page is wrapped in a new NavigationPage, so the getter returns that
            // wrapper rather than the page that was set.
            set { MDP.Detail = new NavigationPage(value); }
        }

        public void SetDetailPage<TPage>() where TPage : Page, new()
        {
            DetailPage = new TPage();
        }

        public void HideMenu()
        {
            MDP.IsPresented = false;
        }
    }
}
