/*
 * Grasshopper component, marked obsolete and hidden, that takes a bitmap, a grey level and four
 * edge amounts. When its run toggle is true it outputs a new bitmap made by
 * DM_Bitmap.BitmapEdgeExtend; otherwise the input bitmap passes straight through. SolveInstance
 * reads the seven inputs in index order, clamps the grey level to 0–255 and each edge amount to
 * -1..1, and only then calls the extend method. A context-menu item wires sliders and a toggle to
 * any unconnected inputs, using slider ranges that match those clamps, and then re-solves the
 * component.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using RENRITIA.DMComponent;
using RENRITIA.Properties;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    [Obsolete]
    public class BmpEdgeExtendGhcOB : GH_Component
    {
        public BmpEdgeExtendGhcOB()
          : base("位图边框扩展*旧", "BmpEdgeExtendOB", "Extent out/inward from edges of a bitmap", "RENRITIA", "位图")
        {
        }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar panels, while documents that already
        /// hold it still find it through ComponentGuid.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Adds one menu item whose handler runs only when clicked and does nothing if the
        /// component is not in a document. Each of inputs 1 to 6 with no wire gets a new object
        /// seeded from that input's persistent value, so wiring it does not change the current
        /// result.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Input 1 is the integer grey level; its slider spans 0–255 with no decimals,
                    // the same range SolveInstance clamps to, and snaps at 127.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param = Params.Input[1];

                        var par1 = new GH_NumberSlider();
                        par1.CreateAttributes();
                        par1.Name = param.Name;
                        par1.NickName = param.Name;

                        par1.Slider.Minimum = 0;
                        par1.Slider.Maximum = 255;
                        par1.Slider.DecimalPlaces = 0;

                        
                        var param_p = param as GH_PersistentParam<GH_Integer>;
                        // Reads the first item of the first branch of persistent data, which the
                        // default of 0 given at registration fills.
                        par1.SetSliderValue(param_p.PersistentData.Branches[0][0].Value);
                        var ls = new List<SliderSnapRange>();
                        ls.Add(new SliderSnapRange(127));
                        par1.Slider.SetSnapRanges(ls);

                        // Places the slider 200 units left of and 10 up from the input grip; an
                        // input at (500, 300) gives a slider at (300, 290).
                        par1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        // Passing false adds the slider without recording an undo step; AddSource
                        // then wires it into the input.
                        doc.AddObject(par1, false);
                        param.AddSource(par1);
                    }
                    // Inputs 2 to 5 are the four edge amounts, and each gets the same -1..1 slider
                    // with two decimals and a snap at 0, matching the clamp in SolveInstance.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];

                        var par1 = new GH_NumberSlider();
                        par1.CreateAttributes();
                        par1.Name = param.Name;
                        par1.NickName = param.Name;

                        par1.Slider.Minimum = -1;
                        par1.Slider.Maximum = 1;
                        par1.Slider.DecimalPlaces = 2;

                        
                        var param_p = param as GH_PersistentParam<GH_Number>;
                        // The double persistent value is cast because SetSliderValue takes a
                        // decimal.
                        par1.SetSliderValue((decimal)param_p.PersistentData.Branches[0][0].Value);
                        var ls = new List<SliderSnapRange>();
                        ls.Add(new SliderSnapRange(0));
                        par1.Slider.SetSnapRanges(ls);

                        par1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(par1, false);
                        param.AddSource(par1);
                    }

                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];

                        var par1 = new GH_NumberSlider();
                        par1.CreateAttributes();
                        par1.Name = param.Name;
                        par1.NickName = param.Name;

                        par1.Slider.Minimum = -1;
                        par1.Slider.Maximum = 1;
                        par1.Slider.DecimalPlaces = 2;

                        
                        var param_p = param as GH_PersistentParam<GH_Number>;
                        par1.SetSliderValue((decimal)param_p.PersistentData.Branches[0][0].Value);
                        var ls = new List<SliderSnapRange>();
                        ls.Add(new SliderSnapRange(0));
                        par1.Slider.SetSnapRanges(ls);

                        par1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(par1, false);
                        param.AddSource(par1);
                    }

                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];

                        var par1 = new GH_NumberSlider();
                        par1.CreateAttributes();
                        par1.Name = param.Name;
                        par1.NickName = param.Name;

                        par1.Slider.Minimum = -1;
                        par1.Slider.Maximum = 1;
                        par1.Slider.DecimalPlaces = 2;

                        
                        var param_p = param as GH_PersistentParam<GH_Number>;
                        par1.SetSliderValue((decimal)param_p.PersistentData.Branches[0][0].Value);
                        var ls = new List<SliderSnapRange>();
                        ls.Add(new SliderSnapRange(0));
                        par1.Slider.SetSnapRanges(ls);

                        par1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(par1, false);
                        param.AddSource(par1);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var param = Params.Input[5];

                        var par1 = new GH_NumberSlider();
                        par1.CreateAttributes();
                        par1.Name = param.Name;
                        par1.NickName = param.Name;

                        par1.Slider.Minimum = -1;
                        par1.Slider.Maximum = 1;
                        par1.Slider.DecimalPlaces = 2;

                        
                        var param_p = param as GH_PersistentParam<GH_Number>;
                        par1.SetSliderValue((decimal)param_p.PersistentData.Branches[0][0].Value);
                        var ls = new List<SliderSnapRange>();
                        ls.Add(new SliderSnapRange(0));
                        par1.Slider.SetSnapRanges(ls);

                        par1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(par1, false);
                        param.AddSource(par1);
                    }
                    // The run input gets a boolean toggle instead, placed 140 left and 11 up,
                    // holding the stored value (false by default), so adding it does not start a
                    // run.
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var param = Params.Input[6];
                        var par1 = new GH_BooleanToggle();
                        par1.CreateAttributes();
                        par1.Name = param.Name;
                        par1.NickName = param.Name;
                        var param_p = param as GH_PersistentParam<GH_Boolean>;
                        par1.Value = param_p.PersistentData.Branches[0][0].Value;
                        par1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(par1, false);
                        param.AddSource(par1);
                    }
                    // Recomputes the component so the new sources take effect.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        #region IO
        /// <summary>
        /// SolveInstance and the menu handler address these inputs by index, so adding or
        /// reordering inputs means updating both.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item); //0 
            pManager.AddIntegerParameter("颜色", "C", "Edge colour [0, 255]", GH_ParamAccess.item, 0); //1
            pManager.AddNumberParameter("东", "E", "Bottom edge width", GH_ParamAccess.item, 0); //2
            pManager.AddNumberParameter("南", "S", "Top edge width", GH_ParamAccess.item, 0); //3
            pManager.AddNumberParameter("西", "W", "Right edge width", GH_ParamAccess.item, 0); //4
            pManager.AddNumberParameter("北", "N", "Left edge width", GH_ParamAccess.item, 0); //5
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false); //6
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item); //0
        }
        #endregion
        #region Solve

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap dmbmp = null;
            int edge_C = 0;
            double edge_E = 0;
            double edge_S = 0;
            double edge_W = 0;
            double edge_N = 0;

            bool RUN = false;

            // A failed GetData ends the solve before the output is set, so one unreadable input
            // leaves the output empty.
            if (!DA.GetData<DM_Bitmap>(0, ref dmbmp)) return; //0
            if (!DA.GetData<int>(1, ref edge_C)) return; //1
            // Clamps the grey level; 300 becomes 255 and -5 becomes 0.
            edge_C = Math.Max(0, Math.Min(255, edge_C));

            if (!DA.GetData<double>(2, ref edge_E)) return; //2
            // Edge amounts are limited to -1..1, so 1.4 becomes 1 and -2 becomes -1.
            edge_E = Math.Max(-1, Math.Min(1, edge_E));
            if (!DA.GetData<double>(3, ref edge_S)) return; //3
            edge_S = Math.Max(-1, Math.Min(1, edge_S));
            if (!DA.GetData<double>(4, ref edge_W)) return; //4
            edge_W = Math.Max(-1, Math.Min(1, edge_W));
            if (!DA.GetData<double>(5, ref edge_N)) return; //5
            edge_N = Math.Max(-1, Math.Min(1, edge_N));

            if (!DA.GetData<bool>(6, ref RUN)) return; //6

            

            // When RUN is false, the input DM_Bitmap is passed to the output unchanged.
            if (RUN)
            {
                Bitmap bmp = dmbmp.Bmp;
                // Equal red, green and blue give a grey, and this overload sets alpha to 255, so
                // the colour is opaque.
                Color edge_color = Color.FromArgb(edge_C, edge_C, edge_C);
                // A fresh DM_Bitmap is created only to call BitmapEdgeExtend on the input Bitmap.
                // The result is wrapped in another new DM_Bitmap, so the incoming object is
                // replaced, not edited.
                Bitmap bmp_new = new DM_Bitmap().BitmapEdgeExtend(bmp, edge_color, edge_E, edge_S, edge_W, edge_N);

                dmbmp = new DM_Bitmap(bmp_new);
            }
            DA.SetData(0, dmbmp);
        }

        protected override System.Drawing.Bitmap Icon => Resources.BmpEdgeExtendIcon;
        /// <summary>
        /// The GUID identifies the component in saved documents, so changing it breaks the link to
        /// existing instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("FDC82509-9BCE-40A4-985B-14FCEAC063C8");
        #endregion
    }
}
