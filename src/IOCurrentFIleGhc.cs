/*
 * Reports where the Grasshopper document that holds this component is saved, as four text outputs:
 * the full file path, its folder, the file name with extension and the name without it. The
 * component has no inputs. Each solve asks the owning document for its path and splits it with the
 * Path helpers, and it stops with an error when the document has never been saved.
 */
using System;
using System.Drawing;
using System.IO;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;

namespace RENRITIA.DMComponent
{
    public class IOCurrentFIleGhc : GH_Component
    {
        public IOCurrentFIleGhc()
          : base("路径获取", "CurFile",
              "Get path of current .gh file",
              "DM", "读写")
        { }

        public override GH_Exposure Exposure => GH_Exposure.septenary;
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        { }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("路径", "F", "完整路径 The Full Path of current file", GH_ParamAccess.item);
            pManager.AddTextParameter("文件夹", "P", "所在文件夹 The path of current file", GH_ParamAccess.item);
            pManager.AddTextParameter("文件名", "G", "文件名.gh The name of current .gh file.", GH_ParamAccess.item);
            pManager.AddTextParameter("名字", "N", "无后缀名 The name without extension.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var doc = OnPingDocument();
            // An unsaved document has no file path, so all four outputs stay empty and only the
            // error shows; saving and recomputing fills them.
            if (!doc.IsFilePathDefined)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "The .gh file is not exist. Save current .gh file first.");
                return;
            }

            // For example, a path of D:\proj\site.gh gives the folder D:\proj, the name site.gh
            // and the bare name site.
            string pathString = Path.GetDirectoryName(doc.FilePath);
            string nameString = Path.GetFileName(doc.FilePath);
            string nameStringNoEx = Path.GetFileNameWithoutExtension(doc.FilePath);

            DA.SetData(0, doc.FilePath);
            DA.SetData(1, pathString);
            DA.SetData(2, nameString);
            DA.SetData(3, nameStringNoEx);
        }
        
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.IOCurrentFIleIcon;
            }
        }
        
        public override Guid ComponentGuid
        {
            get { return new Guid("7a93d1fe-228f-4ea7-84dc-cd251e45fc28"); }
        }
    }
}
