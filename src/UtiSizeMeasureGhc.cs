/*
 * Reports the X, Y and Z sizes of a box. The box is either the optional B input or the bounding
 * box of the optional geometry G. A valid B takes priority. Otherwise G's accurate, world-aligned
 * bounding box is used, and if neither gives a box, Box.Empty is measured. Both inputs are
 * optional, so the component also runs with nothing connected.
 */
using System;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters.Hints;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// 测量尺寸
    /// </summary>
    public class UtiSizeMeasureGhc : GH_Component
    {
        public UtiSizeMeasureGhc() : base("测量尺寸", "Size", "Get size of a geometry", "RENRITIA", "实用工具")
        { }

        /// <summary>
        /// 胶囊级别
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("物件", "G", "Geometry", GH_ParamAccess.item);
            // Optional input that, when valid, is measured directly in place of a
            // bounding box.
            pManager.AddBoxParameter("框体*", "B", "如果有Box, optional", GH_ParamAccess.item);

            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("X", "X", "X", GH_ParamAccess.item);
            pManager.AddNumberParameter("Y", "Y", "Y", GH_ParamAccess.item);
            pManager.AddNumberParameter("Z", "Z", "Z", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GeometryBase geometry = null;
            Box tempBox = default;
            // The return values are ignored, so either input can be missing and the defaults
            // remain.
            DA.GetData(0, ref geometry);
            DA.GetData(1, ref tempBox);

            if (geometry == null && tempBox.Equals(null)) return;

            Box box = Box.Empty;

            // A bounding box is built only when there is no valid B, so a valid B always wins even
            // when G is also given.
            if (geometry != null && geometry.IsValid && !tempBox.IsValid)
                box = new Box(geometry.GetBoundingBox(true));

            // A valid box input is measured directly, whether or not geometry is also given.
            if (tempBox.IsValid)
                box = tempBox;
            
            // Each size is the length of the box's interval on that axis. A box spanning 0 to 2 in
            // X, 0 to 3 in Y and 0 to 4 in Z gives X = 2, Y = 3 and Z = 4.
            double X = box.X.Length;
            double Y = box.Y.Length;
            double Z = box.Z.Length;


            DA.SetData(0, X);
            DA.SetData(1, Y);
            DA.SetData(2, Z);

        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("4ededb04-88ca-42b9-a276-d1f6bb112ac2");
    }
}
