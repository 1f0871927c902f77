/*
 * Rebuilds a cup from a replacement basic brep using the profile parameters stored in a DM_Cup.
 * When Run is true, it interpolates elevation, rotation, slant and shear values over cup.V and
 * turns them into a stack of oriented section planes. The planes are offset along the base plane
 * normal, or taken as perpendicular frames on the rail curve when one exists. It then rebuilds the
 * bottom, inner volume and rim against the new brep's surface-constructing curves, stopping with
 * an error at the first stage that fails. The pieces are joined onto a copy of the new brep; with
 * Run false only the new brep is output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Runtime;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// 杯子再创建
    /// </summary>
    public class CupRecreateByBasicBrepGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CupRecreateByBasicBrepGhc class.
        /// </summary>
        public CupRecreateByBasicBrepGhc()
          : base("杯子再创建", "CupRB",
              "根据新的杯子基本体更新杯子 Recreate cup brep by a new BasicBrep",
              "RENRITIA", "杯子")
        {
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while it stays usable in existing
        /// definitions.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("杯子基本体", "BB", "New BasicBrep", GH_ParamAccess.item);
            pManager.AddGenericParameter("DM杯子", "DM_C", "DM_Cup", GH_ParamAccess.item);
            // The default is false, so nothing is computed until the toggle is set.
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("杯子基本体", "BB", "The basic brep", GH_ParamAccess.item);
            pManager.AddBrepParameter("容积实体", "BV", "The inner volume brep", GH_ParamAccess.item);
            pManager.AddBrepParameter("杯子组合", "BJ", "The joined brep with no fillet", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var newBasicBrep = new Brep();
            DM_Cup cup = null;
            var run = false;

            // Any missing input ends the solve before any output is set.
            if (!DA.GetData(0, ref newBasicBrep)) return;
            if (!DA.GetData(1, ref cup)) return;
            if (!DA.GetData(2, ref run)) return;

            // These stay null when Run is false, so outputs BV and BJ are empty in that case.
            Brep inner = null;
            Brep join = null;
            if (run)
            {
                //准备平面数据
                var basicPlane = cup.BasePlane;
                var normal = basicPlane.Normal;
                // Each interpolation is built from the two range ends, cup.V and the matching T
                // value of the cup; the diameter range ends are halved first.
                var eleInterpolation = new DM_Interpolation(cup.ElevationRange.T0, cup.ElevationRange.T1, cup.V, cup.TEle);
                var diaInterpolation = new DM_Interpolation(cup.DiameterRange.T0 * 0.5, cup.DiameterRange.T1 * 0.5, cup.V, cup.TDia);
                var rotInterpolation = new DM_Interpolation(cup.RotationRange.T0, cup.RotationRange.T1, cup.V, cup.TRot);
                var slaInterpolation = new DM_Interpolation(cup.SlantRange.T0, cup.SlantRange.T1, cup.V, cup.TSla);
                var sheInterpolation = new DM_Interpolation(cup.ShearRange.T0, cup.ShearRange.T1, cup.V, cup.TShe);

                var eles = eleInterpolation.Interpolate();
                var rots = rotInterpolation.Interpolate();
                var slas = slaInterpolation.Interpolate();
                var shes = sheInterpolation.Interpolate();

                var orientedPlanes = new List<Plane>();
                // Without a rail, each plane is the base plane moved eles[i] along the unit
                // normal, then rotated rots[i] about its own Z axis, tilted slas[i] about its
                // already rotated Y axis, and shifted shes[i] along its final X axis. Because each
                // step uses the axes left by the previous one, reordering the transforms changes
                // the result.
                if (cup.RailCurve == null)
                {
                    for (int i = 0; i < eles.Count; i++)
                    {
                        var pos = normal * eles[i];
                        // Plane is a struct, so this is a copy and basicPlane itself stays
                        // unchanged for BtmBrep below.
                        var plane = basicPlane;
                        plane.Origin += pos;
                        plane.Transform(Transform.Rotation(rots[i], plane.ZAxis, plane.Origin));
                        plane.Transform(Transform.Rotation(slas[i], plane.YAxis, plane.Origin));
                        plane.Transform(Transform.Translation(plane.XAxis * shes[i]));
                        orientedPlanes.Add(plane);
                    }
                }
                if (cup.RailCurve != null)
                {
                    // With a rail, the elevation values serve as curve parameters for
                    // perpendicular frames, so frames[i] pairs with rots[i], slas[i] and shes[i]
                    // exactly as in the straight case.
                    var frames = cup.RailCurve.GetPerpendicularFrames(eles);
                    for (int i = 0; i < eles.Count; i++)
                    {
                        var plane = frames[i];
                        plane.Transform(Transform.Rotation(rots[i], plane.ZAxis, plane.Origin));
                        plane.Transform(Transform.Rotation(slas[i], plane.YAxis, plane.Origin));
                        plane.Transform(Transform.Translation(plane.XAxis * shes[i]));
                        orientedPlanes.Add(plane);
                    }
                }

                // Curves of the new brep's first face; all must be valid. The first one feeds the
                // bottom and the last one feeds the rim.
                var suCurves = new DM_Brep().SurfaceConstructingCurves(newBasicBrep.Faces[0]);
                foreach (var item in suCurves)
                {
                    if (!item.IsValid)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The BasicCurve is not valid.");
                        return;
                    }
                }
                //重建底部
                var outer = cup.BtmBrep(basicPlane, suCurves[0], newBasicBrep, out var t1Curve0, out var edgeCurve, out var joinSideBrep, out var btmBrep);
                if (!outer)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fail to create outerBtmBrep.");
                    return;
                }
                //内侧轮廓线
                var inner0 = cup.InnerBrepByScaleBC(orientedPlanes, suCurves, newBasicBrep, out var curves, out var t1Curve, out var side, out inner);
                if (!inner0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fail to create innerBrep.");
                    return;
                }
                //重建顶部
                var rim = cup.RimBrep(suCurves[suCurves.Count - 1], curves[curves.Count - 1], out var t2Curve, out var rimBrep);
                if (!rim)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fail to create rimBrep.");
                    return;
                }

                // The join works on a duplicate so output BB keeps the unmodified new brep; bottom
                // and rim are joined first, and only the final side join uses the compact flag.
                join = newBasicBrep.DuplicateBrep();
                join.Join(btmBrep, cup.Tolerance, false);
                join.Join(rimBrep, cup.Tolerance, false);
                join.Join(side, cup.Tolerance, true);
            }

            DA.SetData(0, newBasicBrep);
            DA.SetData(1, inner);
            DA.SetData(2, join);

            var objects = new List<IGH_PreviewObject>();
            // All output previews are hidden, then only the third one, the joined brep BJ, is
            // shown. This relies on all three brep outputs being preview objects, and it runs even
            // when Run is false.
            foreach (var param in Params.Output)
            {
                if(param is IGH_PreviewObject)
                {
                    var obj = param as IGH_PreviewObject;
                    obj.Hidden = true;
                    objects.Add(obj);
                }
            }
            objects[2].Hidden = false;

        }
        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid
        {
            get { return new Guid("911dae28-49f3-438a-b459-43ced731f761"); }
        }
    }
}
