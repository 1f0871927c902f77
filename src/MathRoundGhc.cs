/*
 * Rounds a number to the nearest multiple of a step such as 1, 10 or 100 by dividing, rounding to
 * a whole number and multiplying back.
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
    public class MathRoundGhc : GH_Component {
        public MathRoundGhc() : base("进位", "MR", "Round a number", "RENRITIA", "数学") {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddNumberParameter("数字", "N", "Number", GH_ParamAccess.item);
            pManager.AddIntegerParameter("位数", "D", "Digit to round: 1, 10, 100...", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddNumberParameter("数字", "N", "Number", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            double num = double.NaN;
            int digit = 0;

            if (!DA.GetData(0, ref num)) { return; }
            if (!DA.GetData(1, ref digit)) { return; }
            // A step below 1, including 0 and negative values, is raised to 1, which also keeps
            // the division from using zero; with step 1 the number is rounded to a whole number,
            // e.g. 7.5 gives 8 and 6.5 gives 6.
            digit = Math.Max(1, digit);

            // Round to the multiple directly: 1234.6 with D 100 gives 12.346, 12, 1200. A tie
            // such as 250 gives 2.5, which rounds to 2, so the result is
            // 200.
            num /= digit;
            // Math.Round without a mode argument sends halves to the nearest even integer, which
            // is why ties go down or up depending on the neighbouring digit.
            num = Math.Round(num, 0);
            num *= digit;
            DA.SetData(0, num);
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("037b5676-f3b6-4b54-8eb7-3b5cdfd0025f");
    }
}
