/*
 * Grasshopper component that reads a brep and an optional plane, then outputs the first item
 * returned by each of DM_Brep's BrepBtmLoop and BrepTopLoop. When no plane is wired, one is built
 * from the brep's bounding box, so both loop calls get a plane. An invalid plane ends the solve
 * with an error and leaves both outputs unset.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
  public class CupEdgesGhc : GH_Component
  {
    public CupEdgesGhc() : base("杯子边缘", "CupEdges", "Get edges of cup brep", "RENRITIA", "杯子") { }
    public override GH_Exposure Exposure => GH_Exposure.secondary;
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPlaneParameter("作业面*", "BP*", "The base plane where the object will be located", GH_ParamAccess.item);
      pManager.AddBrepParameter("杯子基本体", "BB", "The basic brep", GH_ParamAccess.item);

      // Leaving this input empty makes GetData leave basePln as Plane.Unset, which SolveInstance
      // takes as the cue to derive a plane from the brep.
      pManager[0].Optional = true;
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("下边缘", "EB", "Edge at bottom", GH_ParamAccess.item);
      pManager.AddCurveParameter("上边缘", "ET", "Edge at Top", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var basePln = Plane.Unset;
      Brep baseBrep = null;
      DA.GetData(0, ref basePln);
      if (!DA.GetData(1, ref baseBrep)) { return; }

      Curve edgeB, edgeT;

      if (basePln == Plane.Unset)
      {
        var bbox = baseBrep.GetBoundingBox(true);
        var box = new Box(bbox);
        basePln = box.Plane;
        // Box.PointAt takes unitized parameters, so (0.5, 0.5, 0) is the centre of the box's
        // bottom face; a bbox from (0,0,0) to (80,60,100) gives an origin of (40,30,0).
        basePln.Origin = box.PointAt(0.5, 0.5, 0);
      }

      if (!basePln.IsValid) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input BasePlane is invalid."); }
      else
      {
        edgeB = new DM_Brep().BrepBtmLoop(basePln, baseBrep)[0];
        edgeT = new DM_Brep().BrepTopLoop(basePln, baseBrep)[0];

        DA.SetData(0, edgeB);
        DA.SetData(1, edgeT);
      }
    }
    protected override System.Drawing.Bitmap Icon => null;
    public override Guid ComponentGuid => new Guid("D33805DA-A3B8-439B-8DC1-F151FF437AFB");
  }
}
