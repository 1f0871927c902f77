/*
 * Joins breps branch by branch in a Grasshopper data tree and reports for each resulting brep
 * whether it is solid, as text. A context-menu item also lays out helper objects on the canvas:
 * four Brep parameters wired into input B, a panel holding 0.001 when T is unconnected, and a
 * Boolean toggle when R is unconnected. The four brepNExist lists remember the parameter made for
 * each slot, so a later click re-adds that same object if it was deleted instead of creating
 * another. Solving drops empty branches, then either joins each branch or passes the breps through
 * unchanged, depending on Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// 曲面组合
    /// </summary>
    public class SurfaceJoinGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the SurfaceJoinGhc class.
        /// </summary>
        public SurfaceJoinGhc()
          : base("曲面组合", "BFJoin",
              "Join surface",
              "RENRITIA", "曲面")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Each list holds at most one entry: the helper parameter created for that slot, kept
        /// across menu clicks.
        /// </summary>
        List<Param_Brep> brep0Exist = new List<Param_Brep>();
        List<Param_Brep> brep1Exist = new List<Param_Brep>();
        List<Param_Brep> brep2Exist = new List<Param_Brep>();
        List<Param_Brep> brep3Exist = new List<Param_Brep>();
        /// <summary>
        /// The four SetNBrep methods differ only in vertical offset (-60, -40, -20, 0), so the
        /// helpers stack 20 units apart, 100 units left of the target input. Each call places the
        /// parameter, adds it to the document, wires it as a source and re-solves.
        /// </summary>
        void Set0Brep(Param_Brep component, int input)
        {
            component.Attributes.Pivot =
                new System.Drawing.PointF(Params.Input[input].Attributes.Pivot.X - 100,
                Params.Input[input].Attributes.Pivot.Y - 60);
            OnPingDocument().AddObject(component, false);

            Params.Input[input].AddSource(component);
            ExpireSolution(true);
        }
        void Set1Brep(Param_Brep component, int input)
        {
            component.Attributes.Pivot =
                new System.Drawing.PointF(Params.Input[input].Attributes.Pivot.X - 100,
                Params.Input[input].Attributes.Pivot.Y - 40);
            OnPingDocument().AddObject(component, false);

            Params.Input[input].AddSource(component);
            ExpireSolution(true);
        }
        void Set2Brep(Param_Brep component, int input)
        {
            component.Attributes.Pivot =
                new System.Drawing.PointF(Params.Input[input].Attributes.Pivot.X - 100,
                Params.Input[input].Attributes.Pivot.Y - 20);
            OnPingDocument().AddObject(component, false);

            Params.Input[input].AddSource(component);
            ExpireSolution(true);
        }
        void Set3Brep(Param_Brep component, int input)
        {
            component.Attributes.Pivot =
                new System.Drawing.PointF(Params.Input[input].Attributes.Pivot.X - 100,
                Params.Input[input].Attributes.Pivot.Y + 0);
            OnPingDocument().AddObject(component, false);

            Params.Input[input].AddSource(component);
            ExpireSolution(true);
        }
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            // For each slot: if a helper was made before but is no longer in the document, it is
            // re-added and rewired; if none was made yet, a new one is created and remembered. A
            // helper that is still present is left alone.
            item.Click += delegate (object o, EventArgs e)
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    if (brep0Exist.Count > 0)
                        if (doc.FindObject(brep0Exist[0].InstanceGuid, false) == null)
                            Set0Brep(brep0Exist[0], 0);
                    if (brep0Exist.Count == 0)
                    {
                        Param_Brep newParam = new Param_Brep();
                        newParam.CreateAttributes();
                        Set0Brep(newParam, 0);
                        brep0Exist.Add(newParam);
                    }
                    if (brep1Exist.Count > 0)
                        if (doc.FindObject(brep1Exist[0].InstanceGuid, false) == null)
                            Set1Brep(brep1Exist[0], 0);
                    if (brep1Exist.Count == 0)
                    {
                        Param_Brep newParam = new Param_Brep();
                        newParam.CreateAttributes();
                        Set1Brep(newParam, 0);
                        brep1Exist.Add(newParam);
                    }
                    if (brep2Exist.Count > 0)
                        if (doc.FindObject(brep2Exist[0].InstanceGuid, false) == null)
                            Set2Brep(brep2Exist[0], 0);
                    if (brep2Exist.Count == 0)
                    {
                        Param_Brep newParam = new Param_Brep();
                        newParam.CreateAttributes();
                        Set2Brep(newParam, 0);
                        brep2Exist.Add(newParam);
                    }
                    if (brep3Exist.Count > 0)
                        if (doc.FindObject(brep3Exist[0].InstanceGuid, false) == null)
                            Set3Brep(brep3Exist[0], 0);
                    if (brep3Exist.Count == 0)
                    {
                        Param_Brep newParam = new Param_Brep();
                        newParam.CreateAttributes();
                        Set3Brep(newParam, 0);
                        brep3Exist.Add(newParam);
                    }
                    // Only an unconnected T gets a panel; its text 0.001 becomes the tolerance,
                    // placed 140 units left of the input and named after the parameter.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param toleranceParam = Params.Input[1];
                        var panel = new GH_Panel();
                        panel.CreateAttributes();
                        panel.Attributes.Pivot = new System.Drawing.PointF(toleranceParam.Attributes.Pivot.X - 140, toleranceParam.Attributes.Pivot.Y - 19);
                        panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 70, 20);
                        panel.Name = toleranceParam.Name;
                        panel.NickName = toleranceParam.Name;
                        panel.Properties.DrawPaths = false;
                        var toleranceNumber = toleranceParam as GH_PersistentParam<GH_Number>;
                        panel.SetUserText("0.001");
                        doc.AddObject(panel, false);
                        toleranceParam.AddSource(panel);
                    }
                    // Only an unconnected R gets a toggle, starting from the parameter's stored
                    // value, which defaults to true as registered below.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param runParam = Params.Input[2];
                        GH_BooleanToggle runToggle = new GH_BooleanToggle();
                        runToggle.CreateAttributes();
                        runToggle.Name = runParam.Name;
                        runToggle.NickName = runParam.Name;
                        
                        var runBoolean = runParam as GH_PersistentParam<GH_Boolean>;
                        runToggle.Value = ((GH_Boolean)runBoolean.PersistentData.Branches[0][0]).Value;
                        runToggle.Attributes.Pivot = new System.Drawing.PointF(runParam.Attributes.Pivot.X - 140, runParam.Attributes.Pivot.Y - 11);
                        doc.AddObject(runToggle, false);
                        runParam.AddSource(runToggle);
                        // Re-solves so the newly wired panel and toggle take effect.
                        ExpireSolution(true);
                    }
                }
            };
            menu.Items.Add(item);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Flatten mapping, set here as the default, collapses the incoming tree into one
            // branch before solving, so all supplied breps are normally joined together as a
            // single group.
            pManager.AddBrepParameter("曲面", "B", "Brep to join", GH_ParamAccess.tree);
            pManager.AddNumberParameter("精度", "T", "Tolerance", GH_ParamAccess.item);
            // Defaults to true, so joining happens as soon as breps arrive.
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // Only T is optional; a missing B or R ends the solve early.
            pManager[1].Optional = true;
            pManager[0].DataMapping = GH_DataMapping.Flatten;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.tree);
            pManager.AddTextParameter("封闭", "C", "If closed", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            var absoluteTolerance = doc.ModelAbsoluteTolerance;
            var relativeTolerance = doc.ModelRelativeTolerance;
            var radianTolerance = doc.ModelAngleToleranceRadians;

            var breps = new GH_Structure<GH_Brep>();
            double Tolerance = double.NaN;
            bool Run = false;

            if (!DA.GetDataTree(0, out breps)) return;
            DA.GetData(1, ref Tolerance);
            // NaN means T was not supplied, and the document's absolute tolerance is used instead.
            if (double.IsNaN(Tolerance)) Tolerance = absoluteTolerance;
            // This is only a warning; solving continues with the larger tolerance.
            if (Tolerance > relativeTolerance) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "输入精度大于文件相对精度。The input Tolerance > ModelRelativeTolerance.");
            // Tolerances at or below this small positive threshold are rejected, and no output is
            // set.
            if (Tolerance <= 2.3283064365386963E-10)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
            }
            else
            {
                if (!DA.GetData(2, ref Run)) return;
                var newBreps = new GH_Structure<GH_Brep>();
                // Only non-empty branches are copied, with their paths, so empty input branches
                // produce no branch in either output tree.
                for (int i = 0; i < breps.Branches.Count; i++)
                {
                    if (breps.Branches[i].Count == 0)
                        continue;

                    newBreps.AppendRange(breps.Branches[i], breps.Paths[i]);

                }

                GH_Structure<GH_Brep> brepsAfterJoin = new GH_Structure<GH_Brep>();
                GH_Structure<GH_String> resultStrings = new GH_Structure<GH_String>();

                // Without Run, the breps pass through untouched and each still gets its own solid
                // flag, so C lines up item by item with B.
                if (!Run)
                {
                    brepsAfterJoin = newBreps;
                    for (int i = 0; i < newBreps.Branches.Count; i++)
                    {
                        foreach (GH_Brep brep in newBreps.Branches[i])
                        {
                            Brep resultBrep = new Brep();
                            // The goo is converted to a plain Brep so IsSolid can be read.
                            GH_Convert.ToBrep(brep, ref resultBrep, GH_Conversion.Both);
                            resultStrings.Append(new GH_String(resultBrep.IsSolid.ToString()), newBreps.Paths[i]);
                        }
                    }
                }
                if (Run)
                {
                    for (int i = 0; i < newBreps.Branches.Count; i++)
                    {
                        List<Brep> resultBreps = new List<Brep>();
                        foreach (GH_Brep brep in newBreps.Branches[i])
                        {
                            Brep item = new Brep();
                            GH_Convert.ToBrep(brep, ref item, GH_Conversion.Both);
                            resultBreps.Add(item);
                        }
                        // JoinBreps returns one brep per connected group, so a branch can yield
                        // several items. For example, the six faces of a box plus one stray face
                        // give two breps on the same path, flagged "True" and "False".
                        Brep[] joinBreps = Brep.JoinBreps(resultBreps, Tolerance);
                        foreach (var jBrep in joinBreps)
                        {
                            // Joins remaining naked edges within the tolerance in place; its
                            // return value is not used.
                            jBrep.JoinNakedEdges(Tolerance);
                            brepsAfterJoin.Append(new GH_Brep(jBrep), newBreps.Paths[i]);
                            // One flag string is added per joined brep, keeping C aligned item by
                            // item with B under the same path.
                            resultStrings.Append(new GH_String(jBrep.IsSolid.ToString()), newBreps.Paths[i]);
                        }
                    }

                }
                DA.SetDataTree(0, brepsAfterJoin);
                DA.SetDataTree(1, resultStrings);
                // Echoes the Run value so downstream components can follow it.
                DA.SetData(2, Run);
            }
        }

        protected override System.Drawing.Bitmap Icon => RENRITIA.Properties.Resources.SurfaceJoinIcon;

        public override Guid ComponentGuid
        {
            get { return new Guid("5da4224b-ab0e-4bcc-b3fd-04e5415a5928"); }
        }
    }
}
