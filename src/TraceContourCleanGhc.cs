/*
 * Grasshopper component that sorts contour curves into a kept tree and a rejected tree by testing
 * each curve against the points in the matching branch of a point tree. Branches are paired by
 * position, not by path, and point k is treated as belonging to curve k of the same branch. Each
 * test runs in the world XY plane with a tolerance of 0.1. Mismatched branch counts end the solve
 * with an error and no output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace RENRITIA.DMComponent
{
  public class TraceContourCleanGhc : GH_Component
  {

    public TraceContourCleanGhc() : base("描图等高线清理", "ContourClean", "Clean trace contour", "RENRITIA", "描图") { }
    public override GH_Exposure Exposure => GH_Exposure.quarternary;
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("曲线", "C", "Curve", GH_ParamAccess.tree);
      pManager.AddPointParameter("曲线中点", "P", "Point", GH_ParamAccess.tree);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("曲线a", "Ca", "Curve", GH_ParamAccess.tree);
      pManager.AddCurveParameter("曲线b", "Cb", "Curve", GH_ParamAccess.tree);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Structure<GH_Curve> crvDrip = new GH_Structure<GH_Curve>();
      GH_Structure<GH_Point> ptCrvMid = new GH_Structure<GH_Point>();

      if (!DA.GetDataTree(0, out crvDrip)) { return; }
      if (!DA.GetDataTree(1, out ptCrvMid)) { return; }

      // With equal path counts, Branches[i] is valid in both trees for every i the loop visits.
      if (crvDrip.PathCount != ptCrvMid.PathCount)
      {
        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input curves and points MUST be equal.");
      }
      else
      {

        var crvGood = new GH_Structure<GH_Curve>();
        var crvBad = new GH_Structure<GH_Curve>();
        for (int i = 0; i < crvDrip.Branches.Count; i++)
        {
          // Records which curve indices of this branch are already kept, so each curve is appended
          // to the kept tree at most once per branch.
          List<int> repeatInd = new List<int>();
          for (int j = 0; j < crvDrip.Branches[i].Count; j++)
          {
            Curve crv = crvDrip.Branches[i][j].Value;
            GH_Path path = crvDrip.Paths[i];
            for (int k = 0; k < ptCrvMid.Branches[i].Count; k++)
            {
              Point3d pt = ptCrvMid.Branches[i][k].Value;

              // Both kept and rejected curves are filed under curve j's sub-path, so curve k can
              // end up under j's index.
              var pathIJ = path.AppendElement(j);
              var containment = crv.Contains(pt, Plane.WorldXY, 0.1);
              // Curve j is kept if it encloses point k, or if point k lies on it and is its own
              // point (j == k).
              if (containment == PointContainment.Inside || (containment == PointContainment.Coincident && j == k))
              {
                if (!repeatInd.Contains(j))
                {
                  crvGood.Append(crvDrip.Branches[i][j], pathIJ);
                  repeatInd.Add(j);
                }
              }

              // The k bound skips points that have no matching curve; when point k lies inside
              // curve j, or on j without being j's own point, curve k is kept as well.
              if (k < crvDrip.Branches[i].Count && (containment == PointContainment.Inside || (containment == PointContainment.Coincident && j != k)))
              {
                if (!repeatInd.Contains(k))
                {
                  crvGood.Append(crvDrip.Branches[i][k], pathIJ);
                  repeatInd.Add(k);
                }
              }

              // A curve whose own point falls outside it is rejected, though another pair may
              // still have kept it. A containment result other than Inside, Coincident or Outside
              // matches none of these tests.
              if (containment == PointContainment.Outside && j == k)
              {
                crvBad.Append(crvDrip.Branches[i][k], pathIJ);
              }
            }
          }
        }
        DA.SetDataTree(0, crvGood);
        DA.SetDataTree(1, crvBad);
      }
    }
    protected override System.Drawing.Bitmap Icon => null;
    public override Guid ComponentGuid => new Guid("7733053A-D1A9-40E7-8BBF-4B60AA1E8716");
  }
}
