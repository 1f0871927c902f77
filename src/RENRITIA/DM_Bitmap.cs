/*
 * Wraps a System.Drawing bitmap as a Grasshopper data item and gathers the image operations that
 * run on such bitmaps. The IGH_Goo and GH_ISerializable members let the wrapper be cast,
 * duplicated and saved under the key "Bmp". None of the image methods reads or writes this
 * instance's Bmp; they take a bitmap argument and return a new bitmap or change the one passed, so
 * any instance can call them, or the class itself where a method is static. CrvToBitmap is the
 * largest path: it walks Grasshopper data trees item by item, draws Rhino curves and points with
 * GDI+, and calls CrvToGraphicsPath for pattern shapes. HeightMapDrawing and the bump blurs chain
 * Accord.Imaging filters, while the resizing, tiling and edge helpers mostly draw with GDI+. Rhino
 * coordinates reach pixel space through DM_Point and DM_Curve helpers or by negating Y directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;

using Accord.Imaging.Filters;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

// ::: RENRITIA ::main section of the RENRITIA Bitmap

namespace RENRITIA
{
    // The basic class of the RENRITIA Bitmap for the data transport in grasshopper
    public class DM_Bitmap : IGH_Goo, GH_ISerializable
    {
        #region Properties

        // The System bitmap - describes what should we show in grasshopper
        public Bitmap Bmp { get; set; }

        #endregion


        #region Constructors

        //Deserialization constructor.
        public DM_Bitmap() { }

        /// <summary>
        /// Keeps the caller's reference instead of copying pixels, so anything later drawn on that
        /// bitmap shows through this wrapper; Duplicate is the member that makes a separate copy.
        /// The parameterless constructor above leaves Bmp null until Read or CastFrom sets it.
        /// </summary>
        public DM_Bitmap(Bitmap bmp)
        {
            Bmp = bmp;
        }

        #endregion


        // ----------


        #region Casting methods

        public bool IsValid
        {
            // Only a missing bitmap makes the wrapper invalid: with Bmp null the getter returns
            // false at once, and with a bitmap present it reaches the final true. IsValidWhyNot
            // below gives one fixed message whatever the state.
            get
            {
                if (Bmp == null) return false;
                if (Bmp.Width.Equals(null)) return false;
                if (Bmp.Height.Equals(null)) return false;
                return true;
            }
        }

        /// <summary>
        /// TypeName and TypeDescription return constant strings, the same for every instance
        /// whether or not a bitmap is held.
        /// </summary>
        public string TypeName
        {
            get => "DM_Bitmap";
        }

        public string TypeDescription
        {
            get => "The parameters which present a DM_Bitmap.";
        }

        public string IsValidWhyNot
        {
            get => "The bitmap is invalid.";
        }

        /// <summary>
        /// The Bitmap(Image) constructor gives the duplicate its own pixel storage, so drawing on
        /// the copy leaves the original untouched and the reverse. Bmp has to be set before this is
        /// called, because it is passed straight to that constructor.
        /// </summary>
        public IGH_Goo Duplicate()
        {
            DM_Bitmap duplicate = new DM_Bitmap(new Bitmap(Bmp));
            return duplicate;
        }

        /// <summary>
        /// Returns "No Bitmap" when nothing is held and otherwise the pixel size, for example
        /// "DM_Bitmap 640 * 480" for an image 640 wide and 480 high.
        /// </summary>
        public override string ToString()
        {
            if (Bmp == null) return "No Bitmap";

            if (Bmp.Width.Equals(null)) return "Bitmap NOT valid";
            if (Bmp.Height.Equals(null)) return "Bitmap NOT valid";

            if (!Bmp.Width.Equals(null) && !Bmp.Height.Equals(null))
                return string.Format("DM_Bitmap {0} * {1}", Bmp.Width, Bmp.Height);

            return "No Bitmap";
        }

        /// <summary>
        /// Accepts only a System.Drawing.Bitmap and stores that same reference without copying. Any
        /// other source, including another DM_Bitmap, returns false and leaves Bmp as it was.
        /// </summary>
        public bool CastFrom(object source)
        {
            if (source is Bitmap bitmap)
            {
                Bmp = bitmap;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The type test is an exact match on System.Drawing.Bitmap, so asking for Image or object
        /// fails even though the held value could be assigned to them. On success the stored
        /// reference itself is handed out, even when it is null, and the result is still true.
        /// </summary>
        public bool CastTo<T>(out T target)
        {
            if (typeof(T) == typeof(Bitmap))
            {
                target = (T)(object)Bmp;
                return true;
            }

            target = default(T);
            return false;
        }

        /// <summary>
        /// Stores the image under the key "Bmp", the same key Read looks for. With no bitmap
        /// nothing is written, yet success is still reported, so a later Read finds no item and
        /// restores a null Bmp.
        /// </summary>
        public bool Write(GH_IWriter writer)
        {
            if (Bmp != null)
            {
                writer.SetDrawingBitmap("Bmp", Bmp);
            }
            return true;
        }

        /// <summary>
        /// Always reports success. A missing "Bmp" item is not an error; it just leaves Bmp null,
        /// and because the assignment comes after the check, any earlier bitmap is replaced either
        /// way.
        /// </summary>
        public bool Read(GH_IReader reader)
        {
            Bitmap val = null;
            if (reader.ItemExists("Bmp"))
                val = reader.GetDrawingBitmap("Bmp");
            Bmp = val;

            return true;
        }

        #endregion


        // ---------- ---------- ---------- 


        #region Geometry in to the Bitmap


        #region Bitmap assistance

        // Document watermark into image
        public static void Watermark(ref Bitmap bitmap, double inPixelsPreUnit)
        {
            // Draws three grey copies of a fixed caption on a separate transparent layer the size
            // of the image and softens that layer with a Gaussian blur. It then paints the
            // original and the layer, in that order, onto a third bitmap. The caller's reference
            // is swapped for that third bitmap through ref; the object passed in is only read as a
            // drawing source.
            int width = bitmap.Width;
            int height = bitmap.Height;
            Bitmap newBitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(newBitmap))
            {
                string text = "RENRITIA Sample";

                // The font size is 7% of the width rounded to an integer, so a 1000 pixel wide
                // image gets size 70. Widths under 8 pixels round to 0, which the Font constructor
                // rejects, so the image must be at least that wide.
                Font font = new Font("Microsoft Sans Serif", Convert.ToInt32(width * 0.07));
                SolidBrush brush = new SolidBrush(Color.Gray);

                // Each caption is placed at a fraction of the image size: 1%,1%, then 20%,40%,
                // then 40%,80% of width and height. On a 1000 by 500 image the top-left corners
                // fall at (10,5), (200,200) and (400,400).
                float textX = (float)Convert.ToSingle(width * 0.01);
                float textY = (float)Convert.ToSingle(height * 0.01);
                StringFormat format = new StringFormat();
                graphics.DrawString(text, font, brush, textX, textY, format);
                textX = (float)Convert.ToSingle(width * 0.2);
                textY = (float)Convert.ToSingle(height * 0.4);
                graphics.DrawString(text, font, brush, textX, textY, format);
                textX = (float)Convert.ToSingle(width * 0.4);
                textY = (float)Convert.ToSingle(height * 0.8);
                graphics.DrawString(text, font, brush, textX, textY, format);
                font.Dispose();
                brush.Dispose();
            }

            // The blur runs inPixelsPreUnit times after rounding with Convert.ToInt32, which
            // rounds halves to even. So 2.5 gives two passes, and any value below 0.5 gives none.
            // Each pass widens the soft halo around the caption.
            GaussianBlur Filter = new GaussianBlur(0.8, 6);
            for (int i = 0; i < Convert.ToInt32(inPixelsPreUnit); i++)
                Filter.ApplyInPlace(newBitmap);

            // The original goes down first and the blurred caption layer second, so the caption
            // sits on top and the picture shows through wherever the layer is transparent.
            Bitmap newBitmap2 = new Bitmap(width, height);
            using (Graphics graphic = Graphics.FromImage(newBitmap2))
            {
                graphic.DrawImage(bitmap, new PointF(0, 0));
                graphic.DrawImage(newBitmap, new PointF(0, 0));
            }
            bitmap = newBitmap2;
        }

        // Background subtraction
        public Bitmap BitmapBackgroundClean(Bitmap bitmap, List<Point3d> additionalPts,
            Color colour, int eastCount, int southCount, int westCount, int northCount, double threshold, double denoise, out List<Point3d> pt3dList)
        {
            // Removes a background by flood-filling from seed pixels with the given colour and
            // then deleting small blobs, working on a 24bpp clone. Seeds are spread evenly along
            // each border according to the four counts and can be extended with extra points. The
            // same seeds come back through pt3dList.
            Bitmap cloned = (Bitmap)bitmap.Clone();
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb || bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                cloned = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Seeds are collected in a fixed order: east edge, south, west, north, then the extra
            // points. The fills later run in that same order.
            List<Accord.IntPoint> intList = new List<Accord.IntPoint>();
            if (eastCount > 0)
            {
                // The edge is split into eastCount+1 equal gaps and a seed is placed at each inner
                // division. A 100 pixel high image with eastCount 3 gets step 25 and seeds at rows
                // 25, 50 and 75 on the last column. The other three edges repeat this with their
                // own length.
                int step = Convert.ToInt32(Convert.ToDouble(bitmap.Height) / Convert.ToDouble(eastCount + 1));

                for (int i = 1; i <= eastCount; i++)
                {
                    // Math.Min caps the row at the last index, and Math.Max then lifts it to at
                    // least 1, so rounding of the step cannot push a seed past the bottom row.
                    Accord.IntPoint intP = new Accord.IntPoint(bitmap.Width - 1, Math.Max(1, Math.Min((step * i), bitmap.Height - 1)));
                    intList.Add(intP);
                }
            }
            if (southCount > 0)
            {
                int step = Convert.ToInt32(Convert.ToDouble(bitmap.Width) / Convert.ToDouble(southCount + 1));

                for (int i = 1; i <= southCount; i++)
                {
                    // Bottom-edge seeds sit on the last row and are spaced across the width, with
                    // the column capped at the last index and lifted to at least 1.
                    Accord.IntPoint intP = new Accord.IntPoint(Math.Max(1, Math.Min((step * i), bitmap.Width - 1)), bitmap.Height - 1);
                    intList.Add(intP);
                }
            }
            if (westCount > 0)
            {
                int step = Convert.ToInt32(Convert.ToDouble(bitmap.Height) / Convert.ToDouble(westCount + 1));

                for (int i = 1; i <= westCount; i++)
                {
                    // West seeds sit on column 1 rather than column 0; the north seeds below
                    // likewise use row 1.
                    Accord.IntPoint intP = new Accord.IntPoint(1, Math.Max(1, Math.Min((step * i), bitmap.Height - 1)));
                    intList.Add(intP);
                }
            }
            if (northCount > 0)
            {
                int step = Convert.ToInt32(Convert.ToDouble(bitmap.Width) / Convert.ToDouble(northCount + 1));

                for (int i = 1; i <= northCount; i++)
                {
                    Accord.IntPoint intP = new Accord.IntPoint(Math.Max(1, Math.Min((step * i), bitmap.Width - 1)), 1);
                    intList.Add(intP);
                }
            }

            if (additionalPts != null && additionalPts.Count > 0)
            {
                foreach (Point3d pt in additionalPts)
                {
                    // Extra points are read as Rhino coordinates with Y pointing up. X is
                    // truncated, and Y is truncated then negated, so (30.7, -12.2) becomes column
                    // 30, row 12. Points that fall outside the image are passed to the fill as
                    // they are.
                    intList.Add(new Accord.IntPoint((int)pt.X, -(int)pt.Y));
                }
            }
            // threshold is a 0 to 1 fraction turned into a per-channel tolerance on 0..255. For
            // example, 0.1 gives Convert.ToInt32(25.5), which rounds to 26, so neighbours within
            // 26 of the start pixel in each of red, green and blue are filled.
            int fTh = Convert.ToInt32(threshold * 255);
            // The black passed to the constructor is replaced by FillColor two lines below. Only
            // the tolerance, fill colour and starting point set here affect the result.
            PointedColorFloodFill backFilter = new PointedColorFloodFill(Color.Black);
            backFilter.Tolerance = Color.FromArgb(fTh, fTh, fTh);
            backFilter.FillColor = colour;
            // Each seed floods the same image in turn, so later seeds see the colour left by
            // earlier fills. A seed already inside a filled region compares its neighbours against
            // the fill colour.
            for (int i = 0; i < intList.Count; i++)
            {
                backFilter.StartingPoint = intList[i];
                backFilter.ApplyInPlace(cloned);
            }

            // Remove super tiny sized blobs 
            BlobsFiltering filter = new BlobsFiltering();
            // With coupled filtering a blob is dropped only when it is smaller than both minimums.
            // A long thin streak that is wide enough therefore survives.
            filter.CoupledSizeFiltering = true;
            // denoise is a fraction of the image size. For example, 0.01 on an 800 by 600 image
            // removes blobs under 8 pixels wide and under 6 pixels high.
            filter.MinWidth = Convert.ToInt32(denoise * Convert.ToDouble(bitmap.Width));
            filter.MinHeight = Convert.ToInt32(denoise * Convert.ToDouble(bitmap.Height));
            filter.ApplyInPlace(cloned);

            // The returned points are the seeds, extra points included after their truncation and
            // negation. They are converted through two DM_Point helpers and kept in the same order
            // as the fills ran.
            pt3dList = new DM_Point().AccordIntPtListToPoint3dList(intList);
            for (int i = 0; i < pt3dList.Count; i++)
            {
                Point3d pt = new DM_Point().pt2DBmpMirrorFlip(pt3dList[i]);
                pt3dList[i] = pt;
            }

            return cloned;
        }

        // Bitmap edge extenting
        public Bitmap BitmapEdgeExtend(Bitmap bitmap, Color colour, double eastF, double southF, double westF, double northF)
        {
            // Adds or trims a border on each side by a fraction of the image size, then scales the
            // result back to the original pixel size. A positive factor widens the canvas: east
            // 0.1 on a 1000 wide image gives an 1100 wide canvas that is shrunk to 1000, squeezing
            // the picture beside a colour strip. A negative factor leaves the canvas size alone
            // and paints a colour band over that edge instead; for example, east -0.1 covers the
            // right 100 pixels.
            int width = bitmap.Width;
            int height = bitmap.Height;

            // Factors are rounded to whole pixels with Convert.ToInt32; a factor that rounds to
            // zero leaves that side as it is.
            int eastPixels = Convert.ToInt32(width * eastF);
            int southPixels = Convert.ToInt32(height * southF);
            int westPixels = Convert.ToInt32(width * westF);
            int northPixels = Convert.ToInt32(height * northF);

            Color col = colour;

            // Only positive extents enlarge the canvas; negative ones are handled by the band
            // fills below.
            int newWidth = bitmap.Width + Math.Max(0, eastPixels) + Math.Max(0, westPixels);
            int newHeight = bitmap.Height + Math.Max(0, southPixels) + Math.Max(0, northPixels);
            Bitmap newBitmap = new Bitmap(newWidth, newHeight);

            SolidBrush brush = new SolidBrush(col);
            using (Graphics g = Graphics.FromImage(newBitmap))
            {
                // The whole canvas is painted first, so any new border area already carries the
                // colour before the image lands on it.
                g.FillRegion(brush, new Region(new System.Drawing.Rectangle(0, 0, newWidth, newHeight)));
                // The image is placed after the west and north padding. It is drawn at its own
                // pixel size, because passing an explicit width and height avoids scaling from the
                // image's DPI setting.
                g.DrawImage(bitmap, Math.Max(0, westPixels), Math.Max(0, northPixels), bitmap.Width, bitmap.Height);

                // Each negative side paints a band of that many pixels over the image along that
                // edge, measured from the canvas border.
                if (eastPixels < 0)
                    g.FillRectangle(brush, new System.Drawing.Rectangle(newWidth + eastPixels, 0, -eastPixels, newHeight));
                if (southPixels < 0)
                    g.FillRectangle(brush, new System.Drawing.Rectangle(0, newHeight + southPixels, newWidth, -southPixels));
                if (westPixels < 0)
                    g.FillRectangle(brush, new System.Drawing.Rectangle(0, 0, -westPixels, newHeight));
                if (northPixels < 0)
                    g.FillRectangle(brush, new System.Drawing.Rectangle(0, 0, newWidth, -northPixels));
            }

            brush.Dispose();
            // The final resize to the input size is what turns padding into shrinking; the output
            // always has the input's width and height.
            ResizeBilinear resizeFilter = new ResizeBilinear(bitmap.Width, bitmap.Height); // width,height 
            newBitmap = resizeFilter.Apply(newBitmap);
            return newBitmap;
        }

        // Bitmap edge gradient
        public Bitmap BitmapEdgeGradient(Bitmap bitmap, Color colour, double eastF, double southF, double westF, double northF, double blendFactor, double blendPosition)
        {
            // Paints translucent-to-solid gradient bands over each edge of a new bitmap that first
            // receives a copy of the input; each band's width is a fraction of the image. Each
            // band runs from fully transparent on the inner side to the given colour at the
            // border. blendFactor and blendPosition add a middle stop to that ramp. Factors that
            // round to zero or below draw no band on that side.
            int width = bitmap.Width;
            int height = bitmap.Height;

            int eastPixels = Convert.ToInt32(width * eastF);
            int southPixels = Convert.ToInt32(height * southF);
            int westPixels = Convert.ToInt32(width * westF);
            int northPixels = Convert.ToInt32(height * northF);

            Color col = colour;

            System.Drawing.Rectangle drawRect = System.Drawing.Rectangle.Empty;
            LinearGradientBrush eastB = null;

            if (eastPixels > 0)
            {
                // A linear gradient brush tiles outside its rectangle, so the brush rectangle is
                // laid over the band it will fill. Here it starts one pixel further in and is one
                // pixel wider than the band filled at the end of the method.
                drawRect = new System.Drawing.Rectangle(width - eastPixels - 1, 0, eastPixels + 1, height);
                eastB = new LinearGradientBrush(drawRect, Color.FromArgb(0), col, LinearGradientMode.Horizontal);

                // The blend gives the share of the end colour reached at each position: 0 at the
                // inner edge, blendFactor at 1-blendPosition across the band, and full at the
                // border. With blendFactor 0.5 and blendPosition 0.3, the band is half colour at
                // 70% of the way from its inner side, which is 30% in from the image edge.
                float[] gDiv = new float[] { 0f, (float)blendFactor, 1f };
                float[] gPos = new float[] { 0f, (float)(1 - blendPosition), 1f };

                System.Drawing.Drawing2D.Blend blend = new System.Drawing.Drawing2D.Blend();
                blend.Factors = gDiv;
                blend.Positions = gPos;
                eastB.Blend = blend;
            }

            LinearGradientBrush southB = null;

            if (southPixels > 0)
            {
                drawRect = new System.Drawing.Rectangle(0, height - southPixels - 1, width, southPixels + 1);
                southB = new LinearGradientBrush(drawRect, Color.FromArgb(0), col, LinearGradientMode.Vertical);

                float[] gDiv = new float[] { 0f, (float)blendFactor, 1f };
                float[] gPos = new float[] { 0f, (float)(1 - blendPosition), 1f };

                System.Drawing.Drawing2D.Blend blend = new System.Drawing.Drawing2D.Blend();
                blend.Factors = gDiv;
                blend.Positions = gPos;
                southB.Blend = blend;
            }

            LinearGradientBrush westB = null;

            if (westPixels > 0)
            {
                drawRect = new System.Drawing.Rectangle(0, 0, westPixels, height);
                // West and north bands start with the colour and end transparent, so their blend
                // arrays are mirrored. A factor of 1-blendFactor toward transparent at position
                // blendPosition leaves the same blendFactor share of colour at blendPosition from
                // the border as on the east and south.
                westB = new LinearGradientBrush(drawRect, col, Color.FromArgb(0), LinearGradientMode.Horizontal);

                float[] wDiv = new float[] { 0f, (float)(1 - blendFactor), 1f };
                float[] wPos = new float[] { 0f, (float)(blendPosition), 1f };

                System.Drawing.Drawing2D.Blend blend = new System.Drawing.Drawing2D.Blend();
                blend.Factors = wDiv;
                blend.Positions = wPos;
                westB.Blend = blend;
            }
            LinearGradientBrush northB = null;

            if (northPixels > 0)
            {
                drawRect = new System.Drawing.Rectangle(0, 0, width, northPixels + 1);
                northB = new LinearGradientBrush(drawRect, col, Color.FromArgb(0), LinearGradientMode.Vertical);

                float[] nDiv = new float[] { 0f, (float)(1 - blendFactor), 1f };
                float[] nPos = new float[] { 0f, (float)(blendPosition), 1f };

                System.Drawing.Drawing2D.Blend blend = new System.Drawing.Drawing2D.Blend();
                blend.Factors = nDiv;
                blend.Positions = nPos;
                northB.Blend = blend;
            }

            // Bands are painted after the copied image in east, south, west, north order. At the
            // corners two bands overlap and their alpha builds up.
            Bitmap newBitmap = new Bitmap(bitmap.Width, bitmap.Height);
            using (Graphics g = Graphics.FromImage(newBitmap))
            {
                g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);

                if (eastPixels > 0)
                    g.FillRectangle(eastB, new System.Drawing.Rectangle(width - eastPixels, 0, eastPixels, height));
                if (southPixels > 0)
                    g.FillRectangle(southB, new System.Drawing.Rectangle(0, height - southPixels, width, southPixels));
                if (westPixels > 0)
                    g.FillRectangle(westB, new System.Drawing.Rectangle(0, 0, westPixels, height));
                if (northPixels > 0)
                    g.FillRectangle(northB, new System.Drawing.Rectangle(0, 0, width, northPixels));
            }

            // Only the brushes created for positive bands are non-null, so each is disposed behind
            // a null check.
            if (eastB != null) eastB.Dispose();
            if (southB != null) southB.Dispose();
            if (westB != null) westB.Dispose();
            if (northB != null) northB.Dispose();
            return newBitmap;
        }

        #endregion


        // ----------


        #region Bitmap transform

        // Convert bitmap to surface based UV space - Targeted class
        public Bitmap BitmapTransformSrfUV(Bitmap bitmapInput, Surface surface)
        {
            // Get UV parameters of the texture
            int bitmapWidth = bitmapInput.Width;
            // Builds a remapped 24bpp copy: each output pixel at column x and row y takes the
            // colour of the source pixel under the surface point at u = x/width and v = 1 -
            // y/height. The surface point's X is read as a column and its negated Y as a row. The
            // surface is therefore expected to lie where X spans 0 to width-1 and Y spans 0 to
            // -(height-1), one unit per pixel.
            int bitmapHeight = bitmapInput.Height;

            // SetDomain changes the surface passed in, so after this call the caller's surface has
            // both domains reset to 0..1.
            surface.SetDomain(0, new Interval(0.0, 1.0));
            surface.SetDomain(1, new Interval(0.0, 1.0));

            // uLength and vLength are the parameter step per pixel. A 4 pixel wide image samples u
            // at 0, 0.25, 0.5 and 0.75, never 1.
            double uLength = 1.0 / Convert.ToDouble(bitmapWidth);
            double vLength = 1.0 / Convert.ToDouble(bitmapHeight);

            // Working in 24bpp fixes the layout at three bytes per pixel, in blue, green, red
            // order, which the byte offsets below rely on.
            Bitmap cloned = (Bitmap)bitmapInput.Clone();
            if (cloned.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                cloned = cloned.Clone(new System.Drawing.Rectangle(0, 0, cloned.Width, cloned.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            BitmapData bitmapData = cloned.LockBits(new System.Drawing.Rectangle(0, 0, cloned.Width, cloned.Height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            int bytesPerPixel = Image.GetPixelFormatSize(bitmapData.PixelFormat) / 8;
            // Rows are padded to a multiple of 4 bytes, so the stride can exceed width times 3: a
            // 5 pixel row holds 15 bytes of colour in a 16 byte stride. The buffers are sized by
            // stride times height to include that padding.
            int byteCount = Math.Abs(bitmapData.Stride) * cloned.Height;
            byte[] pixels = new byte[byteCount];
            IntPtr ptrFirstPixel = bitmapData.Scan0;
            Marshal.Copy(ptrFirstPixel, pixels, 0, byteCount);

            // Results go to a second buffer, so every lookup reads the unmodified source no matter
            // the order in which pixels are visited.
            byte[] pixelsNew = new byte[byteCount];

            for (int y = 0; y < bitmapData.Height; y++)
            {
                int heightPos = y * bitmapData.Stride;
                for (int x = 0; x < bitmapData.Width; x++)
                {
                    // UV and XY transform
                    Point3d ptUV = surface.PointAt(x * uLength, 1 - y * vLength);
                    // Convert.ToInt32 rounds the surface point to the nearest pixel; a point at
                    // (12.4, -7.6) reads column 12 of row 8.
                    int po = (-Convert.ToInt32(ptUV.Y) * bitmapData.Stride) + (Convert.ToInt32(ptUV.X) * bytesPerPixel);

                    // Bytes sit in blue, green, red order in 24bpp memory, and the copy keeps that
                    // order.
                    int oldBlue = pixels[po];
                    int oldGreen = pixels[po + 1];
                    int oldRed = pixels[po + 2];

                    int position = x * bytesPerPixel;
                    pixelsNew[heightPos + position + 0] = (byte)oldBlue;
                    pixelsNew[heightPos + position + 1] = (byte)oldGreen;
                    pixelsNew[heightPos + position + 2] = (byte)oldRed;
                }
            }

            // Copy the RGB values back to the bitmap
            Marshal.Copy(pixelsNew, 0, ptrFirstPixel, byteCount);
            // Unlock the bits.
            cloned.UnlockBits(bitmapData);

            return cloned;
        }

        /// <summary>
        /// Sets the alpha byte of every pixel to one level taken from tranparent while keeping the
        /// colour bytes, working on the locked pixel memory.
        /// </summary>
        public void Transparent(System.Drawing.Bitmap bitmap, double tranparent)
        {
            // https://www.codeproject.com/Questions/495661/how-to-set-the-transparency-of-an-image-in-csharp
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
                bitmap = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Locking in the bitmap's own pixel format, 32bppArgb at this point, gives four bytes
            // per pixel in blue, green, red, alpha order. The offsets +1, +2 and +3 below assume
            // that layout.
            BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

            int bytesPerPixel = System.Drawing.Image.GetPixelFormatSize(bitmap.PixelFormat) / 8;
            int byteCount = bitmapData.Stride * bitmap.Height;
            byte[] pixels = new byte[byteCount];
            IntPtr ptrFirstPixel = bitmapData.Scan0;
            Marshal.Copy(ptrFirstPixel, pixels, 0, pixels.Length);
            int heightInPixels = bitmapData.Height;
            int widthInBytes = bitmapData.Width * bytesPerPixel;

            for (int y = 0; y < heightInPixels; y++)
            {
                int currentLine = y * bitmapData.Stride;
                // x counts bytes, not pixels, and steps 4 at a time across the used part of the
                // row, so stride padding is skipped.
                for (int x = 0; x < widthInBytes; x = x + bytesPerPixel)
                {
                    int oldBlue = pixels[currentLine + x];
                    int oldGreen = pixels[currentLine + x + 1];
                    int oldRed = pixels[currentLine + x + 2];
                    // tranparent is a 0 to 1 opacity scaled to a byte: 0.5 gives
                    // Convert.ToInt32(127.5) = 128. The (byte) cast keeps only the low 8 bits, so
                    // a value of 1.2 gives 306, which ends up as 50.
                    int tra = Convert.ToInt32(tranparent * 255);

                    // calculate new pixel value
                    pixels[currentLine + x] = (byte)oldBlue;
                    pixels[currentLine + x + 1] = (byte)oldGreen;
                    pixels[currentLine + x + 2] = (byte)oldRed;
                    pixels[currentLine + x + 3] = (byte)tra;
                }
            }

            // Copy the RGB values back to the bitmap
            Marshal.Copy(pixels, 0, ptrFirstPixel, pixels.Length);
            // Unlock the bits.
            bitmap.UnlockBits(bitmapData);
        }

        /// <summary>
        /// Replaces each colour channel with the plain average of the 5 by 5 block around it,
        /// working on byte copies of a 24bpp view. Pixels within 2 of any edge are never written
        /// and stay 0, so the result has a black two-pixel frame.
        /// </summary>
        public static System.Drawing.Bitmap ImageSmooth(System.Drawing.Bitmap image)
        {
            int width = image.Width;
            int height = image.Height;

            // Asking LockBits for 24bpp gives a three-byte-per-pixel view whatever the stored
            // format, so the offsets below always use 3.
            BitmapData dataImage = image.LockBits(
                new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int totalByte = dataImage.Stride * dataImage.Height;

            byte[] bufferImage = new byte[totalByte];
            byte[] blurredImage = new byte[totalByte];

            Marshal.Copy(dataImage.Scan0, bufferImage, 0, totalByte);
            // The source is unlocked right after copying. The rest of the method works only on the
            // byte arrays and the stride value kept in dataImage.
            image.UnlockBits(dataImage);

            for (int i = 2; i < width - 2; i++)
            {
                for (int j = 2; j < height - 2; j++)
                {
                    // i is the column and j the row, so a pixel's byte offset is i*3 plus j times
                    // the stride.
                    int posCurrent = (i * 3) + j * dataImage.Stride;
                    for (int k = 0; k < 3; k++)
                    {
                        List<int> totalBuffer = new List<int>();
                        for (int x = -2; x < 3; x++)
                        {
                            for (int y = -2; y < 3; y++)
                            {
                                int pos = k + posCurrent + (x * 3) + (y * dataImage.Stride);
                                totalBuffer.Add(bufferImage[pos]);
                            }
                        }
                        // The mean uses integer division over the 25 samples, so a block summing
                        // to 3210 gives 128 with the remainder dropped.
                        blurredImage[posCurrent + k] = (byte)(totalBuffer.Sum() / totalBuffer.Count);
                    }
                }
            }
            System.Drawing.Bitmap blurredBitmap = new System.Drawing.Bitmap(width, height);
            BitmapData dataBlurredImage = blurredBitmap.LockBits(
                new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            // The blurred bytes are written through a 24bpp lock of the new bitmap. Width, height
            // and format match the source lock, so the stride and totalByte are the same and the
            // buffer fits exactly.
            Marshal.Copy(blurredImage, 0, dataBlurredImage.Scan0, totalByte);
            blurredBitmap.UnlockBits(dataBlurredImage);
            return blurredBitmap;
        }

        #endregion


        // ----------


        #region Draw by function

        // Basic function to draw curve
        public System.Drawing.Drawing2D.GraphicsPath CrvToGraphicsPath(Rhino.Geometry.Curve crv, int divideCount)
        {
            // Turns a Rhino curve into a GDI+ path through the DM_Point mirroring helper. Smooth
            // open curves become a cardinal spline through division points, degree 1 open curves
            // become connected lines through their vertices, and closed curves become a closed
            // spline or a polygon. An invalid curve gives null.
            if (!crv.IsValid) return null;

            System.Drawing.Drawing2D.GraphicsPath gP = new System.Drawing.Drawing2D.GraphicsPath();            
            // At least one segment is requested, so a count of 0 or less still yields a path.
            divideCount = Math.Max(1, divideCount);

            if (!crv.IsClosed)
            {
                if (crv.Degree > 1)
                {
                    // With ends included, the division returns points at both ends of an open
                    // curve, so the spline runs from start to end.
                    crv.DivideByCount(divideCount, true, out Point3d[] points);
                    PointF[] squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(points);
                    gP.AddCurve(squarePts);
                }
                if (crv.Degree <= 1)
                {
                    // Degree 1 curves are drawn through the control points of their polyline
                    // rebuilt as a NURBS curve. For a degree 1 curve these are the polyline's
                    // vertices, so corners stay sharp instead of being rounded by a spline.
                    crv.TryGetPolyline(out Polyline pLine);
                    NurbsCurve curve = pLine.ToNurbsCurve();
                    Point3d[] controlPts = new DM_Curve().ControlPoints(curve).ToArray();
                    PointF[] squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(controlPts);
                    gP.AddLines(squarePts);
                }
            }
            if (crv.IsClosed)
            {
                if (crv.Degree > 1)
                {
                    // A closed spline here uses at least 4 division segments; a requested count of
                    // 2 becomes 4.
                    divideCount = Math.Max(4, divideCount);
                    crv.DivideByCount(divideCount, false, out Point3d[] points);
                    PointF[] squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(points);
                    gP.AddClosedCurve(squarePts);
                }
                if (crv.Degree <= 1)
                {
                    crv.TryGetPolyline(out Polyline pLine);
                    NurbsCurve curve = pLine.ToNurbsCurve();
                    Point3d[] controlPts = new DM_Curve().ControlPoints(curve).ToArray();
                    PointF[] squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(controlPts);
                    // AddPolygon closes the figure itself, joining the last vertex back to the
                    // first.
                    gP.AddPolygon(squarePts);
                }
            }
            return gP;
        }

        // Basic function to draw with parameter brush
        public Bitmap CrvToBitmap(Bitmap bitmap, GH_Structure<IGH_GeometricGoo> geoGooTree,
            GH_Structure<GH_Curve> patternsGooTree, GH_Structure<GH_Integer> divideCountTree,
            GH_Structure<GH_Integer> colStartTree, GH_Structure<GH_Number> colfadeTree,
            GH_Structure<GH_Number> penWidTree, GH_Structure<GH_Number> penShrinkTree,
            GH_Structure<GH_Number> brushTouchTree, GH_Structure<GH_Integer> hatchTree,
            GH_Structure<GH_Integer> capStartTree, GH_Structure<GH_Integer> capEndTree,
            GH_Structure<GH_Boolean> fillTree, GH_Structure<GH_Boolean> fillModeTree)
        {
            // Draws every item of geoGooTree, curves and points, onto a 32bppArgb copy of the
            // bitmap and returns it. Item j of branch i reads its style from item j of branch i in
            // each style tree, with the caps and patterns handled as noted below. When that entry
            // is missing, the value used for the previous item stays in force, or the default
            // below for the first items. All strokes go onto one copy, so each item is drawn over
            // what earlier items left.
            Bitmap cloned = (Bitmap)bitmap.Clone();
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                cloned = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // patterns is never cleared. Curves collected for one item stay in force for every
            // later item and branch. Each item whose index exists in pattern branch i appends all
            // valid closed curves of that branch again.
            List<Curve> patterns = new List<Curve>();
            #region Default Values
            // These defaults apply until a style tree supplies a value. The variables live outside
            // both loops, so every value then carries on to later items.
            int divideCount = 200;
            int colStart = 0;
            double colFade = 0.0;
            double penWid = 1.0;
            double penShrink = 0.0;
            int hatch = 0;
            double brushTouch = 0.0;
            // Cap codes 0 to 7 choose Flat, Square, Round, Triangle, SquareAnchor, RoundAnchor,
            // DiamondAnchor and ArrowAnchor; the default 2 gives round ends.
            int llineStart = 2;
            int llineEnd = 2;
            bool fill = false;
            bool fillMode = false;
            Brush brush = null;
            Pen pen = null;
            #endregion

            for (int i = 0; i < geoGooTree.Branches.Count; i++)
            {
                for (int j = 0; j < geoGooTree.Branches[i].Count; j++)
                {
                    #region Collect Properties

                    if (patternsGooTree.Branches.Count > i)
                        if (patternsGooTree.Branches[i].Count > j)
                            foreach (GH_Curve ghCrv in patternsGooTree.Branches[i])
                                if (ghCrv.Value.IsValid && ghCrv.Value.IsClosed) patterns.Add(ghCrv.Value);
                    // divideCount is floored at 1 for every item, so zero or negative inputs still
                    // divide the curve once.
                    if (divideCountTree.Branches.Count > i)
                        if (divideCountTree.Branches[i].Count > j) divideCount = divideCountTree.Branches[i][j].Value;
                    divideCount = Math.Max(1, divideCount);

                    // The clamp after the semicolon is not governed by the ifs and runs for every
                    // item, keeping the grey level within 0..255; for example, 300 becomes 255.
                    if (colStartTree.Branches.Count > i)
                        if (colStartTree.Branches[i].Count > j) colStart = colStartTree.Branches[i][j].Value; colStart = Math.Max(0, Math.Min(colStart, 255));
                    if (penWidTree.Branches.Count > i)
                        if (penWidTree.Branches[i].Count > j) penWid = penWidTree.Branches[i][j].Value;

                    if (hatchTree.Branches.Count > i)
                        if (hatchTree.Branches[i].Count > j) hatch = hatchTree.Branches[i][j].Value;

                    if (brushTouchTree.Branches.Count > i)
                        if (brushTouchTree.Branches[i].Count > j) brushTouch = brushTouchTree.Branches[i][j].Value;
                    // brushTouch is clamped to 0..1 because it becomes the focus of a triangular
                    // blend. colFade and penShrink are not clamped here; the grey they produce is
                    // clamped later.
                    brushTouch = Math.Max(0.0, Math.Min(brushTouch, 1.0));

                    if (colfadeTree.Branches.Count > i)
                        if (colfadeTree.Branches[i].Count > j) colFade = colfadeTree.Branches[i][j].Value;

                    if (penShrinkTree.Branches.Count > i)
                        if (penShrinkTree.Branches[i].Count > j) penShrink = penShrinkTree.Branches[i][j].Value;


                    if (fillTree.Branches.Count > i)
                        if (fillTree.Branches[i].Count > j) fill = fillTree.Branches[i][j].Value;
                    if (fillModeTree.Branches.Count > i)
                        if (fillModeTree.Branches[i].Count > j) fillMode = fillModeTree.Branches[i][j].Value;

                    // Draw line part
                    brush = new SolidBrush(Color.FromArgb(colStart, colStart, colStart)); // colour of the curve behind
                    pen = new System.Drawing.Pen(brush, (float)penWid);

                    // Caps are first set from the values kept from the previous item, clamped so
                    // that 9 becomes 7 (ArrowAnchor) and -1 becomes 0 (Flat). The cap trees below
                    // may then replace them.
                    llineStart = Math.Max(0, Math.Min(llineStart, 7));
                    if (llineStart == 0) pen.StartCap = LineCap.Flat;
                    if (llineStart == 1) pen.StartCap = LineCap.Square;
                    if (llineStart == 2) pen.StartCap = LineCap.Round;
                    if (llineStart == 3) pen.StartCap = LineCap.Triangle;
                    if (llineStart == 4) pen.StartCap = LineCap.SquareAnchor;
                    if (llineStart == 5) pen.StartCap = LineCap.RoundAnchor;
                    if (llineStart == 6) pen.StartCap = LineCap.DiamondAnchor;
                    if (llineStart == 7) pen.StartCap = LineCap.ArrowAnchor;

                    llineEnd = Math.Max(0, Math.Min(llineEnd, 7));
                    if (llineEnd == 0) pen.EndCap = LineCap.Flat;
                    if (llineEnd == 1) pen.EndCap = LineCap.Square;
                    if (llineEnd == 2) pen.EndCap = LineCap.Round;
                    if (llineEnd == 3) pen.EndCap = LineCap.Triangle;
                    if (llineEnd == 4) pen.EndCap = LineCap.SquareAnchor;
                    if (llineEnd == 5) pen.EndCap = LineCap.RoundAnchor;
                    if (llineEnd == 6) pen.EndCap = LineCap.DiamondAnchor;
                    if (llineEnd == 7) pen.EndCap = LineCap.ArrowAnchor;

                    // An existing cap branch overrides the caps. Item j uses entry j, and when the
                    // branch is shorter its last entry is used, so a single cap value applies to a
                    // whole branch. With no branch i, the carried value stays.
                    if (capStartTree.Branches.Count > i)
                    {
                        if (capStartTree.Branches[i].Count > j) llineStart = capStartTree.Branches[i][j].Value;
                        if (capStartTree.Branches[i].Count <= j && capStartTree.Branches[i].Count > 0) llineStart = capStartTree.Branches[i][capStartTree.Branches[i].Count() - 1].Value;
                        llineStart = Math.Max(0, Math.Min(llineStart, 7));
                        if (llineStart == 0) pen.StartCap = LineCap.Flat;
                        if (llineStart == 1) pen.StartCap = LineCap.Square;
                        if (llineStart == 2) pen.StartCap = LineCap.Round;
                        if (llineStart == 3) pen.StartCap = LineCap.Triangle;
                        if (llineStart == 4) pen.StartCap = LineCap.SquareAnchor;
                        if (llineStart == 5) pen.StartCap = LineCap.RoundAnchor;
                        if (llineStart == 6) pen.StartCap = LineCap.DiamondAnchor;
                        if (llineStart == 7) pen.StartCap = LineCap.ArrowAnchor;
                    }

                    if (capEndTree.Branches.Count > i)
                    {
                        if (capEndTree.Branches[i].Count > j) llineEnd = capEndTree.Branches[i][j].Value;
                        if (capEndTree.Branches[i].Count <= j && capEndTree.Branches[i].Count > 0) llineEnd = capEndTree.Branches[i][capEndTree.Branches[i].Count() - 1].Value;
                        llineEnd = Math.Max(0, Math.Min(llineEnd, 7));
                        if (llineEnd == 0) pen.EndCap = LineCap.Flat;
                        if (llineEnd == 1) pen.EndCap = LineCap.Square;
                        if (llineEnd == 2) pen.EndCap = LineCap.Round;
                        if (llineEnd == 3) pen.EndCap = LineCap.Triangle;
                        if (llineEnd == 4) pen.EndCap = LineCap.SquareAnchor;
                        if (llineEnd == 5) pen.EndCap = LineCap.RoundAnchor;
                        if (llineEnd == 6) pen.EndCap = LineCap.DiamondAnchor;
                        if (llineEnd == 7) pen.EndCap = LineCap.ArrowAnchor;
                    }

                    #endregion Collect Properties

                    // A fresh Graphics is opened on the same copy for each item, so strokes
                    // accumulate. Anti-aliasing and gamma-corrected compositing smooth the edges
                    // of every stamp.
                    using (Graphics g = Graphics.FromImage(cloned))
                    {
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        g.CompositingMode = CompositingMode.SourceOver;
                        g.CompositingQuality = CompositingQuality.GammaCorrected;

                        #region Draw Curve

                        // draw Curve >________________________________________________________________________________________________________
                        if (geoGooTree.Branches[i][j] is GH_Curve)
                        {
                            // Open curves are stroked, and closed curves are stroked and
                            // optionally filled. The checks below choose between a plain pen
                            // stroke and a chain of stamped dots.
                            Curve crv = ((GH_Curve)geoGooTree.Branches[i][j]).Value;

                            // A zero pen width draws nothing for an open curve.
                            if (!crv.IsClosed && penWid!=0)
                            {
                                int fadedColor = colStart;
                                float radius = (float)(penWid * 0.5);
                                RectangleF rect = new RectangleF();

                                if (crv.Degree > 1)
                                {
                                    // Smooth open curves are divided into divideCount segments
                                    // including both ends, giving divideCount+1 points to draw
                                    // through.
                                    crv.DivideByCount(divideCount, true, out Point3d[] points);
                                    PointF[] squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(points);

                                    // line
                                    if (brushTouch == 0 && penShrink == 0 && colFade == 0
                                         && hatch < 0 && patterns.Count == 0)
                                    { g.DrawCurve(pen, squarePts); }
                                    // point
                                    else
                                    {
                                        // Stamp mode: any non-zero brushTouch, penShrink or
                                        // colFade, a hatch style or a pattern turns the curve into
                                        // one dot per division point, each with its own grey and
                                        // radius.
                                        for (int n = 0; n < squarePts.Length; n++)
                                        {
                                            // A positive colFade moves the grey linearly from
                                            // colStart toward 255 times colFade along the points.
                                            // With colStart 0, colFade 1 and 201 points, point 100
                                            // gets 255/201*100, truncated to 126.
                                            if (colFade > 0)
                                                fadedColor = colStart + (int)((255.0 * colFade - colStart) / squarePts.Length * (n));
                                            // A negative colFade starts from 255 minus colStart
                                            // and descends by the same kind of step; with colStart
                                            // 0 and colFade -1 it runs from 255 toward 0. The
                                            // clamp below keeps any result inside 0..255.
                                            if (colFade < 0)
                                                fadedColor = 255 - colStart - (int)((255.0 * -colFade - colStart) / squarePts.Length * (n));
                                            fadedColor = Math.Max(0, Math.Min(255, fadedColor));
                                            Color rCol = Color.FromArgb(fadedColor, fadedColor, fadedColor);

                                            // circle's radius
                                            radius = (float)(penWid * 0.5);
                                            // A positive penShrink narrows the dots toward the
                                            // end. With penWid 10, penShrink 1 and 11 points, the
                                            // radius is 5 at the first point and (10 -
                                            // 10/11*10)*0.5, about 0.45, at the last. A negative
                                            // value narrows toward the start instead.
                                            if (penShrink > 0) radius = (float)((penWid - penWid * penShrink / squarePts.Length * n) * 0.5);
                                            if (penShrink < 0) radius = (float)((penWid - penWid * -penShrink / squarePts.Length * (squarePts.Length - 1 - n)) * 0.5);

                                            // drawing the ellipse pattern
                                            rect = new RectangleF((float)(squarePts[n].X - radius), (float)(squarePts[n].Y - radius), 2 * radius, 2 * radius);

                                            // customized pattern temporary graphics path
                                            GraphicsPath gPaComplex = new System.Drawing.Drawing2D.GraphicsPath();
                                            // Pattern curves replace the circle. Their joint
                                            // bounding box is scaled about its centre until its
                                            // diagonal is 1.412 times the dot diameter, then moved
                                            // onto this point. The scale factor is taken from the
                                            // current diagonal each time, so the size does not
                                            // build up from point to point; radius 5 always gives
                                            // a diagonal of about 14.12.
                                            if (patterns.Count > 0)
                                            {
                                                // Union
                                                BoundingBox bb = BoundingBox.Empty;
                                                foreach (Curve crvC in patterns) bb.Union(crvC.GetBoundingBox(true));
                                                Vector3d cenBB = (Vector3d)bb.Center;
                                                Vector3d cenMove = new Vector3d(points[n]) - cenBB;

                                                foreach (Curve crvC in patterns)
                                                {
                                                    crvC.Transform(Transform.Scale(bb.Center, (radius * 2f * 1.412) / bb.Diagonal.Length));
                                                    crvC.Transform(Transform.Translation(cenMove));
                                                    gPaComplex.AddPath(CrvToGraphicsPath(crvC, divideCount), false);
                                                }
                                            }

                                            // Pen - temporary
                                            if (brushTouch == 0 && hatch < 0)
                                            {
                                                // Plain dots are a solid disc, or the filled pattern
                                                // path, in this point's faded grey.
                                                SolidBrush bSolidB = new SolidBrush(rCol);
                                                if (patterns.Count == 0) g.FillEllipse(bSolidB, rect);
                                                if (patterns.Count > 0) { g.FillPath(bSolidB, gPaComplex); gPaComplex.Dispose(); }
                                                bSolidB.Dispose();
                                            }
                                            // Hatch - temporary
                                            if (brushTouch == 0 && hatch >= 0)
                                            {
                                                // Hatch dots draw white hatch lines over the faded
                                                // grey. hatch must be a defined HatchStyle value,
                                                // and any negative value turns hatching off.
                                                Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, rCol);
                                                if (patterns.Count == 0) g.FillEllipse(bHatchB, rect);
                                                if (patterns.Count > 0) { g.FillPath(bHatchB, gPaComplex); gPaComplex.Dispose(); }
                                                bHatchB.Dispose();
                                            }
                                            // Brush - temporary
                                            if (brushTouch > 0)
                                            {
                                                if (patterns.Count == 0)
                                                {
                                                    // Soft dots use a path gradient over the disc that
                                                    // goes from solid grey at the point to transparent
                                                    // at the rim.
                                                    GraphicsPath gPath = new System.Drawing.Drawing2D.GraphicsPath(); gPath.AddEllipse(rect);
                                                    PathGradientBrush gBrush = new PathGradientBrush(gPath);
                                                    gBrush.CenterPoint = squarePts[n];
                                                    gBrush.CenterColor = Color.FromArgb(fadedColor, fadedColor, fadedColor);
                                                    gBrush.SurroundColors = new Color[] { Color.Transparent };
                                                    // brushTouch is the focus of the triangular blend:
                                                    // the grey peaks at that fraction of the way from
                                                    // rim to centre and fades to transparent on both
                                                    // sides. So 1 gives a solid centre, and 0.5 gives a
                                                    // ring halfway out.
                                                    gBrush.SetBlendTriangularShape((float)brushTouch, 1.0F);
                                                    gBrush.WrapMode = WrapMode.Clamp;
                                                    g.FillPath(gBrush, gPath);
                                                    gBrush.Dispose();
                                                    gPath.Dispose();

                                                    // A hatch over a soft dot has a transparent
                                                    // background, so only the white lines are added on
                                                    // top of the gradient.
                                                    if (hatch >= 0)
                                                    {
                                                        Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                                        g.FillEllipse(bHatchB, rect);
                                                        bHatchB.Dispose();
                                                    }
                                                }
                                                if (patterns.Count > 0)
                                                {
                                                    PathGradientBrush gBrush = new PathGradientBrush(gPaComplex);
                                                    gBrush.CenterPoint = squarePts[n];
                                                    gBrush.CenterColor = Color.FromArgb(fadedColor, fadedColor, fadedColor);
                                                    gBrush.SurroundColors = new Color[] { Color.Transparent };
                                                    gBrush.SetBlendTriangularShape((float)brushTouch, 1.0F);
                                                    gBrush.WrapMode = WrapMode.Clamp;
                                                    g.FillPath(gBrush, gPaComplex);
                                                    gBrush.Dispose();

                                                    if (hatch >= 0)
                                                    {
                                                        Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                                        g.FillPath(bHatchB, gPaComplex);
                                                        bHatchB.Dispose();
                                                    }

                                                    gPaComplex.Dispose();
                                                }
                                            }
                                        }
                                    }
                                }

                                // Degree 1 open curves are drawn with DrawLines through their
                                // vertices in plain mode. In stamp mode the rebuilt NURBS curve is
                                // re-divided into divideCount segments, so dots are evenly spaced
                                // along the segments instead of sitting only on the corners.
                                if (crv.Degree <= 1)
                                {
                                    crv.TryGetPolyline(out Polyline pLine);
                                    NurbsCurve curve = pLine.ToNurbsCurve();
                                    Point3d[] controlPts = new DM_Curve().ControlPoints(curve).ToArray();
                                    PointF[] squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(controlPts);

                                    // line
                                    if (brushTouch == 0 && penShrink == 0 && colFade == 0
                                         && hatch < 0 && patterns.Count == 0)
                                    { g.DrawLines(pen, squarePts); }
                                    // point
                                    else
                                    {
                                        // controlPts now holds the division points, and the
                                        // pattern placement further down uses them as centres.
                                        curve.DivideByCount(divideCount, true, out controlPts);
                                        squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(controlPts);

                                        for (int n = 0; n < squarePts.Length; n++)
                                        {
                                            if (colFade > 0)
                                                fadedColor = colStart + (int)((255.0 * colFade - colStart) / squarePts.Length * (n));
                                            if (colFade < 0)
                                                fadedColor = 255 - colStart - (int)((255.0 * -colFade - colStart) / squarePts.Length * (n));
                                            fadedColor = Math.Max(0, Math.Min(255, fadedColor));
                                            Color rCol = Color.FromArgb(fadedColor, fadedColor, fadedColor);

                                            // circle's radius
                                            radius = (float)(penWid * 0.5);
                                            if (penShrink > 0) radius = (float)((penWid - penWid * penShrink / squarePts.Length * n) * 0.5);
                                            if (penShrink < 0) radius = (float)((penWid - penWid * -penShrink / squarePts.Length * (squarePts.Length - 1 - n)) * 0.5);

                                            // drawing the ellipse pattern
                                            rect = new RectangleF((float)(squarePts[n].X - radius), (float)(squarePts[n].Y - radius), 2 * radius, 2 * radius);

                                            // customized pattern temporary graphics path
                                            GraphicsPath gPaComplex = new System.Drawing.Drawing2D.GraphicsPath();
                                            if (patterns.Count > 0)
                                            {
                                                // Union
                                                BoundingBox bb = BoundingBox.Empty;
                                                foreach (Curve crvC in patterns) bb.Union(crvC.GetBoundingBox(true));
                                                Vector3d cenBB = (Vector3d)bb.Center;
                                                Vector3d cenMove = new Vector3d(controlPts[n]) - cenBB;

                                                foreach (Curve crvC in patterns)
                                                {
                                                    crvC.Transform(Transform.Scale(bb.Center, (radius * 2f * 1.412) / bb.Diagonal.Length));
                                                    crvC.Transform(Transform.Translation(cenMove));
                                                    gPaComplex.AddPath(CrvToGraphicsPath(crvC, divideCount), false);
                                                }
                                            }

                                            // Pen - temporary
                                            if (brushTouch == 0 && hatch < 0)
                                            {
                                                SolidBrush bSolidB = new SolidBrush(rCol);
                                                if (patterns.Count == 0) g.FillEllipse(bSolidB, rect);
                                                if (patterns.Count > 0) { g.FillPath(bSolidB, gPaComplex); gPaComplex.Dispose(); }
                                                bSolidB.Dispose();
                                            }
                                            // Hatch - temporary
                                            if (brushTouch == 0 && hatch >= 0)
                                            {
                                                Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, rCol);
                                                if (patterns.Count == 0) g.FillEllipse(bHatchB, rect);
                                                if (patterns.Count > 0) { g.FillPath(bHatchB, gPaComplex); gPaComplex.Dispose(); }
                                                bHatchB.Dispose();
                                            }
                                            // Brush - temporary
                                            if (brushTouch > 0)
                                            {
                                                if (patterns.Count == 0)
                                                {
                                                    GraphicsPath gPath = new System.Drawing.Drawing2D.GraphicsPath(); gPath.AddEllipse(rect);
                                                    PathGradientBrush gBrush = new PathGradientBrush(gPath);
                                                    gBrush.CenterPoint = squarePts[n];
                                                    gBrush.CenterColor = Color.FromArgb(fadedColor, fadedColor, fadedColor);
                                                    gBrush.SurroundColors = new Color[] { Color.Transparent };
                                                    gBrush.SetBlendTriangularShape((float)brushTouch, 1.0F);
                                                    gBrush.WrapMode = WrapMode.Clamp;
                                                    g.FillPath(gBrush, gPath); gPath.Dispose();
                                                    gBrush.Dispose();

                                                    if (hatch >= 0)
                                                    {
                                                        Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                                        g.FillEllipse(bHatchB, rect);
                                                        bHatchB.Dispose();
                                                    }
                                                }
                                                if (patterns.Count > 0)
                                                {
                                                    PathGradientBrush gBrush = new PathGradientBrush(gPaComplex);
                                                    gBrush.CenterPoint = squarePts[n];
                                                    gBrush.CenterColor = Color.FromArgb(fadedColor, fadedColor, fadedColor);
                                                    gBrush.SurroundColors = new Color[] { Color.Transparent };
                                                    gBrush.SetBlendTriangularShape((float)brushTouch, 1.0F);
                                                    gBrush.WrapMode = WrapMode.Clamp;
                                                    g.FillPath(gBrush, gPaComplex);
                                                    gBrush.Dispose();

                                                    if (hatch >= 0)
                                                    {
                                                        Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                                        g.FillPath(bHatchB, gPaComplex);
                                                        bHatchB.Dispose();
                                                    }

                                                    gPaComplex.Dispose();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Closed curves collect their outline in gPath for the optional fill,
                            // which is drawn after any stroke or dots. The fill does not depend on
                            // penWid, so a zero width still allows a filled shape without an
                            // outline.
                            if (crv.IsClosed)
                            {
                                int fadedColor = colStart;
                                float radius = (float)(penWid * 0.5);
                                RectangleF rect = new System.Drawing.RectangleF();

                                GraphicsPath gPath = new System.Drawing.Drawing2D.GraphicsPath();
                                if (crv.Degree > 1)
                                {
                                    // The floor of 4 is written back into divideCount, so later
                                    // items without their own divide value keep at least 4.
                                    divideCount = Math.Max(4, divideCount);
                                    crv.DivideByCount(divideCount, false, out Point3d[] points);
                                    PointF[] squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(points);

                                    // Geometry - default pattern
                                    gPath.AddClosedCurve(squarePts);
                                    // With every effect off, the outline is drawn with the pen as
                                    // one closed spline.
                                    if (brushTouch == 0 && penShrink == 0 && colFade == 0 && penWid != 0
                                        && hatch < 0 && patterns.Count == 0)
                                    { g.DrawClosedCurve(pen, squarePts); }

                                    // point
                                    if (penWid != 0)
                                    {
                                        // Unlike the open case, this stamping is not an else
                                        // branch. With a non-zero width it runs even after the
                                        // plain outline, laying dots along it.
                                        for (int n = 0; n < squarePts.Length; n++)
                                        {
                                            if (colFade > 0)
                                                fadedColor = colStart + (int)((255.0 * colFade - colStart) / squarePts.Length * (n));
                                            if (colFade < 0)
                                                fadedColor = 255 - colStart - (int)((255.0 * -colFade - colStart) / squarePts.Length * (n));
                                            fadedColor = Math.Max(0, Math.Min(255, fadedColor));
                                            Color rCol = Color.FromArgb(fadedColor, fadedColor, fadedColor);

                                            // circle's radius
                                            radius = (float)(penWid * 0.5);
                                            if (penShrink > 0) radius = (float)((penWid - penWid * penShrink / squarePts.Length * n) * 0.5);
                                            if (penShrink < 0) radius = (float)((penWid - penWid * -penShrink / squarePts.Length * (squarePts.Length - 1 - n)) * 0.5);

                                            // drawing the ellipse pattern
                                            rect = new RectangleF((float)(squarePts[n].X - radius), (float)(squarePts[n].Y - radius), 2 * radius, 2 * radius);

                                            // customized pattern temporary graphics path
                                            GraphicsPath gPaComplex = new System.Drawing.Drawing2D.GraphicsPath();
                                            if (patterns.Count > 0)
                                            {
                                                // Union
                                                BoundingBox bb = BoundingBox.Empty;
                                                foreach (Curve crvC in patterns) bb.Union(crvC.GetBoundingBox(true));
                                                Vector3d cenBB = (Vector3d)bb.Center;
                                                Vector3d cenMove = new Vector3d(points[n]) - cenBB;

                                                foreach (Curve crvC in patterns)
                                                {
                                                    crvC.Transform(Transform.Scale(bb.Center, (radius * 2f * 1.412) / bb.Diagonal.Length));
                                                    crvC.Transform(Transform.Translation(cenMove));
                                                    gPaComplex.AddPath(CrvToGraphicsPath(crvC, divideCount), false);
                                                }
                                            }

                                            // Pen - temporary
                                            if (brushTouch == 0 && hatch < 0)
                                            {
                                                SolidBrush bSolidB = new SolidBrush(rCol);
                                                if (patterns.Count == 0) g.FillEllipse(bSolidB, rect);
                                                if (patterns.Count > 0) { g.FillPath(bSolidB, gPaComplex); gPaComplex.Dispose(); }
                                                bSolidB.Dispose();
                                            }
                                            // Hatch - temporary
                                            if (brushTouch == 0 && hatch >= 0)
                                            {
                                                Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, rCol);
                                                if (patterns.Count == 0) g.FillEllipse(bHatchB, rect);
                                                if (patterns.Count > 0) { g.FillPath(bHatchB, gPaComplex); gPaComplex.Dispose(); }
                                                bHatchB.Dispose();
                                            }
                                            // Brush - temporary
                                            if (brushTouch > 0)
                                            {
                                                if (patterns.Count == 0)
                                                {
                                                    GraphicsPath gPathC = new System.Drawing.Drawing2D.GraphicsPath(); gPathC.AddEllipse(rect);
                                                    PathGradientBrush gBrush = new PathGradientBrush(gPathC);
                                                    gBrush.CenterPoint = squarePts[n];
                                                    gBrush.CenterColor = Color.FromArgb(fadedColor, fadedColor, fadedColor);
                                                    gBrush.SurroundColors = new Color[] { Color.Transparent };
                                                    gBrush.SetBlendTriangularShape((float)brushTouch, 1.0F);
                                                    gBrush.WrapMode = WrapMode.Clamp;
                                                    g.FillPath(gBrush, gPathC);
                                                    gBrush.Dispose();
                                                    gPathC.Dispose();

                                                    if (hatch >= 0)
                                                    {
                                                        Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                                        g.FillEllipse(bHatchB, rect);
                                                        bHatchB.Dispose();
                                                    }
                                                }
                                                if (patterns.Count > 0)
                                                {
                                                    PathGradientBrush gBrush = new PathGradientBrush(gPaComplex);
                                                    gBrush.CenterPoint = squarePts[n];
                                                    gBrush.CenterColor = Color.FromArgb(fadedColor, fadedColor, fadedColor);
                                                    gBrush.SurroundColors = new Color[] { Color.Transparent };
                                                    gBrush.SetBlendTriangularShape((float)brushTouch, 1.0F);
                                                    gBrush.WrapMode = WrapMode.Clamp;
                                                    g.FillPath(gBrush, gPaComplex);
                                                    gBrush.Dispose();

                                                    if (hatch >= 0)
                                                    {
                                                        Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                                        g.FillPath(bHatchB, gPaComplex);
                                                        bHatchB.Dispose();
                                                    }

                                                    gPaComplex.Dispose();
                                                }
                                            }
                                        }
                                    }
                                }
                                if (crv.Degree <= 1)
                                {
                                    crv.TryGetPolyline(out Polyline pLine);
                                    NurbsCurve curve = pLine.ToNurbsCurve();
                                    Point3d[] controlPts = new DM_Curve().ControlPoints(curve).ToArray();
                                    PointF[] squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(controlPts);

                                    // Geometry Order: curve - default pattern
                                    gPath.AddPolygon(squarePts);
                                    // Closed degree 1 curves follow the same rule with DrawPolygon
                                    // through the vertices. The fill path uses those vertices,
                                    // while the dots below use evenly spaced division points of
                                    // the rebuilt curve.
                                    if (brushTouch == 0 && penShrink == 0 && colFade == 0 && penWid != 0
                                        && hatch < 0 && patterns.Count == 0)
                                    { g.DrawPolygon(pen, squarePts); }

                                    // point
                                    if (penWid != 0)
                                    {
                                        curve.DivideByCount(divideCount, true, out controlPts);
                                        squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(controlPts);

                                        for (int n = 0; n < squarePts.Length; n++)
                                        {
                                            if (colFade > 0)
                                                fadedColor = colStart + (int)((255.0 * colFade - colStart) / squarePts.Length * (n));
                                            if (colFade < 0)
                                                fadedColor = 255 - colStart - (int)((255.0 * -colFade - colStart) / squarePts.Length * (n));
                                            fadedColor = Math.Max(0, Math.Min(255, fadedColor));
                                            Color rCol = Color.FromArgb(fadedColor, fadedColor, fadedColor);

                                            // circle's radius
                                            radius = (float)(penWid * 0.5);
                                            if (penShrink > 0) radius = (float)((penWid - penWid * penShrink / squarePts.Length * n) * 0.5);
                                            if (penShrink < 0) radius = (float)((penWid - penWid * -penShrink / squarePts.Length * (squarePts.Length - 1 - n)) * 0.5);

                                            // drawing the ellipse pattern
                                            rect = new RectangleF((float)(squarePts[n].X - radius), (float)(squarePts[n].Y - radius), 2 * radius, 2 * radius);

                                            // customized pattern temporary graphics path
                                            GraphicsPath gPaComplex = new System.Drawing.Drawing2D.GraphicsPath();
                                            if (patterns.Count > 0)
                                            {
                                                // Union
                                                BoundingBox bb = BoundingBox.Empty;
                                                foreach (Curve crvC in patterns) bb.Union(crvC.GetBoundingBox(true));
                                                Vector3d cenBB = (Vector3d)bb.Center;
                                                Vector3d cenMove = new Vector3d(controlPts[n]) - cenBB;

                                                foreach (Curve crvC in patterns)
                                                {
                                                    crvC.Transform(Transform.Scale(bb.Center, (radius * 2f * 1.412) / bb.Diagonal.Length));
                                                    crvC.Transform(Transform.Translation(cenMove));
                                                    gPaComplex.AddPath(CrvToGraphicsPath(crvC, divideCount), false);
                                                }
                                            }

                                            // Pen - temporary
                                            if (brushTouch == 0 && hatch < 0)
                                            {
                                                SolidBrush bSolidB = new SolidBrush(rCol);
                                                if (patterns.Count == 0) g.FillEllipse(bSolidB, rect);
                                                if (patterns.Count > 0) { g.FillPath(bSolidB, gPaComplex); gPaComplex.Dispose(); }
                                                bSolidB.Dispose();
                                            }
                                            // Hatch - temporary
                                            if (brushTouch == 0 && hatch >= 0)
                                            {
                                                Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, rCol);
                                                if (patterns.Count == 0) g.FillEllipse(bHatchB, rect);
                                                if (patterns.Count > 0) { g.FillPath(bHatchB, gPaComplex); gPaComplex.Dispose(); }
                                                bHatchB.Dispose();
                                            }
                                            // Brush - temporary
                                            if (brushTouch > 0)
                                            {
                                                if (patterns.Count == 0)
                                                {
                                                    GraphicsPath gPathC = new System.Drawing.Drawing2D.GraphicsPath(); gPathC.AddEllipse(rect);
                                                    PathGradientBrush gBrush = new PathGradientBrush(gPathC);
                                                    gBrush.CenterPoint = squarePts[n];
                                                    gBrush.CenterColor = Color.FromArgb(fadedColor, fadedColor, fadedColor);
                                                    gBrush.SurroundColors = new Color[] { Color.Transparent };
                                                    gBrush.SetBlendTriangularShape((float)brushTouch, 1.0F);
                                                    gBrush.WrapMode = WrapMode.Clamp;
                                                    g.FillPath(gBrush, gPathC);
                                                    gBrush.Dispose();
                                                    gPathC.Dispose();

                                                    if (hatch >= 0)
                                                    {
                                                        Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                                        g.FillEllipse(bHatchB, rect);
                                                        bHatchB.Dispose();
                                                    }
                                                }
                                                if (patterns.Count > 0)
                                                {
                                                    PathGradientBrush gBrush = new PathGradientBrush(gPaComplex);
                                                    gBrush.CenterPoint = squarePts[n];
                                                    gBrush.CenterColor = Color.FromArgb(fadedColor, fadedColor, fadedColor);
                                                    gBrush.SurroundColors = new Color[] { Color.Transparent };
                                                    gBrush.SetBlendTriangularShape((float)brushTouch, 1.0F);
                                                    gBrush.WrapMode = WrapMode.Clamp;
                                                    g.FillPath(gBrush, gPaComplex);
                                                    gBrush.Dispose();

                                                    if (hatch >= 0)
                                                    {
                                                        Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                                        g.FillPath(bHatchB, gPaComplex);
                                                        bHatchB.Dispose();
                                                    }

                                                    gPaComplex.Dispose();
                                                }
                                            }
                                        }
                                    }
                                }
                                
                                // Fill Mode Order
                                if (!fillMode) gPath.FillMode = FillMode.Alternate;
                                // Alternate leaves areas covered an even number of times empty,
                                // while Winding fills every area with a non-zero winding count. A
                                // star drawn as one crossing outline therefore keeps its centre
                                // empty under Alternate and filled under Winding. Each closed
                                // curve has its own path, so separate curves never cut holes in
                                // one another.
                                if (fillMode) gPath.FillMode = FillMode.Winding;

                                // infill color brush setup - temporary
                                if (fill)
                                {
                                    // A hard fill uses a new solid brush in the colStart grey. It
                                    // paints after the dots, so it covers the parts of them inside
                                    // the outline.
                                    if (brushTouch == 0)
                                    {
                                        brush = new SolidBrush(Color.FromArgb(colStart, colStart, colStart));
                                        g.FillPath(brush, gPath);
                                    }

                                    // A soft fill centres a path gradient on the middle of the
                                    // outline's bounds and fades to transparent at the outline,
                                    // shaped by the same brushTouch focus.
                                    if (brushTouch > 0 && gPath != null)
                                    {
                                        PathGradientBrush gBrush = new PathGradientBrush(gPath);
                                        RectangleF gBound = gPath.GetBounds();
                                        gBrush.CenterPoint = new PointF(gBound.X + (gBound.Width * 0.5f), gBound.Y + (gBound.Height * 0.5f));
                                        gBrush.CenterColor = Color.FromArgb(colStart, colStart, colStart);
                                        gBrush.SurroundColors = new Color[] { Color.Transparent };
                                        gBrush.SetBlendTriangularShape((float)brushTouch, 1.0F);
                                        gBrush.WrapMode = WrapMode.Clamp;
                                        g.FillPath(gBrush, gPath);
                                        gBrush.Dispose();
                                    }

                                    // Hatching over the fill adds white lines only, on a
                                    // transparent background.
                                    if (hatch >= 0)
                                    {
                                        Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                        g.FillPath(bHatchB, gPath);
                                        bHatchB.Dispose();
                                    }
                                }

                                gPath.Dispose();
                            }
                        }
                        // <_______________________________________________________________________________________________________draw Curve

                        #endregion

                        #region Draw Point

                        // draw Point >________________________________________________________________________________________________________
                        if (geoGooTree.Branches[i][j] is GH_Point)
                        {
                            // Points are mirrored by negating Y, so Rhino's upward Y maps to
                            // downward image rows; for example, (40, -25) lands at pixel (40, 25).
                            Point3d point = ((GH_Point)geoGooTree.Branches[i][j]).Value;

                            if (penWid != 0)
                            {
                                int fadedColor = colStart;
                                // Points use colStart as it is, with no fade or shrink, and a zero
                                // pen width skips them.
                                Color rCol = Color.FromArgb(fadedColor, fadedColor, fadedColor);

                                // circle's radius
                                float radius = (float)(penWid * 0.5);

                                // Geometry Order: Customized - default pattern - unfilled
                                PointF pt = new PointF((float)point.X, (float)-point.Y);
                                RectangleF rect = new RectangleF(pt.X - radius, pt.Y - radius, 2 * radius, 2 * radius);

                                // customized pattern temporary graphics path
                                GraphicsPath gPaComplex = new System.Drawing.Drawing2D.GraphicsPath();
                                if (patterns.Count > 0)
                                {
                                    // Union
                                    BoundingBox bb = BoundingBox.Empty;
                                    foreach (Curve crvC in patterns)
                                    {
                                        bb.Union(crvC.GetBoundingBox(true));
                                    }
                                    Vector3d cenBB = (Vector3d)bb.Center;
                                    Vector3d cenMove = new Vector3d(point) - cenBB;

                                    foreach (Curve crvC in patterns)
                                    {
                                        crvC.Transform(Transform.Scale(bb.Center, (radius * 2f * 1.412) / bb.Diagonal.Length));
                                        crvC.Transform(Transform.Translation(cenMove));
                                        gPaComplex.AddPath(CrvToGraphicsPath(crvC, divideCount), false);
                                    }
                                }

                                // Pen - temporary
                                if (brushTouch == 0 && hatch < 0)
                                {
                                    // Plain point dots reuse the item brush, grey at colStart.
                                    if (patterns.Count == 0) g.FillEllipse(brush, rect);
                                    if (patterns.Count > 0) g.FillPath(brush, gPaComplex);
                                }
                                // Hatch - temporary
                                if (brushTouch == 0 && hatch >= 0)
                                {
                                    Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, rCol);
                                    if (patterns.Count == 0) g.FillEllipse(bHatchB, rect);
                                    if (patterns.Count > 0) { g.FillPath(bHatchB, gPaComplex); gPaComplex.Dispose(); }
                                    bHatchB.Dispose();
                                }

                                // Brush - temporary
                                if (brushTouch > 0)
                                {
                                    if (patterns.Count == 0)
                                    {
                                        GraphicsPath gPath = new System.Drawing.Drawing2D.GraphicsPath(); gPath.AddEllipse(rect);
                                        PathGradientBrush gBrush = new PathGradientBrush(gPath);
                                        gBrush.CenterPoint = pt;
                                        gBrush.CenterColor = Color.FromArgb(fadedColor, fadedColor, fadedColor);
                                        gBrush.SurroundColors = new Color[] { Color.Transparent };
                                        gBrush.SetBlendTriangularShape((float)brushTouch, 1.0F);
                                        gBrush.WrapMode = WrapMode.Clamp;
                                        g.FillPath(gBrush, gPath);
                                        gBrush.Dispose();
                                        gPath.Dispose();

                                        if (hatch >= 0)
                                        {
                                            Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                            g.FillEllipse(bHatchB, rect);
                                            bHatchB.Dispose();
                                        }
                                    }

                                    if (patterns.Count > 0)
                                    {
                                        PathGradientBrush gBrush = new PathGradientBrush(gPaComplex);
                                        gBrush.CenterPoint = pt;
                                        gBrush.CenterColor = Color.FromArgb(fadedColor, fadedColor, fadedColor);
                                        gBrush.SurroundColors = new Color[] { Color.Transparent };
                                        gBrush.SetBlendTriangularShape((float)brushTouch, 1.0F);
                                        gBrush.WrapMode = WrapMode.Clamp;
                                        g.FillPath(gBrush, gPaComplex);
                                        gBrush.Dispose();

                                        if (hatch >= 0)
                                        {
                                            Brush bHatchB = new HatchBrush((HatchStyle)hatch, Color.White, Color.Transparent);
                                            g.FillPath(bHatchB, gPaComplex);
                                            bHatchB.Dispose();
                                        }

                                        gPaComplex.Dispose();
                                    }
                                }
                            }
                        }
                        // <_______________________________________________________________________________________________________draw Point

                        #endregion

                    }

                    // The pen and brush of this item are released before the next item builds its
                    // own.
                    pen.Dispose(); brush.Dispose();
                }
            }

            return cloned;
        }

        // Basic function to height map geometry
        public Bitmap HeightMapDrawing(int canvasWidth, int canvasHeight, GH_Structure<GH_Curve> crvTree, List<int> colours, List<int> blurRads, List<int> iterarions)
        {
            // Canvas
            SolidBrush colBrush = new SolidBrush(Color.Black); // colour of the curve behind
            // Builds a height map. Each branch of curves becomes one grey shape on its own layer,
            // which is blurred, clipped back to its own footprint and merged into a black canvas
            // by taking the larger value per channel. Overlapping shapes therefore show the
            // brighter level, not a sum. Grey level, blur radius and iteration count come from the
            // lists by branch index.
            Bitmap bitmapMain = new Bitmap(canvasWidth, canvasHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmapMain))
            {
                g.FillRectangle(colBrush, new System.Drawing.Rectangle(0, 0, canvasWidth, canvasHeight)); 
            }

            #region Default Values
            // The first entries are read before the loop, so all three lists must hold at least
            // one value.
            int intensity = colours[0];
            int blurRad = blurRads[0];
            int iteration = iterarions[0];
            #endregion

            for (int i = 0; i < crvTree.Branches.Count; i++)
            {                
                // All curves of a branch go into one path with winding fill. Where curves drawn in
                // the same direction overlap, they fill as one area rather than cancelling as they
                // would in Alternate mode.
                GraphicsPath gPath = new System.Drawing.Drawing2D.GraphicsPath();              
                gPath.FillMode = FillMode.Winding;

                #region Collect Properties

                // A list shorter than the branch count keeps the value set for the previous
                // branch, which past the end of the list is its last entry. For example, colours
                // [200, 120] over four branches give 200, 120, 120, 120.
                if (colours.Count > i) intensity = colours[i];
                if (blurRads.Count > i) blurRad = blurRads[i];
                if (iterarions.Count > i) iteration = iterarions[i];

                #endregion

                for (int j = 0; j < crvTree.Branches[i].Count; j++)
                {
                    // Empty entries and invalid curves are skipped rather than stopping the
                    // branch.
                    if (crvTree.Branches[i][j] == null) continue;

                    Curve crv = ((GH_Curve)crvTree.Branches[i][j]).Value;
                    if (!crv.IsValid) continue;
                    if (crv.Degree > 1)
                    {
                        double interval = 1.0;
                        // The division count follows the curve length at one point per unit, with
                        // at least 4, so a curve 37.6 units long gets 38 segments. Every curve,
                        // open or closed, is added as a closed figure.
                        int divideCount = Convert.ToInt32(crv.GetLength() / interval);
                        divideCount = Math.Max(4, divideCount);

                        crv.DivideByCount(divideCount, false, out Point3d[] points);
                        PointF[] squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(points); // required for curves based on raw points

                        // Geometry Order: curve - default pattern - unfilled
                        gPath.AddClosedCurve(squarePts);
                    }
                    if (crv.Degree <= 1)
                    {
                        crv.TryGetPolyline(out Polyline pLine);
                        NurbsCurve curve = pLine.ToNurbsCurve();
                        Point3d[] controlPts = new DM_Curve().ControlPoints(curve).ToArray();
                        PointF[] squarePts = new DM_Point().Point3dArrayToMirrorPointFArray(controlPts); // required for curves based on raw points

                        // Geometry Order: default pattern - unfilled
                        gPath.AddPolygon(squarePts);
                    }
                }

                // Colour Brush
                // Surface by curves
                Bitmap heightBitmap = new Bitmap(canvasWidth, canvasHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // The grey level is clamped to 0..255, so -20 gives black.
                intensity = Math.Max(0, Math.Min(255, intensity));
                colBrush.Color = Color.FromArgb(intensity, intensity, intensity);
                using (Graphics g = Graphics.FromImage(heightBitmap))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.CompositingMode = CompositingMode.SourceOver;
                    g.CompositingQuality = CompositingQuality.GammaCorrected;

                    // The shape is filled on its own transparent layer, so blurring it does not
                    // disturb shapes already merged into the canvas.
                    g.FillPath(colBrush, gPath);
                }
                gPath.Dispose();

                // Blur
                Bitmap bitmapFilter = heightBitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmapMain.Width, canvasHeight), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                GaussianBlurParallel filter = new GaussianBlurParallel(heightBitmap);
                // Process is called iteration times with blurRad, and each result replaces
                // heightBitmap; an iteration count of 0 keeps the sharp fill.
                for (int j = 0; j < iteration; j++) heightBitmap = filter.Process((int)blurRad);

                // ApplyMask blacks out every pixel where the mask is black, so the blur stays
                // inside the shape's footprint.
                ApplyMask applyMask = new ApplyMask(bitmapFilter);
                heightBitmap = applyMask.Apply(heightBitmap);

                Merge merge = new Merge(heightBitmap);
                // Merge keeps the larger value of layer and canvas per pixel, so a darker later
                // shape does not darken an earlier brighter one.
                bitmapMain = merge.Apply(bitmapMain);
            }
            colBrush.Dispose();
            return bitmapMain;
        }

        // Gaussian Blur with parallel coding
        public Bitmap BumpGaussianBlurParallel(Bitmap bitmap, int blurRad, int iteration)
        {
            // Blurs a 24bpp version of the bitmap with the parallel Gaussian filter, then blacks
            // out whatever was black in the input, so the background stays black after blurring.
            Bitmap filteredImage = (Bitmap)bitmap.Clone();
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                filteredImage = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Process runs iteration times with blurRad, and each result replaces filteredImage.
            // Zero iterations return the unblurred converted copy, which is still masked.
            GaussianBlurParallel filter = new GaussianBlurParallel(filteredImage);
            for (int i = 0; i < iteration; i++) filteredImage = filter.Process(blurRad);

            // The 8bpp mask is made from the input, not from the blurred image, so it keeps the
            // original sharp edges.
            Bitmap bitmapMask = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            ApplyMask applyMask = new ApplyMask(bitmapMask);
            filteredImage = applyMask.Apply(filteredImage);

            return filteredImage;
        }

        // Fast blur
        public Bitmap BumpFastBoxBlur(Bitmap bitmap, Bitmap bmpTexture, byte blurSizeX, byte blurSizeY, int iteration, bool texture_ON)
        {
            // Box-blurs a 24bpp version of the bitmap, masks it by the input's black areas and
            // stretches the contrast. It can also combine a texture by keeping the darker of the
            // two values per pixel inside the mask.
            Bitmap filteredImage = (Bitmap)bitmap.Clone();
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                filteredImage = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // FastBoxBlur takes separate horizontal and vertical kernel sizes as bytes, so each is
            // at most 255.
            FastBoxBlur boxfilter = new FastBoxBlur();
            boxfilter.HorizontalKernelSize = blurSizeX;
            boxfilter.VerticalKernelSize = blurSizeY;
            for (int i = 0; i < iteration; i++) boxfilter.ApplyInPlace(filteredImage);

            Bitmap bitmapMask = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            ApplyMask applyMask = new ApplyMask(bitmapMask);
            filteredImage = applyMask.Apply(filteredImage);

            // ContrastStretch spreads each channel to the full 0..255 range, so a blurred result
            // that no longer reaches full white or black is expanded again.
            ContrastStretch contrast = new ContrastStretch();
            filteredImage = contrast.Apply(filteredImage);

            // The texture path works in inverted space: both images are inverted, the texture is
            // masked, Merge takes the larger value, and a final inversion turns that into the
            // smaller of the originals. A blurred value of 200 and a texture value of 120 become
            // 55 and 135; Merge keeps 135, and inverting gives 120. Outside the mask the blurred
            // image is black, so the result stays black there.
            if (texture_ON && bmpTexture != null)
            {
                Invert invert = new Invert();
                filteredImage = invert.Apply(filteredImage);

                // The texture is resized to the input size and converted to the blurred image's
                // pixel format, so Merge receives two images of the same size and format.
                ResizeBilinear resizeFilter = new ResizeBilinear(bitmap.Width, bitmap.Height);
                bmpTexture = resizeFilter.Apply(bmpTexture);

                bmpTexture = bmpTexture.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), filteredImage.PixelFormat);
                bmpTexture = invert.Apply(bmpTexture);
                bmpTexture = applyMask.Apply(bmpTexture);

                Merge merge = new Merge(filteredImage);
                bmpTexture = merge.Apply(bmpTexture);
                bmpTexture = invert.Apply(bmpTexture);

                // The merged result is contrast-stretched again before it replaces the output.
                bmpTexture = contrast.Apply(bmpTexture);
                filteredImage = bmpTexture;
            }

            return filteredImage;
        }

        #endregion


        // ----------


        #region Basic Bitmap Operation - post processing

        // Resize the bitmap into given width / height
        public Bitmap Resize(Bitmap bitmap, int width, int height, InterpolationMode mode)
        {
            // Scales the whole source onto a new width by height bitmap with the chosen
            // interpolation mode. SmoothingMode is set to anti-alias only when the mode is
            // HighQualityBicubic.
            Rectangle srcRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            Rectangle dstRect = new Rectangle(0, 0, width, height);
            Bitmap bitmapResized = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmapResized))
            {
                if (mode == InterpolationMode.HighQualityBicubic) g.SmoothingMode = SmoothingMode.AntiAlias;
                g.InterpolationMode = mode;
                g.DrawImage(bitmap, dstRect, srcRect, GraphicsUnit.Pixel);
            }
            return bitmapResized;
        }

        // Create bitmap by given surface 
        public Bitmap CreateBySurface(Surface surface, double inPixelsPreUnit, out double widthSrf, out double heightSrf, out int widthBmp, out int heightBmp)
        {
            // The out values are zeroed first, so a surface whose size cannot be measured returns
            // null with every output at 0.
            widthBmp = 0;
            heightBmp = 0;
            widthSrf = 0.0;
            heightSrf = 0.0;

            // GetSurfaceSize gives the approximate width and height in model units. Multiplying by
            // pixels per unit and rounding sets the canvas size; for example, 12.5 by 8 units at
            // 20 pixels per unit gives 250 by 160.
            bool sizeCheck = surface.GetSurfaceSize(out widthSrf, out heightSrf);
            if (!sizeCheck) return null;

            widthBmp = Convert.ToInt32(widthSrf * inPixelsPreUnit);
            heightBmp = Convert.ToInt32(heightSrf * inPixelsPreUnit);
            Bitmap bitmap = new Bitmap(widthBmp, heightBmp, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // The new canvas is filled white with CanvasFill before it is handed back for drawing.
            CanvasFill canvasFill = new CanvasFill(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), Color.White);
            canvasFill.ApplyInPlace(bitmap);

            return bitmap; // drawing on this canvas
        }

        // Bitmap re-scaling by universal pixelsPU
        public Bitmap ClampBySurface(Surface surface, Bitmap bitmap, double inPixelsPreUnit, double puMulti,
            out double widthSrf, out double heightSrf, out int widthBmp, out int heightBmp)
        {
            // Uses the same sizing as CreateBySurface with an extra multiplier, but instead of a
            // blank canvas it resizes a 24bpp version of the given bitmap to that size. For
            // example, 12.5 by 8 units at 20 pixels per unit with puMulti 2 gives 500 by 320.
            widthBmp = 0;
            heightBmp = 0;
            widthSrf = 0.0;
            heightSrf = 0.0;

            bool sizeCheck = surface.GetSurfaceSize(out widthSrf, out heightSrf);
            if (!sizeCheck) return null;

            widthBmp = Convert.ToInt32(widthSrf * inPixelsPreUnit * puMulti);
            heightBmp = Convert.ToInt32(heightSrf * inPixelsPreUnit * puMulti);

            Bitmap cloned = (Bitmap)bitmap.Clone();
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                cloned = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            ResizeBilinear resizeFilter = new ResizeBilinear(widthBmp, heightBmp);
            Bitmap newBitmap = resizeFilter.Apply(cloned);

            return newBitmap;
        }

        // Texture the bitmap by surface
        public Bitmap TextureBySurface(Surface surface, Bitmap bitmap, double inPixelsPreUnit, int puMultiple, double compenstionFa)
        {
            // Resizes a 24bpp version of the bitmap to the surface's pixel size, then crops an
            // inset rectangle and stretches it back over the full size. The inset grows with the
            // surface degrees and the compensation factor. A 10 by 5 unit surface at 10 pixels per
            // unit, multiple 1, factor 0.01 and degree 3 in both directions gives a 100 by 50
            // target and the crop (4, 3, 94, 45).
            Bitmap bitmapCropped = null;
            bool sizeCheck = surface.GetSurfaceSize(out double widthSrf, out double heightSrf);
            if (!sizeCheck) return null;

            Bitmap cloned = (Bitmap)bitmap.Clone();
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                cloned = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            int bmpWidth = Convert.ToInt32(widthSrf * inPixelsPreUnit * puMultiple);
            int bmpHeight = Convert.ToInt32(heightSrf * inPixelsPreUnit * puMultiple);
            // pixelSurface is the pixel count of one model unit. A surface closed in a direction
            // trims exactly that many pixels from the crop size in that direction instead of using
            // the degree-based formula.
            int pixelSurface = Convert.ToInt32(inPixelsPreUnit * puMultiple);
            double fitFa = 1.4; // the fitting the size of pixel with the degree
            double toleFa = 1.5;

            Rectangle cropArea = new System.Drawing.Rectangle(
                surface.Degree(0) + Convert.ToInt32(bmpWidth * compenstionFa),
                surface.Degree(1) + Convert.ToInt32(bmpHeight * compenstionFa),
                bmpWidth - Convert.ToInt32(Math.Pow(surface.Degree(0), fitFa)) - Convert.ToInt32(Math.Pow(bmpWidth * compenstionFa, toleFa)),
                bmpHeight - Convert.ToInt32(Math.Pow(surface.Degree(1), fitFa)) - Convert.ToInt32(Math.Pow(bmpHeight * compenstionFa, toleFa)));

            if (surface.IsClosed(0)) cropArea = new Rectangle(
                surface.Degree(0) + Convert.ToInt32(bmpWidth * compenstionFa),
                surface.Degree(1) + Convert.ToInt32(bmpHeight * compenstionFa),
                bmpWidth - pixelSurface,
                bmpHeight - Convert.ToInt32(Math.Pow(surface.Degree(1), fitFa)) - Convert.ToInt32(Math.Pow(bmpHeight * compenstionFa, toleFa)));
            // When the surface is closed in both directions, this rectangle replaces the one just
            // built, so its width comes from the degree formula and only the height uses
            // pixelSurface.
            if (surface.IsClosed(1)) cropArea = new Rectangle(
                surface.Degree(0) + Convert.ToInt32(bmpWidth * compenstionFa),
                surface.Degree(1) + Convert.ToInt32(bmpHeight * compenstionFa),
                bmpWidth - Convert.ToInt32(Math.Pow(surface.Degree(0), fitFa)) - Convert.ToInt32(Math.Pow(bmpWidth * compenstionFa, toleFa)),
                bmpHeight - pixelSurface);

            System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, bmpWidth, bmpHeight);            
            ResizeBilinear resizeFilter = new ResizeBilinear(bmpWidth, bmpHeight);
            resizeFilter = new ResizeBilinear(destRect.Width, destRect.Height);
            cloned=resizeFilter.Apply(cloned);
            bitmapCropped = new Bitmap(destRect.Width, destRect.Height);

            using (Graphics g = Graphics.FromImage(bitmapCropped))
            {
                g.InterpolationMode = InterpolationMode.Bilinear;
                // The crop rectangle is the source and destRect the destination, so the inset
                // region is stretched to fill the whole output.
                g.DrawImage(cloned, destRect, cropArea, GraphicsUnit.Pixel);
                g.Dispose();
            }

            return bitmapCropped;
        }

        public Bitmap TextureBySurface(Surface srfNew, Surface srfOri, Bitmap bitmap)
        {
            // Rescales the bitmap by the ratio of the original surface size to the new one and
            // draws it slightly enlarged, so a margin equal to the summed surface degrees is cut
            // off each side. The result is then resized back to the input's pixel size. For a 200
            // by 100 bitmap, an original surface of 10 by 5 and a new one of 20 by 5, the canvas
            // is 100 by 100, and the image is drawn into (-6, -6, 112, 112) when both degree sums
            // are 6.
            Bitmap bitmapCropped = null;
            bool sizeCheck = srfNew.GetSurfaceSize(out double widthNew, out double heightNew);
            if (!sizeCheck) return null;
            sizeCheck = srfOri.GetSurfaceSize(out double widthOri, out double heightOri);
            if (!sizeCheck) return null;

            Rectangle destRect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
            double fac_W = widthOri / widthNew;
            double fac_H = heightOri / heightNew;
            int _newWidth = Convert.ToInt32(bitmap.Width * fac_W);
            int _newHeight = Convert.ToInt32(bitmap.Height * fac_H);

            int fViewbaleW = srfOri.Degree(0) + srfNew.Degree(0); // the fist number demonsrate how close the img will be toward image edge
            int fViewbaleH = srfOri.Degree(1) + srfNew.Degree(1); // the fist number demonsrate how close the img will be toward image edge
            Rectangle cropArea = new System.Drawing.Rectangle(-fViewbaleW, -fViewbaleH, _newWidth + (fViewbaleW * 2), _newHeight + (fViewbaleH * 2));
            bitmapCropped = new Bitmap(_newWidth, _newHeight);

            using (Graphics g = Graphics.FromImage(bitmapCropped))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // The argument order makes cropArea the destination and destRect the source. The
                // whole bitmap is stretched into the enlarged rectangle, and the parts outside the
                // canvas fall away.
                g.DrawImage(bitmap, cropArea, destRect, GraphicsUnit.Pixel);
                g.Dispose();
            }

            ResizeBilinear resizeFilter = new ResizeBilinear(bitmap.Width, bitmap.Height); // re-set the resolution
            // Scaling back to the input size means the output keeps the input's pixel dimensions
            // whatever the surface ratio; only the content is stretched.
            bitmapCropped = resizeFilter.Apply(bitmapCropped);

            return bitmapCropped;
        }

        // Tile the bitmaps 
        public Bitmap TileArray(Bitmap bitmapSrc, int width, int height, int stepX, int stepY)
        {
            // Fills a width by height canvas with a stepX by stepY grid of copies of the source,
            // each scaled to one cell. Cell size uses integer division, so 1000 pixels over 3
            // columns gives 333 pixel wide cells and the last pixel column stays transparent. A
            // step of 0 throws DivideByZeroException.
            Bitmap bmpNew = new Bitmap(width, height);
            int eachW = width / stepX;
            int eachH = height / stepY;

            using (Graphics g = Graphics.FromImage(bmpNew))
            {
                for (int x = 0; x < stepX; x++)
                {
                    for (int y = 0; y < stepY; y++)
                    {
                        g.DrawImage(bitmapSrc, new RectangleF(x * eachW, y * eachH, eachW, eachH),
                            new RectangleF(0, 0, bitmapSrc.Width, bitmapSrc.Height), GraphicsUnit.Pixel);
                    }
                }
            }
            return bmpNew;
        }

        // Split one bitmap into multiple bitmaps
        public List<DM_Bitmap> TileSplit(Bitmap bitmapSrc, int x, int y)
        {
            // Cuts the source into an x by y grid of equal tiles, each wrapped in a new DM_Bitmap.
            // Tiles are added column by column, so the tile in column i and row j sits at index
            // i*y + j; with x 2 and y 3, index 4 is column 1, row 1. Pixels left over by the
            // integer division on the right and bottom are dropped.
            List<DM_Bitmap> bitmaps = new List<DM_Bitmap>();
            int eachW = bitmapSrc.Width / x;
            int eachH = bitmapSrc.Height / y;
            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    // A tile size of 0, which happens when the image is smaller than the grid
                    // count, makes the Bitmap constructor throw.
                    Bitmap bmpNew = new Bitmap(eachW, eachH);
                    using (Graphics g = Graphics.FromImage(bmpNew))
                    {
                        g.DrawImage(bitmapSrc, new RectangleF(0, 0, eachW, eachH),
                            new RectangleF(i * eachW, j * eachH, eachW, eachH), GraphicsUnit.Pixel);
                    }
                    bitmaps.Add(new DM_Bitmap(bmpNew));
                }
            }
            return bitmaps;
        }

        #endregion


        // ----------


        #region PS files


        // Create normal map based on bitmap's gradient information
        public Bitmap NormalMap(Bitmap bitmap)
        {
            // Builds a normal map from brightness differences: red comes from left minus right,
            // green from top minus bottom, and blue is fixed at 255. Color.GetBrightness gives a
            // value from 0 to 1. At the image border, a missing neighbour is replaced by the pixel
            // itself.
            int intMax = bitmap.Width - 1;
            int intMay = bitmap.Height - 1;
            float crossL, crossR, crossT, crossB, XDeviation, YDeviation;
            System.Drawing.Bitmap normalMap = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height);

            // intIndex0 walks columns and intIndex1 walks rows, and each pixel is read and written
            // one at a time through GetPixel and SetPixel.
            for (int intIndex0 = 0; intIndex0 < intMax + 1; intIndex0++)
            {
                for (int intIndex1 = 0; intIndex1 < intMay + 1; intIndex1++)
                {
                    if (intIndex0 > 0)
                    {
                        crossL = bitmap.GetPixel(intIndex0 - 1, intIndex1).GetBrightness();
                    }
                    else
                    {
                        crossL = bitmap.GetPixel(intIndex0, intIndex1).GetBrightness();
                    }
                    if (intIndex0 < intMax)
                    {
                        crossR = bitmap.GetPixel(intIndex0 + 1, intIndex1).GetBrightness();
                    }
                    else
                    {
                        crossR = bitmap.GetPixel(intIndex0, intIndex1).GetBrightness();
                    }
                    if (intIndex1 > 0)
                    {
                        crossT = bitmap.GetPixel(intIndex0, intIndex1 - 1).GetBrightness();
                    }
                    else
                    {
                        crossT = bitmap.GetPixel(intIndex0, intIndex1).GetBrightness();
                    }
                    if (intIndex1 < intMay)
                    {
                        crossB = bitmap.GetPixel(intIndex0, intIndex1 + 1).GetBrightness();
                    }
                    else
                    {
                        crossB = bitmap.GetPixel(intIndex0, intIndex1).GetBrightness();
                    }
                    // Each difference in -1..1 is shifted and scaled to 0..255. A left value of
                    // 0.2 and a right value of 0.6 give (-0.4+1)*0.5*255 = 76.5, cast to 76; a
                    // flat area gives 127.5, cast to 127.
                    XDeviation = (((crossL - crossR) + 1.0f) * 0.5f) * 255;
                    YDeviation = (((crossT - crossB) + 1.0f) * 0.5f) * 255;
                    System.Drawing.Color pixelColor = System.Drawing.Color.FromArgb(255, (int)XDeviation, (int)YDeviation, 255);
                    normalMap.SetPixel(intIndex0, intIndex1, pixelColor);
                }
            }
            return normalMap;
        }

        // Convert Bitmap from CMYK to RGB
        public Bitmap CMYKConvertToRGB(Bitmap srcImg)
        {
            // Redraws the image into a new 24bpp bitmap when its format equals the constant named
            // Format32bppCmyk. Any other format returns the very same Bitmap instance, so the
            // caller must not dispose the result and the input as if they were separate.
            const System.Drawing.Imaging.PixelFormat Format32bppCmyk = (System.Drawing.Imaging.PixelFormat)8207;

            int height = srcImg.Height;
            int width = srcImg.Width;

            Bitmap BitmapCloned = srcImg;
            var dstImgPixelFormat = srcImg.PixelFormat;
            if (dstImgPixelFormat == Format32bppCmyk)
            {
                dstImgPixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                BitmapCloned = new Bitmap(width, height, dstImgPixelFormat);

                using (var g = Graphics.FromImage(BitmapCloned))
                {
                    // Drawing with an explicit width and height keeps the pixel size regardless of
                    // the image's DPI.
                    g.DrawImage(srcImg, 0, 0, srcImg.Width, srcImg.Height);
                }
            }

            return BitmapCloned;
        }

        // Down sample
        public Bitmap DownSampleImage(Bitmap srcImg, int destW, int destH, float dstDPI)
        {
            // Resamples the whole source with bicubic interpolation into a destW by destH 32bppRgb
            // bitmap, which has no alpha channel. SetResolution only stores the DPI value; the
            // pixel size is set by destW and destH alone.
            Bitmap BitmapCloned = new Bitmap(destW, destH, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            BitmapCloned.SetResolution(dstDPI, dstDPI);
            Graphics g = Graphics.FromImage(BitmapCloned);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(srcImg, new Rectangle(0, 0, BitmapCloned.Width, BitmapCloned.Height), new Rectangle(0, 0, srcImg.Width, srcImg.Height), GraphicsUnit.Pixel);
            g.Dispose();
            return BitmapCloned;
        }

        #endregion


        // ---------


        #region Guassian Related

        // Guassian convolution
        public static Bitmap Convolve(Bitmap bitmap, double[,] kernel)
        {
            // Applies a square kernel to the blue, green and red bytes of a 32bppArgb view,
            // clamping sums to 0..255, truncating to bytes and setting alpha to 255. Pixels closer
            // to the edge than half the kernel are never written and stay 0, so a 5 by 5 kernel
            // leaves a two-pixel transparent frame.
            int width = bitmap.Width;
            int height = bitmap.Height;
            BitmapData dataImage = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int totalByte = dataImage.Stride * dataImage.Height;
            byte[] bufferImage = new byte[totalByte];
            byte[] blurredImage = new byte[totalByte];
            Marshal.Copy(dataImage.Scan0, bufferImage, 0, totalByte);
            bitmap.UnlockBits(dataImage);

            int rgb = 3;
            double[] total = new double[rgb];
            // Only kernel.GetLength(0) is read, so the kernel is expected to be square with an odd
            // side; a 3 by 3 kernel gives offset 1.
            int imageOffset = (kernel.GetLength(0) - 1) / 2;
            int position = 0, pos = 0;

            for (int i = imageOffset; i < height - imageOffset; i++)
            {
                for (int j = imageOffset; j < width - imageOffset; j++)
                {
                    for (int k = 0; k < rgb; k++)
                    {
                        total[k] = 0;
                    }
                    // i is the row and j the column. Each pixel is 4 bytes, so its offset is i
                    // times the stride plus j*4.
                    position = i * dataImage.Stride + j * 4;
                    for (int x = -imageOffset; x <= imageOffset; x++)
                    {
                        for (int y = -imageOffset; y <= imageOffset; y++)
                        {
                            // x moves by whole rows and y by pixels, so the first kernel index
                            // selects the row offset and the second the column offset.
                            pos = position + (x * dataImage.Stride) + (y * 4);
                            for (int k= 0; k < rgb; k++)
                            {
                                total[k] += (bufferImage[pos + k]) * kernel[x + imageOffset, y + imageOffset];
                            }
                        }
                    }
                    for (int k = 0; k < rgb; k++)
                    {
                        if (total[k] > 255) { total[k] = 255; }
                        else if (total[k] < 0) { total[k] = 0; }
                    }
                    for (int k = 0; k < rgb; k++)
                    {
                        blurredImage[position + k] = (byte)total[k];
                    }
                    // Alpha is forced to 255, so every written pixel is opaque whatever the source
                    // alpha.
                    blurredImage[position + 3] = 255;
                }
            }
            Bitmap blurredBitmap = new Bitmap(width, height);
            BitmapData dataBlurredImage = blurredBitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(blurredImage, 0, dataBlurredImage.Scan0, totalByte);
            blurredBitmap.UnlockBits(dataBlurredImage);
            return blurredBitmap;
        }

        // Gaussian kernel
        public static double[,] KernelGaussianBlur(int lenght, double weight)
        {
            // Fills a lenght by lenght grid with exp(-(x*x+y*y)/(2*weight*weight)) divided by
            // 2*pi*weight*weight. It then divides by the total so the entries sum to 1, which
            // cancels the leading factor. With lenght 3 and weight 1, the values are about 0.204
            // at the centre, 0.124 at the edges and 0.075 at the corners. weight must be non-zero.
            double[,] kernel = new double[lenght, lenght];
            double kernelSum = 0;
            // With an even lenght the offset rounds down, so for lenght 4 only indices 0 to 2 are
            // computed and the last row and column stay 0.
            int filterOffset = (lenght - 1) / 2;
            double calResult = 0;
            double sqrtSigma = 2 * Math.PI * weight * weight;

            for (int x = -filterOffset; x <= filterOffset; x++)
            {
                for (int y = -filterOffset; y <= filterOffset; y++)
                {
                    calResult = (x * x + y * y) / (2 * weight * weight);
                    kernel[x + filterOffset, y + filterOffset] = (1 / sqrtSigma) * Math.Exp(-calResult);
                    kernelSum += kernel[x + filterOffset, y + filterOffset];
                }
            }
            for (int i = 0; i < lenght; i++)
            {
                for (int j = 0; j < lenght; j++)
                {
                    kernel[i, j] = kernel[i, j] * (1 / kernelSum);
                }
            }
            return kernel;
        }

        #endregion
        #endregion


        // ----------


        #region Proxy

        public IGH_GooProxy EmitProxy() => null;
        /// <summary>
        /// Scripts receive the wrapper itself, not the Bitmap, and reach the image through Bmp.
        /// EmitProxy above returns null, so no proxy is offered.
        /// </summary>
        public object ScriptVariable() => this;

        #endregion
    }
}
