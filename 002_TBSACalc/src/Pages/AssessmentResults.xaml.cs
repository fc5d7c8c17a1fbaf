/*
 * Builds the burn assessment results screen. For each stored image, it finds the fraction of burnt
 * to unburnt pixels, multiplies that by a value looked up in SQLite for the patient's age, weight
 * and area, and keeps the product per area in PercentageByArea. The constructor fills that map
 * before BindBurnAreasDataToGrid reads it, so the grid rows and the summed total in
 * txtEstimatedTBSA both come from the same numbers. The email handler turns that map and total
 * into a plain-text report. The finish handler clears stored images and settings before going back
 * to patient entry.
 */
using RalraVio.Xamarin.Forms.Lib.Ext;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using TBSACalc.Constants;
using TBSACalc.CustomImpletations;
using TBSACalc.SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TBSACalc.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AssessmentResults
	{
		private readonly SqlLiteHelper sqlLiteHelperObj = new SqlLiteHelper();
		/// <summary>
		/// Maps each area name to its weighted burn value. Because it is written by indexer, two
		/// files with the same name keep only the later value.
		/// </summary>
		private readonly Dictionary<string, double> PercentageByArea = new Dictionary<string, double>();

		public AssessmentResults()
		{
			this.InitializeComponent();

			// Pre-fills the last address that was emailed successfully, as saved by
			// BtnEmail_Clicked.
			this.txtCcAdress.Text = Settings.Email.Value;

			if (Device.RuntimePlatform == Device.iOS)
			{
				this.btnEmail.CornerRadius = 23;
				this.btnFinish.CornerRadius = 23;
				// Runs on every iOS device. The tablet branch below then overrides some of these
				// sizes, so the two must stay in this order.
				this.SizeAllocationForIPod();

				if (Device.Idiom == TargetIdiom.Tablet)
				{
					this.stckAgeLayout.Padding = new Thickness(25, 30, 0, 0);
					this.stckAgeLayout.Spacing = 80;
					this.stckAgeLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
					this.stckAgeLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
					this.lblEstimatedTBSA.HorizontalOptions = LayoutOptions.End;
					this.stckBottomLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
					this.stckEmailLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
					this.lblTo.HorizontalOptions = LayoutOptions.End;
					this.lblTo.WidthRequest = 35;
					this.txtCcAdress.WidthRequest = 620;
					this.txtCcAdress.HorizontalOptions = LayoutOptions.FillAndExpand;
					this.btnEmail.WidthRequest = 300;
					this.btnFinish.WidthRequest = 300;
					this.burntAreaFrame.Margin = new Thickness(40, 0, 40, 0);
				}
			}
			
			// Appends to the label text set in XAML rather than replacing it.
			this.lblSelectedAge.Text += Settings.FormattedAge;
			this.lblSelectedWeight.Text += Settings.FormattedWeight;

			foreach (string file in ImageManager.Files)
			{
				// A pixel fraction from 0 to 1. For example, 0.3 times a table value of 9 stores
				// 2.7 for that area.
				float burnPercentage = GetBurnPercentage(file);
				// The file name without its extension is the area key used for the database
				// lookup. A file named X.png gives "X".
				string area = Path.GetFileNameWithoutExtension(file);
				double burntAreaPercentageTableValue = GetBurntAreaPercentageTableValue(area);
				PercentageByArea[area] = burnPercentage * burntAreaPercentageTableValue;
			}

			// Must run after the loop, because it reads PercentageByArea for both the rows and the
			// total.
			this.BindBurnAreasDataToGrid();
			this.btnFinish.Clicked += this.BtnFinish_Clicked;
			this.btnEmail.Clicked += this.BtnEmail_Clicked;
		}

		private void SizeAllocationForIPod()
		{
			this.mainLayout.Padding = new Thickness(5, 15, 0, 20);
			this.stckAgeLayout.Padding = new Thickness(15, 10, 15, 5);
			this.stckAgeLayout.HeightRequest = 50;
			this.lblTo.WidthRequest = 100;
			this.lblEstimatedTBSA.HorizontalOptions = LayoutOptions.StartAndExpand;
			this.lblEstimatedTBSA.WidthRequest = 200;
			this.txtCcAdress.WidthRequest = 245;
			this.stckEmailLayout.Padding = new Thickness(5, 5, 20, 5);
			this.stckEmailLayout.HorizontalOptions = LayoutOptions.StartAndExpand;
			this.btnEmail.HorizontalOptions = LayoutOptions.Start;
			this.btnEmail.WidthRequest = 130;
			this.btnFinish.HorizontalOptions = LayoutOptions.End;
			this.btnFinish.WidthRequest = 130;
		}

		private async void BtnFinish_Clicked(object sender, EventArgs e)
		{
			bool? result = await this.ShowYesNoPrompt("Do you want to proceed with a new record?");
			// The prompt returns a nullable bool, so only an explicit yes continues. A no or a
			// null answer leaves everything as it is.
			if (result == true)
			{
				// Deletes the stored images and resets the settings before navigating, so the next
				// assessment starts empty.
				ImageManager.DeleteAll();
				Settings.Reset();
				App.Instance.SetDetailPage<PatientInfo>();
			}
		}

		private async void BtnEmail_Clicked(object sender, EventArgs e)
		{
			string toEntryText = this.txtCcAdress.Text;

			// Checks for empty text first, so the regex never runs on a null string.
			if (string.IsNullOrEmpty(toEntryText))
			{
				await this.ShowMessage("Please enter To address.");
				return;
			}
			if (!Regex.IsMatch(this.txtCcAdress.Text, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
			{
				await this.ShowMessage("Please enter valid e-mail address.");
				return;
			}

			// Entries is a lazy iterator, and string.Join runs it here, reading the current label
			// text and map at send time.
			string body = string.Join(Environment.NewLine, Entries());
			try
			{
				await Xamarin.Essentials.Email.ComposeAsync("Estimated TBSA Report", body, new string[] { toEntryText });
			}
			catch (Exception ex)
			{
				// A device without a mail client throws here; the address is then not saved.
				await this.ShowError(ex);
				return;
			}
			// Stored only after the mail composer opens without throwing, so the constructor
			// pre-fills this address next time.
			Settings.Email.Value = toEntryText;
			Settings.Save();
		}

		private IEnumerable<string> Entries()
		{
			yield return "Hi,";
			yield return "";
			yield return "Following is the Burn estimation from easyTBSA Application:";
			yield return "";
			yield return Entry("Reported Age", Settings.FormattedAge);
			yield return Entry("Reported Weight", Settings.FormattedWeight);
			// Reuses the text already formatted with N2 by BindBurnAreasDataToGrid instead of
			// summing the values again.
			yield return Entry("Estimated TBSA", this.txtEstimatedTBSA.Text + "%");
			yield return "";
			yield return "--------------------------------------------------------------";
			yield return "";

			foreach (KeyValuePair<string, double> item in PercentageByArea)
				yield return $"  • {item.Key}: {item.Value:N2}%";

			yield return "";
			yield return "------------------------ End of report -----------------------";
			yield return "";
			yield return "Thanks.";
			
			string Entry(string key, string value) => $"{key}: {value}";
		}

		private void BindBurnAreasDataToGrid()
		{
			Label createLabel(string text) => new Label
			{
				Text = text,
				FontSize = 18,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};

			this.txtEstimatedTBSA.HorizontalTextAlignment = TextAlignment.Center;
			// The estimated total is the plain sum of the per-area products. For example, 2.7 and
			// 4.5 give "7.20".
			this.txtEstimatedTBSA.Text = $"{PercentageByArea.Values.Sum():N2}";
			
			// On iOS phones only, the total row's controls are placed into the grid's columns from
			// code.
			if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone)
			{
				this.burnEstimatedTBSAGrid.Children.Add(this.lblEstimatedTBSA, 0, 0);
				Grid.SetColumnSpan(this.lblEstimatedTBSA, 3);
				this.txtEstimatedTBSA.WidthRequest = 150;
				this.burnEstimatedTBSAGrid.Children.Add(this.txtEstimatedTBSA, 3, 0);
				this.burnEstimatedTBSAGrid.Children.Add(this.lblPercentage, 4, 0);
			}

			int burnAreaSelected = PercentageByArea.Count;
			if (burnAreaSelected > 0)
			{
				for (int i = 0; i < burnAreaSelected; i++)
				{
					// Adds one row per area. Row 0 holds the headers and the areas fill rows 1 to
					// Count.
					this.burnAreasDisplayGrid.RowDefinitions.Add(new RowDefinition());
				}
				Label lblAreaTitle = new Label
				{
					Text = "Area of burn",
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.Center,
					FontSize = 18,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold
				};
				this.burnAreasDisplayGrid.Children.Add(lblAreaTitle, 0, 0);
				Grid.SetColumnSpan(lblAreaTitle, 2);

				Label lblPercentageTitle = new Label
				{
					Text = "%",
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.Center,
					FontSize = 18,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold
				};
				this.burnAreasDisplayGrid.Children.Add(lblPercentageTitle, 2, 0);
				int row = 1;
				
				foreach (KeyValuePair<string, double> item in PercentageByArea)
				{
					Label lblArea = createLabel(item.Key);
					Grid.SetColumnSpan(lblArea, 2);
					this.burnAreasDisplayGrid.Children.Add(lblArea, 0, row);
					Label lblAreaPercentage = createLabel($"{item.Value:N2}");
					// The post-increment moves each area one row down after placing its percentage
					// in column 2.
					this.burnAreasDisplayGrid.Children.Add(lblAreaPercentage, 2, row++);
				}
			}
		}

		private double GetBurntAreaPercentageTableValue(string area)
		{
			string enterAgeMetricValue = Settings.AgeMetric.Value;
			string enterWeightMetricValue = Settings.WeightMetric.Value;
			string enterPatientAge = Settings.Age.Value;
			string enterPatientWeight = Settings.Weight.Value;
			// Any age unit other than the year picker text is divided by 12 before the lookup, so
			// an entry of 18 becomes 1.5.
			int ageId = this.sqlLiteHelperObj.GetAgeId(enterAgeMetricValue == TBSAConstants.pickerAgeYearText ? Convert.ToDouble(enterPatientAge) : (Convert.ToDouble(enterPatientAge) / 12));
			// Any weight unit other than kilograms is divided by 2.2, so 22 becomes 10 before the
			// lookup.
			int weightId = this.sqlLiteHelperObj.GetWeightId(enterWeightMetricValue == TBSAConstants.pickerWeightKgText ? Convert.ToDouble(enterPatientWeight) : Convert.ToDouble(enterPatientWeight) / 2.2);
			int burnSetIdFromAge = this.sqlLiteHelperObj.GetBurnSetIdFromAgeIndex(ageId);
			int burnSetIdFromWeight = this.sqlLiteHelperObj.GetBurnSetIdFromWeightIndex(weightId);
			// When the age-based and weight-based set ids disagree, the weight-based one is used.
			int finalBurnSetId = burnSetIdFromAge == burnSetIdFromWeight ? burnSetIdFromAge : burnSetIdFromWeight;
			int burnAreaId = this.sqlLiteHelperObj.GetBurntAreaId(area);
			//get the burn area value based on selected age, weight and burn area from database
			return this.sqlLiteHelperObj.GetBurntAreaPercentageValue(burnAreaId, finalBurnSetId);
		}

		private static float GetBurnPercentage(SKBitmap bitmap)
		{
			SKColor[] pixels = bitmap.Pixels;
			int unburnt = 0;
			int burnt = 0;
			
			foreach (SKColor color in pixels)
			{
				// Only pixels with full red are counted. Pure red (255,0,0) counts as burnt and
				// white (255,255,255) as unburnt, while every other colour is ignored.
				if (color.Red == byte.MaxValue)
				{
					if (color.Blue == 0 && color.Green == 0)
						++burnt;
					else if (color.Blue == byte.MaxValue && color.Green == byte.MaxValue)
						++unburnt;
				}
			}
			int total = burnt + unburnt;

			// Returns burnt over counted pixels, so 30 red and 70 white give 0.3. An image with no
			// red or white pixels gives 0 instead of dividing by zero.
			return total != 0 ? (float)burnt / total : 0.0f;
		}

		private static float GetBurnPercentage(string filePath)
		{
			// Decodes the file from disk, and the using block disposes of the native bitmap once
			// the fraction is computed.
			using (SKBitmap bitmap = SKBitmap.Decode(filePath))
				return GetBurnPercentage(bitmap);
		}
	}
}
