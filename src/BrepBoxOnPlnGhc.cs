/*
 * Builds a box on a chosen plane from three side lengths using DM_Brep.CreateBoxBase. The result
 * is output both as a Brep and as a Box, and the Box output is hidden from preview. A context menu
 * item adds a number slider to each side-length input that has nothing wired. Each slider starts
 * at the input's stored default, and the component then solves again.
 */
using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class BrepBoxOnPlnGhc : GH_Component
    {
        #region Constructor
        public BrepBoxOnPlnGhc() : base("基础盒子", "BoxOnPln", "Create a box on base plane", "RENRITIA", "曲面")
        {
        }
        #endregion
        #region Exposure

        public override GH_Exposure Exposure => GH_Exposure.secondary;
        #endregion

        #region Windows form
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem autoBatItem = new ToolStripMenuItem();
            autoBatItem.Text = "自动展开电池";
            // Inputs 1 to 3 are the X, Y and Z side lengths. Each gets the same slider setup, but
            // only when no source feeds it.
            autoBatItem.Click += (o, e) =>
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var inputParams = Params.Input[1];

                        var sliderComp = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        sliderComp.CreateAttributes();
                        sliderComp.Name = inputParams.Name;
                        sliderComp.NickName = inputParams.Name;
                        // A range of 1 to 500 with two decimals keeps lengths positive and
                        // includes the default of 200.
                        sliderComp.Slider.Minimum = 1;
                        sliderComp.Slider.Maximum = 500;
                        sliderComp.Slider.DecimalPlaces = 2;
                        var p = inputParams as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        // The stored default is a double while SetSliderValue takes a decimal,
                        // hence the cast. The default registered below ensures the first item of
                        // the first branch exists.
                        sliderComp.SetSliderValue((decimal)p.PersistentData.Branches[0][0].Value);

                        // Offsets the slider 230 units left of the input grip and 10 up, so it
                        // sits beside its wire.
                        sliderComp.Attributes.Pivot =
                            new System.Drawing.PointF(
                                inputParams.Attributes.Pivot.X - 230,
                                inputParams.Attributes.Pivot.Y - 10);
                        doc.AddObject(sliderComp, false);
                        inputParams.AddSource(sliderComp);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var inputParams = Params.Input[2];

                        var sliderComp = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        sliderComp.CreateAttributes();
                        sliderComp.Name = inputParams.Name;
                        sliderComp.NickName = inputParams.Name;
                        sliderComp.Slider.Minimum = 1;
                        sliderComp.Slider.Maximum = 500;
                        sliderComp.Slider.DecimalPlaces = 2;
                        var p = inputParams as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        sliderComp.SetSliderValue((decimal)p.PersistentData.Branches[0][0].Value);

                        sliderComp.Attributes.Pivot =
                            new System.Drawing.PointF(
                                inputParams.Attributes.Pivot.X - 230,
                                inputParams.Attributes.Pivot.Y - 10);
                        doc.AddObject(sliderComp, false);
                        inputParams.AddSource(sliderComp);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var inputParams = Params.Input[3];

                        var sliderComp = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        sliderComp.CreateAttributes();
                        sliderComp.Name = inputParams.Name;
                        sliderComp.NickName = inputParams.Name;
                        sliderComp.Slider.Minimum = 1;
                        sliderComp.Slider.Maximum = 500;
                        sliderComp.Slider.DecimalPlaces = 2;
                        var p = inputParams as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        sliderComp.SetSliderValue((decimal)p.PersistentData.Branches[0][0].Value);

                        sliderComp.Attributes.Pivot =
                            new System.Drawing.PointF(
                                inputParams.Attributes.Pivot.X - 230,
                                inputParams.Attributes.Pivot.Y - 10);
                        doc.AddObject(sliderComp, false);
                        inputParams.AddSource(sliderComp);
                    }

                    // Solves again so the new sliders' values take effect at once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(autoBatItem);
        }
        #endregion

        #region Input And Output
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // These defaults let the component solve with no wiring at all: the World XY plane and
            // a 200 x 200 x 200 box.
            pManager.AddPlaneParameter("作业面", "P", "Base plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("边长X", "X", "Side length on X axis", GH_ParamAccess.item, 200);
            pManager.AddNumberParameter("边长Y", "Y", "Side length on Y axis", GH_ParamAccess.item, 200);
            pManager.AddNumberParameter("边长Z", "Z", "Side length on Z axis", GH_ParamAccess.item, 200);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("实体", "B", "Brep", GH_ParamAccess.item);
            pManager.AddBoxParameter("盒子", "B", "Box", GH_ParamAccess.item);
            // Hides the Box output's preview, so only the Brep output is drawn in the viewport.
            pManager[1].Hidden = true;
        }
        #endregion

        #region Main
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Here you need to declare variables and set them to 
            // correspond with the inputs and outputs you specified 
            // when creating the component.
            Rhino.Geometry.Plane inputPlane = Plane.Unset;
            double x = double.NaN;
            double y = double.NaN;
            double z = double.NaN;

            DM_Brep myBrep = new DM_Brep();

            #region UI mapper
            //输入参数
            if (!DA.GetData(0, ref inputPlane)) { return; }
            if (!DA.GetData(1, ref x)) { return; }
            if (!DA.GetData(2, ref y)) { return; }
            if (!DA.GetData(3, ref z)) { return; }
            #endregion

            // The same Box value feeds both outputs: once converted with ToBrep, and once as the
            // box itself.
            Rhino.Geometry.Box newBox = myBrep.CreateBoxBase(inputPlane, x, y, z);
            DA.SetData(0, newBox.ToBrep());
            DA.SetData(1, (object)newBox);
        }
        #endregion

        #region Property
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return RENRITIA.Properties.Resources.BrepBoxOnBaseIcon;

            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("EA314A1D-41E3-4445-9E72-B565E7A5F4FE");
        #endregion

    }
}
