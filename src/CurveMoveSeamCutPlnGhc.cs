/*
 * Grasshopper component that checks a list of curves and a cutting plane, then passes them with a
 * tolerance to DM_Curve.MoveSeam. Every curve must be non-null, valid and closed, and the plane
 * must be valid. The first failure adds an error and ends the solve with neither output set.
 * Otherwise the same curves list given to MoveSeam goes to the first output, and the second output
 * carries one status line. With Run off, the curves pass through as received and the info list is
 * empty.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
  public class CurveMoveSeamCutPlnGhc : GH_Component
  {
    public CurveMoveSeamCutPlnGhc() : base("改起始:切割面", "SeamCP", "Change a closed curve's seam", "RENRITIA", "曲线") { }
    public override GH_Exposure Exposure => GH_Exposure.quinary;
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.list);
      // The default plane is world ZX, used whenever this input is left empty.
      pManager.AddPlaneParameter("切割面", "P", "Plane for cutter", GH_ParamAccess.item, Plane.WorldZX);
      pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps", GH_ParamAccess.item, 1E-6);
      pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.list);
      pManager.AddTextParameter("信息", "I", "Info", GH_ParamAccess.list);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<Curve> curves = new List<Curve>();
      Plane cutPln = Plane.Unset;
      double tol = double.NaN;
      bool run = false;
      if (!DA.GetDataList(0, curves)) { return; }
      if (!DA.GetData(1, ref cutPln)) { return; }
      // The tolerance is passed to MoveSeam unchanged; its default is 1E-6.
      if (!DA.GetData(2, ref tol)) { return; }
      if (!DA.GetData(3, ref run)) { return; }

      var isGood = true;
      var strInfo = new List<string>();
      if (run)
      {
        // Checking stops at the first bad curve, so later curves are not examined and nothing is
        // output.
        foreach (var c in curves)
        {
          if (c is null)
          {
            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "输入曲线null。");
            strInfo.Add("输入曲线。");
            isGood = false;
            return;
          }

          if (!c.IsValid)
          {
            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "输入曲线非法。");
            strInfo.Add("输入曲线非法。");
            isGood = false;
            return;
          }

          if (!c.IsClosed)
          {
            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "输入曲线必须封闭。");
            strInfo.Add("输入曲线必须封闭。");
            isGood = false;
            return;
          }
        }

        if (!cutPln.IsValid)
        {
          this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "输入平面非法。");
          strInfo.Add("输入平面非法。");
          isGood = false;
          return;
        }


        if (isGood)
        {
          // MoveSeam reports only through its bool; the component outputs the list object it
          // passed in, so the output reflects whatever state that list and its curves have after
          // the call.
          var moved = new DM_Curve().MoveSeam(curves, cutPln, tol);
          if (moved) { strInfo.Add("移动成功。"); }
          if (!moved)
          {
            // The Blank level records the note without marking the component as a warning or an
            // error.
            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "起始点没有移动。");
            strInfo.Add("起始点没有移动。");
          }
        }
      }
      DA.SetDataList(0, curves);
      DA.SetDataList(1, strInfo);
    }
    protected override System.Drawing.Bitmap Icon => null;
    public override Guid ComponentGuid => new Guid("2C14818E-E906-4CBF-93A1-1836F43A7361");
  }
}
