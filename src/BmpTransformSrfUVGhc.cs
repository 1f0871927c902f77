/*
 * Runs a Grasshopper component that, when its run flag is true, passes the input bitmap and the
 * first face of the input surface's Brep to DM_Bitmap.BitmapTransformSrfUV and outputs a new
 * DM_Bitmap wrapping the result. When the flag is false it outputs the input bitmap unchanged. A
 * context-menu item creates a boolean toggle for the run input, places it on the canvas and wires
 * it in, then re-solves.
 */
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    public class BmpTransformSrfUVGhc : GH_Component
    {
        public BmpTransformSrfUVGhc() : base("位图曲面UV转换", "BmpTransSrfUV", "Transform bitmap acording surface UV.", "DM", "位图") { }
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// The toggle is created only while input 2 has no source, so repeated clicks never stack
        /// toggles, but the solution is expired on every click.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem explode_battery = new ToolStripMenuItem();
            explode_battery.Text = "自动展开电池";
            explode_battery.Click += delegate (object o, EventArgs e) {
                GH_Document ghDoc = this.OnPingDocument();
                if (ghDoc != null)
                {
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param p = Params.Input[2];

                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        // The toggle sits 130 units left of and 11 units above the run input's
                        // grip.
                        toggle.Attributes.Pivot = new System.Drawing.PointF(p.Attributes.Pivot.X - 130, p.Attributes.Pivot.Y - 11F);
                        toggle.Name = p.Name;
                        toggle.NickName = p.Name;
                        var oP = p as Grasshopper.Kernel.GH_PersistentParam<GH_Boolean>;
                        // The toggle is seeded from the parameter's stored value (false unless
                        // changed), so the component keeps its current run state once the toggle
                        // takes over.
                        toggle.Value = oP.PersistentData.Branches[0][0].Value;
                        ghDoc.AddObject(toggle, false, int.MaxValue);

                        p.AddSource(toggle);
                    }

                    ExpireSolution(true);
                }
            };
            menu.Items.Add(explode_battery);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("曲面", "S", "Surface", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);


            // The surface is marked optional, but a missing surface still ends the solve at the
            // second GetData below, leaving the output empty.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap bmp = null;
            GH_Surface surface = null;

            bool R = false;

            // Any input that yields no data ends the solve before SetData, so the output stays
            // empty.
            if (!DA.GetData(0, ref bmp)) { return; }
            if (!DA.GetData(1, ref surface)) { return; }
            if (!DA.GetData(2, ref R)) { return; }
            if (R)
            {
                System.Drawing.Bitmap srcBmp = null;
                if (bmp != null && bmp.Bmp != null)
                    srcBmp = bmp.Bmp;
                Brep sbrep = null;
                if (surface != null) sbrep = surface.Value;
                // Only the first face of the Brep is transformed against, and any further faces
                // are ignored.
                var face = sbrep.Faces[0];

                System.Drawing.Bitmap newBmp;
                newBmp = new DM_Bitmap().BitmapTransformSrfUV(srcBmp, face);
                bmp = new DM_Bitmap(newBmp);
            }

            // The output holds the transformed bitmap when R is true, or the original input object
            // when it is false.
            DA.SetData(0, bmp);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.BmpTransformSrfUVIcon;

        public override Guid ComponentGuid => new Guid("654F7390-288A-43F1-B7D3-4BCB850339F8");
    }
}
