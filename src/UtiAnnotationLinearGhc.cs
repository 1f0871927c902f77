/*
 * Creates linear dimensions of a box on a front view plane and on a top view plane. SolveInstance
 * reads nine inputs and builds one DM_Dimension from the text and line settings. It then makes
 * four dimension calls on the same bounding box and offset, each returning a success flag plus a
 * value, a text, curves and dimension objects. Only successful results are gathered into the
 * per-view output lists, while the value output keeps three fixed slots. The view option only
 * decides which dimension outputs are previewed, and a menu entry can wire a Boolean toggle to the
 * Run input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
  /// <summary>
  /// Represents an Grasshopper component.
  /// </summary>
  public class UtiAnnotationLinearGhc : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public UtiAnnotationLinearGhc()
      : base("正交标注", "正交标注",
          "Create linear dimension on both front and top view planes",
          "RENRITIA", "实用工具")
    {
    }

    /// <summary>
    /// Overwrite this function to add new menu for imput option.
    /// </summary>
    /// <param name="menu"></param>
    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      // This menu entry creates a Boolean toggle and connects it to the Run input. It does nothing
      // when that input already has a source or when the component is not in a document.
      ToolStripMenuItem autoToggle = new ToolStripMenuItem();

      autoToggle.Text = "自动展开电池";
      autoToggle.Click += (o,e) => 
      {
        GH_Document doc = OnPingDocument();
        if (doc != null)
        {
          // Index 8 is the Run input R, so R has to remain the ninth registered input for this
          // entry to reach it.
          if (this.Params.Input[8].SourceCount == 0)
          {
            IGH_Param param = this.Params.Input[8];

            GH_BooleanToggle toggle = new GH_BooleanToggle();
            toggle.CreateAttributes();
            // The toggle is placed 140 units left of and 11 units above the input's pivot, so it
            // sits next to the component.
            toggle.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 140,
                                                                param.Attributes.Pivot.Y -11);
            toggle.Name = param.Name;
            toggle.NickName = param.Name;
            // The cast relies on R being a Boolean parameter that holds persistent data. The
            // toggle copies the first item of the first branch, so R's current value, true by
            // default, carries over.
            GH_PersistentParam<GH_Boolean> persParam = (GH_PersistentParam <GH_Boolean>)param;
            toggle.Value = persParam.PersistentData.Branches[0][0].Value;
            // The toggle is added to the document before it becomes a source, and
            // ExpireSolution(true) then recomputes using the toggle's value.
            doc.AddObject(toggle, false, int.MaxValue);
            param.AddSource(toggle);
            this.ExpireSolution(true);
          }
          
        }
      };

      menu.Items.Add(autoToggle);
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddBoxParameter("几何体", "G", "Geometry to measure", GH_ParamAccess.item);
      pManager.AddNumberParameter("标注偏移", "O", "Offset distance, can be negative number", GH_ParamAccess.item, 25);
      pManager.AddNumberParameter("字高", "H", "Text height, negative to set auto length", GH_ParamAccess.item, -1);
      pManager.AddNumberParameter("端线", "E", "End line length, negative to set auto length", GH_ParamAccess.item, -1);
      pManager.AddNumberParameter("字线距", "G", "The gap between text and dim line", GH_ParamAccess.item, 1.2);
      pManager.AddTextParameter("单位", "U", "Unit of length, input 'space' for empty unit", GH_ParamAccess.item, "mm");
      pManager.AddIntegerParameter("小数", "D", "Round digits, take input as 0, 1, 2...", GH_ParamAccess.item, 1);
      pManager.AddIntegerParameter("视图", "V", "0 - showing both views, 1 - front view, 2 - top view", GH_ParamAccess.item, 0);
      pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

      // The named values give the V input a pick list of the three modes. The cast holds because
      // input 7 is registered as an integer parameter.
      Grasshopper.Kernel.Parameters.Param_Integer modeOption = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[7];
      modeOption.AddNamedValue("0 - 全部", 0);
      modeOption.AddNamedValue("1 - 正视", 1);
      modeOption.AddNamedValue("2 - 俯视", 2);

    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("正视", "DF", "Dimension on front view plane", GH_ParamAccess.list);
      pManager.AddGenericParameter("俯视", "DT", "Dimension on top view plane", GH_ParamAccess.list);
      pManager.AddNumberParameter("数据", "V", "Value of dimension XYZ", GH_ParamAccess.list);
      pManager.AddGenericParameter("正视字", "TF", "Bakeable 3d text on front view plane", GH_ParamAccess.list);
      pManager.AddGenericParameter("俯视字", "TT", "Bakeable 3d text on top view plane", GH_ParamAccess.list);
      pManager.AddCurveParameter("正视线", "LF", "Dimension lines on front view plane", GH_ParamAccess.list);
      pManager.AddCurveParameter("俯视线", "LT", "Dimension lines on front view plane", GH_ParamAccess.list);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Get inputs
      Box box = Box.Empty;
      // Each read below either overwrites these starting values or returns, so the starting values
      // never reach the calculation.
      double offset = 30.0;
      double endLength = 5.0;
      double textHeight = -1.0;
      double textGap = 1.2;
      string unit = "mm";
      int round = 0;
      int outputOption = 0;
      bool run = false;

      if (!DA.GetData(0, ref box)) { return; }
      if (!DA.GetData(1, ref offset)) { return; }
      if (!DA.GetData(2, ref textHeight)) { return; }
      if (!DA.GetData(3, ref endLength)) { return; }
      if (!DA.GetData(4, ref textGap)) { return; }
      if (!DA.GetData(5, ref unit)) { return; }
      if (!DA.GetData(6, ref round)) { return; }
      // Digits outside 0..10 end the solve with a warning instead of being clamped.
      if (round < 0 || round > 10)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input Round should be between 0 to 10.");
        return;
      }
      if (!DA.GetData(7, ref outputOption)) { return; }
      // Out-of-range view choices are clamped instead: -3 becomes 0 and 5 becomes 2.
      outputOption = Math.Max(0, Math.Min(2, outputOption));
      if (!DA.GetData(8, ref run)) { return; }
      // When Run is false, the method returns before any output is set, so all outputs stay empty.
      if (!run) { return; }

      // Get base information
      BoundingBox global = box.BoundingBox;
      // Only the bounding box of the input box is measured. A single DM_Dimension carries the text
      // height, end length, gap, unit and digits shared by all four calls.
      DM_Dimension dimSet = new DM_Dimension(textHeight, endLength, textGap, unit, round);

      // Create dimension lineset general from global box
      #region Solving
      bool areX1;
      double frontVX;
      DM_Text frontVXText = null;
      List<NurbsCurve> frontVXCurves = null;
      List<object> frontVXDim = null;
      // Each call reports success through its return value. The out values of a failed call are
      // never read below.
      areX1 = dimSet.LinearDimFX(global, offset, out frontVX, out frontVXText, out frontVXCurves, out frontVXDim);


      bool areZ1;
      double frontVZ;
      DM_Text frontVZText = null;
      List<NurbsCurve> frontVZCurves = null;
      List<object> frontVZDim = null;
      areZ1 = dimSet.LinearDimFZ(global, offset, out frontVZ, out frontVZText, out frontVZCurves, out frontVZDim);

      bool areX2;
      double topVX;
      DM_Text topVXText = null;
      List<NurbsCurve> topVXCurves = null;
      List<object> topVXDim = null;
      areX2 = dimSet.LinearDimTX(global, offset, out topVX, out topVXText, out topVXCurves, out topVXDim);
      
      bool areY2;
      double topVY;
      DM_Text topVYText = null;
      List<NurbsCurve> topVYCurves = null;
      List<object> topVYDim = null;
      areY2 = dimSet.LinearDimTY(global, offset, out topVY, out topVYText, out topVYCurves, out topVYDim);
      #endregion

      // Prepare outputs
      #region Outputs

      // Create value list
      List<double> values = new List<double>();
      // The value list always holds three numbers in X, Y, Z order, with 0.0 for a failed call so
      // the positions stay fixed. X comes from the front X call, Y from the top Y call and Z from
      // the front Z call; the top X value is not output.
      if (areX1) values.Add(frontVX); else values.Add(0.0);
      if (areY2) values.Add(topVY); else values.Add(0.0);
      if (areZ1) values.Add(frontVZ); else values.Add(0.0);

      // Create text list
      List<DM_Text> frontVTextList = new List<DM_Text>();
      // The text lists include only successful dimensions, so each view yields zero, one or two
      // texts.
      if (areX1) frontVTextList.Add(frontVXText);
      if (areZ1) frontVTextList.Add(frontVZText);
      List<DM_Text> topVTextList = new List<DM_Text>();
      if (areX2) topVTextList.Add(topVXText);
      if (areY2) topVTextList.Add(topVYText);

      // Create dimesion line list
      List<NurbsCurve> frontLineList = new List<NurbsCurve>();
      // Each call can return several curves, and they are flattened into one list per view.
      if (areX1) frontLineList.AddRange(frontVXCurves);
      if (areZ1) frontLineList.AddRange(frontVZCurves);
      List<NurbsCurve> topLineList = new List<NurbsCurve>();
      if (areX2) topLineList.AddRange(topVXCurves);
      if (areY2) topLineList.AddRange(topVYCurves);

      // Create dim object list
      List<object> frontLineObjList = new List<object>();
      if (areX1) frontLineObjList.AddRange(frontVXDim);
      if (areZ1) frontLineObjList.AddRange(frontVZDim);
      List<object> topLineObjList = new List<object>();
      if (areX2) topLineObjList.AddRange(topVXDim);
      if (areY2) topLineObjList.AddRange(topVYDim);

      // Set outputs
      DA.SetDataList(0, frontLineObjList);
      // The index of each list set here must match the registration order: front dimensions, top
      // dimensions, values, front texts, top texts, front lines, top lines.
      DA.SetDataList(1, topLineObjList);
      DA.SetDataList(2, values);
      DA.SetDataList(3, frontVTextList);
      DA.SetDataList(4, topVTextList);
      DA.SetDataList(5, frontLineList);
      DA.SetDataList(6, topLineList);
      #endregion

      // Preview
      #region Preview
      List<IGH_PreviewObject> iGH_Previews = new List<IGH_PreviewObject>();
      // All previewable outputs are hidden on each solve. The view option then shows the front
      // dimensions, the top dimensions or both. Indices 0 and 1 are positions in the collected
      // list, which are DF and DT while those two stay the first registered outputs.
      foreach (IGH_Param param in this.Params.Output)
      {
        if (param is IGH_PreviewObject)
        {
          IGH_PreviewObject obj = param as IGH_PreviewObject;
          obj.Hidden = true;
          iGH_Previews.Add(obj);
        }
      }
      if (outputOption == 0)
      {
        iGH_Previews[0].Hidden = false;
        iGH_Previews[1].Hidden = false;
      }
      if (outputOption == 1)
      {
        iGH_Previews[0].Hidden = false;
        iGH_Previews[1].Hidden = true;
      }
      if (outputOption == 2)
      {
        iGH_Previews[0].Hidden = true;
        iGH_Previews[1].Hidden = false;
      }
      #endregion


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
      get { return new Guid("6dac6095-0b0d-40fa-8aa2-5d2a24e5b7f8"); }
    }
  }
}
