/*
 * Shows a list of bitmaps as screen overlays in Rhino viewports; the class is marked obsolete and
 * hidden from the toolbar. SolveInstance turns the non-null input bitmaps into DisplayBitmap
 * objects and stores them in a field, and DrawViewportMeshes draws whatever that field holds on
 * each redraw. A menu item can feed the bitmap input from a newly placed BmpResizeGhcOB component.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Display;

namespace RENRITIA.DMComponent
{
    [Obsolete]
    public class DisplayBitmapGhcOB : GH_Component
    {
        /// <summary>
        /// Hidden exposure keeps the component off the panel, while existing definitions that use
        /// it still load.
        /// </summary>
        public override GH_Exposure Exposure { get => GH_Exposure.hidden; }
        /// <summary>
        /// Reset at the first iteration of each solve and returned as the preview clipping box.
        /// </summary>
        private BoundingBox clippingBox = BoundingBox.Empty;
        /// <summary>
        /// Replaced with a new list on every iteration, so when a solve runs several iterations
        /// only the last one's bitmaps are drawn.
        /// </summary>
        private List<DisplayBitmap> previewOverrideBitmap = new List<DisplayBitmap>();

        public DisplayBitmapGhcOB()
          : base("显示位图*旧", "DisBmpOB", "Display bitmap", "RENRITIA", "显示")
        {
        }

        #region 电池菜单
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem Menu_UnfoldAll = new ToolStripMenuItem();
            Menu_UnfoldAll.Text = "自动展开电池";
            Menu_UnfoldAll.Click += delegate (Object o, EventArgs e)
            {
                GH_Document GrasshopperDocument = base.OnPingDocument();
                if (GrasshopperDocument != null)
                {
                    // 输入参数
                    if (base.Params.Input[0].SourceCount == 0)
                    {
                        // Reached only when the bitmap input is unwired: a BmpResizeGhcOB is
                        // placed 90 units left of the input, and its first output is connected to
                        // that input.
                        IGH_Param ghScr = base.Params.Input[0];
                        var on_off = new BmpResizeGhcOB();
                        on_off.CreateAttributes();
                        on_off.Attributes.Pivot = new PointF(ghScr.Attributes.Pivot.X - 90, ghScr.Attributes.Pivot.Y - 0);
                        GrasshopperDocument.AddObject(on_off, false);
                        ghScr.AddSource(on_off.Params.Output[0]);
                        // When the canvas shows full names, the new component and its parameters
                        // use their full names as nicknames, to match the rest of the canvas.
                        if (Grasshopper.CentralSettings.CanvasFullNames)
                        {
                            on_off.NickName = on_off.Name;
                            foreach (var i in on_off.Params.Input) i.NickName = i.Name;
                            foreach (var i in on_off.Params.Output) i.NickName = i.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(Menu_UnfoldAll);

        }
        #endregion

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap to display", GH_ParamAccess.list);
            pManager.AddBooleanParameter("显示", "D", "True = Display content", GH_ParamAccess.item, true);
            // The bitmap input is optional, so leaving it empty simply clears the preview.
            pManager[0].Optional = true;
        }

        /// <summary>
        /// No outputs are registered; the component only draws in the viewport.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (DA.Iteration == 0) { clippingBox = BoundingBox.Empty; }

            List<System.Drawing.Bitmap> BitmapList = new List<System.Drawing.Bitmap>(); bool dsp = false;
            DA.GetDataList(0, BitmapList);
            // If the display flag is missing, the solve stops and the previous preview list stays
            // in place.
            if (!DA.GetData(1, ref dsp)) return;

            // Either an empty bitmap list or D = false empties the preview, so nothing is drawn.
            if (BitmapList.Count == 0 || dsp == false)
            {
                previewOverrideBitmap = new List<DisplayBitmap>();
                previewOverrideBitmap.Clear();
            }
            else
            {

                if (BitmapList.Count > 0 & dsp)
                {
                    previewOverrideBitmap = new List<DisplayBitmap>();
                    previewOverrideBitmap.Clear();
                    foreach (System.Drawing.Bitmap bitmap in BitmapList)
                    {
                        // Null entries are skipped; for example, three inputs with one null give
                        // two previews.
                        if (bitmap != null)
                        {
                            //将输入的位图数据转换成可显示的位图预览列表
                            previewOverrideBitmap.Add(new DisplayBitmap(bitmap));
                        }
                    }
                }
                if (BitmapList.Count == 0) return;
                clippingBox = new BoundingBox();
            }




        }

        public override BoundingBox ClippingBox
        {
            get
            {
                return clippingBox;
            }
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Each bitmap is drawn at pixel offset 20, 20 from the viewport's top-left corner, so
            // several bitmaps overlap at the same spot.
            if (previewOverrideBitmap != null)
            {
                //使用视图绘制位图方法绘制位图
                foreach (DisplayBitmap d in previewOverrideBitmap) args.Display.DrawBitmap(d, 20, 20);
            }
        }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        /// <summary>
        /// A fixed GUID ties saved definitions to this class and must stay the same.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("dd8018c9-801e-4c1d-8e92-314fb6e3bccb"); } }
    }
}
