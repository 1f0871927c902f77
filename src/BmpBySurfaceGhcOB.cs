/*
 * Wraps a bitmap helper as a hidden, obsolete Grasshopper component. It takes a brep and a pixel
 * density and asks DM_Bitmap.CreateBySurface for a black bitmap sized from the brep's first face.
 * It then passes the brep through alongside the bitmap and its pixel width and height.
 */
using System;
using System.Drawing;

//Grasshopper基本内核
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper;

//Grasshopper内置电池
using Grasshopper.Kernel.Components;
using Grasshopper.Kernel.Components.Primitive;

//Rhino基本内核
using Rhino.Geometry;


namespace RENRITIA.DMComponent
{
   /// <summary>
   /// Grasshopper component for creating a black bitmap by the size of a brep face.
   /// </summary>
   [Obsolete()]
   public class BmpBySurfaceGhcOB : GH_Component
   {
      public BmpBySurfaceGhcOB() : base("位图曲面", "BmpSrf",
         "Create a full black bitmap which has the size of input brep face",
         "DM", "位图")
      { }
      /// <summary>
      /// Hidden exposure keeps the component off the toolbar, while definitions that already
      /// contain it can still load it.
      /// </summary>
      public override GH_Exposure Exposure => GH_Exposure.hidden;

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
         pManager.AddBrepParameter("曲面", "S", "Surface");
         // Density defaults to 1 pixel per model unit when nothing is wired in; turning face size
         // into pixels happens inside CreateBySurface.
         pManager.AddNumberParameter("密度", "PU", "In pixels pre unit (mm)",
                                       GH_ParamAccess.item, 1);
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.AddBrepParameter("曲面", "S", "Referring surface");
         pManager.AddGenericParameter("位图", "B", "Black bitmap template", 
                                       GH_ParamAccess.item);
         pManager.AddNumberParameter("宽", "W", "The width of output bitmap in pixel", GH_ParamAccess.item);
         pManager.AddNumberParameter("高", "H", "The height of output bitmap in pixel", GH_ParamAccess.item);
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
         //Receive the input data.
         Brep srfInput = new Brep();
         double pixelPerUnit = double.NaN;



         if (!DA.GetData("曲面", ref srfInput)) return;
         if (!DA.GetData("密度", ref pixelPerUnit)) return;
         // Only the first face is used, so any further faces of a polysurface are ignored. The
         // aspect ratio and UV diagonal returned by the helper are discarded, and only width and
         // height reach the outputs.
         Bitmap outputBmp = new DM_Bitmap().CreateBySurface(srfInput.Faces[0],
                                                            pixelPerUnit,
                                                            out double aspectRatio,
                                                            out double uvDiagonal,
                                                            out int width,
                                                            out int height);
         DA.SetData(0, srfInput);
         DA.SetData(1, outputBmp);
         DA.SetData(2, width);
         DA.SetData(3, height);
      }

      protected override Bitmap Icon => null;

      public override Guid ComponentGuid => new Guid("6ba5ec63-b614-4694-96d8-5bdced43d3b5");
   }
}
