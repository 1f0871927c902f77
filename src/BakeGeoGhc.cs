using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Class BakeGeoGhc.
    /// </summary>
    /// <seealso cref="Grasshopper.Kernel.GH_Component" />
    public class BakeGeoGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BakeGeoGhc"/> class.
        /// </summary>
        public BakeGeoGhc() : base("烘培几何体", "BakeGeo", "Bake geometry", "RENRITIA", "烘培")
        {
        }
        /// <summary>
        /// Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Appends the additional component menu items.
        /// </summary>
        /// <param name="menu">The menu.</param>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var actionSpawnParams = new ToolStripMenuItem();
            actionSpawnParams.Text = "自动添加开关";
            actionSpawnParams.Click += delegate
            {
                var ghDoc = OnPingDocument();
                if (ghDoc != null)
                {
                    // Spawns toggles only for the B and D inputs that have no source yet, using
                    // each input's current persistent value.
                    if ((int)Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var value = param as GH_PersistentParam<GH_Boolean>;
                        var val = value.PersistentData.Branches[0][0].Value;
                        toggle.Value = val;
                        ghDoc.AddObject(toggle, false);
                        param.AddSource(toggle);
                    }
                    if ((int)Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        var toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var value = param as GH_PersistentParam<GH_Boolean>;
                        var val = value.PersistentData.Branches[0][0].Value;
                        toggle.Value = val;
                        ghDoc.AddObject(toggle, false);
                        param.AddSource(toggle);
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
            pManager.AddGenericParameter("物件", "G", "Geometry", GH_ParamAccess.list);
            pManager.AddTextParameter("图层*", "L*", "LayerName", GH_ParamAccess.item);
            pManager.AddGenericParameter("材质", "R*", "Rhino.Render.RenderMaterial", GH_ParamAccess.item);
            pManager.AddBooleanParameter("烘培", "B", "True = Bake action", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("删除", "D", "True = Delete action", GH_ParamAccess.item, false);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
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
            var sdkNodeList = new List<object>();
            // "RENRITIA" is the layer name used when L is not wired, since GetData leaves this
            // value unchanged when the input is empty.
            string layerName = "RENRITIA";
            Rhino.Render.RenderMaterial renderMaterial = null;

            var bake = false;
            var del = false;

            if (!DA.GetDataList(0, sdkNodeList)) return;
            DA.GetData(1, ref layerName);
            DA.GetData(2, ref renderMaterial);
            if (!DA.GetData(3, ref bake)) return;
            if (!DA.GetData(4, ref del)) return;
            //Bake Geometry
            var rhObj = RhinoDoc.ActiveDoc.Objects;
            var rhLayer = RhinoDoc.ActiveDoc.Layers;
            // Delete takes priority over bake: when D is true, objects on the named layer are
            // removed and nothing is baked, even if B is also true.
            if (del)
            {
                // A layer name that does not exist is ignored rather than reported.
                if (rhLayer.FindName(layerName) != null)
                {
                    var layer = rhLayer.FindName(layerName);
                    foreach (var obj in rhObj.FindByLayer(layer))
                        rhObj.Delete(obj, true);
                }
                return;
            }
            // B defaults to false, so opening a file or recomputing does not bake until it is
            // switched on.
            if (!bake) return; //prevent the first run.
            // The material overload is used only when a render material is wired in.
            if (renderMaterial == null)
                new DM_Bake().BakeGeometry(sdkNodeList, layerName);
            else
                new DM_Bake().BakeGeometry(sdkNodeList, layerName, renderMaterial);
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override Bitmap Icon => null;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5b4d5f4a-0c9b-4af9-947f-2b02ac1b55f1");
    }
}
