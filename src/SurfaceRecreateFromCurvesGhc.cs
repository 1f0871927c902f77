using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

//Grasshopper基本内核
using Grasshopper.Kernel;

//Rhino基本内核
using Rhino.Geometry;


namespace RENRITIA.DMComponent
{
   /// <summary>
   /// Grasshopper component for recreating surface from surface' constructing curves
   /// </summary>
   public class SurfaceRecreateFromCurvesGhc : GH_Component
   {
      public SurfaceRecreateFromCurvesGhc() : base("曲面重构", "BFRC",
               "Recreate a surface by constructing curves",
               "DM", "曲面")
      { }
      public override GH_Exposure Exposure => GH_Exposure.tertiary;

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
         pManager.AddBrepParameter("曲面", "S", "Referring surface");
         pManager.AddCurveParameter("曲线表", "C", "Constructing curves",
                                       GH_ParamAccess.list);
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.AddBrepParameter("曲面", "S", "Surface");
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
         //Receive the input data.
         Brep referBrep = new Brep();
         List<Curve> constrCurves = new List<Curve>();

         if (!DA.GetData("曲面", ref referBrep)) return;
         // Because GetDataList fails on an empty list, the count check below only matters if empty
         // data arrives without failing.
         if (!DA.GetDataList("曲线表", constrCurves)) return;

         // With no curves the reference brep passes through unchanged.
         Brep brep = referBrep;
         if (constrCurves.Count > 0)
         {
            // The loft takes the degree in the second parameter direction of the first face of the
            // reference brep only. Any other faces are ignored.
            brep = DM_Brep.Loft(constrCurves, referBrep.Faces[0].Degree(1));
         }
         DA.SetData(0, brep);
      }

      protected override Bitmap Icon => Properties.Resources.SurfaceRecreateFromCurvesIcon;
      /// <summary>
      /// Each component must have a unique Guid to identify it.   
      /// It is vital this Guid doesn't change otherwise old ghx files   
      /// that use the old ID will partially fail during loading.   
      /// </summary>
      public override Guid ComponentGuid => new Guid("34a588d7-6f19-4bd5-8b85-6678942d50f4");
   }
}
