/*
 * A Grasshopper component with two boolean inputs that opens Rhino document property pages by
 * running command scripts. Each solution reads both inputs and runs one script for each input that
 * is true, so a page opens again on every re-solve while its input stays true. The context menu
 * item wires a new boolean toggle into each input that has no source, seeds the toggle with the
 * input's stored value, and then expires the solution so the component re-solves from the new
 * toggles.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using Rhino;

namespace RENRITIA.DMComponent
{
    public class RenderSettingGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the RenderSettingGhc class.
        /// </summary>
        public RenderSettingGhc()
          : base("渲染设置", "RS",
              "Open render setting window",
              "RENRITIA", "渲染")
        { }

        /// <summary>
        /// Septenary exposure puts the component in the seventh group of its panel in the RENRITIA
        /// tab.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            // Add more menu items

            System.Windows.Forms.ToolStripMenuItem thatExtraMenu = new System.Windows.Forms.ToolStripMenuItem();
            thatExtraMenu.Text = "自动展开电池";
            // The handler only adds toggles to inputs with no wire, so clicking again once both
            // are wired adds nothing and only forces a re-solve.
            thatExtraMenu.Click += (object o, EventArgs e) =>
            {

                GH_Document doc = OnPingDocument();

                if (doc != null)
                {
                    if (this.Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param inputPara = Params.Input[0];
                        Grasshopper.Kernel.Special.GH_BooleanToggle toggleParam = new GH_BooleanToggle();
                        toggleParam.CreateAttributes();
                        // The toggle is placed 140 units left of and 11 units above the input
                        // grip, for example an input at (500, 300) gives a toggle at (360, 289).
                        toggleParam.Attributes.Pivot = new System.Drawing.PointF(inputPara.Attributes.Pivot.X - 140, inputPara.Attributes.Pivot.Y - 11);
                        toggleParam.Name = inputPara.Name;
                        toggleParam.NickName = inputPara.Name;
                        Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean> ghp = inputPara as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        // Copying the input's persistent value, false by default, means wiring the
                        // toggle does not change what the component currently receives.
                        toggleParam.Value = ghp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(toggleParam, false, int.MaxValue);
                        // The toggle is added to the document first and only then made the input's
                        // source.
                        inputPara.AddSource(toggleParam);
                    }

                    // Same steps as for input 0, applied to the post effect input.
                    if (this.Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param inputPara = Params.Input[1];
                        Grasshopper.Kernel.Special.GH_BooleanToggle toggleParam = new GH_BooleanToggle();
                        toggleParam.CreateAttributes();
                        toggleParam.Attributes.Pivot = new System.Drawing.PointF(inputPara.Attributes.Pivot.X - 140, inputPara.Attributes.Pivot.Y - 11);
                        toggleParam.Name = inputPara.Name;
                        toggleParam.NickName = inputPara.Name;
                        Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean> ghp = inputPara as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        toggleParam.Value = ghp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(toggleParam, false, int.MaxValue);
                        inputPara.AddSource(toggleParam);
                    }
                }

                // This runs even when no document is found, so the click always triggers a
                // recompute.
                ExpireSolution(true);
            };
            menu.Items.Add(thatExtraMenu);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Both inputs default to false, so placing the component opens no window until an
            // input is set true.
            pManager.AddBooleanParameter("R", "R", "True = Open render setting window", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("P", "P", "True = Open post effect setting window", GH_ParamAccess.item, false);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool isRender = false;
            bool isPost = false;

            // If either input yields no data, neither script runs; with both true, the render page
            // script runs before the post effect one.
            if (!DA.GetData(0, ref isRender)) return;
            if (!DA.GetData(1, ref isPost)) return;

            if (isRender)
            {
                string script = "_DocumentPropertiesPage R _Enter";
                // The second argument echoes the command to the Rhino command line. The page
                // argument comes from the input description: R opens render settings and P opens
                // post effects.
                RhinoApp.RunScript(script, true);
            }
            if (isPost)
            {
                string script = "_DocumentPropertiesPage P _Enter";
                RhinoApp.RunScript(script, true);
            }
        }



        protected override System.Drawing.Bitmap Icon
        {
            get
            {

                return null;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this GUID in saved definitions, so changing
            // it stops existing files from loading this component.
            get { return new Guid("2339B2F6-4A64-4FD1-9B86-A2132A6AA6AC"); }
        }
    }
}
