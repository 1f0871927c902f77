/*
 * Builds a polygon whose segments are replaced by a custom curve: it takes a base plane, radius,
 * count and planar curve, passes them to DM_Curve.PolygonCustomSegment, and outputs the plane, the
 * returned curves and a status text. The status comes from how many curves came back.
 * SolveInstance stops on an invalid or non-planar curve, but a mismatch between the start and end
 * heights only warns. A context-menu action fills unconnected inputs with sliders or a curve
 * parameter and then recomputes, so the component can be driven at once.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Collections.Generic;

namespace RENRITIA.DMComponent
{
    public class CurvePolygonCustomSegGhc : GH_Component
    {
        public CurvePolygonCustomSegGhc() : base("多边形花式", "PCS", "Replace segments of a polygon with a custom segment", "RENRITIA", "曲线")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Adds one menu item whose click builds helper objects in the owning document; when
        /// OnPingDocument returns null, because the component is not in a document, the click does
        /// nothing.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem autoPan_button = new System.Windows.Forms.ToolStripMenuItem();
            autoPan_button.Text = "自动展开电池";
            autoPan_button.Click += (o, e) =>
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // slider_Radius
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param_OR = Params.Input[1];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param_OR.Name;
                        slider.NickName = param_OR.Name;
                        slider.Slider.Minimum = 1;
                        slider.Slider.Maximum = 50;
                        slider.Slider.DecimalPlaces = 1;
                        var tempParam_OR = param_OR as GH_PersistentParam<GH_Number>;
                        // The slider starts at the parameter's stored value, read from the first
                        // item of the first branch; with the registered default that is 1.0, which
                        // lies inside the 1 to 50 range.
                        slider.SetSliderValue((decimal)tempParam_OR.PersistentData.Branches[0][0].Value);
                        // Places the slider 201 units left of and 10 units above the input grip,
                        // so it sits beside the component.
                        slider.Attributes.Pivot = new PointF((float)param_OR.Attributes.Pivot.X - 201, (float)param_OR.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        param_OR.AddSource(slider);
                    }

                    // slider_Segments
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param_RN = Params.Input[2];
                        var slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param_RN.Name;
                        slider.NickName = param_RN.Name;
                        // Whole-number slider from 3 to 18, seeded with the stored count, which
                        // defaults to 6.
                        slider.Slider.Minimum = 3;
                        slider.Slider.Maximum = 18;
                        slider.Slider.DecimalPlaces = 0;
                        var tempParam_RN = param_RN as GH_PersistentParam<GH_Integer>;
                        slider.SetSliderValue((decimal)tempParam_RN.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF((float)param_RN.Attributes.Pivot.X - 201, (float)param_RN.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false);
                        param_RN.AddSource(slider);
                    }

                    // curveParam
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var curveParam = Params.Input[3];
                        // An empty curve parameter is added instead of a slider; it holds no
                        // geometry, so input 3 still gives no data and SolveInstance exits early
                        // until the user sets or wires a curve.
                        var curveParam_Holder = new Param_Curve();
                        curveParam_Holder.Name = curveParam.Name;
                        curveParam_Holder.NickName = curveParam.Name;
                        curveParam_Holder.CreateAttributes();
                        curveParam_Holder.Attributes.Pivot = new PointF((float)curveParam.Attributes.Pivot.X - 75, (float)curveParam.Attributes.Pivot.Y - 0);
                        doc.AddObject(curveParam_Holder, false);

                        curveParam.AddSource(curveParam_Holder);

                    }

                    // Recomputes so the new sources feed the solution straight away.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(autoPan_button);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("作业面", "P", "Base plane of the polygon", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("半径", "R", "Radius of the polygon", GH_ParamAccess.item, 1.0);
            pManager.AddIntegerParameter("边数", "S", "Number of segments", GH_ParamAccess.item, 6);
            pManager.AddCurveParameter("曲线", "C", "曲线必需从左向右，起点和终点y坐标一致。Custom segment to replace with", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("作业面", "P", "Base plane of the polygon", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线", "C", "Curves", GH_ParamAccess.list);
            pManager.AddTextParameter("结果", "R", "Result", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane basePlane = Plane.Unset;
            double radius = double.NaN;
            // Holds input 2, the segment count S, and is passed on as the third argument.
            int rotation = 0;
            Curve joinedCurve = null;

            // Each GetData returns false when its input has no data; the curve input has no
            // default, so nothing is output until a curve is supplied.
            if (!DA.GetData(0, ref basePlane)) return;
            if (!DA.GetData(1, ref radius)) return;
            if (!DA.GetData(2, ref rotation)) return;
            if (!DA.GetData(3, ref joinedCurve)) return;

            if (!joinedCurve.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input curve is invalid.");
                return;
            }

            if (!joinedCurve.IsPlanar())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input curve MUST be planar.");
                return;
            }

            // check if the start and end point are in the same y position
            if (joinedCurve.PointAtStart.Y != joinedCurve.PointAtEnd.Y)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The start and end points' Y coordinates are NOT match, the segments cannot join together.");
            }

            // Start processing data
            string result = null;
            List<Curve> polygon = new List<Curve>();
            polygon = new DM_Curve().PolygonCustomSegment(basePlane, radius, rotation, joinedCurve);
            // The status follows the returned count. One closed curve gives "Closed curve" and one
            // open curve gives "Joined but not closed curve". More than one gives "Cannot join
            // segments", and an empty list leaves result null.
            if (polygon.Count == 1)
            {
                if (polygon[0].IsClosed)
                    result = "Closed curve";
                if (!polygon[0].IsClosed)
                    result = "Joined but not closed curve";
            }

            if (polygon.Count > 1)
                result = "Cannot join segments";

            // Set data
            DA.SetData(0, basePlane);
            // The whole list is output, so when joining fails the separate pieces returned are
            // still shown.
            DA.SetDataList(1, polygon);
            DA.SetData(2, result);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("473E8C37-2332-43F0-8BBC-DC5196031CF7");
    }
}
