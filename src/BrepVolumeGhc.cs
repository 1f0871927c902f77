/*
 * Computes the volumes of the closed solids in a list of breps, evaluating them in parallel while
 * keeping the list order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.UI;

namespace RENRITIA.DMComponent
{
    public class BrepVolumeGhc : GH_Component
    {
        public BrepVolumeGhc() : base("实体容积", "BV", "Compute brep volume(Fast)", "RENRITIA", "曲面"){}
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("实体", "B", "Brep", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("容积", "V", "Volume", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Brep> _Breps = new List<Brep>();
            if (!DA.GetDataList(0, _Breps) || _Breps == null) return;

            // Open breps are dropped, so output indices follow the surviving solids: the inputs
            // [solid, open, solid] give two volumes.
            _Breps = _Breps.Where(b => b.IsSolid).ToList();
            // If no solids remain, the output is left empty.
            if (_Breps == null || _Breps.Count == 0) return;
            
            List<double> _Volumes =  new List<double>();
            // AsOrdered keeps the volumes in the filtered list's order even though they are
            // computed in parallel.
            _Volumes = _Breps.AsParallel().AsOrdered().Select(b => b.GetVolume()).ToList();
            DA.SetDataList(0, _Volumes);
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid { get => new Guid("19ebd85c-f3a5-4f93-b0c6-87ccc9100fa9"); }
    }
}
