/*
 * Passes a surface, a bitmap and a long list of settings to DM_Brep.TrimmedSurfaceReliefAI and
 * outputs the brep it returns, together with the edge curves, hole curves, split faces and an
 * information text. SolveInstance reads and clamps the inputs, warns about demo licensing and
 * missing data, and pads the four per-edge lists. It then either runs the relief or passes the
 * input surface through, and echoes every setting to the matching output so downstream components
 * can reuse the resolved values. The context-menu item first calls Set, which places and wires a
 * group of helper components kept in instance lists. It then gives each unconnected setting input
 * a slider, toggle or panel that starts from that input's current stored value.
 */
using RENRITIA.DMClass;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Inputs 0–24 and outputs 0–24 are registered in the same order with the same meaning, so an
    /// index used in SolveInstance, Set or the menu handler refers to the same setting on both
    /// sides. Outputs 25–28 hold the extra results: edge curves, hole curves, split faces and the
    /// information text.
    /// </summary>
    public class SurfaceReliefGhc : GH_Component
    {
        /// <summary>
        /// Holds at most one bitmap-loading component, created by Set and wired into input 1. Only
        /// element 0 is ever read, and Set adds only when the list is empty. Because the list is a
        /// plain instance field, the stored object is reused on later menu clicks.
        /// </summary>
        List<BmpReadGhc> loadExist = new List<BmpReadGhc>();
        /// <summary>
        /// Holds the material component created by Set. Its output 0 is wired into the texture
        /// component's input 0.
        /// </summary>
        List<DisplayMaterialSimpleGhc> matExist = new List<DisplayMaterialSimpleGhc>();
        /// <summary>
        /// Holds the texture component created by Set. It receives the material and this
        /// component's bitmap output (output 1), and two of its outputs feed the geometry and
        /// bitmap display components.
        /// </summary>
        List<DisplayTextureGhc> textureExist = new List<DisplayTextureGhc>();
        /// <summary>
        /// Holds the geometry display component. It receives the mesh from s2mExist and the
        /// texture's first output.
        /// </summary>
        List<DisplayGeometryGhc> disGeoExist = new List<DisplayGeometryGhc>();
        /// <summary>
        /// Holds the brep-to-mesh component fed by this component's surface output (output 0). Its
        /// mesh goes on to the geometry display.
        /// </summary>
        List<MeshHQByBrepGhc> s2mExist = new List<MeshHQByBrepGhc>();
        /// <summary>
        /// Holds the bitmap display component fed by the texture component's second output.
        /// </summary>
        List<DisplayBitmapGhc> disBmpExist = new List<DisplayBitmapGhc>();
        /// <summary>
        /// Registers the display name, nickname and description, and places the component under the
        /// RENRITIA tab in the 曲面 panel.
        /// </summary>
        public SurfaceReliefGhc()
          : base("曲面浮雕", "BFRelief", "Create a surface relief by bitmap",
                "RENRITIA", "曲面")
        {
        }
        /// <summary>
        /// Secondary exposure places the component in the second group of its panel rather than the
        /// first.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Creates or restores six helper components next to this one and then wires them together.
        /// Each block below has the same shape. If the list already holds an object that has been
        /// removed from the document, the same object is put back at its fixed offset. If the list
        /// is empty, a new one is made, placed and stored. A helper that is still in the document
        /// is left where the user moved it. The wiring at the end assumes every list now has an
        /// element 0.
        /// </summary>
        void Set()
        {
            #region Load Component 1
            // The loader was made on an earlier call. The block only acts if that object is no
            // longer in the document, for example after the user deleted it from the canvas.
            if (loadExist.Count > 0)
            {
                // FindObject searches this document by instance id. The false argument keeps the
                // search at the top level instead of descending into nested objects.
                if (OnPingDocument().FindObject(loadExist[0].InstanceGuid, false) == null)
                {
                    // Offsets are measured from the pivot of input 0 on this component. If that
                    // pivot is at (1000, 500), the loader lands at (700, 539), to the left and
                    // slightly below the surface input.
                    loadExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X - 300, Params.Input[0].Attributes.Pivot.Y + 39);
                    OnPingDocument().AddObject(loadExist[0], false, int.MaxValue);
                    // When the canvas shows full names, the helper and all its parameters copy
                    // Name into NickName, so they match the rest of the canvas display.
                    if (CentralSettings.CanvasFullNames == true)
                    {
                        loadExist[0].NickName = loadExist[0].Name;
                        foreach (var item in loadExist[0].Params.Input)
                        {
                            item.NickName = item.Name;
                        }
                        foreach (var item in loadExist[0].Params.Output)
                        {
                            item.NickName = item.Name;
                        }
                    }
                    // Expiring with recompute true makes the document solve again after the object
                    // is put back.
                    ExpireSolution(true);
                }
            }

            // First run for this instance: build a new loader at the same offset used when
            // restoring one.
            if (loadExist.Count == 0)
            {
                BmpReadGhc load = new BmpReadGhc();
                load.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X - 300, Params.Input[0].Attributes.Pivot.Y + 39);
                OnPingDocument().AddObject(load, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames == true)
                {
                    load.NickName = load.Name;
                    foreach (var item in load.Params.Input)
                    {
                        item.NickName = item.Name;
                    }
                    foreach (var item in load.Params.Output)
                    {
                        item.NickName = item.Name;
                    }
                }
                ExpireSolution(true);
                // The loader is stored only after it has been added and named. The wiring at the
                // end of Set reads loadExist[0].
                loadExist.Add(load);
            }
            #endregion

            #region Misc

            // Mesh helper, placed 351 units right of and 30 below input 0. With input 0 at (1000,
            // 500) it sits at (1351, 530).
            if (s2mExist.Count > 0)
            {
                if (OnPingDocument().FindObject(s2mExist[0].InstanceGuid, false) == null)
                {
                    s2mExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 351, Params.Input[0].Attributes.Pivot.Y + 30);
                    OnPingDocument().AddObject(s2mExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames == true)
                    {
                        s2mExist[0].NickName = s2mExist[0].Name;
                        foreach (var item in s2mExist[0].Params.Input)
                        {
                            item.NickName = item.Name;
                        }
                        foreach (var item in s2mExist[0].Params.Output)
                        {
                            item.NickName = item.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            }

            // Creates the brep-to-mesh helper if none exists yet. It is later fed by output 0 (the
            // resulting surface).
            if (s2mExist.Count == 0)
            {
                MeshHQByBrepGhc brepMesh = new MeshHQByBrepGhc();
                brepMesh.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 351, Params.Input[0].Attributes.Pivot.Y + 30);
                OnPingDocument().AddObject(brepMesh, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames == true)
                {
                    brepMesh.NickName = brepMesh.Name;
                    foreach (var item in brepMesh.Params.Input)
                    {
                        item.NickName = item.Name;
                    }
                    foreach (var item in brepMesh.Params.Output)
                    {
                        item.NickName = item.Name;
                    }
                }
                ExpireSolution(true);
                s2mExist.Add(brepMesh);
            }
            #endregion

            #region Material Component
            // Material helper, placed 235 right of and 111 below input 0.
            if (matExist.Count > 0)
            {
                if (OnPingDocument().FindObject(matExist[0].InstanceGuid, false) == null)
                {
                    matExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 235, Params.Input[0].Attributes.Pivot.Y + 111);
                    OnPingDocument().AddObject(matExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames == true)
                    {
                        matExist[0].NickName = matExist[0].Name;
                        foreach (var item in matExist[0].Params.Input)
                        {
                            item.NickName = item.Name;
                        }
                        foreach (var item in matExist[0].Params.Output)
                        {
                            item.NickName = item.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            }

            // Creates the material helper if none exists yet. Its output 0 is later wired into the
            // texture helper.
            if (matExist.Count == 0)
            {
                DisplayMaterialSimpleGhc mat = new DisplayMaterialSimpleGhc();
                mat.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 235, Params.Input[0].Attributes.Pivot.Y + 111);
                OnPingDocument().AddObject(mat, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames == true)
                {
                    mat.NickName = mat.Name;
                    foreach (var item in mat.Params.Input)
                    {
                        item.NickName = item.Name;
                    }
                    foreach (var item in mat.Params.Output)
                    {
                        item.NickName = item.Name;
                    }
                }
                ExpireSolution(true);
                matExist.Add(mat);
            }
            #endregion
            #region Texture component
            // The texture helper is positioned from output 0's pivot, not input 0's, so it sits
            // relative to the right-hand side of this component.
            if (textureExist.Count > 0)
            {
                if (OnPingDocument().FindObject(textureExist[0].InstanceGuid, false) == null)
                {
                    // With output 0 at (1200, 500) the texture helper is placed at (1468, 700).
                    textureExist[0].Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 268, Params.Output[0].Attributes.Pivot.Y + 200);
                    OnPingDocument().AddObject(textureExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames == true)
                    {
                        textureExist[0].NickName = textureExist[0].Name;
                        foreach (var item in textureExist[0].Params.Input)
                        {
                            item.NickName = item.Name;
                        }
                        foreach (var item in textureExist[0].Params.Output)
                        {
                            item.NickName = item.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            }

            // Creates the texture helper if none exists. It needs both the material helper and
            // output 1 (the bitmap) as sources.
            if (textureExist.Count == 0)
            {
                DisplayTextureGhc texture = new DisplayTextureGhc();
                texture.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 268, Params.Output[0].Attributes.Pivot.Y + 200);
                OnPingDocument().AddObject(texture, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames == true)
                {
                    texture.NickName = texture.Name;
                    foreach (var item in texture.Params.Input)
                    {
                        item.NickName = item.Name;
                    }
                    foreach (var item in texture.Params.Output)
                    {
                        item.NickName = item.Name;
                    }
                }
                ExpireSolution(true);
                textureExist.Add(texture);
            }
            #endregion

            #region Display Geometry
            // The geometry display helper is also positioned from output 0: 460 to the right and
            // 49 below.
            if (disGeoExist.Count > 0)
            {
                if (OnPingDocument().FindObject(disGeoExist[0].InstanceGuid, false) == null)
                {
                    disGeoExist[0].Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 460, Params.Output[0].Attributes.Pivot.Y + 49);
                    OnPingDocument().AddObject(disGeoExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames == true)
                    {
                        disGeoExist[0].NickName = disGeoExist[0].Name;
                        foreach (var item in disGeoExist[0].Params.Input)
                        {
                            item.NickName = item.Name;
                        }
                        foreach (var item in disGeoExist[0].Params.Output)
                        {
                            item.NickName = item.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            }

            // Creates the geometry display helper. It will receive the mesh and the texture
            // output.
            if (disGeoExist.Count == 0)
            {
                DisplayGeometryGhc disGeo = new DisplayGeometryGhc();
                disGeo.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 460, Params.Output[0].Attributes.Pivot.Y + 49);
                OnPingDocument().AddObject(disGeo, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames == true)
                {
                    disGeo.NickName = disGeo.Name;
                    foreach (var item in disGeo.Params.Input)
                    {
                        item.NickName = item.Name;
                    }
                    foreach (var item in disGeo.Params.Output)
                    {
                        item.NickName = item.Name;
                    }
                }
                ExpireSolution(true);
                disGeoExist.Add(disGeo);
            }
            #endregion
            #region Display bitmap
            // The bitmap display helper goes back to input 0 as its reference: 542 right and 249
            // below.
            if (disBmpExist.Count > 0)
            {
                if (OnPingDocument().FindObject(disBmpExist[0].InstanceGuid, false) == null)
                {
                    disBmpExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 542, Params.Input[0].Attributes.Pivot.Y + 249);
                    OnPingDocument().AddObject(disBmpExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames == true)
                    {
                        disBmpExist[0].NickName = disBmpExist[0].Name;
                        foreach (var item in disBmpExist[0].Params.Input)
                        {
                            item.NickName = item.Name;
                        }
                        foreach (var item in disBmpExist[0].Params.Output)
                        {
                            item.NickName = item.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            }

            // Creates the bitmap display helper. It is fed by the texture helper's second output.
            if (disBmpExist.Count == 0)
            {
                DisplayBitmapGhc disBmp = new DisplayBitmapGhc();
                disBmp.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 542, Params.Input[0].Attributes.Pivot.Y + 249);
                OnPingDocument().AddObject(disBmp, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames == true)
                {
                    disBmp.NickName = disBmp.Name;
                    foreach (var item in disBmp.Params.Input)
                    {
                        item.NickName = item.Name;
                    }
                    foreach (var item in disBmp.Params.Output)
                    {
                        item.NickName = item.Name;
                    }
                }
                ExpireSolution(true);
                disBmpExist.Add(disBmp);
            }
            #endregion

            // Wiring runs only after all six lists hold an element, because each line indexes [0].
            // Input 1 (the bitmap input) takes the loader's first output.
            Params.Input[1].AddSource(loadExist[0].Params.Output[0]);
            // The mesher's first input takes this component's surface output, so the displayed
            // mesh follows the relief result.
            s2mExist[0].Params.Input[0].AddSource(Params.Output[0]);
            // Texture input 0 takes the material. Texture input 1 (next line) takes this
            // component's bitmap output, which after a run may be the bitmap returned by the
            // relief call.
            textureExist[0].Params.Input[0].AddSource(matExist[0].Params.Output[0]);
            textureExist[0].Params.Input[1].AddSource(Params.Output[1]);
            // The geometry display gets the mesh on input 0 and the texture's first output on
            // input 1.
            disGeoExist[0].Params.Input[0].AddSource(s2mExist[0].Params.Output[0]);
            disGeoExist[0].Params.Input[1].AddSource(textureExist[0].Params.Output[0]);
            // The bitmap display shows the texture helper's second output.
            disBmpExist[0].Params.Input[0].AddSource(textureExist[0].Params.Output[1]);
            // One final expire recomputes the document with all new connections in place.
            ExpireSolution(true);


        }
        /// <summary>
        /// Adds the 自动展开电池 menu item. Its click handler builds the helper network through Set and
        /// then adds input widgets for the setting inputs.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem outAll = new ToolStripMenuItem();
            outAll.Text = "自动展开电池";
            // Inputs 0, 1, 10, 25 and 28 get no widget here. Input 1 is already wired by Set, and
            // the others are surface, planes, tolerance and licence inputs. Each widget is created
            // only when the input has no source, so clicking twice does not stack duplicates on
            // connected inputs.
            outAll.Click += delegate (object o, EventArgs e)
            {

                GH_Document gH_Document = this.OnPingDocument();
                // Without an owning document nothing can be added, so the handler stops before
                // Set, which also needs OnPingDocument.
                if (gH_Document == null)
                    return;
                // Set runs before the widget blocks so that input 1 already has the loader as a
                // source.
                Set();


                // Density input: a 0–10 slider with two decimals. Zero is the value SolveInstance
                // replaces with the suggested density.
                if (Params.Input[2].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[2];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 0;
                    GH_NumberSlider0.Slider.Maximum = 10;
                    GH_NumberSlider0.Slider.DecimalPlaces = 2;
                    // The cast relies on input 2 having been registered as a number parameter. The
                    // first branch's first item is the value the input currently stores, starting
                    // from the registered default of 0.0.
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    // Seeding the slider from the stored value means connecting it does not change
                    // the result the component was already computing.
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    // Sliders sit 230 units left of and 10 above the input grip. For an input grip
                    // at (800, 400), the slider pivot is (570, 390).
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    // After AddSource the input takes its value from the slider and no longer from
                    // its stored data.
                    param.AddSource(GH_NumberSlider0);
                }

                // Sampling multiple: an integer slider 1–5. This matches the lower bound
                // SolveInstance enforces with Math.Max(1, …). The value is read through an integer
                // parameter cast.
                if (Params.Input[3].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[3];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 1;
                    GH_NumberSlider0.Slider.Maximum = 5;
                    GH_NumberSlider0.Slider.DecimalPlaces = 0;
                    GH_PersistentParam<GH_Integer> param0 = param as GH_PersistentParam<GH_Integer>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Kernel size: an integer slider 3–9, seeded from the registered default of 3.
                if (Params.Input[4].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[4];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 3;
                    GH_NumberSlider0.Slider.Maximum = 9;
                    GH_NumberSlider0.Slider.DecimalPlaces = 0;
                    GH_PersistentParam<GH_Integer> param0 = param as GH_PersistentParam<GH_Integer>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Gradient rate: 0.2–1.2 with two decimals. The lower end stays above zero, which
                // SolveInstance requires or it stops with an error.
                if (Params.Input[5].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[5];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 0.2M;
                    GH_NumberSlider0.Slider.Maximum = 1.2M;
                    GH_NumberSlider0.Slider.DecimalPlaces = 2;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Compensation factor: 0–0.01 with three decimals, so the registered default of
                // 0.002 can be shown exactly.
                if (Params.Input[6].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[6];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 0;
                    GH_NumberSlider0.Slider.Maximum = 0.01M;
                    GH_NumberSlider0.Slider.DecimalPlaces = 3;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Untie: a symmetric slider from -3 to 3 with two decimals, starting at the stored
                // default of 0.
                if (Params.Input[7].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[7];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = -3;
                    GH_NumberSlider0.Slider.Maximum = 3;
                    GH_NumberSlider0.Slider.DecimalPlaces = 2;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    // A snap range at 0 makes the slider catch at zero while dragging, so the
                    // neutral value is easy to return to.
                    GH_NumberSlider0.Slider.SetSnapRanges(new List<Grasshopper.GUI.Base.SliderSnapRange>() { new Grasshopper.GUI.Base.SliderSnapRange(new decimal(0)) });
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Iteration count: an integer slider 0–5, seeded from the default of 2.
                if (Params.Input[8].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[8];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 0;
                    GH_NumberSlider0.Slider.Maximum = 5;
                    GH_NumberSlider0.Slider.DecimalPlaces = 0;
                    GH_PersistentParam<GH_Integer> param0 = param as GH_PersistentParam<GH_Integer>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // AI renovation flag: a boolean toggle instead of a slider. It is seeded from the
                // stored boolean (default true).
                if (Params.Input[9].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[9];
                    GH_BooleanToggle toggle = new GH_BooleanToggle();
                    toggle.CreateAttributes();
                    // Toggles sit closer than sliders: 170 left of and 11 above the input grip.
                    toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 170, param.Attributes.Pivot.Y - 11f);
                    toggle.Name = param.Name;
                    toggle.NickName = param.Name;
                    GH_PersistentParam<GH_Boolean> param0 = param as GH_PersistentParam<GH_Boolean>;
                    toggle.Value = param0.PersistentData.Branches[0][0].Value;
                    gH_Document.AddObject(toggle, false, int.MaxValue);
                    param.AddSource(toggle);
                }

                // Degree: 0–11, the same range SolveInstance clamps to. Zero means the relief
                // keeps the face's own u and v degrees.
                if (Params.Input[11].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[11];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 0;
                    GH_NumberSlider0.Slider.Maximum = 11;
                    GH_NumberSlider0.Slider.DecimalPlaces = 0;
                    GH_PersistentParam<GH_Integer> param0 = param as GH_PersistentParam<GH_Integer>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Black height: -30 to 30 with two decimals. It becomes the lower end of the
                // height interval passed to the relief call.
                if (Params.Input[12].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[12];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = -30;
                    GH_NumberSlider0.Slider.Maximum = 30;
                    GH_NumberSlider0.Slider.DecimalPlaces = 2;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // White height: the same -30 to 30 range. It becomes the upper end of the interval
                // (default 5.0).
                if (Params.Input[13].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[13];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = -30;
                    GH_NumberSlider0.Slider.Maximum = 30;
                    GH_NumberSlider0.Slider.DecimalPlaces = 2;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Remap flag toggle, seeded from the stored value (default true).
                if (Params.Input[14].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[14];
                    GH_BooleanToggle toggle = new GH_BooleanToggle();
                    toggle.CreateAttributes();
                    toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 170, param.Attributes.Pivot.Y - 11f);
                    toggle.Name = param.Name;
                    toggle.NickName = param.Name;
                    GH_PersistentParam<GH_Boolean> param0 = param as GH_PersistentParam<GH_Boolean>;
                    toggle.Value = param0.PersistentData.Branches[0][0].Value;
                    gH_Document.AddObject(toggle, false, int.MaxValue);
                    param.AddSource(toggle);
                }

                // Edge lock is a list input, so it gets a panel instead of a toggle. Each line of
                // panel text becomes one list item, in the order East, South, West, North.
                if (Params.Input[15].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[15];
                    GH_Panel GH_InputDirection = new GH_Panel();
                    GH_InputDirection.CreateAttributes();
                    GH_InputDirection.Name = "东南西北";
                    GH_InputDirection.NickName = "东南西北";
                    GH_InputDirection.Properties.DrawPaths = false;
                    GH_InputDirection.Properties.Multiline = false;
                    // Four lines of 0 give the four per-edge values. SolveInstance would pad a
                    // shorter list by repeating its last item.
                    GH_InputDirection.SetUserText("0\r\n0\r\n0\r\n0");
                    GH_InputDirection.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 41f);
                    // The panel is sized 55 by 82 so all four lines are visible. It is placed 41
                    // above the grip because it is taller than a slider.
                    GH_InputDirection.Attributes.Bounds = new RectangleF(0, 0, 55, 82);
                    gH_Document.AddObject(GH_InputDirection, false, int.MaxValue);
                    param.AddSource(GH_InputDirection);
                }

                // Edge align toggle. Although the input is a list, a single toggle supplies one
                // value, which SolveInstance repeats for all four edges.
                if (Params.Input[16].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[16];
                    GH_BooleanToggle toggle = new GH_BooleanToggle();
                    toggle.CreateAttributes();
                    toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 170, param.Attributes.Pivot.Y - 11f);
                    toggle.Name = param.Name;
                    toggle.NickName = param.Name;
                    GH_PersistentParam<GH_Boolean> param0 = param as GH_PersistentParam<GH_Boolean>;
                    toggle.Value = param0.PersistentData.Branches[0][0].Value;
                    gH_Document.AddObject(toggle, false, int.MaxValue);
                    param.AddSource(toggle);
                }

                // Align height: a 0–1 slider matching the documented [0,1] range. One value is
                // padded out to all four edges.
                if (Params.Input[17].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[17];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 0;
                    GH_NumberSlider0.Slider.Maximum = 1;
                    GH_NumberSlider0.Slider.DecimalPlaces = 2;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Align distance: a 0–1 slider, also padded to four edges when only one value
                // arrives.
                if (Params.Input[18].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[18];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 0;
                    GH_NumberSlider0.Slider.Maximum = 1;
                    GH_NumberSlider0.Slider.DecimalPlaces = 2;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Seam toggle for closed surfaces, seeded from the stored default of true.
                if (Params.Input[19].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[19];
                    GH_BooleanToggle toggle = new GH_BooleanToggle();
                    toggle.CreateAttributes();
                    toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 170, param.Attributes.Pivot.Y - 11f);
                    toggle.Name = param.Name;
                    toggle.NickName = param.Name;
                    GH_PersistentParam<GH_Boolean> param0 = param as GH_PersistentParam<GH_Boolean>;
                    toggle.Value = param0.PersistentData.Branches[0][0].Value;
                    gH_Document.AddObject(toggle, false, int.MaxValue);
                    param.AddSource(toggle);
                }

                // Edge margin: a 0–1 slider, the same range SolveInstance clamps to.
                if (Params.Input[20].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[20];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 0;
                    GH_NumberSlider0.Slider.Maximum = 1;
                    GH_NumberSlider0.Slider.DecimalPlaces = 2;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Hole margin: a 0–1 slider, seeded from the default of 0.02.
                if (Params.Input[21].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[21];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 0;
                    GH_NumberSlider0.Slider.Maximum = 1;
                    GH_NumberSlider0.Slider.DecimalPlaces = 2;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Edge lift: a 0–1 slider matching the clamp in SolveInstance.
                if (Params.Input[22].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[22];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 0;
                    GH_NumberSlider0.Slider.Maximum = 1;
                    GH_NumberSlider0.Slider.DecimalPlaces = 2;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Hole lift: a 0–1 slider matching the clamp in SolveInstance.
                if (Params.Input[23].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[23];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 0;
                    GH_NumberSlider0.Slider.Maximum = 1;
                    GH_NumberSlider0.Slider.DecimalPlaces = 2;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Mask scale: 1–5 with one decimal. The lower end matches SolveInstance's
                // Math.Max(1, …).
                if (Params.Input[24].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[24];
                    GH_NumberSlider GH_NumberSlider0 = new GH_NumberSlider();
                    GH_NumberSlider0.CreateAttributes();
                    GH_NumberSlider0.Name = param.Name;
                    GH_NumberSlider0.NickName = param.Name;
                    GH_NumberSlider0.Slider.Minimum = 1;
                    GH_NumberSlider0.Slider.Maximum = 5;
                    GH_NumberSlider0.Slider.DecimalPlaces = 1;
                    GH_PersistentParam<GH_Number> param0 = param as GH_PersistentParam<GH_Number>;
                    GH_NumberSlider0.SetSliderValue((decimal)param0.PersistentData.Branches[0][0].Value);
                    GH_NumberSlider0.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10f);
                    gH_Document.AddObject(GH_NumberSlider0, false, int.MaxValue);
                    param.AddSource(GH_NumberSlider0);
                }

                // Split toggle, seeded from the stored default of false.
                if (Params.Input[26].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[26];
                    GH_BooleanToggle toggle = new GH_BooleanToggle();
                    toggle.CreateAttributes();
                    toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 170, param.Attributes.Pivot.Y - 11f);
                    toggle.Name = param.Name;
                    toggle.NickName = param.Name;
                    GH_PersistentParam<GH_Boolean> param0 = param as GH_PersistentParam<GH_Boolean>;
                    toggle.Value = param0.PersistentData.Branches[0][0].Value;
                    gH_Document.AddObject(toggle, false, int.MaxValue);
                    param.AddSource(toggle);
                }

                // Run toggle. It starts false by default, so adding the widgets alone does not
                // start the relief.
                if (Params.Input[27].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[27];
                    GH_BooleanToggle toggle = new GH_BooleanToggle();
                    toggle.CreateAttributes();
                    toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 170, param.Attributes.Pivot.Y - 11f);
                    toggle.Name = param.Name;
                    toggle.NickName = param.Name;
                    GH_PersistentParam<GH_Boolean> param0 = param as GH_PersistentParam<GH_Boolean>;
                    toggle.Value = param0.PersistentData.Branches[0][0].Value;
                    gH_Document.AddObject(toggle, false, int.MaxValue);
                    param.AddSource(toggle);
                }





                // Recompute once after all widgets are connected, instead of once per widget.
                ExpireSolution(true);
            };
            // The item is appended after the standard component menu entries.
            menu.Items.Add(outAll);
        }
        /// <summary>
        /// Twenty-nine inputs are registered. Every item or list input that has a default and is
        /// not marked optional must deliver data, or SolveInstance returns early at its GetData
        /// check.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("曲面", "S", "Surface", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("结构密度", "De", "Density of isocurves. High density for small surface. If input = 0, it will set automatically.", GH_ParamAccess.item, 0.0);
            pManager.AddIntegerParameter("采样倍数", "Mu", "Bitmap pixel sampling multiple. Rising it brings more details.", GH_ParamAccess.item, 2);
            pManager.AddIntegerParameter("卷积大小", "S", "Kernal size (AI). Pixel matix size for interal process.", GH_ParamAccess.item, 3);
            pManager.AddNumberParameter("衰减梯度", "G", "Gradient rate (AI). Adjust it for things overlay on eachother.", GH_ParamAccess.item, 0.8);
            pManager.AddNumberParameter("补偿系数", "C", "Compensation factor (AI). Rise this number will bring organic staff to alive. Set to 0 if you want flat top.", GH_ParamAccess.item, 0.002);
            pManager.AddNumberParameter("解开卷曲", "U", "Untie surface (AI). If surface has self-intersection and you don't like it, use this parameter to untie the surface. Display2Sided component is the easy way to check.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("AI迭代数", "Iter", "Iteration (AI)", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("AI修复", "AI", "True = Turn on AI Renovation", GH_ParamAccess.item, true);
            pManager.AddPlaneParameter("平行平面", "P*", "[Optional] Planes where surface moving vectors parallel to, e.g. Project to World XY plane leads no movement on Z axis.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("曲面阶数", "D", "Degree of relief surface. Set '0' to keep degree from input surface.", GH_ParamAccess.item, 3);
            pManager.AddNumberParameter("黑色高度", "BH", "Black colour height.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("白色高度", "WH", "White colour height.", GH_ParamAccess.item, 5.0);
            pManager.AddBooleanParameter("高度映射", "RM", "If remap brightness to height range", GH_ParamAccess.item, true);
            // The four-item defaults give one value per edge in East, South, West, North order.
            // The same order is used by the padding code in SolveInstance.
            pManager.AddBooleanParameter("边缘锁定", "EL", "If lock four edges of the surface, input 0(true) or 1(false). List order: East, South, West, North", GH_ParamAccess.list, new List<bool>() { false, false, false, false });
            pManager.AddBooleanParameter("边缘对齐", "EA", "If align four edges of the surface, input 0(true) or 1(false). List order: East, South, West, North", GH_ParamAccess.list, new List<bool>() { false, false, false, false });
            pManager.AddNumberParameter("对齐高度", "AH", "Edges align with certain height percentage (input range [0,1]). List order: East, South, West, North.", GH_ParamAccess.list, new List<double>() { 0, 0, 0, 0 });
            pManager.AddNumberParameter("对齐范围", "AD", "Align distance percentage (input range [0, 1]) from edges. List order: East, South, West, North.", GH_ParamAccess.list, new List<double>() { 0, 0, 0, 0 });
            pManager.AddBooleanParameter("合缝回归", "S0", "[This parameter for closed surface only] True = Seam move to 0.", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("页边距边", "ME", "[This parameter for trimmed surface only] Edge margin percentage (input range [0,1]).", GH_ParamAccess.item, 0.01);
            pManager.AddNumberParameter("页边距洞", "MH", "[This parameter for trimmed surface only] Hole margin percentage (input range [0,1]).", GH_ParamAccess.item, 0.02);
            pManager.AddNumberParameter("抬高边缘", "LE", "[This parameter for trimmed surface only] Lift percentage (input range [0,1]) edge margin.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("抬高洞缘", "LH", "[This parameter for trimmed surface only] Lift percentage (input range [0,1]) hole margin.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("蒙板倍数", "MS", "[This parameter for trimmed surface only] Mask scaling factor. Smooth the edge of cutting mask.", GH_ParamAccess.item, 1.0);
            // The tolerance input has no default, so when it is empty SolveInstance keeps its NaN
            // initial value and falls back to the model tolerance.
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if input is NaN", GH_ParamAccess.item);
            pManager.AddBooleanParameter("分割", "S", "[This parameter for trimmed surface only] True = Split surface.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
            // Licence entries are read as a list. An empty list leaves the component in the demo
            // path.
            pManager.AddGenericParameter("证书", "L", "License. Run in DEMO mode.", GH_ParamAccess.list);
            // Surface, bitmap, planes, tolerance and licence may be left empty. SolveInstance
            // checks these for null, empty or NaN instead of aborting.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[10].Optional = true;
            pManager[25].Optional = true;
            pManager[28].Optional = true;
            ((IGH_PreviewObject)pManager[10]).Hidden = true;
        }

        /// <summary>
        /// Outputs 0–24 echo the resolved inputs, for example the suggested density when 0 was
        /// given or the clamped degree. Outputs 25–28 carry the relief's extra results. The
        /// split-face preview on output 27 is hidden.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("曲面", "S", "Surface", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("结构密度", "De", "Density of isocurves. High density for small surface. If input = 0, it will set automatically.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("采样倍数", "Mu", "Bitmap pixel sampling multiple. Rising it brings more details", GH_ParamAccess.item);
            pManager.AddIntegerParameter("卷积大小", "S", "Kernal size (AI). Pixel matix size for interal process", GH_ParamAccess.item);
            pManager.AddNumberParameter("衰减梯度", "G", "Gradient rate (AI). Increase it for things overlay on eachother.", GH_ParamAccess.item);
            pManager.AddNumberParameter("补偿系数", "C", "Compensation factor (AI). Rise this number will bring organic staff to alive. Set to 0 if you want flat top.", GH_ParamAccess.item);
            pManager.AddNumberParameter("解开卷曲", "U", "Untie surface (AI). If surface has self-intersection and you don't like it, use this parameter to untie the surface. Display2Sided component is the easy way to check.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("AI迭代数", "Iter", "Iteration (AI)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("AI修复", "AI", "True = Turn on AI Renovation", GH_ParamAccess.item);
            pManager.AddPlaneParameter("平行平面", "P*", "[Optional] Planes where surface moving vectors parallel to, e.g. Project to World XY plane leads no movement on Z axis.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("曲面阶数", "D", "Degree of relief surface. Set '0' to keep degree from input surface.", GH_ParamAccess.item);
            pManager.AddNumberParameter("黑色高度", "BH", "Black colour height.", GH_ParamAccess.item);
            pManager.AddNumberParameter("白色高度", "WH", "White colour height.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("绑定高度", "RM", "If remap brightness to height range", GH_ParamAccess.item);
            pManager.AddBooleanParameter("边缘锁定", "EL", "If lock four edges of the surface, input 0(true) or 1(false). List order: East, South, West, North", GH_ParamAccess.list);
            pManager.AddBooleanParameter("边缘对齐", "EA", "If align four edges of the surface, input 0(true) or 1(false). List order: East, South, West, North", GH_ParamAccess.list);
            pManager.AddNumberParameter("对齐高度", "AH", "Edges align with certain height percentage (input range [0,1]). List order: East, South, West, North.", GH_ParamAccess.list);
            pManager.AddNumberParameter("对齐范围", "AD", "Align distance percentage (input range [0, 1]) from edges. List order: East, South, West, North.", GH_ParamAccess.list);
            pManager.AddBooleanParameter("合缝回归", "S0", "[This parameter for closed surface only] True = Seam move to 0.", GH_ParamAccess.item);
            pManager.AddNumberParameter("页边距边", "ME", "[This parameter for trimmed surface only] Edge margin percentage (input range [0,1]).", GH_ParamAccess.item);
            pManager.AddNumberParameter("页边距洞", "MH", "[This parameter for trimmed surface only] Hole margin percentage (input range [0,1]).", GH_ParamAccess.item);
            pManager.AddNumberParameter("抬高边缘", "LE", "[This parameter for trimmed surface only] Lift percentage (input range [0,1]) edge margin.", GH_ParamAccess.item);
            pManager.AddNumberParameter("抬高洞缘", "LH", "[This parameter for trimmed surface only] Lift percentage (input range [0,1]) hole margin.", GH_ParamAccess.item);
            pManager.AddNumberParameter("蒙板倍数", "MS", "[This parameter for trimmed surface only] Mask scaling factor. Smooth the edge of cutting mask.", GH_ParamAccess.item);
            pManager.AddCurveParameter("边线", "E", "Edge curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("洞线", "H", "Hole curves", GH_ParamAccess.list);
            pManager.AddBrepParameter("分面", "S", "Split faces", GH_ParamAccess.list);
            pManager.AddTextParameter("信息", "I", "Information", GH_ParamAccess.item);
            ((IGH_PreviewObject)pManager[27]).Hidden = true;
        }
        /// <summary>
        /// The steps run in a fixed order. First it reads and validates inputs, stopping early on a
        /// missing required value or a bad gradient or tolerance. Next it posts licence and
        /// missing-data warnings without stopping, then resolves density, builds the message text
        /// and pads the edge lists. It runs the relief only when both surface and bitmap are
        /// present, and finally writes every output.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region Input 
            // Each local is filled from the input of the same position. The NaN initial values are
            // overwritten by GetData unless an input is empty. Tolerance is the only one of them
            // that is optional.
            Grasshopper.Kernel.Types.GH_Surface SURFACE_INPUT = null;
            DM_Bitmap BITMAP = null;
            double INPUT_DENSITY_OF_ISOCURVES = 0.0;
            int INPUT_MULTIPLE_SAMPLING = 1;
            int INPUT_KERNAL_SIZE = 0;
            double INPUT_GRADIENT_RATE = 0.0;
            double INPUT_COMPENSATION_FACTOR = 0.0;
            double INPUT_SURFACE_UNTIE = 0.0;
            int INPUT_ITERATION = 0;
            bool INPUT_AI_RENOVATION = false;
            List<Plane> INPUT_PLANE_PARALLEL = new List<Plane>();
            int INPUT_SURFACE_DEGREE = 0;
            double INPUT_HEIGHT_MINIMUM = 0.0;
            double INPUT_HEIGHT_MAXIMUM = 0.0;
            bool INPUT_REMAP = false;
            List<bool> INPUT_LOCK_EDGE = new List<bool>();
            List<bool> INPUT_ALIGN_EDGE = new List<bool>();
            List<double> INPUT_ALIGN_EDGE_HEIGHT = new List<double>();
            List<double> INPUT_ALIGN_EDGE_DISTANT = new List<double>();
            bool INPUT_SEAM_MOVE_TO_ZERO = false;
            double INPUT_EDGE_MARGIN_PERCENT = double.NaN;
            double INPUT_HOLE_MARGIN_PERCENT = double.NaN;
            double INPUT_LIFT_EDGE_MARGIN = double.NaN;
            double INPUT_LIFT_HOLD_MARGIN = double.NaN;
            double INPUT_SCALE_MASK = double.NaN;
            double INPUT_TOLERANCE = double.NaN;
            bool INPUT_SPLIT = false;
            bool INPUT_RUN = false;
            List<RENRITIA.DMClass.DMDM.LicenseStatus> Licence = new List<RENRITIA.DMClass.DMDM.LicenseStatus>();
            #endregion


            #region Input
            // Surface and bitmap are optional, so their return values are ignored and the locals
            // simply stay null when nothing is connected.
            DA.GetData(0, ref SURFACE_INPUT);
            DA.GetData(1, ref BITMAP);
            if (!DA.GetData(2, ref INPUT_DENSITY_OF_ISOCURVES)) { return; }
            if (!DA.GetData(3, ref INPUT_MULTIPLE_SAMPLING)) { return; }
            // A multiple below 1 is raised to 1: an input of 0 or -3 becomes 1.
            INPUT_MULTIPLE_SAMPLING = Math.Max(1, INPUT_MULTIPLE_SAMPLING);
            if (!DA.GetData(4, ref INPUT_KERNAL_SIZE)) { return; }
            if (!DA.GetData(5, ref INPUT_GRADIENT_RATE)) { return; }
            // A gradient of zero or less stops the solve with an error before any outputs are set.
            if (INPUT_GRADIENT_RATE <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input puDecline MUST > 0.");
                return;
            }
            if (!DA.GetData(6, ref INPUT_COMPENSATION_FACTOR)) { return; }
            if (!DA.GetData(7, ref INPUT_SURFACE_UNTIE)) { return; }
            if (!DA.GetData(8, ref INPUT_ITERATION)) { return; }
            if (!DA.GetData(9, ref INPUT_AI_RENOVATION)) { return; }
            // Parallel planes are optional. An empty list is passed on as is.
            DA.GetDataList(10, INPUT_PLANE_PARALLEL);
            if (!DA.GetData(11, ref INPUT_SURFACE_DEGREE)) { return; }
            // The degree is clamped to 0–11: 14 becomes 11, and -2 becomes 0, which means keep the
            // face's own degrees.
            INPUT_SURFACE_DEGREE = Math.Max(0, Math.Min(11, INPUT_SURFACE_DEGREE));
            if (!DA.GetData(12, ref INPUT_HEIGHT_MINIMUM)) { return; }
            if (!DA.GetData(13, ref INPUT_HEIGHT_MAXIMUM)) { return; }
            if (!DA.GetData(14, ref INPUT_REMAP)) { return; }
            if (!DA.GetDataList(15, INPUT_LOCK_EDGE)) { return; }
            if (!DA.GetDataList(16, INPUT_ALIGN_EDGE)) { return; }
            if (!DA.GetDataList(17, INPUT_ALIGN_EDGE_HEIGHT)) { return; }
            if (!DA.GetDataList(18, INPUT_ALIGN_EDGE_DISTANT)) { return; }
            if (!DA.GetData(19, ref INPUT_SEAM_MOVE_TO_ZERO)) { return; }
            if (!DA.GetData(20, ref INPUT_EDGE_MARGIN_PERCENT)) { return; }
            // Edge margin is clamped to [0,1]: 1.5 becomes 1, and -0.2 becomes 0. The next three
            // percentages are clamped the same way.
            INPUT_EDGE_MARGIN_PERCENT = Math.Max(0, Math.Min(INPUT_EDGE_MARGIN_PERCENT, 1));
            if (!DA.GetData(21, ref INPUT_HOLE_MARGIN_PERCENT)) { return; }
            INPUT_HOLE_MARGIN_PERCENT = Math.Max(0, Math.Min(INPUT_HOLE_MARGIN_PERCENT, 1));
            if (!DA.GetData(22, ref INPUT_LIFT_EDGE_MARGIN)) { return; }
            INPUT_LIFT_EDGE_MARGIN = Math.Max(0, Math.Min(INPUT_LIFT_EDGE_MARGIN, 1));
            if (!DA.GetData(23, ref INPUT_LIFT_HOLD_MARGIN)) { return; }
            INPUT_LIFT_HOLD_MARGIN = Math.Max(0, Math.Min(INPUT_LIFT_HOLD_MARGIN, 1));
            if (!DA.GetData(24, ref INPUT_SCALE_MASK)) { return; }
            // The mask scale has only a lower bound: 0.5 becomes 1, while 3.7 is kept.
            INPUT_SCALE_MASK = Math.Max(1, INPUT_SCALE_MASK);
            // If tolerance is not supplied, the local keeps its NaN start value, which the next
            // check detects.
            DA.GetData(25, ref INPUT_TOLERANCE);
            // NaN is replaced by the active Rhino document's absolute model tolerance.
            if (double.IsNaN(INPUT_TOLERANCE))
            {
                RhinoDoc rhDoc = RhinoDoc.ActiveDoc;
                double tol = rhDoc.ModelAbsoluteTolerance;
                double ang_tol = rhDoc.ModelAngleToleranceRadians;
                INPUT_TOLERANCE = tol;
            }
            // A tolerance of zero or less, whether typed in or taken from the model, stops the
            // solve with an error.
            if (INPUT_TOLERANCE <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            if (!DA.GetData(26, ref INPUT_SPLIT)) { return; }
            if (!DA.GetData(27, ref INPUT_RUN)) { return; }
            // The licence list is optional, so a missing value simply leaves the list empty.
            DA.GetDataList(28, Licence);
            #endregion

            #region License
            // isValidate starts true and becomes false as soon as any entry is SCULPT or FULL.
            // When it stays true, for example with an empty list, the demo warning below is shown.
            bool isValidate = true;
            for (int i = 0; i < Licence.Count; i++)
            {
                if (Licence[i] == RENRITIA.DMClass.DMDM.LicenseStatus.SCULPT || Licence[i] == RENRITIA.DMClass.DMDM.LicenseStatus.FULL)
                {
                    isValidate = false;
                    break;
                }
            }
            // The demo warning does not stop the solve. The relief call still receives the same
            // licence list.
            if (isValidate)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "试用版输出带水印。DEMO version with watermark 'RENRITIA Simple'.");
            }
            #endregion

            #region Warning
            // These three warnings leave the solve running, so outputs are still written, carrying
            // the input surface, the bitmap and the echoed settings.
            if (SURFACE_INPUT == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "未检测到曲面输入。No surface input.");
            }
            if (BITMAP == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "未检测到位图输入。No bitmap input");
            }
            if (!INPUT_RUN)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "浮雕计算未开启。Relief is OFF.");
            }
            #endregion



            #region Process
            // The brep to display
            Brep brepToDisplay = null;
            // The default output is the input surface. It is replaced only by a valid relief
            // result or by the valid untrimmed fallback.
            if (SURFACE_INPUT != null) brepToDisplay = SURFACE_INPUT.Value;

            // The bitmap to display
            Bitmap bmp = null;
            // The bitmap is taken only when both the wrapper and its inner Bmp are non-null.
            // Otherwise bmp stays null and the relief step is skipped.
            if (BITMAP != null && BITMAP.Bmp != null) bmp = BITMAP.Bmp;

            // These stay empty or null unless the relief call fills them through its out
            // parameters. That happens only when both surface and bitmap are present.
            Brep OutSurfaceNoTrim = null;
            List<Curve> edgeCurves = new List<Curve>();
            List<Curve> holeCurves = new List<Curve>();
            Brep[] OutSplitedFaces = null;
            string InformationPanel = null;
            string ErrorTemp = null;

            #region Density of Isocurves
            // The suggestion is computed from the first face only. It stays 0 when there is no
            // surface, so a 0 density then remains 0.
            double suggestDensity = 0;
            if (SURFACE_INPUT != null)
            {
                suggestDensity = new DM_Brep().InPixelPreUnitFloat(SURFACE_INPUT.Value.Faces[0]);
            }

            // A density of 0 means automatic: it is replaced by the suggestion, and that value is
            // what output 2 and the message show.
            if (INPUT_DENSITY_OF_ISOCURVES == 0)
            {
                INPUT_DENSITY_OF_ISOCURVES = suggestDensity;

            }
            #endregion
            #region information panel
            // Builds a multi-line summary of the resolved settings with the density and its
            // suggestion rounded to two decimals. For example, a density of 12.3456 is shown as
            // 12.35. The text is used both as the component message and as output 28.
            InformationPanel = "结构密度: " + Math.Round(INPUT_DENSITY_OF_ISOCURVES, 2)
                    + ", 建议值: " + Math.Round(suggestDensity, 2)
                    + "\r\n采样系数: " + INPUT_MULTIPLE_SAMPLING
                    + "\r\n卷积大小: " + INPUT_KERNAL_SIZE
                    + "\r\n衰减梯度: " + INPUT_GRADIENT_RATE
                    + "\r\n补偿系数: " + INPUT_COMPENSATION_FACTOR
                    + "\r\n解开卷曲: " + INPUT_SURFACE_UNTIE
                    + "\r\nAI迭代数: " + INPUT_ITERATION
                    + "\r\nAI修复: " + INPUT_AI_RENOVATION;
            if (SURFACE_INPUT != null)
            {
                // Adds a line saying whether the first face is untrimmed (IsSurface true) or
                // trimmed. Exactly one of the two lines is added.
                if (SURFACE_INPUT.Value.Faces[0].IsSurface) InformationPanel += "\r\n未修剪的曲面";
                if (!SURFACE_INPUT.Value.Faces[0].IsSurface) InformationPanel += "\r\n修剪过的曲面";
            }
            // Message draws this text under the component on the canvas.
            Message = InformationPanel;
            #endregion

            #region Structure input
            // Each per-edge list must reach four items. An empty list becomes four false values.
            if (INPUT_LOCK_EDGE.Count < 1)
            {
                for (int i = 0; i < 4; i++) INPUT_LOCK_EDGE.Add(false);
            }
            // With one to four items, missing entries copy the previous one. [true, false] becomes
            // [true, false, false, false], and [true] becomes four trues. Lists longer than four
            // are left unchanged.
            if (INPUT_LOCK_EDGE.Count >= 1 && INPUT_LOCK_EDGE.Count <= 4)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (i >= INPUT_LOCK_EDGE.Count)
                        INPUT_LOCK_EDGE.Add(INPUT_LOCK_EDGE[i - 1]);
                }
            }

            // Align flags are padded the same way: an empty list becomes four false values, and a
            // shorter list repeats its last item.
            if (INPUT_ALIGN_EDGE.Count < 1)
            {
                for (int i = 0; i < 4; i++) INPUT_ALIGN_EDGE.Add(false);
            }
            if (INPUT_ALIGN_EDGE.Count >= 1 && INPUT_ALIGN_EDGE.Count <= 4)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (i >= INPUT_ALIGN_EDGE.Count)
                        INPUT_ALIGN_EDGE.Add(INPUT_ALIGN_EDGE[i - 1]);
                }
            }

            // Align heights are padded the same way. The empty case fills four zeros.
            if (INPUT_ALIGN_EDGE_HEIGHT.Count < 1)
            {
                for (int i = 0; i < 4; i++) INPUT_ALIGN_EDGE_HEIGHT.Add(0);
            }
            if (INPUT_ALIGN_EDGE_HEIGHT.Count >= 1 && INPUT_ALIGN_EDGE_HEIGHT.Count <= 4)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (i >= INPUT_ALIGN_EDGE_HEIGHT.Count)
                        INPUT_ALIGN_EDGE_HEIGHT.Add(INPUT_ALIGN_EDGE_HEIGHT[i - 1]);
                }
            }

            // Align distances are padded the same way. With two inputs, 0.1 and 0.3, the list
            // becomes 0.1, 0.3, 0.3, 0.3.
            if (INPUT_ALIGN_EDGE_DISTANT.Count < 1)
            {
                for (int i = 0; i < 4; i++) INPUT_ALIGN_EDGE_DISTANT.Add(0);
            }
            if (INPUT_ALIGN_EDGE_DISTANT.Count >= 1 && INPUT_ALIGN_EDGE_DISTANT.Count <= 4)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (i >= INPUT_ALIGN_EDGE_DISTANT.Count)
                        INPUT_ALIGN_EDGE_DISTANT.Add(INPUT_ALIGN_EDGE_DISTANT[i - 1]);
                }
            }
            #endregion

            // The relief runs only when both a bitmap and a surface are present. Otherwise the
            // outputs carry the input surface and bitmap unchanged.
            if (bmp != null && SURFACE_INPUT != null)
            {
                // Get Origin Degree
                BrepFace face = SURFACE_INPUT.Value.Faces[0];
                int degree_u = 0, degree_v = 0;
                // A degree of 0 keeps the first face's own degree in each direction: index 0 is u
                // and index 1 is v.
                if (INPUT_SURFACE_DEGREE == 0)
                {
                    degree_u = face.Degree(0);
                    degree_v = face.Degree(1);
                }
                // Any other degree (1–11 after clamping) is used for both u and v.
                if (INPUT_SURFACE_DEGREE != 0)
                {
                    degree_u = INPUT_SURFACE_DEGREE;
                    degree_v = INPUT_SURFACE_DEGREE;
                }



                // Inpute parameters
                Brep brepResult = new DM_Brep().TrimmedSurfaceReliefAI(
                    Licence,
                    SURFACE_INPUT,
                    BITMAP.Bmp,
                    INPUT_DENSITY_OF_ISOCURVES, INPUT_MULTIPLE_SAMPLING, INPUT_KERNAL_SIZE, INPUT_GRADIENT_RATE, INPUT_COMPENSATION_FACTOR, INPUT_SURFACE_UNTIE, INPUT_ITERATION, INPUT_AI_RENOVATION, INPUT_PLANE_PARALLEL, degree_u, degree_v, new Interval(INPUT_HEIGHT_MINIMUM, INPUT_HEIGHT_MAXIMUM), INPUT_REMAP,
                    INPUT_LOCK_EDGE.ToArray(), INPUT_ALIGN_EDGE.ToArray(), INPUT_ALIGN_EDGE_HEIGHT.ToArray(), INPUT_ALIGN_EDGE_DISTANT.ToArray(), INPUT_SEAM_MOVE_TO_ZERO, INPUT_EDGE_MARGIN_PERCENT, INPUT_HOLE_MARGIN_PERCENT, INPUT_LIFT_EDGE_MARGIN, INPUT_LIFT_HOLD_MARGIN, INPUT_SCALE_MASK, INPUT_TOLERANCE, INPUT_SPLIT, INPUT_RUN,
                    out isValidate,
                    out System.Drawing.Bitmap outBitmap,
                    out OutSurfaceNoTrim, out edgeCurves, out holeCurves, out OutSplitedFaces, out ErrorTemp
                    );

                // A non-null, valid result replaces the input surface as the output.
                if (brepResult != null && brepResult.IsValid == true)
                {
                    brepToDisplay = brepResult;
                }
                // When the result is missing or invalid, the untrimmed surface is used if it is
                // valid. If both the result and the untrimmed surface are null, the original is
                // kept with a warning. If the result is non-null but invalid and no valid
                // untrimmed surface exists, the original also stays, without a warning.
                if (brepResult == null || brepResult.IsValid == false)
                {
                    // Both warnings append ErrorTemp, the text returned by the relief call, to
                    // explain the failure.
                    if (OutSurfaceNoTrim != null)
                    {
                        if (OutSurfaceNoTrim.IsValid == true)
                        {
                            brepToDisplay = OutSurfaceNoTrim;
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "分割失败。输出未修剪曲面。Split failed, output untrimmed surface. " + ErrorTemp);
                        }
                    }
                    // Falling back to SURFACE_INPUT.Value matches what brepToDisplay already held
                    // from the start of the process section.
                    if (brepResult == null && OutSurfaceNoTrim == null)
                    {
                        brepToDisplay = SURFACE_INPUT.Value;
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "浮雕失败。输出原曲面。Relief operation failed, output original surface. " + ErrorTemp);
                    }
                }

                // A bitmap returned by the relief call replaces the input bitmap. Otherwise the
                // input bitmap is kept.
                if (outBitmap != null)
                {
                    bmp = outBitmap;
                }
                // The bitmap is rewrapped, so output 1 carries the bitmap chosen on the line
                // above. Set feeds that output into the texture helper.
                BITMAP = new DM_Bitmap(bmp);
            }
            #endregion





            #region Output
            // Outputs are written in the same order as the inputs were read, starting with the
            // surface chosen above.
            DA.SetData(0, brepToDisplay);
            DA.SetData(1, BITMAP);
            // Output 2 carries the resolved density, which is the suggestion if 0 was given.
            DA.SetData(2, INPUT_DENSITY_OF_ISOCURVES);
            DA.SetData(3, INPUT_MULTIPLE_SAMPLING);
            DA.SetData(4, INPUT_KERNAL_SIZE);
            DA.SetData(5, INPUT_GRADIENT_RATE);
            DA.SetData(6, INPUT_COMPENSATION_FACTOR);
            DA.SetData(7, INPUT_SURFACE_UNTIE);
            DA.SetData(8, INPUT_ITERATION);
            DA.SetData(9, INPUT_AI_RENOVATION);
            DA.SetDataList(10, INPUT_PLANE_PARALLEL);
            // Output 11 echoes the clamped degree setting, not the face degrees used when it is 0.
            DA.SetData(11, INPUT_SURFACE_DEGREE);
            DA.SetData(12, INPUT_HEIGHT_MINIMUM);
            DA.SetData(13, INPUT_HEIGHT_MAXIMUM);
            DA.SetData(14, INPUT_REMAP);
            // The four per-edge lists go out after padding, so each holds at least four items.
            DA.SetDataList(15, INPUT_LOCK_EDGE);
            DA.SetDataList(16, INPUT_ALIGN_EDGE);
            DA.SetDataList(17, INPUT_ALIGN_EDGE_HEIGHT);
            DA.SetDataList(18, INPUT_ALIGN_EDGE_DISTANT);
            DA.SetData(19, INPUT_SEAM_MOVE_TO_ZERO);
            DA.SetData(20, INPUT_EDGE_MARGIN_PERCENT);
            DA.SetData(21, INPUT_HOLE_MARGIN_PERCENT);
            DA.SetData(22, INPUT_LIFT_EDGE_MARGIN);
            DA.SetData(23, INPUT_LIFT_HOLD_MARGIN);
            DA.SetData(24, INPUT_SCALE_MASK);
            // Edge curves, hole curves and split faces come from the relief call's out parameters.
            // Without a run they remain as initialised above.
            DA.SetDataList(25, edgeCurves);
            DA.SetDataList(26, holeCurves);
            DA.SetDataList(27, OutSplitedFaces);
            // The information text is the same string shown in the component's message.
            DA.SetData(28, InformationPanel);
            #endregion

        }
        /// <summary>
        /// Returns the embedded resource image shown on the component and in the toolbar.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.SurfaceReliefIcon;
            }
        }
        /// <summary>
        /// Grasshopper stores this id in saved documents to recreate the component. Changing it
        /// would stop saved files from finding this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("FA5C0404-440B-4016-B359-D417FC583784"); }
        }
    }
}
