using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System;
using System.Drawing;
using System.Windows.Forms;
using RENRITIA.Properties;
namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Outputs the traced image object's bitmap. When Run is true, the output is the result of
    /// TraceToBitmap; otherwise it is the source bitmap.
    /// </summary>
    public class TraceToBmpGhc : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the TraceToBmpGhc
        /// </summary>
        public TraceToBmpGhc()
            : base("描图->位图", "Trc->Bmp",
                "Trace to bitmap",
                "RENRITIA", "描图")
        {

        }

        /// <summary>
        /// Shown in the secondary section of the panel
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Adds a menu item that connects a run toggle automatically
        /// </summary>
        /// <param name="menu"></param>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = "自动展开电池";
            item.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = base.OnPingDocument();
                if (doc != null)
                {


                    // A toggle is added only when Run has no wire, so an existing source is never
                    // replaced.
                    if (base.Params.Input[1].SourceCount == 0)
                    {
                        var pf = base.Params.Input[1];
                        var bt = new GH_BooleanToggle();
                        bt.CreateAttributes();

                        // The toggle takes the input's name as both its name and nickname so it is
                        // easy to tell which input it drives.
                        bt.Name = pf.Name;
                        bt.NickName = pf.Name;
                        // Starts the toggle at the input's persistent value, which is false by
                        // default, so connecting it doesn't start a trace.
                        bt.Value = ((pf as GH_PersistentParam<GH_Boolean>).PersistentData.Branches[0][0]).Value;
                        // Placed 140 units left of and 11 above the input's pivot.
                        bt.Attributes.Pivot = new PointF(pf.Attributes.Pivot.X - 140, pf.Attributes.Pivot.Y - 11);
                        doc.AddObject(bt, false);
                        pf.AddSource(bt);
                    }
                    base.ExpireSolution(true);
                }
            };
            menu.Items.Add(item);
        }
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("DM描图", "DM_T", "DM_Trace", GH_ParamAccess.item);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Trace inputMyTrace = null;
            bool run = false;
            // With no trace object connected, nothing is output.
            if (!DA.GetData(0, ref inputMyTrace)) return;
            if (!DA.GetData(1, ref run)) return;

            // Defaults to the source bitmap, so leaving Run off still produces an output without
            // tracing.
            var srcBmp = inputMyTrace.SrcBmp;
            if (run)
            {
                var traceBmp = inputMyTrace.TraceToBitmap();
                srcBmp = traceBmp;
            }

            DA.SetData(0, srcBmp);


        }



        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("2F7196ED-68BB-4506-AC23-8B9A99CD0DD3"); }
        }

      
    }
}
