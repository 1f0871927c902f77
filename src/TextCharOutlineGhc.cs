/*
 * Builds 3D text one character at a time: each character gets its own bakeable text object, its
 * outline curves and a plane, and all share one start plane until they are laid out. The
 * characters are then placed in a row or a column by adding up their measured sizes plus a spacing
 * term. The block can optionally be centred on the start plane's X or Y origin. Whitespace
 * characters take up space in the layout but are removed from all three outputs at the end.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Display;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class TextCharOutlineGhc : GH_Component
    {
        public TextCharOutlineGhc() : base("文字活字轮廓线", "TextCharOutline", "Create bakeable 3d text and outline", "DM", "文字") { }
        public override GH_Exposure Exposure { get => GH_Exposure.secondary; }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("内容", "C", "Content which is going to be converted to 3d text", GH_ParamAccess.item, "DM");
            pManager.AddTextParameter("字体", "F", "FontFace", GH_ParamAccess.item, "Times New Roman");
            pManager.AddIntegerParameter("风格", "S", "0 - Normal, 1 - Bold, 2 - Italic", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("字高", "H", "Height of 3d text", GH_ParamAccess.item, 2.5);
            // The spacing is added once per character index on top of the measured advance, so it
            // acts as a fixed extra gap between neighbours; it is not a scale of the glyph width.
            pManager.AddNumberParameter("间距", "D", "Character distance scale", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("粗线", "CL", "You may want to set this to False when specifying a single-stroke font where you don't want closed loops", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("竖行", "VW", "The switch of vertical writing", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("水平居中", "HC", "The switch of text center horizontal", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("垂直居中", "VC", "The switch of text center vertial", GH_ParamAccess.item, false);

            var p1 = (Param_Integer)pManager[2];
            p1.AddNamedValue("0 - 正常", 0);
            p1.AddNamedValue("1 - 粗体", 1);
            p1.AddNamedValue("2 - 斜体", 2);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("平面", "P", "The plane of each character", GH_ParamAccess.list);
            pManager.AddCurveParameter("曲线", "C", "Text outline curves", GH_ParamAccess.tree);
            pManager.AddGenericParameter("DM文字", "DM_T", "Bakeable text", GH_ParamAccess.list);
        }
        /// <summary>
        /// Runs in four stages: read and validate the inputs, build and measure each character on
        /// one common plane, lay out the planes and move the curves onto them, then optionally
        /// centre the block. Lists and tree branches are kept aligned by character index until
        /// whitespace is removed at the end.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = "DM";
            Plane textPlane = Plane.WorldXY;
            string fontFace = null;
            int fontStyle = 0;
            double height = 5;
            double characterDistance = double.NaN;
            bool closeLoop = true;
            bool verticalWriting = false;

            bool centerHorizontal = false;
            bool centerVertical = false;

            // If any input is missing, or the text is empty, the font is empty or the height is
            // zero, the solve stops and produces no output. A negative height is still accepted.
            if (!DA.GetData(0, ref text)) return;
            if (string.IsNullOrEmpty(text)) return;

            if (!DA.GetData(1, ref fontFace)) return;
            if (fontFace.Length == 0) return;

            if (!DA.GetData(2, ref fontStyle)) return;
            // Clamps the style into 0..2, so 5 becomes 2 and -1 becomes 0. The same integer later
            // drives both the Text3d flags and the outline style argument.
            fontStyle = Math.Max(0, Math.Min(2, fontStyle));

            if (!DA.GetData(3, ref height)) return;
            if (height == 0) return;

            if (!DA.GetData(4, ref characterDistance)) return;

            if (!DA.GetData(5, ref closeLoop)) return;

            if (!DA.GetData(6, ref verticalWriting)) return;
            if (!DA.GetData(7, ref centerHorizontal)) return;
            if (!DA.GetData(8, ref centerVertical)) return;

            // Index i of this array is also list position i and tree branch {i} in every
            // collection below.
            char[] cs = text.ToCharArray();

            List<DM_Text> _DM_text = new List<DM_Text>();
            DataTree<Curve> textOutlines = new DataTree<Curve>();
            List<BoundingBox> bboxes = new List<BoundingBox>();
            List<int> whiteSpaceIndices = new List<int>();

            for (int i = 0; i < cs.Length; i++)
            {
                string str = new string(new char[] { cs[i] });
                if (string.IsNullOrWhiteSpace(str))
                {
                    // is white space
                    cs[i] = "_".ToCharArray()[0];
                    // Each whitespace character is swapped for an underscore so that it still
                    // yields outlines and a bounding box with width, which keeps the cursor
                    // advancing. Its index is recorded so it can be dropped from the outputs
                    // afterwards.
                    whiteSpaceIndices.Add(i);
                }

                // Add DM_Text for baking text
                Text3d t = new Text3d(cs[i].ToString(), textPlane, height);
                if (fontStyle == 1) { t.Bold = true; }
                if (fontStyle == 2) { t.Italic = true; }
                t.FontFace = fontFace;
                t.HorizontalAlignment = TextHorizontalAlignment.Left;
                // With left and bottom-of-box alignment, each character's reference point sits at
                // its plane origin, so moving the plane moves the bakeable text the same way the
                // outline curves are moved.
                t.VerticalAlignment = TextVerticalAlignment.BottomOfBoundingBox;
                DM_Text _t = new DM_Text(t);

                _DM_text.Add(_t);

                // Create outline
                Curve[] outlines = Curve.CreateTextOutlines(cs[i].ToString(), fontFace, height, fontStyle, closeLoop, textPlane, 1, 0.01);
                // Each character's curves go into their own branch {i}, which lets the layout
                // loops move them as one group.
                textOutlines.AddRange(outlines, new GH_Path(i));

                // Get bounding boxes
                BoundingBox bbox = BoundingBox.Empty;
                // Measured while the text still sits on the common start plane, so only its extent
                // matters here, not its position.
                bbox = t.BoundingBox;
                bboxes.Add(bbox);
            }

            // Final positions of planes and curves
            List<Plane> returnPlanes = new List<Plane>();
            // Grows to the union of all placed outline curves, and is the only input to the
            // centring steps below.
            BoundingBox overallBox = BoundingBox.Empty;

            // Solve the positions of characters
            if (!verticalWriting) // horizontal writing - arrange characters horizontally
            {
                // Running sum of the widths of the characters placed so far.
                double x = 0;
                for (int i = 0; i < bboxes.Count; i++)
                {
                    Plane p = textPlane;
                    // Offset = summed widths + i × spacing. Example with widths 2 and 3 and
                    // spacing 0.5: character 0 sits at 0, character 1 at 2 + 0.5 = 2.5, and
                    // character 2 at 5 + 1.0 = 6.
                    p.Transform(Transform.Translation(textPlane.XAxis * (x + i * characterDistance)));
                    returnPlanes.Add(p);
                    _DM_text[i].Value.TextPlane = p;

                    foreach (Curve crv in textOutlines.Branch(i))
                    {
                        // The curves were created on the start plane, so mapping that plane onto p
                        // shifts them by exactly the plane's offset.
                        crv.Transform(Transform.PlaneToPlane(textPlane, p));
                    }

                    // The advance comes from the bounding box of the current character, so each
                    // character steps by its own width.
                    x += new Box(bboxes[i]).X.Length;

                    // Update overall bouning box
                    BoundingBox thisBox = BoundingBox.Empty;
                    foreach (Curve crv in textOutlines.Branch(i))
                    {
                        // Uses the accurate curve box, so the overall box follows the real glyph
                        // shapes.
                        thisBox = BoundingBox.Union(thisBox, crv.GetBoundingBox(true));
                    }
                    overallBox = BoundingBox.Union(overallBox, thisBox);
                }
            }
            else // vertical writing - arrange characters vertically
            {
                double y = 0;
                for (int i = 0; i < bboxes.Count; i++)
                {
                    Plane p = textPlane;
                    // Moves along the negative Y axis, so each character lands below the previous
                    // one.
                    p.Transform(Transform.Translation(-textPlane.YAxis * (y + i * characterDistance)));
                    returnPlanes.Add(p);
                    _DM_text[i].Value.TextPlane = p;

                    foreach (Curve crv in textOutlines.Branch(i))
                    {
                        crv.Transform(Transform.PlaneToPlane(textPlane, p));
                    }

                    // Every step uses the height of the first character's box, which gives an even
                    // line pitch. Example with that height 3 and spacing 0.5: character 2 sits at
                    // -(6 + 1.0) = -7.
                    y += new Box(bboxes[0]).Y.Length;

                    // Update overall bouning box
                    BoundingBox thisBox = BoundingBox.Empty;
                    foreach (Curve crv in textOutlines.Branch(i))
                    {
                        thisBox = BoundingBox.Union(thisBox, crv.GetBoundingBox(true));
                    }
                    overallBox = BoundingBox.Union(overallBox, thisBox);
                }
            }

            // Center horizontal
            if (centerHorizontal)
            {
                // Moves every character so that the overall box centre lands on the first plane's
                // X, which is the start plane's origin. Example: text spanning x 0..10 gives a
                // move of -5.
                Vector3d move = new Vector3d(returnPlanes[0].OriginX - overallBox.Center.X, 0, 0);
                for (int i = 0; i < bboxes.Count; i++)
                {
                    Plane p = returnPlanes[i];
                    p.Origin += move;
                    _DM_text[i].Value.TextPlane = p;

                    foreach (Curve crv in textOutlines.Branch(i))
                    {
                        // This must come before the assignment below, because returnPlanes[i]
                        // still holds the old plane that the curves sit on.
                        crv.Transform(Transform.PlaneToPlane(returnPlanes[i], p));
                    }
                    returnPlanes[i] = p;
                }
            }

            // Center vertical
            if (centerVertical)
            {
                // Reuses the overall box from before any horizontal shift. Only its Y centre is
                // read, and an X move does not change it.
                Vector3d move = new Vector3d(0, returnPlanes[0].OriginY - overallBox.Center.Y, 0);
                for (int i = 0; i < bboxes.Count; i++)
                {
                    Plane p = returnPlanes[i];
                    p.Origin += move;
                    _DM_text[i].Value.TextPlane = p;

                    foreach (Curve crv in textOutlines.Branch(i))
                    {
                        crv.Transform(Transform.PlaneToPlane(returnPlanes[i], p));
                    }
                    returnPlanes[i] = p;
                }
            }

            // Remove white space
            for (int i = whiteSpaceIndices.Count - 1; i >= 0; i--)
            {
                // Removing from the highest index down keeps the lower indices valid in the plane
                // and text lists. The tree paths are not renumbered, so "a b" leaves branches {0}
                // and {2}.
                returnPlanes.RemoveAt(whiteSpaceIndices[i]);
                textOutlines.RemovePath(new GH_Path(whiteSpaceIndices[i]));
                _DM_text.RemoveAt(whiteSpaceIndices[i]);
            }

            DA.SetDataList(0, returnPlanes);
            DA.SetDataTree(1, textOutlines);
            DA.SetDataList(2, _DM_text);

            // Hides the planes and the bakeable text in the preview so that only the outline
            // curves are drawn.
            Params.Output[0].Hidden = true;
            Params.Output[2].Hidden = true;
        }
        protected override System.Drawing.Bitmap Icon { get { return null; } }
        public override Guid ComponentGuid { get { return new Guid("9dae3137-9bea-4d35-821a-0cec813ae0de"); } }
    }
}
