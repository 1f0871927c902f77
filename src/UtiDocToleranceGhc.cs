/*
 * Reads and optionally changes the active Rhino document's model tolerances, and can build helper
 * objects around itself on the canvas. SolveInstance writes each tolerance input that received a
 * value, but only when the boolean input is true, then outputs the document's four current
 * tolerances. A context-menu item wires a button into the boolean input if nothing feeds it, then
 * calls SetGhc to put a panel beside each output. The four panel lists persist between menu
 * clicks, so a panel the user deleted can be placed again instead of a second one being made.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    ///  <summary>
    ///  Provides an easy public setter toleranrance setting for user in grasshopper.
    ///  </summary>
    public class UtiDocToleranceGhc : GH_Component
    {
        /// <summary>
        /// Each list holds at most one panel, for the output with the same index. SetGhc adds to a
        /// list only while it is empty, so element 0 is always the panel remembered for that
        /// output.
        /// </summary>
        List<GH_Panel> panel0Exist = new List<GH_Panel>();
        List<GH_Panel> panel1Exist = new List<GH_Panel>();
        List<GH_Panel> panel2Exist = new List<GH_Panel>();
        List<GH_Panel> panel3Exist = new List<GH_Panel>();

        public UtiDocToleranceGhc() : base("文件精度设定", "DocTolSet", "Set Rhino.RhinoDoc.ActiveDoc tolerances", "RENRITIA", "实用工具")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Gives each of the four outputs its own panel, handling outputs 0 to 3 in turn with the
        /// same two cases. A remembered panel that is no longer in the document is placed and wired
        /// again. With nothing remembered, a new panel is built and stored. A remembered panel
        /// still on the canvas is left alone, so repeated clicks don't stack panels.
        /// </summary>
        void SetGhc()
        {
            // FindObject looks the panel up by its instance id. Null means it was removed from the
            // canvas, so the same panel object is re-added rather than a new one created.
            if (panel0Exist.Count > 0)
                if (this.OnPingDocument().FindObject<GH_Panel>(panel0Exist[0].InstanceGuid, false) == null)
                {
                    panel0Exist[0].Name = Params.Output[0].Name;
                    panel0Exist[0].NickName = Params.Output[0].Name;
                    panel0Exist[0].Properties.DrawPaths = false;
                    // The panel sits 50 units right of and 18 units above the output's pivot. For
                    // an output pivot at (300, 120) it goes to (350, 102).
                    panel0Exist[0].Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 50, Params.Output[0].Attributes.Pivot.Y - 18);
                    panel0Exist[0].Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                    this.ExpireSolution(true);
                    // The panel is added to the document before AddSource wires it to the output.
                    // Passing int.MaxValue as the index appends it after the existing objects.
                    this.OnPingDocument().AddObject(panel0Exist[0], false, int.MaxValue);
                    panel0Exist[0].AddSource(Params.Output[0]);

                    // With full names shown on the canvas, the nickname is set to the name again,
                    // so the panel shows the output's full name.
                    if (CentralSettings.CanvasFullNames)
                    {
                        panel0Exist[0].NickName = panel0Exist[0].Name;
                    }

                    this.ExpireSolution(true);
                }
            // Runs only while nothing is remembered for output 0, normally on the first click.
            // After that, the branch above handles a deleted panel.
            if (panel0Exist.Count == 0)
            {
                GH_Panel p0 = new GH_Panel();
                // CreateAttributes must run before Pivot and Bounds are set, because it is what
                // creates the Attributes object those lines write to.
                p0.CreateAttributes();

                p0.Name = Params.Output[0].Name;
                p0.NickName = Params.Output[0].Name;
                p0.Properties.DrawPaths = false;
                p0.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 50, Params.Output[0].Attributes.Pivot.Y - 18);
                p0.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                this.ExpireSolution(true);
                this.ExpireSolution(true);

                this.OnPingDocument().AddObject(p0, false, int.MaxValue);
                p0.AddSource(Params.Output[0]);

                if (CentralSettings.CanvasFullNames)
                {
                    p0.NickName = p0.Name;
                }

                this.ExpireSolution(true);
                // Storing the panel here lets later calls find it by its instance id and avoid
                // making a duplicate.
                panel0Exist.Add(p0);
            }
            // Same re-add step as for output 0, using output 1 and the same 50 and 18 unit
            // offsets.
            if (panel1Exist.Count > 0)
                if (this.OnPingDocument().FindObject<GH_Panel>(panel1Exist[0].InstanceGuid, false) == null)
                {
                    panel1Exist[0].Name = Params.Output[1].Name;
                    panel1Exist[0].NickName = Params.Output[1].Name;
                    panel1Exist[0].Properties.DrawPaths = false;
                    panel1Exist[0].Attributes.Pivot = new PointF(Params.Output[1].Attributes.Pivot.X + 50, Params.Output[1].Attributes.Pivot.Y - 18);
                    panel1Exist[0].Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                    this.ExpireSolution(true);
                    this.OnPingDocument().AddObject(panel1Exist[0], false, int.MaxValue);
                    panel1Exist[0].AddSource(Params.Output[1]);

                    if (CentralSettings.CanvasFullNames)
                    {
                        panel1Exist[0].NickName = panel1Exist[0].Name;
                    }

                    this.ExpireSolution(true);
                }
            // Same creation step as for output 0, for output 1.
            if (panel1Exist.Count == 0)
            {
                GH_Panel p1 = new GH_Panel();
                p1.CreateAttributes();

                p1.Name = Params.Output[1].Name;
                p1.NickName = Params.Output[1].Name;
                p1.Properties.DrawPaths = false;
                p1.Attributes.Pivot = new PointF(Params.Output[1].Attributes.Pivot.X + 50, Params.Output[1].Attributes.Pivot.Y - 18);
                p1.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                this.ExpireSolution(true);
                this.ExpireSolution(true);

                this.OnPingDocument().AddObject(p1, false, int.MaxValue);
                p1.AddSource(Params.Output[1]);
                if (CentralSettings.CanvasFullNames)
                {
                    p1.NickName = p1.Name;
                }

                this.ExpireSolution(true);
                panel1Exist.Add(p1);
            }
            // Re-add step for output 2, identical apart from the output index.
            if (panel2Exist.Count > 0)
                if (this.OnPingDocument().FindObject<GH_Panel>(panel2Exist[0].InstanceGuid, false) == null)
                {
                    panel2Exist[0].Name = Params.Output[2].Name;
                    panel2Exist[0].NickName = Params.Output[2].Name;
                    panel2Exist[0].Properties.DrawPaths = false;
                    panel2Exist[0].Attributes.Pivot = new PointF(Params.Output[2].Attributes.Pivot.X + 50, Params.Output[2].Attributes.Pivot.Y - 18);
                    panel2Exist[0].Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                    this.ExpireSolution(true);
                    this.OnPingDocument().AddObject(panel2Exist[0], false, int.MaxValue);
                    panel2Exist[0].AddSource(Params.Output[2]);

                    if (CentralSettings.CanvasFullNames)
                    {
                        panel2Exist[0].NickName = panel2Exist[0].Name;
                    }

                    this.ExpireSolution(true);
                }
            if (panel2Exist.Count == 0)
            {
                GH_Panel p2 = new GH_Panel();
                p2.CreateAttributes();

                p2.Name = Params.Output[2].Name;
                p2.NickName = Params.Output[2].Name;
                p2.Properties.DrawPaths = false;
                p2.Attributes.Pivot = new PointF(Params.Output[2].Attributes.Pivot.X + 50, Params.Output[2].Attributes.Pivot.Y - 18);
                p2.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                this.ExpireSolution(true);
                this.ExpireSolution(true);

                this.OnPingDocument().AddObject(p2, false, int.MaxValue);
                p2.AddSource(Params.Output[2]);
                if (CentralSettings.CanvasFullNames)
                {
                    p2.NickName = p2.Name;
                }

                this.ExpireSolution(true);
                panel2Exist.Add(p2);
            }
            // Re-add step for output 3, the last of the four outputs.
            if (panel3Exist.Count > 0)
                if (this.OnPingDocument().FindObject<GH_Panel>(panel3Exist[0].InstanceGuid, false) == null)
                {
                    panel3Exist[0].Name = Params.Output[3].Name;
                    panel3Exist[0].NickName = Params.Output[3].Name;
                    panel3Exist[0].Properties.DrawPaths = false;
                    panel3Exist[0].Attributes.Pivot = new PointF(Params.Output[3].Attributes.Pivot.X + 50, Params.Output[3].Attributes.Pivot.Y - 18);
                    panel3Exist[0].Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                    this.ExpireSolution(true);
                    this.OnPingDocument().AddObject(panel3Exist[0], false, int.MaxValue);
                    panel3Exist[0].AddSource(Params.Output[3]);

                    if (CentralSettings.CanvasFullNames)
                    {
                        panel3Exist[0].NickName = panel3Exist[0].Name;
                    }

                    this.ExpireSolution(true);
                }
            if (panel3Exist.Count == 0)
            {
                GH_Panel p3 = new GH_Panel();
                p3.CreateAttributes();

                p3.Name = Params.Output[3].Name;
                p3.NickName = Params.Output[3].Name;
                p3.Properties.DrawPaths = false;
                p3.Attributes.Pivot = new PointF(Params.Output[3].Attributes.Pivot.X + 50, Params.Output[3].Attributes.Pivot.Y - 18);
                p3.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                this.ExpireSolution(true);
                this.ExpireSolution(true);

                this.OnPingDocument().AddObject(p3, false, int.MaxValue);
                p3.AddSource(Params.Output[3]);

                if (CentralSettings.CanvasFullNames)
                {
                    p3.NickName = p3.Name;
                }

                this.ExpireSolution(true);
                panel3Exist.Add(p3);
            }
        }

        /// <summary>
        /// Adds additional menu entries to the component's context menu. Base implementation does nothing.
        /// </summary>
        /// <param name="menu"></param>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // Menu entry that builds the helper button and panels on demand; nothing is created
            // until it is clicked.
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object sender, EventArgs e)
            {
                var doc = OnPingDocument();
                // Nothing happens when the component isn't in a document, since both the button
                // and the panels need one to be added to.
                if (doc != null)
                {
                    // A button is wired to the apply input only when that input has no source, so
                    // an existing toggle or button is kept.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var p4 = Params.Input[4];
                        GH_ButtonObject b4 = new GH_ButtonObject();
                        b4.CreateAttributes();
                        // Places the button 140 units left of and 11 units above the apply input's
                        // pivot.
                        b4.Attributes.Pivot = new PointF(p4.Attributes.Pivot.X - 140, p4.Attributes.Pivot.Y - (float)11);
                        b4.Name = p4.Name;
                        b4.NickName = p4.Name;
                        doc.AddObject(b4, false, int.MaxValue);
                        // A Grasshopper button outputs true while pressed, so clicking it applies
                        // the entered tolerances once, without leaving them applied on every
                        // recompute.
                        p4.AddSource(b4);
                    }
                    // SetGhc adds or restores the output panels, and the component is then
                    // recomputed so they fill with values.
                    SetGhc();
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }

        // 定义组件的输入项
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("绝对精度", "Td", "ActiveDoc absolute tolerance", GH_ParamAccess.item);
            pManager.AddNumberParameter("相对精度", "Tdr", "ActiveDoc relative tolerance", GH_ParamAccess.item);
            pManager.AddNumberParameter("角度精度弧度", "Ta", "ActiveDoc angle tolerance Radians", GH_ParamAccess.item);
            pManager.AddNumberParameter("角度精度度数", "Tad", "ActiveDoc angle tolerance Degrees", GH_ParamAccess.item);
            pManager.AddBooleanParameter("应用", "S", "Ture = Set.", GH_ParamAccess.item, false);
            // Every input is optional. A missing tolerance stays NaN and is left unchanged in the
            // document, and a missing apply input stays false.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("绝对精度", "Td", "ActiveDoc absolute tolerance", GH_ParamAccess.item);
            pManager.AddNumberParameter("相对精度", "Tdr", "ActiveDoc relative tolerance", GH_ParamAccess.item);
            pManager.AddNumberParameter("角度精度弧度", "Ta", "ActiveDoc angle tolerance Radians", GH_ParamAccess.item);
            pManager.AddNumberParameter("角度精度度数", "Tad", "ActiveDoc angle tolerance Degrees", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // NaN marks an input that got no value, because GetData leaves the variable unchanged
            // when it returns false.
            double Td = double.NaN;
            double Tdr = double.NaN;
            double Ta = double.NaN;
            double Tad = double.NaN;
            bool set = false;

            DA.GetData(0, ref Td);
            DA.GetData(1, ref Tdr);
            DA.GetData(2, ref Ta);
            DA.GetData(3, ref Tad);
            DA.GetData(4, ref set);

            var doc = RhinoDoc.ActiveDoc;

            if (set)
            {
                // double.Equals treats NaN as equal to NaN, unlike ==, so this test skips inputs
                // left at NaN.
                if (!Td.Equals(double.NaN))
                    doc.ModelAbsoluteTolerance = Td;
                if (!Tdr.Equals(double.NaN))
                    doc.ModelRelativeTolerance = Tdr;
                if (!Ta.Equals(double.NaN))
                    doc.ModelAngleToleranceRadians = Ta;
                // Degrees are written after radians, and both set the same angle tolerance, so the
                // degrees value wins when both are given. Ta 0.1 with Tad 1 leaves the document at
                // 1 degree, about 0.01745 radians.
                if (!Tad.Equals(double.NaN))
                    doc.ModelAngleToleranceDegrees = Tad;
            }
            // Outputs are read back from the document rather than taken from the inputs, so they
            // show the current tolerances even when set is false.
            DA.SetData(0, doc.ModelAbsoluteTolerance);
            DA.SetData(1, doc.ModelRelativeTolerance);
            DA.SetData(2, doc.ModelAngleToleranceRadians);
            DA.SetData(3, doc.ModelAngleToleranceDegrees);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("7166EFA0-556A-41FA-B350-B7632368431C");
    }
}
