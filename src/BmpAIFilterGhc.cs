/*
 * Wraps two Accord.NET Gaussian filters as a Grasshopper component. SolveInstance reads a
 * DM_Bitmap, a mode, a sigma, a kernel size, an iteration count and a run flag. It then applies
 * blur (mode 0) or sharpen (mode 1) repeatedly to a clone of the bitmap and outputs the result
 * with a mode label. A context-menu item adds text panels wired to the sigma, kernel and iteration
 * inputs, seeded with each input's stored value, and then recomputes. Both the menu handler and
 * SolveInstance index inputs by the order set in RegisterInputParams.
 */
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

using System.Drawing;
using Accord.Imaging.Filters;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// https://github.com/accord-net/framework
    /// </summary>
    public class BmpAIFilterGhc : GH_Component
    {
        public BmpAIFilterGhc() : base("位图AI滤波器", "BmpAI", "AI filter", "RENRITIA", "位图") {}

        /// <summary>
        /// Hidden exposure keeps the component from being listed in the toolbar panels.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Each input block runs only when that input has no wires, so clicking the item again adds
        /// no second panel to an input it already feeds.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item1 = new ToolStripMenuItem();
            item1.Text = "自动展开电池";
            item1.Click += (o, e) =>
            {
                GH_Document GH_Doc = OnPingDocument();
                // OnPingDocument gives null when the component is not in a document; then nothing
                // is added and no recompute is triggered.
                if (GH_Doc != null)
                {
                    //2 Si
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        // The panel sits 90 units left of and 19 units above the input's pivot, as
                        // a 55 by 20 box beside the input grip.
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 90, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        // The cast matches AddNumberParameter for input 2. Branches[0][0] reads
                        // the first stored value, the default 1.2 unless the user set another, so
                        // the panel starts with the value the input already holds.
                        GH_PersistentParam<GH_Number> gh_Params = param as GH_PersistentParam<GH_Number>;
                        panel.SetUserText(gh_Params.PersistentData.Branches[0][0].Value.ToString());
                        GH_Doc.AddObject(panel, false);
                        // Once wired, the panel becomes the input's source, so its text supplies
                        // the value instead of the persistent data.
                        param.AddSource(panel);
                    }
                    //3 Ke
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 90, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        // Inputs 3 and 4 cast to the integer persistent type to match
                        // AddIntegerParameter; casting them with "as" to the number type would
                        // give null.
                        GH_PersistentParam<GH_Integer> gh_Params = param as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(gh_Params.PersistentData.Branches[0][0].Value.ToString());
                        GH_Doc.AddObject(panel, false);
                        param.AddSource(panel);
                    }
                    //4 Iteration
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        GH_Panel panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 90, param.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        panel.Name = param.Name;
                        panel.NickName = param.Name;
                        panel.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Integer> gh_Params = param as GH_PersistentParam<GH_Integer>;
                        panel.SetUserText(gh_Params.PersistentData.Branches[0][0].Value.ToString());
                        GH_Doc.AddObject(panel, false);
                        param.AddSource(panel);
                    }
                    // Expiring once, after all wiring is done, recomputes with the new sources in
                    // a single solution.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item1);
        }
        /// <summary>
        /// The index order here fixes the meaning of Params.Input[2..4] in the menu handler and of
        /// the GetData indices in SolveInstance: 0 bitmap, 1 mode, 2 sigma, 3 kernel size, 4
        /// iterations, 5 run.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("模式", "M", "0 - Mode B, 1 - Mode S", GH_ParamAccess.item,0);
            pManager.AddNumberParameter("Si", "Si", "Gaussian sigma value", GH_ParamAccess.item, 1.2);
            pManager.AddIntegerParameter("Ke", "Ke", "Kernal size", GH_ParamAccess.item, 6);
            pManager.AddIntegerParameter("迭代", "I", "Iteration", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // Named values let the mode input offer 0 and 1 as picks from its menu.
            Param_Integer i = pManager[1] as Param_Integer;
            i.AddNamedValue("0 - Mode B", 0);
            i.AddNamedValue("1 - Mode S", 1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddTextParameter("模式", "M", "Mode", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bitmap = null;
            int mode = 0;
            double si = 0;
            int ke = 0;
            int iteration = 0;
            bool run = false;
            // If any input read fails, the method returns early and sets no outputs.
            if (!DA.GetData(0, ref bitmap)) { return; }
            if (!DA.GetData(1, ref mode)) { return; }
            if (!DA.GetData(2, ref si)) { return; }
            if (!DA.GetData(3, ref ke)) { return; }
            if (!DA.GetData(4, ref iteration)) { return; }
            if (!DA.GetData(5, ref run)) { return; }
            // When run is false, or when mode is neither 0 nor 1, modeStr stays null and the input
            // bitmap passes through unchanged.
            string modeStr = null;
            if (run)
            {
                Bitmap bmp = bitmap.Bmp;
                if (mode == 0)
                {
                    modeStr = "Blur";
                    // ApplyInPlace writes into the image it receives, so filtering a clone leaves
                    // the upstream DM_Bitmap's Bitmap untouched.
                    Bitmap CSBmp = (Bitmap)bmp.Clone();
                    var filter = new GaussianBlur(si, ke);
                    // Each pass filters the previous pass's output, so iteration 3 blurs three
                    // times. An iteration of 0 or less skips the loop and outputs an unfiltered
                    // copy.
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(CSBmp);
                    bitmap = new DM_Bitmap(CSBmp);
                }
                if (mode == 1)
                {
                    modeStr = "Sharpen";
                    Bitmap CSBmp = (Bitmap)bmp.Clone();
                    // Mode 1 follows the same clone-and-repeat steps as mode 0, with
                    // GaussianSharpen taking the same sigma and kernel size.
                    var filter = new GaussianSharpen(si, ke);
                    for (int i = 0; i < iteration; i++)
                        filter.ApplyInPlace(CSBmp);
                    bitmap = new DM_Bitmap(CSBmp);
                }
            }
            DA.SetData(0, bitmap);
            DA.SetData(1, modeStr);
        }
        protected override System.Drawing.Bitmap Icon => null;
        /// <summary>
        /// The GUID identifies this component in saved documents.
        /// </summary>
        public override Guid ComponentGuid => new Guid("af2d9d5b-8699-4252-9561-864ca39bc8f2");
    }
}
