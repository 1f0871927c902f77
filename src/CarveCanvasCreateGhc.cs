using System;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Rhino.Collections;
using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Undo;
using Grasshopper.Kernel.Undo.Actions;

using Accord.Math.Geometry;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Grasshopper component that turns a single-face Brep into a rectangular drawing frame for
    /// carve curves; it outputs only the rectangle from the shared carve builder.
    /// </summary>
    public class CarveCanvasCreateGhc : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public CarveCanvasCreateGhc()
          : base("车刻画布", "CF",
              "Create a canvas for drawing carve curves on the canvas area",
              "RENRITIA", "杯子")
        {
        }
        /// <summary>
        /// Senary places this component in the sixth group of the panel, alongside the cutter
        /// component that uses the same surface input.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "Brep face to be referred", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddRectangleParameter("边框", "C", "The Canvas of drawing curves", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep refBrep = null;
            // Fixed tolerance of 1e-6 passed to the canvas builder; unlike the cutter component,
            // this one does not fall back to the document tolerance.
            double farTol = 0.000001;

            // =============================
            // 获取输入
            // =============================
            if (!DA.GetData(0, ref refBrep)) return;
            if (!refBrep.IsValid)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input refBrepFace is not a valid brep");
                return;
            }

            // The carve builder is given the whole Brep, so anything but exactly one face is
            // rejected before any geometry work.
            if (refBrep.Faces.Count != 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, 
                    "The input refBrepFace should only contains one face.");
                return;
            }
            // =============================
            // Core
            // =============================
            bool success = false;
            Rectangle3d canvas;
            // The face produced by the builder is received but not output; only the rectangle
            // reaches the canvas.
            BrepFace out_canvasFace;
            DM_Carve carve = new DM_Carve(refBrep);

            success = carve.CreateCanvas(farTol, out canvas, out out_canvasFace);

            // A failed build leaves the output empty and shows an error; the rectangle is only set
            // on success.
            switch (success)
            {
                case false:
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "Create canvas failed");
                    return;

                case true:
                    DA.SetData(0, canvas);
                    return;
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("91f5d5b1-8cfa-45d2-ac9b-fd5cfe770582");
    }
}
