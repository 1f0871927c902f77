/*
 * Offsets the first face of a brep by a distance with Rhino's Brep.CreateFromOffsetFace,
 * optionally to both sides and as a solid. It resolves a tolerance first. A false run toggle or a
 * zero distance then outputs the input brep unchanged.
 */
using System;
using System.Drawing;

using RENRITIA;
using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using GH_IO;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

namespace RENRITIA.DMComponent
{
    public class SurfaceOffsetGhc : GH_Component
    {
        public SurfaceOffsetGhc() : base("曲面偏移", "BFOffset", "BrepFace offset", "RENRITIA", "曲面"){}
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "BrepFace to offset", GH_ParamAccess.item);
            pManager.AddNumberParameter("距离", "D", "OffsetDistance", GH_ParamAccess.item, 1);
            // Optional with no default, so when it is unconnected T stays NaN and the document
            // tolerance is used.
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
            pManager.AddBooleanParameter("双面", "B", "BothSides", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("实体", "S", "Solid", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "ON", "True = Run filter", GH_ParamAccess.item, true);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get inputs
            Brep brep = new Brep();
            double dis = double.NaN;
            double T = double.NaN;
            bool both = false;
            bool solidOption = false;
            bool ON = false;

            if (!DA.GetData(0, ref brep)) return;
            if (!DA.GetData(1, ref dis)) return;
            _ = DA.GetData(2, ref T);
            if (double.IsNaN(T))
            {
                var rhDoc = Rhino.RhinoDoc.ActiveDoc;
                double _AbsTol = rhDoc.ModelAbsoluteTolerance, _AngTol = rhDoc.ModelAngleToleranceRadians;
                T = _AbsTol;
            }
            
            // Rejects a zero or negative tolerance, whether typed in or taken from the document.
            if(T <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            
            if (!DA.GetData(3, ref both)) return;
            if (!DA.GetData(4, ref solidOption)) return;
            if (!DA.GetData(5, ref ON)) return;

            Brep _Brep = brep;
            // Only Faces[0] is offset; the other faces of a multi-face brep are ignored and absent
            // from the output.
            if (ON && dis != 0) _Brep = Rhino.Geometry.Brep.CreateFromOffsetFace(brep.Faces[0], dis, T, both, solidOption);

            DA.SetData(0, _Brep);
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid { get => new Guid("715ba051-c4b8-4db0-9103-0734dece9127"); }
    }
}
