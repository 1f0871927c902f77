/*
 * Grasshopper component that runs Accord's Haar face cascade on an input bitmap and outputs a copy
 * with a fuchsia rectangle drawn around each detection; detection reads the original image while
 * drawing happens on a clone.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Grasshopper;
using Grasshopper.Kernel;
using System.Drawing;
using Accord.Vision.Detection;
using Accord.Imaging.Filters;

namespace RENRITIA.DMComponent
{
    public class BmpHaarDetectGhc : GH_Component
    {
        #region Name and Ribbon layout
        // This region handles how the component in displayed on the ribbon
        // including name, exposure level and icon
        public BmpHaarDetectGhc()
          : base("BmpHaarDetect", "BmpHaar",
            "Description",
            "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        #endregion

        #region Input and output

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }



        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 位图
            DM_Bitmap bitmap = null;
            if (!DA.GetData(0, ref bitmap)) { return; }

            // 初始化人脸检测
            HaarCascade cascade = new Accord.Vision.Detection.Cascades.FaceHaarCascade();
            // The second argument is the detector's minimum window size, so faces smaller than 30
            // pixels across are not searched for.
            HaarObjectDetector detector = new HaarObjectDetector(cascade, 30);

            Bitmap img = bitmap.Bmp;
            // Marks go on the clone, so the bitmap taken from input 0 is not drawn on.
            Bitmap clone = (Bitmap)img.Clone();

            // Process frame for objects
            System.Drawing.Rectangle[] found = detector.ProcessFrame(img);

            // Let's draw rectangles around each object.
            RectanglesMarker rectMarker =
                new RectanglesMarker(found, Color.Fuchsia);
            // When nothing is found the array is empty and the output is an unmarked copy.
            clone = rectMarker.Apply(clone);


            DA.SetData(0, new DM_Bitmap(clone));
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // With no icon supplied, Grasshopper shows its default component icon.
                return null;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("FED82092-9E9F-44AD-BF4D-FD81F4174DD2"); }
        }
    }
}
#endregion
