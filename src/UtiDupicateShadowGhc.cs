/*
 * Returns a lightweight copy of every geometry in the input list, in input order. Each copy comes
 * from DuplicateShallow, which shares the source geometry's data instead of copying it right away.
 * The whole list is checked item by item. One null or invalid item stops the run with an error and
 * leaves no output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters.Hints;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// 轻量复制几何体
    /// </summary>
    public class UtiDupicateShadowGhc : GH_Component
    {
        public UtiDupicateShadowGhc() : base("轻量复制", "S", "Geometry dupicate shallow", "RENRITIA", "实用工具") { }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("物件", "G", "Geometry", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("物件", "G", "Geometry", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GeometryBase> Goo_L = new List<GeometryBase>();
            // An empty or unconnected list returns here, so no output is set.
            if (!DA.GetDataList(0, Goo_L)) return;

            List<GeometryBase> DupOut_L = new List<GeometryBase>();

            foreach(GeometryBase G in Goo_L)
            {
                // A single bad item aborts the whole list instead of being skipped, so the output
                // is never a shorter list with its indices shifted.
                if (G == null || !G.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input geometry is not valid.");
                    return;
                }

                GeometryBase DupOut = G.DuplicateShallow();
                DupOut_L.Add(DupOut);
            }

            // The output list has the same length and order as the input, because items are only
            // ever added in the loop.
            DA.SetDataList(0, DupOut_L);

        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("4dec8754-7eb5-4843-895d-212a00dff5ef");
    }
}
