/*
 * Fills a small bitmap with random colours and provides a Rhino render texture that samples such a
 * bitmap. MemoryBitmapTexture holds the bitmap, and each CreateEvaluator call hands that same
 * Bitmap reference to a new MemoryBitmapEvaluator. The evaluator turns a uvw coordinate into a
 * pixel index using the Fraction extension, so for non-negative coordinates the image repeats
 * every unit in u and v.
 */
using Rhino.Geometry;
using Rhino.Display;
using Rhino.UI;
using Rhino.Render;
using System;
using System.Drawing;

namespace RENRITIA
{
    public static class NathanData
    {
        public static System.Drawing.Bitmap CreateMemoryBitmap()
        {
            var width = 10;
            var height = width;

            var rand = new Random();

            var bitmap = new System.Drawing.Bitmap(width, height);
            for (var x = 0; x < width; x++)
            {
                // rand.Next(255) yields 0 to 254 for each channel, and FromArgb with three
                // arguments makes every pixel fully opaque.
                for (var y = 0; y < height; y++)
                    bitmap.SetPixel(
                      x, y, System.Drawing.Color.FromArgb(
                      rand.Next(255), rand.Next(255), rand.Next(255)));
            }

            return bitmap;
        }

        internal class MemoryBitmapEvaluator : TextureEvaluator
        {
            public System.Drawing.Bitmap BitmapTexture { get; set; }

            public MemoryBitmapEvaluator(RenderTexture.TextureEvaluatorFlags evaluatorFlags)
              : base(evaluatorFlags)
            {
            }

            /// <summary>
            /// Being static, this lock is shared by every evaluator instance, so pixel reads are
            /// serialized across all of them.
            /// </summary>
            private static readonly object locker = new object();

            // Read the color of the pixel in the bitmap at X and Y.
            public override Color4f GetColor(Point3d uvw, Vector3d duvwdx, Vector3d duvwdy)
            {
                // AliceBlue is only an initial value; it is replaced by the sampled pixel inside
                // the lock before returning.
                var color = System.Drawing.Color.AliceBlue;

                lock (locker)
                {
                    // Make sure x and y can't go outside the bitmap.
                    var x = Math.Max(0, Math.Min((int)(uvw.X.Fraction() * BitmapTexture.Width), BitmapTexture.Width));
                    // y follows the same rule as x. With height 10, uvw.Y 2.3 gives fraction 0.3
                    // and y 3. uvw.Y -1.25 gives -0.25, which the int cast turns into -2, and the
                    // clamp then raises it to 0.
                    var y = Math.Max(0, Math.Min((int)(uvw.Y.Fraction() * BitmapTexture.Height), BitmapTexture.Height));

                    color = BitmapTexture.GetPixel(x, y);
                }
                return new Color4f(color);
            }
        }

        [System.Runtime.InteropServices.Guid("34D9AC50-B958-476B-82D4-50F4DA1A5511")]
        [CustomRenderContent(IsPrivate = true, IsElevated = false, Category = "image-based",
                              ImageBased = true, IsBuiltIn = true)]
        public class MemoryBitmapTexture : RenderTexture
        {
            public System.Drawing.Bitmap BitmapTexture { get; set; }
            public MemoryBitmapTexture()
            {
                ModifyRenderContentStyles(RenderContentStyles.LocalTextureMapping, RenderContentStyles.TextureSummary | RenderContentStyles.GraphDisplay | RenderContentStyles.ModalEditing);
                SetProjectionMode(TextureProjectionMode.EnvironmentMap, ChangeContexts.Ignore);
                SetRepeat(new Vector3d(1, 1, 1), ChangeContexts.Ignore);
                SetRotation(new Vector3d(0, 0, 0), ChangeContexts.Ignore);
            }
            public override TextureEvaluator CreateEvaluator(RenderTexture.TextureEvaluatorFlags evaluatorFlags)
            {
                var bmp = BitmapTexture;
                // With no bitmap assigned, no evaluator is produced.
                if (bmp == null)
                    return null;

                // Create a new evaluator for the current bitmap
                var evaluator = new MemoryBitmapEvaluator(evaluatorFlags)
                {
                    BitmapTexture = bmp
                };
                return evaluator;
            }
            public override string TypeName => Localization.LocalizeString("MemoryBitmap texture", 1402);
            public override string TypeDescription => Localization.LocalizeString("MemoryBitmap texture that is able to read from in-memory Bitmap objects", 1403);
        }

        /// <summary>
        /// Keeps the sign of the input, so the result lies strictly between -1 and 1: 2.3 gives
        /// 0.3, while -1.25 gives -0.25.
        /// </summary>
        public static double Fraction(this double nr)
        {
            if (nr >= 0) return nr - Math.Floor(nr);
            else return nr - Math.Ceiling(nr);
        }

        /// <summary>
        /// Extension form of Math.Floor; for example, -1.25 gives -2.
        /// </summary>
        public static double Floor(this double nr)
        {
            return Math.Floor(nr);
        }
    }
}
