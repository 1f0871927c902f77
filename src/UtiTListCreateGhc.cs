/*
 * Outputs a list of t values read directly from number sliders wired to a variable number of
 * inputs. When inputs are added or removed, VariableParameterMaintenance renames each input to its
 * index, resets its stored value to 0.5, creates and wires a slider for each unconnected input
 * through SetSlider, and then places each slider beside its input through RelocationComponent.
 * Context menu entries change the decimal places of the wired sliders or set them to evenly spaced
 * values from 0 to 1 or from 1 to 0. Every path that reads an input's first source casts it to
 * GH_NumberSlider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Grasshopper.Kernel.Special;

namespace RENRITIA.DMComponent
{
  /// <summary>
  /// Represents an Grasshopper component.
  /// </summary>
  public class UtiTListCreateGhc : GH_Component, IGH_VariableParameterComponent
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public UtiTListCreateGhc()
      : base("T列表", "TList",
          "Create a list of t parameters",
          "RENRITIA", "实用工具")
    {
    }

    /// <summary>
    /// Primary exposure places the component in the first group of its panel.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.primary;

    /// <summary>
    /// Overwrite this function to add new menu for imput option.
    /// </summary>
    /// <param name="menu"></param>
    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      
      // Each menu entry follows the same pattern: it loops over the inputs, treats the first
      // source of each connected input as a slider, and then recomputes once with
      // ExpireSolution(true).
      ToolStripMenuItem roundSmall = new ToolStripMenuItem();

      roundSmall.Text = "统一小数位";
      roundSmall.Click += (o, e) =>
      {
        for (int i = 0; i < this.Params.Input.Count; i++)
        {
          if (this.Params.Input[i].SourceCount != 0 && OnPingDocument() != null)
          {
            GH_NumberSlider slider = (GH_NumberSlider)this.Params.Input[i].Sources[0];
            // Every wired slider gets exactly 3 decimal places, whatever its current setting.
            int newDecimal = 3;
            slider.Slider.DecimalPlaces = newDecimal;
          }

        }
        ExpireSolution(true);
      };

      menu.Items.Add(roundSmall);

      ToolStripMenuItem roundAdd = new ToolStripMenuItem();
      roundAdd.Text = "小数位增加";
      roundAdd.Click += (o, e) =>
      {
        for (int i = 0; i < this.Params.Input.Count; i++)
        {
          if (this.Params.Input[i].SourceCount != 0 && OnPingDocument() != null)
          {
            GH_NumberSlider slider = (GH_NumberSlider)this.Params.Input[i].Sources[0];
            int newDecimal = slider.Slider.DecimalPlaces + 1;
            slider.Slider.DecimalPlaces = newDecimal;
          }
        }
        ExpireSolution(true);
      };
      menu.Items.Add(roundAdd);

      ToolStripMenuItem roundSub = new ToolStripMenuItem();
      roundSub.Text = "小数位减少";
      roundSub.Click += (o, e) =>
      {
        for (int i = 0; i < this.Params.Input.Count; i++)
        {
          if (this.Params.Input[i].SourceCount != 0 && OnPingDocument() != null)
          {
            GH_NumberSlider slider = (GH_NumberSlider)this.Params.Input[i].Sources[0];
            // Decimal places stop at 0, and the current value is rounded to the new precision; for
            // example, 0.375 at three places becomes 0.38 at two.
            int newDecimal = Math.Max(0, slider.Slider.DecimalPlaces - 1);
            slider.Slider.DecimalPlaces = newDecimal;
            decimal newVal = Math.Round(slider.CurrentValue, newDecimal);
            slider.SetSliderValue(newVal);
            
            
          }
        }
        ExpireSolution(true);
      };
      menu.Items.Add(roundSub);


      ToolStripMenuItem linearIncrease = new ToolStripMenuItem();
      linearIncrease.Text = "线性递增";
      linearIncrease.Click += (o, e) =>
      {
        // At least two inputs are needed because the step divides by the input count minus one.
        // With five inputs the step is 0.25, and the sliders get 0, 0.25, 0.5, 0.75 and 1.
        if (Params.Input.Count > 1)
        {
          double step = 1.0 / Convert.ToDouble(Params.Input.Count - 1);
          for (int i = 0; i < this.Params.Input.Count; i++)
          {
            // Unconnected inputs still use up a step, so the spacing follows input positions
            // rather than the number of sliders.
            GH_Number newValue = new GH_Number(i * step);
            if (this.Params.Input[i].SourceCount > 0)
            {
              GH_NumberSlider slider = (GH_NumberSlider)this.Params.Input[i].Sources[0];
              slider.SetSliderValue((decimal) newValue.Value);
            }
          }
        }

        ExpireSolution(true);
      };
      menu.Items.Add(linearIncrease);

      ToolStripMenuItem linearDecrease = new ToolStripMenuItem();
      linearDecrease.Text = "线性递减";
      linearDecrease.Click += (o, e) =>
      {
        if (Params.Input.Count > 1)
        {
          double step = 1.0 / Convert.ToDouble(Params.Input.Count - 1);
          for (int i = 0; i < this.Params.Input.Count; i++)
          {
            // This mirrors the increase: with five inputs the values are 1, 0.75, 0.5, 0.25 and 0.
            GH_Number newValue = new GH_Number(1.0 - i * step);
            if (this.Params.Input[i].SourceCount > 0)
            {
              GH_NumberSlider slider = (GH_NumberSlider)this.Params.Input[i].Sources[0];
              slider.SetSliderValue((decimal)newValue.Value);
            }
          }
        }

        ExpireSolution(true);
      };
      menu.Items.Add(linearDecrease);



    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    { 
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      // The single output is unnamed, and its values come from the sliders rather than from the
      // inputs' data.
      pManager.AddNumberParameter("", "", "", GH_ParamAccess.list);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      
      // Unconnected inputs and locked sliders are skipped, so the output can be shorter than the
      // input count, with later values moving to earlier positions.
      List<decimal> sliderDecimal = new List<decimal>();

      for (int i = 0; i < this.Params.Input.Count; i++)
      {
        if (this.Params.Input[i].SourceCount > 0)
        {
          GH_NumberSlider slider = (GH_NumberSlider)this.Params.Input[i].Sources[0];

          if (!slider.Locked)
            sliderDecimal.Add(slider.CurrentValue);
        }
        
      }

      DA.SetDataList(0, sliderDecimal);
      
    }

    public bool CanInsertParameter(GH_ParameterSide side, int index)
    {
      // Inputs may be inserted at any position, but outputs never.
      if (side == GH_ParameterSide.Input) { return true; }
      else
        return false;
    }

    public bool CanRemoveParameter(GH_ParameterSide side, int index)
    {
      // The input at index 0 can never be removed.
      if (side == GH_ParameterSide.Input && index > 0) { return true; }
      else
        return false;
    }

    /// <summary>
    /// Each new parameter is an optional number input. The side is not checked because only input
    /// insertion is allowed.
    /// </summary>
    public IGH_Param CreateParameter(GH_ParameterSide side, int index)
    {
      Param_Number param = new Param_Number();
      param.Optional = true;
      return param;
    }

    public bool DestroyParameter(GH_ParameterSide side, int index)
    {
      // No cleanup is done here when an input is removed.
      return true;
    }

    public void VariableParameterMaintenance()
    {
      for (int i = 0; i < this.Params.Input.Count; i++)
      {
        IGH_Param param = this.Params.Input[i];
        // Names follow the index, so every input is renumbered after an insertion or removal, and
        // RelocationComponent then copies the new names onto the sliders.
        param.Name = i.ToString();
        param.NickName = i.ToString();
        GH_PersistentParam<GH_Number> persParam = (GH_PersistentParam<GH_Number>)param;

        // Every input's stored value is reset to 0.5 on each pass. SetSlider reads it as the
        // starting value for the sliders it creates.
        persParam.SetPersistentData(new GH_Number(0.5));
      }
      // SetSlider must run before RelocationComponent so that newly created sliders are also
      // placed relative to their inputs.
      ExpireSolution(true);
      SetSlider();
      ExpireSolution(true);
      RelocationComponent();
      ExpireSolution(true);
    }

    public void SetSlider()
    {
      // The pivot is captured once, so the component ends up 10 units below its starting position
      // however many sliders are created. Each new slider starts at the same spot, 200 units left
      // of and 10 units above that pivot, until RelocationComponent moves it.
      System.Drawing.PointF parentsPivot = this.Attributes.Pivot;

      for (int i = 0; i < this.Params.Input.Count; i++)
      {
        if (this.Params.Input[i].SourceCount == 0 && OnPingDocument() != null)
        {
          IGH_Param param = this.Params.Input[i];

          // Reset component parent base on existed item
          this.Attributes.Pivot = new System.Drawing.PointF(parentsPivot.X, parentsPivot.Y + 10);

          GH_NumberSlider slider = new GH_NumberSlider();
          slider.CreateAttributes();
          slider.Name = param.Name;
          slider.NickName = param.Name;
          // New sliders show two decimals and snap at 0.5.
          slider.Slider.DecimalPlaces = 2;
          GH_PersistentParam<GH_Number> persParam = (GH_PersistentParam<GH_Number>)param;
          // The cast and the first-item read need the input to hold persistent data, which
          // VariableParameterMaintenance sets just before this call.
          slider.SetSliderValue((decimal)persParam.PersistentData.Branches[0][0].Value);
          slider.Attributes.Pivot = new System.Drawing.PointF(parentsPivot.X - 200, parentsPivot.Y - 10);
          // Snap
          List<Grasshopper.GUI.Base.SliderSnapRange> snapRange = new List<Grasshopper.GUI.Base.SliderSnapRange>();
          snapRange.Add(new Grasshopper.GUI.Base.SliderSnapRange(0.5M));
          slider.Slider.SetSnapRanges(snapRange);
          // Add source
          OnPingDocument().AddObject(slider, false, int.MaxValue);
          // The slider is added to the document just before this line, so the new wire connects
          // two objects that are already on the canvas.
          param.AddSource(slider);
        }

      }
    }

    public void RelocationComponent()
    {
      for (int i = 0; i < this.Params.Input.Count; i++)
      {
        if (this.Params.Input[i].SourceCount != 0 && OnPingDocument() != null)
        {
          IGH_Param param = this.Params.Input[i];
          GH_NumberSlider slider = (GH_NumberSlider)this.Params.Input[i].Sources[0];
          slider.Name = param.Name;
          slider.NickName = param.Name;
          // Each slider is renamed to match its input and placed 200 units left of and 10 units
          // above that input's pivot, so sliders follow their inputs when inputs are inserted or
          // removed.
          slider.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 200,
                                                              param.Attributes.Pivot.Y - 10);
          OnPingDocument().AddObject(slider, false, int.MaxValue);
        }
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
      get { return new Guid("F62F06EC-D021-412A-B4C7-C68455F2A12D"); }
    }
  }
}
