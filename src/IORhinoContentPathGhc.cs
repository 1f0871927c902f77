/*
 * Outputs, with no inputs, the path of the Rhinoceros 7.0 Localization folder under the roaming
 * application-data folder, the same default folder the .rmtl search component uses.
 */
using Grasshopper.Kernel;
using Rhino;
using System;
using System.Drawing;

namespace RENRITIA.DMComponent {
    public class IORhinoContentPathGhc : GH_Component {
        public IORhinoContentPathGhc() : base("犀牛材质库", "RC", "Get path of Rhino Content folder", "RENRITIA", "读写") {

        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddTextParameter("路径", "P", "The path of Rhino Content folder", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            // The path ends with a backslash, so a file or folder name can be appended directly;
            // it is built as text only and the folder's existence is not checked here.
            string p = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\McNeel\\Rhinoceros\\7.0\\Localization\\";
            DA.SetData(0, p);
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("f94a259e-b12a-45a7-a991-c399a041eca0");
    }
}
