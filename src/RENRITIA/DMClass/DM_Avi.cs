/*
 * Converts images between three forms: encoded image bytes to a Bitmap, a Bitmap to a resized
 * copy, and a Bitmap's raw locked pixel memory to a byte array. The methods share no state and do
 * not depend on each other, and the caller owns every bitmap and array returned.
 */
using Rhino.Geometry;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace RENRITIA.DMClass
{
    public class DM_Avi
    {
        /// <summary>
        /// Decodes whatever Image.FromStream recognizes, then copies the result into a new Bitmap
        /// of the decoded size.
        /// </summary>
        public System.Drawing.Bitmap ToBitmap(byte[] byteArrayIn)
        {
            MemoryStream ms = new MemoryStream(byteArrayIn);
            Image returnImage = Image.FromStream(ms);

            var bitmap = new Bitmap(returnImage);

            return bitmap;
        }

        public System.Drawing.Bitmap ReduceBitmap(System.Drawing.Bitmap original, int reducedWidth, int reducedHeight)
        {
            // Stretches the whole source onto a canvas of exactly the requested size, so aspect
            // ratio is not kept; 400x200 reduced to 100x100 shrinks width by 4 and height by 2.
            var reduced = new Bitmap(reducedWidth, reducedHeight);
            using (var dc = Graphics.FromImage(reduced))
            {
                dc.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                dc.DrawImage(original, new Rectangle(0, 0, reducedWidth, reducedHeight),
                  new Rectangle(0, 0, original.Width, original.Height), GraphicsUnit.Pixel);
            }

            return reduced;
        }

        public static byte[] BitmapToByteArray(System.Drawing.Bitmap bitmap)
        {
            // Held outside the try so the finally block can unlock only when LockBits succeeded.
            BitmapData bmpData = null;
            try
            {
                // 锁定位图数据，准备读取
                bmpData = bitmap.LockBits(
                    new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    ImageLockMode.ReadOnly,
                    bitmap.PixelFormat);

                // 计算所需字节数组的大小
                int byteCount = bmpData.Stride * bitmap.Height;
                // Stride counts row padding, so a 3-pixel 24bpp row takes 12 bytes rather than 9,
                // and the array holds padded rows in the bitmap's own pixel format.
                byte[] bytes = new byte[byteCount];

                // 将位图数据复制到字节数组
                IntPtr ptr = bmpData.Scan0;
                Marshal.Copy(ptr, bytes, 0, byteCount);

                return bytes;
            }
            finally
            {
                // 解锁位图
                if (bmpData != null)
                {
                    // Runs even if Marshal.Copy throws, so the bitmap is never left locked.
                    bitmap.UnlockBits(bmpData);
                }
            }
        }

    }
}
