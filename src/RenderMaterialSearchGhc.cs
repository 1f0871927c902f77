/*
 * Searches a folder for .rmtl render material files whose names contain an optional keyword, loads
 * each one as a RenderMaterial, and outputs names, XML and material objects in matching order. It
 * also outputs the names of the folder's direct subfolders. With no folder given it uses the
 * Rhinoceros 7.0 Localization folder under roaming application data. When A is true, every loaded
 * material is also added to the active Rhino document.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Render.Fields;

using System.Drawing;
using System.Linq;
using System.IO;

namespace RENRITIA.DMComponent {
    public class RenderMaterialSearchGhc : GH_Component {
        public RenderMaterialSearchGhc() : base("渲染材质筛选", "MatFetch", "Fetch .rmtl files from a folder", "RENRITIA", "渲染") {

        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddTextParameter("文件夹", "P", "The path of environment folder", GH_ParamAccess.item);
            pManager.AddTextParameter("关键词", "K", "Key word for searching", GH_ParamAccess.item);
            pManager.AddBooleanParameter("子路径", "S", "True = Search sub folder", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("添加", "A", "添加到犀牛文件 Add RenderEnvironment to RhinoDoc", GH_ParamAccess.item, false);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddTextParameter("子路径", "S", "Sub-folders", GH_ParamAccess.list);
            pManager.AddTextParameter("名字", "N", "RenderMaterial.Name", GH_ParamAccess.list);
            pManager.AddGenericParameter("M", "M", "RenderMaterial.Xml. Use for 'Custom Preview'.", GH_ParamAccess.list);
            pManager.AddGenericParameter("R", "R", "Rhino.Render.RenderMaterial. Use for rhino file", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            string p = null;
            string k = null;
            bool s = false;
            bool a = false;

            // P and K are read without checking the result, so a missing value leaves them null
            // and the defaults below apply.
            DA.GetData(0, ref p);
            DA.GetData(1, ref k);
            if (!DA.GetData(2, ref s)) return;
            if (!DA.GetData(3, ref a)) return;

            if (p == null) p = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\McNeel\\Rhinoceros\\7.0\\Localization\\";
            // A folder that does not exist ends the solve with an error before anything is listed.
            if (!Directory.Exists(p)) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input folder is not found");
                return;
            }
            // Only immediate subfolders are listed here, whatever S is set to.
            string[] s1 = Directory.GetDirectories(p);
            for (int i = 0; i < s1.Length; i++) {
                // Keeps only the text from the last path separator on, so each entry is a folder
                // name with a leading separator.
                s1[i] = s1[i].Remove(0, s1[i].LastIndexOfAny(new[] { '\\', '/' }));
            }

            // The keyword is wrapped in wildcards: K set to wood gives the pattern *wood*.rmtl,
            // while no keyword gives *.rmtl, which matches every material file.
            if (k == null) k = "*";
            else k = "*" + k + "*";

            string[] files = null;
            // S chooses between searching the whole folder tree and the top folder only; exactly
            // one of the two lines runs, so files is always assigned.
            if (s) files = Directory.GetFiles(p, k + ".rmtl", SearchOption.AllDirectories);
            if (!s) files = Directory.GetFiles(p, k + ".rmtl", SearchOption.TopDirectoryOnly);
            // An empty result only warns; the outputs are still set, as empty lists.
            if (files.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The material is not found."); }

            List<string> N = new List<string>();
            List<string> Xml = new List<string>();
            List<RenderMaterial> RC = new List<RenderMaterial>();
            for (int i = 0; i < files.Length; i++) {
                // Each file is loaded and cast to RenderMaterial; N, Xml and RC each get one entry
                // per file, so index i in all three refers to the same file.
                RenderMaterial rm = (RenderMaterial)RenderContent.LoadFromFile(files[i]);
                N.Add(rm.Name); Xml.Add(rm.Xml); RC.Add(rm);
            }
            if (a) {
                // This runs on every solve while A is true.
                for (int i = 0; i < RC.Count; i++) RhinoDoc.ActiveDoc.RenderMaterials.Add(RC[i]);
            }
            DA.SetDataList(0, s1);
            DA.SetDataList(1, N);
            DA.SetDataList(2, Xml);
            DA.SetDataList(3, RC);

        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("a828f034-bbb3-4a82-b468-307cb17478fb");
    }
}
