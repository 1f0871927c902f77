using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Class BmpInternaliseGhc.
    /// </summary>
    /// <seealso cref="Grasshopper.Kernel.GH_Component" />
    public class BmpInternaliseGhc : GH_Component
    {
        /// <summary>
        /// The bmp exist
        /// </summary>
        private List<DM_BitmapParam> bmpExist = new List<DM_BitmapParam>();
        /// <summary>
        /// The load exist
        /// </summary>
        private List<BmpReadGhc> loadExist = new List<BmpReadGhc>();
        /// <summary>
        /// Initializes a new instance of the <see cref="BmpInternaliseGhc"/> class.
        /// </summary>
        public BmpInternaliseGhc() : base("DM位图嵌入", "BmpInt", "Internalise bitmap into a 'DM_Bmp' param component.", "RENRITIA", "位图")
        {
        }
        /// <summary>
        /// Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Sets the bmp.
        /// </summary>
        /// <param name="bmp">The BMP.</param>
        /// <param name="input">The input.</param>
        private void SetBmp(DM_BitmapParam bmp, int input)
        {
            // Places the param 80 units left of the target input's pivot, at the same height, so
            // it sits just beside the wire end.
            bmp.Attributes.Pivot = new PointF(Params.Input[input].Attributes.Pivot.X - 80, Params.Input[input].Attributes.Pivot.Y - 0);
            // When the canvas shows full names, the nickname is set to the full name so the
            // spawned object matches the display mode.
            if (Grasshopper.CentralSettings.CanvasFullNames)
            {
                (bmp as GH_InstanceDescription).NickName = (bmp as GH_InstanceDescription).Name;
            }
            // The object is added to the document before it is registered as the input's source,
            // so the new wire has an object on the canvas to connect to.
            OnPingDocument().AddObject(bmp, false);
            //get the source for the INPUT, and connect to OUTPUT, to replase the sourse.
            Params.Input[input].AddSource(bmp);
            // Expires this component and recomputes it, so the new connection takes effect at
            // once.
            ExpireSolution(true);
        }
        /// <summary>
        /// Sets the load.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="input">The input.</param>
        private void SetLoad(BmpReadGhc component, int input)
        {
            // Places the reader 200 units left of the input and 19 units lower, which is further
            // out than the param, to fit the wider component body.
            component.Attributes.Pivot = new PointF(Params.Input[input].Attributes.Pivot.X - 200, Params.Input[input].Attributes.Pivot.Y + 19);
            if (Grasshopper.CentralSettings.CanvasFullNames)
            {
                (component as GH_InstanceDescription).NickName = (component as GH_InstanceDescription).Name;
                // Nicknames are synced on every input and output param as well, so the whole
                // component displays full names.
                foreach (IGH_Param pM in component.Params.Input) (pM as GH_InstanceDescription).NickName = (pM as GH_InstanceDescription).Name;
                foreach (IGH_Param pM in component.Params.Output) (pM as GH_InstanceDescription).NickName = (pM as GH_InstanceDescription).Name;
            }
            // Unlike SetBmp, the expiry here comes before AddObject and AddSource.
            ExpireSolution(true);
            OnPingDocument().AddObject(component, false); //! order
            // Only the reader's first output is wired into the chosen input.
            Params.Input[input].AddSource(component.Params.Output[0]);
        }
        /// <summary>
        /// Appends the additional component menu items.
        /// </summary>
        /// <param name="menu">The menu.</param>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var actionSpawnParams = new ToolStripMenuItem();
            actionSpawnParams.Text = "自动展开电池";
            actionSpawnParams.Click += delegate
            {
                var ghDoc = OnPingDocument();
                if (ghDoc != null)
                {
                    // The list holds at most one object, because an item is added only while it is
                    // empty. If that object is no longer in the document, the same instance is
                    // placed and wired again rather than a new one being created.
                    if (bmpExist.Count > 0)
                    {
                        if (ghDoc.FindObject<DM_BitmapParam>(bmpExist[0].InstanceGuid, false) == null) SetBmp(bmpExist[0], 0);
                    }
                    // On the first click the param is created, given attributes before SetBmp
                    // reads its pivot, and then remembered.
                    if (bmpExist.Count == 0)
                    {
                        var bmp = new DM_BitmapParam();
                        bmp.CreateAttributes();
                        SetBmp(bmp, 0);
                        bmpExist.Add(bmp);
                    }
                    if (loadExist.Count > 0)
                    {
                        if (ghDoc.FindObject<BmpReadGhc>(loadExist[0].InstanceGuid, false) == null) SetLoad(loadExist[0], 1);
                    }
                    if (loadExist.Count == 0)
                    {
                        var load = new BmpReadGhc();
                        load.CreateAttributes();
                        SetLoad(load, 1);
                        loadExist.Add(load);
                    }
                    if ((int)Params.Input[2].SourceCount == 0)
                    {
                        var button = Params.Input[2];
                        var butt = new GH_ButtonObject();
                        butt.CreateAttributes();
                        butt.Attributes.Pivot = new PointF(button.Attributes.Pivot.X - 140, button.Attributes.Pivot.Y - 11);
                        butt.Name = button.Name;
                        butt.NickName = button.Name;
                        ghDoc.AddObject(butt, false);
                        button.AddSource(butt);
                    }
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(actionSpawnParams);
        }
        /// <summary>
        /// Registers the input parameters.
        /// </summary>
        /// <param name="pManager">The p manager.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("电池", "C", "Connect to 'DM_Bmp' param component where data to restore.", GH_ParamAccess.list);
            pManager.AddGenericParameter("位图", "B", "Input System.Drawing.Bitmap data which to be internalised", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("嵌入", "I", "Use 'Button' component.", GH_ParamAccess.item, false);

            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers the output parameters.
        /// </summary>
        /// <param name="pManager">The p manager.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var DM_Bmp_ = new List<DM_Bitmap>();
            GH_Structure<IGH_Goo> _bmpRead = new GH_Structure<IGH_Goo>();
            var resume = false;

            // The results for C and B are not checked. A missing B leaves the tree empty, so every
            // matched param is cleared and gets no new data.
            DA.GetDataList(0, DM_Bmp_);
            DA.GetDataTree(1, out _bmpRead);
            if (!DA.GetData(2, ref resume)) return;
            if (resume)
            {

                IGH_Param param = Params.Input[0];
                var sources = param.Sources;

                var paramList = new List<DM_BitmapParam>();
                //detect the link
                foreach (var source in sources)
                {
                    // A source may be a parameter owned by a component. GetTopLevel.DocObject
                    // gives the top-level canvas object, and only a standalone DM_BitmapParam
                    // passes the cast.
                    var topParam = source.Attributes.GetTopLevel.DocObject;
                    var _isValid = true;

                    var param_inner = topParam as DM_BitmapParam;
                    if (param_inner == null)
                        _isValid = false;

                    if (_isValid)
                    {
                        paramList.Add(param_inner);
                    }
                    if (!_isValid)
                    {
                        // Each source that does not match adds its own warning, but matching
                        // sources are still processed.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input 'Component' MUST be 'DM_Bmp' param component.");
                    }
                }
                foreach (var bmpParam in paramList)
                {
                    // Clearing first makes a repeated press replace the stored data instead of
                    // appending to it.
                    bmpParam.PersistentData.ClearData();
                    // Each item keeps its source path. For example, B with two bitmaps at {0} and
                    // one at {1} leaves the param holding two items at {0} and one at {1}.
                    for (var count = 0; count < _bmpRead.Branches.Count; count++)
                    {
                        foreach (var m in _bmpRead.Branches[count])
                        {
                            Bitmap bmp_ = null;
                            m.CastTo(out bmp_);
                            var _DM_Bmp = new DM_Bitmap(bmp_);
                            bmpParam.PersistentData.Append(_DM_Bmp, _bmpRead.Paths[count]);
                        }
                    }
                    // The expiry is done in a scheduled solution rather than inside this solve.
                    // The callback expires the param without recomputing and drops its volatile
                    // data, so the next pass rebuilds it from the new persistent data. If the
                    // component has no document, the null-conditional call skips scheduling.
                    OnPingDocument()?.ScheduleSolution(1, d =>
                    {
                        bmpParam.ExpireSolution(false);
                        bmpParam.VolatileData.ClearData();
                    });
                }
            }
        }

        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C742EFF6-75B9-4EA1-ADDA-E10F13F4E514");
    }
}
