/*
 * Detects circles, triangles and squares in a bitmap as a Grasshopper component. SolveInstance
 * copies the input into a 24-bit working image, turns near-black pixels into the filter's fill
 * colour, and finds blobs that meet the minimum size. It then tests each blob's edge points with
 * Accord's SimpleShapeChecker and, depending on the mode, draws red outlines onto an image copy
 * and/or collects Rhino circles, triangle polylines and rectangles. Inputs and outputs are read
 * and written by index, so SolveInstance and the menu handler both depend on the order in which
 * the Register methods add parameters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Accord;
using Accord.Imaging;
using Accord.Imaging.Filters;
using Accord.Math.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace RENRITIA.DMClass
{
    public class BmpShapeDetectSimpleGhc : GH_Component
    {
        public BmpShapeDetectSimpleGhc()
            : base("位图形状检测简单", "BmpSDSimple",
                  "Detect basic shapes (circle, triangle and rectangle) on a black background bitmap", "DM",
                  "位图")
        {
        }

        /// <summary>
        /// Places the component in the fifth exposure group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Adds a context-menu item that wires helper objects into every unconnected input except
        /// the mode input (index 6), then re-solves the component.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var autoSlider = new ToolStripMenuItem();
            autoSlider.Text = "自动展开电池";
            autoSlider.Click += (o, e) =>
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // Input 0 gets a new BmpColourInvertGhc component placed to the left of the
                    // input and connected as its source. The detection expects shapes on a dark
                    // background, so the inverter lets a light-background image be fed in through
                    // it.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        var param0 = Params.Input[0];
                        var invert = new RENRITIA.DMComponent.BmpColourInvertGhc();
                        // Copies full names into nicknames only when the canvas shows full names,
                        // so the new component looks like others dropped on the canvas under that
                        // setting.
                        if (Grasshopper.CentralSettings.CanvasFullNames)
                        {
                            invert.NickName = invert.Name;
                            foreach (var param in invert.Params.Input)
                                param.NickName = param.Name;
                            foreach (var param in invert.Params.Output)
                                param.NickName = param.Name;
                        }

                        // Attributes must exist before the pivot can be set and before the object
                        // is added to the document.
                        invert.CreateAttributes();
                        invert.Attributes.Pivot = new PointF(
                          param0.Attributes.Pivot.X - 255,
                          param0.Attributes.Pivot.Y + 34);
                        doc.AddObject(invert, false);
                        param0.AddSource(invert.Params.Output[0]);
                    }

                    // The width slider is limited to whole numbers from 1 to 20 and starts at the
                    // parameter's first persistent value. With the registered default, that value
                    // is 5.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param1 = Params.Input[1];
                        var slider1 = new GH_NumberSlider();
                        slider1.CreateAttributes();
                        slider1.Name = param1.Name;
                        slider1.NickName = param1.Name;
                        slider1.Slider.Minimum = 1;
                        slider1.Slider.Maximum = 20;
                        slider1.Slider.DecimalPlaces = 0;
                        // The cast relies on input 1 having been registered as an integer
                        // parameter. Reading Branches[0][0] relies on the persistent data still
                        // holding at least one value.
                        var param1p = param1 as GH_PersistentParam<GH_Integer>;
                        slider1.SetSliderValue(param1p.PersistentData.Branches[0][0].Value);
                        slider1.Attributes.Pivot = new PointF(
                          param1.Attributes.Pivot.X - 200,
                          param1.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider1, false);
                        param1.AddSource(slider1);
                    }

                    // The height slider is built the same way as the width slider, for input 2.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param2 = Params.Input[2];
                        var slider2 = new GH_NumberSlider();
                        slider2.CreateAttributes();
                        slider2.Name = param2.Name;
                        slider2.NickName = param2.Name;
                        slider2.Slider.Minimum = 1;
                        slider2.Slider.Maximum = 20;
                        slider2.Slider.DecimalPlaces = 0;
                        var param2p = param2 as GH_PersistentParam<GH_Integer>;
                        slider2.SetSliderValue(param2p.PersistentData.Branches[0][0].Value);
                        slider2.Attributes.Pivot = new PointF(
                          param2.Attributes.Pivot.X - 200,
                          param2.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider2, false);
                        param2.AddSource(slider2);
                    }


                    // Inputs 3, 4, 5 and 7 are boolean, so each gets a toggle initialised from its
                    // persistent value. For example, the run input (7) starts as true and the
                    // three shape inputs start as false.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(
                          param.Attributes.Pivot.X - 130,
                          param.Attributes.Pivot.Y - 11);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var paramp = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = paramp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }

                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(
                          param.Attributes.Pivot.X - 130,
                          param.Attributes.Pivot.Y - 11);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var paramp = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = paramp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }

                    if (Params.Input[5].SourceCount == 0)
                    {
                        var param = Params.Input[5];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(
                          param.Attributes.Pivot.X - 130,
                          param.Attributes.Pivot.Y - 11);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var paramp = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = paramp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }

                    if (Params.Input[7].SourceCount == 0)
                    {
                        var param = Params.Input[7];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(
                          param.Attributes.Pivot.X - 130,
                          param.Attributes.Pivot.Y - 11);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var paramp = param as GH_PersistentParam<GH_Boolean>;
                        toggle.Value = paramp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }

                    // Expiring with recompute true makes the newly connected sources take effect
                    // straight away.
                    ExpireSolution(true);
                }
            };

            menu.Items.Add(autoSlider);
        }

        /// <summary>
        /// Registration order fixes the indices used everywhere else: 0 bitmap, 1 and 2 minimum
        /// size, 3 to 5 shape switches, 6 mode, 7 run.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("最小宽", "W", "Minimal width", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("最小高", "H", "Minimal height", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("圆形", "C", "True = Detect circle", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("三角", "T", "True = Detect triangle", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("矩形", "R", "True = Detect rectangle", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("模式", "M",
              "0 = Draw Rhino point only, 1 = Redraw bitmap only, 2 = Draw both", GH_ParamAccess.item,
              2);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // Index 6 is the mode parameter. Its named values appear in the parameter's menu, so
            // the user can pick 0, 1 or 2 by name.
            var param = pManager[6] as Param_Integer;
            param.AddNamedValue("0 - Draw Rhino point only", 0);
            param.AddNamedValue("1 - Redraw bitmap only", 1);
            param.AddNamedValue("2 - Draw both", 2);
        }

        /// <summary>
        /// Output indices are 0 bitmap, 1 circles, 2 triangle polylines and 3 rectangles, matching
        /// the SetData calls at the end of SolveInstance.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddCircleParameter("圆形", "C", "Circle", GH_ParamAccess.list);
            pManager.AddGenericParameter("三角", "T", "Traiangle", GH_ParamAccess.list);
            pManager.AddRectangleParameter("矩形", "R", "Rectangle", GH_ParamAccess.list);
        }

        /// <summary>
        /// If any input cannot be read, the method returns before setting any output. When run is
        /// false, the input bitmap passes through unchanged and all three lists are empty.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bitmap = null;
            var highlightColour = Color.Red;
            var minWidth = 0;
            var minHeight = 0;
            var circle = false;
            var traig = false;
            var rect = false;
            var mode = 0;
            var run = false;

            if (!DA.GetData(0, ref bitmap)) return;
            if (!DA.GetData(1, ref minWidth)) return;
            if (!DA.GetData(2, ref minHeight)) return;
            if (!DA.GetData(3, ref circle)) return;
            if (!DA.GetData(4, ref traig)) return;
            if (!DA.GetData(5, ref rect)) return;
            if (!DA.GetData(6, ref mode)) return;
            if (!DA.GetData(7, ref run)) return;

            var recs = new List<Rectangle3d>();
            var polys = new List<Polyline>();
            var circles = new List<Circle>();

            if (run)
            {
                // Converting to 24-bit RGB gives the filter and blob counter one fixed pixel
                // layout, whatever the input's format.
                var analysisBitmap = bitmap.Bmp.Clone(new Rectangle(0, 0, bitmap.Bmp.Width, bitmap.Bmp.Height), PixelFormat.Format24bppRgb);
                var rawImageClone = (Bitmap) analysisBitmap.Clone();
                // The clone is taken before the colour filter runs, so drawn highlights sit on the
                // unfiltered image; the filter below changes only a 24-bit working copy, never the
                // input bitmap.
                if (analysisBitmap.PixelFormat != PixelFormat.Format8bppIndexed || !(analysisBitmap.PixelFormat == PixelFormat.Format24bppRgb))
                    rawImageClone = analysisBitmap.Clone(new Rectangle(0, 0, analysisBitmap.Width, analysisBitmap.Height), PixelFormat.Format24bppRgb);

                // The lock uses the working copy's pixel format, so the filter and blob counter see
                // a 24-bit layout.
                var data = analysisBitmap.LockBits(new Rectangle(0, 0,
                  analysisBitmap.Width, analysisBitmap.Height),
                  ImageLockMode.ReadWrite, analysisBitmap.PixelFormat);

                // A pixel is inside the range only when all three channels are between 0 and 64.
                // For example, (50, 60, 30) is inside, while (50, 70, 30) is outside because of
                // green.
                var filter = new ColorFiltering();

                filter.Red = new IntRange(0, 64);
                filter.Green = new IntRange(0, 64);
                filter.Blue = new IntRange(0, 64);
                // With FillOutsideRange false, pixels inside the range are replaced by the fill
                // colour and the rest are kept. Dark pixels therefore become uniform background,
                // and brighter shapes stay as separate blobs.
                filter.FillOutsideRange = false;
                filter.ApplyInPlace(data);


                // With FilterBlobs on, a blob narrower than minWidth or shorter than minHeight is
                // dropped. For example, with the default 5 × 5, a 4 × 10 blob is discarded.
                var blobCount = new BlobCounter();
                blobCount.FilterBlobs = true;
                blobCount.MinWidth = minWidth;
                blobCount.MinHeight = minHeight;
                blobCount.ProcessImage(data);

                // The counter keeps its results after ProcessImage, so the bitmap can be unlocked
                // and disposed here and edge points can still be requested in the loop below.
                var blobs = blobCount.GetObjectsInformation();
                analysisBitmap.UnlockBits(data);
                analysisBitmap.Dispose();

                using (Graphics g = Graphics.FromImage(rawImageClone))
                {
                    var newP = new Pen(highlightColour, 2);

                    // The three shape tests below are separate ifs with no else. In this code, one
                    // blob can add to more than one output if more than one check passes.
                    var checker = new SimpleShapeChecker();

                    for (var i = 0; i < blobs.Length; i++)
                    {
                        var Blobpoints = blobCount.GetBlobsEdgePoints(blobs[i]);

                        // The single & evaluates IsCircle even when circle detection is off. Only
                        // the combined result decides whether anything is drawn or collected.
                        if (checker.IsCircle(Blobpoints, out var center, out var radius) &
                            circle)
                        {
                            // Mode 1 or 2 draws onto the image in pixel coordinates. For example,
                            // center (40, 30) with radius 10 draws an ellipse whose box starts at
                            // (30, 20) and is 20 × 20. Any mode other than 0, 1 or 2 neither draws
                            // nor collects.
                            if (mode == 1 || mode == 2)
                                g.DrawEllipse(newP, ((int) (center.X - radius)), ((int) (center.Y - radius)),
                                  ((int) (radius * 2)), ((int) (radius * 2)));
                            if (mode == 0 || mode == 2)
                            {
                                var cen = new Point3d(center.X, center.Y, 0);
                                // Only the Rhino geometry passes through pt2DBmpMirrorFlip, so
                                // output curves and drawn highlights do not share coordinates.
                                cen = new DM_Point().pt2DBmpMirrorFlip(cen);
                                var circ = new Circle(cen, radius);
                                circles.Add(circ);
                            }
                        }

                        // The checker returns the triangle's corner points. They are drawn as a
                        // polygon and, for the Rhino output, converted and passed through the same
                        // point conversion as circles.
                        if (checker.IsTriangle(Blobpoints, out var outPutTriangle) & traig)
                        {
                            if (mode == 1 || mode == 2) g.DrawPolygon(newP, new DM_Point().AccordIntPtListToPointFArray(outPutTriangle));
                            if (mode == 0 || mode == 2)
                            {
                                var trigPts = new DM_Point().AccordIntPtListToPoint3dList(outPutTriangle);
                                for (var gdf = 0; gdf < trigPts.Count; gdf++)
                                {
                                    var tpts = new DM_Point().pt2DBmpMirrorFlip(trigPts[gdf]);
                                    trigPts[gdf] = tpts;
                                }
                                // Indexing 0 to 2 relies on the triangle output having three
                                // corners.
                                var outPutTrig = new Triangle3d(trigPts[0], trigPts[1], trigPts[2]);
                                polys.Add(outPutTrig.ToPolyline());
                            }
                        }

                        // Blobs that pass the circle test, or that have three or fewer edge
                        // points, are skipped before corner finding. This is the overload of
                        // IsCircle without outputs, called a second time.
                        if (!checker.IsCircle(Blobpoints) & Blobpoints.Count > 3 & rect)
                        {
                            var edgePoints = PointsCloud.FindQuadrilateralCorners(Blobpoints);
                            // Only the Square subtype is accepted, so non-square rectangles and
                            // other quadrilaterals produce no output. A square has four corners,
                            // which makes indices 0 to 3 below valid.
                            if (checker.CheckPolygonSubType(edgePoints) == PolygonSubType.Square)
                            {
                                if (mode == 1 || mode == 2) g.DrawPolygon(newP, new DM_Point().AccordIntPtListToPointFArray(edgePoints));
                                if (mode == 0 || mode == 2)
                                {
                                    var recPts = new DM_Point().AccordIntPtListToPoint3dList(edgePoints);
                                    for (var sjd = 0; sjd < recPts.Count; sjd++)
                                    {
                                        var rpts = new DM_Point().pt2DBmpMirrorFlip(recPts[sjd]);
                                        recPts[sjd] = rpts;
                                    }
                                    // The plane has its origin at corner 0, with its x direction
                                    // toward corner 3 and y toward corner 1. The Rectangle3d spans
                                    // from corner 0 to the opposite corner 2 within that plane.
                                    var plane = new Rhino.Geometry.Plane(recPts[0], recPts[3], recPts[1]);
                                    var rect0 = new Rectangle3d(plane, recPts[0], recPts[2]);
                                    recs.Add(rect0);
                                }
                            }
                        }
                    }

                    newP.Dispose();
                }

                // The output bitmap is the highlighted copy, so with mode 0 it still shows the
                // unfiltered image, just without outlines.
                bitmap = new DM_Bitmap(rawImageClone);
            }

            DA.SetData(0, bitmap);

            DA.SetDataList(1, circles);
            DA.SetDataList(2, polys);
            DA.SetDataList(3, recs);
        }


        protected override Bitmap Icon => null;

        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions. Changing it
        /// breaks existing files that contain the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5C3834D0-4392-4E9A-8140-C5B023B55031");
    }
}
