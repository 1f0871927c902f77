using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Supplies the mode of UtiStepsGhc, which creates this component and wires output 0 into its
    /// mode input. The input offers the five modes as named values and the output passes the
    /// picked one on.
    /// </summary>
    public class UtiAutoValueListGhc : GH_Component
    {
        public UtiAutoValueListGhc() : base("自走模式", "StepsMode", "Mode of Steps", "RENRITIA", "实用工具") { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("模式", "M", "0 - Stop at end, 1 - Restart loop, 2 - Turn back, 3 - Pendulum, 4 - Return 0", GH_ParamAccess.item, 0);
            Param_Integer paramM = pManager[0] as Param_Integer;
            paramM.AddNamedValue("0 - 停在终点", 0);
            paramM.AddNamedValue("1 - 从头开始", 1);
            paramM.AddNamedValue("2 - 往返", 2);
            paramM.AddNamedValue("3 - 摆锤", 3);
            paramM.AddNamedValue("4 - 停在起点", 4);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("模式", "M", "Mode", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int mode = 0;
            if (!DA.GetData(0, ref mode)) return;
            DA.SetData(0, mode);
        }
        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("5b0f7a52-6f0c-4f0e-9c8a-2f6f3f1d8a41");
    }
}
