/*
 * Builds the two walls of a double-walled cup rim as Grasshopper outputs. SolveInstance reads two
 * lists of closed top-edge curves, a wall thickness, a rim curve count, a lift, an optional
 * surface degree and a tolerance. It then sets up two DM_Cup instances and calls RimBrep on each,
 * pairing the curves crosswise: the second outer curve goes with the first inner curve for the
 * inner wall, and the first outer curve goes with the second inner curve for the outer wall. The
 * outer wall's lift is raised by the thickness. A failed read, an invalid input or a failed
 * RimBrep call ends the solve before any output is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
  /// <summary>
  /// Represents an Grasshopper component.
  /// </summary>
  public class CupRimBrepDoubleGhc : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public CupRimBrepDoubleGhc()
      : base("杯子双层沿口", "CupRimBrepDouble",
          "创建一个双层杯沿口 Create a double wall cup rim brep",
          "RENRITIA", "杯子")
    {
    }

    
    /// <summary>
    /// Secondary exposure places the component in the second group of its panel.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.secondary;

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("外层顶部边缘表", "ETsEx", "Top edges of outlayer brep", GH_ParamAccess.list);
      pManager.AddCurveParameter("内层顶部边缘表", "ETsIN", "Top edges of inlayer brep", GH_ParamAccess.list);
      pManager.AddNumberParameter("壁厚", "T", "The thickness of glass", GH_ParamAccess.item, 3.0);
      pManager.AddIntegerParameter("细分数", "N", "The count of rim top curves", GH_ParamAccess.item, 2);
      pManager.AddNumberParameter("沿口抬高", "L", "The millimeter to lift the top of rim", GH_ParamAccess.item, 1.0);
      pManager.AddIntegerParameter("曲面阶数", "D", "The degree of basic surface.", GH_ParamAccess.item);
      pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps", GH_ParamAccess.item, 1e-6);


      // Only the degree input is optional, so SolveInstance can detect when it is missing and
      // derive it from the curve count. The curve lists and the degree have no defaults, while the
      // other inputs fall back to the defaults given above.
      pManager[5].Optional = true;
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("外层曲线表", "CsEx", "The curves make the rim surface", GH_ParamAccess.list);
      pManager.AddCurveParameter("内存曲线表", "CsIn", "The curves make the rim surface", GH_ParamAccess.list);
      pManager.AddBrepParameter("外层曲面", "BREx", "The rim brep", GH_ParamAccess.item);
      pManager.AddBrepParameter("内层曲面", "BRIn", "The rim brep", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<Curve> outerTop = new List<Curve>();
      List<Curve> innerTop = new List<Curve>();
      double thickness = double.NaN;
      int rimCrvsCount = 0;
      double rimTopLift = double.NaN;
      int degreeV = 0;
      double tolerance = double.NaN;

      // An open curve anywhere in a list ends the solve with a warning and no outputs.
      if (!DA.GetDataList(0, outerTop)) { return; }
      foreach (Curve crl in outerTop)
      {
        if (!crl.IsClosed)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
            "The out layer top curve is not closed.");
          return;
        }
      }
      
      if (!DA.GetDataList(1, innerTop)) { return; }
      foreach (Curve crl in innerTop)
      {
        if (!crl.IsClosed)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
            "The out layer top curve is not closed.");
          return;
        }
      }

      // Indices 0 and 1 of both lists are read below, so each list needs two curves; curves after
      // the second are ignored.
      if (outerTop.Count < 2 || innerTop.Count < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
          "Each top edge list needs at least two closed curves.");
        return;
      }

      if (!DA.GetData(2, ref thickness)) { return; }
      if (thickness <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
          "The input Thickness should not be negtive number.");
        return;
      }

      if (!DA.GetData(3, ref rimCrvsCount)) { return; }
      // A negative count ends the solve, but an odd count only raises a warning and the solve goes
      // on with that value.
      if (rimCrvsCount < 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
          "The input RimCrvsCount should not be negtive number.");
        return;
      } else if (rimCrvsCount % 2 != 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
          "The input RimCrvsCount should be even number.");
      }

      if (!DA.GetData(4, ref rimTopLift)) { return; }

      // When D is not supplied, the degree is one less than the curve count, and it is then
      // clamped to 1..11. For example, N = 2 gives 1, N = 0 gives -1, which clamps to 1, and D =
      // 15 clamps to 11.
      if (!DA.GetData(5, ref degreeV))
        degreeV = rimCrvsCount - 1;
      degreeV = Math.Max(1, Math.Min(11, degreeV));

      if (!DA.GetData(6, ref tolerance)) { return; }
      if(tolerance <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
          "The input Tolerance should be larger than 0.");
        return;
      }
      else
      {
        // The inner wall uses the lift L as given. Its settings are assigned one by one so that
        // the outer instance below differs only in its lift.
        DM_Cup cupRim = new DM_Cup();
        cupRim.RimCrvsCount = rimCrvsCount;
        cupRim.RimTopLift = rimTopLift;
        cupRim.DegreeV = degreeV;
        cupRim.Tolerance = tolerance;

        List<Curve> rimCrvExterior = new List<Curve>();
        List<Curve> rimCrvInterior = new List<Curve>();
        Brep rimBrepExterior = null;
        Brep rimBrepInterior = null;

        // Create inner surface
        bool isInterior = cupRim.RimBrep(outerTop[1],
          innerTop[0],
          out rimCrvInterior,
          out rimBrepInterior);
        // If the inner wall fails, the outer wall is never attempted.
        if (!isInterior)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
            "Fail to create inner layer rim brep.");
          return;
        }

        DM_Cup cupOuterRim = new DM_Cup();
        cupOuterRim.RimCrvsCount = rimCrvsCount;
        // The outer wall sits one wall thickness higher: with L = 1 and T = 3, its rim top is
        // lifted by 4 while the inner one is lifted by 1.
        cupOuterRim.RimTopLift = rimTopLift + thickness;
        cupOuterRim.DegreeV = degreeV;
        cupOuterRim.Tolerance = tolerance;

        // Create outer surface
        bool isExtarior = cupOuterRim.RimBrep(outerTop[0],
          innerTop[1],
          out rimCrvExterior,
          out rimBrepExterior);
        if (!isExtarior)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
            "Fail to create outer layer rim brep.");
          return;
        }

        // Outputs are set only after both walls succeed, so a single wall is never emitted on its
        // own.
        DA.SetDataList(0, rimCrvExterior);
        DA.SetDataList(1, rimCrvInterior);
        DA.SetData(2, rimBrepExterior);
        DA.SetData(3, rimBrepInterior);

        // Preview
        #region Preview
        List<IGH_PreviewObject> iGH_Previews = new List<IGH_PreviewObject>();
        // Every previewable output is hidden on each solve, and then only the two Brep outputs are
        // shown again. Indices 2 and 3 are positions in the collected list, and they match the
        // output order because all four outputs are geometry parameters.
        foreach (IGH_Param param in this.Params.Output)
        {
          if (param is IGH_PreviewObject)
          {
            IGH_PreviewObject obj = param as IGH_PreviewObject;
            obj.Hidden = true;
            iGH_Previews.Add(obj);
          }
        }

        iGH_Previews[2].Hidden = false;
        iGH_Previews[3].Hidden = false;
        #endregion
      }
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon => null;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("f9b9b4c6-4e1d-4826-8be8-287730032256"); }
    }
  }
}
