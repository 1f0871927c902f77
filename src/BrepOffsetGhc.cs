/*
 * Wraps Rhino's Brep.CreateOffsetBrep as a component that offsets one brep by a distance, with
 * options for solid, sharp corners and shrinking faces. After reading the inputs and resolving a
 * tolerance, it outputs the input brep alone as a one-item list when the run toggle is false or
 * the distance is 0. Otherwise it outputs every brep the offset returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using RENRITIA;
using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using GH_IO;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

namespace RENRITIA.DMComponent
{
    public class BrepOffsetGhc : GH_Component
    {
        public BrepOffsetGhc() : base("多重曲面偏移", "BrepOffset", "Brep offset", "RENRITIA", "曲面"){}
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("多重曲面", "B", "Brep to offset", GH_ParamAccess.item);
            pManager.AddNumberParameter("距离", "D", "OffsetDistance", GH_ParamAccess.item, 1);
            // This input is optional with no default, so when it is unconnected T stays NaN and
            // the document tolerance is used.
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
            pManager.AddBooleanParameter("实体", "S", "If true, then the function makes a closed solid from the input and offset surfaces by lofting a ruled surface between all of the matching edges.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("倒角", "E", "If true, then the function maintains the sharp corners when the original surfaces have sharps corner. If False, then the function creates fillets at sharp cornersin the original surfaces.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("缩面", "S", "If true, then the function shrinks the underlying surfaces to their face's outer boundary loop", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get inputs
            Brep brep = null;
            double dis = double.NaN;
            double T = double.NaN;
            bool solidOption = false;
            bool loose = false;
            bool shrink = false;
            bool ON = false;

            if (!DA.GetData(0, ref brep)) return;
            if (!DA.GetData(1, ref dis)) return;
            _ = DA.GetData(2, ref T);
            // For example, with the tolerance unconnected and a document absolute tolerance of
            // 0.001, T becomes 0.001.
            if (double.IsNaN(T))
            {
                var rhDoc = Rhino.RhinoDoc.ActiveDoc;
                double _AbsTol = rhDoc.ModelAbsoluteTolerance, _AngTol = rhDoc.ModelAngleToleranceRadians;
                T = _AbsTol;
            }
            
            // Rejects a zero or negative tolerance before any geometry work.
            if(T <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            
            if (!DA.GetData(3, ref solidOption)) return;
            if (!DA.GetData(4, ref loose)) return;
            if (!DA.GetData(5, ref shrink)) return;
            if (!DA.GetData(6, ref ON)) return;

            // Pass-through result used when the offset is skipped.
            List<Brep> _Brep = new List<Brep>();
            _Brep.Add(brep);
            
            if (ON && dis != 0)
            {
                _Brep = new List<Brep>();
                // The blend and wall breps returned through the out parameters are discarded; only
                // the offset array reaches the output.
                Brep[] _Breps = Rhino.Geometry.Brep.CreateOffsetBrep(brep, dis, solidOption, loose, shrink, T, out var _b1, out var _b2);
                _Brep = _Breps.ToList();
            }

            DA.SetDataList(0, _Brep);
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid { get => new Guid("735481c1-b996-49e4-bb59-0edadc9cb58f"); }
    }
}
