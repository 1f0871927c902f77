/*
 * Draws Breps, boxes, surfaces, meshes and SubDs in the Rhino viewports, either as wires in a
 * colour or shaded with a supplied material, and can add index labels. SolveInstance sorts the
 * incoming geometry into per-type lists held in fields, grows a clipping box and picks a wire
 * density. DrawViewportMeshes reads those fields at each redraw, so the preview reflects the last
 * solution. A context-menu item creates and wires a material component, a colour swatch and a
 * boolean toggle into whichever of those inputs are unconnected. The component has no outputs; it
 * only previews.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Gradient;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Undo;
using Grasshopper.Kernel.Undo.Actions;
using Grasshopper.Kernel.Precompiles;

using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Collections;

using GH_IO;
using GH_IO.Serialization;

namespace RENRITIA.DMComponent
{
    public class DisplayGeometryGhc : GH_Component
    {
        /// <summary>
        /// Union of the bounds of all geometry being drawn; reset only at iteration 0, so later
        /// iterations of the same solution keep growing it instead of replacing it.
        /// </summary>
        private BoundingBox clippingBox = BoundingBox.Empty;

        public DisplayGeometryGhc()
          : base("显示几何体", "DisGeo", "Brep or mesh display", "DM", "显示")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            //扩展电池显示
            ToolStripMenuItem autoExpand = new ToolStripMenuItem();
            autoExpand.Text = "自动展开电池";
            // For each of inputs 1, 2 and 4 (material, colour, run) that has no source, creates an
            // object, places it to the left of that input, adds it to the document and connects
            // it. Inputs that already have a source are left alone, and the text height input is
            // never wired.
            autoExpand.Click += delegate
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {

                    if (this.Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param iGH_Param = this.Params.Input[1];
                        DisplayMaterialSimpleGhc ghObj = new DisplayMaterialSimpleGhc();


                        ghObj.CreateAttributes();
                        // Places the new material component 75 units left of the input's pivot, on
                        // the same height.
                        ghObj.Attributes.Pivot = new PointF(iGH_Param.Attributes.Pivot.X - 75, iGH_Param.Attributes.Pivot.Y - 0);
                        doc.AddObject(ghObj, false, int.MaxValue);
                        // Connects the material component's first output, not the component
                        // itself, since a component is not a parameter.
                        iGH_Param.AddSource(ghObj.Params.Output[0]);
                    }

                    if (this.Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param iGH_Param = this.Params.Input[2];
                        Grasshopper.Kernel.Special.GH_ColourSwatch ghObj = new Grasshopper.Kernel.Special.GH_ColourSwatch();


                        ghObj.CreateAttributes();
                        ghObj.Attributes.Pivot = new PointF(iGH_Param.Attributes.Pivot.X - 100, iGH_Param.Attributes.Pivot.Y - 10);
                        ghObj.Name = "C";
                        ghObj.NickName = "C";
                        // Seeds the swatch with light grey (200,200,200) rather than the
                        // component's reddish default wire colour.
                        ghObj.SwatchColour = System.Drawing.Color.FromArgb(200, 200, 200);
                        doc.AddObject(ghObj, false, int.MaxValue);
                        iGH_Param.AddSource(ghObj);

                    }

                    if (this.Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param iGH_Param = this.Params.Input[4];
                        Grasshopper.Kernel.Special.GH_BooleanToggle scriptObj = new Grasshopper.Kernel.Special.GH_BooleanToggle();


                        scriptObj.CreateAttributes();
                        scriptObj.Name = "";
                        scriptObj.NickName = "";
                        // Copies the Run input's current persistent value into the new toggle, so
                        // connecting it does not change behaviour; this reads the first item of
                        // the first branch, which the default registered with the input provides.
                        scriptObj.Value = ((Param_Boolean)iGH_Param).PersistentData.Branches[0][0].Value;
                        scriptObj.Attributes.Pivot = new PointF(iGH_Param.Attributes.Pivot.X - 100, iGH_Param.Attributes.Pivot.Y - 11);
                        doc.AddObject(scriptObj, false, int.MaxValue);
                        iGH_Param.AddSource(scriptObj);

                    }
                    // Re-solves so the newly wired sources feed a fresh solution at once.
                    ExpireSolution(true);
                }

            };

            menu.Items.Add(autoExpand);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("物体", "G", "Brep or mesh to display", GH_ParamAccess.tree);
            pManager.AddGenericParameter("材质", "M", "Display material (DocObjects.Material)", GH_ParamAccess.item);
            pManager.AddColourParameter("颜色", "C", "Custom colour", GH_ParamAccess.item);
            // The default of 0 turns labels off; only heights above 0 create them.
            pManager.AddNumberParameter("字高", "H", "Text height", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("计算", "Run", "True = Run", GH_ParamAccess.item, true);
            pManager[0].Optional = true;///所有可选项
            pManager[1].Optional = true;///所有可选项
            pManager[2].Optional = true;///所有可选项
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {


            // Clears the box at the start of each solution, so geometry removed since the last run
            // no longer widens it.
            if (DA.Iteration == 0)
                clippingBox = BoundingBox.Empty;

            GH_Structure<IGH_GeometricGoo> previewOverride = new GH_Structure<IGH_GeometricGoo>();
            Rhino.DocObjects.Material materialOverride = null;
            Color colourOverride = Color.Empty;
            double textHeight = double.NaN;
            bool bRun = false;

            DA.GetDataTree<IGH_GeometricGoo>(0, out previewOverride);
            DA.GetData<Rhino.DocObjects.Material>(1, ref materialOverride);
            DA.GetData<Color>(2, ref colourOverride);
            // Text height and Run have defaults, so these early returns happen only when no value
            // can be read, for example from a wired but empty input.
            if (!DA.GetData<double>(3, ref textHeight)) { return; }
            if (!DA.GetData<bool>(4, ref bRun)) { return; }

            // A wired colour replaces the wire colour field; the field keeps that colour in later
            // solutions even after the input is disconnected.
            if (colourOverride != Color.Empty)
                wireColour = colourOverride;
            // With both a colour and a material, the colour overrides the material's diffuse and
            // reflection colours before it is wrapped for shaded display.
            if (colourOverride != Color.Empty && (object)materialOverride != null)
            {
                materialOverride.DiffuseColor = colourOverride;
                materialOverride.ReflectionColor = colourOverride;
            }
            // Empty geometry or Run set to false clears every list and the material, so nothing is
            // drawn; wireColour and wireDen keep their previous values.
            if (previewOverride.IsEmpty || bRun == false)
            {

                previewOverrideBrep = new List<Brep>();
                previewOverrideMesh = new List<Mesh>();
                previewOverrideSubD = new List<SubD>();
                previewOverrideText = new List<Text3d>();
                materialOverrideMesh = null;
            }
            else if (!previewOverride.IsEmpty & bRun)
            {
                previewOverrideBrep = new List<Brep>();
                previewOverrideMesh = new List<Mesh>();
                previewOverrideSubD = new List<SubD>();
                previewOverrideText = new List<Text3d>();
                materialOverrideMesh = null;


                List<Brep> bpList = new List<Brep>();
                // Three passes over the tree each collect one family: Brep, box (converted to a
                // Brep) and surface go to bpList, then meshes, then SubDs. Any other goo type,
                // such as curves or points, fails every cast and is ignored.
                foreach (object o in previewOverride)
                {
                    GH_Brep b = o as GH_Brep;
                    if (b != null)
                    {
                        bpList.Add(b.Value);
                        BoundingBox bb = b.Value.GetBoundingBox(false);
                        clippingBox = BoundingBox.Union(clippingBox, bb);

                    }
                    GH_Box bx = o as GH_Box;
                    if (bx != null)
                    {
                        bpList.Add(bx.Value.ToBrep());
                        BoundingBox bb = bx.Boundingbox;
                        clippingBox = BoundingBox.Union(clippingBox, bb);

                    }
                    GH_Surface bp = o as GH_Surface;
                    if (bp != null)
                    {
                        bpList.Add(bp.Value);
                        BoundingBox bb = bp.Boundingbox;
                        clippingBox = BoundingBox.Union(clippingBox, bb);

                    }
                }
                List<Mesh> msList = new List<Mesh>();
                foreach (object o in previewOverride)
                {
                    GH_Mesh m = o as GH_Mesh;
                    if (m != null)
                    {
                        msList.Add(m.Value);
                        BoundingBox bb = m.Value.GetBoundingBox(false);
                        clippingBox = BoundingBox.Union(clippingBox, bb);
                    }
                }
                List<SubD> sbList = new List<SubD>();
                foreach (object o in previewOverride)
                {
                    GH_SubD m = o as GH_SubD;
                    if (m != null)
                    {
                        sbList.Add(m.Value);
                        BoundingBox bb = m.Value.GetBoundingBox(false);
                        clippingBox = BoundingBox.Union(clippingBox, bb);
                    }
                }


                // When the tree held only unsupported types, this return leaves the lists cleared
                // above, so nothing is drawn.
                if (msList.Count == 0 && bpList.Count == 0 && sbList.Count == 0)
                {
                    return;
                }
                else
                {
                    previewOverrideBrep = bpList;
                    previewOverrideMesh = msList;
                    previewOverrideSubD = sbList;

                    // A material switches drawing to shaded mode; without one, DrawViewportMeshes
                    // draws wires instead.
                    if ((object)materialOverride != null)
                        materialOverrideMesh = new DisplayMaterial(materialOverride);
                    // Later checks overwrite earlier ones: Breps alone give -1, and any mesh or
                    // SubD present gives 1; for example, Breps plus one mesh gives 1, which then
                    // also applies to the Brep wires.
                    if (bpList.Count >= 1)
                        wireDen = -1;
                    if (msList.Count >= 1)
                        wireDen = 1;
                    if (sbList.Count >= 1)
                        wireDen = 1;

                    // Each type's list is numbered from 0 separately, so a Brep and a mesh can
                    // both be labelled "0"; each label is placed at the centre of its object's
                    // bounding box.
                    if (textHeight > 0)
                    {
                        List<Text3d> textList = new List<Text3d>();
                        for (int i = 0; i < bpList.Count; i++)
                        {
                            Text3d text3d = new Text3d(i.ToString());
                            BoundingBox bb = bpList[i].GetBoundingBox(false);
                            text3d.TextPlane = new Plane(bb.Center, Vector3d.ZAxis);
                            text3d.Height = textHeight;
                            textList.Add(text3d);
                        }
                        for (int i = 0; i < msList.Count; i++)
                        {
                            Text3d text3d = new Text3d(i.ToString());
                            BoundingBox bb = msList[i].GetBoundingBox(false);
                            text3d.TextPlane = new Plane(bb.Center, Vector3d.ZAxis);
                            text3d.Height = textHeight;
                            textList.Add(text3d);
                        }
                        for (int i = 0; i < sbList.Count; i++)
                        {
                            Text3d text3d = new Text3d(i.ToString());
                            BoundingBox bb = sbList[i].GetBoundingBox(false);
                            text3d.TextPlane = new Plane(bb.Center, Vector3d.ZAxis);
                            text3d.Height = textHeight;
                            textList.Add(text3d);
                        }
                        previewOverrideText = textList;
                    }
                }

            }
        }

        /// <summary>
        /// Reported to the viewport so its clipping planes include everything this component draws.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                return clippingBox;
            }
        }

        /// <summary>
        /// Draws nothing while the component is locked. Without a material, every list is drawn as
        /// wires in wireColour at wireDen; with one, every list is drawn shaded. Labels are drawn
        /// in both cases.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (Locked) return;
            if (previewOverrideBrep != null && (object)materialOverrideMesh == null)
            {
                foreach (Brep b in previewOverrideBrep)
                    args.Display.DrawBrepWires(b, wireColour, wireDen);
            }
            if (previewOverrideMesh != null && (object)materialOverrideMesh == null)
            {
                foreach (Mesh m in previewOverrideMesh)
                    args.Display.DrawMeshWires(m, wireColour, wireDen);
            }
            if (previewOverrideSubD != null && (object)materialOverrideMesh == null)
            {
                foreach (SubD m in previewOverrideSubD)
                    args.Display.DrawSubDWires(m, wireColour, wireDen);
            }

            if (previewOverrideBrep != null && (object)materialOverrideMesh != null)
            {
                foreach (Brep b in previewOverrideBrep)
                    args.Display.DrawBrepShaded(b, materialOverrideMesh);
            }
            if (previewOverrideMesh != null && (object)materialOverrideMesh != null)
            {
                foreach (Mesh m in previewOverrideMesh)
                    args.Display.DrawMeshShaded(m, materialOverrideMesh);
            }
            if (previewOverrideSubD != null && (object)materialOverrideMesh != null)
            {
                foreach (SubD m in previewOverrideSubD)
                    args.Display.DrawSubDShaded(m, materialOverrideMesh);
            }
            if (previewOverrideText != null)
            {
                foreach (Text3d m in previewOverrideText)
                {
                    // Labels are screen-space 2D text in black at the plane origin, with the
                    // height converted to an integer size; for example, H = 12.6 gives 13.
                    args.Display.Draw2dText(m.Text, System.Drawing.Color.Black, m.TextPlane.Origin, false, Convert.ToInt32(m.Height));
                }
            }
        }
        /// <summary>
        /// Written by SolveInstance and read by DrawViewportMeshes; each solve assigns new lists
        /// rather than clearing these in place.
        /// </summary>
        private List<Brep> previewOverrideBrep = new List<Brep>();
        private List<Mesh> previewOverrideMesh = new List<Mesh>();
        private List<SubD> previewOverrideSubD = new List<SubD>();

        private List<Text3d> previewOverrideText = new List<Text3d>();
        private DisplayMaterial materialOverrideMesh = null;
        /// <summary>
        /// Reddish default wire colour, used until a colour is wired in.
        /// </summary>
        private Color wireColour = Color.FromArgb(200, 96, 96);
        /// <summary>
        /// Set by SolveInstance from the geometry types present; 0 only until the first non-empty
        /// solution.
        /// </summary>
        private int wireDen = 0;

        protected override System.Drawing.Bitmap Icon => RENRITIA.Properties.Resources.DisplayGeometryIcon;
        public override Guid ComponentGuid => new Guid("b0d4903a-cfab-490b-89da-ee6a8af45f8c");
    }
}
