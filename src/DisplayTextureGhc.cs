/*
 * Builds display-material textures in Grasshopper: it takes a Rhino material and a bitmap, runs
 * the bitmap through a 24bpp conversion, an optional colour invert, a luminance remap and a 32bpp
 * ARGB conversion, and then assigns the resulting Rhino textures to the diffuse, transparency,
 * bump and environment slots of a copy of the material. SolveInstance does all of this in one pass
 * and outputs the material, the bitmap wrapper and the render texture. A context-menu item wires
 * default upstream objects into inputs that have no source, and then re-solves the component.
 * Input indices 0–9 are shared by RegisterInputParams, the menu handler and SolveInstance, so all
 * three depend on the same parameter order.
 */
#region Using
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using Accord.Imaging.Filters;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.DocObjects;
using Rhino.Collections;

using Rhino.Render;
using System.Drawing.Imaging;
using Rhino.Runtime;
#endregion

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Grasshopper component that turns a bitmap into material textures and reports the processed
    /// texture alongside the material.
    /// </summary>
    public class DisplayTextureGhc : GH_Component
    {
        /// <summary>
        /// Places the component in the secondary group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// The base constructor takes the display name, nickname, description, category and
        /// subcategory, in that order.
        /// </summary>
        public DisplayTextureGhc()
          : base("显示材质贴图", "DisTexture",
              "Proceed bitmap as texture add to Display Material. Note: bump texture only visible under Rendered view mode.",
              "RENRITIA", "显示")
        {
        }

        /// <summary>
        /// Adds a menu item that fills each empty input, except the bitmap at index 1, with a
        /// matching upstream object on the canvas.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem expanBatteryMi = new ToolStripMenuItem();
            expanBatteryMi.Text = "自动展开电池";
            expanBatteryMi.Click += delegate
            {
                // The handler does nothing unless the component belongs to a Grasshopper document.
                var doc = base.OnPingDocument();
                if (null != doc)
                {
                    // The material input receives a new DisplayMaterialSimpleGhc placed 75 units
                    // to its left, and that component's first output is wired in.
                    if (base.Params.Input[0].SourceCount == 0)
                    {
                        //  创建参数
                        var previousParam = base.Params.Input[0];
                        DisplayMaterialSimpleGhc component = new DisplayMaterialSimpleGhc();
                        component.CreateAttributes();
                        component.Attributes.Pivot = new PointF(previousParam.Attributes.Pivot.X - 75, previousParam.Attributes.Pivot.Y - 00);
                        doc.AddObject(component, false, int.MaxValue);
                        previousParam.AddSource(component.Params.Output[0]);
                    }
                    // Toggles copy the input's name and read its stored default, from the first
                    // item of the first branch, so the canvas value matches the value the
                    // component was already using.
                    if (base.Params.Input[2].SourceCount == 0)
                    {
                        //  创建参数
                        var previousParam = base.Params.Input[2];
                        GH_BooleanToggle component = new GH_BooleanToggle();
                        component.CreateAttributes();
                        component.Name = previousParam.Name;
                        component.NickName = previousParam.Name;
                        var booleanP = previousParam as GH_PersistentParam<GH_Boolean>;
                        component.Value = booleanP.PersistentData.Branches[0][0].Value;
                        // Toggles sit 130 units left and 11 units up from the input grip.
                        component.Attributes.Pivot = new PointF(previousParam.Attributes.Pivot.X - 130, previousParam.Attributes.Pivot.Y - 11);
                        doc.AddObject(component, false, int.MaxValue);
                        previousParam.AddSource(component);
                    }
                    // Sliders for the cull and transparency inputs run from 0 to 1 with two
                    // decimals and snap at 0.5. They start at the input's stored default, for
                    // example 0.5 for transparency.
                    if (base.Params.Input[3].SourceCount == 0)
                    {
                        //  创建参数
                        var previousParam = base.Params.Input[3];
                        GH_NumberSlider component = new GH_NumberSlider();
                        component.CreateAttributes();
                        component.Name = previousParam.Name;
                        component.NickName = previousParam.Name;
                        component.Slider.Minimum = 0;
                        component.Slider.Maximum = 1;
                        component.Slider.DecimalPlaces = 2;
                        var doubleP = previousParam as GH_PersistentParam<GH_Number>;
                        component.SetSliderValue((decimal)doubleP.PersistentData.Branches[0][0].Value);
                        var snapRanges = new List<Grasshopper.GUI.Base.SliderSnapRange>();
                        snapRanges.Add(new Grasshopper.GUI.Base.SliderSnapRange(0.5m));
                        component.Slider.SetSnapRanges(snapRanges);
                        // Sliders are offset further left (197 units) than toggles, which leaves
                        // room for the wider slider body.
                        component.Attributes.Pivot = new PointF(previousParam.Attributes.Pivot.X - 197, previousParam.Attributes.Pivot.Y - 10);
                        doc.AddObject(component, false, int.MaxValue);
                        previousParam.AddSource(component);
                    }
                    if (base.Params.Input[4].SourceCount == 0)
                    {
                        //  创建参数
                        var previousParam = base.Params.Input[4];
                        GH_NumberSlider component = new GH_NumberSlider();
                        component.CreateAttributes();
                        component.Name = previousParam.Name;
                        component.NickName = previousParam.Name;
                        component.Slider.Minimum = 0;
                        component.Slider.Maximum = 1;
                        component.Slider.DecimalPlaces = 2;
                        var doubleP = previousParam as GH_PersistentParam<GH_Number>;
                        component.SetSliderValue((decimal)doubleP.PersistentData.Branches[0][0].Value);
                        var snapRanges = new List<Grasshopper.GUI.Base.SliderSnapRange>();
                        snapRanges.Add(new Grasshopper.GUI.Base.SliderSnapRange(0.5m));
                        component.Slider.SetSnapRanges(snapRanges);
                        component.Attributes.Pivot = new PointF(previousParam.Attributes.Pivot.X - 197, previousParam.Attributes.Pivot.Y - 10);
                        doc.AddObject(component, false, int.MaxValue);
                        previousParam.AddSource(component);
                    }
                    if (base.Params.Input[5].SourceCount == 0)
                    {
                        //  创建参数
                        var previousParam = base.Params.Input[5];
                        GH_BooleanToggle component = new GH_BooleanToggle();
                        component.CreateAttributes();
                        component.Name = previousParam.Name;
                        component.NickName = previousParam.Name;
                        var booleanP = previousParam as GH_PersistentParam<GH_Boolean>;
                        component.Value = booleanP.PersistentData.Branches[0][0].Value;
                        component.Attributes.Pivot = new PointF(previousParam.Attributes.Pivot.X - 130, previousParam.Attributes.Pivot.Y - 11);
                        doc.AddObject(component, false, int.MaxValue);
                        previousParam.AddSource(component);
                    }
                    if (base.Params.Input[6].SourceCount == 0)
                    {
                        //  创建参数
                        var previousParam = base.Params.Input[6];
                        GH_BooleanToggle component = new GH_BooleanToggle();
                        component.CreateAttributes();
                        component.Name = previousParam.Name;
                        component.NickName = previousParam.Name;
                        var booleanP = previousParam as GH_PersistentParam<GH_Boolean>;
                        component.Value = booleanP.PersistentData.Branches[0][0].Value;
                        component.Attributes.Pivot = new PointF(previousParam.Attributes.Pivot.X - 130, previousParam.Attributes.Pivot.Y - 11);
                        doc.AddObject(component, false, int.MaxValue);
                        previousParam.AddSource(component);
                    }
                    if (base.Params.Input[7].SourceCount == 0)
                    {
                        //  创建参数
                        var previousParam = base.Params.Input[7];
                        GH_BooleanToggle component = new GH_BooleanToggle();
                        component.CreateAttributes();
                        component.Name = previousParam.Name;
                        component.NickName = previousParam.Name;
                        var booleanP = previousParam as GH_PersistentParam<GH_Boolean>;
                        component.Value = booleanP.PersistentData.Branches[0][0].Value;
                        component.Attributes.Pivot = new PointF(previousParam.Attributes.Pivot.X - 130, previousParam.Attributes.Pivot.Y - 11);
                        doc.AddObject(component, false, int.MaxValue);
                        previousParam.AddSource(component);
                    }
                    if (base.Params.Input[8].SourceCount == 0)
                    {
                        //  创建参数
                        var previousParam = base.Params.Input[8];
                        GH_BooleanToggle component = new GH_BooleanToggle();
                        component.CreateAttributes();
                        component.Name = previousParam.Name;
                        component.NickName = previousParam.Name;
                        var booleanP = previousParam as GH_PersistentParam<GH_Boolean>;
                        component.Value = booleanP.PersistentData.Branches[0][0].Value;
                        component.Attributes.Pivot = new PointF(previousParam.Attributes.Pivot.X - 130, previousParam.Attributes.Pivot.Y - 11);
                        doc.AddObject(component, false, int.MaxValue);
                        previousParam.AddSource(component);
                    }
                    if (base.Params.Input[9].SourceCount == 0)
                    {
                        //  创建参数
                        var previousParam = base.Params.Input[9];
                        GH_BooleanToggle component = new GH_BooleanToggle();
                        component.CreateAttributes();
                        component.Name = previousParam.Name;
                        component.NickName = previousParam.Name;
                        var booleanP = previousParam as GH_PersistentParam<GH_Boolean>;
                        component.Value = booleanP.PersistentData.Branches[0][0].Value;
                        component.Attributes.Pivot = new PointF(previousParam.Attributes.Pivot.X - 130, previousParam.Attributes.Pivot.Y - 11);
                        doc.AddObject(component, false, int.MaxValue);
                        previousParam.AddSource(component);
                    }
                    // Expiring with recompute makes the component solve again right away with the
                    // newly wired sources.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(expanBatteryMi);
        }

        /// <summary>
        /// The registration order fixes the input indices used elsewhere: 0 material, 1 bitmap, 2
        /// invert, 3 cull, 4 transparency, 5–8 slot flags, 9 run.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("材质", "M", "DocObjects.Material", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddBooleanParameter("反色", "I", "Manual colour invert, True = Invert colour", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("去黑", "C", "Cull black pixel [0, 1]", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("透度", "T", "Transparent texture [0, 1]", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("漫反", "D", "True = Diffuse map", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("透明", "O", "True = Opacity map", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("凹凸", "B", "True = Bump map. Bump texture only visible under Rendered view mode.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("环境", "E", "True = Environment map", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // Set bitmap parameter to optional 
            this.Params.Input[1].Optional = true;
        }

        /// <summary>
        /// Outputs are 0 material, 1 bitmap wrapper and 2 render texture. The render texture is
        /// only set when textures are actually built.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("材质", "M", "DocObjects.Material", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddGenericParameter("贴图", "T", "RenderTexture", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads every input, copies the material, and when running with a usable bitmap and at
        /// least one slot flag it processes the image and assigns textures before writing the
        /// outputs.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Material material = null;
            DM_Bitmap DM_bmp = null;
            Bitmap bmpForConvert = null;
            bool invert = false;
            double cullLuminance = 0.5;
            double transparency = 0.5;
            bool enableD = false, enableO = false, enableB = false, enableE = false, offer = false;
            // Without a material the component exits and sets no outputs.
            if (!DA.GetData(0, ref material)) return;
            // The bitmap input is first read as a DM_Bitmap. If that leaves it null, the same
            // input is read as a plain Bitmap and wrapped, so either type can be connected.
            DA.GetData(1, ref DM_bmp);
            if (DM_bmp == null)
            {
                DA.GetData(1, ref bmpForConvert);
                DM_bmp = new DM_Bitmap(bmpForConvert);
            }
            // Every remaining input has to yield a value. If any read fails, the solve stops
            // before any output is set.
            if (!DA.GetData(2, ref invert)) return;
            if (!DA.GetData(3, ref cullLuminance)) return;
            if (!DA.GetData(4, ref transparency)) return;
            if (!DA.GetData(5, ref enableD)) return;
            if (!DA.GetData(6, ref enableO)) return;
            if (!DA.GetData(7, ref enableB)) return;
            if (!DA.GetData(8, ref enableE)) return;
            if (!DA.GetData(9, ref offer)) return;

            //Get the active Rhino document
            RhinoDoc doc = RhinoDoc.ActiveDoc;

            // Working on a copy keeps the upstream material unchanged when textures are added.
            Rhino.DocObjects.Material newMat = new Material();
            newMat.CopyFrom(material);

            // When the bitmap or its inner image is null, running still outputs the unmodified
            // copy and no render texture.
            if (offer && DM_bmp != null && DM_bmp.Bmp != null)
            {
                if (!enableD && !enableO && !enableB && !enableE)
                {
                    // With no slot enabled, the original input material is passed through instead
                    // of the copy.
                    newMat = material;
                }
                else
                {
                    //创建贴图
                    Bitmap bmp = DM_bmp.Bmp;
                    Bitmap clone = (Bitmap)bmp.Clone();
                    if (bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed || bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                    {
                        clone.Dispose();
                        // A full-size 24bpp RGB copy gives the invert and luminance filters below
                        // one fixed pixel format to work on.
                        clone = bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    }
                    // Each filter step disposes the previous clone after replacing it, so only one
                    // intermediate image is held at a time.
                    if (invert)
                    {
                        var invertFilter = new Invert();
                        Bitmap inverted = invertFilter.Apply(clone);
                        clone.Dispose();
                        clone = inverted;
                    }
                    // HSLLinear maps luminance from [cull, 1] onto [0, 1], and luminance at or
                    // below the cull value becomes black. For example, with cull 0.4 a pixel at
                    // luminance 0.7 becomes (0.7−0.4)/0.6 = 0.5. Saturation is mapped identically,
                    // so it is left unchanged.
                    if (cullLuminance > 0)
                    {
                        var cullFilter = new HSLLinear();
                        cullFilter.InLuminance = new Accord.Range((float)cullLuminance, 1f);
                        cullFilter.OutLuminance = new Accord.Range(0f, 1f);
                        cullFilter.InSaturation = new Accord.Range(0f, 1f);
                        cullFilter.OutSaturation = new Accord.Range(0f, 1f);
                        cullFilter.ApplyInPlace(clone);
                    }
                    // A 32bpp ARGB copy adds an alpha channel, which the transparency step and
                    // MakeTransparent below need.
                    Bitmap argbClone = clone.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    clone.Dispose();
                    clone = argbClone;
                    // Transparency is applied only for values from 0 up to but not including 1. A
                    // value of 1 or more, or a negative value, leaves the alpha as it is.
                    if (transparency >= 0 && transparency < 1)
                        new DM_Bitmap().Transparent(clone, transparency);
                    // create Rhino texture
                    RenderTexture renderTxt = RenderTexture.NewBitmapTexture(clone, doc);
                    // This single texture is shared by the opacity, bump and environment slots.
                    // The diffuse slot gets its own copy.
                    Texture texture = renderTxt.SimulatedTexture(RenderTexture.TextureGeneration.Disallow, -1, null).Texture();
                    // add texture to material
                    if (enableD)
                    {
                        // The diffuse copy turns pure black transparent when culling is active.
                        // Pixels pushed to black by the luminance remap then disappear from the
                        // colour map, while the shared texture keeps them.
                        Bitmap colorClone = (Bitmap)clone.Clone();
                        if (cullLuminance > 0) colorClone.MakeTransparent(Color.Black);
                        RenderTexture colorRenderTxt = RenderTexture.NewBitmapTexture(colorClone, doc);
                        Texture colorTexture = colorRenderTxt.SimulatedTexture(RenderTexture.TextureGeneration.Disallow, -1, null).Texture();
                        // The bitmap copy is disposed once its render texture and texture have
                        // been built from it.
                        colorClone.Dispose();

                        colorTexture.Enabled = true;
                        newMat.SetTexture(colorTexture, TextureType.Bitmap);
                    }
                    if (enableO)
                    {
                        texture.Enabled = true;
                        newMat.SetTexture(texture, TextureType.Transparency);
                    }
                    // With opacity off, the input material's own transparency texture is carried
                    // over and enabled. If it has none, the processed texture is still assigned
                    // but disabled.
                    if (!enableO)
                    {
                        Texture transparencyTxt = material.GetTransparencyTexture();
                        if (transparencyTxt != null)
                        {
                            transparencyTxt.Enabled = true;
                            newMat.SetTexture(transparencyTxt, TextureType.Transparency);
                            transparencyTxt.Dispose();
                        }
                        if (transparencyTxt == null)
                        {
                            texture.Enabled = false;
                            newMat.SetTexture(texture, TextureType.Transparency);
                        }
                    }
                    // Bump and environment slots are only touched when at least one of them is
                    // enabled. Otherwise they keep whatever the copied material already held.
                    if (enableB || enableE)
                    {
                        if (enableB)
                        {
                            texture.Enabled = true;
                            newMat.SetTexture(texture, TextureType.Bump);
                        }
                        // An unselected bump slot keeps the input material's bump texture when it
                        // has one. Otherwise it receives the processed texture in a disabled
                        // state.
                        if (!enableB)
                        {
                            Texture bumpTxt = material.GetBumpTexture();
                            if (bumpTxt != null)
                            {
                                bumpTxt.Enabled = true;
                                newMat.SetTexture(bumpTxt, TextureType.Bump);
                                bumpTxt.Dispose();
                            }
                            if (bumpTxt == null)
                            {
                                texture.Enabled = false;
                                newMat.SetTexture(texture, TextureType.Bump);
                            }
                        }
                        if (enableE)
                        {
                            texture.Enabled = true;
                            newMat.SetTexture(texture, TextureType.Emap);
                        }
                        // The environment slot follows the same rule: keep the input's texture if
                        // present, or else assign the processed texture disabled.
                        if (!enableE)
                        {
                            Texture environmentTxt = material.GetEnvironmentTexture();
                            if (environmentTxt != null)
                            {
                                environmentTxt.Enabled = true;
                                newMat.SetTexture(environmentTxt, TextureType.Emap);
                                environmentTxt.Dispose();
                            }
                            if (environmentTxt == null)
                            {
                                texture.Enabled = false;
                                newMat.SetTexture(texture, TextureType.Emap);
                            }
                        }
                    }
                    // Committing pushes the texture assignments into the material before it is
                    // output.
                    newMat.CommitChanges();
                    clone.Dispose();
                    // The render texture output is only filled on this path, so the other paths
                    // leave output 2 empty.
                    DA.SetData(2, renderTxt);
                }
            }
            // When the component is not set to run, the original material object is passed through
            // and any copy is discarded.
            if (!offer) newMat = material;

            DA.SetData(0, newMat);
            DA.SetData(1, DM_bmp);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.DisplayTextureIcon;
            }
        }

        public override Guid ComponentGuid
        {
            // This fixed GUID identifies the component in saved definitions, so changing it breaks
            // existing files that use it.
            get { return new Guid("AF1C1C92-680D-4F27-9EFD-EF2C20DC1D15"); }
        }
    }
}
