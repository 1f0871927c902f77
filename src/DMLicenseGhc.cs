/*
 * A Grasshopper component that finds a license file, parses it and outputs the license flags it
 * grants. SolveInstance takes an optional path and, when none is given, falls back to two fixed
 * locations under the roaming AppData folder. It reads the file's text and passes it, together
 * with a certificate embedded in the assembly, to DMLicenseCore.LicenseHandler. It then turns the
 * boolean flags of the returned DMLicenses.DMFull into a list of LicenseStatus values. A missing
 * file gives an empty list and a warning.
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
    public class DMLicenseGhc : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.primary;
        /// <summary>
        /// Initializes a new instance of the DMLicenseGhc class.
        /// </summary>
        public DMLicenseGhc()
            : base("DM证书", "Lic",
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
            // This input is optional, so the component still runs with nothing connected. The path
            // then stays null and the AppData fallback below is used.
            pManager[0].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output holds one LicenseStatus for each granted flag, in the fixed order FULL,
            // DEMO, SCULPT, TRACE, CUP. It is empty when no license file is found.
            pManager.AddGenericParameter("证书", "L", "License", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            this.Message = "DesignMaster1.8.1";
            string path = null;
            bool _run = true;
            // The return value is not checked, so an unconnected input simply leaves path null.
            DA.GetData(0, ref path);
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
                // The DM subfolder is tried first, and the path switches to the Libraries folder
                // only if no file exists there. If neither file exists, path keeps the second
                // location and the not-found branch below runs.
                if (!File.Exists(path)) path = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Grasshopper\Libraries\DMLicense.lic";
            }
            if (File.Exists(path))
            {
                byte[] bytes;
                Assembly _assembly = Assembly.GetExecutingAssembly();
                using (var stream = new MemoryStream())
                {
                    // The certificate is an embedded resource. Its bytes are copied out through a
                    // MemoryStream so they can be passed to the parser as an array.
                    _assembly.GetManifestResourceStream("DM.DMFullVerify.cer").CopyTo(stream);
                    bytes = stream.ToArray();
                }
                // The parser gets the whole file text and the certificate bytes, and it also
                // reports a status and an info string through out parameters. Only the flags of
                // the returned DMFull object are used below.
                dM_FULL = (DMLicenses.DMFull)DMLicenseCore.LicenseHandler.ParseLicenseFromBASE64String(typeof(DMLicenses.DMFull), File.ReadAllText(path), bytes, out dM_STATUS, out dM_INFO);

                // Each flag is checked on its own, so one license can yield several entries. For
                // example, FULL and CUP both set gives the output [FULL, CUP].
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
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "License NOT found");
            }
            #endregion


            DA.SetDataList(0, dmInfoStatus);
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
            get { return new Guid("0ED47510-C0B4-46AA-9825-C7B106F6ABCC"); }
        }
    }
}
