/*
 * Provides a Grasshopper component that takes a black-and-white bitmap, an optional texture
 * bitmap, two bevel sizes, an iteration count and two flags, and outputs the bitmap returned by
 * DM_Bitmap.BumpFastBoxBlur. A context-menu item connects number sliders and boolean toggles to
 * whichever of inputs 2 to 6 are still unwired, seeds each control from that input's persistent
 * value, and then forces a recompute. SolveInstance runs the bump only when the run flag is true.
 * Otherwise it passes the input bitmap through unchanged.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;


namespace RENRITIA.DMComponent
{
    public class BmpBWBumpGhc : GH_Component
    {
        public BmpBWBumpGhc()
            : base("位图黑白拱起", "BmpBWBump", "Bump a black-white bitmap", "DM", "位图")
        { }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Adds a menu entry that turns the unconnected numeric and boolean inputs into canvas
        /// controls, so their values can be changed without editing the parameter's stored value.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {

           
            var btnAutoSetSlider = new System.Windows.Forms.ToolStripMenuItem();
            btnAutoSetSlider.Text = "自动展开电池";
            btnAutoSetSlider.Click += (o, e) =>
            {
                // The handler does nothing when the component is not in a document, because the
                // new controls must be added to one.
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // Each block runs only when the input has no wires, so clicking the entry
                    // again does not stack extra sliders on inputs that already have a source.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        //get param
                        var input = Params.Input[2];
                        //create slider and set value and location
                        var slider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = input.Name;
                        slider.NickName = input.Name;
                        // The two bevel-size sliders run from 0 to 100 in whole steps, which keeps
                        // them inside the byte range SolveInstance casts the sizes to.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 100;
                        slider.Slider.DecimalPlaces = 0;

                        var persistent = input as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;

                        // The slider starts at the first item of the input's persistent data,
                        // which is the default registered in RegisterInputParams (50 here) unless
                        // the user changed it.
                        slider.SetSliderValue(persistent.PersistentData.Branches[0][0].Value);
                        // Placed 200 units left of and 10 above the input grip, so the slider sits
                        // to the left of the component next to the input it feeds.
                        slider.Attributes.Pivot = new PointF(
                            input.Attributes.Pivot.X - 200,
                            input.Attributes.Pivot.Y - 10);

                        // The slider has to be in the document before AddSource wires it; the
                        // false argument means no undo record is made for adding it.
                        doc.AddObject(slider, false);


                        input.AddSource(slider);
                    }



                    if (Params.Input[3].SourceCount == 0)
                    {
                        var input = Params.Input[3];
                        //create slider and set value and location
                        var slider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = input.Name;
                        slider.NickName = input.Name;
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 100;
                        slider.Slider.DecimalPlaces = 0;

                        var persistent = input as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;

                        slider.SetSliderValue(persistent.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(
                            input.Attributes.Pivot.X - 200,
                            input.Attributes.Pivot.Y - 10);

                        doc.AddObject(slider, false);


                        input.AddSource(slider);
                    }

                    if (Params.Input[4].SourceCount == 0)
                    {
                        var input = Params.Input[4];
                        //create slider and set value and location
                        var slider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = input.Name;
                        slider.NickName = input.Name;
                        slider.Slider.Minimum = 0;
                        // The iteration slider is limited to 0 to 10 and is seeded from the
                        // default of 1.
                        slider.Slider.Maximum = 10;
                        slider.Slider.DecimalPlaces = 0;

                        var persistent = input as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Integer>;

                        slider.SetSliderValue(persistent.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(
                            input.Attributes.Pivot.X - 200,
                            input.Attributes.Pivot.Y - 10);

                        doc.AddObject(slider, false);


                        input.AddSource(slider);
                    }

                    if (Params.Input[5].SourceCount == 0)
                    {
                        var input = Params.Input[5];
                        //create toggle and set value and location
                        var booBtn = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        // Toggles go 130 units left and 11 up, closer than the sliders, and take
                        // the input's persistent boolean (false by default) as their starting
                        // state.
                        booBtn.CreateAttributes();
                        booBtn.Name = input.Name;
                        booBtn.NickName = input.Name;
                        var persistent = input as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        booBtn.Value = persistent.PersistentData.Branches[0][0].Value;
                        booBtn.Attributes.Pivot = new PointF(
                            input.Attributes.Pivot.X - 130,
                            input.Attributes.Pivot.Y - 11);
                        doc.AddObject(booBtn, false);
                        input.AddSource(booBtn);
                    }

                    if (Params.Input[6].SourceCount == 0)
                    {
                        var input = Params.Input[6];
                        //create toggle and set value and location
                        var booBtn = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        booBtn.CreateAttributes();
                        booBtn.Name = input.Name;
                        booBtn.NickName = input.Name;
                        var persistent = input as Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        booBtn.Value = persistent.PersistentData.Branches[0][0].Value;
                        booBtn.Attributes.Pivot = new PointF(
                            input.Attributes.Pivot.X - 130,
                            input.Attributes.Pivot.Y - 11);
                        doc.AddObject(booBtn, false);
                        input.AddSource(booBtn);
                    }


                    // Expiring with recompute set to true makes the component solve again, so it
                    // reads from the newly connected controls.
                    ExpireSolution(true);
                }
            };

            menu.Items.Add(btnAutoSetSlider);
        }



        /// <summary>
        /// SolveInstance and the menu handler read inputs by index (2 to 6 in the handler), so the
        /// order of registration here must stay as it is.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddGenericParameter("纹理*", "T*", "Texure bitmap", GH_ParamAccess.item);
            pManager.AddIntegerParameter("大小X", "Sx", "Size of bevel on x direction", GH_ParamAccess.item, 50);
            pManager.AddIntegerParameter("大小Y", "Sy", "Size of bevel on y direction", GH_ParamAccess.item, 50);
            pManager.AddIntegerParameter("迭代", "I", "Iteration",GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("混合","B", "True = Blending texture", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);

            // Only the texture is optional; the bitmap has no default, so without it SolveInstance
            // returns early.
            pManager[1].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DM_Bitmap inputBmpBlackWhite = null;
            DM_Bitmap inputTextureBmp = null;
            var sizeX = 0;
            var sizeY = 0;
            var iterate = 0;
            var ifNBlending = false;
            var ifCalculate = false;

            // A missing bitmap or a failed read of any of inputs 2 to 6 ends the solve with no
            // output; the read at index 1 may fail, which leaves the texture null.
            if (!DA.GetData(0, ref inputBmpBlackWhite)) return;
            DA.GetData(1, ref inputTextureBmp);
            if (!DA.GetData(2, ref sizeX)) return;
            if (!DA.GetData(3, ref sizeY)) return;
            if (!DA.GetData(4, ref iterate)) return;
            if (!DA.GetData(5, ref ifNBlending)) return;
            if (!DA.GetData(6, ref ifCalculate)) return;

            // When the run flag is false, the incoming DM_Bitmap object goes to the output
            // untouched.
            if (ifCalculate)
            {
                Bitmap ab = null;

                // With no texture connected, BumpFastBoxBlur receives a null Bitmap as its second
                // argument.
                if (inputTextureBmp != null)
                    ab = inputTextureBmp.Bmp;

                // The sizes are cast to byte with no range check, so values wrap modulo 256: 300
                // becomes 44 and -1 becomes 255.
                var fff = new DM_Bitmap().BumpFastBoxBlur(inputBmpBlackWhite.Bmp, ab, (byte)sizeX, (byte) sizeY, iterate,  ifNBlending);

                // Reassigning the local variable lets the single SetData call below serve both the
                // run and the pass-through cases.
                inputBmpBlackWhite = new DM_Bitmap(fff);

            }

            DA.SetData(0, inputBmpBlackWhite);
        }

        protected override Bitmap Icon => Properties.Resources.BmpBWBumpIcon;

        public override Guid ComponentGuid => new Guid("98F60E7B-7930-489E-87BE-5ACDF42B3369");
    }
}
