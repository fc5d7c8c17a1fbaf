// Stand-in for the SkiaSharp.Views.Forms package, which is not served here: the canvas view the
// app's XAML names, without a platform renderer. InvalidateSurface paints at once into a surface
// of the view's laid-out size, as the renderer would on its next frame.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public void InvalidateSurface()
        {
            SKImageInfo info = new SKImageInfo((int)Width, (int)Height);
            if (info.Width <= 0 || info.Height <= 0) return;
            using (SKSurface surface = SKSurface.Create(info))
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }
}
