/*
 * Resizes a wrapped bitmap to a given width and height with Accord's bilinear resize, and is
 * marked obsolete and hidden. A width or height of zero, or one that is not supplied, keeps the
 * source's dimension, and other values below 1 become 1. A context-menu item creates a slider for
 * the width and height inputs and a toggle for the run input, each only where that input has no
 * source yet, then triggers a new solve.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Attributes;
using Accord.Imaging;
using Accord.Imaging.Filters;
using Accord.Math;
using Accord.Math.Geometry;
using Accord.Statistics;
using Accord.Statistics.Distributions;
using Accord.Statistics.Models.Fields;
using Accord.Statistics.Models.Fields.Functions;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Resize a bitmap
    /// </summary>
    [Obsolete]
    public class BmpResizeGhcOB : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BmpResize class.
        /// </summary>
        public BmpResizeGhcOB() : base("位图变形*旧", "BmpResizeOB", "Resize a bitmap", "RENRITIA", "位图") { }

        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar panels.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Adds the menu item that auto-expands the inputs. All of its work happens in the click
        /// handler.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var button = new ToolStripMenuItem();
            button.Text = "自动展开电池";
            button.Click += delegate
            {
                // Without an owning document, the click does nothing.
                GH_Document document = OnPingDocument();
                if (document != null)
                {
                    // width
                    if (Params.Input[1].SourceCount == 0)
                    {
                        // The slider is created only when this input has no wire, so clicking
                        // again does not add duplicate sources.
                        var iPar = Params.Input[1];

                        var geoSlider = new GH_NumberSlider();
                        geoSlider.CreateAttributes();
                        geoSlider.Name = iPar.Name;
                        geoSlider.NickName = iPar.Name;
                        // The slider runs from 0 to 1000 with no decimals. Its 0 means "keep
                        // source width" in SolveInstance.
                        geoSlider.Slider.Minimum = 0;
                        geoSlider.Slider.Maximum = 1000;
                        geoSlider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> v = iPar as GH_PersistentParam<GH_Integer>;

                        // The slider's pivot is set 200 units left of and 10 units above the
                        // input's pivot, so the slider sits beside the component.
                        geoSlider.Attributes.Pivot = new System.Drawing.PointF((float)iPar.Attributes.Pivot.X - 200, (float)iPar.Attributes.Pivot.Y - 10);
                        document.AddObject(geoSlider, false, int.MaxValue);
                        // Once wired, the slider's value replaces the input's stored default of
                        // 150.
                        iPar.AddSource(geoSlider);
                    }


                    // height
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var iPar = Params.Input[2];

                        var geoSlider = new GH_NumberSlider();
                        geoSlider.CreateAttributes();
                        geoSlider.Name = iPar.Name;
                        geoSlider.NickName = iPar.Name;
                        // The height slider uses the same range. Its 0 likewise keeps the source
                        // height.
                        geoSlider.Slider.Minimum = 0;
                        geoSlider.Slider.Maximum = 1000;
                        geoSlider.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> v = iPar as GH_PersistentParam<GH_Integer>;

                        geoSlider.Attributes.Pivot = new System.Drawing.PointF((float)iPar.Attributes.Pivot.X - 200, (float)iPar.Attributes.Pivot.Y - 10);
                        document.AddObject(geoSlider, false, int.MaxValue);
                        iPar.AddSource(geoSlider);
                    }

                    // bool
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var iPar = Params.Input[3];
                        var valueToggle = new GH_BooleanToggle();
                        valueToggle.CreateAttributes();
                        valueToggle.Name = iPar.Name;
                        valueToggle.NickName = iPar.Name;

                        GH_PersistentParam<GH_Boolean> v = iPar as GH_PersistentParam<GH_Boolean>;
                        // The toggle starts with the first item of the run input's stored value,
                        // so wiring it in leaves the current run state unchanged.
                        valueToggle.Value = v.PersistentData.Branches[0][0].Value;

                        // The toggle is placed 130 units left and 11 units up, a smaller gap than
                        // the sliders use.
                        valueToggle.Attributes.Pivot = new System.Drawing.PointF((float)iPar.Attributes.Pivot.X - 130, (float)iPar.Attributes.Pivot.Y - 11);
                        document.AddObject(valueToggle, false, int.MaxValue);
                        iPar.AddSource(valueToggle);
                    }

                    // Passing true recomputes the component at once, so the new sources feed a
                    // fresh solve.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(button);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("宽", "W", "New width", GH_ParamAccess.item, 150);
            pManager.AddIntegerParameter("高", "H", "New height", GH_ParamAccess.item, 150);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // Width and height are optional, and SolveInstance ignores their GetData results, so
            // these two inputs never stop the solve.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            DM_Bitmap bitmap = null;
            int width = 0;
            int height = 0;
            bool toggle = false;
            if (!DA.GetData(0, ref bitmap)) return;
            // If the read fails, width stays 0 and falls back to the source width. For example,
            // with a 640-wide image, 0 gives 640 and -20 gives 1.
            DA.GetData(1, ref width);
            if (width == 0)
                width = bitmap.Bmp.Width;
            else
                width = Math.Max(1, width);
            DA.GetData(2, ref height);
            if (height==0)
                height = bitmap.Bmp.Height;
            else
                height = Math.Max(1, height);
            // The run input is read last, after the size has been settled.
            if (!DA.GetData(3, ref toggle)) return;

            #region editable code
            if (toggle)
            {
                Bitmap bmp = bitmap.Bmp;

                // Apply returns a new image of width by height, interpolating each output pixel
                // from neighbouring source pixels. The source Bitmap is left as it was.
                var filter = new ResizeBilinear(width, height);
                bmp = filter.Apply(bmp);

                // bitmap is rebound to the resized wrapper, while the non-run path outputs the
                // original wrapper.
                bitmap = new DM_Bitmap(bmp);
            }
            #endregion

            #region output
            DA.SetData(0, bitmap);
            #endregion
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.BmpResizeIcon;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("05a05dd3-c9c4-495d-bf8b-481d35844107");
    }
}
