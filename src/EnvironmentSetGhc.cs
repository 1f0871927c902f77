/*
 * Sets the active Rhino document's current render environment from component inputs, or restores
 * the default Studio environment when setting is off. The environment this component last added to
 * the document's environment table is kept in a field, so the next set replaces it. The optional
 * lighting and reflection inputs override those two channels only when they are supplied. A
 * right-click menu item creates and wires a toggle for the set input and re-runs the solution.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class EnvironmentSetGhc : GH_Component
    {

        /// <summary>
        /// The last environment this instance added to the table; it lasts only as long as the
        /// component object.
        /// </summary>
        private Rhino.Render.RenderEnvironment m_added;

        public EnvironmentSetGhc()
          : base("环境更换", "EnvSet",
            "Add and set a RenderEnvironment", "RENRITIA", "渲染")
        { }



        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }


        //右键菜单
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {

            System.Windows.Forms.ToolStripMenuItem item1 = new System.Windows.Forms.ToolStripMenuItem();
            item1.Text = "自动展开电池";
            // For input 3 (set), when it has no source, this creates a toggle named after it and
            // seeded with its stored default. The toggle is placed 140 pixels left and 11 up of
            // the input's pivot and wired in, then the solution is recomputed.
            item1.Click += delegate (object o, EventArgs e)
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var booleanParam = Params.Input[3];
                        var m_toggle = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        m_toggle.CreateAttributes();
                        m_toggle.Name = booleanParam.Name;
                        m_toggle.NickName = booleanParam.Name;
                        var persistentParam = (Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean> )booleanParam;
                        m_toggle.Value = persistentParam.PersistentData.Branches[0][0].Value;
                        m_toggle.Attributes.Pivot = new PointF(booleanParam.Attributes.Pivot.X - 140, booleanParam.Attributes.Pivot.Y - 11);
                        doc.AddObject(m_toggle, false);
                        booleanParam.AddSource(m_toggle);
                    }
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item1);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("全部", "A", "RenderEnvironment for any useage", GH_ParamAccess.item);
            pManager.AddGenericParameter("光线", "L", "RenderEnvironment override lighting environment", GH_ParamAccess.item);
            pManager.AddGenericParameter("反射", "F", "RenderEnvironment override reflection and refraction environment", GH_ParamAccess.item);
            pManager.AddBooleanParameter("设定", "S", "True = Set RenderEnvironment", GH_ParamAccess.item, false);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rhino.Render.RenderEnvironment e1 = null;
            Rhino.Render.RenderEnvironment e2 = null;
            Rhino.Render.RenderEnvironment e3 = null;
            bool s = false;
            // The any-usage environment must be present; lighting and reflection may be absent and
            // then stay null.
            if (!DA.GetData(0, ref e1)) return;
            DA.GetData(1, ref e2);
            DA.GetData(2, ref e3);
            if (!DA.GetData(3, ref s)) return;

            if (s && e1 !=null)
            {
                Rhino.Render.RenderEnvironmentTable table = Rhino.RhinoDoc.ActiveDoc.RenderEnvironments;
                // The entry this component added last time is removed before adding, so repeated
                // setting replaces one custom entry instead of growing the table.
                if (m_added != null)
                    table.Remove(m_added); //remove the last one custom

                // The new environment becomes the remembered one, so the next set removes it
                // before adding its replacement.
                table.Add(e1); //add new custom
                m_added = e1;
                Rhino.RhinoDoc.ActiveDoc.CurrentEnvironment.ForAnyUsage = e1;
                // When lighting or reflection is not supplied, that channel keeps whatever the
                // document had before.
                if (e2 != null)
                    Rhino.RhinoDoc.ActiveDoc.CurrentEnvironment.ForLighting = e2;
                if (e3 != null)
                    Rhino.RhinoDoc.ActiveDoc.CurrentEnvironment.ForReflectionAndRefraction = e3;
            }
            // This branch runs whenever setting is off, so every solve with S false resets the
            // any-usage environment to Studio; the lighting and reflection channels are not
            // touched.
            if (!s || e1 == null)
            {
                // The English default-content Studio file is tried first, and the Chinese
                // localization's equivalent is used when that file is absent; both lie under Rhino
                // 7's folder in application data.
                string envDir =
               Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
               "\\McNeel\\Rhinoceros\\7.0\\Localization\\en-US" +
               "\\Render Content\\Default Content\\Studio.renv";
                // Find and extract the specified .renv file

                if (!System.IO.File.Exists(envDir))
                    envDir =
                   Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                   "\\McNeel\\Rhinoceros\\7.0\\Localization\\zh-CN" +
                   "\\Render Content\\默认渲染内容\\摄影棚.renv"; //语言不同
                var studioEnv = (Rhino.Render.RenderEnvironment)Rhino.Render.RenderContent.LoadFromFile(envDir);
                // The loaded Studio environment replaces any-usage directly; it is not added to
                // the environment table, and m_added keeps its value.
                Rhino.RhinoDoc.ActiveDoc.CurrentEnvironment.ForAnyUsage = studioEnv;
            }
        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("d1d75eab-afb7-4997-aa70-102393a18126"); }
        }
    }
}
