/*
 * Shows each image path from ImageManager.Files as a tappable thumbnail in a grid, four per row on
 * iOS tablets and three elsewhere. Tapping a thumbnail passes its file name, without extension, to
 * the given PaintPage's Select and pops back to that page. The calculate button pushes the results
 * page instead.
 */
using System;
using System.IO;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TBSACalc.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayBurntImages : ContentPage
    {
        public DisplayBurntImages(PaintPage paintPage)
        {
            InitializeComponent();
            btnCalculate.CornerRadius = 23;
            string[] files = ImageManager.Files;
            int filesLength = files.Length;

            for (int i = 0; i < filesLength; i++)
            {
                // Adds one 160-high row per file, more than the filled rows need; on iOS tablets
                // it also adds one 200-wide column per file.
                burntImagesDisplayGrid.RowDefinitions.Add(new RowDefinition() { Height = 160 });
                if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
                {
                    burntImagesDisplayGrid.ColumnSpacing = 2;
                    burntImagesDisplayGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 200 });
                }
            }
            burntImagesDisplayGrid.ColumnSpacing = 0;
            // column starts at -1 so the first increment puts image 0 in column 0. With three per
            // row, i = 3 wraps to row 1, column 0; on tablets, i = 4 does.
            int row = 0, column = -1;
            for (int i = 0; i < filesLength; i++)
            {
                column++;
                if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
                {
                    if (i != 0 && i % 4 == 0)
                    {
                        row++;
                        column = 0;
                    }
                }
                else if (i != 0 && i % 3 == 0)
                {
                    row++;
                    column = 0;
                }

                // These are declared inside the loop, so each tap handler captures its own file
                // name.
                string path = files[i];
                string filename = Path.GetFileNameWithoutExtension(path);
                var tgr = new TapGestureRecognizer();
                tgr.Tapped += (s, e) => {
                    paintPage.Select(filename);
                    Navigation.PopAsync();
                };
                var img = new Image() { Source = path };
                img.GestureRecognizers.Add(tgr);
                burntImagesDisplayGrid.Children.Add(img, column, row);
            }
        }

        void CalculateButtonClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new AssessmentResults());
        }
    }
}
