/*
 * Draws a list of bitmaps in the viewport at pixel positions, as an obsolete, hidden component.
 * SolveInstance wraps the incoming bitmaps as DisplayBitmap objects and fills the parallel lefts
 * and tops lists. DrawViewportMeshes later reads those three fields by a shared index, so they
 * must stay the same length. When the bitmap input is empty or the display toggle is off, the
 * lists are cleared and nothing is drawn. A menu action wires a BmpResizeKeepRatioGhc component
 * and a toggle into unconnected inputs.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;

using Rhino.Display;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper;

namespace RENRITIA.DMComponent
{
    [Obsolete]
    public class DisplayBitmapGhcOBB : GH_Component
    {
        /// <summary>
        /// Reset to empty at the start of each solution and replaced with a default-constructed box
        /// once bitmaps are present; ClippingBox hands it to Grasshopper.
        /// </summary>
        BoundingBox clippingBox = BoundingBox.Empty;
        /// <summary>
        /// Bitmaps prepared for drawing; item i pairs with lefts[i] and tops[i].
        /// </summary>
        private List<DisplayBitmap> previewOverrideBitmap = new List<DisplayBitmap>();
        private List<int> lefts = new List<int>();
        private List<int> tops = new List<int>();

        public DisplayBitmapGhcOBB() : base("显示位图*旧", "DisBmpOBB", "Display bitmap", "RENRITIA", "显示")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem autoPan_button = new System.Windows.Forms.ToolStripMenuItem();
            autoPan_button.Text = "自动展开电池";
            autoPan_button.Click += (o, e) =>
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // BmpResizeKeepRatio
                    if (Params.Input[0].SourceCount == 0)
                    {
                        var param_B = Params.Input[0];
                        // Creates a BmpResizeKeepRatioGhc component 170 units left of and 30 units
                        // below the bitmap input's grip, then feeds its first output into that
                        // input.
                        var BmpResizeKeepRatio = new BmpResizeKeepRatioGhc();
                        BmpResizeKeepRatio.CreateAttributes();
                        BmpResizeKeepRatio.Attributes.Pivot = new PointF((float)param_B.Attributes.Pivot.X - 170, (float)param_B.Attributes.Pivot.Y + 30);
                        doc.AddObject(BmpResizeKeepRatio, false);

                        param_B.AddSource(BmpResizeKeepRatio.Params.Output[0]);
                        // When the canvas shows full names, the new component and all of its
                        // parameters take their full names as nicknames to match.
                        if (CentralSettings.CanvasFullNames)
                        {
                            BmpResizeKeepRatio.NickName = BmpResizeKeepRatio.Name;
                            foreach (IGH_Param param in BmpResizeKeepRatio.Params.Input)
                            {
                                param.NickName = param.Name;
                            }
                            foreach (IGH_Param param in BmpResizeKeepRatio.Params.Output)
                            {
                                param.NickName = param.Name;
                            }
                        }

                    }

                    // toggle_D
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param_D = Params.Input[3];
                        var toggle_D = new GH_BooleanToggle();
                        toggle_D.CreateAttributes();
                        toggle_D.Name = "";
                        toggle_D.NickName = "";
                        // The toggle copies the input's stored boolean from the first item of the
                        // first branch, which is true by default.
                        var tempParam_D = param_D as GH_PersistentParam<GH_Boolean>;
                        toggle_D.Value = tempParam_D.PersistentData.Branches[0][0].Value;
                        toggle_D.Attributes.Pivot = new PointF((float)param_D.Attributes.Pivot.X - 100, (float)param_D.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle_D, false);
                        param_D.AddSource(toggle_D);
                    }

                    ExpireSolution(true);
                }
            };
            menu.Items.Add(autoPan_button);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap to display", GH_ParamAccess.list);
            pManager.AddIntegerParameter("左上x", "X", "Location x", GH_ParamAccess.list);
            pManager.AddIntegerParameter("左上y", "Y", "Location y", GH_ParamAccess.list);
            pManager.AddBooleanParameter("显示", "D", "True = Display content", GH_ParamAccess.item, true);

            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Iteration 0 is the first call of a solution, so the box is cleared once per
            // solution, not once per iteration.
            if (DA.Iteration == 0) clippingBox = BoundingBox.Empty;

            List<System.Drawing.Bitmap> inputBitmap = new List<Bitmap>();
            List<int> leftXCorner = new List<int>();
            List<int> topYCorner = new List<int>();
            bool displayOnOff = false;

            // These three inputs are optional, so their results are not checked; an unconnected
            // one leaves its list empty.
            DA.GetDataList(0, inputBitmap);
            DA.GetDataList(1, leftXCorner);
            DA.GetDataList(2, topYCorner);
            if (!DA.GetData(3, ref displayOnOff)) return;

            // Empty input or display off: everything prepared earlier is dropped, so the viewport
            // stops drawing the old bitmaps.
            if (inputBitmap.Count == 0 || !displayOnOff)
            {
                previewOverrideBitmap = new List<DisplayBitmap>();

                previewOverrideBitmap.Clear();
                lefts.Clear();
                tops.Clear();

                return;
            }

            if (inputBitmap.Count > 0 & displayOnOff)
            {
                previewOverrideBitmap = new List<DisplayBitmap>();

                previewOverrideBitmap.Clear();
                lefts.Clear();
                tops.Clear();

                for (int bi = 0; bi < inputBitmap.Count; bi++)
                {
                    // Null items are skipped, so previewOverrideBitmap can be shorter than
                    // inputBitmap; the coordinate counts are compared against this filtered count.
                    if (inputBitmap[bi] != null)
                    {
                        previewOverrideBitmap.Add(new DisplayBitmap(inputBitmap[bi]));
                    }
                }

                // Supplied coordinates are used only when all three counts agree; the input lists
                // are taken over by reference, not copied.
                if (previewOverrideBitmap.Count == leftXCorner.Count && leftXCorner.Count == topYCorner.Count)
                {
                    lefts = leftXCorner;
                    tops = topYCorner;
                }

                // Otherwise every given coordinate is ignored and the bitmaps are stepped
                // diagonally: with three bitmaps the corners are (20,20), (40,40) and (60,60).
                if (previewOverrideBitmap.Count != leftXCorner.Count || leftXCorner.Count != topYCorner.Count)
                {
                    for (int bi = 0; bi < previewOverrideBitmap.Count; bi++)
                    {
                        lefts.Add(20 + bi * 20);
                        tops.Add(20 + bi * 20);
                    }
                }
            }

            if (inputBitmap.Count == 0) return;
            clippingBox = new BoundingBox();
        }
        public override BoundingBox ClippingBox
        {
            get
            {
                return clippingBox;
            }
        }

        /// <summary>
        /// Draws each prepared bitmap with its top-left corner at lefts[i], tops[i] in screen
        /// pixels. The indexing relies on the three lists having equal length, which both branches
        /// in SolveInstance keep.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (previewOverrideBitmap != null)
            {
                for (int i = 0; i < previewOverrideBitmap.Count; i++)
                    args.Display.DrawBitmap(previewOverrideBitmap[i], lefts[i], tops[i]);
            }
        }

        protected override System.Drawing.Bitmap Icon => RENRITIA.Properties.Resources.DisplayBitmapIcon;

        public override Guid ComponentGuid => new Guid("FCF51CC6-A518-4843-B7EF-4450C0C4359B");
    }
}
