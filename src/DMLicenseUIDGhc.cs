/*
 * Exposes a Grasshopper component with no inputs that computes a hardware-derived UID string
 * through HardwareInfo.GenerateUID and outputs it as text. The last value is also kept in a field
 * for the context menu. One menu item copies that stored UID to the clipboard. The other places a
 * panel wired to the output so the value is readable on the canvas. The panel is remembered in a
 * list, so later clicks reuse it instead of stacking new panels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper;

using Rhino;

using RENRITIA.Properties;
using DMLicenseCore;
using Grasshopper.Kernel.Special;
using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters;

namespace RENRITIA.DMComponent
{
    public class DMLicenseUIDGhc : GH_Component
    {
        /// <summary>
        /// Holds the value from the most recent SolveInstance call; it stays null until the
        /// component has solved once, and the clipboard menu item reads it.
        /// </summary>
        string uid;
        /// <summary>
        /// Holds at most one panel, because SetGhc adds to it only while it is empty; element 0 is
        /// the panel linked to output 0.
        /// </summary>
        List<GH_Panel> panel0Exist = new List<GH_Panel>();

        public DMLicenseUIDGhc()
            : base("UID", "UID", "Get UID", "DM", "*证书"
            )
        {

        }
        /// <summary>
        /// Places the component in the secondary group of its subcategory tab.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Ensures a panel shows output 0: with no remembered panel it builds and wires a new one,
        /// and with a remembered panel that FindObject can no longer locate in the document it
        /// repositions that same object, adds it back and reconnects it.
        /// </summary>
        void SetGhc()
        {
            // The first branch never changes the list's count, so at most one of the two branches
            // runs per call.
            if (panel0Exist.Count > 0)
                if (OnPingDocument().FindObject<GH_Panel>(panel0Exist[0].InstanceGuid, false) == null)
                {
                    panel0Exist[0].Name = Params.Output[0].Name;
                    panel0Exist[0].NickName = Params.Output[0].Name;
                    panel0Exist[0].Properties.DrawPaths = false;
                    // Places the panel 50 units right of and 18 units above the output grip; a
                    // grip at (300, 200) puts the panel pivot at (350, 182).
                    panel0Exist[0].Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 50, (float)Params.Output[0].Attributes.Pivot.Y - 18);
                    panel0Exist[0].Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                    ExpireSolution(true);
                    // The panel is added to the document before AddSource so the wire connects two
                    // objects that both live in the document.
                    OnPingDocument().AddObject(panel0Exist[0], false, int.MaxValue);
                    panel0Exist[0].AddSource(Params.Output[0]);
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        panel0Exist[0].NickName = panel0Exist[0].Name;
                    }
                    ExpireSolution(true);
                }
            if (panel0Exist.Count == 0)
            {
                var GP = new GH_Panel();
                GP.CreateAttributes();
                GP.Name = Params.Output[0].Name;
                GP.NickName = Params.Output[0].Name;
                GP.Properties.DrawPaths = false;
                GP.Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 50, (float)Params.Output[0].Attributes.Pivot.Y - 18);
                GP.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                ExpireSolution(true);
                ExpireSolution(true);
                OnPingDocument().AddObject(GP, false, int.MaxValue);
                GP.AddSource(Params.Output[0]);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    GP.NickName = GP.Name;
                }
                ExpireSolution(true);
                // Recorded only after wiring, so the next call takes the first branch and checks
                // whether the panel is still on the canvas.
                panel0Exist.Add(GP);
            }
        }
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var AutoExpand = new ToolStripMenuItem();
            AutoExpand.Text = "自动展开电池";
            AutoExpand.Click += (o, e) =>
            {
                var doc = OnPingDocument();
                // SetGhc adds objects to the owning document, so nothing is done while the
                // component is not in one.
                if (doc != null)
                {
                    SetGhc();
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(AutoExpand);

            var CopyUID = new ToolStripMenuItem();
            CopyUID.Text = "复制UID到剪贴板";
            CopyUID.Click += (o, e) =>
            {
                // Copies the UID from the last solve rather than computing a fresh one.
                Clipboard.SetText(uid);
                ExpireSolution(true);
            };
            menu.Items.Add(CopyUID);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Single text output at index 0, the one SetGhc wires its panel to.
            pManager.AddTextParameter("UID", "U", "UID", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Recomputed on every solve and stored in the field for the clipboard menu item.
            uid = HardwareInfo.GenerateUID("DMVerifyTool");
            DA.SetData(0, uid);
        }

        protected override System.Drawing.Bitmap Icon => Resources.LicenceUIDIcon;

        public override Guid ComponentGuid
        {
            get { return new Guid("A5CCA8E0-4ADC-425F-BB2C-B0E105C2E508"); }
        }
    }
}
