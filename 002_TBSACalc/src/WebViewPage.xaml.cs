/*
 * Shows a caller-supplied HTML string in the page's web view, resolving relative paths against a
 * base URL that each platform supplies through the dependency service.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TBSACalc
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        public WebViewPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only: each assignment replaces the web view's whole source, and the HTML cannot be
        /// read back.
        /// </summary>
        public string HTML
        {
            set
            {
                WV.Source = new HtmlWebViewSource
                {
                    BaseUrl = DependencyService.Get<IWebViewBaseUrl>().BaseUrl, 
                    Html = value
                };
            }
        }

    }
}
