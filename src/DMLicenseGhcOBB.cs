/*
 * An older license component, marked obsolete and hidden from the toolbar. It runs the same
 * search, parse and flag steps as DMLicenseGhc, but it is gated by a Run input. It returns two
 * parallel lists: a readable name for each granted flag and the matching LicenseStatus values. A
 * missing license file is raised as an error rather than a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Drawing;
using Grasshopper.Kernel;
using RENRITIA.Properties;
using static RENRITIA.DMClass.DMDM;

namespace RENRITIA.DMComponent
{
    [Obsolete]
    public class DMLicenseGhcOBB : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Initializes a new instance of the DMLicenseGhcOBB class.
        /// </summary>
        public DMLicenseGhcOBB()
            : base("DM证书*旧", "LicOBB",
                "证书检测 Get license",
                "DM", "*证书")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("文件", "P", "Custom location, using 'Path' component to select DMLicense.lic.", GH_ParamAccess.item);
            // Run defaults to true, so the check runs unless a false value is connected.
            pManager.AddBooleanParameter("运行", "R", "True = Run", GH_ParamAccess.item, true);
            pManager[0].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("信息", "I", "Info", GH_ParamAccess.list);
            pManager.AddGenericParameter("证书", "L", "License", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            this.Message = "DesignMaster1.5.0";
            string path = null;
            bool _run = false;
            DA.GetData(0, ref path);
            // The solve returns with no output if the Run value cannot be read, and again when it
            // is false.
            if (!DA.GetData(1, ref _run)) return;
            if (!_run) return;

            List<string> dmStrings = new List<string>();
            List<LicenseStatus> dmInfoStatus = new List<LicenseStatus>();



            #region 完整验证和信息获取
            DMLicenses.DMFull dM_FULL = null;
            string dM_INFO = string.Empty;
            DMLicenseCore.LicenseStatus dM_STATUS = (DMLicenseCore.LicenseStatus)0;
            //如果不输入授权文件
            if (path == null)
            {
                //寻找Appdata中有没有授权文件
                path = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Grasshopper\Libraries\DM\DMLicense.lic";
                // This is the same two-step fallback as in DMLicenseGhc: the DM subfolder first,
                // then the Libraries folder itself.
                if (!File.Exists(path)) path = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Grasshopper\Libraries\DMLicense.lic";
            }
            if (File.Exists(path))
            {
                byte[] bytes;
                Assembly _assembly = Assembly.GetExecutingAssembly();
                using (var stream = new MemoryStream())
                {
                    _assembly.GetManifestResourceStream("DM.DMFullVerify.cer").CopyTo(stream);
                    bytes = stream.ToArray();
                }
                // The file text is parsed together with the embedded certificate bytes. The status
                // and info out values are filled, but only the flags of the returned object drive
                // the outputs.
                dM_FULL = (DMLicenses.DMFull)DMLicenseCore.LicenseHandler.ParseLicenseFromBASE64String(typeof(DMLicenses.DMFull), File.ReadAllText(path), bytes, out dM_STATUS, out dM_INFO);

                // Each set flag appends to both lists at once. This keeps index i of the text
                // output describing index i of the license output.
                if (dM_FULL.FULL)
                {
                    dmStrings.Add("DesignMaster人工智能3D造型系统完整版");
                    dmInfoStatus.Add(LicenseStatus.FULL);
                }
                if (dM_FULL.DEMO)
                {
                    dmStrings.Add($"DesignMaster人工智能3D造型系统试用版");
                    dmInfoStatus.Add(LicenseStatus.DEMO);
                }
                if (dM_FULL.SCULPT)
                {
                    dmStrings.Add($"SCULPT");
                    dmInfoStatus.Add(LicenseStatus.SCULPT);
                }
                if (dM_FULL.TRACE)
                {
                    dmStrings.Add($"TRACE");
                    dmInfoStatus.Add(LicenseStatus.TRACE);
                }
                if (dM_FULL.CUP)
                {
                    dmStrings.Add($"CUP");
                    dmInfoStatus.Add(LicenseStatus.CUP);
                }
            }
            //如果授权文件不存在
            if (!File.Exists(path))
            {

                dM_STATUS = (DMLicenseCore.LicenseStatus)0;
                dM_INFO = $"License NOT found";
                // The error level marks the component as failed, whereas DMLicenseGhc only warns.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "License NOT found");
            }
            #endregion

            
            // Output 0 carries the names and output 1 the LicenseStatus values, both in the order
            // FULL, DEMO, SCULPT, TRACE, CUP.
            DA.SetDataList(0, dmStrings);
            DA.SetDataList(1, dmInfoStatus);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {

                return Resources.LicenceIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1145D53C-36CD-40B6-8DDB-C3D9E6B5CE2C"); }
        }
    }
}
