/*
 * Clamps a number between an optional lower and an optional upper limit. Unset limits stay NaN,
 * and which limits are present selects one of four cases. With both limits the number is clamped
 * into the range, with one limit only that side is bounded, and with none the number passes
 * through.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Render.Fields;

using System.Drawing;
using System.Linq;

namespace RENRITIA.DMComponent {
    public class MathThresholdGhc : GH_Component {
        public MathThresholdGhc() : base("阈值", "Thre", "Threshold", "RENRITIA", "数学") {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddNumberParameter("数字", "N", "Input number", GH_ParamAccess.item);
            pManager.AddNumberParameter("下限", "L", "Low threshold", GH_ParamAccess.item);
            pManager.AddNumberParameter("上限", "H", "High threshold", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddNumberParameter("数字", "N", "Output number", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            double num = double.NaN;
            double low = double.NaN;
            double high = double.NaN;

            if (!DA.GetData(0, ref num)) { return; }
            // L and H are optional, so their return values are ignored and a missing limit keeps
            // its NaN start value.
            DA.GetData(1, ref low);
            DA.GetData(2, ref high);

            // Any comparison with NaN is false, so this warning appears only when both limits are
            // given; it also fires when they are equal, and solving continues either way.
            if (low >= high) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The low threshold is larger than the high.");
            }

            // result starts as NaN and exactly one of the four mutually exclusive checks below
            // assigns it. With both limits and L above H the clamp returns L: for L 5, H 2 and N
            // 3, Min gives 2 and Max gives 5.
            double result = double.NaN;

            //1.2 兩个输入端都有数字：夾在中間.
            if (!double.IsNaN(low) && !double.IsNaN(high))
                result = Math.Max(low, Math.Min(high, num));

            //2.1 只有一个输入端有数字：從輸入數字開始.
            if (!double.IsNaN(low) && double.IsNaN(high))
                result = Math.Max(low, num);
            if (double.IsNaN(low) && !double.IsNaN(high))
                result = Math.Min(high, num);
            // With neither limit present the input number is output unchanged.
            if (double.IsNaN(low) && double.IsNaN(high))
                result = num;

            DA.SetData(0, result);



        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("c80c02d2-6b5a-4068-adb5-e338753c8087");
    }
}
