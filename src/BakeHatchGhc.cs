/*
 * Bakes a list of hatches onto a named layer of the active Rhino document, or clears that layer,
 * depending on two boolean inputs. SolveInstance reads all four inputs first and stops if the
 * hatch list or either boolean is missing. The delete input is checked before the bake input, so
 * when both are True only the deletion runs. Baking itself is handed to DM_Bake.BakeHatch with the
 * hatch list and the layer name.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace RENRITIA.DMComponent
{
    public class BakeHatchGhc : GH_Component
    {
        public BakeHatchGhc()
          : base("烘培填充", "BakeHatch", "烘培图案填充 Bake hatch", "RENRITIA", "烘培")
        { }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("填充", "H", "Hatch", GH_ParamAccess.list);
            pManager.AddTextParameter("图层*", "L*", "LayerName", GH_ParamAccess.item);
            pManager.AddBooleanParameter("烘培", "B", "True = Bake action", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("删除", "D", "True = Delete action", GH_ParamAccess.item, false);

            // Marking inputs 1 and 2 optional lets the component solve without a layer name or a
            // bake toggle; the bake input then falls back to its False default.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Rhino.Geometry.Hatch> hatches = new List<Rhino.Geometry.Hatch>();
            // The layer defaults to "RENRITIA" when no name is given.
            string layerName = "RENRITIA";
            Boolean bake = false;
            Boolean delete = false;

            if (!DA.GetDataList(0, hatches)) return;
            // The return value is ignored, so an unconnected layer input keeps the RENRITIA
            // default.
            DA.GetData(1, ref layerName);
            if (!DA.GetData(2, ref bake)) return;
            if (!DA.GetData(3, ref delete)) return;

            Rhino.DocObjects.Tables.ObjectTable oTable = Rhino.RhinoDoc.ActiveDoc.Objects;
            Rhino.DocObjects.Tables.LayerTable lTable = Rhino.RhinoDoc.ActiveDoc.Layers;

            // delete: delete when delete input = True
            if (delete)
            {
                // Find if layer is existed
                if (lTable.FindName(layerName) != null)
                {
                    // If existed, delete all objects existed in this layer
                    Layer targetLayer = lTable.FindName(layerName);
                    // Every object on the layer is collected, not only hatches, so deleting also
                    // removes any other geometry placed on that layer.
                    RhinoObject[] currentLayerObjects = oTable.FindByLayer(targetLayer);
                    foreach (RhinoObject currentLayerObject in currentLayerObjects)
                        oTable.Delete(currentLayerObject, true);
                }
            }

            // generate: add new hatches when generate = True
            else
            {
                // Nothing is baked unless bake is True; with both bake and delete False the
                // solution does nothing.
                if (!bake) return;
                DM_Bake dm = new DM_Bake();
                dm.BakeHatch(hatches, layerName);
            }
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("4C8EFD72-4FDA-43CE-9245-03AB64B34110");
    }
}
