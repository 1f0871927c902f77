/*
 * A hidden, obsolete Grasshopper component that turns a bitmap into Rhino textures and writes them
 * into a copy of a display material's diffuse, transparency, bump and environment slots.
 * SolveInstance copies the input material and makes a 32-bit ARGB clone of the bitmap. From that
 * clone it builds one texture for the diffuse and opacity slots and another for the bump and
 * environment slots, whose RenderTexture is also output. For each slot it either installs the new
 * texture or keeps the input's own. The context menu can create and wire sources for unconnected
 * inputs, and it toggles blackTrans_ON; both actions recompute the solution.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using RENRITIA.Properties;
using Rhino.DocObjects;
using Rhino.Render;
using GH_IO.Serialization;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    [Obsolete]
    public class DisplayTextureGhcOBB : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// This flag is read by SolveInstance. It starts off and is flipped by the second
        /// context-menu item.
        /// </summary>
        bool blackTrans_ON = false;
        /// <summary>
        /// Initializes a new instance of the DisplayTextureGhcOBB class.
        /// </summary>
        public DisplayTextureGhcOBB()
            : base("显示材质贴图*旧", "DisTextureOBB",
                "Proceed bitmap as texture add to Display Material. Note: bump texture only visible under Rendered view mode.",
                "DM", "显示")
        {
        }

        /// <summary>
        /// Adds two items to this component's right-click menu. Both act on this instance and end
        /// by expiring the solution, so SolveInstance reruns with the new wiring or flag.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem componentsOnOffOption = new ToolStripMenuItem();
            componentsOnOffOption.Text = "自动展开电池";
            componentsOnOffOption.Click += (o, e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Each block below runs only for an input with no sources. Existing wires are
                    // never replaced, and clicking again adds nothing for inputs that are already
                    // fed.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        var param = Params.Input[0];
                        // The material input is fed from the first output of a new
                        // DisplayMaterialSimpleGhc component, placed 75 units to the left of the
                        // input grip.
                        DisplayMaterialSimpleGhc toggle = new DisplayMaterialSimpleGhc();
                        toggle.CreateAttributes();
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 75, param.Attributes.Pivot.Y - 0);
                        doc.AddObject(toggle, false, int.MaxValue);
                        param.AddSource(toggle.Params.Output[0]);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // A slider range of 0 to 1 with two decimals matches the [0, 1]
                        // transparency described for this input.
                        slider.Slider.Minimum = 0;
                        slider.Slider.Maximum = 1;
                        slider.Slider.DecimalPlaces = 2;
                        var persistantParam = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Number>;
                        // The starting value comes from the input's persistent data, read at
                        // branch 0, item 0. For an untouched input this is the 0.5 default
                        // registered in RegisterInputParams.
                        slider.SetSliderValue((decimal)persistantParam.PersistentData.Branches[0][0].Value);
                        System.Collections.Generic.List<Grasshopper.GUI.Base.SliderSnapRange> sliderSnapRanges = new System.Collections.Generic.List<Grasshopper.GUI.Base.SliderSnapRange>();
                        // A single snap range at 0.5 lets the slider catch the middle value while
                        // dragging.
                        sliderSnapRanges.Add(new Grasshopper.GUI.Base.SliderSnapRange(0.5M));
                        slider.Slider.SetSnapRanges(sliderSnapRanges);
                        // The slider is placed 200 units left and 10 up from the input grip.
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        // Inputs 3 to 7 are booleans. Each one gets a toggle seeded from its own
                        // persistent default and placed 130 left and 11 up from its grip.
                        var param = Params.Input[3];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var persistantParam = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        toggle.Value = (bool)persistantParam.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false, int.MaxValue);
                        param.AddSource(toggle);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var persistantParam = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        toggle.Value = (bool)persistantParam.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false, int.MaxValue);
                        param.AddSource(toggle);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        var param = Params.Input[5];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var persistantParam = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        toggle.Value = (bool)persistantParam.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false, int.MaxValue);
                        param.AddSource(toggle);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var param = Params.Input[6];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var persistantParam = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        toggle.Value = (bool)persistantParam.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false, int.MaxValue);
                        param.AddSource(toggle);
                    }
                    if (Params.Input[7].SourceCount == 0)
                    {
                        // Input 7 is Run, so its generated toggle starts true from the registered
                        // default.
                        var param = Params.Input[7];
                        GH_BooleanToggle toggle = new GH_BooleanToggle();
                        toggle.CreateAttributes();
                        toggle.Name = param.Name;
                        toggle.NickName = param.Name;
                        var persistantParam = param as GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean>;
                        toggle.Value = (bool)persistantParam.PersistentData.Branches[0][0].Value;
                        toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
                        doc.AddObject(toggle, false, int.MaxValue);
                        param.AddSource(toggle);
                    }
                    // The solution is recomputed once, after all new sources are wired, rather
                    // than once per source.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(componentsOnOffOption);

            ToolStripMenuItem blackTrans = new ToolStripMenuItem();
            blackTrans.Text = "黑色像素->透明";
            // The check mark reflects the field's current state each time the menu is built.
            blackTrans.Checked = blackTrans_ON;
            blackTrans.Click += (o, e) =>
            {
                // Flipping the field has no visible effect until the expired solution reruns and
                // rebuilds the textures.
                blackTrans_ON = !blackTrans_ON;
                ExpireSolution(true);
            };
            menu.Items.Add(blackTrans);
        }


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The input indices are fixed: 0 material, 1 bitmap, 2 transparency, 3 to 6 slot
            // flags, and 7 Run. Both the menu code and SolveInstance address the inputs by these
            // numbers.
            pManager.AddGenericParameter("材质", "M", "DocObjects.Material", GH_ParamAccess.item); ;
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("透度", "T", "Transparent texture [0, 1]", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("漫反", "D", "True = Diffuse map", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("透明", "O", "True = Opacity map", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("凹凸", "B", "True = Bump map. Bump texture only visible under Rendered view mode.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("环境", "E", "True = Environment map", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // Only the bitmap is optional. Without it the component still outputs a material.
            pManager[1].Optional = true;

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("材质", "M", "DocObjects.Material", GH_ParamAccess.item);
            pManager.AddGenericParameter("贴图", "RT", "RenderTexture", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Material m_mInput = null;
            Bitmap bitmap = null;
            double _trans = 0.5;
            bool _diffuse = false;
            bool _opacity = false;
            bool _bump = false;
            bool _environment = false;
            bool _run = false;
            // A missing material stops the solve. The bitmap read is unchecked, so a missing
            // bitmap just leaves it null.
            if (!DA.GetData(0, ref m_mInput)) return;
            DA.GetData(1, ref bitmap);
            if (!DA.GetData(2, ref _trans)) return;
            if (!DA.GetData(3, ref _diffuse)) return;
            if (!DA.GetData(4, ref _opacity)) return;
            if (!DA.GetData(5, ref _bump)) return;
            if (!DA.GetData(6, ref _environment)) return;
            if (!DA.GetData(7, ref _run)) return;




            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            RenderTexture renderTexture = null;
            // The output starts as a separate copy of the input material. With Run on and no
            // bitmap, this unchanged copy is what gets output.
            Material m_mOutput = new Material();
            m_mOutput.CopyFrom(m_mInput);
            if (_run && bitmap != null)
            {
                // With all four slot flags false, the input material itself passes through and no
                // texture is made.
                if (!_diffuse && !_opacity && !_bump && !_environment) m_mOutput = m_mInput;
                else
                {
                    // The bitmap is cloned into 32-bit ARGB so the clone carries an alpha channel
                    // whatever the source pixel format.
                    Bitmap bitmapClone_warp = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    DM_Bitmap dM_Bitmap = new DM_Bitmap();
                    // The T input and this clone go to DM_Bitmap.Transparent. Both texture groups
                    // below are built from the clone after this call.
                    dM_Bitmap.Transparent(bitmapClone_warp, _trans);
                    if (_diffuse || _opacity)
                    {
                        // A second clone keeps the black-to-transparent step out of the bump and
                        // environment texture, which is built from bitmapClone_warp.
                        Bitmap bitmapClone = bitmapClone_warp.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        if (blackTrans_ON) bitmapClone.MakeTransparent(Color.Black);
                        RenderTexture rt = RenderTexture.NewBitmapTexture(bitmapClone, doc);
                        Texture t = new Rhino.DocObjects.Texture();
                        t = rt.SimulatedTexture(RenderTexture.TextureGeneration.Allow, -1, null).Texture();
                        // Each slot follows one rule. If its flag is on, the new texture is
                        // installed enabled. If the flag is off, the input material's own texture
                        // is kept enabled, or, if it has none, the new texture is stored disabled.
                        // For example, D true and O false on a material with no transparency
                        // texture gives an enabled bitmap slot and a disabled copy of the same
                        // image in the transparency slot.
                        if (_diffuse)
                        {
                            t.Enabled = true;
                            m_mOutput.SetTexture(t, TextureType.Bitmap);
                        }
                        if (!_diffuse)
                        {
                            var tx = m_mInput.GetBitmapTexture();
                            if (tx != null)
                            {
                                tx.Enabled = true;
                                m_mOutput.SetTexture(tx, TextureType.Bitmap);
                                tx.Dispose();
                            }
                            if (tx == null)
                            {
                                t.Enabled = false;
                                m_mOutput.SetTexture(t, TextureType.Bitmap);
                            }
                        }
                        if (_opacity)
                        {
                            t.Enabled = true;
                            m_mOutput.SetTexture(t, TextureType.Transparency);
                        }
                        if (!_opacity)
                        {
                            var tx = m_mInput.GetTransparencyTexture();
                            if (tx != null)
                            {
                                tx.Enabled = true;
                                m_mOutput.SetTexture(tx, TextureType.Transparency);
                                tx.Dispose();
                            }
                            if (tx == null)
                            {
                                t.Enabled = false;
                                m_mOutput.SetTexture(t, TextureType.Transparency);
                            }
                        }
                        // The texture is disposed only after every SetTexture call in this block
                        // that uses it.
                        t.Dispose();
                    }
                    // This group is built from bitmapClone_warp, so the black-pixel menu option
                    // never affects bump or environment maps.
                    if (_bump || _environment)
                    {
                        // This RenderTexture is the one sent to the RT output. It stays null
                        // unless bump or environment is requested.
                        renderTexture = Rhino.Render.RenderTexture.NewBitmapTexture(bitmapClone_warp, doc);
                        Texture t = new Rhino.DocObjects.Texture();
                        t = renderTexture.SimulatedTexture(RenderTexture.TextureGeneration.Allow, -1, null).Texture();
                        // The bump and environment slots follow the same rule as diffuse and
                        // opacity: install enabled, keep the input's own, or store disabled.
                        if (_bump)
                        {
                            t.Enabled = true;
                            m_mOutput.SetTexture(t, TextureType.Bump);
                        }
                        if (!_bump)
                        {
                            var tx = m_mInput.GetBumpTexture();
                            if (tx != null)
                            {
                                tx.Enabled = true;
                                m_mOutput.SetTexture(tx, TextureType.Bump);
                                tx.Dispose();
                            }
                            if (tx == null)
                            {
                                t.Enabled = false;
                                m_mOutput.SetTexture(t, TextureType.Bump);
                            }
                        }
                        if (_environment)
                        {
                            t.Enabled = true;
                            m_mOutput.SetTexture(t, TextureType.Emap);
                        }
                        if (!_environment)
                        {
                            var tx = m_mInput.GetEnvironmentTexture();
                            if (tx != null)
                            {
                                tx.Enabled = true;
                                m_mOutput.SetTexture(tx, TextureType.Emap);
                                tx.Dispose();
                            }
                            if (tx == null)
                            {
                                t.Enabled = false;
                                m_mOutput.SetTexture(t, TextureType.Emap);
                            }
                        }
                        t.Dispose();
                    }
                    // Commits the slot changes on the output material after both groups have run.
                    m_mOutput.CommitChanges();
                }
            }
            // With Run off, the input material passes through unchanged and the copy made above is
            // discarded.
            if (!_run) m_mOutput = m_mInput;
            DA.SetData(0, m_mOutput);
            // RT is null whenever no bump or environment texture was built, including when Run is
            // off or the bitmap is missing.
            DA.SetData(1, renderTexture);
        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.DisplayTextureIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("79C0A35A-ECE6-481E-91D1-C2225D3BFD72"); }
        }


    }
}
