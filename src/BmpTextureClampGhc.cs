/*
 * Turns a bitmap into a texture fitted to a surface. SolveInstance reads a new Brep, an original
 * Brep, a wrapped bitmap, a transparency value and a run flag. When running with a bitmap, it
 * passes face 0 of each Brep and the raw bitmap to DM_Bitmap.TextureBySurface, applies Transparent
 * with the clamped value and outputs a fresh DM_Bitmap. Otherwise the incoming bitmap, or null,
 * passes through unchanged. A context-menu item wires a 0–1 slider and a Boolean toggle to the
 * transparency and run inputs when they have no sources, then re-solves the component.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.Base;

using Rhino.DocObjects;

namespace RENRITIA.DMComponent
{
    public class BmpTextureClampGhc : GH_Component
    {
        public BmpTextureClampGhc() : base("位图贴图修正", "BmpTexCla", "Create texture that clamp to surface", "DM", "位图")
        {
        }
        public override GH_Exposure Exposure { get => GH_Exposure.quarternary; }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            //自动展开电池
            ToolStripMenuItem AutoExpanse = new ToolStripMenuItem();
            AutoExpanse.Text = "自动展开电池";
            void ClickActionAutoExpanse(Object o, EventArgs e)
            {
                // OnPingDocument gives null when the component is not placed in a document, and
                // then the click does nothing.
                GH_Document OwnerComponent = OnPingDocument();
                if (OwnerComponent != null)
                {
                    // An input gets a new slider only when it has no wires, so repeated clicks do
                    // not stack extra sources.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[3];
                        GH_NumberSlider NumSlider = new GH_NumberSlider();
                        NumSlider.CreateAttributes();
                        NumSlider.Name = Param.Name;
                        NumSlider.NickName = Param.Name;
                        NumSlider.Slider.Minimum = 0;
                        NumSlider.Slider.Maximum = 1;
                        NumSlider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> ValueParam = Param as GH_PersistentParam<GH_Number>;
                        // Seeds the slider from the input's first stored persistent value, 0.5
                        // unless edited, so wiring the slider leaves the result unchanged.
                        NumSlider.SetSliderValue(Convert.ToDecimal(ValueParam.PersistentData.Branches[0][0].Value));
                        List<SliderSnapRange> ssr = new List<SliderSnapRange>();
                        ssr.Add(new SliderSnapRange(0.5m));
                        NumSlider.Slider.SetSnapRanges(ssr);
                        // Places the slider left of the input grip: a grip pivot at (300, 120)
                        // puts the slider at (95, 110).
                        NumSlider.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 205, Param.Attributes.Pivot.Y - 10);
                        OwnerComponent.AddObject(NumSlider, false);
                        Param.AddSource(NumSlider);
                    }

                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param Param = Params.Input[4];
                        GH_BooleanToggle Bool = new GH_BooleanToggle();
                        Bool.CreateAttributes();
                        Bool.Name = Param.Name;
                        Bool.NickName = Param.Name;
                        GH_PersistentParam<GH_Boolean> ValueParam = Param as GH_PersistentParam<GH_Boolean>;
                        Bool.Value = ValueParam.PersistentData.Branches[0][0].Value;
                        Bool.Attributes.Pivot = new PointF(Param.Attributes.Pivot.X - 140, Param.Attributes.Pivot.Y - 11);
                        OwnerComponent.AddObject(Bool, false);
                        Param.AddSource(Bool);
                    }

                    // Re-solves so the new sources feed SolveInstance at once.
                    ExpireSolution(true);
                }
            }
            AutoExpanse.Click += ClickActionAutoExpanse;
            menu.Items.Add(AutoExpanse);
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("新曲面", "Sn", "New surface", GH_ParamAccess.item);
            pManager.AddBrepParameter("原曲面", "So", "Original surface", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图*", "B*", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("透明度", "T", "Transparent value [0, 1]", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // The original surface is marked optional, but SolveInstance still returns with no
            // output when that input carries no data.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rhino.Geometry.Brep NewBrep = new Rhino.Geometry.Brep();
            Rhino.Geometry.Brep OgBrep = new Rhino.Geometry.Brep();
            DM_Bitmap Btmap = null;
            double T = double.NaN;
            bool Run = false;

            if (!DA.GetData(0, ref NewBrep)) return;
            if (!DA.GetData(1, ref OgBrep)) return;
            DA.GetData(2, ref Btmap);
            if (!DA.GetData(3, ref T)) return;
            // Clamps transparency into [0, 1]: 1.4 becomes 1 and -0.2 becomes 0.
            T = Math.Max(0, Math.Min(1, T));
            if (!DA.GetData(4, ref Run)) return;

            if (Run)
            {
                if (Btmap != null)
                {
                    DM_Bitmap NBmp = new DM_Bitmap();
                    // Only face 0 of each Brep is used, so the other faces of a multi-face Brep
                    // are ignored.
                    Bitmap TextureBmp = NBmp.TextureBySurface(NewBrep.Faces[0], OgBrep.Faces[0], Btmap.Bmp);
                    new DM_Bitmap().Transparent(TextureBmp, T);
                    Btmap = new DM_Bitmap(TextureBmp);
                }
            }

            // When Run is false or no bitmap arrived, the input bitmap, possibly null, is output
            // as received.
            DA.SetData(0, Btmap);
        }
        protected override Bitmap Icon { get => null; }

        public override Guid ComponentGuid
        {
            // Grasshopper matches saved instances to this component by this Guid, so it must stay
            // constant.
            get { return new Guid("B6D6D089-B315-4A2E-9C6F-93E4C21139C5"); }
        }
    }
}
