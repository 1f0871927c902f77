/*
 * Grasshopper component that validates a list of closed curves and a reference point, then calls
 * DM_Curve.MoveSeam with them. A null, invalid or open curve, or an invalid point, adds an error
 * and ends the solve before either output is set. After the call, the same curves list is output
 * along with one status line that says whether MoveSeam returned true. With Run off, the curves
 * pass through and the info list is empty.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
  public class CurveMoveSeamRefPtGhc : GH_Component
  {
    public CurveMoveSeamRefPtGhc() : base("改起始:点", "SeamPt", "Change seam of a curve", "RENRITIA", "曲线") { }
    public override GH_Exposure Exposure => GH_Exposure.quinary;
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.list);
      // This input has no default, so leaving it unwired makes GetData fail and the solve returns
      // with no output.
      pManager.AddPointParameter("参考点", "P", "Reference point", GH_ParamAccess.item);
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
      var refPt = new Point3d(0, 0, 0);
      var run = false;
      if (!DA.GetDataList(0, curves)) { return; }
      if (!DA.GetData(1, ref refPt)) { return; }
      if (!DA.GetData(2, ref run)) { return; }

      var isGood = true;
      var strInfo = new List<string>();
      if (run)
      {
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

        // Point3d.IsValid is false for Point3d.Unset or any non-finite coordinate, so such a point
        // is rejected before MoveSeam sees it.
        if (!refPt.IsValid)
        {
          this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "输入参考点非法。");
          strInfo.Add("输入参考点非法。");
          isGood = false;
          return;
        }


        if (isGood)
        {
          var moved = new DM_Curve().MoveSeam(curves, refPt);
          // A false result is only a note, not an error; the curves are still output.
          if (moved) { strInfo.Add("移动成功。"); }
          if (!moved)
          {
            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "起始点没有移动。");
            strInfo.Add("起始点没有移动。");
          }
        }
      }
      DA.SetDataList(0, curves);
      DA.SetDataList(1, strInfo);
    }
    protected override System.Drawing.Bitmap Icon => null;
    public override Guid ComponentGuid => new Guid("AB157A2E-F5EE-4499-BBD2-276481ACD6E7");
  }
}
