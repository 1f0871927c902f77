/*
 * Exposes the stored settings of one DM_Goblet as separate Grasshopper outputs. Inputs and outputs
 * are declared once in the registration methods. SolveInstance then reads the object's properties
 * and writes each one to the output registered at the same index, so the two lists must stay in
 * the same order.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using GH_IO;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;

namespace RENRITIA.DMComponent
{
    public class GobletReaderGhc : GH_Component
    {
        /// <summary>
        /// The arguments are display name, nickname, description, tab and panel. The recorder and
        /// exhibit components use the same tab and panel.
        /// </summary>
        public GobletReaderGhc() : base("DM高脚杯属性读取", "GobletReader", "Get parameters of a DM_Goblet", "RENRITIA", "杯子")
        {

        }
        /// <summary>
        /// The recorder and exhibit components use this same exposure group, so the three
        /// components appear together in the panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // A generic parameter carries the custom DM_Goblet type. SolveInstance stops when
            // GetData cannot supply one.
            pManager.AddGenericParameter("DM高脚杯", "DM_G", "input DM_Goblet class", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("作业面", "BP", "The base plane where the object will be located", GH_ParamAccess.item);
            pManager.AddIntervalParameter("高度范围", "RE", "The range of goblet's elevations", GH_ParamAccess.item);
            pManager.AddIntervalParameter("直径范围", "RD", "The range of goblet's diameters", GH_ParamAccess.item);
            pManager.AddNumberParameter("高度表", "tE", "The parameters of elevations (0 to 1)", GH_ParamAccess.list);
            pManager.AddNumberParameter("直径表", "tD", "The parameters of diameters (0 to 1)", GH_ParamAccess.list);
            pManager.AddNumberParameter("外底中岛抬高", "CLOut", "The milimeters to adjust the Z-Axis position of outer bottom", GH_ParamAccess.item);
            pManager.AddNumberParameter("内底高度调整", "CLIn", "The millimeters to adjust the Z-Axis position of inner bottom intersection plane", GH_ParamAccess.item);
            pManager.AddNumberParameter("壁厚", "WT", "The thickness of wall", GH_ParamAccess.item);
            pManager.AddNumberParameter("壁厚变化", "WTFa", "The number to adjust the factor of inner shape taper", GH_ParamAccess.item);
            pManager.AddNumberParameter("精度", "T", "Tolerance for computing breps", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Default values;
            DM_Goblet DM_G = new DM_Goblet();


            //Input
            if (!DA.GetData(0, ref DM_G)) return;

            //输出数据
            Plane BP = DM_G.BasePlane;
            Interval RE = DM_G.ElevationRange;
            Interval RD = DM_G.DiameterRange;
            // The elevation and diameter values are stored as arrays. They are copied into lists
            // so SetDataList can emit one output item per array element.
            double[] TEl = DM_G.TEle;
            List<double> TE= new List<double>();
            TE.AddRange(TEl);
            double[] TDi = DM_G.TDia;
            List<double> TD = new List<double>();
            TD.AddRange(TDi);
            double COut = DM_G.OuterBtmZAdj;
            double CIn = DM_G.InnerSectionZAdj;
            double Thk = DM_G.Thickness;
            double WTFa = DM_G.TaperFactor;
            double T = DM_G.Tolerance;
            // Output indices follow the registration order: 0 is the plane, 1 and 2 are the
            // intervals, 3 and 4 are the lists, and 5 to 9 are the numbers.
            DA.SetData(0, BP);
            DA.SetData(1, RE);
            DA.SetData(2, RD);
            DA.SetDataList(3, TE);
            DA.SetDataList(4, TD);
            DA.SetData(5, COut);
            DA.SetData(6, CIn);
            DA.SetData(7, Thk);
            DA.SetData(8, WTFa);
            DA.SetData(9, T);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("5c60ab08-9709-4696-9f78-99ce0a84fd99");
    }
}
