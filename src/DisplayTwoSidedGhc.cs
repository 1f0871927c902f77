using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using RENRITIA.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.GUI.Gradient;
using RENRITIA.DMComponent;
using Rhino.Geometry.Collections;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Previews each brep, box, surface, mesh and SubD in the "G" tree with one flat colour on the
    /// front face, another on the back face and a third for the wireframe. It has no outputs and
    /// exists only for its viewport drawing.
    /// </summary>
    public class DisplayTwoSidedGhc : GH_Component
    {
        #region component essentials

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            // Adds and connects default sources only to inputs that have no wire, so running it
            // again never duplicates or replaces an existing source. The indexes 2 to 5 must
            // follow the registration order in RegisterInputParams.
            item.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = base.OnPingDocument();
                if (doc != null)
                {

                    if (base.Params.Input[2].SourceCount == 0)
                    {
                        var pf = base.Params.Input[2];
                        var sw = new GH_ColourSwatch();
                        sw.CreateAttributes();
                        // Places the new swatch 100 units left of and 10 above the input's pivot,
                        // so it sits just to the left of the component.
                        sw.Attributes.Pivot = new PointF(pf.Attributes.Pivot.X - 100, pf.Attributes.Pivot.Y - 10);
                        sw.Name = "F";
                        sw.NickName = "F";
                        // These swatch colours match the parameter defaults, so wiring them in
                        // leaves the preview unchanged.
                        sw.SwatchColour = Color.FromArgb(225, 225, 0);
                        doc.AddObject(sw, false);
                        pf.AddSource(sw);
                    }
                    if (base.Params.Input[3].SourceCount == 0)
                    {
                        var pf = base.Params.Input[3];
                        var sw = new GH_ColourSwatch();
                        sw.CreateAttributes();
                        sw.Attributes.Pivot = new PointF(pf.Attributes.Pivot.X - 100, pf.Attributes.Pivot.Y - 10);
                        sw.Name = "B";
                        sw.NickName = "B";
                        sw.SwatchColour = Color.FromArgb(128, 8, 139);
                        doc.AddObject(sw, false);
                        pf.AddSource(sw);
                    }
                    if (base.Params.Input[4].SourceCount == 0)
                    {
                        var pf = base.Params.Input[4];
                        var sw = new GH_ColourSwatch();
                        sw.CreateAttributes();
                        sw.Attributes.Pivot = new PointF(pf.Attributes.Pivot.X - 100, pf.Attributes.Pivot.Y - 10);
                        sw.Name = "W";
                        sw.NickName = "W";
                        sw.SwatchColour = Color.FromArgb(200, 96, 96);
                        doc.AddObject(sw, false);
                        pf.AddSource(sw);
                    }
                    if (base.Params.Input[5].SourceCount == 0)
                    {
                        var pf = base.Params.Input[5];
                        var bt = new GH_BooleanToggle();
                        bt.CreateAttributes();
                        bt.Name = "";
                        bt.NickName = "";
                        // Starts the toggle at the input's current persistent value, which is true
                        // by default. This read assumes branch 0 holds at least one item, which
                        // the registered default provides.
                        bt.Value = ((pf as GH_PersistentParam<GH_Boolean>).PersistentData.Branches[0][0]).Value;
                        bt.Attributes.Pivot = new PointF(pf.Attributes.Pivot.X - 100, pf.Attributes.Pivot.Y - 11);
                        doc.AddObject(bt, false);
                        pf.AddSource(bt);
                    }
                    // Re-solves so that the newly connected sources feed into the preview right
                    // away.
                    base.ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        #endregion

        // Members
        private int wireframe;
        /// <summary>
        /// Empty until geometry is found. Because of the reset in SolveInstance, it only grows
        /// within a single solution.
        /// </summary>
        private BoundingBox clippingBox = BoundingBox.Empty;
        private List<Brep> previewOverrideBrep = new List<Brep>();
        private List<Mesh> previewOverrideMesh = new List<Mesh>();
        private List<SubD> previewOverrideSubD = new List<SubD>();
        /// <summary>
        /// Stays null until the first successful solve, so DrawViewportMeshes draws nothing before
        /// then.
        /// </summary>
        private DisplayMaterial materialOverrideMesh = null;     
        private Color colourWireframe = Color.Empty;
        /// <summary>
        /// Initializes a new instance of the DisplayTwoSidedGhc class.
        /// </summary>
        public DisplayTwoSidedGhc()
          : base("显示两面", "Dis2Sided",
              "Front and back in different colours",
              "RENRITIA", "显示")
        {

        }



        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The components will preview anything connected here
            pManager.AddGenericParameter("物体", "G", "Geometry to display.", GH_ParamAccess.tree);
            // int default 1
            pManager.AddIntegerParameter("密度", "D", "-1 = no internal, 0 = default internal, >0 = custom high density.", GH_ParamAccess.item, 1);
            pManager.AddColourParameter("正面", "CF", "Front colour", GH_ParamAccess.item, Color.FromArgb(225, 225, 0));
            pManager.AddColourParameter("背面", "CB", "Back colour.", GH_ParamAccess.item, Color.FromArgb(128, 8, 139));
            pManager.AddColourParameter("线框", "CW", "Wireframe colour.", GH_ParamAccess.item, Color.FromArgb(200, 96, 96));
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            pManager[0].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {


        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // To avoid clogging up the preview pipelines, we reset the geometry bounding box
            // at the beginning of the first Solve cycle.
            if (DA.Iteration == 0) clippingBox = BoundingBox.Empty;
            // The geometry is read as a tree so every item is handled in one pass, across all
            // branches.
            GH_Structure<IGH_Goo> inputDA = new GH_Structure<IGH_Goo>();
            int densityInput = 0;
            Color front = Color.Empty, back = Color.Empty, colourWire = Color.Empty;
            bool run = false;
            // Extract input
            DA.GetDataTree(0, out inputDA);
            DA.GetData(1, ref densityInput);
            if (DA.GetData(2, ref front))
            {
                if (front.IsEmpty)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input Colour is not a Color.");
                    return;
                }
            }
            if (DA.GetData(3, ref back))
            {
                if (back.IsEmpty)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input Colour is not a Color.");
                    return;
                }
            }
            if (DA.GetData(4, ref colourWire))
            {
                if (back.IsEmpty)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input Colour is not a Color.");
                    return;
                }
            }
            // If the run flag can't be read, the method returns before the caches are touched, so
            // the previous preview stays visible.
            if (!DA.GetData(5, ref run)) return;

            // Clear caches
            if (inputDA.IsEmpty || !run)
            {
                // Replacing the lists here means switching run off or disconnecting the geometry
                // clears the preview on the next redraw.
                this.previewOverrideBrep = new List<Brep>();
                this.previewOverrideMesh = new List<Mesh>();
                this.previewOverrideSubD = new List<SubD>();
            }
            else if (!inputDA.IsEmpty & run)
            {
                this.previewOverrideBrep = new List<Brep>();
                this.previewOverrideMesh = new List<Mesh>();
                this.previewOverrideSubD = new List<SubD>();
                // Check the input is of the correct type. Here we're expecting the input to be
                // a Brep, a Box, a Surface, a Mesh, or a SubD. Boxes are turned into Breps.

                List<Brep> previewOverrideBrep = new List<Brep>();
                // Enumerating the structure yields every item in every branch, flattened. The type
                // tests below are not exclusive, so each item lands in whichever lists match its
                // type.
                foreach (object obj in inputDA)
                {
                    var brep = obj as GH_Brep;
                    if (brep != null)
                    {
                        previewOverrideBrep.Add(brep.Value);
                        // Update the bounding box.
                        BoundingBox brepBoundingBox = brep.Value.GetBoundingBox(false);
                        clippingBox = BoundingBox.Union(clippingBox, brepBoundingBox);
                    }

                    var box = obj as GH_Box;
                    if (box != null)
                    {
                        // A box has no shaded or wire draw call of its own, so it is converted to
                        // a Brep and drawn with the Breps.
                        previewOverrideBrep.Add(box.Value.ToBrep());
                        // Update the bounding box.
                        BoundingBox boxBoundingBox = box.Boundingbox;
                        clippingBox = BoundingBox.Union(clippingBox, boxBoundingBox);
                    }

                    var surface = obj as GH_Surface;
                    if (surface != null)
                    {
                        // GH_Surface wraps its surface as a Brep, so surfaces join the Brep list
                        // without conversion.
                        previewOverrideBrep.Add(surface.Value);
                        // Update the bounding box.
                        BoundingBox surfaceBoundingBox = surface.Boundingbox;
                        clippingBox = BoundingBox.Union(clippingBox, surfaceBoundingBox);
                    }
                }

                // geo type: Mesh
                List<Mesh> previewOverrideMesh = new List<Mesh>();
                foreach (object obj in inputDA)
                {
                    var mesh = obj as GH_Mesh;
                    if (mesh != null)
                    {
                        previewOverrideMesh.Add(mesh.Value);
                        // Update the bounding box.
                        BoundingBox meshBoundingBox = mesh.Value.GetBoundingBox(false);
                        clippingBox = BoundingBox.Union(clippingBox, meshBoundingBox);
                    }
                }

                // geo type: SubD
                List<SubD> previewOverrideSubD = new List<SubD>();
                foreach (object obj in inputDA)
                {
                    var subD = obj as GH_SubD;
                    if (subD != null)
                    {
                        previewOverrideSubD.Add(subD.Value);
                        // Update the bounding box.
                        BoundingBox subdBoundingBox = subD.Value.GetBoundingBox(false);
                        clippingBox = BoundingBox.Union(clippingBox, subdBoundingBox);
                    }
                }
                // When no item matches a supported type, the method returns with the caches
                // already emptied. The material, wire colour and density then keep their values
                // from the last successful solve.
                if (previewOverrideMesh.Count == 0 & previewOverrideBrep.Count == 0 & previewOverrideSubD.Count == 0) return;
                this.previewOverrideBrep = previewOverrideBrep;
                this.previewOverrideMesh = previewOverrideMesh;
                this.previewOverrideSubD = previewOverrideSubD;

                // pass material setting & wireframe
                DisplayMaterial materialOverrideMesh = new DisplayMaterial(Color.Black);
                materialOverrideMesh.IsTwoSided = true;
                materialOverrideMesh.BackDiffuse = Color.Black;
                materialOverrideMesh.Emission = front;
                materialOverrideMesh.BackEmission = back;
                this.materialOverrideMesh = materialOverrideMesh;

                this.colourWireframe = colourWire;
                // This value is passed straight to the Brep wire-drawing call as its density
                // argument. Per the input's description, -1 means no internal wires, 0 means
                // default internal wires and a value above 0 means a custom higher density.
                this.wireframe = densityInput;
            }
        }
        /// <summary>
        /// This is used by the Viewport to provide an accurate bounding box for proper zoom extents.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                // Returns the union of all geometry found in the last solve, which zoom extents
                // use. It stays empty when nothing has been collected.
                return clippingBox;
            }
        }

        /// <summary>
        /// Called before the standard preview, allows you to do custom preview rendering.
        /// </summary>
        /// <param name="args"></param>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Don't preview if the component itself is disabled.
            if (Locked) return;

            // For Brep Geometry
            if (previewOverrideBrep != null && materialOverrideMesh != null)
            {
                foreach (Brep geo in previewOverrideBrep)
                {
                    args.Display.DrawBrepShaded(geo, materialOverrideMesh);
                    // Wires are drawn after the shaded pass for each object. Only Brep wires take
                    // the density value; mesh and SubD wires use the default curve thickness.
                    args.Display.DrawBrepWires(geo,colourWireframe, wireframe);
                }
            }

            // For Mesh Geometry
            if (previewOverrideMesh != null && materialOverrideMesh != null)
            {
                foreach (Mesh geo in previewOverrideMesh)
                {
                    args.Display.DrawMeshShaded(geo, materialOverrideMesh);
                    args.Display.DrawMeshWires(geo,colourWireframe, args.DefaultCurveThickness);
                }
            }

            // For SubD Geometry
            if (previewOverrideSubD != null && materialOverrideMesh != null)
            {
                foreach (SubD geo in previewOverrideSubD)
                {
                    args.Display.DrawSubDShaded(geo, materialOverrideMesh);
                    args.Display.DrawSubDWires(geo,colourWireframe, args.DefaultCurveThickness);
                }
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.DisplayTwoSidedIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1063ff69-578d-43a6-956a-b46691ed74f8"); }
        }

    }
}
