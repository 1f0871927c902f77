/*
 * Finds blobs in a bitmap with Accord's BlobCounter and marks each blob's centre of gravity with a
 * small red dot on a 24-bit RGB copy of the image. It outputs that copy together with the centres
 * as 2D points. When the run flag is false, the input bitmap is passed through and the point list
 * stays empty.
 */
using System;
using Grasshopper.Kernel;
using System.Drawing;
using System.Drawing.Imaging;
using Accord.Imaging;
using Rhino.Geometry;
using System.Collections.Generic;


namespace RENRITIA.DMComponent
{
    public class BmpShapeDetectBlobGhc : GH_Component
    {
        public BmpShapeDetectBlobGhc()
            : base("位图形状检测斑块", "BmpSDB", "Detect blobs on a bitmap", "DM", "位图")
        { }

        public override GH_Exposure Exposure => GH_Exposure.quinary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddPointParameter("重心", "P", "Center point", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap inputBmp = null;
            var inputColor = Color.Red;

            var inputToRun = false;

            if (!DA.GetData(0, ref inputBmp)) return;
            if (!DA.GetData(1, ref inputToRun)) return;

            var centerPoints = new List<Point2d>();

            if (inputToRun)
            {
                var bmpToImage = inputBmp.Bmp;

                // The dots are drawn onto a copy, leaving the input bitmap as it was; the copy is
                // re-created in 24bpp RGB before a Graphics is made from it.
                var newBmp = (Bitmap) bmpToImage.Clone();

                if (bmpToImage.PixelFormat != PixelFormat.Format8bppIndexed ||
                    bmpToImage.PixelFormat != PixelFormat.Format24bppRgb)
                {
                    newBmp.Dispose();
                    newBmp = bmpToImage.Clone(new Rectangle(0, 0, bmpToImage.Width, bmpToImage.Height),
                        PixelFormat.Format24bppRgb);
                }


                var blobCounter = new BlobCounter();

                // Blobs are counted on the input bitmap, not on the copy that gets drawn on.
                blobCounter.ProcessImage(bmpToImage);
                var blobs = blobCounter.GetObjectsInformation();


                using (var g = Graphics.FromImage(newBmp))
                {
                    // The brush colour comes from inputColor, which is fixed to red because no
                    // input sets it.
                    var brush = new SolidBrush(inputColor);

                    for (int i = 0,
                        n = blobs.Length; i < n; i++)
                    {
                        var center = blobs[i].CenterOfGravity;

                        // Each dot is a 4 by 4 circle centred on the blob: a centre at (10, 20) is
                        // filled from (8, 18).
                        g.FillEllipse(brush, center.X - 2, center.Y - 2, 4, 4);
                        // Y is negated because image rows grow downward, so the centre (10, 20)
                        // becomes the point (10, -20).
                        centerPoints.Add(new Point2d(center.X, -center.Y));
                    }

                    brush.Dispose();
                }

                inputBmp = new DM_Bitmap(newBmp);

            }

            DA.SetData(0, inputBmp);
            DA.SetDataList(1, centerPoints);
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("3E8BADFA-5D3E-4316-A609-057A234D3C6C");
    }
}
