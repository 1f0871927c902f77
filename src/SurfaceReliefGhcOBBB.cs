/*
 * Builds a Grasshopper component that turns a surface and a bitmap into a relief surface by
 * passing its inputs to DM_Brep.TrimmedSurfaceReliefAI. The component then sends the clamped and
 * padded input values back out, together with the chosen brep, a bitmap, edge curves, hole curves,
 * split faces and an info text. SolveInstance reads the 28 inputs, clamps or pads them, resolves
 * the degree and tolerance, makes the call, and picks which brep to output. A context-menu item
 * calls Set, which creates or re-adds six companion components and wires them to this one. It then
 * places a slider, toggle or panel on each listed input that has no source, seeded with that
 * input's stored default. The six private lists keep the companion instances between clicks, so
 * later clicks reuse the same objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Accord.Imaging;
using RENRITIA.DMClass;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Marked obsolete, and Exposure below hides it from the toolbar, but definitions that already
    /// contain it can still load and run it.
    /// </summary>
    [Obsolete]
    public class SurfaceReliefGhcOBBB : GH_Component
    {
        /// <summary>
        /// Each of these six lists holds at most one companion instance. Set adds an element only
        /// when the list is empty, and everything else reads element [0]. The lists live on this
        /// component instance, so a second menu click finds the instance created by the first.
        /// </summary>
        private List<BmpReadGhc> loadExist = new List<BmpReadGhc>();
        /// <summary>
        /// Holds the DisplayMaterialSimpleGhc instance whose first output Set wires into the
        /// texture companion's first input.
        /// </summary>
        private List<DisplayMaterialSimpleGhc> matExist = new List<DisplayMaterialSimpleGhc>();
        /// <summary>
        /// Holds the DisplayTextureGhc instance. Set feeds it from the material companion and from
        /// this component's bitmap output, and its two outputs feed the geometry and bitmap display
        /// companions.
        /// </summary>
        private List<DisplayTextureGhc> textureExist = new List<DisplayTextureGhc>();
        /// <summary>
        /// Holds the DisplayGeometryGhc instance. It takes the mesh companion's first output and
        /// the texture companion's first output.
        /// </summary>
        private List<DisplayGeometryGhc> disGeoExist = new List<DisplayGeometryGhc>();
        /// <summary>
        /// Holds the MeshHQByBrepGhc instance. It receives this component's surface output, and its
        /// first output goes to the geometry display companion.
        /// </summary>
        private List<MeshHQByBrepGhc> s2mExist = new List<MeshHQByBrepGhc>();
        /// <summary>
        /// Holds the DisplayBitmapGhc instance. It receives the texture companion's second output.
        /// </summary>
        private List<DisplayBitmapGhc> disBmpExist = new List<DisplayBitmapGhc>();

        /// <summary>
        /// The base call passes the display name, nickname, description, the category "RENRITIA"
        /// and a subcategory. Together these decide where Grasshopper lists the component.
        /// </summary>
        public SurfaceReliefGhcOBBB()
            : base("曲面浮雕*旧", "BFReliefOBBB", "Create a surface relief by bitmap", "RENRITIA", "曲面")
        {
        }
        /// <summary>
        /// Hidden exposure keeps the component off the ribbon while leaving it loadable by its
        /// ComponentGuid.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Lays out and wires the companion components: bitmap reader, brep-to-mesh, display
        /// material, texture, geometry display and bitmap display. For each one, the first pass
        /// creates it and later passes re-add the same instance only if FindObject no longer sees
        /// its InstanceGuid in the document. Every block must run before the wiring at the end,
        /// which indexes [0] of all six lists.
        /// </summary>
        private void Set()
        {
            #region Bitmap load
            // Re-add path: the list already holds the companion from an earlier click, so the only
            // question is whether that object is still in the document.
            if (loadExist.Count > 0)
            {
                // The lookup uses the helper's InstanceGuid, so only this particular instance counts
                // as present.
                IGH_DocumentObject docObj1 = OnPingDocument().FindObject(loadExist[0].InstanceGuid, false);
                // A null result means the companion was removed from the canvas. The same object
                // is then placed and added back, rather than a new one being built.
                if (docObj1 == null)
                {
                    // The companion sits 300 units left of and 39 units below this component's
                    // first input grip. The position is recomputed on each re-add, so it follows
                    // wherever this component has moved.
                    loadExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X - 300, Params.Input[0].Attributes.Pivot.Y + 39);
                    // The second argument to AddObject is false, the same as in every other
                    // AddObject call in this file.
                    OnPingDocument().AddObject(loadExist[0], false);
                    // When the canvas shows full names, the companion and each of its input and
                    // output parameters get their Name copied into NickName, so they display the
                    // same way as the rest of the canvas.
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        loadExist[0].NickName = loadExist[0].Name;
                        foreach (IGH_Param param in loadExist[0].Params.Input)
                            param.NickName = param.Name;
                        foreach (IGH_Param param in loadExist[0].Params.Output)
                            param.NickName = param.Name;
                    }
                    // Expiring after the re-add makes the document recompute with the restored
                    // object in place.
                    ExpireSolution(true);
                }
            }
            // First-time path. Because the re-add block above never adds to the list, this branch
            // runs only while the list is still empty.
            if (loadExist.Count == 0)
            {
                BmpReadGhc myLoad = new BmpReadGhc();
                // This uses the same offset as the re-add path (300 left, 39 down from input 0),
                // so a created companion and a restored one land in the same spot.
                myLoad.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X - 300, Params.Input[0].Attributes.Pivot.Y + 39);
                OnPingDocument().AddObject(myLoad, false);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    myLoad.NickName = myLoad.Name;
                    foreach (IGH_Param param in myLoad.Params.Input)
                        param.NickName = param.Name;
                    foreach (IGH_Param param in myLoad.Params.Output)
                        param.NickName = param.Name;
                }
                ExpireSolution(true);
                // The instance is stored only after it is in the document. From then on the block
                // above handles it through FindObject.
                loadExist.Add(myLoad);
            }
            #endregion

            #region s2m load
            // The mesh companion follows the same re-add rule as the bitmap reader, keyed by its
            // own InstanceGuid.
            if (s2mExist.Count > 0)
            {
                IGH_DocumentObject docObj1 = OnPingDocument().FindObject(s2mExist[0].InstanceGuid, false);
                if (docObj1 == null)
                {
                    // Placed 351 units right of and 30 units below input 0's grip, which is to the
                    // right of this component.
                    s2mExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 351, Params.Input[0].Attributes.Pivot.Y + 30);
                    OnPingDocument().AddObject(s2mExist[0], false);
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        s2mExist[0].NickName = s2mExist[0].Name;
                        foreach (IGH_Param param in s2mExist[0].Params.Input)
                            param.NickName = param.Name;
                        foreach (IGH_Param param in s2mExist[0].Params.Output)
                            param.NickName = param.Name;
                    }
                    ExpireSolution(true);
                }
            }
            // This creates the mesh companion only on the first call, while s2mExist is empty.
            if (s2mExist.Count == 0)
            {
                MeshHQByBrepGhc mySm = new MeshHQByBrepGhc();
                // The offset matches the re-add branch above (351, 30).
                mySm.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 351, Params.Input[0].Attributes.Pivot.Y + 30);
                OnPingDocument().AddObject(mySm, false);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    mySm.NickName = mySm.Name;
                    foreach (IGH_Param param in mySm.Params.Input)
                        param.NickName = param.Name;
                    foreach (IGH_Param param in mySm.Params.Output)
                        param.NickName = param.Name;
                }
                ExpireSolution(true);
                // Storing the instance lets the wiring at the end use s2mExist[0] as the source
                // for the geometry display.
                s2mExist.Add(mySm);
            }
            #endregion

            #region Display Material load
            // The material companion uses the same re-add check, keyed by its InstanceGuid.
            if (matExist.Count > 0)
            {
                IGH_DocumentObject docObj1 = OnPingDocument().FindObject(matExist[0].InstanceGuid, false);
                if (docObj1 == null)
                {
                    // Placed 235 units right of and 111 units below input 0's grip.
                    matExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 235, Params.Input[0].Attributes.Pivot.Y + 111);
                    OnPingDocument().AddObject(matExist[0], false);
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        matExist[0].NickName = matExist[0].Name;
                        foreach (IGH_Param param in matExist[0].Params.Input)
                            param.NickName = param.Name;
                        foreach (IGH_Param param in matExist[0].Params.Output)
                            param.NickName = param.Name;
                    }
                    ExpireSolution(true);
                }
            }
            // This creates the material companion only when matExist is empty.
            if (matExist.Count == 0)
            {
                DisplayMaterialSimpleGhc myMat = new DisplayMaterialSimpleGhc();
                // The offset (235, 111) matches the re-add branch so the layout stays consistent.
                myMat.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 235, Params.Input[0].Attributes.Pivot.Y + 111);
                OnPingDocument().AddObject(myMat, false);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    myMat.NickName = myMat.Name;
                    foreach (IGH_Param param in myMat.Params.Input)
                        param.NickName = param.Name;
                    foreach (IGH_Param param in myMat.Params.Output)
                        param.NickName = param.Name;
                }
                ExpireSolution(true);
                // The wiring below reads matExist[0], so this Add must happen before it.
                matExist.Add(myMat);
            }
            #endregion

            #region Texture load
            // The texture companion is positioned relative to this component's first output grip,
            // not its first input.
            if (textureExist.Count > 0)
            {
                IGH_DocumentObject docObj1 = OnPingDocument().FindObject(textureExist[0].InstanceGuid, false);
                if (docObj1 == null)
                {
                    // Placed 268 units right of and 200 units below output 0's grip.
                    textureExist[0].Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 268, Params.Output[0].Attributes.Pivot.Y + 200);
                    OnPingDocument().AddObject(textureExist[0], false);
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        textureExist[0].NickName = textureExist[0].Name;
                        foreach (IGH_Param param in textureExist[0].Params.Input)
                            param.NickName = param.Name;
                        foreach (IGH_Param param in textureExist[0].Params.Output)
                            param.NickName = param.Name;
                    }
                    ExpireSolution(true);
                }
            }
            // This creates the texture companion only when textureExist is empty.
            if (textureExist.Count == 0)
            {
                DisplayTextureGhc myTx = new DisplayTextureGhc();
                // Uses the same output-0 offset (268, 200) as the re-add branch.
                myTx.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 268, Params.Output[0].Attributes.Pivot.Y + 200);
                OnPingDocument().AddObject(myTx, false);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    myTx.NickName = myTx.Name;
                    foreach (IGH_Param param in myTx.Params.Input)
                        param.NickName = param.Name;
                    foreach (IGH_Param param in myTx.Params.Output)
                        param.NickName = param.Name;
                }
                ExpireSolution(true);
                // textureExist[0] is used four times in the wiring below, as both a target and a
                // source.
                textureExist.Add(myTx);
            }
            #endregion

            #region Display Geometry load
            // The geometry display companion is also positioned from output 0 and re-added only
            // when FindObject no longer finds its InstanceGuid.
            if (disGeoExist.Count > 0)
            {
                IGH_DocumentObject docObj1 = OnPingDocument().FindObject(disGeoExist[0].InstanceGuid, false);
                if (docObj1 == null)
                {
                    // Placed 460 units right of and 49 units below output 0's grip.
                    disGeoExist[0].Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 460, Params.Output[0].Attributes.Pivot.Y + 49);
                    OnPingDocument().AddObject(disGeoExist[0], false);
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        disGeoExist[0].NickName = disGeoExist[0].Name;
                        foreach (IGH_Param param in disGeoExist[0].Params.Input)
                            param.NickName = param.Name;
                        foreach (IGH_Param param in disGeoExist[0].Params.Output)
                            param.NickName = param.Name;
                    }
                    ExpireSolution(true);
                }
            }
            // This creates the geometry display companion only when disGeoExist is empty.
            if (disGeoExist.Count == 0)
            {
                DisplayGeometryGhc myDisGeo = new DisplayGeometryGhc();
                // Uses the same (460, 49) offset from output 0 as the re-add branch.
                myDisGeo.Attributes.Pivot = new PointF(Params.Output[0].Attributes.Pivot.X + 460, Params.Output[0].Attributes.Pivot.Y + 49);
                OnPingDocument().AddObject(myDisGeo, false);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    myDisGeo.NickName = myDisGeo.Name;
                    foreach (IGH_Param param in myDisGeo.Params.Input)
                        param.NickName = param.Name;
                    foreach (IGH_Param param in myDisGeo.Params.Output)
                        param.NickName = param.Name;
                }
                ExpireSolution(true);
                // After this Add, all six lists hold an element once the bitmap display block
                // runs, which the [0] lookups below depend on.
                disGeoExist.Add(myDisGeo);
            }
            #endregion

            #region Display Bitmap load
            // The bitmap display companion is positioned from input 0 again, further right and
            // lower than the others.
            if (disBmpExist.Count > 0)
            {
                IGH_DocumentObject docObj1 = OnPingDocument().FindObject(disBmpExist[0].InstanceGuid, false);
                if (docObj1 == null)
                {
                    // Placed 542 units right of and 249 units below input 0's grip.
                    disBmpExist[0].Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 542, Params.Input[0].Attributes.Pivot.Y + 249);
                    OnPingDocument().AddObject(disBmpExist[0], false);
                    if (Grasshopper.CentralSettings.CanvasFullNames)
                    {
                        disBmpExist[0].NickName = disBmpExist[0].Name;
                        foreach (IGH_Param param in disBmpExist[0].Params.Input)
                            param.NickName = param.Name;
                        foreach (IGH_Param param in disBmpExist[0].Params.Output)
                            param.NickName = param.Name;
                    }
                    ExpireSolution(true);
                }
            }
            // This creates the bitmap display companion only when disBmpExist is empty.
            if (disBmpExist.Count == 0)
            {
                DisplayBitmapGhc myBmp = new DisplayBitmapGhc();
                // Uses the same (542, 249) offset as the re-add branch.
                myBmp.Attributes.Pivot = new PointF(Params.Input[0].Attributes.Pivot.X + 542, Params.Input[0].Attributes.Pivot.Y + 249);
                OnPingDocument().AddObject(myBmp, false);
                if (Grasshopper.CentralSettings.CanvasFullNames)
                {
                    myBmp.NickName = myBmp.Name;
                    foreach (IGH_Param param in myBmp.Params.Input)
                        param.NickName = param.Name;
                    foreach (IGH_Param param in myBmp.Params.Output)
                        param.NickName = param.Name;
                }
                ExpireSolution(true);
                disBmpExist.Add(myBmp);

            }
            #endregion

            // Wiring runs only after all six blocks, because each line indexes [0] of a list that
            // the blocks above guarantee is filled. This line feeds the reader's first output into
            // this component's bitmap input (index 1).
            Params.Input[1].AddSource(loadExist[0].Params.Output[0]);
            // This component's surface output (index 0) becomes the mesh companion's first input.
            s2mExist[0].Params.Input[0].AddSource(Params.Output[0]);
            // The texture companion takes the material output on its first input and, on the next
            // line, this component's bitmap output (index 1) on its second input.
            textureExist[0].Params.Input[0].AddSource(matExist[0].Params.Output[0]);
            textureExist[0].Params.Input[1].AddSource(Params.Output[1]);
            // The geometry display companion combines the mesh companion's output with the texture
            // companion's first output.
            disGeoExist[0].Params.Input[0].AddSource(s2mExist[0].Params.Output[0]);
            disGeoExist[0].Params.Input[1].AddSource(textureExist[0].Params.Output[0]);
            // The texture companion's second output drives the bitmap display, so the displayed
            // bitmap follows this component's bitmap output through the texture step.
            disBmpExist[0].Params.Input[0].AddSource(textureExist[0].Params.Output[1]);
            // A final expire makes the document recompute once with all the new connections in
            // place.
            ExpireSolution(true);
        }
        /// <summary>
        /// Adds a context-menu item to the component. When clicked, it lays out the companion
        /// components and then puts a value widget on each listed input that has no source.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem setBatteryAndComponent = new System.Windows.Forms.ToolStripMenuItem();
            // The label is the only text the menu item shows. Its handler below performs all the
            // work.
            setBatteryAndComponent.Text = "自动展开电池";
            setBatteryAndComponent.Click += (object o, EventArgs e) =>
            {
                // If the component is not in a document, the click does nothing.
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    // Set runs first, so the bitmap input (index 1) is already connected to the
                    // reader before the widget pass. The widget pass never touches index 1.
                    Set();
                    // Widgets are added only to inputs with no source. A second click therefore
                    // leaves inputs that were wired by an earlier click, or by the user,
                    // untouched.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param2 = Params.Input[2];
                        GH_NumberSlider numberSlider2 = new GH_NumberSlider();
                        // Attributes must exist before Attributes.Pivot is set further down.
                        numberSlider2.CreateAttributes();
                        numberSlider2.Name = param2.Name;
                        numberSlider2.NickName = param2.Name;
                        // The density slider runs from 0 to 5 with one decimal. Its 0 end matches
                        // SolveInstance's rule that a density of 0 is replaced by the suggested
                        // value.
                        numberSlider2.Slider.Minimum = 0;
                        numberSlider2.Slider.Maximum = 5;
                        numberSlider2.Slider.DecimalPlaces = 1;
                        // The cast works because input 2 was registered as a number parameter.
                        // Branches[0][0] is its registered default, 0.
                        GH_PersistentParam<GH_Number> persistentPara2 = param2 as GH_PersistentParam<GH_Number>;
                        // The slider takes a decimal, so the stored double is converted. The
                        // default 0 places the knob at the low end.
                        numberSlider2.SetSliderValue((decimal)persistentPara2.PersistentData.Branches[0][0].Value);
                        // Sliders sit 230 units left of and 10 units above the grip they feed.
                        // This offset is reused for every slider in this handler.
                        numberSlider2.Attributes.Pivot = new PointF((float)(param2.Attributes.Pivot.X - 230), (float)(param2.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider2, false);
                        param2.AddSource(numberSlider2);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param3 = Params.Input[3];
                        GH_NumberSlider numberSlider3 = new GH_NumberSlider();
                        numberSlider3.CreateAttributes();
                        numberSlider3.Name = param3.Name;
                        numberSlider3.NickName = param3.Name;
                        // The sampling-multiple slider starts at 1, matching SolveInstance's clamp
                        // of mu to at least 1.
                        numberSlider3.Slider.Minimum = 1;
                        numberSlider3.Slider.Maximum = 5;
                        numberSlider3.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> persistentPara3 = param3 as GH_PersistentParam<GH_Integer>;
                        // Integer inputs are read as GH_Integer. The int value converts implicitly
                        // to decimal here, so the default 2 sets the knob directly.
                        numberSlider3.SetSliderValue(persistentPara3.PersistentData.Branches[0][0].Value);
                        numberSlider3.Attributes.Pivot = new PointF((float)(param3.Attributes.Pivot.X - 230), (float)(param3.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider3, false);
                        param3.AddSource(numberSlider3);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param4 = Params.Input[4];
                        GH_NumberSlider numberSlider4 = new GH_NumberSlider();
                        numberSlider4.CreateAttributes();
                        numberSlider4.Name = param4.Name;
                        numberSlider4.NickName = param4.Name;
                        // The kernel-size slider spans 3 to 9 in whole steps. The registered
                        // default of 3 sits at its low end.
                        numberSlider4.Slider.Minimum = 3;
                        numberSlider4.Slider.Maximum = 9;
                        numberSlider4.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> persistentPara4 = param4 as GH_PersistentParam<GH_Integer>;
                        numberSlider4.SetSliderValue(persistentPara4.PersistentData.Branches[0][0].Value);
                        numberSlider4.Attributes.Pivot = new PointF((float)(param4.Attributes.Pivot.X - 230), (float)(param4.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider4, false);
                        param4.AddSource(numberSlider4);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param5 = Params.Input[5];
                        GH_NumberSlider numberSlider5 = new GH_NumberSlider();
                        numberSlider5.CreateAttributes();
                        numberSlider5.Name = param5.Name;
                        numberSlider5.NickName = param5.Name;
                        // The gradient slider starts at 0.1 instead of 0. SolveInstance rejects
                        // values at or below 0 with an error, so the slider cannot produce that
                        // error.
                        numberSlider5.Slider.Minimum = 0.1m;
                        numberSlider5.Slider.Maximum = 2;
                        numberSlider5.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentPara5 = param5 as GH_PersistentParam<GH_Number>;
                        numberSlider5.SetSliderValue((decimal)persistentPara5.PersistentData.Branches[0][0].Value);
                        numberSlider5.Attributes.Pivot = new PointF((float)(param5.Attributes.Pivot.X - 230), (float)(param5.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider5, false);
                        param5.AddSource(numberSlider5);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param6 = Params.Input[6];
                        GH_NumberSlider numberSlider6 = new GH_NumberSlider();
                        numberSlider6.CreateAttributes();
                        numberSlider6.Name = param6.Name;
                        numberSlider6.NickName = param6.Name;
                        // The compensation slider covers 0 to 0.01 with three decimals, which can
                        // hold the default 0.002 exactly.
                        numberSlider6.Slider.Minimum = 0;
                        numberSlider6.Slider.Maximum = 0.01m;
                        numberSlider6.Slider.DecimalPlaces = 3;
                        GH_PersistentParam<GH_Number> persistentPara6 = param6 as GH_PersistentParam<GH_Number>;
                        numberSlider6.SetSliderValue((decimal)persistentPara6.PersistentData.Branches[0][0].Value);
                        numberSlider6.Attributes.Pivot = new PointF((float)(param6.Attributes.Pivot.X - 230), (float)(param6.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider6, false);
                        param6.AddSource(numberSlider6);
                    }
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param param7 = Params.Input[7];
                        GH_NumberSlider numberSlider7 = new GH_NumberSlider();
                        numberSlider7.CreateAttributes();
                        numberSlider7.Name = param7.Name;
                        numberSlider7.NickName = param7.Name;
                        // The iteration slider covers 0 to 5 in whole steps. The default 2 falls
                        // inside that range.
                        numberSlider7.Slider.Minimum = 0;
                        numberSlider7.Slider.Maximum = 5;
                        numberSlider7.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> persistentPara7 = param7 as GH_PersistentParam<GH_Integer>;
                        numberSlider7.SetSliderValue((decimal)persistentPara7.PersistentData.Branches[0][0].Value);
                        numberSlider7.Attributes.Pivot = new PointF((float)(param7.Attributes.Pivot.X - 230), (float)(param7.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider7, false);
                        param7.AddSource(numberSlider7);
                    }

                    // Input 9 (the planes list) is skipped: it is optional, has no default, and
                    // gets no widget.
                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param param8 = Params.Input[8];
                        GH_BooleanToggle boolean8 = new GH_BooleanToggle();
                        boolean8.CreateAttributes();
                        // Toggles sit 170 units left of and 11 units above their grip. This is
                        // closer than the sliders' 230, and all four toggles use it.
                        boolean8.Attributes.Pivot = new PointF((float)(param8.Attributes.Pivot.X - 170), (float)(param8.Attributes.Pivot.Y - 11));
                        boolean8.Name = param8.Name;
                        boolean8.NickName = param8.Name;
                        GH_PersistentParam<GH_Boolean> personPara8 = param8 as GH_PersistentParam<GH_Boolean>;
                        // The toggle takes the first stored default of the boolean input. For AI
                        // repair that is true.
                        boolean8.Value = personPara8.PersistentData.Branches[0][0].Value;
                        doc.AddObject(boolean8, false);
                        param8.AddSource(boolean8);
                    }

                    // The degree slider spans 0 to 11, the same bounds SolveInstance clamps
                    // srfDegInt to. The slider's 0 end keeps the face's own degrees.
                    if (Params.Input[10].SourceCount == 0)
                    {
                        IGH_Param param10 = Params.Input[10];
                        GH_NumberSlider numberSlider10 = new GH_NumberSlider();
                        numberSlider10.CreateAttributes();
                        numberSlider10.Name = param10.Name;
                        numberSlider10.NickName = param10.Name;
                        numberSlider10.Slider.Minimum = 0;
                        numberSlider10.Slider.Maximum = 11;
                        numberSlider10.Slider.DecimalPlaces = 0;
                        GH_PersistentParam<GH_Integer> persistentPara10 = param10 as GH_PersistentParam<GH_Integer>;
                        numberSlider10.SetSliderValue((decimal)persistentPara10.PersistentData.Branches[0][0].Value);
                        numberSlider10.Attributes.Pivot = new PointF((float)(param10.Attributes.Pivot.X - 230), (float)(param10.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider10, false);
                        param10.AddSource(numberSlider10);
                    }
                    if (Params.Input[11].SourceCount == 0)
                    {
                        IGH_Param param11 = Params.Input[11];
                        GH_NumberSlider numberSlider11 = new GH_NumberSlider();
                        numberSlider11.CreateAttributes();
                        numberSlider11.Name = param11.Name;
                        numberSlider11.NickName = param11.Name;
                        // The black-height slider spans -30 to 30 with two decimals. The
                        // registered default is 0.
                        numberSlider11.Slider.Minimum = -30;
                        numberSlider11.Slider.Maximum = 30;
                        numberSlider11.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentPara11 = param11 as GH_PersistentParam<GH_Number>;
                        numberSlider11.SetSliderValue((decimal)persistentPara11.PersistentData.Branches[0][0].Value);
                        numberSlider11.Attributes.Pivot = new PointF((float)(param11.Attributes.Pivot.X - 230), (float)(param11.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider11, false);
                        param11.AddSource(numberSlider11);
                    }
                    if (Params.Input[12].SourceCount == 0)
                    {
                        IGH_Param param12 = Params.Input[12];
                        GH_NumberSlider numberSlider12 = new GH_NumberSlider();
                        numberSlider12.CreateAttributes();
                        numberSlider12.Name = param12.Name;
                        numberSlider12.NickName = param12.Name;
                        // The white-height slider has the same range. The registered default is 5,
                        // so the two defaults give a height interval of 0 to 5.
                        numberSlider12.Slider.Minimum = -30;
                        numberSlider12.Slider.Maximum = 30;
                        numberSlider12.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentPara12 = param12 as GH_PersistentParam<GH_Number>;
                        numberSlider12.SetSliderValue((decimal)persistentPara12.PersistentData.Branches[0][0].Value);
                        numberSlider12.Attributes.Pivot = new PointF((float)(param12.Attributes.Pivot.X - 230), (float)(param12.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider12, false);
                        param12.AddSource(numberSlider12);
                    }
                    // A toggle for the remap flag, seeded with its default true.
                    if (Params.Input[13].SourceCount == 0)
                    {
                        IGH_Param param13 = Params.Input[13];
                        GH_BooleanToggle boolean13 = new GH_BooleanToggle();
                        boolean13.CreateAttributes();
                        boolean13.Attributes.Pivot = new PointF((float)(param13.Attributes.Pivot.X - 170), (float)(param13.Attributes.Pivot.Y - 11));
                        boolean13.Name = param13.Name;
                        boolean13.NickName = param13.Name;
                        GH_PersistentParam<GH_Boolean> personPara13 = param13 as GH_PersistentParam<GH_Boolean>;
                        boolean13.Value = personPara13.PersistentData.Branches[0][0].Value;
                        doc.AddObject(boolean13, false);
                        param13.AddSource(boolean13);
                    }
                    // Input 14 is a list with four entries, so it gets a panel instead of a
                    // single-value widget.
                    if (Params.Input[14].SourceCount == 0)
                    {
                        IGH_Param param14 = Params.Input[14];
                        GH_Panel panel14 = new GH_Panel();
                        panel14.CreateAttributes();
                        panel14.Name = "东南西北";
                        panel14.NickName = "东南西北";
                        // With Multiline turned off, the panel's four lines become four separate
                        // items, one per edge in the list order given in the input's description.
                        panel14.Properties.DrawPaths = false;
                        panel14.Properties.Multiline = false;
                        // Four lines of "0", one for each edge in that list order.
                        panel14.SetUserText("0\r\n0\r\n0\r\n0");
                        // The panel is 41 units above the grip, not 10, because it is much taller
                        // than a slider.
                        panel14.Attributes.Pivot = new PointF((float)(param14.Attributes.Pivot.X - 230), (float)(param14.Attributes.Pivot.Y - 41));
                        // The bounds of 55 by 82 give the panel room to show all four lines.
                        panel14.Attributes.Bounds = new RectangleF(0, 0, 55, 82);
                        doc.AddObject(panel14, false);
                        param14.AddSource(panel14);
                    }
                    // Input 15 is a four-entry list, but it gets a single toggle seeded with the
                    // first stored default, false. SolveInstance then pads a single value to four.
                    if (Params.Input[15].SourceCount == 0)
                    {
                        IGH_Param param15 = Params.Input[15];
                        GH_BooleanToggle boolean15 = new GH_BooleanToggle();
                        boolean15.CreateAttributes();
                        boolean15.Attributes.Pivot = new PointF((float)(param15.Attributes.Pivot.X - 170), (float)(param15.Attributes.Pivot.Y - 11));
                        boolean15.Name = param15.Name;
                        boolean15.NickName = param15.Name;
                        GH_PersistentParam<GH_Boolean> personPara15 = param15 as GH_PersistentParam<GH_Boolean>;
                        boolean15.Value = personPara15.PersistentData.Branches[0][0].Value;
                        doc.AddObject(boolean15, false);
                        param15.AddSource(boolean15);
                    }
                    // Input 16 is also a list but gets one slider over 0 to 1. SolveInstance
                    // copies the single value to all four edges.
                    if (Params.Input[16].SourceCount == 0)
                    {
                        IGH_Param param16 = Params.Input[16];
                        GH_NumberSlider numberSlider16 = new GH_NumberSlider();
                        numberSlider16.CreateAttributes();
                        numberSlider16.Name = param16.Name;
                        numberSlider16.NickName = param16.Name;
                        numberSlider16.Slider.Minimum = 0;
                        numberSlider16.Slider.Maximum = 1;
                        numberSlider16.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentPara16 = param16 as GH_PersistentParam<GH_Number>;
                        numberSlider16.SetSliderValue((decimal)persistentPara16.PersistentData.Branches[0][0].Value);
                        numberSlider16.Attributes.Pivot = new PointF((float)(param16.Attributes.Pivot.X - 230), (float)(param16.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider16, false);
                        param16.AddSource(numberSlider16);
                    }
                    // Same for input 17: a single 0-to-1 slider that the padding in SolveInstance
                    // expands to four entries.
                    if (Params.Input[17].SourceCount == 0)
                    {
                        IGH_Param param17 = Params.Input[17];
                        GH_NumberSlider numberSlider17 = new GH_NumberSlider();
                        numberSlider17.CreateAttributes();
                        numberSlider17.Name = param17.Name;
                        numberSlider17.NickName = param17.Name;
                        numberSlider17.Slider.Minimum = 0;
                        numberSlider17.Slider.Maximum = 1;
                        numberSlider17.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentPara17 = param17 as GH_PersistentParam<GH_Number>;
                        numberSlider17.SetSliderValue((decimal)persistentPara17.PersistentData.Branches[0][0].Value);
                        numberSlider17.Attributes.Pivot = new PointF((float)(param17.Attributes.Pivot.X - 230), (float)(param17.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider17, false);
                        param17.AddSource(numberSlider17);
                    }
                    // A toggle for the seam flag, seeded with its default true.
                    if (Params.Input[18].SourceCount == 0)
                    {
                        IGH_Param param18 = Params.Input[18];
                        GH_BooleanToggle boolean18 = new GH_BooleanToggle();
                        boolean18.CreateAttributes();
                        boolean18.Attributes.Pivot = new PointF((float)(param18.Attributes.Pivot.X - 170), (float)(param18.Attributes.Pivot.Y - 11));
                        boolean18.Name = param18.Name;
                        boolean18.NickName = param18.Name;
                        GH_PersistentParam<GH_Boolean> personPara18 = param18 as GH_PersistentParam<GH_Boolean>;
                        boolean18.Value = personPara18.PersistentData.Branches[0][0].Value;
                        doc.AddObject(boolean18, false);
                        param18.AddSource(boolean18);
                    }
                    // The 0-to-1 ranges of this slider and the next three match the clamps
                    // SolveInstance applies to the edge and hole margins and lifts.
                    if (Params.Input[19].SourceCount == 0)
                    {
                        IGH_Param param19 = Params.Input[19];
                        GH_NumberSlider numberSlider19 = new GH_NumberSlider();
                        numberSlider19.CreateAttributes();
                        numberSlider19.Name = param19.Name;
                        numberSlider19.NickName = param19.Name;
                        numberSlider19.Slider.Minimum = 0;
                        numberSlider19.Slider.Maximum = 1;
                        numberSlider19.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentPara19 = param19 as GH_PersistentParam<GH_Number>;
                        numberSlider19.SetSliderValue((decimal)persistentPara19.PersistentData.Branches[0][0].Value);
                        numberSlider19.Attributes.Pivot = new PointF((float)(param19.Attributes.Pivot.X - 230), (float)(param19.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider19, false);
                        param19.AddSource(numberSlider19);
                    }
                    if (Params.Input[20].SourceCount == 0)
                    {
                        IGH_Param param20 = Params.Input[20];
                        GH_NumberSlider numberSlider20 = new GH_NumberSlider();
                        numberSlider20.CreateAttributes();
                        numberSlider20.Name = param20.Name;
                        numberSlider20.NickName = param20.Name;
                        numberSlider20.Slider.Minimum = 0;
                        numberSlider20.Slider.Maximum = 1;
                        numberSlider20.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentPara20 = param20 as GH_PersistentParam<GH_Number>;
                        numberSlider20.SetSliderValue((decimal)persistentPara20.PersistentData.Branches[0][0].Value);
                        numberSlider20.Attributes.Pivot = new PointF((float)(param20.Attributes.Pivot.X - 230), (float)(param20.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider20, false);
                        param20.AddSource(numberSlider20);
                    }
                    // The edge-lift slider uses the same 0-to-1 range as SolveInstance's clamp of
                    // LiftEdge.
                    if (Params.Input[21].SourceCount == 0)
                    {
                        IGH_Param param21 = Params.Input[21];
                        GH_NumberSlider numberSlider21 = new GH_NumberSlider();
                        numberSlider21.CreateAttributes();
                        numberSlider21.Name = param21.Name;
                        numberSlider21.NickName = param21.Name;
                        numberSlider21.Slider.Minimum = 0;
                        numberSlider21.Slider.Maximum = 1;
                        numberSlider21.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentPara21 = param21 as GH_PersistentParam<GH_Number>;
                        numberSlider21.SetSliderValue((decimal)persistentPara21.PersistentData.Branches[0][0].Value);
                        numberSlider21.Attributes.Pivot = new PointF((float)(param21.Attributes.Pivot.X - 230), (float)(param21.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider21, false);
                        param21.AddSource(numberSlider21);
                    }
                    // The hole-lift slider uses the same 0-to-1 range as SolveInstance's clamp of
                    // LiftHole.
                    if (Params.Input[22].SourceCount == 0)
                    {
                        IGH_Param param22 = Params.Input[22];
                        GH_NumberSlider numberSlider22 = new GH_NumberSlider();
                        numberSlider22.CreateAttributes();
                        numberSlider22.Name = param22.Name;
                        numberSlider22.NickName = param22.Name;
                        numberSlider22.Slider.Minimum = 0;
                        numberSlider22.Slider.Maximum = 1;
                        numberSlider22.Slider.DecimalPlaces = 2;
                        GH_PersistentParam<GH_Number> persistentPara22 = param22 as GH_PersistentParam<GH_Number>;
                        numberSlider22.SetSliderValue((decimal)persistentPara22.PersistentData.Branches[0][0].Value);
                        numberSlider22.Attributes.Pivot = new PointF((float)(param22.Attributes.Pivot.X - 230), (float)(param22.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider22, false);
                        param22.AddSource(numberSlider22);
                    }
                    // The mask-scale slider starts at 1, matching SolveInstance's clamp of
                    // MaskScale to at least 1. Its top end is 5.
                    if (Params.Input[23].SourceCount == 0)
                    {
                        IGH_Param param23 = Params.Input[23];
                        GH_NumberSlider numberSlider23 = new GH_NumberSlider();
                        numberSlider23.CreateAttributes();
                        numberSlider23.Name = param23.Name;
                        numberSlider23.NickName = param23.Name;
                        numberSlider23.Slider.Minimum = 1;
                        numberSlider23.Slider.Maximum = 5;
                        numberSlider23.Slider.DecimalPlaces = 1;
                        GH_PersistentParam<GH_Number> persistentPara23 = param23 as GH_PersistentParam<GH_Number>;
                        numberSlider23.SetSliderValue((decimal)persistentPara23.PersistentData.Branches[0][0].Value);
                        numberSlider23.Attributes.Pivot = new PointF((float)(param23.Attributes.Pivot.X - 230), (float)(param23.Attributes.Pivot.Y - 10));
                        doc.AddObject(numberSlider23, false);
                        param23.AddSource(numberSlider23);
                    }

                    // Input 24 (tolerance) is skipped: it has no registered default, so there is
                    // no value to seed a widget, and SolveInstance falls back to the document
                    // tolerance.
                    if (Params.Input[25].SourceCount == 0)
                    {
                        IGH_Param param25 = Params.Input[25];
                        GH_BooleanToggle boolean25 = new GH_BooleanToggle();
                        boolean25.CreateAttributes();
                        boolean25.Attributes.Pivot = new PointF((float)(param25.Attributes.Pivot.X - 170), (float)(param25.Attributes.Pivot.Y - 11));
                        boolean25.Name = param25.Name;
                        boolean25.NickName = param25.Name;
                        GH_PersistentParam<GH_Boolean> personPara25 = param25 as GH_PersistentParam<GH_Boolean>;
                        // The split toggle starts from its registered default, false.
                        boolean25.Value = personPara25.PersistentData.Branches[0][0].Value;
                        doc.AddObject(boolean25, false);
                        param25.AddSource(boolean25);
                    }

                    // Input 26 is the run switch. Its toggle starts at false, so SolveInstance
                    // warns that the relief is off until the user flips it.
                    if (Params.Input[26].SourceCount == 0)
                    {
                        IGH_Param param26 = Params.Input[26];
                        GH_BooleanToggle boolean26 = new GH_BooleanToggle();
                        boolean26.CreateAttributes();
                        boolean26.Attributes.Pivot = new PointF((float)(param26.Attributes.Pivot.X - 170), (float)(param26.Attributes.Pivot.Y - 11));
                        boolean26.Name = param26.Name;
                        boolean26.NickName = param26.Name;
                        GH_PersistentParam<GH_Boolean> personPara26 = param26 as GH_PersistentParam<GH_Boolean>;
                        // Input 27, the license list, gets no widget.
                        boolean26.Value = personPara26.PersistentData.Branches[0][0].Value;
                        doc.AddObject(boolean26, false);
                        param26.AddSource(boolean26);
                    }
                    // A single expire after all widgets are added makes the new sources take
                    // effect in one recompute.
                    ExpireSolution(true);
                }
            };
            // The item is added after the handler is attached, so the handler is ready by the time
            // the menu is shown.
            menu.Items.Add(setBatteryAndComponent);
        }

        /// <summary>
        /// Registers 28 inputs. Indices 0 to 23 line up one-to-one with outputs 0 to 23, and
        /// SolveInstance echoes those values, so outputs can feed another copy of this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("曲面", "S", "Surface", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // A default of 0 tells SolveInstance to use the suggested density computed from the
            // first face.
            pManager.AddNumberParameter("结构密度", "De", "Density of isocurves. High density for small surface. If input = 0, it will set automatically.", GH_ParamAccess.item, 0d);
            pManager.AddIntegerParameter("采样倍数", "Mu", "Bitmap pixel sampling multiple. Rising it brings more details.", GH_ParamAccess.item, 2);
            pManager.AddIntegerParameter("卷积大小", "S", "Kernal size (AI). Pixel matix size for interal process.", GH_ParamAccess.item, 3);
            // SolveInstance stops with an error when this value is at or below 0, so the default
            // 0.6 passes.
            pManager.AddNumberParameter("衰减梯度", "G", "Gradient rate (AI). Adjust it for things overlay on eachother.", GH_ParamAccess.item, 0.6);
            pManager.AddNumberParameter("补偿系数", "C", "Compensation factor (AI). Rise this number will bring organic staff to alive. Set to 0 if you want flat top.", GH_ParamAccess.item, 0.002);
            pManager.AddIntegerParameter("AI迭代数", "Iter", "Iteration (AI)", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("AI修复", "AI", "True = Turn on AI Renovation", GH_ParamAccess.item, true);
            pManager.AddPlaneParameter("平行平面", "P*", "[Option] Planes where surface moving vectors parallel to, e.g. Project to World XY plane leads no movement on Z axis.", GH_ParamAccess.list);
            // The value is clamped to 0 through 11. 0 keeps the face's own degree in each
            // direction, and any other value sets both directions.
            pManager.AddIntegerParameter("曲面阶数", "D", "Degree of relief surface. Set '0' to keep degree from input surface.", GH_ParamAccess.item, 3);
            pManager.AddNumberParameter("黑色高度", "BH", "Black colour height.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("白色高度", "WH", "White colour height.", GH_ParamAccess.item, 5.0);
            pManager.AddBooleanParameter("高度映射", "RM", "If remap brightness to height range", GH_ParamAccess.item, true);
            // The default is four falses, in East, South, West, North order. SolveInstance pads
            // shorter lists by repeating the last value.
            pManager.AddBooleanParameter("边缘锁定", "EL", "If lock four edges of the surface, input 0(true) or 1(false). List order: East, South, West, North", GH_ParamAccess.list, new List<bool> { false, false, false, false });
            pManager.AddBooleanParameter("边缘对齐", "EA", "If align four edges of the surface, input 0(true) or 1(false). List order: East, South, West, North", GH_ParamAccess.list, new List<bool> { false, false, false, false });
            pManager.AddNumberParameter("对齐高度", "AH", "Edges align with certain height percentage (input range [0,1]). List order: East, South, West, North.", GH_ParamAccess.list, new List<double> { 0.0, 0.0, 0.0, 0.0 });
            pManager.AddNumberParameter("对齐范围", "AD", "Align distance percentage (input range [0, 1]) from edges. List order: East, South, West, North.", GH_ParamAccess.list, new List<double> { 0.0, 0.0, 0.0, 0.0 });
            pManager.AddBooleanParameter("合缝回归", "S0", "[This parameter for closed surface only] True = Seam move to 0.", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("页边距边", "ME", "[This parameter for trimmed surface only] Edge margin percentage (input range [0,1]).", GH_ParamAccess.item, 0.01);
            pManager.AddNumberParameter("页边距洞", "MH", "[This parameter for trimmed surface only] Hole margin percentage (input range [0,1]).", GH_ParamAccess.item, 0.02);
            pManager.AddNumberParameter("抬高边缘", "LE", "[This parameter for trimmed surface only] Lift percentage (input range [0,1]) edge margin.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("抬高洞缘", "LH", "[This parameter for trimmed surface only] Lift percentage (input range [0,1]) hole margin.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("蒙板倍数", "MS", "[This parameter for trimmed surface only] Mask scaling factor. Smooth the edge of cutting mask.", GH_ParamAccess.item, 1.0);
            // No default is given. With nothing connected the read fails, the variable stays NaN,
            // and SolveInstance substitutes the active Rhino document's absolute tolerance.
            pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if input is NaN", GH_ParamAccess.item);
            pManager.AddBooleanParameter("分割", "S", "[This parameter for trimmed surface only] True = Split surface.", GH_ParamAccess.item, false);
            // The run switch defaults to false. Its value is read into hasGap and passed to the
            // relief call.
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
            pManager.AddGenericParameter("证书", "L", "License. Run in DEMO mode.", GH_ParamAccess.list);

            // Surface, bitmap, planes, tolerance and license are optional. SolveInstance does not
            // check the return value of GetData or GetDataList for these five, so it keeps running
            // without them.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[9].Optional = true;
            pManager[24].Optional = true;
            pManager[27].Optional = true;

            // Hides the plane input's preview in the viewport.
            pManager[9].Hidden = true;
        }

        /// <summary>
        /// Registers 28 outputs. Indices 0 to 23 repeat the inputs, and 24 to 27 carry the edge
        /// curves, hole curves, split faces and info text.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The surface output carries the relief result, a fallback brep, or the input brep
            // passed through, depending on how the relief call went.
            pManager.AddSurfaceParameter("曲面", "S", "Surface", GH_ParamAccess.item);
            // The bitmap output carries the patch bitmap returned by the relief call when there is
            // one, and otherwise the input bitmap.
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("结构密度", "De", "Density of isocurves. High density for small surface. If input = 0, it will set automatically.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("采样倍数", "Mu", "Bitmap pixel sampling multiple. Rising it brings more details", GH_ParamAccess.item);
            pManager.AddIntegerParameter("卷积大小", "S", "Kernal size (AI). Pixel matix size for interal process", GH_ParamAccess.item);
            pManager.AddNumberParameter("衰减梯度", "G", "Gradient rate (AI). Increase it for things overlay on eachother.", GH_ParamAccess.item);
            pManager.AddNumberParameter("补偿系数", "C", "Compensation factor (AI). Rise this number will bring organic staff to alive. Set to 0 if you want flat top.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("AI迭代数", "Iter", "Iteration (AI)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("AI修复", "AI", "True = Turn on AI Renovation", GH_ParamAccess.item);
            pManager.AddPlaneParameter("平行平面", "P*", "[Option] Planes where surface moving vectors parallel to, e.g. Project to World XY plane leads no movement on Z axis.", GH_ParamAccess.list);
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

            // Hides the split-faces output's preview in the viewport.
            pManager[26].Hidden = true;
        }

        /// <summary>
        /// Reads and clamps every input, returning early when a required read fails. It then fills
        /// the four-entry edge lists, calls the relief routine when both a surface and a bitmap are
        /// present, and writes all 28 outputs.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Surface and bitmap start as null and stay null when those optional inputs are empty.
            // Later code checks both before using them.
            GH_Surface ghBr = null;
            Bitmap inBitmap = null;
            double de = 0;
            int mu = 1;
            int ka = 0;
            double il = 0.0;
            double ai = 0.0;
            int ite = 0;
            bool aiO = false;
            var aiSurface = new List<Plane>();
            int srfDegInt = 0;
            double map0 = 0;
            double map1 = 0;
            bool aiRemap = false;
            var edgeMove = new List<bool> { };
            var edgeAlign = new List<bool> { };
            var alignHeights = new List<double> { };
            var alignmentScales = new List<double> { };
            bool seamZero = false;
            // These NaN values are placeholders, replaced because each of the corresponding inputs
            // has a default.
            double MaskMarginEdge = double.NaN;
            double MaskMarginHole = double.NaN;
            double LiftEdge = double.NaN;
            double LiftHole = double.NaN;
            double MaskScale = double.NaN;
            // tol stays NaN when the tolerance input is empty, which triggers the fallback below.
            double tol = double.NaN;

            bool doSplit = false;
            bool hasGap = false;

            // Collects license statuses from the optional last input. An empty list means demo
            // mode.
            var lStts = new List<DMClass.DMDM.LicenseStatus>();

            // Input
            DA.GetData(0, ref ghBr);
            // The return value is not checked here, so an empty bitmap input leaves inBitmap null
            // instead of ending the solve.
            DA.GetData(1, ref inBitmap);
            // For inputs with defaults, a false return means the read failed, and the solve stops
            // without writing any output.
            if (!DA.GetData(2, ref de)) return;
            if (!DA.GetData(3, ref mu)) return;
            // Clamps to at least 1. For example, an input of 0 or -3 becomes 1.
            mu = Math.Max(1, mu);
            if (!DA.GetData(4, ref ka)) return;
            if (!DA.GetData(5, ref il)) return;
            // The gradient must be strictly positive. An input of 0 stops the solve with an error
            // and writes no outputs.
            if (il <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input puDecline MUST > 0.");
                return;
            }
            if (!DA.GetData(6, ref ai)) return;
            if (!DA.GetData(7, ref ite)) return;
            if (!DA.GetData(8, ref aiO)) return;
            // plane 9
            DA.GetDataList(9, aiSurface);
            if (!DA.GetData(10, ref srfDegInt)) return;
            // Clamps to the range 0 to 11. For example, 15 becomes 11 and -2 becomes 0.
            srfDegInt = Math.Max(0, Math.Min(11, srfDegInt));
            if (!DA.GetData(11, ref map0)) return;
            if (!DA.GetData(12, ref map1)) return;
            if (!DA.GetData(13, ref aiRemap)) return;
            // Edge lists are read with GetDataList. A failed read ends the solve, and short lists
            // are padded further down.
            if (!DA.GetDataList(14, edgeMove)) return;
            if (!DA.GetDataList(15, edgeAlign)) return;
            if (!DA.GetDataList(16, alignHeights)) return;
            if (!DA.GetDataList(17, alignmentScales)) return;
            if (!DA.GetData(18, ref seamZero)) return;
            if (!DA.GetData(19, ref MaskMarginEdge)) return;
            // Clamps to the range 0 to 1. For example, 1.3 becomes 1 and -0.2 becomes 0. The next
            // three values follow the same rule.
            MaskMarginEdge = Math.Max(0, Math.Min(MaskMarginEdge, 1));
            if (!DA.GetData(20, ref MaskMarginHole)) return;
            MaskMarginHole = Math.Max(0, Math.Min(MaskMarginHole, 1));
            if (!DA.GetData(21, ref LiftEdge)) return;
            LiftEdge = Math.Max(0, Math.Min(LiftEdge, 1));
            if (!DA.GetData(22, ref LiftHole)) return;
            LiftHole = Math.Max(0, Math.Min(LiftHole, 1));
            if (!DA.GetData(23, ref MaskScale)) return;
            // Only a lower bound applies here. For example, 0.5 becomes 1, while 7 stays 7.
            MaskScale = Math.Max(1, MaskScale);
            // The return value is ignored, so an unconnected tolerance leaves tol as NaN.
            DA.GetData(24, ref tol);

            // When no tolerance is given, the active Rhino document's absolute model tolerance is
            // used.
            if (double.IsNaN(tol))
            {
                Rhino.RhinoDoc rhDoc = Rhino.RhinoDoc.ActiveDoc;
                double tolerance = rhDoc.ModelAbsoluteTolerance;
                double angleTolerance = rhDoc.ModelAngleToleranceRadians;
                tol = rhDoc.ModelAbsoluteTolerance;
            }
            // An explicit tolerance of 0 or less stops the solve with an error.
            if (tol <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
                return;
            }
            if (!DA.GetData(25, ref doSplit)) return;
            // Input 26 (the run switch) is stored in hasGap, which is passed to the relief call
            // and controls the "relief off" warning below.
            if (!DA.GetData(26, ref hasGap)) return;
            DA.GetDataList(27, lStts);

            // Demo mode is assumed until a SCULPT or FULL status appears anywhere in the license
            // list. One match is enough, so the loop breaks at the first.
            bool run0 = true;
            for (int i = 0; i < lStts.Count; i++)
            {
                if (lStts[i] == DMClass.DMDM.LicenseStatus.SCULPT || lStts[i] == DMClass.DMDM.LicenseStatus.FULL)
                {
                    run0 = false;
                    break;
                }
            }

            // In demo mode the component shows a warning about the watermarked output. The solve
            // continues either way.
            if (run0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "试用版输出带水印。DEMO version with watermark 'RENRITIA Simple'.");
            }
            // A missing surface or bitmap produces only a warning. The outputs still go out,
            // holding null or passed-through values.
            if (ghBr == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "未检测到曲面输入。No surface input.");
            }
            if (inBitmap == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "未检测到位图输入。No bitmap input");
            }
            // When the run switch is false, the component warns that the relief is off but still
            // makes the call, passing the flag on.
            if (!hasGap)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "浮雕计算未开启。Relief is OFF.");
            }

            // The defaults pass the inputs straight through. The relief call below may replace
            // them.
            Brep outBr = null;
            if (ghBr != null)
                outBr = ghBr.Value;
            Bitmap outBm = null;
            if (inBitmap != null)
                outBm = inBitmap;


            List<Curve> brepEdge = new List<Curve>();
            List<Curve> brepHole = new List<Curve>();
            // brepEdge, brepHole, brepFaces and ns are assigned by the relief call's out
            // parameters. Without a call they keep these starting values.
            Brep[] brepFaces = null;

            string info = null, ns = null;
            /// Default
            double rcmSuggest = 0;
            if (ghBr != null)
            {
                // The suggested density comes from InPixelPreUnitFloat on the first face only. Any
                // other faces of the brep are not considered.
                rcmSuggest = new DM_Brep().InPixelPreUnitFloat(ghBr.Value.Faces[0]);
            }
            // A density of 0 becomes the suggestion. Without a surface the suggestion is 0, so de
            // stays 0.
            if (de == 0)
            {
                de = rcmSuggest;
            }
            // The info text shows the density and the suggestion rounded to two places, followed
            // by the other AI settings, one per line.
            info = $"结构密度: {Math.Round(de, 2)}, 建议值: {Math.Round(rcmSuggest, 2)}" +
                    $"\r\n采样系数: {mu}" +
                    $"\r\nAI修复: {aiO}" +
                    $"\r\n卷积大小: {ka}" +
                    $"\r\n衰减梯度: {il}" +
                    $"\r\n补偿系数: {ai}" +
                    $"\r\nAI迭代数: {ite}";
            // This appends a trimmed or untrimmed label, based on whether the first face is a
            // plain surface.
            if (ghBr != null)
            {
                if (ghBr.Value.Faces[0].IsSurface) info += "\r\n未修剪的曲面";
                if (!ghBr.Value.Faces[0].IsSurface) info += "\r\n修剪过的曲面";
            }
            // Message shows the info text under the component on the canvas. The same text goes to
            // the last output.
            Message = info;

            // An empty edge-lock list becomes four falses. The padding step that follows then
            // finds four entries and adds nothing.
            if (edgeMove.Count < 1)
            {
                for (int i = 0; i < 4; i++) edgeMove.Add(false);
            }
            if ((edgeMove.Count >= 1) && !(edgeMove.Count > 4))
            {
                // Lists of one to four entries are padded to four by repeating the last value. For
                // example, [a, b] becomes [a, b, b, b]. Lists longer than four are left unchanged.
                for (int i = 0; i < 4; i++) if (!(i < edgeMove.Count)) edgeMove.Add(edgeMove[i - 1]);
            }

            // The edge-align list is filled and padded by the same two rules.
            if (edgeAlign.Count < 1)
            {
                for (int i = 0; i < 4; i++) edgeAlign.Add(false);
            }
            if ((edgeAlign.Count >= 1) && !(edgeAlign.Count > 4))
            {
                for (int i = 0; i < 4; i++) if (!(i < edgeAlign.Count)) edgeAlign.Add(edgeAlign[i - 1]);
            }

            // Align heights default to 0.0 when the list is empty and are otherwise padded by
            // repeating the last value.
            if (alignHeights.Count < 1)
            {
                for (int i = 0; i < 4; i++) alignHeights.Add(0.0);
            }
            if ((alignHeights.Count >= 1) && !(alignHeights.Count > 4))
            {
                for (int i = 0; i < 4; i++) if (!(i < alignHeights.Count)) alignHeights.Add(alignHeights[i - 1]);
            }

            // Alignment distances follow the same fill-then-pad rules. All four edge arrays reach
            // the relief call with at least four entries.
            if (alignmentScales.Count < 1)
            {
                for (int i = 0; i < 4; i++) alignmentScales.Add(0.0);
            }
            if ((alignmentScales.Count >= 1) && !(alignmentScales.Count > 4))
            {
                for (int i = 0; i < 4; i++) if (!(i < alignmentScales.Count)) alignmentScales.Add(alignmentScales[i - 1]);
            }

            // The relief call runs only when both a surface and a bitmap are present. Otherwise
            // the inputs pass through unchanged.
            if (inBitmap != null && ghBr != null)
            {
                // Only the first face is used to set the degree, as it was for the density
                // suggestion.
                var myFace = ghBr.Value.Faces[0];
                int srfDeg0 = 0;
                int srfDeg1 = 0;
                // With degree 0, each direction keeps the face's own degree. For example, a face
                // of degree 3 by 1 gives 3 and 1.
                if (srfDegInt == 0)
                {
                    srfDeg0 = myFace.Degree(0);
                    srfDeg1 = myFace.Degree(1);
                }
                // Any other value sets both directions. For example, 5 gives 5 and 5.
                if (srfDegInt != 0)
                {
                    srfDeg0 = srfDegInt;
                    srfDeg1 = srfDegInt;
                }

                // The call takes the clamped inputs, the black and white heights as an Interval,
                // and the padded edge arrays. It returns the relief brep and, through out
                // parameters, a patch bitmap, a split brep, edge and hole curves, faces and a note
                // string.
                var reBrep = new DM_Brep().TrimmedSurfaceReliefAI(
                    lStts,
                    ghBr,
                    inBitmap,
                    de,
                    mu,
                    ka,
                    il,
                    ai,
                    0,
                    ite,
                    aiO,
                    aiSurface,
                    srfDeg0,
                    srfDeg1,
                    new Interval(map0, map1),
                    aiRemap,
                    edgeMove.ToArray(),
                    edgeAlign.ToArray(),
                    alignHeights.ToArray(),
                    alignmentScales.ToArray(),
                    seamZero,
                    MaskMarginEdge,
                    MaskMarginHole,
                    LiftEdge,
                    LiftHole,
                    MaskScale,
                    tol,
                    doSplit,
                    hasGap,
                    out run0,
                    out Bitmap patchBmp,
                    out Brep splitBr,
                    out brepEdge,
                    out brepHole,
                    out brepFaces,
                    out ns
                    );
                // A valid relief brep replaces the output surface.
                if (reBrep != null && reBrep.IsValid)
                {
                    outBr = reBrep;
                }
                // The split brep is used when the relief brep is null, or when the relief brep is
                // invalid and the split brep is valid. This path always warns and appends the
                // returned note.
                if (reBrep == null || (!reBrep.IsValid && splitBr != null && splitBr.IsValid))
                {
                    outBr = splitBr;
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "分割失败。输出未修剪曲面" + ns);
                }
                // When both breps are null, the branch above has already set the output to null
                // and warned. This branch resets the output to the input brep and adds a second
                // warning.
                if (reBrep == null && splitBr == null)
                {
                    outBr = ghBr.Value;
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "浮雕失败。输出原曲面" + ns);
                }
                // A returned patch bitmap replaces the bitmap output. Otherwise the input bitmap
                // goes out.
                if (patchBmp != null)
                {
                    outBm = patchBmp;
                }
            }

            // Outputs 0 and 1 carry the chosen brep and bitmap. Outputs 2 to 23 repeat the inputs
            // after clamping, substitution and padding, so the density here is the suggested value
            // when the input was 0.
            DA.SetData(0, outBr);
            DA.SetData(1, outBm);
            DA.SetData(2, de);
            DA.SetData(3, mu);
            DA.SetData(4, ka);
            DA.SetData(5, il);
            DA.SetData(6, ai);
            DA.SetData(7, ite);
            DA.SetData(8, aiO);
            DA.SetDataList(9, aiSurface);
            DA.SetData(10, srfDegInt);
            DA.SetData(11, map0);
            DA.SetData(12, map1);
            DA.SetData(13, aiRemap);
            DA.SetDataList(14, edgeMove);
            DA.SetDataList(15, edgeAlign);
            DA.SetDataList(16, alignHeights);
            DA.SetDataList(17, alignmentScales);
            DA.SetData(18, seamZero);
            DA.SetData(19, MaskMarginEdge);
            DA.SetData(20, MaskMarginHole);
            DA.SetData(21, LiftEdge);
            DA.SetData(22, LiftHole);
            DA.SetData(23, MaskScale);
            // Edge curves, hole curves and faces come from the relief call's out parameters.
            // Without a call they hold their starting values.
            DA.SetDataList(24, brepEdge);
            DA.SetDataList(25, brepHole);
            DA.SetDataList(26, brepFaces);
            // The info text built earlier, identical to the Message shown on the canvas.
            DA.SetData(27, info);
        }

        protected override Bitmap Icon => RENRITIA.Properties.Resources.SurfaceReliefIcon;

        /// <summary>
        /// Grasshopper uses this fixed Guid to match saved definitions to this class. Changing it
        /// would stop existing files from finding the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1F03CA98-2013-46AD-BC5F-3E34C016A30D"); }
        }
    }
}
