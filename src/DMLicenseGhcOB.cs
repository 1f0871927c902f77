/*
 * Two hidden components report license status. The obsolete one finds a license file and verifies
 * it against a certificate embedded in the assembly. If no path is given, it looks under the
 * user's roaming Grasshopper Libraries folder, first in a DM subfolder. It then outputs one
 * display name and one status value for each feature flag set in the parsed license. The second
 * component turns a list of numbers into a single status: FULL when the numbers, joined as text,
 * read "543210", and UNDEFINED otherwise. Neither component keeps any state between solutions.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using Grasshopper;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using System.IO;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino;
using Rhino.UI;
using Grasshopper.Plugin;
using Grasshopper.GUI;
using GH_IO;
using GH_IO.Serialization;
using Accord.Math;
using System.Linq;
using Rhino.Display;
using Accord.Statistics.Distributions.Univariate;
using Rhino.DocObjects;
using System.Runtime.InteropServices;
using Rhino.ApplicationSettings;

using Accord.MachineLearning.VectorMachines.Learning;
using Grasshopper.GUI.Canvas;
using Accord.Vision.Detection;
using Grasshopper.Kernel.Parameters.Hints;
using Accord.MachineLearning;
using DMLicenses;
using Grasshopper.Kernel.Attributes;
using DMLicenseCore;
using RENRITIA.DMClass;



namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Marked obsolete and given hidden exposure, so it does not appear on the component toolbar.
    /// </summary>
    [Obsolete]
    public class DMLicenseGhcOB : GH_Component
    {
        public DMLicenseGhcOB()
          : base("DM证书*旧", "LicOB", "证书检测 Get license", "DM", "*证书")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Optional path; when nothing is wired, licensePath stays null and SolveInstance falls
            // back to the default locations.
            pManager.AddTextParameter("文件", "P", "Custom location, using 'Path' component to select DMLicense.lic.", GH_ParamAccess.item).Optional = true;
            // Defaults to true, so the check runs unless a false is wired in.
            pManager.AddBooleanParameter("运行", "R", "True = Run", GH_ParamAccess.item, true);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("信息", "I", "Info", GH_ParamAccess.list);
            pManager.AddGenericParameter("证书", "L", "License", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Message = "DesignMaster1.4.3";
            string licensePath = null;
            bool run = false;

            DA.GetData(0, ref licensePath);
            // A missing Run value or a false ends the solution before any output is set, so both
            // outputs stay empty.
            if (!DA.GetData(1, ref run)) { return; }

            if (!run)
            {
                return;
            }

            //获取证书类型list<字符table>
            List<String> licenseInfoType = new List<String>();
            //获取证书状态list<枚举状态>
            List<DMLicenseCore.LicenseStatus> licenseInfoStatus = new List<DMLicenseCore.LicenseStatus>();
            DMLicenses.DMFull licenseTemp = null;

            string mensaje = string.Empty;
            DMLicenseCore.LicenseStatus result = DMLicenseCore.LicenseStatus.UNDEFINED;

            // Fallback order is the DM subfolder, then the Libraries folder itself; if neither
            // file exists, licensePath keeps the second path and the later existence check reports
            // it as not found.
            if (licensePath == null)
            {
                licensePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Grasshopper\Libraries\DM\DMLicense.lic";
                if (!System.IO.File.Exists(licensePath))
                {
                    licensePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Grasshopper\Libraries\DMLicense.lic";
                }
            }

            if (System.IO.File.Exists(licensePath))
            {
                byte[] certificate;
                Assembly locationAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // The verification certificate is an embedded resource copied whole into a
                    // byte array; the resource name must match the embedded file exactly, or
                    // GetManifestResourceStream returns null.
                    locationAssembly.GetManifestResourceStream("DM.DMFullVerify.cer").CopyTo(memoryStream);
                    certificate = memoryStream.ToArray();
                }
                // Parses the file's Base64 text into a DMFull object, checked against the
                // certificate bytes; result and mensaje receive the parse status and message.
                licenseTemp = (DMLicenses.DMFull)DMLicenseCore.LicenseHandler.ParseLicenseFromBASE64String(
                    typeof(DMLicenses.DMFull), File.ReadAllText(licensePath), certificate, out result, out mensaje);


                // Each flag is checked on its own, so a license with several flags set yields
                // several entries, in the order FULL, DEMO, SCULPT, TRACE, CUP; for example, FULL
                // and TRACE both set gives two names and two statuses.
                if (licenseTemp.FULL == true)
                {
                    licenseInfoType.Add("DesignMaster人工智能3D造型系统完整版");
                    licenseInfoStatus.Add(DMLicenseCore.LicenseStatus.FULL);
                }
                if (licenseTemp.DEMO == true)
                {
                    licenseInfoType.Add("DesignMaster人工智能3D造型系统试用版");
                    licenseInfoStatus.Add(DMLicenseCore.LicenseStatus.DEMO);

                }
                if (licenseTemp.SCULPT == true)
                {
                    licenseInfoType.Add("SCULPT");
                    licenseInfoStatus.Add(DMLicenseCore.LicenseStatus.SCULPT);

                }
                if (licenseTemp.TRACE == true)
                {
                    licenseInfoType.Add("TRACE");
                    licenseInfoStatus.Add(DMLicenseCore.LicenseStatus.TRACE);

                }
                if (licenseTemp.CUP == true)
                {
                    licenseInfoType.Add("CUP");
                    licenseInfoStatus.Add(DMLicenseCore.LicenseStatus.CUP);

                }
            }

            // A missing file raises an error balloon on the component, but the outputs below are
            // still set, as empty lists.
            if (!System.IO.File.Exists(licensePath))
            {
                result = DMLicenseCore.LicenseStatus.UNDEFINED;
                mensaje = "License NOT found";
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "License NOT found");
            }

            DA.SetDataList(0, licenseInfoType);
            DA.SetDataList(1, licenseInfoStatus);
        }
        protected override System.Drawing.Bitmap Icon => RENRITIA.Properties.Resources.LicenceIcon;
        public override Guid ComponentGuid => new Guid("F6A713DD-A168-4E0E-9AC4-885DD91F0BC5");
    }

    /// <summary>
    /// Hidden component that maps a list of numbers to a single license status value.
    /// </summary>
    public class DMLicenseVaildGhc : GH_Component
    {

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public DMLicenseVaildGhc()
          : base("DMV", "V", "Reverse", "DM", "证书")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default list 0 through 5 is in ascending order, so an unwired input yields
            // UNDEFINED.
            pManager.AddNumberParameter("P", "P", "P", GH_ParamAccess.list, new List<double>() { 0, 1, 2, 3, 4, 5 });
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("证书", "L", "L", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> P = new List<double>();
            DMDM.LicenseStatus licenseInfoStatus2 = DMDM.LicenseStatus.UNDEFINED;


            if (!DA.GetDataList(0, P)) { return; }

            double[] P3 = P.ToArray();
            // Joins each double's default string form with no separator; {5,4,3,2,1,0} becomes
            // "543210" and gives FULL, while {0,1,2,3,4,5} becomes "012345". A fractional value
            // such as 5.5 adds a decimal point, so the text can never match.
            string P2 = string.Join("", P3);
            string P1 = "543210";
            if (P2 == P1)
            {
                licenseInfoStatus2 = DMDM.LicenseStatus.FULL;
            }

            // Always outputs exactly one status item, UNDEFINED unless the match above succeeded.
            DA.SetData(0, licenseInfoStatus2);
        }


        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("310E1F17-6BFD-4A79-A077-8C586AB67DD2");


    }
}
