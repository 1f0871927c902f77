/*
 * A Grasshopper component that reads a plane, a base curve, an optional brep and several numeric
 * settings, checks their ranges, and passes them to one of two DM_Brep.BrepProtrude overloads. It
 * then publishes the returned brep, construction curves and second brep on three outputs. A
 * context menu item also creates sliders for the unconnected numeric inputs 3 to 9, seeded from
 * their stored values, and then re-solves. The menu handler, the input registration and
 * SolveInstance all address inputs by position, so the registration order is a contract shared by
 * all three.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Grasshopper component that reads the inputs by index, checks them, and sends them to DM_Brep
    /// for the geometry.
    /// </summary>
    public class SurfaceProtrudeGhc: GH_Component
    {
        /// <summary>
        /// Arguments are display name, nickname, description, tab category "DM" and subcategory, in
        /// that order.
        /// </summary>
        public SurfaceProtrudeGhc(): base("曲面突出", "BrepProtrude", "Protrude from a closed curve", "DM", "曲面") { }

        /// <summary>
        /// Quarternary exposure puts the component in the fourth group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }

        /// <summary>
        /// Adds a menu item that creates sliders for the numeric inputs. Inputs that already have a
        /// source are left alone, so running it twice adds no duplicates.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem menuItem1 = new ToolStripMenuItem { Text = "自动展开电池" };
            menuItem1.Click += (o, e) =>
            {
                // OnPingDocument returns null when the component is not in a document, and there
                // would be nowhere to add sliders.
                var doc = OnPingDocument();
                if (doc is null)
                    return;
                #region 曲线数
                // Each region below follows the same pattern for one input index. The pattern is:
                // create a slider, name it after the input, set its range, seed it from the stored
                // value, place it left of the input, add it to the document and wire it in.
                if (Params.Input[3].SourceCount == 0)
                {
                    var varModel = Params.Input[3];
                    var varSlider = new GH_NumberSlider();
                    varSlider.CreateAttributes();
                    varSlider.Name = varModel.Name;
                    varSlider.NickName = varModel.Name;
                    // Integer range 1 to 15 with no decimals, so the slider can never send the
                    // count below 1, which SolveInstance rejects.
                    varSlider.Slider.Minimum = 1;
                    varSlider.Slider.Maximum = 15;
                    varSlider.Slider.DecimalPlaces = 0;

                    // The cast gives access to PersistentData. Branches[0][0] is the first item of
                    // the first branch: the registered default of 3, or whatever value the user
                    // stored.
                    var param = (Params.Input[3] as GH_PersistentParam<GH_Integer>);
                    varSlider.SetSliderValue((decimal)param.PersistentData.Branches[0][0].Value);

                    // Places the slider 250 units left of and 10 units above the input parameter's
                    // pivot, so it sits beside the grip it feeds.
                    varSlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);
                    // int.MaxValue as the index adds the slider at the end of the document's
                    // object list.
                    doc.AddObject(varSlider, false, int.MaxValue);
                    // Wiring the slider as the source replaces the persistent value as the input's
                    // data on the next solve.
                    varModel.AddSource(varSlider);
                }
                #endregion

                #region 突出高度
                if (Params.Input[4].SourceCount == 0)
                {
                    var varModel = Params.Input[4];
                    var varSlider = new GH_NumberSlider();
                    varSlider.CreateAttributes();
                    varSlider.Name = varModel.Name;
                    varSlider.NickName = varModel.Name;
                    // Height slider runs from 0 to 20 with two decimals. SolveInstance itself
                    // places no bound on height.
                    varSlider.Slider.Minimum = 0;
                    varSlider.Slider.Maximum = 20;
                    varSlider.Slider.DecimalPlaces = 2;

                    var param = (Params.Input[4] as GH_PersistentParam<GH_Number>);
                    varSlider.SetSliderValue((decimal)param.PersistentData.Branches[0][0].Value);

                    varSlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);
                    doc.AddObject(varSlider, false, int.MaxValue);
                    varModel.AddSource(varSlider);
                }
                #endregion

                #region 中岛突起
                if (Params.Input[5].SourceCount == 0)
                {
                    var varModel = Params.Input[5];
                    var varSlider = new GH_NumberSlider();
                    varSlider.CreateAttributes();
                    varSlider.Name = varModel.Name;
                    varSlider.NickName = varModel.Name;
                    // Same 0 to 20 range as the height slider. A negative lift can still reach
                    // SolveInstance through a wire.
                    varSlider.Slider.Minimum = 0;
                    varSlider.Slider.Maximum = 20;
                    varSlider.Slider.DecimalPlaces = 2;

                    var param = (Params.Input[5] as GH_PersistentParam<GH_Number>);
                    varSlider.SetSliderValue((decimal)param.PersistentData.Branches[0][0].Value);

                    varSlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);
                    doc.AddObject(varSlider, false, int.MaxValue);
                    varModel.AddSource(varSlider);
                }
                #endregion

                #region 起始缩小系数
                if (Params.Input[6].SourceCount == 0)
                {
                    var varModel = Params.Input[6];
                    var varSlider = new GH_NumberSlider();
                    varSlider.CreateAttributes();
                    varSlider.Name = varModel.Name;
                    varSlider.NickName = varModel.Name;
                    // The lower bound of 0.01 keeps the slider inside the (0, 1] range that
                    // SolveInstance requires for input 6.
                    varSlider.Slider.Minimum = 0.01m;
                    varSlider.Slider.Maximum = 1m;
                    varSlider.Slider.DecimalPlaces = 2;

                    var param = (Params.Input[6] as GH_PersistentParam<GH_Number>);
                    varSlider.SetSliderValue((decimal)param.PersistentData.Branches[0][0].Value);

                    varSlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);
                    doc.AddObject(varSlider, false, int.MaxValue);
                    varModel.AddSource(varSlider);
                }
                #endregion

                #region 中岛缩小系数
                if (Params.Input[7].SourceCount == 0)
                {
                    var varModel = Params.Input[7];
                    var varSlider = new GH_NumberSlider();
                    varSlider.CreateAttributes();
                    varSlider.Name = varModel.Name;
                    varSlider.NickName = varModel.Name;
                    // Same (0, 1] window as input 6, matching the CenterFactor check in
                    // SolveInstance.
                    varSlider.Slider.Minimum = 0.01m;
                    varSlider.Slider.Maximum = 1m;
                    varSlider.Slider.DecimalPlaces = 2;

                    var param = (Params.Input[7] as GH_PersistentParam<GH_Number>);
                    varSlider.SetSliderValue((decimal)param.PersistentData.Branches[0][0].Value);

                    varSlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);
                    doc.AddObject(varSlider, false, int.MaxValue);
                    varModel.AddSource(varSlider);
                }
                #endregion

                #region 周圈坡度系数
                if (Params.Input[8].SourceCount == 0)
                {
                    var varModel = Params.Input[8];
                    var varSlider = new GH_NumberSlider();
                    varSlider.CreateAttributes();
                    varSlider.Name = varModel.Name;
                    varSlider.NickName = varModel.Name;
                    // Range 0.01 to 0.99 sits inside the 0 to 1 range that SolveInstance accepts
                    // for input 8.
                    varSlider.Slider.Minimum = 0.01m;
                    varSlider.Slider.Maximum = 0.99m;
                    varSlider.Slider.DecimalPlaces = 2;

                    var param = (Params.Input[8] as GH_PersistentParam<GH_Number>);
                    varSlider.SetSliderValue((decimal)param.PersistentData.Branches[0][0].Value);

                    varSlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);
                    doc.AddObject(varSlider, false, int.MaxValue);
                    varModel.AddSource(varSlider);
                }
                #endregion

                #region 曲面阶数
                if (Params.Input[9].SourceCount == 0)
                {
                    var varModel = Params.Input[9];
                    var varSlider = new GH_NumberSlider();
                    varSlider.CreateAttributes();
                    varSlider.Name = varModel.Name;
                    varSlider.NickName = varModel.Name;
                    // Range 0 to 11 matches the clamp in SolveInstance. A value of 0 means the
                    // degree is derived from the curve count.
                    varSlider.Slider.Minimum = 0;
                    varSlider.Slider.Maximum = 11;
                    varSlider.Slider.DecimalPlaces = 0;

                    var param = (Params.Input[9] as GH_PersistentParam<GH_Integer>);
                    varSlider.SetSliderValue((decimal)param.PersistentData.Branches[0][0].Value);

                    varSlider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 250, param.Attributes.Pivot.Y - 10);
                    doc.AddObject(varSlider, false, int.MaxValue);
                    varModel.AddSource(varSlider);
                }
                #endregion

                // Expiring with recompute set to true re-solves the component so the new slider
                // values take effect at once.
                ExpireSolution(true);
            };
            menu.Items.Add(menuItem1);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input order is relied on by index in SolveInstance and in the menu handler, so
            // reordering or inserting inputs breaks both.
            pManager.AddPlaneParameter("作业面", "P", "The base plane where the object will be located", GH_ParamAccess.item);
            pManager.AddCurveParameter("作业线", "C", "Base curve", GH_ParamAccess.item);
            pManager.AddBrepParameter("曲面*", "B*", "The body brep *optional", GH_ParamAccess.item);
            // Default of 3 construction curves. This is the value the menu copies into the new
            // slider.
            pManager.AddIntegerParameter("曲线数", "N", "The count of construction courves", GH_ParamAccess.item, 3);
            pManager.AddNumberParameter("突出高度", "H", "Height of protrude", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("中岛突起", "CL", "Lift center", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("起始缩小系数", "IF", "The scale factor of first ring", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("中岛缩小系数", "CF", "The scale factor of center ring", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("周圈坡度系数", "SF", "The factor to adjust bottom slope range", GH_ParamAccess.item, 0.5);
            // Default 0 is the value that tells SolveInstance to derive the degree as the curve
            // count minus one.
            pManager.AddIntegerParameter("曲面阶数", "D", "The degree of surface.", GH_ParamAccess.item, 0);
            // No default is given. Since the input is optional, an empty input leaves tolerance as
            // NaN, and the document tolerance is used instead.
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);

            ((IGH_PreviewObject)pManager[0]).Hidden = true;
            // Only the brep, degree and tolerance are optional. A missing plane, curve or numeric
            // value makes SolveInstance return with no output.
            pManager[2].Optional = true;
            pManager[9].Optional = true;
            pManager[10].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 receives fBrep and output 2 receives centerBrep from BrepProtrude. The two
            // helper outputs are hidden from the preview by default.
            pManager.AddBrepParameter("组合曲面", "BJ", "The brep", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线表", "Cs", "The curves construct the surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("周圈曲面", "BnC", "The brep with no center seal", GH_ParamAccess.item);

            ((IGH_PreviewObject)pManager[1]).Hidden = true;
            ((IGH_PreviewObject)pManager[2]).Hidden = true;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Sentinel starting values. Each one is overwritten by GetData or the function returns
            // before it is used.
            Plane basePlane = Plane.Unset;
            Curve crv = null;
            Brep brep = null;
            int crvsCount = 0;
            double height = double.NaN;
            double CenterLift = double.NaN;
            double innerFactor = double.NaN;
            double CenterFactor = double.NaN;
            double BtmSlopeFactor = double.NaN;
            int uvDeg = 0;
            double tolerance = double.NaN;

            // GetData returns false when the input has no data. The solve then ends silently and
            // leaves the outputs empty.
            if (!DA.GetData(0, ref basePlane)) return;
            if (!DA.GetData(1, ref crv)) return;
            // The brep is optional, so a failed read just leaves it null, which chooses the
            // curve-only overload below.
            DA.GetData(2, ref brep);
            if (!DA.GetData(3, ref crvsCount)) return;
            if (crvsCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input crvsCount should be larger than 0.");
                return;
            }
            if (!DA.GetData(4, ref height)) return;
            if (!DA.GetData(5, ref CenterLift)) return;
            if (!DA.GetData(6, ref innerFactor)) return;
            // innerFactor must be in (0, 1]. For example, 0 or 1.2 stops the solve with an error,
            // while 1 is accepted.
            if (innerFactor <= 0 || innerFactor > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input BtmOffsetFactor should be between (0, 1].");
                return;
            }
            if (!DA.GetData(7, ref CenterFactor)) return;
            if (CenterFactor <= 0 || CenterFactor > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input BtmOffsetFactor should be between (0, 1].");
                return;
            }
            if (!DA.GetData(8, ref BtmSlopeFactor)) return;
            // Both ends are accepted here: 0 and 1 pass, and only values outside the range [0, 1]
            // are rejected.
            if (BtmSlopeFactor < 0 || BtmSlopeFactor > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input BtmSlopeFactor should be between (0, 1).");
                return;
            }
            if (!DA.GetData(9, ref uvDeg)) return;
            // With curve count 3, a degree of 0 becomes 2. With count 1 it becomes 0 and is then
            // clamped to 1. With count 20 it becomes 19 and is clamped to 11.
            if (uvDeg == 0) uvDeg = crvsCount - 1;
            uvDeg = Math.Max(1, Math.Min(11, uvDeg));
            DA.GetData(10, ref tolerance);
            // A NaN tolerance falls back to the active Rhino document's absolute model tolerance.
            if (double.IsNaN(tolerance))
            {
                RhinoDoc rhDoc = RhinoDoc.ActiveDoc;
                double absTolerance = rhDoc.ModelAbsoluteTolerance;
                double angleTolerance = rhDoc.ModelAngleToleranceRadians;
                tolerance = absTolerance;
            }
            // A non-positive tolerance that was supplied explicitly ends the solve with an error.
            if (tolerance <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }

            List<Curve> crvList = new List<Curve>();
            Brep centerBrep = null;
            Brep fBrep = null;
            // With no brep, the overload that also takes innerFactor is used. With a valid brep,
            // the brep overload without innerFactor is used.
            if (brep == null) new DM_Brep().BrepProtrude(basePlane, crv, crvsCount, innerFactor, height, CenterFactor, CenterLift, BtmSlopeFactor, uvDeg, tolerance, out crvList, out centerBrep, out fBrep);
            // A brep that is present but not valid matches neither condition. The outputs then
            // stay an empty list and two nulls.
            if (brep != null && brep.IsValid) new DM_Brep().BrepProtrude(basePlane, crv, brep, crvsCount, height, CenterFactor, CenterLift, BtmSlopeFactor, uvDeg, tolerance, out crvList, out centerBrep, out fBrep);

            // The outputs are set even when BrepProtrude is not called, so downstream components
            // receive null values and an empty list.
            DA.SetData(0, fBrep);
            DA.SetDataList(1, crvList);
            DA.SetData(2, centerBrep);
        }

        /// <summary>
        /// Returning null means the component has no custom icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return null; } }

        /// <summary>
        /// This fixed GUID identifies the component in saved definitions. Changing it breaks
        /// existing files that use the component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("40807966-db69-45af-8e74-a889b2b8cb6d"); } }
    }
}
