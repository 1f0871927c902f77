/*
 * Grasshopper component that finds render content files by name under Rhino 7's localization
 * folder and loads each match as a render material. The name serves as a Directory.GetFiles search
 * pattern across all subfolders, so a wildcard can match several files. Files that do not load as
 * materials are skipped with a warning. The others fill two index-aligned output lists and can
 * also be added to the active document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Rhino;
using Grasshopper.Kernel;
using Rhino.Commands;
using Rhino.Display;

namespace RENRITIA.DMComponent
{
    public class RenderMaterialLoadGhc : GH_Component
    {
        public RenderMaterialLoadGhc()
          : base("渲染材质读取", "RML", "Load a .rmtl by file name from Rhino render content.", "RENRITIA", "渲染")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("文件名", "F", "犀牛材质库中的文件名 File name to search", GH_ParamAccess.item, "UNL.renv");
            pManager.AddBooleanParameter("添加", "A", "添加到犀牛文件 Add RenderEnvironment to RhinoDoc", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("M", "M", "RenderMaterial.Xml. Use for 'Custom Preview'.", GH_ParamAccess.item);
            pManager.AddGenericParameter("R", "R", "Rhino.Render.RenderMaterial. Use for rhino file", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 搜索条件
            string fileName = null;
            bool add = false;

            if (!DA.GetData(0, ref fileName)) { return; }
            if (!DA.GetData(1, ref add)) { return; }

            // 查找符合条件的文件
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\7.0\Localization\";
            // A missing folder finds no file, as GetFiles does not tolerate a missing directory.
            string[] files = Directory.Exists(folder)
                             ? Directory.GetFiles(folder, fileName, SearchOption.AllDirectories)
                             : new string[0];
            // With no match, the error is the only result and both outputs stay empty.
            if (files.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The file is NOT found."); }
            else
            {
                // 定义返回变量
                List<string> xml = new List<string>();
                List<Rhino.Render.RenderMaterial> rm = new List<Rhino.Render.RenderMaterial>();
                for (int i = 0; i < files.Length; i++)
                {
                    // 加载为RenderMaterial并添加到RhinoDoc；也可以通过RenderMaterial.Xml获取为xml
                    var m = Rhino.Render.RenderContent.LoadFromFile(files[i]) as Rhino.Render.RenderMaterial;
                    if (m == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Not a render material: " + files[i]); continue; }
                    xml.Add(m.Xml);
                    rm.Add(m);
                    // With Add true, each solve adds every loaded material again.
                    if (add) { Rhino.RhinoDoc.ActiveDoc.RenderMaterials.Add(m); }
                }
                // Both outputs get whole lists: the i-th XML string belongs to the i-th material.
                // If every file was skipped, both lists are empty.
                DA.SetDataList(0, xml);
                DA.SetDataList(1, rm);
            }
        }
        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("cd29bcd0-45d5-48e3-93f1-730032eb3ae7");
    }
}
