/*
 * Keeps a running history of DM_Goblet objects and lays goblets out for viewing. GobletRecorderGhc
 * holds each goblet that arrives while its record input is true. The history lives in instance
 * fields that persist between solutions, is trimmed from the front once the maximum is passed, and
 * is output in full. GobletExhibitGhc keeps the most recent goblets of an input list, such as that
 * history, up to its maximum. It builds each one's brep, moves it onto a grid of planes, and
 * places an index label above it.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Guests;
using Grasshopper.Guests.Meshing;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Linq;
using GH_IO;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;

namespace RENRITIA.DMComponent
{
    public class GobletRecorderGhc : GH_Component
    {
        /// <summary>
        /// The history and its size live on the component instance, so they survive recomputes.
        /// Every branch below keeps count equal to myList.Count.
        /// </summary>
        private List<DM_Goblet> myList = new List<DM_Goblet>();
        private int count = 0;
        public GobletRecorderGhc() : base("DM高脚杯记录", "GobletRecorder", "Record DM_Goblet into a list", "RENRITIA", "杯子")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("DM高脚杯", "DM_G", "DM_Goblet data input", GH_ParamAccess.item);
            pManager.AddIntegerParameter("最大数量", "Max", "Maximum number of recording", GH_ParamAccess.item, 50);
            pManager.AddBooleanParameter("记录", "R", "Press button to record", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("移除", "Re", "Press button to remove last one", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("清空", "C", "Press button to clean list", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("DM高脚杯", "DM_G", "List of DM_Goblet", GH_ParamAccess.list);
            pManager.AddNumberParameter("数量", "N", "Counting record times", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Default
            DM_Goblet DM_G = new DM_Goblet();
            int MaxR = 50;
            bool BR = false, BRe = false, BC = false;
            //Get input
            if (!DA.GetData(0, ref DM_G)) return;
            if (!DA.GetData(1, ref MaxR)) return;
            if (MaxR < 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input MaxRecord should be larger than 1.");
                return;
            }
            else
            {
                if (!DA.GetData(2, ref BR)) return;
                if (!DA.GetData(3, ref BRe)) return;
                if (!DA.GetData(4, ref BC)) return;
                // Record, remove and clear run in that order within one solution. If all three are
                // true, the goblet is added, the last entry is removed, and the list is then
                // emptied, so only the clear has an effect.
                if (BR)
                {
                    myList.Add(DM_G);
                    count = count + 1;
                    // Past the cap the oldest entries are dropped. With Max 50, the 51st record
                    // removes index 0 and N stays at 50.
                    if (count > MaxR)
                    {
                        // RemoveRange drops as many of the oldest items as needed, not just one.
                        // If Max is lowered to 10 while 50 are stored, the next record gives 51
                        // items and removes the first 41.
                        myList.RemoveRange(0, myList.Count - MaxR);
                        count = MaxR;
                    }
                }
                // Removal is skipped on an empty list, so RemoveAt never receives index -1. A true
                // record and a true remove in the same solution cancel out.
                if ((myList.Count > 0) & BRe)
                {
                    myList.RemoveAt(myList.Count - 1);
                    count = count - 1;
                }
                if (BC)
                {
                    myList = new List<DM_Goblet>();
                    count = 0;
                }
                // The list is written on every solution, so the stored history is output even when
                // no button is pressed.
                DA.SetDataList(0, myList);
                DA.SetData(1, count);
            }
        }

        protected override System.Drawing.Bitmap Icon => null;
        
        public override Guid ComponentGuid => new Guid("340bb03e-c9c4-45dd-b2e5-727d65832d58");
    }

    public class GobletExhibitGhc : GH_Component
    {
        public GobletExhibitGhc() : base("DM高脚杯展示", "GobletExhibit", "Represent goblets from DM_Goblets", "RENRITIA", "杯子")
        {

        }
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("DM高脚杯", "DM_G", "DM_Goblet input", GH_ParamAccess.list);
            pManager.AddIntegerParameter("最大数量", "Max", "Maximum number of exhibiting", GH_ParamAccess.item, 6);
            pManager.AddBooleanParameter("显示", "D", "The switch to turn on display", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("基本体", "BB", "Basic brep", GH_ParamAccess.list);
            pManager.AddGenericParameter("数量", "N", "Head number", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Default
            List<DM_Goblet> DM_List = new List<DM_Goblet>();
            int MaxE = 0;
            bool BDi = true;
            if (!DA.GetDataList(0, DM_List)) return;
            if (!DA.GetData(1, ref MaxE)) return;
            if (!DA.GetData(2, ref BDi)) return;
            // Max is clamped to the number of goblets, so with 4 goblets and Max 6 all 4 are
            // shown. A negative Max leaves the loops below empty.
            if (MaxE >= DM_List.Count) MaxE = DM_List.Count;
            //记录最近几次
            List<DM_Goblet> DM_Good = new List<DM_Goblet>();
            foreach (DM_Goblet DG in DM_List)
            {
                DM_Good.Add(DG);
            }
            List<DM_Goblet> DM_Good_Show = new List<DM_Goblet>();
            // Takes the last MaxE goblets in their original order. With 10 goblets and Max 6, the
            // shown items are indices 4 to 9.
            for (int i = 0; i < MaxE; i++)
            {
                DM_Goblet DM_Good_i = DM_Good[DM_Good.Count - MaxE + i];
                DM_Good_Show.Add(DM_Good_i);
            }

            // The grid has six columns and My + 1 rows, where My is count / 6 when more than six
            // are shown. For 8 goblets My is 1, giving 2 rows and 12 points, of which only the
            // first 8 are used.
            int Mx = 6;
            int My = 0;
            if (DM_Good_Show.Count <= Mx)
            {
                Mx = DM_Good_Show.Count;
            }
            else
            {
                My = DM_Good_Show.Count / Mx;
            }
            // Column j of row i sits at ((j+1)*135, (i+1)*135, 0), so the first point is at (135,
            // 135).
            double Dis = 135;
            List<Point3d> Pt_0 = new List<Point3d>();
            for (int i = 0; i < (My + 1); i++)
            {
                for (int j = 0; j < Mx; j++)
                {
                    Point3d Pt_0i = new Point3d(0, 0, 0);
                    Pt_0i.X = (j + 1) * Dis;
                    Pt_0i.Y = (i + 1) * Dis;
                    Pt_0.Add(Pt_0i);
                }
            }
            List<Plane> Arry_0 = new List<Plane>();
            for (int i = 0; i < Pt_0.Count; i++)
            {
                Plane Arry_0i = new Plane(Pt_0[i], new Vector3d(0, 0, 1));
                Arry_0.Add(Arry_0i);
            }
            List<Brep> TotalAssem = new List<Brep>();
            List<DM_Text> DM_Txt = new List<DM_Text>();
            // With display off, the method returns before setting any output.
            if (!BDi) return;
            for (int i = 0; i < MaxE; i++)
            {
                //Computation
                List<Circle> Inner;
                List<double> ElePara;
                List<Plane> PlaneArray;
                List<Curve> TendonArray;
                Brep BrepAssem;
                // Only the assembled brep from BasicBrep is used.
                DM_Good_Show[i].BasicBrep(out Inner, out ElePara, out PlaneArray, out TendonArray, out BrepAssem);
                //trans
                BrepAssem.Transform(Transform.PlaneToPlane(DM_Good_Show[i].BasePlane, Arry_0[i]));
                if(!(BrepAssem == null)) TotalAssem.Add(BrepAssem);
                // The X axis runs along world X and the Y axis along world Z, so the text stands
                // upright facing the -Y direction.
                Plane TP = new Plane(new Point3d(0,0,0),new Point3d(1,0,0),new Point3d(0,0,1));
                //Text
                BoundingBox TBox = BrepAssem.GetBoundingBox(false);
                // The origin is raised from the bounding-box centre by half the box height plus
                // 30, which puts the label 30 units above the top of the box.
                TP.Origin = TBox.Center+new Vector3d(0,0,new Box(TBox).Z.Length*0.5+30);
                // The label is the zero-based position in the shown list at text height 10, so
                // label 0 marks the oldest goblet shown.
                Rhino.Display.Text3d text = new Rhino.Display.Text3d(i.ToString(),TP,10);
                DM_Txt.Add(new DM_Text(text));
            }
            DA.SetDataList(0, TotalAssem);
            DA.SetDataList(1, DM_Txt);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("486c7754-3ff9-4b07-ad69-c5b6298acd55");
    }
}
