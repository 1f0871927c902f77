using System;
using Rhino;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// 计算杯子容积
    /// </summary>
    public class CupVolumeGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CupVolumeGhc class.
        /// </summary>
        public CupVolumeGhc()
          : base("杯子容积", "CupVol",
              "计算杯子容积 Compute a cup volume",
              "RENRITIA", "杯子")
        {
        }


        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "B", "VolBrep", GH_ParamAccess.item);
            pManager.AddIntegerParameter("位数", "D", "Digit to round: 1, 10, 100...", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("水位", "F", "Set water level, range from 0 to 1", GH_ParamAccess.item, 1.0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("容积", "V", "Volume", GH_ParamAccess.item);
            pManager.AddBrepParameter("实体", "B", "Water brep", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brep = new Brep();
            int digit = 0;
            double factor = double.NaN;

            if (!DA.GetData(0, ref brep)) return;
            // An invalid brep stops the solve before the remaining inputs are read.
            if (!brep.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input brep is not valid or solid.");
                return;
            }
            if (!DA.GetData(1, ref digit)) return;
            if (!DA.GetData(2, ref factor)) return;


            var doc = RhinoDoc.ActiveDoc;
            double tol = doc.ModelAbsoluteTolerance;

            Brep brepNew = brep;
            // An open cup gets its planar openings capped. If capping fails, the open brep is
            // passed on unchanged.
            if (!brep.IsSolid)
            {
                Brep capping = brepNew.CapPlanarHoles(tol);
                if (capping != null)
                    brepNew = capping;
            }

            // The water level factor runs from 0 to 1. A failure is only a warning, and the water
            // brep is still read below.
            bool flag = new DM_Brep().CreateWaterBrep(brepNew, factor, 1, tol, out Brep waterBrep);
            if (!flag)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot get water brep.");
            }


            double vol = double.NaN;

            // Volume is computed only for a closed water brep. Otherwise the output is NaN.
            if (waterBrep.IsSolid)
            {
                // Digits below 1 are treated as 1, which avoids dividing by zero.
                digit = Math.Max(1, digit);
                vol = waterBrep.GetVolume();
                // The volume is scaled by 1/1000, so cubic millimetres become millilitres in a
                // millimetre model. For example, 345678 becomes 345.678 and rounds to 346.
                vol *= 0.001;
                vol = Math.Round(vol, 0);
                // Rounding to the chosen digit: with a digit of 10, 346 becomes 34.6, rounds to
                // 35, and gives 350. Math.Round rounds halves to even, so 34.5 becomes 34.
                vol /= digit;
                vol = Math.Round(vol, 0);
                vol *= digit;
            }


            DA.SetData(0, vol);
            DA.SetData(1, waterBrep);

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("ff4e4bb4-2ece-4be6-951e-65fe61db238d"); }
        }
    }

}
