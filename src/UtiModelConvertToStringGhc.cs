/*
 * Turns one piece of Rhino geometry into a string, as a single item. The input is read as a
 * RhinoCommon CommonObject and passed to DM_Model.ConvertGeoToString. Whatever that method returns
 * is sent to S unchanged. A missing input ends the run with no output.
 */
using System;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters.Hints;
using Rhino.Runtime;

namespace RENRITIA.DMComponent
{
    public class UtiModelConvertToStringGhc : GH_Component
    {
        public UtiModelConvertToStringGhc() : base("模型->字符串", "GeoToString", "Convert a geometry to a string", "RENRITIA", "实用工具")
        { }

        /// <summary>
        /// 胶囊级别
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("几何体", "G", "Geometry", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("字符串", "S", "String", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            
            // CommonObject is the RhinoCommon base type, so any geometry that Grasshopper can
            // convert to it is accepted.
            CommonObject GH = null;

            if (!DA.GetData(0, ref GH)) return;

            // A new DM_Model is made on every solve, so no state is kept between runs.
            DM_Model m = new DM_Model();
            string S = m.ConvertGeoToString(GH);

            DA.SetData(0, S);

        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("5DAE3DFF-E38D-4C88-8C8A-1346CB4E8F1F");
    }
}
