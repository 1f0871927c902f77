/*
 * Rebuilds a Rhino surface as a relief whose height follows the brightness of a bitmap. Points
 * sampled on the face are pushed along the surface normal by a height taken from pixel brightness,
 * each row of points becomes a NURBS curve, and the rows are lofted into a new face. SolveInstance
 * reads and clamps the inputs, checks the license list and may stamp a watermark. Untrimmed faces
 * then go to SurfaceRecreateByBitmapBrightness and trimmed faces to
 * TrimmedSurfaceRecreateByBitmapBrightness. The trimmed path first paints a grayscale mask of the
 * boundary and holes into the bitmap, then calls the untrimmed routine on the underlying surface
 * and can split the result back to the trimmed outline. A context-menu item runs Set, which places
 * and wires a group of helper components, and then adds input controls to any input that has no
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;

using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Geometry.Intersect;
using Rhino.Geometry.Collections;

using Accord.Imaging.Filters;
using Accord.Imaging;
using Accord.Imaging.Converters; // 图像转换
using Accord.Statistics; // 统计
using Accord.Statistics.Filters; // 归一化等
using Accord.Math;
using DMLicenseCore;
namespace RENRITIA.DMComponent
{
    /// <summary>
    /// The Obsolete attribute makes the compiler warn wherever code references this class, and the
    /// hidden exposure below keeps the component out of the toolbar.
    /// </summary>
    [Obsolete] //【已过时】
    public class SurfaceReliefGhcOBB : GH_Component// 继承GH_Component
    {
        //  It is our global object_GH.
        private List<BmpSrfReliefMapGhc> mapExist = new List<BmpSrfReliefMapGhc>();
        /// <summary>
        /// Holds the Param_Surface that Set places to the right of output 0 and fed by it. Like
        /// every helper list in this class, it holds at most one item, because Set only adds when
        /// the list is empty and always reads index 0.
        /// </summary>
        private List<Param_Surface> outBrepExist = new List<Param_Surface>();
        /// <summary>
        /// Holds the material helper. Set wires its output 0 into input 0 of the texture helper.
        /// </summary>
        private List<DisplayMaterialSimpleGhc> matExist = new List<DisplayMaterialSimpleGhc>();
        /// <summary>
        /// Holds the texture helper. It takes the material on input 0 and this component's bitmap
        /// output 1 on input 1, and its output feeds input 1 of the geometry display helper.
        /// </summary>
        private List<DisplayTextureGhcOBB> textureExist = new List<DisplayTextureGhcOBB>();
        /// <summary>
        /// Holds the geometry display helper. It receives the mesh from the mesh helper on input 0
        /// and the texture on input 1.
        /// </summary>
        private List<DisplayGeometryGhc> disGeoExist = new List<DisplayGeometryGhc>();
        /// <summary>
        /// Holds the mesh helper, whose input 0 is fed by this component's surface output 0 and
        /// whose output 0 goes to the geometry display.
        /// </summary>
        private List<MeshHQByBrepGhc> s2mExist = new List<MeshHQByBrepGhc>();
        /// <summary>
        /// Holds the resize helper, fed by this component's bitmap output 1. Its output 0 feeds the
        /// bitmap display helper.
        /// </summary>
        private List<BmpResizeGhcOB> resizeExist = new List<BmpResizeGhcOB>();
        /// <summary>
        /// Holds the bitmap display helper. It is the last link in the chain from bitmap output 1
        /// through the resize helper.
        /// </summary>
        private List<DisplayBitmapGhcOBB> disBmpExist = new List<DisplayBitmapGhcOBB>();
        /// <summary>
        /// 是外掛程式的想法
        /// </summary>

        public SurfaceReliefGhcOBB() //构造函数
          : base("曲面浮雕*旧", "BFReliefOBB",
              "Create a surface relief by bitmap",
              "RENRITIA", "曲面")// Call the equivalent constructor of the base class.
        {
        }// 结束:外掛程式构造函数

        /// <summary>
        /// GH_Exposure.hidden keeps the component off the toolbar tabs, while documents that
        /// already contain it still find it through ComponentGuid.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Makes sure each of the seven helper components is in the document, then wires all of
        /// them to this component. For each helper there are two cases: if a stored instance is no
        /// longer found in the document it is added back, and if the list is empty a fresh instance
        /// is created and stored. Every pivot is an offset from one of this component's input or
        /// output grips, so Params must already be built and this component must sit in a document.
        /// Only the menu handler calls it.
        /// </summary>
        private void Set()
        {
            #region 一 电池
            //BmpSrfReliefMapGhc
            if (mapExist.Count > 0)
            {
                // The lookup uses the helper's InstanceGuid. When it finds nothing, the stored
                // instance is put back at the same offset.
                if (!(OnPingDocument().FindObject<BmpSrfReliefMapGhc>(mapExist[0].InstanceGuid, false) != null))
                {
                    // The X position is 140 units left of input 0's grip, and the Y position is 70
                    // units above input 2's grip. Canvas Y grows downward, so subtracting moves
                    // the helper up.
                    mapExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X - 140, Params.Input[2].Attributes.Pivot.Y - 70);
                    // AddObject is called with update false and int.MaxValue as the insertion
                    // index, which appends the helper at the end of the document's object list.
                    OnPingDocument().AddObject(mapExist[0], false, int.MaxValue);
                    // When the canvas shows full names, the helper and each of its input and
                    // output parameters take their full Name as NickName. This keeps their labels
                    // in the same style as the rest of the canvas.
                    if (CentralSettings.CanvasFullNames)
                    {
                        (mapExist[0] as IGH_DocumentObject).NickName = mapExist[0].Name;//昵称=全称
                        foreach (IGH_Param p in mapExist[0].Params.Input)
                            p.NickName = p.Name;
                        foreach (IGH_Param p in mapExist[0].Params.Output)
                            p.NickName = p.Name;
                    }
                    // Expiring with recompute true asks Grasshopper to solve the document again,
                    // now that a new object is in it.
                    ExpireSolution(true);
                }
            }
            // This test runs after the re-add block, so it only succeeds on the first call, when
            // nothing was stored yet. The new helper is stored only after it has been added to the
            // document, so later calls can look it up by InstanceGuid.
            if (mapExist.Count == 0)
            {
                var BmpSrfReliefMap = new BmpSrfReliefMapGhc();
                BmpSrfReliefMap.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X - 140, Params.Input[2].Attributes.Pivot.Y - 70);
                OnPingDocument().AddObject(BmpSrfReliefMap, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    (BmpSrfReliefMap as IGH_DocumentObject).NickName = BmpSrfReliefMap.Name;
                    foreach (IGH_Param p in BmpSrfReliefMap.Params.Input)
                        p.NickName = p.Name;
                    foreach (IGH_Param p in BmpSrfReliefMap.Params.Output)
                        p.NickName = p.Name;
                }
                ExpireSolution(true);
                // Storing the instance here is what turns later calls into the re-add-or-skip path
                // above instead of creating duplicates.
                mapExist.Add(BmpSrfReliefMap);
            }
            //Param_Surface
            if (outBrepExist.Count > 0)
            {
                // This is the same lookup as for the map helper, but for the output parameter. If
                // the user deleted it, the stored Param_Surface object is placed back with its old
                // connections intact.
                if (!(OnPingDocument().FindObject<Param_Surface>(outBrepExist[0].InstanceGuid, false) != null))
                {
                    // Sits 130 units to the right of output 0 and 130 above it; the creation
                    // branch below uses the same offset.
                    outBrepExist[0].Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 130, Params.Output[0].Attributes.Pivot.Y - 130);
                    OnPingDocument().AddObject(outBrepExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        (outBrepExist[0] as IGH_DocumentObject).NickName = outBrepExist[0].Name;

                    }
                    ExpireSolution(true);
                }
            }
            // A Param_Surface is a bare parameter rather than a component, so it needs its name
            // and attributes set by hand before it can be placed.
            if (outBrepExist.Count == 0)
            {
                Param_Surface outBrep = new Param_Surface();
                // The new parameter copies the name and nickname of output 0, so it reads on the
                // canvas as a named copy of the relief surface.
                outBrep.Name = Params.Output[0].Name;
                outBrep.NickName = Params.Output[0].NickName;
                // CreateAttributes gives the parameter the Attributes object that the Pivot
                // assignment on the next line writes to. Without it, that line would have nothing
                // to write to.
                outBrep.CreateAttributes();
                outBrep.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 130, Params.Output[0].Attributes.Pivot.Y - 130);
                OnPingDocument().AddObject(outBrep, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    (outBrep as IGH_DocumentObject).NickName = outBrep.Name;

                }
                ExpireSolution(true);
                outBrepExist.Add(outBrep);
            }
            //MeshHQByBrepGhc
            if (s2mExist.Count > 0)
            {
                // The mesh helper sits 325 units right of and 50 below input 0. That is to the
                // right of the component body, near where the surface output leaves.
                if (!(OnPingDocument().FindObject<MeshHQByBrepGhc>(s2mExist[0].InstanceGuid, false) != null))
                {
                    s2mExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 325, Params.Input[0].Attributes.Pivot.Y + 50);
                    OnPingDocument().AddObject(s2mExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        (s2mExist[0] as IGH_DocumentObject).NickName = s2mExist[0].Name;//昵称=全称
                        foreach (IGH_Param p in s2mExist[0].Params.Input)
                            p.NickName = p.Name;
                        foreach (IGH_Param p in s2mExist[0].Params.Output)
                            p.NickName = p.Name;
                    }
                    ExpireSolution(true);
                }
            }
            // On first use the mesh helper is created at the same offset that the re-add branch
            // above uses, so a restored helper returns to the spot where it was created.
            if (s2mExist.Count == 0)
            {
                var s2m = new MeshHQByBrepGhc();
                s2m.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 325, Params.Input[0].Attributes.Pivot.Y + 50);
                OnPingDocument().AddObject(s2m, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    (s2m as IGH_DocumentObject).NickName = s2m.Name;
                    foreach (IGH_Param p in s2m.Params.Input)
                        p.NickName = p.Name;
                    foreach (IGH_Param p in s2m.Params.Output)
                        p.NickName = p.Name;
                }
                ExpireSolution(true);
                s2mExist.Add(s2m);
            }
            //DisplayMaterialSimpleGhc

            if (matExist.Count > 0)
            {
                if (!(OnPingDocument().FindObject<DisplayMaterialSimpleGhc>(matExist[0].InstanceGuid, false) != null))
                {
                    // The material helper sits 202 right of and 110 below input 0, so it is placed
                    // between the mesh helper and the texture helper it feeds.
                    matExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 202, Params.Input[0].Attributes.Pivot.Y + 110);
                    OnPingDocument().AddObject(matExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        (matExist[0] as IGH_DocumentObject).NickName = matExist[0].Name;//昵称=全称
                        foreach (IGH_Param p in matExist[0].Params.Input)
                            p.NickName = p.Name;
                        foreach (IGH_Param p in matExist[0].Params.Output)
                            p.NickName = p.Name;
                    }
                    ExpireSolution(true);
                }
            }
            // Creation branch for the material helper; as with the other helpers, the instance is
            // stored only after AddObject.
            if (matExist.Count == 0)
            {
                var mat = new DisplayMaterialSimpleGhc();
                mat.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 202, Params.Input[0].Attributes.Pivot.Y + 110);
                OnPingDocument().AddObject(mat, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    (mat as IGH_DocumentObject).NickName = mat.Name;
                    foreach (IGH_Param p in mat.Params.Input)
                        p.NickName = p.Name;
                    foreach (IGH_Param p in mat.Params.Output)
                        p.NickName = p.Name;
                }
                ExpireSolution(true);
                matExist.Add(mat);
            }
            //DisplayTextureGhcOBB
            if (textureExist.Count > 0)
            {
                if (!(OnPingDocument().FindObject<DisplayTextureGhcOBB>(textureExist[0].InstanceGuid, false) != null))
                {
                    // The texture helper is placed relative to output 0 rather than an input, 255
                    // right of and 160 below it.
                    textureExist[0].Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 255, Params.Output[0].Attributes.Pivot.Y + 160);
                    OnPingDocument().AddObject(textureExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        (textureExist[0] as IGH_DocumentObject).NickName = textureExist[0].Name;//昵称=全称
                        foreach (IGH_Param p in textureExist[0].Params.Input)
                            p.NickName = p.Name;
                        foreach (IGH_Param p in textureExist[0].Params.Output)
                            p.NickName = p.Name;
                    }
                    ExpireSolution(true);
                }
            }
            if (textureExist.Count == 0)
            {
                var texture = new DisplayTextureGhcOBB();
                texture.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 255, Params.Output[0].Attributes.Pivot.Y + 160);
                OnPingDocument().AddObject(texture, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    (texture as IGH_DocumentObject).NickName = texture.Name;
                    foreach (IGH_Param p in texture.Params.Input)
                        p.NickName = p.Name;
                    foreach (IGH_Param p in texture.Params.Output)
                        p.NickName = p.Name;
                }
                ExpireSolution(true);
                textureExist.Add(texture);
            }
            //DisplayGeometryGhc
            if (disGeoExist.Count > 0)
            {
                if (!(OnPingDocument().FindObject<DisplayGeometryGhc>(disGeoExist[0].InstanceGuid, false) != null))
                {
                    // The geometry display sits 440 right of and 49 below output 0, the farthest
                    // right of the helpers, because it takes the outputs of both the mesh helper
                    // and the texture helper.
                    disGeoExist[0].Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 440, Params.Output[0].Attributes.Pivot.Y + 49);
                    OnPingDocument().AddObject(disGeoExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        (disGeoExist[0] as IGH_DocumentObject).NickName = disGeoExist[0].Name;//昵称=全称
                        foreach (IGH_Param p in disGeoExist[0].Params.Input)
                            p.NickName = p.Name;
                        foreach (IGH_Param p in disGeoExist[0].Params.Output)
                            p.NickName = p.Name;
                    }
                    ExpireSolution(true);
                }
            }
            if (disGeoExist.Count == 0)
            {
                var disGeo = new DisplayGeometryGhc();
                disGeo.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 440, Params.Output[0].Attributes.Pivot.Y + 49);
                OnPingDocument().AddObject(disGeo, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    (disGeo as IGH_DocumentObject).NickName = disGeo.Name;
                    foreach (IGH_Param p in disGeo.Params.Input)
                        p.NickName = p.Name;
                    foreach (IGH_Param p in disGeo.Params.Output)
                        p.NickName = p.Name;
                }
                ExpireSolution(true);
                disGeoExist.Add(disGeo);
            }
            //BmpResizeGhcOB
            if (resizeExist.Count > 0)
            {
                if (!(OnPingDocument().FindObject<BmpResizeGhcOB>(resizeExist[0].InstanceGuid, false) != null))
                {
                    // The resize helper sits 325 right of and 310 below input 0, starting a second
                    // row for the bitmap preview chain.
                    resizeExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 325, Params.Input[0].Attributes.Pivot.Y + 310);
                    OnPingDocument().AddObject(resizeExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        (resizeExist[0] as IGH_DocumentObject).NickName = resizeExist[0].Name;//昵称=全称
                        foreach (IGH_Param p in resizeExist[0].Params.Input)
                            p.NickName = p.Name;
                        foreach (IGH_Param p in resizeExist[0].Params.Output)
                            p.NickName = p.Name;
                    }
                    ExpireSolution(true);
                }
            }
            if (resizeExist.Count == 0)
            {
                var resize = new BmpResizeGhcOB();
                resize.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 325, Params.Input[0].Attributes.Pivot.Y + 310);
                OnPingDocument().AddObject(resize, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    (resize as IGH_DocumentObject).NickName = resize.Name;
                    foreach (IGH_Param p in resize.Params.Input)
                        p.NickName = p.Name;
                    foreach (IGH_Param p in resize.Params.Output)
                        p.NickName = p.Name;
                }
                ExpireSolution(true);
                resizeExist.Add(resize);
            }
            //DisplayBitmapGhcOBB
            if (disBmpExist.Count > 0)
            {
                if (!(OnPingDocument().FindObject<DisplayBitmapGhcOBB>(disBmpExist[0].InstanceGuid, false) != null))
                {
                    // The bitmap display sits 505 right of and 340 below input 0, to the right of
                    // the resize helper that feeds it.
                    disBmpExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 505, Params.Input[0].Attributes.Pivot.Y + 340);
                    OnPingDocument().AddObject(disBmpExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        (disBmpExist[0] as IGH_DocumentObject).NickName = disBmpExist[0].Name;//昵称=全称
                        foreach (IGH_Param p in disBmpExist[0].Params.Input)
                            p.NickName = p.Name;
                        foreach (IGH_Param p in disBmpExist[0].Params.Output)
                            p.NickName = p.Name;
                    }
                    ExpireSolution(true);
                }
            }
            if (disBmpExist.Count == 0)
            {
                var disBmp = new DisplayBitmapGhcOBB();
                disBmp.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 505, Params.Input[0].Attributes.Pivot.Y + 340);
                OnPingDocument().AddObject(disBmp, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    (disBmp as IGH_DocumentObject).NickName = disBmp.Name;
                    foreach (IGH_Param p in disBmp.Params.Input)
                        p.NickName = p.Name;
                    foreach (IGH_Param p in disBmp.Params.Output)
                        p.NickName = p.Name;
                }
                ExpireSolution(true);
                disBmpExist.Add(disBmp);
            }
            #endregion
            #region 二 关联
            // Inputs 1, 2 and 3 (surface, bitmap and structure density) take outputs 4, 5 and 6 of
            // the map helper, so that helper must expose at least seven outputs. All the wiring
            // reads index 0 of each list, which the branches above guarantee exists.
            Params.Input[1].AddSource(mapExist[0].Params.Output[4]);
            Params.Input[2].AddSource(mapExist[0].Params.Output[5]);
            Params.Input[3].AddSource(mapExist[0].Params.Output[6]);
            //
            outBrepExist[0].AddSource(Params.Output[0]);
            //
            s2mExist[0].Params.Input[0].AddSource(Params.Output[0]);
            //
            textureExist[0].Params.Input[0].AddSource(matExist[0].Params.Output[0]);
            // The texture helper combines the material from the material helper with this
            // component's output 1. That output is the relief texture bitmap, or the input bitmap
            // when nothing was computed.
            textureExist[0].Params.Input[1].AddSource(Params.Output[1]);
            //
            disGeoExist[0].Params.Input[0].AddSource(s2mExist[0].Params.Output[0]);
            // The geometry display takes the mesh made from the relief surface on input 0 and the
            // texture on input 1, which makes the textured preview.
            disGeoExist[0].Params.Input[1].AddSource(textureExist[0].Params.Output[0]);
            //
            resizeExist[0].Params.Input[0].AddSource(Params.Output[1]);
            // The bitmap preview chain runs from output 1 through the resize helper into the
            // bitmap display.
            disBmpExist[0].Params.Input[0].AddSource(resizeExist[0].Params.Output[0]);
            // One final expire after all the AddSource calls, so the new wiring is solved
            // together.
            ExpireSolution(true);
            #endregion
        }
        /// <summary>
        /// Adds one menu item to the component's context menu. Clicking it wires the helper group
        /// and then gives a default control to each listed input that has no source.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item0 = new ToolStripMenuItem();
            item0.Text = "自动展开电池";
            // The handler captures this component, so Params and OnPingDocument refer to the
            // instance whose menu was opened.
            item0.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();
                // OnPingDocument gives null when the component is not in a document, and in that
                // case the click does nothing. Set and the AddObject calls below all need a
                // document.
                if (doc != null)
                {
                    #region
                    // Set runs first, so inputs 1 to 3 are already fed by the map helper before
                    // the controls below are added. The inputs that get no control here are 3, 11,
                    // 17 and 20.
                    Set();
                    // Each block acts only when the input has no source, so using the menu again
                    // does not attach a second control to an input that is already fed.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        // CreateAttributes must come before the Pivot assignment further down,
                        // because Pivot lives on the attributes object.
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        // The degree slider spans 1 to 11 with no decimals. SolveInstance clamps
                        // nonzero degrees to the same range, though 0, which keeps the face's own
                        // degrees, cannot be picked on this slider.
                        slider.Slider.Minimum = new decimal(1);
                        slider.Slider.Maximum = new decimal(11);
                        slider.Slider.DecimalPlaces = 0;
                        // The cast assumes input 4 is an integer persistent parameter;
                        // RegisterInputParams adds it with AddIntegerParameter.
                        GH_PersistentParam<GH_Integer> pp = param as GH_PersistentParam<GH_Integer>;
                        // The slider starts at the input's stored value, and Branches[0][0] needs
                        // that value to exist. Input 4 has a registered default of 5, so the
                        // slider starts at 5.
                        slider.SetSliderValue((decimal)pp.PersistentData.Branches[0][0].Value);
                        // Sliders go 230 units left of and 10 above their input grip, so they sit
                        // on the input side of the component.
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        // AddSource makes the slider the input's source, so its value replaces the
                        // stored default from the next solution on.
                        param.AddSource(slider);
                    }
                    // Inputs 5 and 6 are the black and white heights. They get sliders from -20 to
                    // 20 with one decimal, starting at their defaults of 0 and 1.
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[5];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = new decimal(-20);
                        slider.Slider.Maximum = new decimal(20);
                        slider.Slider.DecimalPlaces = 1;
                        // Inputs 5 and 6 are number parameters, so they are cast to GH_Number
                        // persistent parameters before their stored default is read.
                        GH_PersistentParam<GH_Number> pp = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)pp.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[6];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = new decimal(-20);
                        slider.Slider.Maximum = new decimal(20);
                        slider.Slider.DecimalPlaces = 1;
                        GH_PersistentParam<GH_Number> pp = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)pp.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    // Input 7 (remap brightness to the height range) gets a toggle set to its
                    // stored default, which is true.
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[7];
                        GH_BooleanToggle booleanToggle = new GH_BooleanToggle();
                        booleanToggle.CreateAttributes();
                        booleanToggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 170, param.Attributes.Pivot.Y - 11);
                        booleanToggle.Name = param.Name;
                        booleanToggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> pp = param as GH_PersistentParam<GH_Boolean>;
                        // The toggle copies the boolean held in the input's persistent data, so
                        // its state matches what the input held before it was connected.
                        booleanToggle.Value = pp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(booleanToggle, false, int.MaxValue);
                        param.AddSource(booleanToggle);
                    }
                    // Input 8 is a list input and needs exactly four items, so it gets a panel
                    // rather than a slider. The panel's label names the four directions in the
                    // input's East, South, West, North order.
                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[8];
                        GH_Panel gH_Panel = new GH_Panel();
                        gH_Panel.CreateAttributes();
                        gH_Panel.Name = "东南西北";
                        gH_Panel.NickName = "东南西北";
                        // With Multiline off, each line of the panel text is sent as its own item,
                        // so the four lines below become the four items that SolveInstance
                        // requires.
                        gH_Panel.Properties.DrawPaths = false;
                        gH_Panel.Properties.Multiline = false;
                        // Four lines, one per edge in East, South, West, North order, each set to
                        // 0.
                        gH_Panel.SetUserText("0\r\n0\r\n0\r\n0");
                        gH_Panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 240, param.Attributes.Pivot.Y - 41);
                        // The bounds give the panel a height of 82, which leaves room for all four
                        // lines to show.
                        gH_Panel.Attributes.Bounds = new RectangleF(0, 0, 55, 82);
                        doc.AddObject(gH_Panel, false, int.MaxValue);
                        param.AddSource(gH_Panel);
                    }
                    // Input 9 (align height) gets the same four-line panel. Each value is a
                    // fraction of the white height, because SolveInstance multiplies depth.T1 by
                    // it.
                    if (Params.Input[9].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[9];
                        GH_Panel gH_Panel = new GH_Panel();
                        gH_Panel.CreateAttributes();
                        gH_Panel.Name = "对齐高度";
                        gH_Panel.NickName = "对齐高度";
                        gH_Panel.Properties.DrawPaths = false;
                        gH_Panel.Properties.Multiline = false;
                        gH_Panel.SetUserText("0\r\n0\r\n0\r\n0");
                        // The three list panels step 65 units apart (offsets of 240, 175 and 110),
                        // so they sit side by side to the left of their inputs.
                        gH_Panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 175, param.Attributes.Pivot.Y - 41);
                        gH_Panel.Attributes.Bounds = new RectangleF(0, 0, 55, 82);
                        doc.AddObject(gH_Panel, false, int.MaxValue);
                        param.AddSource(gH_Panel);
                    }
                    if (Params.Input[10].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[10];
                        GH_Panel gH_Panel = new GH_Panel();
                        gH_Panel.CreateAttributes();
                        gH_Panel.Name = "对齐范围";
                        gH_Panel.NickName = "对齐范围";
                        gH_Panel.Properties.DrawPaths = false;
                        gH_Panel.Properties.Multiline = false;
                        // The align-distance panel starts each edge at 0.1, meaning about a tenth
                        // of the sample grid is held flat from each edge once that edge's align
                        // flag is on.
                        gH_Panel.SetUserText("0.1\r\n0.1\r\n0.1\r\n0.1");
                        gH_Panel.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 41);
                        gH_Panel.Attributes.Bounds = new RectangleF(0, 0, 55, 82);
                        doc.AddObject(gH_Panel, false, int.MaxValue);
                        param.AddSource(gH_Panel);
                    }
                    // Inputs 12 and 13 are the edge and hole margins, in mask pixels. Their
                    // sliders span 0 to 100 with one decimal, and SolveInstance floors negative
                    // values to 0.
                    if (Params.Input[12].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[12];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = new decimal(0);
                        slider.Slider.Maximum = new decimal(100);
                        slider.Slider.DecimalPlaces = 1;
                        GH_PersistentParam<GH_Number> pp = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)pp.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    if (Params.Input[13].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[13];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = new decimal(0);
                        slider.Slider.Maximum = new decimal(100);
                        slider.Slider.DecimalPlaces = 1;
                        GH_PersistentParam<GH_Number> pp = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)pp.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    // Inputs 14 and 15 are the edge and hole lift. Their sliders span 0 to 1 with
                    // two decimals, the same range SolveInstance clamps them to.
                    if (Params.Input[14].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[14];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = new decimal(0);
                        slider.Slider.Maximum = new decimal(1);
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> pp = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)pp.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    if (Params.Input[15].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[15];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = new decimal(0);
                        slider.Slider.Maximum = new decimal(1);
                        slider.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> pp = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)pp.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    // Input 16 is the mask scale, with a slider from 1 to 10. SolveInstance raises
                    // anything below 1 up to 1, but the registered default of 10 sits at the
                    // slider's top end.
                    if (Params.Input[16].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[16];
                        GH_NumberSlider slider = new GH_NumberSlider();
                        slider.CreateAttributes();
                        slider.Name = param.Name;
                        slider.NickName = param.Name;
                        slider.Slider.Minimum = new decimal(1);
                        slider.Slider.Maximum = new decimal(10);
                        slider.Slider.DecimalPlaces = 1;
                        GH_PersistentParam<GH_Number> pp = param as GH_PersistentParam<GH_Number>;
                        slider.SetSliderValue((decimal)pp.PersistentData.Branches[0][0].Value);
                        slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 230, param.Attributes.Pivot.Y - 10);
                        doc.AddObject(slider, false, int.MaxValue);
                        param.AddSource(slider);
                    }
                    // Input 18 is the split switch and input 19 is the run switch. Both get
                    // toggles that start from their defaults, false and true.
                    if (Params.Input[18].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[18];
                        GH_BooleanToggle booleanToggle = new GH_BooleanToggle();
                        booleanToggle.CreateAttributes();
                        booleanToggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 170, param.Attributes.Pivot.Y - 11);
                        booleanToggle.Name = param.Name;
                        booleanToggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> pp = param as GH_PersistentParam<GH_Boolean>;
                        booleanToggle.Value = pp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(booleanToggle, false, int.MaxValue);
                        param.AddSource(booleanToggle);
                    }
                    if (Params.Input[19].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[19];
                        GH_BooleanToggle booleanToggle = new GH_BooleanToggle();
                        booleanToggle.CreateAttributes();
                        booleanToggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 170, param.Attributes.Pivot.Y - 11);
                        booleanToggle.Name = param.Name;
                        booleanToggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> pp = param as GH_PersistentParam<GH_Boolean>;
                        booleanToggle.Value = pp.PersistentData.Branches[0][0].Value;
                        doc.AddObject(booleanToggle, false, int.MaxValue);
                        param.AddSource(booleanToggle);
                    }
                    // The expire after all controls are attached makes the component solve again
                    // with its new sources.
                    ExpireSolution(true);
                    #endregion
                }
            };
            // The item is appended after the items Grasshopper itself puts in the menu.
            menu.Items.Add(item0);
        }// 结束:AppendAdditionalComponentMenuItems
        /// <summary>
        /// Registers 21 inputs, indices 0 to 20. SolveInstance, Set and the menu handler all read
        /// inputs by index, so inserting or reordering inputs here shifts every one of those
        /// lookups.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        { // 添加一组电池
            // 0 ~(最小的可用index)
            pManager.AddPlaneParameter("平行平面", "PP",
                "[Option] The plane where move vector project to, eg. project to World XY plane case no movement on Z axis.",
                GH_ParamAccess.item);
            // Input 1 is a Brep, but only its first face is used in SolveInstance.
            pManager.AddBrepParameter("曲面", "S", "Referring brep face", GH_ParamAccess.item);
            // The bitmap is a generic item, and SolveInstance reads it as a System.Drawing.Bitmap.
            // It is optional; without it the original surface is passed through.
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // A density of 0 makes SolveInstance ask DM_Brep.InPixelPreUnitFloat for a value.
            // Otherwise the number sets how many sample rows and columns are taken per unit of
            // surface length.
            pManager.AddNumberParameter("结构密度", "N",
                "Number of isocurves pre unit (mm). If input = 0, it will set automatically.",
                GH_ParamAccess.item, 0);
            // A degree of 0 keeps the face's own u and v degrees. Any other value is clamped to 1
            // through 11 and used in both directions.
            pManager.AddIntegerParameter("曲面阶数", "D",
                "Degree of new brep face. Set to '0' to keep degrees from old.",
                GH_ParamAccess.item, 5);
            // The black and white heights form the depth interval. With remapping on, they are the
            // offset range; with it off, only their difference scales brightness, and the edge
            // alignment always scales by the white height.
            pManager.AddNumberParameter("黑色高度", "BH", "Black colour height.", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("白色高度", "WH", "White colour height.", GH_ParamAccess.item, 1);
            // When this is true, the darkest and brightest samples are stretched to the black and
            // white heights. When false, the raw brightness from 0 to 1 is multiplied by the
            // height span.
            pManager.AddBooleanParameter("绑定高度", "RH", "Remap brightness to height range", GH_ParamAccess.item, true);
            // The four align flags are read as bool[4] in East, South, West, North order. Each
            // true flag holds that border band at a fixed height.
            pManager.AddBooleanParameter("边缘对齐", "EA",
                "Align four edges of the surface, input 0(true) or 1(false). List order: East, South, West, North",
                GH_ParamAccess.list,
                new List<bool> { false, false, false, false });
            // The align heights are multiplied by the white height. For example, 0.5 with a white
            // height of 4 puts a flagged edge at offset 2.
            pManager.AddNumberParameter("对齐高度", "AH",
                "Edges align with certain height, input range [0,1]. List order: East, South, West, North.",
                GH_ParamAccess.list,
                new List<double> { 0, 0, 0, 0 });
            // The align distances are fractions of the sample grid. For example, 0.1 on a 199-span
            // grid flattens columns from 179.1 onward, which is 20 columns.
            pManager.AddNumberParameter("对齐范围", "AD",
                "Align distance from edges, input range [0, 1]. List order: East, South, West, North.",
                GH_ParamAccess.list,
                new List<double> { 0, 0, 0, 0 });
            // Seam alignment only acts when the resampled direction is closed. The trimmed
            // open-surface path always passes false for it.
            pManager.AddBooleanParameter("合缝归零", "S0", "True = Align seam to original t0 (for closed surface only)",
               GH_ParamAccess.item, true);
            // The edge margin is a pen width in mask pixels. It also sets the box-blur kernel
            // size, clamped to 0 through 99.
            pManager.AddNumberParameter("页边距边", "ME", "Edge margin for trimmed surface",
               GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("页边距洞", "MH", "Hole margin for trimmed surface",
               GH_ParamAccess.item, 10);
            // The lift values become a gray level of lift × 225 on each channel, painted along
            // edges or into holes. For example, 0.5 gives 112.
            pManager.AddNumberParameter("抬高边缘", "LE", "Lift edge margin for trimmed surface",
               GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("抬高洞缘", "LH", "Lift hole margin for trimmed surface",
               GH_ParamAccess.item, 0);
            // The mask scale is the number of mask pixels per unit of flattened surface length.
            // For example, a 50 by 20 surface at scale 10 gives a 500 by 200 pixel mask.
            pManager.AddNumberParameter("蒙板倍数", "MS", "Mask scaling factor",
               GH_ParamAccess.item, 10);
            // The tolerance has no default and is optional, so an empty input leaves it NaN, and
            // SolveInstance then takes the active document's absolute tolerance.
            pManager.AddNumberParameter("精度", "T",
                "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN",
                GH_ParamAccess.item);
            // Split only matters for trimmed faces. It cuts the relief back to the trimmed outline
            // and holes.
            pManager.AddBooleanParameter("分割", "S", "True = Split surface", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // The license list must contain at least one Commercial, Education or Demo status, or
            // SolveInstance stops with an error.
            pManager.AddGenericParameter("证书", "L", "License", GH_ParamAccess.list);
            // Inputs 0, 2 and 17 may stay empty without blocking the solution. Each is handled by
            // its own default in SolveInstance.
            pManager[0].Optional = true;
            pManager[2].Optional = true;
            pManager[17].Optional = true;
        }
        /// Registers all the output parameters for this component.
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            pManager.AddBrepParameter("曲面", "S", "Brep face", GH_ParamAccess.item);
            // Output 1 carries the texture bitmap: the input bitmap mapped onto the new surface,
            // or the masked texture for trimmed faces.
            pManager.AddGenericParameter("位图", "B", "Bitmap texture", GH_ParamAccess.item);
            // The curve output is always written with the out list from the rebuild routines.
            // SurfaceRecreateByBitmapBrightness clears that list before returning.
            pManager.AddCurveParameter("线表", "C", "Constructer curves", GH_ParamAccess.list);
            // Outputs 3 to 6 are only filled on the trimmed path: the unsplit relief, the outer
            // and hole boundary curves of the input face, and the split pieces.
            pManager.AddBrepParameter("未剪", "U", "Untrimed", GH_ParamAccess.item);
            pManager.AddCurveParameter("边线", "E", "Edge curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("洞线", "H", "Hole curves", GH_ParamAccess.list);
            pManager.AddBrepParameter("分面", "S", "Split faces", GH_ParamAccess.list);
            // Hidden here only turns off the viewport preview of the helper outputs 2 to 6; the
            // data is still sent.
            pManager[2].Hidden = true;
            pManager[3].Hidden = true;
            pManager[4].Hidden = true;
            pManager[5].Hidden = true;
            pManager[6].Hidden = true;
        }// 结束:RegisterOutputParams

        /// This is the method that actually does the work.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            
          #region // ===== #1 定义空白  ====···
            // 2.创建输入参数,赋值:  
            Plane planeProject = Plane.Unset; // 参数 0
            // Locals are seeded before reading. Each required GetData that fails returns at once,
            // leaving every output unset for this iteration.
            Brep surface = new Brep();
            Bitmap bitmapIn = null;
            double perPixelsIN = double.NaN;
            int degreeIn = 0;
            double heightMin = 0;
            double heightMax = 0;
            bool depthRemap = false;
            List<bool> edgeClampESWN = new List<bool>();
            List<double> alignHgt = new List<double>();
            List<double> frameRatio = new List<double>();
            bool moveSeamTo0 = false;
            double marginEdge = double.NaN;
            double marginHole = double.NaN;
            double maskScale = double.NaN;
            double liftEdge = double.NaN;
            double liftHole = double.NaN;
            double tol = double.NaN;
            bool split_ON = false;
            bool run_ON = false;
            List<LicenseStatus> license = new List<LicenseStatus>();
            #endregion

            // 2.Collecting data into variables按名字索引获取输入参数所对应的值:
            DA.GetData<Plane>(0, ref planeProject);
            // The surface is required. An empty or unconvertible input ends the solve before any
            // bitmap work is done.
            if (!DA.GetData(1, ref surface)) { return; }
            // The bitmap is read without a check, so bitmapIn stays null when input 2 is empty.
            // The null test further down handles that case.
            DA.GetData<Bitmap>(2, ref bitmapIn);
            // The density is required even though 0 is allowed. Zero is resolved to an automatic
            // value only later, inside the run branch.
            if (!DA.GetData(3, ref perPixelsIN)) { return; }
            // The degree result is not checked, so a failed read leaves degreeIn at 0, which means
            // the face's own degrees are kept.
            DA.GetData(4, ref degreeIn);
            if (!DA.GetData(5, ref heightMin)) { return; }
            if (!DA.GetData(6, ref heightMax)) { return; }
            if (!DA.GetData(7, ref depthRemap)) { return; }
            // Each of the three per-edge lists must have exactly four items, because the rebuild
            // routine indexes positions 0 to 3 directly as East, South, West and North.
            if (!DA.GetDataList(8, edgeClampESWN)) { return; }
            if (edgeClampESWN.Count != 4)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input EdgeClamp MUST be a list of 4.");
                return;
            }
            if (!DA.GetDataList(9, alignHgt)) { return; }
            if (alignHgt.Count != 4)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input AlignHgt MUST be a list of 4.");
                return;
            }
            if (!DA.GetDataList(10, frameRatio)) { return; }
            if (frameRatio.Count != 4)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input EdgeFrameRatio MUST be a list of 4 numbers in range of [0, 1].");
                return;
            }
            // The seam flag and every value below are required. A missing value ends the solve
            // quietly, without a runtime message.
            if (!DA.GetData(11, ref moveSeamTo0)) { return; }
            if (!DA.GetData(12, ref marginEdge)) { return; }
            // Negative margins become 0, because they are used as pen widths and as a blur kernel
            // size.
            marginEdge = Math.Max(0, marginEdge);
            if (!DA.GetData(13, ref marginHole)) { return; }
            marginHole = Math.Max(0, marginHole);
            if (!DA.GetData(14, ref liftEdge)) { return; }
            // Both lifts are clamped to [0, 1], so the gray level lift × 225 stays between 0 and
            // 225. For example, 1.4 becomes 1 and -0.2 becomes 0.
            liftEdge = Math.Max(0, Math.Min(liftEdge, 1));
            if (!DA.GetData(15, ref liftHole)) { return; }
            liftHole = Math.Max(0, Math.Min(liftHole, 1));
            if (!DA.GetData(16, ref maskScale)) { return; }
            // The mask scale is raised to at least 1. For example, 0.5 becomes 1, which gives at
            // least one mask pixel per unit of flattened length.
            maskScale = Math.Max(1, maskScale);            
            // The result is ignored because input 17 is optional and has no default. An empty
            // input leaves tol as NaN.
            DA.GetData(17, ref tol); // 17
            // A NaN tolerance falls back to the active Rhino document's absolute model tolerance.
            if (double.IsNaN(tol))
            {
                RhinoDoc rhDoc = RhinoDoc.ActiveDoc;
                double absTol = rhDoc.ModelAbsoluteTolerance;
                double angleTol = rhDoc.ModelAngleToleranceRadians;
                tol = absTol;
            }
            // A zero or negative tolerance is rejected, because it is squared into the seam
            // tolerance and used directly for unrolling, pulling and splitting.
            if (tol <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            if (!DA.GetData(18, ref split_ON)) { return; }
            if (!DA.GetData(19, ref run_ON)) { return; }

            // A missing license list stops the solve with an error before any geometry is made.
            if (!DA.GetDataList(20, license)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "缺少证书"); return; }

            bool author = false;
            // One accepted status anywhere in the list is enough, so it does not matter if other
            // items in the list fail.
            for (int i = 0; i < license.Count; i++) { if ((license[i] == LicenseStatus.Commercial || license[i] == LicenseStatus.Education || license[i] == LicenseStatus.Demo)) { author = true; break; } }
            if (!author) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "证书错误"); return; }

            // The Demo flag is checked separately, so a list holding both Demo and Commercial
            // still gets the watermark.
            bool demo = false;
            for (int i = 0; i < license.Count; i++) { if (license[i] == LicenseStatus.Demo) { demo = true; break; } }
            // The defaults below are what the outputs carry when nothing is computed: the input
            // surface, no curves, and empty or null trimmed-path results.
            List<Curve> crvList = new List<Curve>();
            Brep surfaceOut = surface; // 0
            Brep untrimmedSrf = null; // 3
            List<Curve> edgesizeOnSrf = new List<Curve>(); // 4
            List<Curve> holesizeOnSrf = new List<Curve>(); // 5
            Brep[] splitFaces = null; // 6
            string info = null;
            // Run off and a missing bitmap are tested separately, so both warnings can appear
            // together. Either one skips the computation.
            if (!run_ON)
            {
                surfaceOut = surface;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "计算未开启，输出原曲面。");
            }
            if (bitmapIn == null)
            {
                surfaceOut = surface;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "未检测到位图，输出原曲面。");
            }
            // Computation needs both the run switch and a bitmap. Otherwise the input surface and
            // bitmap pass through unchanged.
            if (run_ON && bitmapIn != null)
            {
                // The watermark is drawn onto bitmapIn before sampling, so in Demo mode it shapes
                // both the relief geometry and the output texture.
                if (demo)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "试用版输出带水印。DEMO version with watermark 'Simple'.");
                    int width = bitmapIn.Width;
                    int height = bitmapIn.Height;
                    // The watermark is drawn on its own layer, the same size as the input. A new
                    // Bitmap made from a width and height is 32-bit ARGB and starts fully
                    // transparent.
                    Bitmap bitmapOutSample = new Bitmap(width, height);
                    using (var graphic = Graphics.FromImage(bitmapOutSample))
                    { 
                        string text = "Sample";
                        // The font size is 7% of the width, rounded to an integer. For example, a
                        // width of 1000 gives size 70.
                        var font = new System.Drawing.Font("Microsoft Sans Serif", (float)Convert.ToInt32(width * 0.07));
                        var brush = new SolidBrush(Color.Black);
                        // The three stamps start at 1%, 20% and 40% of the width, and at 1%, 40%
                        // and 80% of the height. For a 1000 by 1000 image that is (10, 10), (200,
                        // 400) and (400, 800).
                        var x = (float)Convert.ToSingle(width * 0.01);
                        var y = (float)Convert.ToSingle(height * 0.01);
                        var format = new StringFormat();
                        graphic.DrawString(text, font, brush, x, y, format);

                        text = "Sample";
                        x = (float)Convert.ToSingle(width * 0.2);
                        y = (float)Convert.ToSingle(height * 0.4);
                        graphic.DrawString(text, font, brush, x, y, format);


                        text = "Sample";
                        x = (float)Convert.ToSingle(width * 0.4);
                        y = (float)Convert.ToSingle(height * 0.8);
                        graphic.DrawString(text, font, brush, x, y, format);

                        font.Dispose();
                        brush.Dispose();
                        graphic.Dispose();
                    }
                    
                    // The filter is built from the layer once, and each pass replaces
                    // bitmapOutSample with the result of Process(1).
                    var filter = new GaussianBlurParallel(bitmapOutSample);
                    // Both the loop header and the body increment i, so the loop runs about half
                    // as many passes as the rounded density. For example, 5 gives passes at i = 0,
                    // 2 and 4. At this point an automatic density is still 0, which means no
                    // passes.
                    for (int i = 0; i < Convert.ToInt32(perPixelsIN); i++)
                    {
                        bitmapOutSample = filter.Process(1);
                        i++;
                    }
                    
                    // The composite draws the input first and the layer over it, so only pixels
                    // the layer left non-transparent change the image.
                    var bmpSample = new Bitmap(width, height);
                    using (var graphic = Graphics.FromImage(bmpSample))
                    {
                        graphic.DrawImage(bitmapIn, new PointF(0, 0));
                        graphic.DrawImage(bitmapOutSample, new PointF(0, 0));
                    }
                    bitmapIn = bmpSample;
                }
                // Only the first face of the input Brep is used; any other faces are ignored.
                var face = surface.Faces[0];
                // The automatic density is computed after the watermark, from the same first face
                // that is resampled below.
                if (perPixelsIN == 0)
                {
                    perPixelsIN = new DM_Brep().InPixelPreUnitFloat(surface.Faces[0]);
                }
                int degreeU = 0;
                int degreeV = 0;
                // A degree input of 0 keeps the face's own degrees, which can differ between u and
                // v. Any other value sets both directions alike.
                if (degreeIn == 0)
                {
                    degreeU = face.Degree(0);
                    degreeV = face.Degree(1);
                }
                if (degreeIn != 0)
                {
                    // Out-of-range degrees are clamped rather than rejected. For example, 15
                    // becomes 11 and -3 becomes 1.
                    degreeIn = Math.Max(1, Math.Min(11, degreeIn));
                    degreeU = degreeIn;
                    degreeV = degreeIn;
                }

                // IsSurface is true when the face is untrimmed. That face can be resampled
                // directly, with the four edge-align lists applied.
                if (face.IsSurface)
                {
                    Message = "未修剪的曲面";
                    // The seam tolerance passed in is tol squared. For example, a tolerance of
                    // 0.01 gives 0.0001.
                    surfaceOut = SurfaceRecreateByBitmapBrightness(planeProject, face, bitmapIn, perPixelsIN, degreeU, degreeV, new Interval(heightMin, heightMax),
                       depthRemap, edgeClampESWN.ToArray(), alignHgt.ToArray(), frameRatio.ToArray(), moveSeamTo0, tol * tol, out crvList);
                }
                // 1.1 surface.IsSurfafce =false时的情况 starts
                if (!face.IsSurface)
                {
                    // For trimmed faces the edge-align lists are not passed on. Margins and lifts
                    // painted into the texture take their place, and the outer boundary, holes,
                    // unsplit relief and split pieces come back through out parameters.
                    Message = "修剪过的曲面";
                    surfaceOut = TrimmedSurfaceRecreateByBitmapBrightness(planeProject,
                        surface, bitmapIn, perPixelsIN, degreeU, degreeV, new Interval(heightMin, heightMax),
                        depthRemap, moveSeamTo0, maskScale, marginEdge, marginHole, liftEdge, liftHole, tol, split_ON, out Bitmap bitmapTexture, out crvList,
                        out untrimmedSrf, out edgesizeOnSrf, out holesizeOnSrf, out splitFaces, out info);
                    // bitmapIn becomes the masked texture, so the final texture mapping below uses
                    // the painted image instead of the raw input.
                    bitmapIn = bitmapTexture;
                }
                // A null result, for example an outer edge that does not close, falls back to the
                // input surface. The warning then includes the info text from the trimmed routine,
                // if it set any.
                if (surfaceOut == null)
                {
                    surfaceOut = surface;
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "操作失败，输出原曲面。" + info);
                }
                // The texture is remapped from the original face onto the new face by
                // DM_Bitmap.TextureBySurface. Both are cast to Surface from their first face, so
                // surfaceOut must have at least one face here.
                Bitmap bitmap = new DM_Bitmap().TextureBySurface((Surface)surfaceOut.Faces[0], (Surface)surface.Faces[0], bitmapIn);
                bitmapIn = bitmap;
            }
            
            // Finally assign the results to the output parameters. 输出参数
            DA.SetData(0, surfaceOut);
            DA.SetData(1, bitmapIn);
            DA.SetDataList(2, crvList);
            DA.SetData(3, untrimmedSrf);
            DA.SetDataList(4, edgesizeOnSrf);
            DA.SetDataList(5, holesizeOnSrf);
            DA.SetDataList(6, splitFaces);
        }// 结束:SolveInstance  



        // FUNC #UVPointList SurfaceBySurfaceBrightness
        private static Brep SurfaceRecreateByBitmapBrightness(Plane planeProject, Surface surface, Bitmap bitmap, double inPixelsPreUnit, int degreeU, int degreeV, Interval depth,
            bool depthRemap, bool[] edgeClampESWN, double[] alignHgt, double[] frameRatio, bool moveSeamTo0, double seamTol, out List<Curve> crvList)
        {
            // Resamples a surface on a grid sized by its estimated length and the density, offsets
            // every sample along its normal by a height taken from brightness, and lofts the rows.
            // It is called directly for untrimmed faces and by the trimmed routine after that
            // routine has painted the masked texture.
            Brep surfaceOut = new Brep();
            crvList = new List<Curve>();
            // 1.1 读取输入文件尺寸 Import bitmap file:
            double uDomain = 0;
            // GetSurfaceSize gives an estimate of the surface's flattened width along u and height
            // along v. Those lengths decide how many spans are sampled.
            double vDomain = 0;
            bool reader = surface.GetSurfaceSize(out uDomain, out vDomain);
            // 1.3计算单位数量(长度)
            int rectX = Convert.ToInt32(Math.Floor(uDomain * inPixelsPreUnit) - 1);// 横向数量
            // rectY counts spans along v the same way rectX does along u. A v length of 40 at 2
            // per unit gives floor(80) - 1 = 79 spans and 80 rows, cy 0 to 79, and dmnV = 1/79
            // puts row 79 at v = 1.
            int rectY = Convert.ToInt32(Math.Floor(vDomain * inPixelsPreUnit) - 1);// 纵方向数量
            double dmnV = 1d / (double)rectY;// 单一方格高度
            // Both domains are set to [0, 1] on the surface object that was passed in, so the
            // sample parameters below are plain fractions. The caller's face or surface is
            // reparameterized as a result.
            surface.SetDomain(0, new Interval(0d, 1d));
            surface.SetDomain(1, new Interval(0d, 1d));
            double uDom = double.NaN;// 单一方格宽度
            bool flip = false;
            // A surface closed in v is transposed so that the closed direction becomes u, the
            // direction each row curve runs along. The flip flag swaps the result back at the end.
            if (surface.IsClosed(1) || surface.IsClosed(0))
            {
                if (surface.IsClosed(1))
                {
                    surface = (surface).Transpose().ToBrep().Faces[0];
                    flip = true;
                }
            }
            // In the closed case the step is 1/(rectX + 1), so the last column stops short of the
            // seam. With rectX = 199 it ends at u = 0.995, and the periodic curve closes back to u
            // = 0 without a duplicate point. An open surface uses 1/rectX, so its last column
            // lands on u = 1.
            bool uClosed = surface.IsClosed(0);
            if (uClosed) { uDom = (1d / (double)(rectX+1)); }
            if (!uClosed) { uDom = (1d / (double)(rectX)); }
            // 1.4像素值与曲面分割之比
            //从位图大小计算缩放比率 Scale factor from the bitmap size
            // The last pixel index is divided, so the last sample stays inside the image.
            int xRatio = (bitmap.Width - 1) / rectX;
            // Integer division picks a whole-pixel stride in each direction. A 1000 by 500 image
            // with 199 by 79 spans gives strides of 5 and 6. Rows are read as rectY - cy, so row 0
            // (v = 0) samples the bottom of the image at y = 474 and the last row samples y = 0.
            // If there are more spans than pixels, the stride is 0 and every sample reads the same
            // pixel row or column.
            int yRatio = (bitmap.Height - 1) / rectY;
            // Remapping needs the darkest and brightest samples first, so a separate pass collects
            // all brightness values before any point is made.
            if (depthRemap)
            {
                List<double> brightnessList = new List<double>();
                // Brightness is stored row by row in the same cy, cx order as the second pass.
                // Color.GetBrightness returns HSL lightness from 0 to 1; for example, white is 1
                // and pure red is 0.5.
                for (int cy = 0; cy < rectY+1; cy++)
                {
                    for (int cx = 0; cx < rectX+1; cx++)
                    {
                        Color rgbPixel = bitmap.GetPixel(cx * xRatio, (rectY-cy) * yRatio);
                        double brightness = rgbPixel.GetBrightness();
                        brightnessList.Add(brightness);
                    }
                }
                double brightnessMin = brightnessList.Min();
                double brightnessMax = brightnessList.Max();
                crvList.Clear();
                for (int cy = 0; cy < rectY + 1; cy++)
                {
                    List<Point3d> maxHList = new List<Point3d>();
                    for (int cx = 0; cx < rectX + 1; cx++)
                    {
                        Rhino.Geometry.Plane framePoint;
                        surface.FrameAt(cx * uDom, cy * dmnV, out framePoint);
                        Point3d pt = framePoint.Origin;
                        double brightnessMaping = 0;
                        // When every sample has the same brightness, the range is zero and the
                        // height stays 0 instead of dividing by zero, even if the black height is
                        // not 0.
                        if(((brightnessMax-brightnessMin) != 0))
                        {
                            double d0 = depth.T0;
                            double d1 = depth.T1;
                            double b0 = brightnessMin;
                            double b1 = brightnessMax;
                            // The index works out to cy × (rectX + 1) + cx, matching the
                            // collection order. For example, with rectX = 199, cy = 2 and cx = 3
                            // it reads item 2 + 398 + 3 = 403, which is 2 × 200 + 3.
                            double bMap = brightnessList[cy + (rectX+1 - 1) * cy + cx];
                            // This is a linear map of [b0, b1] onto [d0, d1]. With heights [0, 1]
                            // and brightness from 0.2 to 0.8, a sample of 0.5 gives 1 / 0.6 × 0.3
                            // + 0 = 0.5.
                            brightnessMaping = (d1 - d0) / (b1 - b0) * (bMap - b0) + d0;
                        }
                        // East flattens the last columns. With rectX = 199 and ratio 0.1 the test
                        // is cx >= 179.1, so columns 180 to 199 take white height × align height.
                        // A ratio of 0 still flattens the final column, cx = 199.
                        if (edgeClampESWN[0]) if (cx >= rectX - frameRatio[0] * rectX) { brightnessMaping = depth.T1 * alignHgt[0]; }
                        // West flattens from column 0 up to ratio × rectX, so ratio 0 flattens
                        // only column 0.
                        if (edgeClampESWN[2]) if (cx <= frameRatio[2] * rectX) { brightnessMaping = depth.T1 * alignHgt[2]; }
                        // South tests the low rows (v near 0) and North the high rows. Because
                        // they run after East and West, a corner inside two active bands takes the
                        // South or North height, and North overrides South.
                        if (edgeClampESWN[1]) if (cy <= frameRatio[1] * rectY) { brightnessMaping = depth.T1 * alignHgt[1]; }
                        if (edgeClampESWN[3]) if (cy >= rectY - frameRatio[3] * rectY) { brightnessMaping = depth.T1 * alignHgt[3]; }
                        // FrameAt returns a plane whose origin lies on the surface and whose
                        // normal is the surface normal at (u, v), so heights push outward along
                        // the surface.
                        Vector3d normal = framePoint.Normal;
                        // A valid plane removes the part of each normal that lies along the
                        // plane's own normal, and the result is not rescaled. For example, a
                        // normal of (0, 0.6, 0.8) projected to World XY becomes (0, 0.6, 0), so a
                        // height of 10 moves the point 6 sideways.
                        if (planeProject != Plane.Unset && planeProject.IsValid) normal.Transform(Transform.PlanarProjection(planeProject));
                        pt = pt + normal * brightnessMaping;
                        maxHList.Add(pt);
                    }
                    // Each row becomes one curve through its points, made periodic when u is
                    // closed. These curves are the loft sections for the given u degree.
                    Curve crv = NurbsCurve.Create(uClosed, degreeU, maxHList);
                    crvList.Add(crv);
                }


            }
            // Without remapping the height is brightness times the signed span, T1 - T0, with no
            // T0 offset. Heights of 2 and 5 give a span of 3, so a brightness of 0.5 gives 1.5;
            // swapping them gives -1.5.
            if (!depthRemap)
            {
                crvList.Clear();
                for (int cy = 0; cy < rectY + 1; cy++)
                {
                    List<Point3d> maxHList = new List<Point3d>();
                    for (int cx = 0; cx < rectX + 1; cx++)
                    {
                        Rhino.Geometry.Plane framePoint;
                        surface.FrameAt(cx * uDom, cy * dmnV, out framePoint);
                        Point3d pt = framePoint.Origin;
                        Color rgbPixel = bitmap.GetPixel(cx * xRatio, (rectY - cy) * yRatio);
                        double brightness = rgbPixel.GetBrightness();
                        double brightnessMaping = brightness * (depth.Length);
                        Vector3d normal = framePoint.Normal;
                        if (planeProject != Plane.Unset && planeProject.IsValid) normal.Transform(Transform.PlanarProjection(planeProject));
                        // The edge bands here use the same tests and override order as the
                        // remapped branch, so East, West, South and then North decide the final
                        // height.
                        if (edgeClampESWN[0]) if (cx >= rectX - frameRatio[0] * rectX) { brightnessMaping = depth.T1 * alignHgt[0]; }
                        if (edgeClampESWN[2]) if (cx <= frameRatio[2] * rectX) { brightnessMaping = depth.T1 * alignHgt[2]; }
                        if (edgeClampESWN[1]) if (cy <= frameRatio[1] * rectY) { brightnessMaping = depth.T1 * alignHgt[1]; }
                        if (edgeClampESWN[3]) if (cy >= rectY - frameRatio[3] * rectY) { brightnessMaping = depth.T1 * alignHgt[3]; }
                        pt = pt + normal * brightnessMaping;
                        maxHList.Add(pt);
                    }
                    Curve crv = NurbsCurve.Create(uClosed, degreeU, maxHList);
                    crvList.Add(crv);
                }
            }

            // Seam moving only applies when u is closed, because only then are the row curves
            // periodic with a seam to move.
            if (uClosed && moveSeamTo0)
            {
                
                Rhino.Geometry.Plane framePoint;
                surface.FrameAt(0d, 0d, out framePoint);
                var f = framePoint;
                // Rotating the start frame 90 degrees about its own Y axis turns its normal into
                // the old X axis. The result is a plane across the u direction at the surface
                // point (0, 0), and DM_Curve.MoveSeam receives it with the squared tolerance.
                f.Transform(Transform.Rotation(Math.PI/2, framePoint.YAxis, framePoint.Origin));
                new DM_Curve().MoveSeam(crvList, f, seamTol);
            }
            // The rows are lofted in v with degreeV by DM_Brep.Loft, whose result is returned
            // unchanged except for the transpose back.
            surfaceOut = DM_Brep.Loft(crvList, degreeV);
            // Transposing the first face of the result undoes the u and v swap made for surfaces
            // closed in v, so the output keeps the input's orientation.
            if (flip) surfaceOut = surfaceOut.Faces[0].Transpose().ToBrep();
            // The out list is cleared after lofting, so callers always receive it with no curves.
            crvList.Clear();
            return surfaceOut;
        }
        // FUNC #UVPointList SurfaceBySurfaceInvertedBrightness
        private static Brep TrimmedSurfaceRecreateByBitmapBrightness(
            Plane planeProject, Brep singleFaceBrep, Bitmap bitmap, double inPixelsPreUnit, 
            int degreeU, int degreeV, Interval depth,
            bool depthRemap, bool moveSeamTo0, double maskScale, double marginEdge, double marginHole, double liftEdge, double liftHole, double tolerance, bool split_ON,
            out Bitmap bmpTexture, out List<Curve> crvList,
            out Brep brepReliefFix, out List<Curve> edgesOnSrf, out List<Curve> holesOnSrf, out Brep[] splitFaces, out string info
            )
        {
            // Builds a relief for a trimmed face. It paints the face's outer boundary and holes
            // into a grayscale mask in flattened parameter space, uses that mask to fade and lift
            // the texture along the trim, then resamples the underlying surface from that texture.
            // When split is on, it cuts the result back to the trim. It returns null and sets info
            // when the boundary cannot be closed or the unrolled fallback has no path.
            Brep newSurface = null;
            // Work happens on a 24-bit RGB copy of the whole image, so the caller's bitmap is left
            // unchanged by the drawing and the filters.
            bmpTexture = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            crvList = new List<Curve>();
            brepReliefFix = null;
            edgesOnSrf = new List<Curve>();
            holesOnSrf = new List<Curve>();
            splitFaces = null;
            info = null;
            Brep surface = singleFaceBrep;
            BrepFace face = singleFaceBrep.Faces[0];
            // Closed faces, in u or in v, take the unroll path; faces open in both directions take
            // the last branch. The two conditions exclude each other, so exactly one branch runs.
            if (face.IsClosed(0) || face.IsClosed(1))
            {
                // unroll时ClosedEdgeException
                Curve[] edges1 = surface.DuplicateNakedEdgeCurves(true, false);
                // The outer and inner naked edges of the original Brep are joined before
                // unrolling. These original edges are what split mode later pulls onto the relief,
                // whichever sub-branch draws the mask.
                edges1 = Curve.JoinCurves(edges1);
                edgesOnSrf = edges1.ToList();
                Curve[] holes1 = surface.DuplicateNakedEdgeCurves(false, true);
                holes1 = Curve.JoinCurves(holes1);
                holesOnSrf = new List<Curve>();
                // Only joined inner loops that close count as holes. Open fragments are dropped,
                // because the hole masks fill closed paths.
                for (int i = 0; i < holes1.Length; i++) if (holes1[i].IsClosed) holesOnSrf.Add(holes1[i]);
                
                // The unroller flattens the original Brep at the given tolerance. Only the first
                // flattened Brep is used; curves, points and dots are discarded.
                Unroller unroller = new Unroller(surface);
                unroller.AbsoluteTolerance = tolerance;
                Brep[] flatBreps = unroller.PerformUnroll(
                    out Curve[] unrolledCurves, out Point3d[] unrolledPoints, out TextDot[] unrolledDots);
                Brep flat0 = null;
                if (flatBreps.Length != 0) flat0 = flatBreps[0];
                // When unrolling gives nothing, the mask is drawn in the parameter space of the
                // underlying surface instead, and info records the unroller failure. That info
                // reaches the caller's warning if the result ends up null.
                if(flat0 == null)
                {
                    info = "unroller failure";
                    // The underlying surface is reparameterized to [0, 1] so that the (u, v) from
                    // ClosestPoint can feed nurbSrf.PointAt directly.
                    Surface surfaceBase = surface.Faces[0].UnderlyingSurface();
                    surfaceBase.SetDomain(0, new Interval(0, 1));
                    surfaceBase.SetDomain(1, new Interval(0, 1));
                    var face0 = face;
                    // 建立适应尺寸的裁剪平面
                    double uLength = 0;
                    double vLength = 0;
                    bool uvLength = surfaceBase.GetSurfaceSize(out uLength, out vLength);
                    // 裁切平面长宽
                    int rectWidth = System.Convert.ToInt32(uLength * maskScale);
                    // The mask size in pixels is the estimated surface size times the mask scale,
                    // rounded. For example, 50 by 20 at scale 10 gives a 500 by 200 pixel mask.
                    int rectHeight = System.Convert.ToInt32(vLength * maskScale);
                    // 裁剪平面移动，不要和外环重合
                    Plane planeRect = Plane.WorldXY;
                    // 裁剪平面移动
                    Vector3d vectorMove = planeRect.YAxis * -rectHeight;
                    

                    // 平直偏移,会增加遮罩的uvDomain, 所以导致原来的uvDomain应该作废，重新取值 
                    planeRect.Transform(Transform.Translation(vectorMove));
                    // After the translation the rectangle covers X from 0 to rectWidth and Y from
                    // -rectHeight to 0, so every mapped point sits below the X axis.
                    Rectangle3d rectangle3d = new Rectangle3d(planeRect, rectWidth, rectHeight);
                    // A degree-1 patch with 2 by 2 control points is bilinear, so PointAt(u, v)
                    // moves linearly across the rectangle. On a 500 by 200 mask, (0.5, 0.5) maps
                    // to (250, -100).
                    NurbsSurface nurbSrf = NurbsSurface.CreateFromPlane(planeRect, rectangle3d.X, rectangle3d.Y, 1, 1, 2, 2);
                    nurbSrf.SetDomain(0, new Interval(0, 1));
                    nurbSrf.SetDomain(1, new Interval(0, 1));
                    // This fallback only draws a mask when the closed face has exactly two joined
                    // outer edges. Any other count leaves newSurface null.
                    if (edgesOnSrf.Count == 2)
                    {
                        List<Curve> edgesize = new List<Curve>();
                        for (int i = 0; i < edgesOnSrf.Count; i++)
                        {
                            // Dividing into 200 segments with the ends included gives 201 points
                            // along each outer edge, each mapped into mask space by its closest
                            // (u, v).
                            edgesOnSrf[i].DivideByCount(200, true, out Point3d[] edgesPoints);
                            List<Point3d> edgesPointsMapping = new List<Point3d>();
                            // 获取外环的圈圈上的点所对应的逆着数出的面的XY点
                            for (int j = 0; j < edgesPoints.Length; j++)
                            {
                                // ClosestPoint is taken on the reparameterized underlying surface,
                                // so u and v are fractions that place the point in the rectangle.
                                surfaceBase.ClosestPoint(edgesPoints[j], out double u, out double v);
                                // u,v若兑换一下，就会从横着的样条线，变成竖着的样条线 
                                edgesPointsMapping.Add(nurbSrf.PointAt(u, v));

                            }
                            // Sorting by X makes each mapped edge run left to right, so its start
                            // and end points line up with the other edge's start and end for the
                            // link lines.
                            List<Point3d> edges = edgesPointsMapping.OrderBy(p => p.X).ToList();
                            // The mapped points are rebuilt into an open curve with the original
                            // edge's degree, which decides below whether it is drawn as a smooth
                            // curve or as a polyline.
                            Curve crv = NurbsCurve.Create(false, edgesOnSrf[i].Degree, edges);
                            edgesize.Add(crv);
                        }
                        List<Curve> link = new List<Curve>();
                        // The two link lines join the starts and the ends of the edges, turning
                        // the two open edges into one closed outline.
                        Line lk = new Line(edgesize[0].PointAtStart, edgesize[1].PointAtStart);
                        link.Add(lk.ToNurbsCurve());
                        lk = new Line(edgesize[0].PointAtEnd, edgesize[1].PointAtEnd);
                        link.Add(lk.ToNurbsCurve());
                        List<Curve> edgesizeM = new List<Curve>();
                        edgesizeM.AddRange(edgesize);
                        edgesizeM.AddRange(link);
                        // Only the first joined curve is used as the boundary to fill.
                        Curve boundary = Curve.JoinCurves(edgesizeM)[0];
                        Bitmap bitmapMask = new Bitmap(rectWidth, rectHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                        Graphics graphicsbitmapMask = Graphics.FromImage(bitmapMask);
                        graphicsbitmapMask.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        graphicsbitmapMask.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphicsbitmapMask.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        graphicsbitmapMask.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                        graphicsbitmapMask.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
                        var brush = new SolidBrush(Color.White);
                        // The mask starts white, which marks everything as outside. The interior
                        // is painted black next, and the margins white again.
                        graphicsbitmapMask.FillRectangle(brush, new Rectangle(0, 0, bitmapMask.Width, bitmapMask.Height));
                        int nPoints = 500;
                        System.Drawing.Drawing2D.GraphicsPath gpPathmaskEdge = new System.Drawing.Drawing2D.GraphicsPath();
                        gpPathmaskEdge.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                      
                        // A boundary of degree above 1 is sampled with 500 divisions and added as
                        // a closed cardinal curve. A boundary of degree 1 uses its polyline
                        // vertices as a polygon. Both paths fill black and then stroke a white
                        // band of width marginEdge centered on the outline.
                        if (boundary.Degree > 1)
                        {
                            nPoints = Math.Max(4, nPoints);
                            boundary.DivideByCount(nPoints, false, out Point3d[] edgeSizePoints);
                            PointF[] edgeSizePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(edgeSizePoints);
                            gpPathmaskEdge.AddClosedCurve(edgeSizePointFs);
                            brush = new SolidBrush(Color.Black);
                            graphicsbitmapMask.FillPath(brush, gpPathmaskEdge);
                            var edgePen = new Pen(Color.White, (float)marginEdge);
                            edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            graphicsbitmapMask.DrawClosedCurve(edgePen, edgeSizePointFs);
                            edgePen.Dispose();
                            brush.Dispose();
                        }
                        else if (!(boundary.Degree > 1))
                        {
                            // For degree-1 boundaries the polyline's NURBS control points are
                            // exactly its vertices, so the polygon follows the straight segments
                            // with no extra sampling.
                            boundary.TryGetPolyline(out Polyline polyline);
                            NurbsCurve nurbsCurve = polyline.ToNurbsCurve();
                            Point3d[] points = new DM_Curve().ControlPoints(nurbsCurve).ToArray();
                            PointF[] edgeSizePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(points);
                            gpPathmaskEdge.AddPolygon(edgeSizePointFs);
                            brush = new SolidBrush(Color.Black);
                            graphicsbitmapMask.FillPath(brush, gpPathmaskEdge);
                            var edgePen = new Pen(Color.White, (float)marginEdge);
                            edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            graphicsbitmapMask.DrawPolygon(edgePen, edgeSizePointFs);
                            edgePen.Dispose();
                            brush.Dispose();
                        }
                        nPoints = 500;
                        // The link lines are redrawn black at 1.5 times the margin width. This
                        // covers the white band along the seam sides, so only the real edges stay
                        // marked as boundary. Which drawing call is used is chosen from the degree
                        // of the matching edge curve.
                        for (int i = 0; i < link.Count; i++)
                        {
                            if (edgesize[i].Degree > 1)
                            {
                                nPoints = Math.Max(4, nPoints);
                                link[i].DivideByCount(nPoints, false, out Point3d[] edgeSizePoints);
                                PointF[] edgeSizePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(edgeSizePoints);
                                Pen edgePen = new Pen(Color.Black, (float)(marginEdge * 1.5));
                                edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                graphicsbitmapMask.DrawCurve(edgePen, edgeSizePointFs);
                                edgePen.Dispose();
                            }
                            else if (!(edgesize[i].Degree > 1))
                            {
                                link[i].TryGetPolyline(out Polyline polyline);
                                NurbsCurve nurbsCurve = polyline.ToNurbsCurve();
                                Point3d[] polylinePoints = new DM_Curve().ControlPoints(nurbsCurve).ToArray();
                                PointF[] edgeSizePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(polylinePoints);
                                Pen edgePen = new Pen(Color.Black, (float)(marginEdge * 1.5));
                                edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                graphicsbitmapMask.DrawLines(edgePen, edgeSizePointFs);
                                edgePen.Dispose();
                            }
                        }
                        nPoints = 500;
                        List<System.Drawing.Drawing2D.GraphicsPath> gpPathEdgeList = new List<System.Drawing.Drawing2D.GraphicsPath>();
                        // Each real edge is stroked white again and its path is kept in
                        // gpPathEdgeList. Those saved paths are where the edge lift gray is
                        // painted onto the texture later.
                        for (int i = 0; i < edgesize.Count; i++)
                        {
                            if (edgesize[i].Degree > 1)
                            {
                                nPoints = Math.Max(4, nPoints);
                                edgesize[i].DivideByCount(nPoints, false, out Point3d[] edgePoints);
                                PointF[] edgePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(edgePoints);
                                System.Drawing.Drawing2D.GraphicsPath gpPathEdge = new System.Drawing.Drawing2D.GraphicsPath();
                                gpPathEdge.AddCurve(edgePointFs);
                                gpPathEdgeList.Add(gpPathEdge);
                                Pen edgePen = new Pen(Color.White, (float)marginEdge);
                                edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                graphicsbitmapMask.DrawCurve(edgePen, edgePointFs);
                                edgePen.Dispose();
                            }
                            else if (!(edgesize[i].Degree > 1))
                            {
                                edgesize[i].TryGetPolyline(out Polyline polyline);
                                NurbsCurve nurbsCurve = polyline.ToNurbsCurve();
                                Point3d[] polylinePoints = new DM_Curve().ControlPoints(nurbsCurve).ToArray();
                                PointF[] edgePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(polylinePoints);
                                System.Drawing.Drawing2D.GraphicsPath gpPathEdge = new System.Drawing.Drawing2D.GraphicsPath();
                                gpPathEdge.AddCurve(edgePointFs);
                                gpPathEdgeList.Add(gpPathEdge);
                                Pen edgePen = new Pen(Color.White, (float)marginEdge);
                                edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                graphicsbitmapMask.DrawLines(edgePen, edgePointFs);
                                edgePen.Dispose();
                            }

                        }
                        nPoints = 500;
                        System.Drawing.Drawing2D.GraphicsPath gpPathmaskHole = new System.Drawing.Drawing2D.GraphicsPath();
                        gpPathmaskHole.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                        // Each hole is mapped through its Greville points rather than by even
                        // division. The duplicated curve is then rebuilt through the mapped
                        // points, which keeps its own structure.
                        for (int i = 0; i < holesOnSrf.Count; i++)
                        {
                            List<Point3d> greville = new DM_Curve().GrevillePoints(holesOnSrf[i]);
                            List<Point3d> maxHList = new List<Point3d>();
                            for (int j = 0; j < greville.Count; j++)
                            {
                                surfaceBase.ClosestPoint(greville[j], out double u, out double v);
                                maxHList.Add(nurbSrf.PointAt(u, v));
                            }
                            Curve crv = holesOnSrf[i].DuplicateCurve();
                            new DM_Curve().RecreateByGrevillePoints(ref crv, maxHList);
                            if (crv.Degree > 1)
                            {
                                nPoints = Math.Max(4, nPoints);
                                crv.DivideByCount(nPoints, false, out Point3d[] holePoints);
                                PointF[] holePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(holePoints);
                                // Every hole is added to one shared path and the whole path is
                                // refilled white each time. With the winding fill mode, a pixel
                                // inside any hole ends up white.
                                gpPathmaskHole.AddClosedCurve(holePointFs);
                                brush = new SolidBrush(Color.White);
                                graphicsbitmapMask.FillPath(brush, gpPathmaskHole);
                                var holePen = new Pen(Color.White, (float)marginHole);
                                graphicsbitmapMask.DrawClosedCurve(holePen, holePointFs);
                                holePen.Dispose();
                                brush.Dispose();
                            }
                            else if (!(crv.Degree > 1))
                            {
                                crv.TryGetPolyline(out Polyline polyline);
                                NurbsCurve nurbsCurve = polyline.ToNurbsCurve();
                                Point3d[] points = new DM_Curve().ControlPoints(nurbsCurve).ToArray();
                                PointF[] holePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(points);
                                gpPathmaskHole.AddPolygon(holePointFs);
                                brush = new SolidBrush(Color.White);
                                graphicsbitmapMask.FillPath(brush, gpPathmaskHole);
                                var holePen = new Pen(Color.White, (float)marginHole);
                                graphicsbitmapMask.DrawPolygon(holePen, holePointFs);
                                holePen.Dispose();
                                brush.Dispose();
                            }

                        }
                        // The mask drawing is finished here. From this point the mask is only used
                        // through copies made with Bitmap.Clone.
                        graphicsbitmapMask.Dispose();

                        // The mask is copied to 24-bit RGB and inverted. After inverting, the
                        // interior is white and the outside, the edge band and the holes are
                        // black.
                        Bitmap resizedMask = bitmapMask.Clone(new Rectangle(0, 0, bitmapMask.Width, bitmapMask.Height),
                            System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        var InvertedMask = new Invert();
                        resizedMask = InvertedMask.Apply(resizedMask);
                        // An 8-bit copy of the inverted mask drives ApplyMask. Pixels where the
                        // mask is 0 are set to black, so only the interior of the face is kept.
                        Bitmap bitmapMaskGrey = resizedMask.Clone(new Rectangle(0, 0, resizedMask.Width, resizedMask.Height),
                            System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                        // 4.0 切割位图 Cut Bitmap:
                        // 加载Applymask class
                        var masked = new ApplyMask(bitmapMaskGrey);
                        // Blur starts as the inverted mask. Box-blurring it makes its white
                        // interior fade toward black across a band about as wide as the edge
                        // margin.
                        Bitmap Blur = resizedMask.Clone(new Rectangle(0, 0, resizedMask.Width, resizedMask.Height),
                            System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        var blur1 = new FastBoxBlur();
                        int hvHori = (int)marginEdge;
                        int hvVert = hvHori;
                        // The kernel size is the truncated edge margin clamped to 0 through 99
                        // before the cast to byte. For example, 10 stays 10, 250 becomes 99 and
                        // 0.7 becomes 0.
                        hvHori = Math.Max(0, Math.Min(hvHori, 99));
                        hvVert = Math.Max(0, Math.Min(hvVert, 99));
                        blur1.HorizontalKernelSize = (byte)hvHori;
                        blur1.VerticalKernelSize = (byte)hvVert;
                        for (int i = 0; i < 1; i++)
                            blur1.ApplyInPlace(Blur);
                        // Masking the blurred image zeroes any blur that spread outside the
                        // interior. ContrastStretch then widens what remains to the full intensity
                        // range.
                        Blur = masked.Apply(Blur);
                        var adjustContrast = new ContrastStretch();
                        Blur = adjustContrast.Apply(Blur);
                        // After this inversion Blur is dark deep inside the face and bright toward
                        // and beyond the boundary.
                        Blur = InvertedMask.Apply(Blur);

                        //  4.1图像调整尺寸 Image resizing:
                        var resizeMasked = new ResizeBilinear(resizedMask.Width, resizedMask.Height);
                        // The texture is resized to the mask's pixel size first, because ApplyMask
                        // and Merge work on images of matching size.
                        bmpTexture = resizeMasked.Apply(bmpTexture); // Resizing the source bitmap使用的是插值法
                        bmpTexture = masked.Apply(bmpTexture);
                        // Merge keeps, for each pixel, the brighter of the two images. Inverting
                        // the texture, merging and inverting back therefore gives the darker of
                        // the texture and the un-inverted blur. For example, 200 against a blur of
                        // 80 gives 80, so brightness, and height, fall toward the boundary.
                        var srcBmpMerging = new Merge(Blur);
                        // 源图像反向再反向一下，解决反向问题
                        bmpTexture = InvertedMask.Apply(bmpTexture);
                        bmpTexture = srcBmpMerging.Apply(bmpTexture);
                        bmpTexture = InvertedMask.Apply(bmpTexture);// 在效果和之前比上色【反向】，在作用上比本体【反向】

                        // 绘制
                        Graphics graphics = Graphics.FromImage(bmpTexture);
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
                        
                        // The edge gray is liftEdge × 225 on each channel, truncated. For example,
                        // 0.5 gives (112, 112, 112) and 1 gives (225, 225, 225). Drawn along the
                        // saved edge paths at margin width, it sets the brightness, and so the
                        // height, at the trim edge.
                        Color colorEdge = Color.FromArgb((int)(liftEdge * 225), (int)(liftEdge * 225), (int)(liftEdge * 225));
                        Pen pen = new Pen(colorEdge, (float)marginEdge);
                        pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                        pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                        foreach (System.Drawing.Drawing2D.GraphicsPath gp in gpPathEdgeList)
                        { graphics.DrawPath(pen, gp); }

                        // Holes are filled and outlined with their own gray, so the surface inside
                        // and around each hole settles at the lift height.
                        Color colorHole = Color.FromArgb((int)(liftHole * 225), (int)(liftHole * 225), (int)(liftHole * 225));
                        var brushGray = new SolidBrush(colorHole);
                        graphics.FillPath(brushGray, gpPathmaskHole);
                        var penHole = new Pen(colorHole, (float)marginHole);
                        penHole.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                        penHole.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                        graphics.DrawPath(penHole, gpPathmaskHole);
                        pen.Dispose();
                        gpPathmaskEdge.Dispose();
                        gpPathEdgeList = new List<System.Drawing.Drawing2D.GraphicsPath>();
                        brushGray.Dispose();
                        penHole.Dispose();
                        gpPathmaskHole.Dispose();
                        graphics.Dispose();
                        // The texture returns to the input bitmap's size, so the pixel strides in
                        // the resampling step match those of the original image.
                        resizeMasked = new ResizeBilinear(bitmap.Width, bitmap.Height);
                        bmpTexture = resizeMasked.Apply(bmpTexture); // Resizing the source bitmap使用的是插值法
                        // The relief is built on the face's underlying, untrimmed surface with
                        // every edge-align flag false, so only the painted mask shapes the border.
                        // This unsplit result is also the out value sent to the U output.
                        brepReliefFix = SurfaceRecreateByBitmapBrightness(planeProject, face.UnderlyingSurface(), bmpTexture, inPixelsPreUnit, degreeU, degreeV,
                            depth, depthRemap, new bool[4], new double[4], new double[4], moveSeamTo0, tolerance * tolerance, out crvList);
                        // With split off, the untrimmed relief is returned as it is.
                        if (!split_ON) newSurface = brepReliefFix;
                        if (split_ON)
                        {
                            List<Curve> cutters = new List<Curve>();
                            for (int i = 0; i < edgesOnSrf.Count; i++)
                            {
                                // Each original outer edge is pulled onto the relief face, and the
                                // joined pieces become cutters for splitting.
                                var viatrim = Curve.PullToBrepFace(edgesOnSrf[i], brepReliefFix.Faces[0], tolerance);
                                viatrim = Curve.JoinCurves(viatrim);
                                cutters.AddRange(viatrim);
                            }
                            // The split pieces are also returned through the out parameter, so
                            // every piece reaches output 6.
                            splitFaces = brepReliefFix.Split(cutters, tolerance);
                            if (splitFaces.Length > 1)
                            {
                                // Among several pieces, the one whose bounding-box center lies
                                // closest to the original Brep's center is chosen. The trimmed
                                // area is expected to be that piece.
                                BoundingBox bbox = singleFaceBrep.GetBoundingBox(true);
                                int index = 0;
                                double dis = double.MaxValue;
                                for (int i = 0; i < splitFaces.Length; i++)
                                {
                                    double newDis = splitFaces[i].GetBoundingBox(true).Center.DistanceTo(bbox.Center);
                                    if (newDis < dis)
                                    {
                                        dis = newDis;
                                        index = i;
                                    }
                                }
                                newSurface = splitFaces[index];
                            }
                            // One piece is used as it is, and no pieces at all falls back to the
                            // unsplit relief.
                            if (splitFaces.Length == 1) newSurface = splitFaces[0];
                            if (splitFaces.Length == 0) newSurface = brepReliefFix;

                            // After the outer trim, each hole is cut as well, so that patches left
                            // over inside holes can be thrown away.
                            if (holesOnSrf.Count > 0)
                            {
                                List<Curve> cutterHoles = new List<Curve>();
                                for (int i = 0; i < holesOnSrf.Count; i++)
                                {
                                    // Non-planar holes are pulled onto the face. Only the first
                                    // joined result is kept, and only when it is closed.
                                    if (!holesOnSrf[i].IsPlanar())
                                    {
                                        var viaTrimHole = Curve.PullToBrepFace(holesOnSrf[i], brepReliefFix.Faces[0], tolerance);
                                        viaTrimHole = Curve.JoinCurves(viaTrimHole);
                                        if (viaTrimHole[0].IsClosed) cutterHoles.Add(viaTrimHole[0]);
                                    }
                                    // second method
                                    if (holesOnSrf[i].IsPlanar())
                                    {
                                        // Planar holes are projected along the normal of their own
                                        // plane from DM_Curve.CurvePlane, and again only a closed
                                        // first result becomes a cutter.
                                        var viaTrimHole = Curve.ProjectToBrep(holesOnSrf[i], brepReliefFix,
                                            new DM_Curve().CurvePlane(holesOnSrf[i]).Normal, tolerance);
                                        viaTrimHole = Curve.JoinCurves(viaTrimHole);
                                        // 判断孔洞的下侧
                                        if (viaTrimHole[0].IsClosed) cutterHoles.Add(viaTrimHole[0]);
                                    }
                                }
                                // Of the pieces made by the hole cuts, the one whose bounding-box
                                // volume is closest to the whole surface's is kept. For example,
                                // with a whole box of 1000 and pieces of 990 and 5, the 990 piece
                                // wins and the small hole patch is dropped.
                                Brep[] splitBrepToClearHole = newSurface.Split(cutterHoles, tolerance);
                                int selectedIndex = 0;
                                double accuracy = double.MaxValue;
                                if (splitBrepToClearHole.Length > 1)
                                {
                                    BoundingBox boundingBox = newSurface.GetBoundingBox(true);
                                    for (int i = 0; i < splitBrepToClearHole.Length; i++)
                                    {
                                        BoundingBox newBoundingBox = splitBrepToClearHole[i].GetBoundingBox(true);
                                        double diff = Math.Abs(boundingBox.Volume - newBoundingBox.Volume);
                                        if (diff < accuracy)
                                        {
                                            accuracy = diff;
                                            selectedIndex = i;
                                        }
                                    }
                                    newSurface = splitBrepToClearHole[selectedIndex];
                                }
                            }
                        }
                    }
                }
                // With a flat unroll, the mask is drawn from the flattened Brep, and the edges are
                // sorted into seam edges and real boundary edges.
                if (flat0 != null)
                {
                    Curve[] edges = flat0.DuplicateNakedEdgeCurves(true, false);
                    Curve[] holes = flat0.DuplicateNakedEdgeCurves(false, true);
                    BrepEdgeList enList = surface.Edges;
                    double unclosedEdgeLength = 0;
                    // The loop keeps the length of the last naked edge it meets in the original
                    // Brep, and that length is the reference for spotting seam edges.
                    for (int i = 0; i < enList.Count; i++) if (enList[i].Valence == EdgeAdjacency.Naked) unclosedEdgeLength = enList[i].GetLength();

                    List<Curve> unclosedEdges = new List<Curve>(); // TYPE B: brep edges on seams

                    List<Curve> closedEdges = new List<Curve>(); // TYPE A: circle edges on single edge UV
                    for (int i = 0; i < edges.Length; i++)
                    {
                        // Flat edges within tolerance squared of that length count as seam edges.
                        // For example, tolerance 0.01 allows a difference of 0.0001. Seam edges
                        // are later painted black so they are not treated as boundary.
                        double diff = Math.Abs(edges[i].GetLength() - unclosedEdgeLength);
                        if (diff <= tolerance * tolerance) unclosedEdges.Add(edges[i]);
                        else
                        {
                            // Any other edge is kept as a boundary edge only while its index is at
                            // most the number of inner loops. For example, with 2 holes only
                            // indices 0, 1 and 2 qualify.
                            if (!(i > holes.Length)) closedEdges.Add(edges[i]);
                        }
                    }

                    edges = Curve.JoinCurves(edges);
                    // All flat outer edges are joined and only the first joined curve is used. A
                    // closed outline is required to fill the interior.
                    Curve edge = Curve.JoinCurves(edges)[0];
                    holes = Curve.JoinCurves(holes);
                    List<Curve> holesSingle = new List<Curve>();
                    for (int i = 0; i < holes.Length; i++) if (holes[i].IsClosed) holesSingle.Add(holes[i]);

                    // An open outline leaves newSurface null with this info, and the caller falls
                    // back to the input surface and shows the text.
                    if (!edge.IsClosed) { info = "Edge NOT closed"; }
                    if (edge.IsClosed)
                    {
                        // Here the mapping surface is the flattened face rather than the 3D
                        // surface. Points are found on the flat Brep and placed in the rectangle
                        // through its [0, 1] parameters.
                        Surface surfaceBase = flat0.Faces[0].UnderlyingSurface();
                        surfaceBase.SetDomain(0, new Interval(0, 1));
                        surfaceBase.SetDomain(1, new Interval(0, 1));
                        var face0 = face;
                        // 建立适应尺寸的裁剪平面
                        double uLength = 0;
                        double vLength = 0;
                        bool uvLength = surfaceBase.GetSurfaceSize(out uLength, out vLength);
                        // 裁切平面长宽
                        int rectWidth = System.Convert.ToInt32(uLength * maskScale);
                        int rectHeight = System.Convert.ToInt32(vLength * maskScale);
                        // 裁剪平面移动，不要和外环重合
                        Plane planeRect = Plane.WorldXY;
                        Vector3d vectorMove = planeRect.YAxis * -rectHeight;
                        planeRect.Transform(Transform.Translation(vectorMove));
                        Rectangle3d rectangle3d = new Rectangle3d(planeRect, rectWidth, rectHeight);
                        NurbsSurface nurbSrf = NurbsSurface.CreateFromPlane(planeRect, rectangle3d.X, rectangle3d.Y, 1, 1, 2, 2);
                        nurbSrf.SetDomain(0, new Interval(0, 1));
                        nurbSrf.SetDomain(1, new Interval(0, 1));
                        // The outline is mapped through its Greville points and rebuilt in mask
                        // space, the same technique the fallback branch uses for holes.
                        List<Point3d> edges3D = new DM_Curve().GrevillePoints(edge);
                        List<Point3d> maxHList = new List<Point3d>();
                        for (int i = 0; i < edges3D.Count; i++)
                        {
                            surfaceBase.ClosestPoint(edges3D[i], out double u, out double v);
                            maxHList.Add(nurbSrf.PointAt(u, v));
                        }
                        Curve crv = edge.DuplicateCurve();
                        new DM_Curve().RecreateByGrevillePoints(ref crv, maxHList);

                        Bitmap bitmapMask = new Bitmap(rectWidth, rectHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                        Graphics graphicsbitmapMask = Graphics.FromImage(bitmapMask);
                        graphicsbitmapMask.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        graphicsbitmapMask.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphicsbitmapMask.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        graphicsbitmapMask.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                        graphicsbitmapMask.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
                        var brush = new SolidBrush(Color.White);
                        graphicsbitmapMask.FillRectangle(brush, new Rectangle(0, 0, bitmapMask.Width, bitmapMask.Height));
                        int nPoints = 500;
                        System.Drawing.Drawing2D.GraphicsPath gpPathmaskEdge = new System.Drawing.Drawing2D.GraphicsPath();
                        gpPathmaskEdge.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                        // The outline gets the same black fill and white margin band as in the
                        // fallback branch, with the choice between curve and polygon made by
                        // degree.
                        if (crv.Degree > 1)
                        {
                            nPoints = Math.Max(4, nPoints);
                            crv.DivideByCount(nPoints, false, out Point3d[] edgeSizePoints);
                            PointF[] edgeSizePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(edgeSizePoints);
                            gpPathmaskEdge.AddClosedCurve(edgeSizePointFs);
                            brush = new SolidBrush(Color.Black);
                            graphicsbitmapMask.FillPath(brush, gpPathmaskEdge);
                            var edgePen = new Pen(Color.White, (float)marginEdge);
                            edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            graphicsbitmapMask.DrawClosedCurve(edgePen, edgeSizePointFs);
                            edgePen.Dispose();
                            brush.Dispose();
                        }
                        else if (!(crv.Degree > 1))
                        {
                            crv.TryGetPolyline(out Polyline polyline);
                            NurbsCurve nurbsCurve = polyline.ToNurbsCurve();
                            Point3d[] points = new DM_Curve().ControlPoints(nurbsCurve).ToArray();
                            PointF[] edgeSizePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(points);
                            gpPathmaskEdge.AddPolygon(edgeSizePointFs);
                            brush = new SolidBrush(Color.Black);
                            graphicsbitmapMask.FillPath(brush, gpPathmaskEdge);
                            var edgePen = new Pen(Color.White, (float)marginEdge);
                            edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            graphicsbitmapMask.DrawPolygon(edgePen, edgeSizePointFs);
                            edgePen.Dispose();
                            brush.Dispose();
                        }
                        nPoints = 500;
                        // The seam edges found above are painted black at 1.5 times the margin.
                        // This removes the white band along the cut made by unrolling, so the
                        // relief is not lowered along the seam.
                        for (int i = 0; i < unclosedEdges.Count; i++)
                        {
                            edges3D = new DM_Curve().GrevillePoints(unclosedEdges[i]);
                            maxHList = new List<Point3d>();
                            for (int j = 0; j < edges3D.Count; j++)
                            {
                                surfaceBase.ClosestPoint(edges3D[j], out double u, out double v);
                                maxHList.Add(nurbSrf.PointAt(u, v));
                            }
                            crv = unclosedEdges[i].DuplicateCurve();
                            new DM_Curve().RecreateByGrevillePoints(ref crv, maxHList);
                            if (crv.Degree > 1)
                            {
                                nPoints = Math.Max(4, nPoints);
                                crv.DivideByCount(nPoints, false, out Point3d[] seamPoints);
                                PointF[] seamPointFs = new DM_Point().Point3dArrayToMirrorPointFArray(seamPoints);
                                Pen seamPen = new Pen(Color.Black, (float)(marginEdge * 1.5));
                                seamPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                seamPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                graphicsbitmapMask.DrawCurve(seamPen, seamPointFs);
                                seamPen.Dispose();
                            }
                            else if (!(crv.Degree > 1))
                            {
                                crv.TryGetPolyline(out Polyline polyline);
                                NurbsCurve nurbsCurve = polyline.ToNurbsCurve();
                                Point3d[] polylinePoints = new DM_Curve().ControlPoints(nurbsCurve).ToArray();
                                PointF[] seamPointFs = new DM_Point().Point3dArrayToMirrorPointFArray(polylinePoints);
                                Pen seamPen = new Pen(Color.Black, (float)(marginEdge * 1.5));
                                seamPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                seamPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                graphicsbitmapMask.DrawLines(seamPen, seamPointFs);
                                seamPen.Dispose();
                            }
                        }
                        nPoints = 500;
                        List<System.Drawing.Drawing2D.GraphicsPath> gpPathEdgeList = new List<System.Drawing.Drawing2D.GraphicsPath>();
                        // The boundary edges are stroked white and saved as paths, and the edge
                        // lift gray is later painted along exactly these paths.
                        for (int i = 0; i < closedEdges.Count; i++)
                        {
                            edges3D = new DM_Curve().GrevillePoints(closedEdges[i]);
                            maxHList = new List<Point3d>();
                            for (int j = 0; j < edges3D.Count; j++)
                            {
                                surfaceBase.ClosestPoint(edges3D[j], out double u, out double v);
                                maxHList.Add(nurbSrf.PointAt(u, v));
                            }
                            crv = closedEdges[i].DuplicateCurve();
                            new DM_Curve().RecreateByGrevillePoints(ref crv, maxHList);
                            if (crv.Degree > 1)
                            {
                                nPoints = Math.Max(4, nPoints);
                                crv.DivideByCount(nPoints, false, out Point3d[] edgePoints);
                                PointF[] edgePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(edgePoints);
                                System.Drawing.Drawing2D.GraphicsPath gpPathEdge = new System.Drawing.Drawing2D.GraphicsPath();
                                gpPathEdge.AddCurve(edgePointFs);
                                gpPathEdgeList.Add(gpPathEdge);
                                Pen edgePen = new Pen(Color.White, (float)marginEdge);
                                edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                graphicsbitmapMask.DrawCurve(edgePen, edgePointFs);
                                edgePen.Dispose();
                            }
                            else if (!(crv.Degree > 1))
                            {
                                crv.TryGetPolyline(out Polyline polyline);
                                NurbsCurve nurbsCurve = polyline.ToNurbsCurve();
                                Point3d[] polylinePoints = new DM_Curve().ControlPoints(nurbsCurve).ToArray();
                                PointF[] edgePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(polylinePoints);
                                System.Drawing.Drawing2D.GraphicsPath gpPathEdge = new System.Drawing.Drawing2D.GraphicsPath();
                                gpPathEdge.AddCurve(edgePointFs);
                                gpPathEdgeList.Add(gpPathEdge);
                                Pen edgePen = new Pen(Color.White, (float)marginEdge);
                                edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                graphicsbitmapMask.DrawLines(edgePen, edgePointFs);
                                edgePen.Dispose();
                            }
                        }
                        nPoints = 500;
                        System.Drawing.Drawing2D.GraphicsPath gpPathmaskHole = new System.Drawing.Drawing2D.GraphicsPath();
                        gpPathmaskHole.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                        // Holes come from the flat Brep's inner loops and are filled white in one
                        // winding path, the same as in the fallback branch.
                        for (int i = 0; i < holesSingle.Count; i++)
                        {
                            edges3D = new DM_Curve().GrevillePoints(holesSingle[i]);
                            maxHList = new List<Point3d>();
                            for (int j = 0; j < edges3D.Count; j++)
                            {
                                surfaceBase.ClosestPoint(edges3D[j], out double u, out double v);
                                maxHList.Add(nurbSrf.PointAt(u, v));
                            }
                            crv = holesSingle[i].DuplicateCurve();
                            new DM_Curve().RecreateByGrevillePoints(ref crv, maxHList);
                            if (crv.Degree > 1)
                            {
                                nPoints = Math.Max(4, nPoints);
                                crv.DivideByCount(nPoints, false, out Point3d[] holePoints);
                                PointF[] holePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(holePoints);
                                gpPathmaskHole.AddClosedCurve(holePointFs);
                                brush = new SolidBrush(Color.White);
                                graphicsbitmapMask.FillPath(brush, gpPathmaskHole);
                                var holePen = new Pen(Color.White, (float)marginHole);
                                graphicsbitmapMask.DrawClosedCurve(holePen, holePointFs);
                                holePen.Dispose();
                                brush.Dispose();
                            }
                            else if (!(crv.Degree > 1))
                            {
                                crv.TryGetPolyline(out Polyline polyline);
                                NurbsCurve nurbsCurve = polyline.ToNurbsCurve();
                                Point3d[] points = new DM_Curve().ControlPoints(nurbsCurve).ToArray();
                                PointF[] holePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(points);
                                gpPathmaskHole.AddPolygon(holePointFs);
                                brush = new SolidBrush(Color.White);
                                graphicsbitmapMask.FillPath(brush, gpPathmaskHole);
                                var holePen = new Pen(Color.White, (float)marginHole);
                                graphicsbitmapMask.DrawPolygon(holePen, holePointFs);
                                holePen.Dispose();
                                brush.Dispose();
                            }
                        }
                        graphicsbitmapMask.Dispose();

                        // From here the mask, blur, merge and lift steps match the fallback branch
                        // exactly, so the fade-and-lift treatment is the same on both paths.
                        Bitmap resizedMask = bitmapMask.Clone(new Rectangle(0, 0, bitmapMask.Width, bitmapMask.Height),
                            System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        var InvertedMask = new Invert();
                        resizedMask = InvertedMask.Apply(resizedMask);
                        Bitmap bitmapMaskGrey = resizedMask.Clone(new Rectangle(0, 0, resizedMask.Width, resizedMask.Height),
                            System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                        // 4.0 切割位图 Cut Bitmap:
                        var masked = new ApplyMask(bitmapMaskGrey);
                        Bitmap Blur = resizedMask.Clone(new Rectangle(0, 0, resizedMask.Width, resizedMask.Height),
                            System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        var blur1 = new FastBoxBlur();
                        int hvHori = (int)marginEdge;
                        int hvVert = hvHori;
                        hvHori = Math.Max(0, Math.Min(hvHori, 99));
                        hvVert = Math.Max(0, Math.Min(hvVert, 99));
                        blur1.HorizontalKernelSize = (byte)hvHori;
                        blur1.VerticalKernelSize = (byte)hvVert;
                        for (int i = 0; i < 1; i++)
                            blur1.ApplyInPlace(Blur);
                        Blur = masked.Apply(Blur);
                        var adjustContrast = new ContrastStretch();
                        Blur = adjustContrast.Apply(Blur);
                        Blur = InvertedMask.Apply(Blur);

                        //  4.1图像调整尺寸 Image resizing:
                        var resizeMasked = new ResizeBilinear(resizedMask.Width, resizedMask.Height);
                        bmpTexture = resizeMasked.Apply(bmpTexture);
                        bmpTexture = masked.Apply(bmpTexture);
                        var srcBmpMerging = new Merge(Blur);
                        // 源图像反向再反向一下，解决反向问题
                        bmpTexture = InvertedMask.Apply(bmpTexture);
                        bmpTexture = srcBmpMerging.Apply(bmpTexture);
                        bmpTexture = InvertedMask.Apply(bmpTexture);

                        // 绘制
                        Graphics graphics = Graphics.FromImage(bmpTexture);
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;

                        Color colorEdge = Color.FromArgb((int)(liftEdge * 225), (int)(liftEdge * 225), (int)(liftEdge * 225));
                        Pen pen = new Pen(colorEdge, (float)marginEdge);
                        pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                        pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                        foreach (System.Drawing.Drawing2D.GraphicsPath gp in gpPathEdgeList)
                        { graphics.DrawPath(pen, gp); }

                        Color colorHole = Color.FromArgb((int)(liftHole * 225), (int)(liftHole * 225), (int)(liftHole * 225));
                        var brushGray = new SolidBrush(colorHole);
                        graphics.FillPath(brushGray, gpPathmaskHole);
                        var penHole = new Pen(colorHole, (float)marginHole);
                        penHole.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                        penHole.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                        graphics.DrawPath(penHole, gpPathmaskHole);
                        pen.Dispose();
                        gpPathmaskEdge.Dispose();
                        gpPathEdgeList = new List<System.Drawing.Drawing2D.GraphicsPath>();
                        brushGray.Dispose();
                        penHole.Dispose();
                        gpPathmaskHole.Dispose();
                        graphics.Dispose();
                        resizeMasked = new ResizeBilinear(bitmap.Width, bitmap.Height);
                        bmpTexture = resizeMasked.Apply(bmpTexture);
                        // The relief is still built on the original face's underlying surface, not
                        // on the flat unroll. The flat Brep only served to lay out the mask.
                        brepReliefFix = SurfaceRecreateByBitmapBrightness(planeProject, face.UnderlyingSurface(), bmpTexture, inPixelsPreUnit, degreeU, degreeV,
                            depth, depthRemap, new bool[4], new double[4], new double[4], moveSeamTo0, tolerance * tolerance, out crvList);
                        if (!split_ON) newSurface = brepReliefFix;
                        if (split_ON)
                        {
                            List<Curve> cutters = new List<Curve>();
                            for (int i = 0; i < edgesOnSrf.Count; i++)
                            {
                                var viatrim = Curve.PullToBrepFace(edgesOnSrf[i], brepReliefFix.Faces[0], tolerance);
                                viatrim = Curve.JoinCurves(viatrim);
                                cutters.AddRange(viatrim);
                            }
                            // Splitting and choosing the piece follow the same rules as the
                            // fallback branch: nearest bounding-box center for the outer trim,
                            // then closest bounding-box volume after the hole cuts.
                            splitFaces = brepReliefFix.Split(cutters, tolerance);
                            if (splitFaces.Length > 1)
                            {
                                BoundingBox bbox = singleFaceBrep.GetBoundingBox(true);
                                int index = 0;
                                double dis = double.MaxValue;
                                for (int i = 0; i < splitFaces.Length; i++)
                                {
                                    double newDis = splitFaces[i].GetBoundingBox(true).Center.DistanceTo(bbox.Center);
                                    if (newDis < dis)
                                    {
                                        dis = newDis;
                                        index = i;
                                    }
                                }
                                newSurface = splitFaces[index];
                            }
                            if (splitFaces.Length == 1) newSurface = splitFaces[0];
                            if (splitFaces.Length == 0) newSurface = brepReliefFix;

                            if (holesOnSrf.Count > 0)
                            {
                                List<Curve> cutterHoles = new List<Curve>();
                                for (int i = 0; i < holesOnSrf.Count; i++)
                                {
                                    if (!holesOnSrf[i].IsPlanar())
                                    {
                                        var viaTrimHole = Curve.PullToBrepFace(holesOnSrf[i], brepReliefFix.Faces[0], tolerance);
                                        viaTrimHole = Curve.JoinCurves(viaTrimHole);
                                        if (viaTrimHole[0].IsClosed) cutterHoles.Add(viaTrimHole[0]);
                                    }
                                    if (holesOnSrf[i].IsPlanar())
                                    {
                                        var viaTrimHole = Curve.ProjectToBrep(holesOnSrf[i], brepReliefFix,
                                            new DM_Curve().CurvePlane(holesOnSrf[i]).Normal, tolerance);
                                        viaTrimHole = Curve.JoinCurves(viaTrimHole);
                                        // 判断孔洞的下侧
                                        if (viaTrimHole[0].IsClosed) cutterHoles.Add(viaTrimHole[0]);
                                    }
                                }
                                Brep[] splitBrepToClearHole = newSurface.Split(cutterHoles, tolerance);
                                int selectedIndex = 0;
                                double accuracy = double.MaxValue;
                                if (splitBrepToClearHole.Length > 1)
                                {
                                    BoundingBox boundingBox = newSurface.GetBoundingBox(true);
                                    for (int i = 0; i < splitBrepToClearHole.Length; i++)
                                    {
                                        BoundingBox newBoundingBox = splitBrepToClearHole[i].GetBoundingBox(true);
                                        double diff = Math.Abs(boundingBox.Volume - newBoundingBox.Volume);
                                        if (diff < accuracy)
                                        {
                                            accuracy = diff;
                                            selectedIndex = i;
                                        }
                                    }
                                    newSurface = splitBrepToClearHole[selectedIndex];
                                }
                            }
                        }
                    }
                }
            }
            // 2.2 当曲面不封闭时,Curves from points starts
            if (!face.IsClosed(0) && !face.IsClosed(1))
            {
                // A face open in both directions uses its own underlying surface for the mask. The
                // first joined outer loop is its boundary, and the joined loops are returned as
                // the E output.
                Curve[] edges = surface.DuplicateNakedEdgeCurves(true, false);
                edges = Curve.JoinCurves(edges);
                edgesOnSrf = edges.ToList();
                Curve edge = Curve.JoinCurves(edges)[0];
                // An outer loop that does not close ends the routine with null and leaves info
                // null, so the caller's warning carries no detail.
                if (!edge.IsClosed) { return null; }
                if (edge.IsClosed)
                {

                    // Reparameterizing here also affects the relief step, because this same
                    // surfaceBase object is resampled further down.
                    Surface surfaceBase = surface.Faces[0].UnderlyingSurface();
                    surfaceBase.SetDomain(0, new Interval(0, 1));
                    surfaceBase.SetDomain(1, new Interval(0, 1));
                    var face0 = face;
                    // 建立适应尺寸的裁剪平面
                    double uLength = 0;
                    double vLength = 0;
                    bool uvLength = surfaceBase.GetSurfaceSize(out uLength, out vLength);
                    // 裁切平面长宽
                    int rectWidth = System.Convert.ToInt32(uLength * maskScale);
                    int rectHeight = System.Convert.ToInt32(vLength * maskScale);
                    // 裁剪平面移动，不要和外环重合
                    Plane planeRect = Plane.WorldXY;
                    // 裁剪平面移动
                    Vector3d vectorMove = planeRect.YAxis * -rectHeight;
                    


                    // 平直偏移,会增加遮罩的uvDomain, 所以导致原来的uvDomain应该作废，重新取值 
                    planeRect.Transform(Transform.Translation(vectorMove));
                    Rectangle3d rectangle3d = new Rectangle3d(planeRect, rectWidth, rectHeight);
                    NurbsSurface nurbSrf = NurbsSurface.CreateFromPlane(planeRect, rectangle3d.X, rectangle3d.Y, 1, 1, 2, 2);
                    nurbSrf.SetDomain(0, new Interval(0, 1));
                    nurbSrf.SetDomain(1, new Interval(0, 1));
                    // The outer loop is mapped into the rectangle through its Greville points, and
                    // the rebuilt curve is what gets filled and stroked.
                    List<Point3d> edges3D = new DM_Curve().GrevillePoints(edge);
                    List<Point3d> maxHList = new List<Point3d>();
                    for (int i = 0; i < edges3D.Count; i++)
                    {
                        surfaceBase.ClosestPoint(edges3D[i], out double u, out double v);
                        maxHList.Add(nurbSrf.PointAt(u, v));
                    }
                    Curve crv = edge.DuplicateCurve();
                    new DM_Curve().RecreateByGrevillePoints(ref crv, maxHList);

                    Bitmap bitmapMask = new Bitmap(rectWidth, rectHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                    Graphics graphicsbitmapMask = Graphics.FromImage(bitmapMask);
                    graphicsbitmapMask.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    graphicsbitmapMask.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphicsbitmapMask.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    graphicsbitmapMask.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                    graphicsbitmapMask.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
                    var brush = new SolidBrush(Color.White);
                    graphicsbitmapMask.FillRectangle(brush, new Rectangle(0, 0, bitmapMask.Width, bitmapMask.Height));
                    int nPoints = 500;
                    System.Drawing.Drawing2D.GraphicsPath gpPathmaskEdge = new System.Drawing.Drawing2D.GraphicsPath();
                    gpPathmaskEdge.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                    // The outer loop is filled black with a white margin band. No seam edges need
                    // removing here, because an open face has none.
                    if (crv.Degree > 1)
                    {
                        nPoints = Math.Max(4, nPoints);
                        crv.DivideByCount(nPoints, false, out Point3d[] edgeSizePoints);
                        PointF[] edgeSizePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(edgeSizePoints);
                        gpPathmaskEdge.AddClosedCurve(edgeSizePointFs);
                        brush = new SolidBrush(Color.Black);
                        graphicsbitmapMask.FillPath(brush, gpPathmaskEdge);
                        var edgePen = new Pen(Color.White, (float)marginEdge);
                        edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                        edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                        graphicsbitmapMask.DrawClosedCurve(edgePen, edgeSizePointFs);
                        edgePen.Dispose();
                        brush.Dispose();
                    }
                    else if (!(crv.Degree > 1))
                    {
                        crv.TryGetPolyline(out Polyline polyline);
                        NurbsCurve nurbsCurve = polyline.ToNurbsCurve();
                        Point3d[] points = new DM_Curve().ControlPoints(nurbsCurve).ToArray();
                        PointF[] edgeSizePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(points);
                        gpPathmaskEdge.AddPolygon(edgeSizePointFs);
                        brush = new SolidBrush(Color.Black);
                        graphicsbitmapMask.FillPath(brush, gpPathmaskEdge);
                        var edgePen = new Pen(Color.White, (float)marginEdge);
                        edgePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                        edgePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                        graphicsbitmapMask.DrawPolygon(edgePen, edgeSizePointFs);
                        edgePen.Dispose();
                        brush.Dispose();
                    }





                    // Holes for an open face are collected only in this branch. Only closed joined
                    // inner loops are kept, and they become the H output.
                    Curve[] holeOthers = surface.DuplicateNakedEdgeCurves(false, true);
                    holeOthers = Curve.JoinCurves(holeOthers);
                    holesOnSrf = new List<Curve>();
                    for (int i = 0; i < holeOthers.Length; i++) if (holeOthers[i].IsClosed) holesOnSrf.Add(holeOthers[i]);
                    nPoints = 500;
                    System.Drawing.Drawing2D.GraphicsPath gpPathmaskHole = new System.Drawing.Drawing2D.GraphicsPath();
                    gpPathmaskHole.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                    for (int i = 0; i < holesOnSrf.Count; i++)
                    {
                        edges3D = new DM_Curve().GrevillePoints(holesOnSrf[i]);
                        maxHList = new List<Point3d>();
                        for (int j = 0; j < edges3D.Count; j++)
                        {
                            surfaceBase.ClosestPoint(edges3D[j], out double u, out double v);
                            maxHList.Add(nurbSrf.PointAt(u, v));
                        }
                        crv = holesOnSrf[i].DuplicateCurve();
                        new DM_Curve().RecreateByGrevillePoints(ref crv, maxHList);
                        if (crv.Degree > 1)
                        {
                            nPoints = Math.Max(4, nPoints);
                            crv.DivideByCount(nPoints, false, out Point3d[] holePoints);
                            PointF[] holePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(holePoints);
                            gpPathmaskHole.AddClosedCurve(holePointFs);
                            brush = new SolidBrush(Color.White);
                            graphicsbitmapMask.FillPath(brush, gpPathmaskHole);
                            var holePen = new Pen(Color.White, (float)marginHole);
                            // Unlike the closed branches, the hole pens here get round caps.
                            holePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            holePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            graphicsbitmapMask.DrawClosedCurve(holePen, holePointFs);
                            holePen.Dispose();
                            brush.Dispose();
                        }
                        else if (!(crv.Degree > 1))
                        {
                            crv.TryGetPolyline(out Polyline polyline);
                            NurbsCurve nurbsCurve = polyline.ToNurbsCurve();
                            Point3d[] points = new DM_Curve().ControlPoints(nurbsCurve).ToArray();
                            PointF[] holePointFs = new DM_Point().Point3dArrayToMirrorPointFArray(points);
                            gpPathmaskHole.AddPolygon(holePointFs);
                            brush = new SolidBrush(Color.White);
                            graphicsbitmapMask.FillPath(brush, gpPathmaskHole);
                            var holePen = new Pen(Color.White, (float)marginHole);
                            holePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            holePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            graphicsbitmapMask.DrawPolygon(holePen, holePointFs);
                            holePen.Dispose();
                            brush.Dispose();
                        }
                    }

                    graphicsbitmapMask.Dispose();

                    Bitmap resizedMask = bitmapMask.Clone(new Rectangle(0, 0, bitmapMask.Width, bitmapMask.Height),
                        System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    var InvertedMask = new Invert();
                    resizedMask = InvertedMask.Apply(resizedMask);
                    Bitmap bitmapMaskGrey = resizedMask.Clone(new Rectangle(0, 0, resizedMask.Width, resizedMask.Height),
                        System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                    // 4.0 切割位图 Cut Bitmap:
                    // 加载Applymask class
                    var masked = new ApplyMask(bitmapMaskGrey);
                    Bitmap Blur = resizedMask.Clone(new Rectangle(0, 0, resizedMask.Width, resizedMask.Height),
                        System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    var blur1 = new FastBoxBlur();
                    int hvHori = (int)marginEdge;
                    int hvVert = hvHori;
                    hvHori = Math.Max(0, Math.Min(hvHori, 99));
                    hvVert = Math.Max(0, Math.Min(hvVert, 99));
                    blur1.HorizontalKernelSize = (byte)hvHori;
                    blur1.VerticalKernelSize = (byte)hvVert;
                    // The mask, blur and merge steps match the closed branches, so the texture
                    // fades to black toward the trim in the same way.
                    for (int i = 0; i < 1; i++)
                        blur1.ApplyInPlace(Blur);
                    Blur = masked.Apply(Blur);
                    var adjustContrast = new ContrastStretch();
                    Blur = adjustContrast.Apply(Blur);
                    Blur = InvertedMask.Apply(Blur);

                    //  4.1图像调整尺寸 Image resizing:
                    var resizeMasked = new ResizeBilinear(resizedMask.Width, resizedMask.Height);
                    bmpTexture = resizeMasked.Apply(bmpTexture); // Resizing the source bitmap使用的是插值法
                    bmpTexture = masked.Apply(bmpTexture);
                    var srcBmpMerging = new Merge(Blur);
                    // 源图像反向再反向一下，解决反向问题
                    bmpTexture = InvertedMask.Apply(bmpTexture);
                    bmpTexture = srcBmpMerging.Apply(bmpTexture);
                    bmpTexture = InvertedMask.Apply(bmpTexture);// 在效果和之前比上色【反向】，在作用上比本体【反向】

                    // 绘制
                    Graphics graphics = Graphics.FromImage(bmpTexture);
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
                    
                    // The edge lift is stroked along the full outer path used for the black fill,
                    // since no separate list of edge paths is kept in this branch.
                    Color colorEdge = Color.FromArgb((int)(liftEdge * 225), (int)(liftEdge * 225), (int)(liftEdge * 225));
                    Pen pen = new Pen(colorEdge, (float)marginEdge);
                    pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                    graphics.DrawPath(pen, gpPathmaskEdge);
                    pen.Dispose();
                    gpPathmaskEdge.Dispose();

                    Color colorHole = Color.FromArgb((int)(liftHole * 225), (int)(liftHole * 225), (int)(liftHole * 225));
                    var brushGray = new SolidBrush(colorHole);
                    graphics.FillPath(brushGray, gpPathmaskHole);
                    var penHole = new Pen(colorHole, (float)marginHole);
                    penHole.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    penHole.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                    graphics.DrawPath(penHole, gpPathmaskHole);
                    brushGray.Dispose();
                    penHole.Dispose();
                    gpPathmaskHole.Dispose();
                    graphics.Dispose();
                    resizeMasked = new ResizeBilinear(bitmap.Width, bitmap.Height);
                    bmpTexture = resizeMasked.Apply(bmpTexture); // Resizing the source bitmap使用的是插值法
                    // The relief is built on surfaceBase with the seam move forced off, which
                    // suits a face that is open in both directions.
                    brepReliefFix = SurfaceRecreateByBitmapBrightness(planeProject, surfaceBase, bmpTexture, inPixelsPreUnit, degreeU, degreeV,
                        depth, depthRemap, new bool[4], new double[4], new double[4], false, tolerance * tolerance, out crvList);
                    if (!split_ON) newSurface = brepReliefFix;
                    if (split_ON)
                    {
                        List<Curve> cutterfix = new List<Curve>();
                        // A planar outer loop splits the relief by projecting along its plane's
                        // normal, with plan view on. A non-planar loop is pulled onto the face
                        // instead, and only its closed pieces are used as cutters.
                        if (edge.IsPlanar())
                        {
                            splitFaces = brepReliefFix.Split(new List<Curve>() { edge }, new DM_Curve().CurvePlane(edge).Normal, true, tolerance);
                        }
                        else {
                            var viaTrimC = Curve.PullToBrepFace(edge, brepReliefFix.Faces[0], tolerance);
                            viaTrimC = Curve.JoinCurves(viaTrimC);
                            foreach (var trimmer in viaTrimC) { if (trimmer.IsClosed) cutterfix.Add(trimmer); }
                            splitFaces = brepReliefFix.Split(cutterfix, tolerance);
                        }
                        if (splitFaces.Length > 1)
                        {
                            // The chosen piece is the one whose total outer-edge length is closest
                            // to the original face's. For example, an original perimeter of 400
                            // against pieces of 402 and 150 picks the 402 piece.
                            Curve[] boundary = singleFaceBrep.DuplicateNakedEdgeCurves(true, false);
                            double dis00 = 0;

                            foreach (var b in boundary) { dis00 += b.GetLength(); }
                            int index = 0;
                            double dis = double.MaxValue;
                            for (int i = 0; i < splitFaces.Length; i++)
                            {
                                boundary = splitFaces[i].DuplicateNakedEdgeCurves(true, false);
                                double dis0 = 0;
                                foreach (var b in boundary) { dis0 += b.GetLength(); }
                                double newDis = Math.Abs(dis0 -dis00);
                                if (newDis < dis)
                                {
                                    dis = newDis;
                                    index = i;
                                }
                            }
                            newSurface = splitFaces[index];
                        }

                        if (splitFaces.Length == 1) { newSurface = splitFaces[0]; }
                        if (splitFaces.Length == 0) { newSurface = brepReliefFix; }


                        // 处理内环可能残留的小曲面问题
                        if (holesOnSrf.Count > 0)
                        {
                            // The hole cleanup uses the same pull-or-project rule and the same
                            // bounding-box-volume choice as the closed branches.
                            List<Curve> cutterHoles = new List<Curve>();
                            Brep[] splitBrepToClearHole;
                            for (int i = 0; i < holesOnSrf.Count; i++)
                            { 
                                if (!holesOnSrf[i].IsPlanar())
                                {
                                    var viaTrimHole = Curve.PullToBrepFace(holesOnSrf[i], brepReliefFix.Faces[0], tolerance);
                                    viaTrimHole = Curve.JoinCurves(viaTrimHole);
                                    if (viaTrimHole[0].IsClosed) cutterHoles.Add(viaTrimHole[0]);
                                    
                                }
                                else if (holesOnSrf[i].IsPlanar())
                                {
                                    var viaTrimHole = Curve.ProjectToBrep(
                                     holesOnSrf[i], brepReliefFix, new DM_Curve().CurvePlane(holesOnSrf[i]).Normal, tolerance);
                                    viaTrimHole = Curve.JoinCurves(viaTrimHole);
                                    // 判断孔洞的下侧
                                    if (viaTrimHole[0].IsClosed) cutterHoles.Add(viaTrimHole[0]);

                                }
                            }
                                // The split runs once, after all hole cutters are collected, on
                                // the piece chosen from the outer split.
                                splitBrepToClearHole = newSurface.Split(cutterHoles, tolerance);
                                int selectedIndex = 0;
                                double accuracy = double.MaxValue;
                                if (splitBrepToClearHole.Length > 1)
                                {
                                    BoundingBox boundingBox = newSurface.GetBoundingBox(true);
                                    for (int i = 0; i < splitBrepToClearHole.Length; i++)
                                    {
                                        BoundingBox newBoundingBox = splitBrepToClearHole[i].GetBoundingBox(true);
                                        double diff = Math.Abs(boundingBox.Volume - newBoundingBox.Volume);
                                        if (diff < accuracy)
                                        {
                                            accuracy = diff;
                                            selectedIndex = i;
                                        }
                                    }
                                    newSurface = splitBrepToClearHole[selectedIndex];
                                }



                            
                        }
                    }

                 
                }
            }

            // The result stays null when the outline is not closed, or when the unroll fallback
            // did not have exactly two outer edges. SolveInstance treats null as a failure and
            // outputs the input surface.
            return newSurface;



        }



        /// <summary>
        /// The component icon is read from the project's resources each time Grasshopper asks for
        /// it.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and access them like this: return Resources.IconForThisComponent; 
                return RENRITIA.Properties.Resources.SurfaceReliefIcon;
            }
        }// 结束:Icon

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // The Guid is built from a fixed literal, so each call returns an equal value, and
            // saved documents match this component by that value.
            get { return new Guid("22FF4A7C-ACA9-46F7-8975-A12570B76685"); }
        }// 结束:ComponentGuid
    }// 结束:SurfaceReliefGhcOBB
  }
