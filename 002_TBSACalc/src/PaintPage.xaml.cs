/*
 * Lets the user paint burn marks over body-part outline images and keeps track of which of the
 * fixed parts have a saved painting. Picking a row in the list stores any pending strokes of the
 * previous part, then loads that part's saved image or its bundled bitmap as OriginalBitmap.
 * Touches build paths in bitmap coordinates, and RefreshDrawing redraws OriginalBitmap plus all
 * paths into Bitmap for the canvas. Refining erases paint lying on the outline colours and saves
 * the result through ImageManager. PaintedAreas feeds the row colours, the counter label and the
 * Next button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using RalraVio.Xamarin.Forms.Lib.Ext;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace TBSACalc
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    public partial class PaintPage : ContentPage
    {
        /// <summary>
        /// Row item for the list. Only TextColor raises PropertyChanged, so a row can be recoloured
        /// after creation, while Name is set once when the row is built.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            private Color _TextColor;
            public string Name { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;

            public Color TextColor
            {
                get {
                    return _TextColor; 
                }
                set {
                    _TextColor = value;
                    OnPropertyChanged(nameof(TextColor));
                }
            }

            private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// Fixed colours for the list rows, the counter label and the Next button, applied by the
        /// constructor, UpdateStatistics and the button handlers.
        /// </summary>
        private static class Colors
        {
            public static readonly Color Painted = Color.Red;
            public static readonly Color NotPainted = Color.Black;
            public static readonly Color ValidStat = Color.Red;
            public static readonly Color InvalidStat = Color.FromHex("#21479e");
            public static readonly Color EnabledButton = Color.FromHex("#1175cd");
            public static readonly Color DisabledButton = Color.FromHex("#5ab2ff");
        }

        /// <summary>
        /// Fixed order of the list rows, 32 entries. Each name is also the key for the saved image,
        /// the bundled resource and PaintedAreas.
        /// </summary>
        private static readonly string[] Areas = new string[]
        {
            "Head Anterior",
            "Head Posterior",
            "Neck Anterior",
            "Neck Posterior",
            "Right Hand Palmar",
            "Right Hand Dorsum",
            "Left Hand Palmar",
            "Left Hand Dorsum",
            "Right Upper Arm Anterior",
            "Right Upper Arm Posterior",
            "Right Lower Arm Anterior",
            "Right Lower Arm Posterior",
            "Left Upper Arm Anterior",
            "Left Upper Arm Posterior",
            "Left Lower Arm Anterior",
            "Left Lower Arm Posterior",
            "Chest abdomen",
            "Back",
            "Genitalia",
            "Buttocks",
            "Left Thigh Anterior",
            "Left Thigh Posterior",
            "Left Lower Leg Anterior",
            "Left Lower Leg Posterior",
            "Right Thigh Anterior",
            "Right Thigh Posterior",
            "Right Lower Leg Anterior",
            "Right Lower Leg Posterior",
            "Right Foot Dorsum",
            "Right Foot Plantar",
            "Left Foot Dorsum",
            "Left Foot Plantar"
        };

        /// <summary>
        /// Stroke width is measured in bitmap pixels because the paths are built in bitmap
        /// coordinates, not view coordinates.
        /// </summary>
        private static readonly SKPaint Paint = new SKPaint
        {
            StrokeWidth = 20f,
            Color = SKColors.Red,

            Style = SKPaintStyle.Stroke,
            StrokeCap = SKStrokeCap.Round,
            StrokeJoin = SKStrokeJoin.Round
        };

        /// <summary>
        /// Names of parts that have a saved image. It is seeded from the saved files in the
        /// constructor and changed only when an image is saved or deleted.
        /// </summary>
        private readonly HashSet<string> PaintedAreas = new HashSet<string>();

        /// <summary>
        /// Maps each touch id to its path while that finger is down, so several fingers can draw
        /// separate strokes at once.
        /// </summary>
        private readonly Dictionary<long, SKPath> DrawingPathById = new Dictionary<long, SKPath>();
        /// <summary>
        /// Every stroke of the current part, in drawing order, including finished ones whose id has
        /// left DrawingPathById.
        /// </summary>
        private readonly List<SKPath> DrawingPaths = new List<SKPath>();

        private SKBitmap Bitmap;
        private SKBitmap OriginalBitmap;

        /// <summary>
        /// Item that was selected before the current selection change, so its pending strokes can
        /// be stored before a new part is loaded.
        /// </summary>
        private ViewModel Prev;

        private readonly List<ViewModel> VMs;

        public PaintPage()
        {
            InitializeComponent();

            // A file name without its extension, such as "Back" from a "Back.<ext>" file, marks
            // that part as painted.
            foreach (string filePath in ImageManager.Files)
            {
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                this.PaintedAreas.Add(fileName);
            }

            this.LV.ItemsSource = (this.VMs = Areas.Select(s => new ViewModel { Name = s, TextColor = this.PaintedAreas.Contains(s) ? Colors.Painted : Colors.NotPainted }).ToList());
            this.UpdateStatistics();
        }

        public void Select(string area)
        {
            // Gives a null selection when no row has that name.
            this.LV.SelectedItem = this.VMs.FirstOrDefault(vm => vm.Name == area);
        }

        private ViewModel Selected => this.LV.SelectedItem as ViewModel;

        private static SKBitmap LoadBitmapFromResource(string name)
        {
            // For "Head Anterior" this opens "Media.Head Anterior.bmp". Both streams are disposed
            // once decoding returns.
            using (Stream stream = Global.GetResourceStream("Media." + name + ".bmp"))
            using (SKManagedStream skStream = new SKManagedStream(stream))
            {
                return SKBitmap.Decode(skStream);
            }
        }

        private static bool IsBlack(SKColor color)
        {
            return IsBlack(color.Red, color.Green, color.Blue);
        }

        /// <summary>
        /// True only for exact grey levels where all three channels are equal, so it gives the same
        /// answer whatever the byte order of the channels.
        /// </summary>
        private static bool IsBlack(byte R, byte G, byte B)
        {
            return
                // 0 0 0
                (R == 0 && G == 0 && B == 0)
                // 105 105 105
                || (R == 105 && G == 105 && B == 105)
                // 128 128 128
                || (R == 128 && G == 128 && B == 128)
                // 169 169 169
                || (R == 169 && G == 169 && B == 169)
                // 192 192 192
                || (R == 192 && G == 192 && B == 192);
        }

        private void RefreshDrawing()
        {
            // Nothing to draw before a part has been selected.
            if (OriginalBitmap == null)
            { return; }

            this.Bitmap?.Dispose();
            // Bitmap is rebuilt from the untouched base each time, so removing a path from
            // DrawingPaths also removes it from the picture.
            this.Bitmap = this.OriginalBitmap.Copy();

            using (SKCanvas canvas = new SKCanvas(this.Bitmap))
            {
                foreach (SKPath path in this.DrawingPaths)
                {
                    canvas.DrawPath(path, Paint);
                }
            }

            this.CV.InvalidateSurface();
        }

        private void Refine()
        {
            Refine(this.Bitmap, this.OriginalBitmap);
        }

        /// <summary>
        /// Assumes both bitmaps have the same size and 4 bytes per pixel, since one counter walks
        /// both buffers. Outline pixels are read from src, so a stroke crossing the outline has its
        /// pixels there reset in dst.
        /// </summary>
        private static unsafe void Refine(SKBitmap dst, SKBitmap src)
        {
            int width = dst.Width;
            int height = dst.Height;
            int pixels = width * height;

            byte* srcp = (byte*)src.GetPixels().ToPointer();
            byte* dstp = (byte*)dst.GetPixels().ToPointer();

            for (int i = 0; i < pixels; i++)
            {
                // Bytes 0 to 2 are read as the colour. The alpha byte is not tested.
                if (IsBlack(*srcp, *(srcp + 1), *(srcp + 2)))
                {
                    *dstp = *(dstp + 1) = *(dstp + 2) = *(dstp + 3) = 0x00;
                }

                srcp += 4;
                dstp += 4;
            }
        }

        private void ClearDrawings()
        {
            this.DrawingPaths.Clear();
            this.DrawingPathById.Clear();
        }

        /// <summary>
        /// Does nothing without a selection or strokes, so switching parts or pressing a button
        /// without painting saves nothing.
        /// </summary>
        private void ApplyRefining(ViewModel vm, bool redraw)
        {
            if (vm == null)
            { return; }

            if (!this.DrawingPaths.Any())
            { return; }

            string name = vm.Name;

            // Refine must run before ClearDrawings because it works on Bitmap, which still holds
            // the strokes drawn over the base.
            this.Refine();
            this.ClearDrawings();

            ImageManager.SaveImage(name, this.Bitmap);
            this.PaintedAreas.Add(name);
            vm.TextColor = Colors.Painted;
            this.UpdateStatistics();

            if (redraw)
            {
                // The refined picture becomes the new base, and RefreshDrawing then copies it back
                // into Bitmap with no paths left. Without redraw, the base is replaced by the next
                // load anyway.
                this.OriginalBitmap = this.Bitmap.Copy();
                this.RefreshDrawing();
            }
        }

        private void UpdateStatistics()
        {
            int painted = this.PaintedAreas.Count;
            int paintable = Areas.Length;

            if (painted == 0)
            {
                this.lblNoteBurnArea.FontSize = 12;
                this.lblNoteBurnArea.TextColor = Colors.InvalidStat;
                this.lblNoteBurnArea.Text = "Note: Select body part on left to paint.";
                this.btnNext.IsEnabled = false;
                this.btnNext.BackgroundColor = Colors.DisabledButton;
            }
            else
            {
                this.lblNoteBurnArea.FontSize = 16;
                this.lblNoteBurnArea.TextColor = Colors.ValidStat;
                // With 3 saved parts this reads "3 of 32 images painted."
                this.lblNoteBurnArea.Text = $"{painted} of {paintable} images painted.";
                this.btnNext.IsEnabled = true;
                this.btnNext.BackgroundColor = Colors.EnabledButton;
            }
        }

        private void LV_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Stores the previous part's strokes before OriginalBitmap and the paths are replaced
            // below.
            this.ApplyRefining(this.Prev, false);
            
            ViewModel vm = this.Prev = this.Selected;

            if (vm == null)
            { return; }

            string name = vm.Name;
            // A saved painting takes priority over the bundled outline, so painting resumes on top
            // of earlier work.
            this.OriginalBitmap = 
                ImageManager.LoadImage(name)
                ?? LoadBitmapFromResource(name);
            this.ClearDrawings();
            this.Bitmap = this.OriginalBitmap.Copy();
            this.CV.InvalidateSurface();
        }

        private void CV_OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            if (this.Bitmap == null)
            { return; }

            SKImageInfo info = e.Info;
            // The bitmap is stretched to the whole canvas, which is the same scale the touch
            // handler reverses.
            e.Surface.Canvas.DrawBitmap(this.Bitmap, new SKRect(0, 0, info.Width, info.Height));
        }

        private void TouchEffect_OnTouchAction(object sender, TouchAction.TouchActionEventArgs args)
        {
            SKBitmap localBitmap = this.OriginalBitmap;
            if (localBitmap == null)
            { return; }

            Point point = args.Location;
            long id = args.Id;

            int width = localBitmap.Width;
            int height = localBitmap.Height;
            // Maps view coordinates to bitmap pixels. For example, a bitmap 400 wide in a view 200
            // wide turns X = 50 into x = 100.
            int x = (int)(point.X * width / this.CV.Width);
            int y = (int)(point.Y * height / this.CV.Height);

            // Only points that draw are checked. Release and cancel must still get through when
            // off the image or on the outline, so the finger's tracking ends.
            if (args.Type != TouchAction.TouchActionType.Cancelled && args.Type != TouchAction.TouchActionType.Released)
            {
                if (x < 0 || y < 0 || x >= width || y >= height)
                { return; }

                // A press on the outline starts no path. A move onto the outline skips that point,
                // so the next kept point joins from the last kept one.
                if (IsBlack(localBitmap.GetPixel(x, y)))
                { return; }
            }

            switch (args.Type)
            {
                case TouchAction.TouchActionType.Pressed:
                    SKPath path = new SKPath();
                    path.MoveTo(x, y);
                    this.DrawingPathById[id] = path;
                    this.DrawingPaths.Add(path);
                    break;
                case TouchAction.TouchActionType.Moved:
                    // Moves from a finger that never started a path are ignored, but the view is
                    // still refreshed.
                    if (this.DrawingPathById.TryGetValue(id, out path))
                    { path.LineTo(x, y); }
                    this.RefreshDrawing();
                    break;
                case TouchAction.TouchActionType.Cancelled:
                case TouchAction.TouchActionType.Released:
                    // A cancelled stroke is dropped from the picture, while a released one stays
                    // in DrawingPaths.
                    if ((args.Type == TouchAction.TouchActionType.Cancelled) && this.DrawingPathById.TryGetValue(id, out path))
                    { this.DrawingPaths.Remove(path); }
                    // Refreshes only when the id was being tracked.
                    if (this.DrawingPathById.Remove(id))
                    { this.RefreshDrawing(); }
                    return;
                default:
                    return;
            }
        }

        private void BtnClearReset_OnClicked(object sender, EventArgs e)
        {
            ViewModel vm = this.Selected;
            if (vm == null)
            { return; }

            string name = vm.Name;

            // Goes back to the bundled outline and discards the saved painting as well as the
            // pending strokes.
            this.OriginalBitmap = LoadBitmapFromResource(name);
            this.ClearDrawings();

            ImageManager.DeleteImage(name);
            this.PaintedAreas.Remove(name);
            this.UpdateStatistics();
            vm.TextColor = Colors.NotPainted;
            // Redraws from the fresh base, since DrawingPaths is now empty.
            this.RefreshDrawing();
        }

        private void BtnSave_OnClicked(object sender, EventArgs e)
        {
            this.ApplyRefining(this.Selected, true);
            // This message appears even when there were no strokes to store.
            this.ShowMessage("Saved successfully");
        }

        private void BtnRefine_OnClicked(object sender, EventArgs e)
        {
            this.ApplyRefining(this.Selected, true);
        }

        private void BtnNext_OnClicked(object sender, EventArgs e)
        {
            // The saved strokes also become the new base, so painting on after coming back keeps
            // them.
            this.ApplyRefining(this.Selected, true);

            // Checks the saved set rather than the current strokes, so Next works as long as any
            // part was saved earlier.
            if (!this.PaintedAreas.Any())
            {
                this.ShowMessage("No area is painted");
                return;
            }

            this.Navigation.PushAsync(new Pages.DisplayBurntImages(this));
        }
    }
}
