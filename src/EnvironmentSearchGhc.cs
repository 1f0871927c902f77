/*
 * Finds .renv files under a folder by name pattern, loads each one as a render environment and
 * outputs their names and the loaded objects. It can also add each one to the active Rhino
 * document. A right-click menu item can create and wire a Boolean toggle for the add input and
 * then re-run the solution. When no folder is given, the search starts in Rhino 7's Localization
 * folder under the user's application data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class EnvironmentSearchGhc : GH_Component
    {

        public EnvironmentSearchGhc()
          : base("环境筛选", "EnvSearch",
            "Find .renv from a path.", "RENRITIA", "渲染")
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
            // When the add input has no source, a toggle named after it is created with the
            // input's stored value (false unless changed). It is placed 140 pixels left of and 11
            // above the input's pivot, added to the document and connected. A recompute follows
            // either way. Branches[0][0] relies on that persistent value existing.
            item1.Click += delegate (object o, EventArgs e)
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var booleanParam = Params.Input[2];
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
            pManager.AddTextParameter("文件夹", "P", "The path of environment folder", GH_ParamAccess.item);
            pManager.AddTextParameter("关键词", "K", "Key word for searching", GH_ParamAccess.item);
            pManager.AddBooleanParameter("添加", "A", "添加到犀牛文件 Add RenderEnvironment to RhinoDoc", GH_ParamAccess.item, false);
            pManager[1].Optional = true;

        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("N", "N", "RenderEnvironment.Filename", GH_ParamAccess.list);
            pManager.AddGenericParameter("E", "E", "Rhino.Render.RenderEnvironment", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {       
            string source=null;
            string key = null;
            bool add=false;
            DA.GetData(0, ref source);
            DA.GetData(1, ref key);
            // Only the add flag must be present for the solve to go on; a missing folder falls
            // back to the default below, and a missing keyword matches everything.
            if (!DA.GetData(2, ref add)) return;
            if (source == null)
                 source = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\7.0\Localization\";
            if (!System.IO.Directory.Exists(source))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The environment folder is not found");
                return;
            }

            // Wildcards wrap the keyword so it matches anywhere in the file name: the key "Studio"
            // becomes the pattern "*Studio*.renv", and no key gives "*.renv".
            if(key==null) //获取所有.renv文件名
                key = "*";
            else
                key= "*" + key + "*"; 
            // Subfolders are searched too, so the same file name can appear more than once in the
            // outputs.
            string[] filenames = System.IO.Directory.GetFiles(source, key+".renv", System.IO.SearchOption.AllDirectories); //找到所有以 /name.renv 结尾的文件
            if(filenames.Length==0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "The environment is not found.");
            }
            List<Rhino.Render.RenderEnvironment> envlist = new List<Rhino.Render.RenderEnvironment>();
            List<String> namelist = new List<string>();
            for (int i = 0; i < filenames.Length; i++)
                {               
                    // The loaded content is cast straight to RenderEnvironment. The name output
                    // uses the content's Name plus ".renv", which need not match the file name on
                    // disk.
                    Rhino.Render.RenderEnvironment renv =(Rhino.Render.RenderEnvironment)Rhino.Render.RenderContent.LoadFromFile(filenames[i]);  
                    envlist.Add(renv);
                    namelist.Add(renv.Name + ".renv");
                // Adding happens on every solve while the flag is true, once for each file found.
                if (add)
                    Rhino.RhinoDoc.ActiveDoc.RenderEnvironments.Add(renv);  
                }
            DA.SetDataList(0, namelist);
            DA.SetDataList(1, envlist);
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
            get { return new Guid("201b919c-b5ba-4c2d-8e31-766be922d70c"); }
        }
    }
    
}
