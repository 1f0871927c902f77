/*
 * Bridges two breps with a surface built by DM_Brep.CreateBridgeBrep. It returns the two inputs
 * and the bridge as separate pieces, the edge curves the helper reports on each input, and
 * optionally a single brep joined from all three. The join tolerance comes from the input or, when
 * none is given, from the active Rhino document's absolute tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

//Grasshopper基本内核
using Grasshopper.Kernel;

//Rhino基本内核
using Rhino;
using Rhino.Geometry;

//Rhino常见命令
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RENRITIA.DMComponent
{
   /// <summary>
   /// Grasshopper component for bridging two brep faces with a surface.
   /// </summary>
   public class SurfaceBridgeGhc : GH_Component
   {
      public SurfaceBridgeGhc() : base("曲面桥接", "BBridge",
               "Create a surface bridge two sperate brep faces",
               "DM", "曲面")
      { }

      public override GH_Exposure Exposure => GH_Exposure.quinary;

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
         pManager.AddBrepParameter("曲面A", "BA", "BrepA",
                                     GH_ParamAccess.item);
         pManager.AddBrepParameter("曲面B", "BB", "BrepB",
                                     GH_ParamAccess.item);
         pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN",
                                       GH_ParamAccess.item);
         pManager.AddBooleanParameter("组合", "R", "True = Join",
                                       GH_ParamAccess.item, false);
         // Tolerance has no default, so an unwired input leaves it at NaN, which the solve
         // replaces with the document tolerance.
         pManager[2].Optional = true;
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.AddBrepParameter("曲面表", "Bs", "splited surfaces",
                                     GH_ParamAccess.list);
         pManager.AddBrepParameter("组合", "BJ", "Joined brep",
                                     GH_ParamAccess.item);
         pManager.AddCurveParameter("边缘A", "CA", "Edge curve on brepA",
                                     GH_ParamAccess.list);
         pManager.AddCurveParameter("边缘B", "CB", "Edge curve on brepB",
                                     GH_ParamAccess.list);
         // The joined output is hidden so its preview does not draw over the separate pieces.
         pManager[1].Hidden = true;
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
         Brep brepA = new Brep();
         Brep brepB = new Brep();
         double tolerance = double.NaN;
         bool joinBrep = false;

         if (!DA.GetData("曲面A", ref brepA)) return;
         if (!DA.GetData("曲面B", ref brepB)) return;
         DA.GetData("精度", ref tolerance);

         //判断容差；
         if (double.IsNaN(tolerance))
         {
            RhinoDoc rhDoc = RhinoDoc.ActiveDoc;
            double tolerance_2 = rhDoc.ModelAbsoluteTolerance;
            double angleTolerance = rhDoc.ModelAngleToleranceRadians;
            tolerance = tolerance_2;
         }
         // A zero or negative tolerance, whether typed in or taken from the document, stops the
         // solve with an error before any geometry is built.
         if (tolerance <= 0)
         {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $@"The input Tolerance should be larger than 0.");
            return;
         }
         if (!DA.GetData("组合", ref joinBrep)) return;
         //自动桥接两个面域

         Brep bridgeBrep = new DM_Brep().CreateBridgeBrep(brepA, brepB, out Curve edgeA, out Curve edgeB);
         // Pieces are listed as A, bridge, B, so index 1 is always the bridge.
         List<Brep> unJoined = new List<Brep>() { brepA, bridgeBrep, brepB };
         Brep joined = null;
         if (joinBrep)
         {
            // Joining works on a copy so brepA in the separate-pieces output is not altered. The
            // bridge is joined before B, and only the last join compacts the result.
            joined = brepA.DuplicateBrep();
            joined.Join(bridgeBrep, tolerance, false);
            joined.Join(brepB, tolerance, true);
         }
         


         DA.SetDataList(0, unJoined);
         // When joining is off, joined stays null and the hidden output is empty.
         DA.SetData(1, joined);
         DA.SetData(2, edgeA);
         DA.SetData(3, edgeB);
      }

      protected override Bitmap Icon => null;

      public override Guid ComponentGuid => new Guid("081fc75e-bd78-4c91-988f-4be34809c9c4");
   }
}
