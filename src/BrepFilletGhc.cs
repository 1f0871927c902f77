/*
 * Exposes a Grasshopper component that fillets, chamfers or blends edges of one brep, with the
 * edges chosen by DM_Brep.BrepFillet from a list of curves. SolveInstance reads and checks the
 * inputs in order and maps the two integer options onto Rhino's BlendType and RailType. It calls
 * the fillet routine only when the run toggle is true and the radius is nonzero; otherwise the
 * brep passes through unchanged. A context menu item wires a panel to the radius input and a
 * toggle to the run input when nothing feeds them, then forces a recompute.
 */
using System;
using System.Collections.Generic;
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
using System.Windows.Forms;
using Grasshopper.Kernel.Parameters;

namespace RENRITIA.DMComponent
{
    public class BrepFilletGhc : GH_Component
    {
        public BrepFilletGhc()
            : base("多重曲面倒角", "BrepFillet", "Fillet a brep. This component finds the fillet edge of brep by comparing each edge's length with input curve.", "RENRITIA", "曲面"){}
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        /// <summary>
        /// Adds a menu item that creates input widgets for the radius (index 2) and the run toggle
        /// (index 6), so these indices must follow any change to RegisterInputParams.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += (object o, EventArgs e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // A panel is added only when nothing feeds the radius, so repeated clicks do
                    // not stack panels on an input that is already wired.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        var p = param as GH_PersistentParam<GH_Number>;
                        // Reads the first item of the first branch of persistent data, which the
                        // registered default of 0 fills, so the panel starts with the current
                        // radius.
                        panel.SetUserText(p.PersistentData.Branches[0][0].Value.ToString());
                        // Places the panel 110 units left of and 19 units above the input grip, so
                        // it sits beside the component.
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(panel, false);
                        // Once wired, the panel's text feeds the radius instead of the persistent
                        // value.
                        param.AddSource(panel);
                    }
                    // The run toggle is seeded with its current persistent value, which is false
                    // by default.
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[6];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var p = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = p.PersistentData.Branches[0][0].Value;
                        doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }

                    // Recomputes so the new sources take effect at once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("多重曲面", "B", "Brep", GH_ParamAccess.item);
            pManager.AddCurveParameter("倒角边缘", "C", "Curve compared to find edge to fillet", GH_ParamAccess.list);
            pManager.AddNumberParameter("倒角半径", "R", "Radius of fillet", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("倒角类型", "BT", "0 - Fillet, 1 - Chamfer, 2 - Blend", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("轨道类型", "RT", "0 - RollingBall, 1 - DistanceFromEdge, 2 - DistanceBetweenRails", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
            // When the tolerance input is unconnected, GetData leaves T at its initial 0.01.
            pManager[1].Optional = true;
            pManager[5].Optional = true;
            var ias = pManager[3] as Param_Integer; ias.AddNamedValue("0 - 圆角", 0); ias.AddNamedValue("1 - 切角", 1); ias.AddNamedValue("2 - 混接", 2);
            var ias2 = pManager[4] as Param_Integer; ias2.AddNamedValue("0 - 滚边", 0); ias2.AddNamedValue("1 - 等距", 1); ias2.AddNamedValue("2 - 间距", 2);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get inputs
            Brep bs = null;
            var edgeCurves = new List<Curve>();
            double R = double.NaN;
            int bt = 0;
            int rt = 0;
            // Stays 0.01 when the optional tolerance is empty; only an explicit NaN switches to
            // the document tolerance.
            double T = 0.01;
            bool ON = false;

            if (!DA.GetData(0, ref bs)) return;
            DA.GetDataList(1, edgeCurves);
            // Null entries are let through; only a non-null invalid curve stops the solve with an
            // error.
            if (edgeCurves != null && edgeCurves.Count > 0) { foreach (var c in edgeCurves) { if (c != null && !c.IsValid) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input curve is not valid."); return; } } }
            if (!DA.GetData(2, ref R)) return;
            if (!DA.GetData(3, ref bt)) return;
            if (!DA.GetData(4, ref rt)) return;
            _ = DA.GetData(5, ref T);
            if (double.IsNaN(T))
            {
                var rhDoc = Rhino.RhinoDoc.ActiveDoc;
                double _AbsTol = rhDoc.ModelAbsoluteTolerance, _AngTol = rhDoc.ModelAngleToleranceRadians;
                T = _AbsTol;
            }
            
            // A zero or negative tolerance, including one taken from the document, stops with an
            // error and no output.
            if (T <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            
            if (!DA.GetData(6, ref ON)) return;
            // A false toggle or a radius of exactly 0 skips the operation, and the input brep is
            // output as is.
            if (ON && R != 0 && edgeCurves != null)
            {
                Rhino.Geometry.BlendType _BlendType = Rhino.Geometry.BlendType.Fillet;
                // Values outside 0..2 keep the Fillet default; for example, bt = 5 still fillets.
                switch (bt)
                {
                    case 0: _BlendType = Rhino.Geometry.BlendType.Fillet; break;
                    case 1: _BlendType = Rhino.Geometry.BlendType.Chamfer; break;
                    case 2: _BlendType = Rhino.Geometry.BlendType.Blend; break;
                }

                Rhino.Geometry.RailType _RailType = Rhino.Geometry.RailType.RollingBall;
                // Likewise, rt = -1 or rt = 3 keeps RollingBall.
                switch (rt)
                {
                    case 0: _RailType = Rhino.Geometry.RailType.RollingBall; break;
                    case 1: _RailType = Rhino.Geometry.RailType.DistanceFromEdge; break;
                    case 2: _RailType = Rhino.Geometry.RailType.DistanceBetweenRails; break;
                }

                bool _s; Brep _bs;
                // The curve list goes in unfiltered; edge matching happens inside
                // DM_Brep.BrepFillet, which returns success and puts the result in the out
                // parameter.
                _s = new DM_Brep().BrepFillet(bs, edgeCurves, R, _BlendType, _RailType, T, out _bs);
                // If the call fails, the original brep is output rather than nothing.
                if (_s) bs = _bs;
            }

            DA.SetData(0, bs);
        }

        protected override Bitmap Icon => null;
        /// <summary>
        /// Grasshopper uses this GUID to find the component in saved definitions, so changing it
        /// stops existing files from loading it.
        /// </summary>
        public override Guid ComponentGuid { get => new Guid("1ab0e0d2-68e8-4295-95bf-d46f9d00b7c3"); }
    }
}
