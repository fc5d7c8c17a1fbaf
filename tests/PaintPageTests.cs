/*
 * Drives the paint page through Run: a test starts from an emptied data folder, fills in the
 * patient form, selects an area in LV, draws strokes in the canvas units printed on screen, then
 * checks the saved PNG and the printed list. Pixel checks fit a 120 by 160 picture, so a quarter
 * of the width is x 30 and a quarter to a half of the height is rows 40 to 80.
 */
using System.IO;
using SkiaSharp;
using Xunit;

namespace TBSACalc.Tests
{
    public class PaintPageTests
    {
        /// <summary>
        /// Each area is saved as a PNG named after it, so "Neck Anterior" maps to "Neck
        /// Anterior.png".
        /// </summary>
        private static string Picture(string area) => Path.Combine(Run.Images, area + ".png");

        /// <summary>
        /// Starts the app, opens the paint page and selects the area; gives the canvas' size.
        /// </summary>
        private static (double Width, double Height) Select(string area)
        {
            Run.Start();
            Run.Patient("30", "Years", "70", "kg");
            return Run.Canvas(Run.Commands($"select LV {area}"));
        }

        [Fact]
        public void APaintedAreaIsSavedCountedListedAndPaintedAgain()
        {
            (double width, double height) = Select("Neck Anterior");

            Run.Commands(Run.Stroke(1, width / 4, height / 4, width / 4, height / 2));
            string saved = Run.Commands("click btnSave");

            Assert.Contains("ALERT : Saved successfully [OK]", saved);
            // The count out of 32 and the entry turning red (#FFFF0000), with ">" marking the
            // selected one, show that the save was recorded.
            Assert.Contains("1 of 32 images painted.", saved);
            Assert.Contains("> Neck Anterior #FFFF0000", saved);
            using (SKBitmap bitmap = SKBitmap.Decode(Picture("Neck Anterior")))
            {
                Assert.Equal(SKColors.Red, bitmap.GetPixel(30, 60));
                Assert.Equal(SKColors.White, bitmap.GetPixel(100, 150));
            }
            string images = Run.Commands("click btnNext");
            Assert.Contains("== DisplayBurntImages", images);
            Assert.Contains("Neck Anterior.png", images);
            // Returning by tapping the thumbnail must reopen the paint page with the saved colour;
            // only the text after the last "== " header, the page shown last, is checked.
            string again = Run.Commands("select LV Head Anterior", "click btnNext", "tap Neck Anterior");
            string last = again.Substring(again.LastIndexOf("== "));
            Assert.StartsWith("== PaintPage", last);
            Assert.Contains("> Neck Anterior #FFFF0000", last);
        }

        [Fact]
        public void StrokesSavedByNextStayWhenPaintingOnAfterBack()
        {
            (double width, double height) = Select("Neck Anterior");

            // Strokes at an eighth, a half and seven eighths of the height land on rows 20, 80 and
            // 140; they are saved by Save, by Next, and by Save after Back, and all three must be
            // in the file.
            Run.Commands(Run.Stroke(1, width / 4, height / 8, width / 2, height / 8));
            Run.Commands("click btnSave");
            Run.Commands(Run.Stroke(1, width / 4, height / 2, width / 2, height / 2));
            Run.Commands("click btnNext", "back");
            Run.Commands(Run.Stroke(1, width / 4, 7 * height / 8, width / 2, 7 * height / 8));
            Run.Commands("click btnSave");

            using (SKBitmap bitmap = SKBitmap.Decode(Picture("Neck Anterior")))
            {
                Assert.Equal(SKColors.Red, bitmap.GetPixel(40, 20));
                Assert.Equal(SKColors.Red, bitmap.GetPixel(40, 80));
                Assert.Equal(SKColors.Red, bitmap.GetPixel(40, 140));
            }
        }

        [Fact]
        public void RefineBlanksTheOutlineAndNothingBesideIt()
        {
            Run.Start();
            Run.Patient("30", "Years", "70", "kg");
            // Writes a white 120 by 160 picture with a black line down column 60 as Back's file,
            // so the outline exists before Back is selected.
            using (SKBitmap outline = new SKBitmap(120, 160))
            using (FileStream file = File.Create(Picture("Back")))
            {
                outline.Erase(SKColors.White);
                for (int y = 0; y < 160; y++) outline.SetPixel(60, y, SKColors.Black);
                outline.Encode(file, SKEncodedImageFormat.Png, 100);
            }
            (double width, double height) = Run.Canvas(Run.Commands("select LV Back"));

            Run.Commands(Run.Stroke(1, width / 4, height / 4, width / 4, height / 2));
            Run.Commands("click btnRefine");

            using (SKBitmap bitmap = SKBitmap.Decode(Picture("Back")))
            {
                // The outline pixel ends transparent, its neighbour in column 61 stays white, and
                // the stroke at x 30 stays red.
                Assert.Equal(0, bitmap.GetPixel(60, 10).Alpha);
                Assert.Equal(SKColors.White, bitmap.GetPixel(61, 10));
                Assert.Equal(SKColors.Red, bitmap.GetPixel(30, 60));
            }
        }

        [Fact]
        public void ACancelledStrokeLeavesNothing()
        {
            (double width, double height) = Select("Back");

            // A stroke ending in Cancelled instead of Released must not count, so Save writes no
            // file and the start note stays.
            Run.Commands(Run.Stroke(1, width / 4, height / 4, width / 2, height / 2, "Cancelled"));
            string screen = Run.Commands("click btnSave");

            Assert.False(File.Exists(Picture("Back")));
            Assert.Contains("Note: Select body part on left to paint.", screen);
        }

        [Fact]
        public void SelectingAnotherAreaSavesTheStrokes()
        {
            (double width, double height) = Select("Back");

            Run.Commands(Run.Stroke(1, width / 4, height / 4, width / 2, height / 2));
            string screen = Run.Commands("select LV Buttocks");

            Assert.True(File.Exists(Picture("Back")));
            // Two spaces instead of ">" mean Back is no longer selected, yet it is listed red.
            Assert.Contains("  Back #FFFF0000", screen);
            Assert.Contains("1 of 32 images painted.", screen);
        }

        [Fact]
        public void ResetClearDeletesThePictureAndUncountsTheArea()
        {
            Run.Start();
            Run.Patient("30", "Years", "70", "kg");
            // PaintAll draws 11 full-width strokes 15 rows apart, from row 5 to row 155, and
            // Refine then writes the file.
            Run.PaintAll("Genitalia");
            Run.Commands("click btnRefine");
            Assert.True(File.Exists(Picture("Genitalia")));

            string screen = Run.Commands("click btnClearReset");

            Assert.False(File.Exists(Picture("Genitalia")));
            // After the reset the entry is black (#FF000000) again and Next is disabled.
            Assert.Contains("> Genitalia #FF000000", screen);
            Assert.Contains("Note: Select body part on left to paint.", screen);
            Assert.Contains("[btnNext] Next (disabled)", screen);
        }
    }
}
