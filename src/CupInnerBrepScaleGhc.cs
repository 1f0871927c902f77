/*
 * Builds the inner wall of a cup from its outer solid. The outer brep is shrunk horizontally by
 * twice the wall thickness about its top centre, then cut by a plane raised to the inner bottom
 * height. The upper part that is kept gets a new bottom from DM_Cup.BtmBrep and is joined with it.
 * Rim loops are taken from the original body and the shrunk body, and when the inner rim is closed
 * and planar the holes are capped to give a volume solid. The inner-bottom settings are written
 * onto the connected DM_Cup or a new one, and the geometry outputs stay empty unless R is true.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace RENRITIA.DMComponent
{
    public class CupInnerBrepScaleGhc : GH_Component
    {
        public CupInnerBrepScaleGhc() : base("杯子内壁缩放成型", "CupInnerBrepScale",
            "Create a cup inner wall by scale a cup's basic brep", "RENRITIA", "杯子")
        { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// SolveInstance reads these inputs by position, 0 to 11. Only the DM_Cup at index 10 may
        /// be left unconnected.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("杯子基本体", "BB", "The basic brep", GH_ParamAccess.item);
            pManager.AddIntegerParameter("内底构造线数", "N", "The count of inner bottom curves)",
                GH_ParamAccess.item, 5);
            pManager.AddNumberParameter("内底高度", "E", "The millimeters of inner cup bottom elevation",
                GH_ParamAccess.item, 7);
            pManager.AddNumberParameter("内底圆角", "FR", "The millimeters of inner bottom fillet distance",
                GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("中岛缩小", "CF", "The minimal scale factor of Inner bottom center ring",
                GH_ParamAccess.item, 0.8);
            pManager.AddNumberParameter("壁厚", "WT", "The thickness of wall", GH_ParamAccess.item, 3);
            pManager.AddNumberParameter("壁厚变化", "WTFa", "The factor of inner shape taper",
                GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("曲面阶数", "D", "Degree override, will not replace cup degree.",
                GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps", GH_ParamAccess.item, 1e-6);
            pManager.AddBooleanParameter("计算容积", "V", "The switch of volume computing",
                GH_ParamAccess.item, false);
            pManager.AddGenericParameter("DM杯子*", "DM_C*", "DM_Cup", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            pManager[10].Optional = true;
        }

        /// <summary>
        /// The order of these outputs decides which preview is left visible at the end of
        /// SolveInstance.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("曲线表", "Cs", "The curves make the inner surface", GH_ParamAccess.list);
            pManager.AddBrepParameter("内壁基本体", "BB", "The inner brep with no bottom", GH_ParamAccess.item);
            pManager.AddBrepParameter("内壁组合", "BJ", "The inner brep with sealing inner bottom center",
                GH_ParamAccess.item);
            pManager.AddCurveParameter("顶部外边缘", "ETO", "The outer top edge curve", GH_ParamAccess.item);
            pManager.AddCurveParameter("顶部内边缘", "ETI", "The inner top edge curve", GH_ParamAccess.item);
            pManager.AddBrepParameter("容积实体", "BV", "The inner volume brep", GH_ParamAccess.item);
            pManager.AddNumberParameter("容积ml", "V", "The volume of cup", GH_ParamAccess.item);
            pManager.AddGenericParameter("DM杯子", "DM_C", "DM_Cup", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region  // Input
            Brep brep = new Brep();
            int innerBtmCrvsCount = 0;
            double innerBtmEle = double.NaN;
            double innerBtmFilletDist = double.NaN;
            double innerBtmOffsetFactor = double.NaN;
            double innerWallThick = double.NaN;
            double innerWallTaper = double.NaN;
            int degreee = 0;
            double tolerance = double.NaN;
            bool switchVol = false;
            DM_Cup cup = null;
            bool switchRun = false;

            // Any missing required input ends the solve before any output is set.
            if (!DA.GetData(0, ref brep)) return;
            if (!brep.IsValid) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "The input BasicBrep is not valid."); return; }
            if (!DA.GetData(1, ref innerBtmCrvsCount)) return;
            if (innerBtmCrvsCount < 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "The input InnerBtmCrvsCount should be larger than 1."); return; }
            if (!DA.GetData(2, ref innerBtmEle)) return;
            if (!DA.GetData(3, ref innerBtmFilletDist)) return;
            if (!DA.GetData(4, ref innerBtmOffsetFactor)) return;
            // CF must lie strictly between 0 and 1. For example, 0.8 passes, while 0 and 1 are
            // both rejected.
            if (innerBtmOffsetFactor <= 0 | innerBtmOffsetFactor >= 1) { AddRuntimeMessage(
                GH_RuntimeMessageLevel.Error, "The input InnerBtmOffsetFactor should be between "
                + "(0, 1)."); return; }
            if (!DA.GetData(5, ref innerWallThick)) return;
            if (innerWallThick <= 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "The input Thickness should not be negtive number."); return; }
            if (!DA.GetData(6, ref innerWallTaper)) return;
            if (!DA.GetData(7, ref degreee)) return;
            // A degree of 0 or less is replaced by 2N-1 and then capped at 11. N=5 gives 9, and
            // N=7 gives 13, which is capped to 11.
            if (degreee <= 0) degreee = 2 * innerBtmCrvsCount - 1;
            degreee = Math.Min(11, degreee);
            if (!DA.GetData(8, ref tolerance)) return;
            if (tolerance <= 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "The input Tolerance should be larger than 0."); return; }
            if (!DA.GetData(9, ref switchVol)) return;
            // The return value is ignored because this input is optional, so cup stays null when
            // nothing is connected.
            DA.GetData(10, ref cup);
            if (!DA.GetData(11, ref switchRun)) return;
            #endregion

            #region  // Transform
            List<Curve> innerCurves = new List<Curve>();
            Brep innerBrep = null;
            Brep innerCbBrep = null;
            Curve topOuterCurve = null;
            Curve topInnerCurve = null;
            Brep volumeBrep = null;
            double volume = double.NaN;

            // A new cup takes the computed degree. A supplied cup keeps its own DegreeV, because
            // only this branch sets it.
            if (cup == null) {
                cup = new DM_Cup();
                cup.InnerBtmCrvsCount = innerBtmCrvsCount;
                cup.InnerBtmEle = innerBtmEle;
                cup.InnerBtmFilletDist = innerBtmFilletDist;
                cup.InnerBtmOffsetFactor = innerBtmOffsetFactor;
                cup.InnerWallThick = innerWallThick;
                cup.InnerWallTaper = innerWallTaper;
                cup.DegreeV = degreee;
                cup.Tolerance = tolerance;
            }
            // cup is never null at this point, so these inner settings are always written onto the
            // cup that goes out at output 7.
            if (cup != null) {
                cup.InnerBtmCrvsCount = innerBtmCrvsCount;
                cup.InnerBtmEle = innerBtmEle;
                cup.InnerBtmFilletDist = innerBtmFilletDist;
                cup.InnerBtmOffsetFactor = innerBtmOffsetFactor;
                cup.InnerWallThick = innerWallThick;
                cup.InnerWallTaper = innerWallTaper;
                cup.Tolerance = tolerance;
            }

            if (switchRun)
            {
                // The work is done on a copy, so the input brep can still supply the outer rim
                // loop further down.
                Brep outerB = brep.DuplicateBrep();
                BoundingBox outerBBox = brep.GetBoundingBox(true);
                Box outerBBoxBox = new Box(outerBBox);
                Plane planeBowl = outerBBoxBox.Plane;
                // Scaling about the top centre of the bounding box keeps the rim at the same
                // height and makes the shrink symmetric in X and Y.
                planeBowl.Origin = outerBBoxBox.PointAt(.5, .5, 1);
                // Each horizontal factor removes the wall thickness from both sides. An 80 mm wide
                // box with WT 3 gives (80 - 6) / 80 = 0.925. Z is scaled by 1, so the height is
                // unchanged.
                double scaleX = (outerBBoxBox.X.Length  - innerWallThick * 2) / outerBBoxBox.X.Length;
                double scaleY = (outerBBoxBox.Y.Length - innerWallThick * 2) / outerBBoxBox.Y.Length;
                outerB.Transform(Transform.Scale(planeBowl, scaleX, scaleY, 1d));
                // An inward-oriented solid is flipped so that the later split, join and capping
                // steps work on outward normals.
                if (outerB.SolidOrientation == BrepSolidOrientation.Inward) outerB.Flip();

                // The cut plane sits at the inner bottom elevation plus the fillet distance above
                // the box bottom: 7 + 2 = 9 mm with the defaults.
                double distBtmSurf = innerBtmEle + innerBtmFilletDist;
                Plane planeBtm = outerBBoxBox.Plane;
                planeBtm.Origin = outerBBoxBox.PointAt(.5, .5, 0);
                planeBtm.Transform(Transform.Translation(planeBtm.Normal * distBtmSurf));
                // The cutter is twice the box size in X and Y, so it spans the whole shrunk body.
                Brep planeCutter = new DM_Brep().FlatCutterBrep(planeBtm, outerBBoxBox.X.Length * 2, 
                    outerBBoxBox.Y.Length * 2, tolerance);
                Brep[] btmCutBrep = outerB.Split(planeCutter, tolerance);
                innerBrep = outerB.DuplicateBrep();
                // When the split yields pieces, only the last (the part above the cut) is kept as
                // the inner wall. Otherwise the unsplit scaled body is used.
                if (btmCutBrep.Length > 1) innerBrep = btmCutBrep[btmCutBrep.Length - 1];
                // Takes the first loop where the kept wall meets the cut plane; this loop bounds
                // the new bottom.
                Curve planeBtmLoop = new DM_Brep().BrepBtmLoop(planeBtm, innerBrep)[0];
                Brep innerBtmBrep = null;
                DM_Cup newCup = new DM_Cup();
                // When the cut height is within the wall thickness, the bottom copies the input
                // cup's outer-bottom settings, with the slope factor scaled by 0.6. Otherwise it
                // uses the inner inputs: fillet distance as sink, no centre lift, CF as offset
                // factor, slope 0.5 and N curves. With the defaults, 9 > 3, so the second branch
                // is taken.
                if (distBtmSurf <= innerWallThick) {
                    newCup.OuterBtmSink = cup.OuterBtmSink;
                    newCup.OuterBtmCntLift = cup.OuterBtmCntLift;
                    newCup.OuterBtmOffsetFactor = cup.OuterBtmOffsetFactor;
                    newCup.OuterBtmSlopeFactor = cup.OuterBtmSlopeFactor * .6;
                    newCup.OuterBtmCrvsCount = cup.OuterBtmCrvsCount;
                    newCup.DegreeV = cup.DegreeV;
                }
                else {
                    newCup.OuterBtmSink = innerBtmFilletDist;
                    newCup.OuterBtmCntLift = 0;
                    newCup.OuterBtmOffsetFactor = innerBtmOffsetFactor;
                    newCup.OuterBtmSlopeFactor = 0.5;
                    newCup.OuterBtmCrvsCount = innerBtmCrvsCount;
                    newCup.DegreeV = degreee;
                }
                // The bottom's construction curves become output Cs, and its surface is returned
                // in innerBtmBrep.
                newCup.BtmBrep(planeBtm, planeBtmLoop, innerBrep, out innerCurves, out _, out _, out innerBtmBrep);
                // Joining into a duplicate leaves innerBrep as the bottomless wall for output BB.
                innerCbBrep = innerBrep.DuplicateBrep();
                if (innerBtmBrep != null)
                    innerCbBrep.Join(innerBtmBrep, tolerance, true);
                innerCbBrep.JoinNakedEdges(tolerance); 
                // The outer rim comes from the original brep and the inner rim from the shrunk
                // body before cutting. Each takes the first loop returned.
                topOuterCurve = new DM_Brep().BrepTopLoop(outerBBoxBox.Plane, brep)[0];
                topInnerCurve = new DM_Brep().BrepTopLoop(outerBBoxBox.Plane, outerB)[0];
                // Capping is tried only when the inner rim is closed and planar. Otherwise
                // volumeBrep stays null and no volume is computed.
                if (topInnerCurve.IsClosed && topInnerCurve.IsPlanar()) {
                    volumeBrep = innerCbBrep.CapPlanarHoles(tolerance);
                }

                // The volume needs both the V switch and a capped brep, and is computed only when
                // that brep is a closed solid. Otherwise V stays NaN.
                if (switchVol && volumeBrep != null)
                {
                    if (volumeBrep.IsSolid)
                        volume = new DM_Brep().ComputeCupVolume(volumeBrep);
                    else AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                        "The VolBrep is not a closed brep.");
                }
            }
            #endregion

            #region  // Output
            // Outputs are set even when R is false; they are then an empty list, nulls, NaN, the
            // cup and the switch.
            DA.SetDataList(0, innerCurves);
            DA.SetData(1, innerBrep);
            DA.SetData(2, innerCbBrep);
            DA.SetData(3, topOuterCurve);
            DA.SetData(4, topInnerCurve);
            DA.SetData(5, volumeBrep);
            DA.SetData(6, volume);
            DA.SetData(7, cup);
            DA.SetData(8, switchRun);

            List<IGH_PreviewObject> preview = new List<IGH_PreviewObject>();
            // Every previewable output is hidden first. The first three outputs are curve and brep
            // params, so preview[2] is BJ, which is then shown again.
            foreach (IGH_Param t in Params.Output) if (t is IGH_PreviewObject) { IGH_PreviewObject m = t as IGH_PreviewObject;
                    m.Hidden = true; preview.Add(m); }
            preview[2].Hidden = false;
            #endregion
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid
        { get { return new Guid("A91B1A79-3FF7-4E51-879B-E0908AA7DA91"); } }
    }
}
