/*
 * Unpacks an incoming DM_Section into its base plane, radius, degree and U and V curve lists, each
 * on its own output, without building or changing any geometry.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class SectionReaderGhc : GH_Component
    {
        /// <summary>
        /// Secondary exposure places the component in the second group of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public SectionReaderGhc() : base("DM截面读取", "SectionReader", "Get section curves from a DM_Section", "DM", "截面") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("DM截面", "DM_S", "DM_Section", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("工作面", "BP", "Base plane", GH_ParamAccess.item);
            pManager.AddNumberParameter("半径", "R", "Radius", GH_ParamAccess.item);
            pManager.AddIntegerParameter("阶数", "D", "The degree of curves.", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线u", "Cu", "U Curves of DM_Section", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线v", "Cv", "V Curves of DM_Section", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The new instance only gives GetData a variable to fill. If the input carries no
            // data, the solve stops and all outputs stay empty.
            var section = new DM_Section();
            if (!DA.GetData(0, ref section)) return;
            // Each property is read once and sent to the output with the matching index: plane 0,
            // radius 1, degree 2, U curves 3, V curves 4.
            var basePlane = section.BasePlane;
            var radius = section.Radius;
            var degree = section.Degree;
            var uCrvs = section.UCurves;
            var vCrvs = section.VCurves;
            DA.SetData(0, basePlane);
            DA.SetData(1, radius);
            DA.SetData(2, degree);
            DA.SetDataList(3, uCrvs);
            DA.SetDataList(4, vCrvs);
        }

        protected override System.Drawing.Bitmap Icon { get { return null; } }
        /// <summary>
        /// Saved definitions find the component by this fixed GUID.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("A94ACFE5-0918-4FEB-B56E-7CD48FB3C51A"); } }
    }
}
