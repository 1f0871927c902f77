using System;
using System.Collections.Generic;
using System.Drawing;

//Grasshopper基本内核
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

//Rhino基本内核
using Rhino.Geometry;


namespace RENRITIA.DMComponent
{
   /// <summary>
   /// Grasshopper component for getting surface's constructing curves.
   /// </summary>
   public class SurfaceConstructingCurvesGhc : GH_Component
   {
      public SurfaceConstructingCurvesGhc() : base("构造线", "CC",
         "Get constructing curves of a surface",
      "DM", "曲面")
      { }
      public override GH_Exposure Exposure => GH_Exposure.tertiary;

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
         pManager.AddBrepParameter("曲面", "S", "Surface");
         // The flattened input lets every brep arrive in one solve no matter how the incoming tree
         // is shaped.
         pManager[0].DataMapping = GH_DataMapping.Flatten;
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.AddBrepParameter("曲面", "S", "Referring brep face");
         pManager.AddCurveParameter("曲线", "C", "Constructiing Curves",
                                       GH_ParamAccess.list);
         pManager[0].Hidden = true;
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
         //Define the input and the output.
         //定义输入输出
         Brep inputBrep = new Brep();
         if (!DA.GetData("曲面", ref inputBrep)) return;
         if (!inputBrep.IsValid)
         {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                                 "The input brep is not valid.");
            return;
         }

         //Do the main function
         List<Curve> allCrvs = new List<Curve>();
         DataTree<Curve> constrCurves = new DataTree<Curve>();
         // Curves are grouped by their index within each face, so branch j gathers the j-th
         // construction curve of every face.
         for (int i = 0; i < inputBrep.Faces.Count; i++)//默认曲面是四边面，只有四条边
         {
            List<Curve> tempCrvs = new DM_Brep().SurfaceConstructingCurves(inputBrep.Faces[i]);

            for (int j = 0; j < tempCrvs.Count; j++)
            {
               constrCurves.Add(tempCrvs[j], new GH_Path(j));
            }
         }
         for (int i = 0; i < constrCurves.BranchCount; i++)
            allCrvs.AddRange(Curve.JoinCurves(constrCurves.Branches[i], 1e-06, true));

         DA.SetData(0, inputBrep);
         DA.SetDataList(1, allCrvs);
      }

      protected override Bitmap Icon => Properties.Resources.SurfaceConstructingCurvesIcon;
      /// <summary>
      /// Each component must have a unique Guid to identify it.   
      /// It is vital this Guid doesn't change otherwise old ghx files   
      /// that use the old ID will partially fail during loading.   
      /// </summary>
      public override Guid ComponentGuid => new Guid("64e2f964-d0c3-4b99-9698-71f1f2a25e14");
   }
}
