/*
 * Draws keyframe markers as one-pixel-wide columns into a WriteableBitmap shown by this Image.
 * SetKf, ClearKf and ClearAll do not touch the bitmap themselves. Each one builds a BGRA pixel
 * block and queues it. On every WPF render frame, the queued blocks are flushed under a lock and
 * written into the bitmap. The bitmap is created on Loaded or recreated by Resize from the
 * explicit Width and Height, so those must be positive before anything can show.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Ink;
using System.Windows.Media.Effects;

namespace Modules2.Replay.WPF.Controls
{
   public sealed class KeyframeRenderer : Image
   {
      /// <summary>
      /// This stays null until Loaded or Resize runs with a positive size, and the null-conditional
      /// write at render time skips drawing while it is null.
      /// </summary>
      private WriteableBitmap source;

      /// <summary>
      /// Only a getter is exposed here, because the constructors fix base.Stretch to None so each
      /// bitmap pixel maps to one layout pixel.
      /// </summary>
      public Stretch Stretch
      {
         get
         {
            return base.Stretch;
         }
      }

      /// <summary>
      /// The lock serialises replacing the bitmap in Loaded or Resize against the per-frame writes
      /// into it.
      /// </summary>
      private object lockObj = new object();

      private readonly FlushQueue<KfViewDelta> changes = new FlushQueue<KfViewDelta>();

      public KeyframeRenderer()
      {
         base.Stretch = Stretch.None;
         Loaded += KeyframeRenderer_Loaded;
         HorizontalAlignment = HorizontalAlignment.Left;
         // The handler runs on every rendered frame and applies whatever changes have been queued
         // since the last frame.
         CompositionTarget.Rendering += CompositionTarget_Rendering;
      }

      public KeyframeRenderer(int width, int height)
      {
         Width = width;
         Height = height;
         base.Stretch = Stretch.None;
         Loaded += KeyframeRenderer_Loaded;
         HorizontalAlignment = HorizontalAlignment.Left;
         CompositionTarget.Rendering += CompositionTarget_Rendering;
      }

      private void KeyframeRenderer_Loaded(object sender, RoutedEventArgs e)
      {
         try
         {
            if (Width <= 0 || Height <= 0)
               return;
            lock (lockObj)
            {
               source = new WriteableBitmap(
               (int)this.Width,
               (int)this.Height,
               96, 96, PixelFormats.Bgra32, null);
               Source = source;
            }
         }
         catch
         { }
      }

      public void Resize(int width, int height)
      {
         Width = width;
         Height = height;
         if (Width <= 0 || Height <= 0)
            return;

         lock (lockObj)
         {
            // Width and Height already hold the new size here, so the queued clear covers the
            // whole new bitmap and is applied on the next frame.
            ClearAll();

            source = new WriteableBitmap(
            (int)this.Width,
            (int)this.Height,
            96, 96, PixelFormats.Bgra32, null);
            Source = source;
         }
      }

      /// <summary>
      /// Only pixels whose byte offset is strictly above (height - lnh) * 4 take the colour. For
      /// example, with height 20 and lnh 8 the cut-off is 48, so pixel rows 13 to 19 are coloured
      /// (7 rows at the bottom) and the rest stay transparent.
      /// </summary>
      public void SetKf(int index, Color color, int lnh)
      {
         int height = (int)Height;
         byte[] data = new byte[height * 4];
         for (int i = 0; i < height * 4; i += 4)
         {
            data[i] = 0;
            data[i + 1] = 0;
            data[i + 2] = 0;
            data[i + 3] = 0;

            if (i > (height - lnh) * 4)
            {
               data[i] = color.B;
               data[i + 1] = color.G;
               data[i + 2] = color.R;
               data[i + 3] = color.A;
            }
         }
         // A stride of 4 bytes matches the one-pixel-wide rectangle at column index.
         EnqueueChange(new KfViewDelta(new Int32Rect(index, 0, 1, height), data, 4));
      }

      public void ClearKf(int index)
      {
         int height = (int)Height;
         byte[] data = new byte[height * 4];
         for (int i = 0; i < height * 4; i += 4)
         {
            data[i] = 0;
            data[i + 1] = 0;
            data[i + 2] = 0;
            data[i + 3] = 0;
         }
         EnqueueChange(new KfViewDelta(new Int32Rect(index, 0, 1, height), data, 4));
      }

      public void ClearAll()
      {
         int width = (int)Width;
         int height = (int)Height;
         byte[] data = new byte[width * height * 4];
         for (int i = 0; i < width * height * 4; i += 4)
         {
            data[i] = 0;
            data[i + 1] = 0;
            data[i + 2] = 0;
            data[i + 3] = 0;
         }
         // This clear is a full-bitmap rectangle, so its stride is a whole row of width * 4 bytes.
         EnqueueChange(new KfViewDelta(new Int32Rect(0, 0, width, height), data, width * 4));
      }

      public void EnqueueChange(KfViewDelta change)
      {
         changes.Enqueue(change);
      }

      /// <summary>
      /// This handler runs on the UI thread once per frame and drains the queue in order, so a
      /// later change to the same column overwrites an earlier one.
      /// </summary>
      private void CompositionTarget_Rendering(object sender, EventArgs e)
      {
         lock (lockObj)
         {
            foreach (KfViewDelta change in changes.Flush())
            {
               // An out-of-range change is skipped; the rest of the flushed batch is still written.
               if (change.SrcRect.X >= this.Width || change.SrcRect.X < 0)
                  continue;
               // Columns taller than the control are dropped.
               if (change.SrcRect.Height > this.Height)
                  continue;
               // If WritePixels throws, only that change is lost and the rest of the batch is
               // still written.
               try
               {
                  source?.WritePixels(change.SrcRect, change.Data, change.Stride, 0);
               }
               catch
               {
               }
            }
         }
      }
   }
}
