/*
 * Collects a patient's age and weight, each with a unit, and restores earlier values from Settings
 * when the page is built. A TextChanged handler checks every keystroke. Text that fails the
 * pattern or range raises an alert and loses its last character. The Next button saves all four
 * values to Settings and pushes PaintPage. It does so only when both fields hold text and both
 * pickers have moved off the placeholder item.
 */
using System;
using System.Text.RegularExpressions;
using TBSACalc.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TBSACalc.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientInfo : ContentPage
    {
        /// <summary>
        /// Age allows digits only. Weight also allows dots, so text such as "70.5" or a lone "."
        /// matches.
        /// </summary>
        private const string NumberRegex = "^[0-9]+$";
        private const string NumberWithDot = "^[0-9.]+$";
        /// <summary>
        /// Holds only the latest regex result from whichever handler ran last, and nothing outside
        /// the handlers reads it.
        /// </summary>
        bool IsValid;
        public PatientInfo()
        {
            InitializeComponent();
            txtPatientAge.Text = Settings.Age.Value;
            txtPatientWeight.Text = Settings.Weight.Value;
            pickerAgeSelection.SelectedItem = Settings.AgeMetric.Value;
            pickerWeight.SelectedItem = Settings.WeightMetric.Value;
            // iOS gets a rounded Next button. iOS tablets also get taller pickers and entries and
            // tighter padding.
            if (Device.RuntimePlatform == Device.iOS)
            {
                btnNext.CornerRadius = 23;
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    pickerAgeSelection.HeightRequest = 55;
                    pickerWeight.HeightRequest = 55;
                    lblPatientAge.WidthRequest = 200;
                    txtPatientAge.WidthRequest = 20;
                    txtPatientAge.HeightRequest = 55;
                    txtPatientWeight.HeightRequest = 55;
                    txtPatientWeight.WidthRequest = 20;
                    infoStackLayout.Padding = new Thickness(10);
                    InfoFrame.Padding = new Thickness(5);
                }
            }
            // An empty title here sets the back button text on pages pushed from this one. This
            // page itself hides its back button.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasBackButton(this, false);
            // Handlers are attached after the saved values are restored, so filling the entries in
            // the constructor raises no alerts.
            txtPatientAge.TextChanged += TxtPatientAge_TextChanged;
            txtPatientWeight.TextChanged += TxtPatientWeight_TextChanged;
            btnNext.Clicked += BtnNext_Clicked;
        }

        private void TxtPatientWeight_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty or whitespace text skips every check, so clearing the field is allowed.
            if (!string.IsNullOrWhiteSpace(txtPatientWeight.Text))
            {
                IsValid = Regex.IsMatch(e.NewTextValue, NumberWithDot, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                if (IsValid)
                {
                    // Inside this branch the match succeeded, so the text is kept as typed.
                    txtPatientWeight.Text = IsValid ? e.NewTextValue : e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                    int weight;
                    // Text that does not parse as an int, such as "70.5", skips the range check.
                    // Whole numbers must fall in 1–500, so typing "5001" alerts and trims back to
                    // "500".
                    if (int.TryParse(txtPatientWeight.Text, out weight) && (weight <= 0 || weight > 500))
                    {
                        DisplayAlert("Alert!", "Please enter valid weight.", "OK");
                        // Assigning shorter text raises TextChanged again, so the trimmed value is
                        // validated in turn.
                        txtPatientWeight.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                    }
                }
                else
                {
                    DisplayAlert("Alert!", "Please enter valid weight.", "OK");
                    txtPatientWeight.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                }
            }
        }

        private void TxtPatientAge_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txtPatientAge.Text))
            {
                IsValid = Regex.IsMatch(e.NewTextValue, NumberRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                if (IsValid)
                {
                    txtPatientAge.Text = IsValid ? e.NewTextValue : e.NewTextValue.Remove(e.NewTextValue.Length - 1);

                    //For Age Validation
                    int age;
                    // Digits too many for an int fail like an age out of range. Age accepts whole
                    // numbers 1–130 only, with no decimals, whatever unit is picked.
                    if (!int.TryParse(txtPatientAge.Text, out age) || age <= 0 || age > 130)
                    {
                        DisplayAlert("Alert!", "Please enter valid age.", "OK");
                        // For example, "1305" exceeds 130, so the alert shows and the text drops
                        // to "130", which passes on the next TextChanged.
                        txtPatientAge.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                    }
                }
                else
                {
                    DisplayAlert("Alert!", "Please enter valid age.", "OK");
                    txtPatientAge.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                }
            }
        }

        /// <summary>
        /// The entries are range-checked per keystroke. This handler only checks that nothing is
        /// left blank or unpicked.
        /// </summary>
        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            var ageSelection = Convert.ToString(pickerAgeSelection.SelectedItem);
            var weightMetricSelection = Convert.ToString(pickerWeight.SelectedItem);
            // pickerSelectText must match the first picker item in the XAML exactly, or an unpicked
            // unit would pass as filled.
            if (!string.IsNullOrEmpty(txtPatientAge.Text) &&
                !string.IsNullOrEmpty(txtPatientWeight.Text) &&
                ageSelection != TBSAConstants.pickerSelectText &&
                weightMetricSelection != TBSAConstants.pickerSelectText)
            {
                // Values are stored as the strings shown, units included. Save persists them so
                // the constructor can restore them next time.
                Settings.Age.Value = txtPatientAge.Text;
                Settings.Weight.Value = txtPatientWeight.Text;
                Settings.AgeMetric.Value = ageSelection;
                Settings.WeightMetric.Value = weightMetricSelection;
                Settings.Save();
                Navigation.PushAsync(new PaintPage());
            }
            else
            {
                DisplayAlert("Message", "Please complete all the fields.", "Ok");
            }

        }
    }
}
