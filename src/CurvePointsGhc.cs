using System;
using System.Collections.Generic;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Rhino.Collections;
using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Outputs a curve's control points or Greville points, plus a DM_Curve wrapper that records
    /// which kind was chosen.
    /// </summary>
    public class CurvePointsGhc : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public CurvePointsGhc()
          : base("曲线点", "CPt",
              "Get control points or greville points of a curve",
              "RENRITIA", "曲线")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.item);
            pManager.AddBooleanParameter("GP", "G", "False = Control Points, True = Greville Points", GH_ParamAccess.item, false);
            // Flattening the curve input merges all incoming branches into one, so the output tree
            // is not kept in step with the input structure.
            pManager[0].DataMapping = GH_DataMapping.Flatten;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("DM曲线", "DM_C", "DM_Curve", GH_ParamAccess.item);
            pManager.AddPointParameter("点表", "Pts", "Points", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // =============================
            // 获取输入
            // =============================
            Curve incrv = null;
            bool GP = false;
            if (!DA.GetData(0, ref incrv)) return;
            if (!incrv.IsValid)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input curve is not valid.");
                return;
            }

            if (!DA.GetData(1, ref GP)) return;

            // =============================
            // Core
            // =============================
            List<Point3d> outPts = new List<Point3d>();
            // The two ifs are mutually exclusive, so exactly one point list is produced. The empty
            // list from the initializer is always replaced.
            if (GP == false)
                outPts = new DM_Curve().ControlPoints(incrv);

            if (GP == true)
                outPts = new DM_Curve().GrevillePoints(incrv);

            // The wrapper receives the same flag, so it stays in agreement with the points output.
            DM_Curve curve = new DM_Curve(incrv, GP);

            DA.SetData(0, curve);
            DA.SetDataList(1, outPts);

            // 隐藏上一个输出
            List<IGH_PreviewObject> previewObjects = new List<IGH_PreviewObject>();
            foreach (var param in Params.Output)
            {
                if (param is IGH_PreviewObject)
                {
                    IGH_PreviewObject previewObj = param as IGH_PreviewObject;
                    previewObj.Hidden = true;
                    previewObjects.Add(previewObj);
                }
            }
            previewObjects[previewObjects.Count - 1].Hidden = false;
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid ("7d53200b-0f6a-4faa-a834-a37c4ef53028");
    }
}
