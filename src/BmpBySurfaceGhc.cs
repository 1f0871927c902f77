/*
 * Provides a Grasshopper component that produces a bitmap sized to a surface. With an input
 * bitmap, the bitmap is fitted to the surface's first face through DM_Bitmap.ClampBySurface.
 * Without one, a blank bitmap is made from that face by DM_Bitmap.CreateBySurface. SolveInstance
 * reads the four inputs, makes one of the two calls when the run flag is true, shows the resulting
 * pixel size in the component message, and outputs the surface unchanged with the bitmap, width
 * and height. A context-menu item wires a panel and a toggle into the sampling and run inputs when
 * they have no source.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;


namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Component for fitting a bitmap to a surface.
    /// </summary>
    public class BmpBySurfaceGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BmpBySurfaceGhc class.
        /// </summary>
        public BmpBySurfaceGhc()
          : base("位图曲面", "BmpSrf",
                "Resize a bitmap by a surface. If not bitmap input, it will create a new blank bitmap",
                "DM", "位图")
        { }
        /// <summary>
        /// Places the component in the first section of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Adds a menu item that acts only on the sampling-multiple and run inputs, and only when
        /// nothing is wired into them. For each one it creates a panel or boolean toggle holding
        /// the input's stored value, places it to the left of the input, connects it and then
        /// recomputes the component.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            //添加展开分支菜单
            ToolStripMenuItem item1 = new ToolStripMenuItem();
            item1.Text = "自动展开电池";
            item1.Click += delegate (Object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Skipped when a source is already connected, so clicking the item again adds
                    // no second panel.
                    if (Params.Input[2].SourceCount == 0)//当电池没有引线时
                    {
                        IGH_Param oldInput = Params.Input[2];
                        GH_Panel newInput = new GH_Panel();
                        newInput.CreateAttributes();
                        newInput.Name = oldInput.Name;
                        newInput.NickName = oldInput.Name;
                        newInput.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Integer> oldInInt = oldInput as GH_PersistentParam<GH_Integer>;
                        // Copies the value at branch 0, item 0 of the input's persistent data into
                        // the panel text, so the wired panel starts with the value the input
                        // already held.
                        newInput.SetUserText(oldInInt.PersistentData.Branches[0][0].Value.ToString());
                        // Offsets the panel 110 to the left of and 18 above the input's pivot so
                        // it sits beside the component.
                        newInput.Attributes.Pivot = new System.Drawing.PointF(oldInput.Attributes.Pivot.X - 110, oldInput.Attributes.Pivot.Y - 18);
                        newInput.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
                        // Appends the object to the end of the document's object list without an
                        // immediate update; the solution is expired once, after both objects are
                        // wired.
                        doc.AddObject(newInput, false, int.MaxValue);
                        oldInput.AddSource(newInput);
                    }
                    if (Params.Input[3].SourceCount == 0)//当电池没有引线时
                    {
                        IGH_Param oldInput = Params.Input[3];
                        GH_BooleanToggle newInput = new GH_BooleanToggle();
                        newInput.CreateAttributes();
                        newInput.Name = oldInput.Name;
                        newInput.NickName = oldInput.Name;
                        GH_PersistentParam<GH_Boolean> oldInBool = oldInput as GH_PersistentParam<GH_Boolean>;
                        newInput.Value = oldInBool.PersistentData.Branches[0][0].Value;
                        newInput.Attributes.Pivot = new System.Drawing.PointF(oldInput.Attributes.Pivot.X - 140, oldInput.Attributes.Pivot.Y - 11);
                        doc.AddObject(newInput, false, int.MaxValue);
                        oldInput.AddSource(newInput);
                    }
                    // Expires this component and requests a new solution so the newly wired
                    // sources are read.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item1);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("曲面", "S", "Surface", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图*", "B*", "[Optional] Bitmap", GH_ParamAccess.item);
            // Defaults to 2. With a bitmap the value goes straight to ClampBySurface; without one
            // it scales the unit ratio passed to CreateBySurface.
            pManager.AddIntegerParameter("采样倍数", "Mu", "Bitmap pixel sampling multiple", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // Only the bitmap is optional; a missing surface, sampling multiple or run flag makes
            // SolveInstance return before setting any output.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("曲面", "S", "Referring surface", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Black bitmap template", GH_ParamAccess.item);
            pManager.AddIntegerParameter("宽", "W", "The width of output bitmap in pixel", GH_ParamAccess.item);
            pManager.AddIntegerParameter("高", "H", "The height of output bitmap in pixel", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Load
            GH_Surface surface = null;
            if (!DA.GetData(0, ref surface)) return;
            DM_Bitmap iBmp = null;
            DA.GetData(1, ref iBmp);
            // Fixed at 1.0, so the CreateBySurface scale equals the sampling multiple; for
            // example, a multiple of 2 gives 1.0 * 2 = 2.
            double unitRatio = 1.0;
            int sampleTimes = 1;
            if (!DA.GetData(2, ref sampleTimes)) return;
            bool toRun = false;
            if (!DA.GetData(3, ref toRun)) return;

            //Excute
            Bitmap oBitmap = null;
            int firstWidth = 0;
            int firstHight = 0;
            if (toRun)
            {
                // Uses only the surface's first face; the first two out values are discarded and
                // only the pixel width and height are kept.
                if (iBmp != null)
                {
                    oBitmap = new DM_Bitmap().ClampBySurface(surface.Value.Faces[0], iBmp.Bmp, unitRatio, sampleTimes,
                        out _, out _, out firstWidth, out firstHight);
                }
                if (iBmp == null)
                {
                    oBitmap = new DM_Bitmap().CreateBySurface(surface.Value.Faces[0],
                        unitRatio * sampleTimes, out _, out _, out firstWidth, out firstHight);
                }
            }
            // When the run flag is false, neither call runs, both sizes stay 0 and the message
            // shows zero width and height, while oBitmap is still null when wrapped for output.
            Message = "宽: " + firstWidth.ToString() + ", 高: " + firstHight.ToString();

            //OutPut
            DA.SetData(0, surface);
            DA.SetData(1, new DM_Bitmap(oBitmap));
            DA.SetData(2, firstWidth);
            DA.SetData(3, firstHight);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.BmpBySurfaceIcon;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("4AAC9CF1-49F7-4FD9-8C49-320B93BB0DAB");
    }
}
