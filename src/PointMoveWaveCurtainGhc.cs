/*
 * Moves a list of points in a wave-like pattern and outputs the result. The points go, together
 * with a step count, step length, wave size and z-lock flag, to DM_Point.Point3dMoveWaveCurtain.
 * SolveInstance reads the inputs in order and clamps each number to a lower bound before the call.
 * A right-click menu item can add sliders for the three numeric inputs, each seeded with the value
 * its input already holds.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// PointMoveWaveCurtainGhc类, 点集波动
    /// </summary>

    public class PointMoveWaveCurtainGhc : GH_Component
    {
        public PointMoveWaveCurtainGhc() : base("点集波动", "PMWaveC", "Move points like waving curtain", "RENRITIA", "点") { }
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// A slider is created only for an input with no source, so repeated clicks leave wired
        /// inputs alone.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem
            {
                Text = "自动展开电池"
            };
            item.Click += ((object o, EventArgs e) =>
            {
                GH_Document doc = base.OnPingDocument();
                if (doc is null)
                    return;
                if (base.Params.Input[1].SourceCount == 0)
                {
                    IGH_Param inputN = base.Params.Input[1];
                    var slider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                    slider.CreateAttributes();
                    slider.Name = inputN.Name;
                    slider.NickName = inputN.Name;
                    // The step slider runs from 1 to 10 with no decimals, matching the integer
                    // step input.
                    slider.Slider.Minimum = 1;
                    slider.Slider.Maximum = 10;
                    slider.Slider.DecimalPlaces = 0;
                    var paramN = inputN as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;
                    slider.SetSliderValue(paramN.PersistentData.Branches[0][0].Value);
                    // All three sliders sit 201 units left of their input grip and 10 above it, so
                    // they line up in a column beside the component.
                    slider.Attributes.Pivot = new System.Drawing.PointF(inputN.Attributes.Pivot.X - 201, inputN.Attributes.Pivot.Y - 10);
                    doc.AddObject(slider, false);
                    inputN.AddSource(slider);
                }
                if (base.Params.Input[2].SourceCount == 0)
                {
                    IGH_Param inputL = base.Params.Input[2];
                    var slider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                    slider.CreateAttributes();
                    slider.Name = inputL.Name;
                    slider.NickName = inputL.Name;
                    // The step length slider covers 0 to 1 with two decimals; its double default
                    // of 0.1 is cast to decimal for SetSliderValue.
                    slider.Slider.Minimum = 0;
                    slider.Slider.Maximum = 1;
                    slider.Slider.DecimalPlaces = 2;
                    var paramL = inputL as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                    slider.SetSliderValue((decimal)paramL.PersistentData.Branches[0][0].Value);
                    slider.Attributes.Pivot = new System.Drawing.PointF(inputL.Attributes.Pivot.X - 201, inputL.Attributes.Pivot.Y - 10);
                    doc.AddObject(slider, false);
                    inputL.AddSource(slider);
                }
                if (base.Params.Input[3].SourceCount == 0)
                {
                    IGH_Param inputS = base.Params.Input[3];
                    var slider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                    slider.CreateAttributes();
                    slider.Name = inputS.Name;
                    slider.NickName = inputS.Name;
                    // The wave size slider covers 0 to 10 with two decimals, which includes the
                    // default of 7.5.
                    slider.Slider.Minimum = 0;
                    slider.Slider.Maximum = 10;
                    slider.Slider.DecimalPlaces = 2;
                    var paramS = inputS as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                    slider.SetSliderValue((decimal)paramS.PersistentData.Branches[0][0].Value);
                    slider.Attributes.Pivot = new System.Drawing.PointF(inputS.Attributes.Pivot.X - 201, inputS.Attributes.Pivot.Y - 10);
                    doc.AddObject(slider, false);
                    inputS.AddSource(slider);
                }
                // Re-solves so the newly wired sliders drive the points immediately.
                ExpireSolution(true);
            });
            menu.Items.Add(item);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager) //register input plug
        {
            pManager.AddPointParameter("点集", "P", "Points", GH_ParamAccess.list);
            pManager.AddIntegerParameter("步数", "N", "Total steps of computing", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("步长", "L", "Length of each step", GH_ParamAccess.item, 0.1);
            pManager.AddNumberParameter("波长", "S", "Size of wave", GH_ParamAccess.item, 7.5);
            pManager.AddBooleanParameter("锁定z", "Z", "True = Z axis lock", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) //register output plug
        {
            pManager.AddPointParameter("点集", "P", "Points", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //hub
            List<Point3d> inputPts = new List<Point3d>();
            int inputN = 0;
            double inputL = double.NaN;
            double inputS = double.NaN;
            bool inputZ = false;

            //input data from Grasshopper
            if (!DA.GetDataList(0, inputPts)) { return; }
            if (!DA.GetData(1, ref inputN)) { return; }
            // The clamps keep the step count and step length at 0 or more, and the wave size at
            // 0.01 or more; for example, a step count of -3 becomes 0 and a wave size of 0 becomes
            // 0.01.
            inputN = Math.Max(0, inputN);
            if (!DA.GetData(2, ref inputL)) { return; }
            inputL = Math.Max(0, inputL);
            if (!DA.GetData(3, ref inputS)) { return; }
            inputS = Math.Max(0.01, inputS);
            if (!DA.GetData(4, ref inputZ)) { return; }

            //process data
            DM_Point dmP = new DM_Point();
            // The list is passed by ref, so the mover can change it in place or replace it;
            // whatever inputPts holds afterwards is what goes to the output.
            dmP.Point3dMoveWaveCurtain(ref inputPts, inputN, inputL, inputS, inputZ);

            //output data to Grasshopper
            DA.SetDataList(0, inputPts);
        }

        protected override System.Drawing.Bitmap Icon => null; //Icon: 24x24 pixels
        /// <summary>
        /// This GUID must stay fixed so saved definitions keep finding the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("ea00a653-0569-41be-b9ba-ef656334cdc6"); //message searching locations
    }
}
