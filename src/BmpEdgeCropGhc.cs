/*
 * Crops a fraction off each side of a bitmap, as a Grasshopper component. SolveInstance reads the
 * bitmap wrapper and four fractions, and clamps each fraction to [0, 1]. Only when the run flag is
 * true does it turn the fractions into pixel counts, apply an Accord Crop and wrap the result in a
 * new DM_Bitmap; otherwise the input wrapper passes straight through. The context-menu item wires
 * number sliders and a toggle into any unconnected inputs and then forces a new solve, so it
 * depends on the input order set up in RegisterInputParams.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Accord.Imaging.Filters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
namespace RENRITIA.DMComponent
{
    public class BmpEdgeCropGhc : GH_Component
    {
        public BmpEdgeCropGhc() : base("位图边框剪裁", "BmpEdgeCrop", "Crop edges of a bitmap", "RENRITIA", "位图") { }
        /// <summary>
        /// Places the component in the fourth exposure section of its panel tab.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item1 = new ToolStripMenuItem();
            item1.Text = "自动展开电池";
            // Builds a widget only for inputs with no sources, so running the item again adds
            // nothing once everything is wired. Inputs 1 to 4 each get a 0–1 slider with two
            // decimals, and input 5 gets a toggle.
            item1.Click += (o, e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[1];
                        GH_NumberSlider parentObj = new GH_NumberSlider();
                        parentObj.CreateAttributes();
                        parentObj.Name = param.Name;
                        parentObj.NickName = param.Name;
                        parentObj.Slider.Minimum = (Decimal)0;
                        parentObj.Slider.Maximum = (Decimal)1;
                        parentObj.Slider.DecimalPlaces = 2;
                        // Seeds the slider from the first item of the first branch of the
                        // parameter's stored data, which is 0 as registered unless the user
                        // changed it. The cast to GH_PersistentParam<GH_Number> matches the number
                        // parameters added in RegisterInputParams.
                        parentObj.SetSliderValue((decimal)(param as GH_PersistentParam<GH_Number>).PersistentData.Branches[0][0].Value);


                        // Puts the slider 200 units left of the input's pivot and 10 up from it.
                        parentObj.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        // Adds the slider without an immediate update; the single
                        // ExpireSolution(true) after all inputs are handled triggers the
                        // recompute.
                        doc.AddObject(parentObj, false);
                        param.AddSource(parentObj);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];
                        GH_NumberSlider parentObj = new GH_NumberSlider();
                        parentObj.CreateAttributes();
                        parentObj.Name = param.Name;
                        parentObj.NickName = param.Name;
                        parentObj.Slider.Minimum = (Decimal)0;
                        parentObj.Slider.Maximum = (Decimal)1;
                        parentObj.Slider.DecimalPlaces = 2;
                        parentObj.SetSliderValue((decimal)(param as GH_PersistentParam<GH_Number>).PersistentData.Branches[0][0].Value);


                        parentObj.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(parentObj, false);
                        param.AddSource(parentObj);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        GH_NumberSlider parentObj = new GH_NumberSlider();
                        parentObj.CreateAttributes();
                        parentObj.Name = param.Name;
                        parentObj.NickName = param.Name;
                        parentObj.Slider.Minimum = (Decimal)0;
                        parentObj.Slider.Maximum = (Decimal)1;
                        parentObj.Slider.DecimalPlaces = 2;
                        parentObj.SetSliderValue((decimal)(param as GH_PersistentParam<GH_Number>).PersistentData.Branches[0][0].Value);
                        
                        
                        parentObj.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(parentObj, false);
                        param.AddSource(parentObj);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        GH_NumberSlider parentObj = new GH_NumberSlider();
                        parentObj.CreateAttributes();
                        parentObj.Name = param.Name;
                        parentObj.NickName = param.Name;
                        parentObj.Slider.Minimum = (Decimal)0;
                        parentObj.Slider.Maximum = (Decimal)1;
                        parentObj.Slider.DecimalPlaces = 2;
                        parentObj.SetSliderValue((decimal)(param as GH_PersistentParam<GH_Number>).PersistentData.Branches[0][0].Value);
                        
                        
                        parentObj.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(parentObj, false);
                        param.AddSource(parentObj);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[5];
                        GH_BooleanToggle parentObj = new GH_BooleanToggle();
                        parentObj.CreateAttributes();
                        parentObj.Name = param.Name;
                        parentObj.NickName = param.Name;
                        parentObj.Value = (param as GH_PersistentParam<GH_Boolean>).PersistentData.Branches[0][0].Value;
                        // The toggle uses its own offset from the run input's pivot: 140 left and
                        // 11 up.
                        parentObj.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(parentObj, false);
                        param.AddSource(parentObj);
                    }
                    // Expiring with true recomputes the component so the newly wired sources take
                    // effect.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item1);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // The four numbers are fractions of the image size; SolveInstance clamps values
            // outside [0, 1] instead of rejecting them.
            pManager.AddNumberParameter("东", "E", "Bottom edge width", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("南", "S", "Top edge width", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("西", "W", "Right edge width", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("北", "N", "Left edge width", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmpDMObj = null;
            double bottom = 0;
            double top = 0;
            double right = 0;
            double left = 0;
            bool run = false;
            // If any input has no data, the solve ends here without setting the output.
            if (!DA.GetData(0, ref bmpDMObj)) return;
            if (!DA.GetData(1, ref bottom)) return;
            bottom = Math.Max(0, Math.Min(1, bottom));
            if (!DA.GetData(2, ref top)) return;
            top = Math.Max(0, Math.Min(1, top));
            if (!DA.GetData(3, ref right)) return;
            right = Math.Max(0, Math.Min(1, right));
            if (!DA.GetData(4, ref left)) return;
            left = Math.Max(0, Math.Min(1, left));
            if (!DA.GetData(5, ref run)) return;
            if (run)
            {
                var bmpObj = bmpDMObj.Bmp;
                int w = bmpObj.Width;
                int h = bmpObj.Height;
                // Each fraction becomes a pixel count through Convert.ToInt32, which rounds to
                // nearest with ties to even. For example, w = 100 and bottom = 0.125 give 12.5,
                // which becomes 12. bw and rw scale by width, while th and lh scale by height.
                int bw = Convert.ToInt32(w * bottom);
                int th = Convert.ToInt32(h * top);
                int rw = Convert.ToInt32(w * right);
                int lh = Convert.ToInt32(h * left);
                // x is the left offset of the crop and comes from the third number times the
                // width; y is the top offset and comes from the fourth number times the height. bw
                // trims the right end of the crop and th trims its bottom.
                int x = Math.Max(0, Math.Min(rw, w));
                int y = Math.Max(0, Math.Min(lh, h));
                // Width is kept within [1, w], so fractions that sum past 1 still give a one-pixel
                // image. For example, w = 100, x = 10 and bw = 20 give 100 − 10 − 20 = 70.
                int width = Math.Max(1, Math.Min(w, w - x - bw));
                // Height follows the same rule as width: h = 50, y = 10 and th = 45 give 50 − 10 −
                // 45 = −5, which is clamped up to 1.
                int height = Math.Max(1, Math.Min(h, h - y - th));



                // Accord's Crop returns a new bitmap holding the rectangle's pixels, and the
                // source bitmap is left as it was.
                Crop crop = new Crop(new Rectangle(x, y, width, height));
                bmpObj = crop.Apply(bmpObj);
                // The result goes into a new wrapper instead of the input wrapper, so upstream
                // components keep their original bitmap.
                bmpDMObj = new DM_Bitmap(bmpObj);
            }
            // When run is false, the input wrapper is output unchanged.
            DA.SetData(0, bmpDMObj);
        }
        protected override Bitmap Icon => null;
        /// <summary>
        /// This fixed GUID identifies the component in saved documents, so changing it breaks files
        /// that reference it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("AD1DB0C2-A745-4E82-ACDA-F27BAC486B8C");
    }
}
