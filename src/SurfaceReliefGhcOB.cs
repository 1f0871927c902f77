/*
 * Rebuilds the first face of an input brep as a relief in Grasshopper by pushing grid points along
 * the surface normal according to bitmap brightness, then lofting the point rows back into a
 * surface. SolveInstance reads thirteen inputs, checks the per-edge list lengths and the license
 * entries, and stamps a watermark on the bitmap for Demo status. It then passes the data to
 * SurfaceRecreateByBitmapBrightness. A context-menu item calls Set, which places a fixed group of
 * helper components around this one and wires them in, then adds panels and toggles to inputs that
 * have no source. The fields keep those helper instances so that later clicks reuse them instead
 * of building new ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;

using Rhino;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System.Windows.Forms;

using System.Linq;
using System.Diagnostics;
using Grasshopper.Kernel.Types;
using System.Runtime.CompilerServices;
using Accord;
using Rhino.Geometry.Collections;
using Rhino.DocObjects;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Special;
using DMLicenseCore;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// The class is marked obsolete and its Exposure is hidden, so it does not show in the toolbar;
    /// ComponentGuid is what ties saved definitions to it.
    /// </summary>
    [System.Obsolete]

    public class SurfaceReliefGhcOB : GH_Component
    {
        /// <summary>
        /// Each of these lists holds at most one helper object. Set adds to a list only when the
        /// list is empty, and everywhere else it reads element 0. Keeping the instance lets Set put
        /// that same object back on the canvas after it was removed, rather than building a second
        /// one.
        /// </summary>
        List<BmpClampBySurfaceGhc> bcbsExist = new List<BmpClampBySurfaceGhc>();
        List<BmpAIFilterGhc> aiExist = new List<BmpAIFilterGhc>();
        /// <summary>
        /// Unlike the other lists, this one holds a bare brep parameter that Set builds to mirror
        /// output 0, with its name and nickname copied from that output.
        /// </summary>
        List<Grasshopper.Kernel.Parameters.Param_Brep> outBrepExist = new List<Param_Brep>();
        List<BmpTextureClampGhcOBB> tcExist = new List<BmpTextureClampGhcOBB>();
        List<BmpTransparencyGhc> transExist = new List<BmpTransparencyGhc>();
        List<DisplayTextureGhcOB> dtExist = new List<DisplayTextureGhcOB>();
        List<DisplayMaterialSimpleGhc> matExist = new List<DisplayMaterialSimpleGhc>();
        List<DisplayGeometryGhc> disExist = new List<DisplayGeometryGhc>();


        /// <summary>
        /// Passes the display name, nickname, description, category and subcategory to
        /// GH_Component.
        /// </summary>
        public SurfaceReliefGhcOB()
          : base("图片->曲面*旧", "BF->BmpOB", "Create a brep face by bitmap", "RENRITIA", "曲面")
        {
        }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar tabs without stopping it from
        /// solving.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        // Drag all components to canvas
        private void Set()
        {
            // Every helper type below follows the same two-step pattern. If an instance is
            // recorded but the document no longer holds it, the same object is placed next to this
            // component again and added back. If none is recorded, a new one is created, placed,
            // added and recorded. Positions are offsets from the pivot of one of this component's
            // inputs or outputs, so the group is laid out around wherever this component sits.
            if (bcbsExist.Count > 0)
            {
                // This lookup uses InstanceGuid, which identifies this particular instance.
                BmpClampBySurfaceGhc regularExisting = OnPingDocument().FindObject(bcbsExist[0].InstanceGuid, false) as BmpClampBySurfaceGhc;
                // Null means the recorded object is gone from the document, so it is re-added. If
                // it is still present, nothing is moved or renamed.
                if (regularExisting == null)
                {
                    // This puts the helper 350 left of and 41 below the pivot of input 1, which is
                    // the surface input it later feeds.
                    bcbsExist[0].Attributes.Pivot = new PointF((float)Params.Input[1].Attributes.Pivot.X - 350f, (float)Params.Input[1].Attributes.Pivot.Y + 41f);
                    OnPingDocument().AddObject(bcbsExist[0], false, int.MaxValue);
                    // When the canvas shows full names, the helper and each of its parameters get
                    // their full name as nickname so they match the rest of the canvas. Otherwise
                    // their own nicknames stay.
                    bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                    if (canvasFullNames)
                    {
                        bcbsExist[0].NickName = bcbsExist[0].Name;
                        foreach (IGH_Param pPar in bcbsExist[0].Params.Input)
                        {
                            pPar.NickName = pPar.Name;
                        }
                        foreach (IGH_Param oPar in bcbsExist[0].Params.Output)
                        {
                            oPar.NickName = oPar.Name;
                        }
                    }
                    // Expiring with recompute after each insertion makes the document solve again
                    // with the object in place.
                    ExpireSolution(true);
                }
            }

            // This test and the one above are exclusive, so at most one of the two blocks acts for
            // this helper on a given call.
            if (bcbsExist.Count == 0)
            {
                BmpClampBySurfaceGhc regular = new BmpClampBySurfaceGhc();
                regular.Attributes.Pivot = new PointF((float)Params.Input[1].Attributes.Pivot.X - 350f, (float)Params.Input[1].Attributes.Pivot.Y + 41f);
                OnPingDocument().AddObject(regular, false, int.MaxValue);
                bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                if (canvasFullNames)
                {
                    regular.NickName = regular.Name;
                    foreach (IGH_Param pPar in regular.Params.Input)
                    {
                        pPar.NickName = pPar.Name;
                    }
                    foreach (IGH_Param oPar in regular.Params.Output)
                    {
                        oPar.NickName = oPar.Name;
                    }
                }
                ExpireSolution(true);
                // Recording the instance here is what lets later calls find it by InstanceGuid
                // instead of creating another.
                bcbsExist.Add(regular);
            }

            if (aiExist.Count > 0)
            {
                // The same re-add check applies to the AI filter helper, which sits between the
                // clamp-by-surface helper and the bitmap input.
                BmpAIFilterGhc regularExisting = OnPingDocument().FindObject(aiExist[0].InstanceGuid, false) as BmpAIFilterGhc;
                if (regularExisting == null)
                {
                    // Placed 140 left of and 80 above input 2, the bitmap input.
                    aiExist[0].Attributes.Pivot = new PointF((float)Params.Input[2].Attributes.Pivot.X - 140f, (float)Params.Input[2].Attributes.Pivot.Y - 80f);
                    OnPingDocument().AddObject(aiExist[0], false, int.MaxValue);
                    bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                    if (canvasFullNames)
                    {
                        aiExist[0].NickName = aiExist[0].Name;
                        foreach (IGH_Param pPar in aiExist[0].Params.Input)
                        {
                            pPar.NickName = pPar.Name;
                        }
                        foreach (IGH_Param oPar in aiExist[0].Params.Output)
                        {
                            oPar.NickName = oPar.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            }

            if (aiExist.Count == 0)
            {
                BmpAIFilterGhc regular = new BmpAIFilterGhc();
                regular.Attributes.Pivot = new PointF((float)Params.Input[2].Attributes.Pivot.X - 140f, (float)Params.Input[2].Attributes.Pivot.Y - 80f);
                OnPingDocument().AddObject(regular, false, int.MaxValue);
                Params.Input[2].AddSource(regular.Params.Output[0]);
                bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                if (canvasFullNames)
                {
                    regular.NickName = regular.Name;
                    foreach (IGH_Param pPar in regular.Params.Input)
                    {
                        pPar.NickName = pPar.Name;
                    }
                    foreach (IGH_Param oPar in regular.Params.Output)
                    {
                        oPar.NickName = oPar.Name;
                    }
                }
                ExpireSolution(true);
                aiExist.Add(regular);
            }

            if (outBrepExist.Count > 0)
            {
                Param_Brep regularExisting = OnPingDocument().FindObject(outBrepExist[0].InstanceGuid, false) as Param_Brep;
                if (regularExisting == null)
                {
                    // The floating brep parameter sits 100 right of and 50 above output 0, and the
                    // wiring at the end of Set feeds it from that output.
                    outBrepExist[0].Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 100f, (float)Params.Output[0].Attributes.Pivot.Y - 50f);
                    OnPingDocument().AddObject(outBrepExist[0], false, int.MaxValue);
                    bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                    if (canvasFullNames)
                    {
                        outBrepExist[0].NickName = outBrepExist[0].Name;
                    }
                    ExpireSolution(true);
                }
            }

            if (outBrepExist.Count == 0)
            {
                // A brep parameter built in code gets CreateAttributes before its pivot is set,
                // because the pivot lives on Attributes.
                Param_Brep regularExisting = new Param_Brep();
                // The name and nickname are copied from output 0 so the floating parameter reads
                // like the output it mirrors. The full-names rule below may then overwrite the
                // nickname.
                regularExisting.Name = Params.Output[0].Name;
                regularExisting.NickName = Params.Output[0].NickName;
                regularExisting.CreateAttributes();
                regularExisting.Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 100f, (float)Params.Output[0].Attributes.Pivot.Y - 50f);
                OnPingDocument().AddObject(regularExisting, false, int.MaxValue);
                bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                if (canvasFullNames)
                {
                    regularExisting.NickName = regularExisting.Name;
                }
                ExpireSolution(true);
                outBrepExist.Add(regularExisting);
            }

            if (tcExist.Count > 0)
            {
                // The texture clamp helper is checked the same way. It takes this component's brep
                // plus two outputs of the clamp-by-surface helper.
                BmpTextureClampGhcOBB regularExisting = OnPingDocument().FindObject(tcExist[0].InstanceGuid, false) as BmpTextureClampGhcOBB;
                if (regularExisting == null)
                {
                    // Placed 140 right of and 36 below output 0.
                    tcExist[0].Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 140f, (float)Params.Output[0].Attributes.Pivot.Y + 36f);
                    OnPingDocument().AddObject(tcExist[0], false, int.MaxValue);
                    bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                    if (canvasFullNames)
                    {
                        tcExist[0].NickName = tcExist[0].Name;
                        foreach (IGH_Param pPar in tcExist[0].Params.Input)
                        {
                            pPar.NickName = pPar.Name;
                        }
                        foreach (IGH_Param oPar in tcExist[0].Params.Output)
                        {
                            oPar.NickName = oPar.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            }

            if (tcExist.Count == 0)
            {
                BmpTextureClampGhcOBB regular = new BmpTextureClampGhcOBB();
                regular.Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 140f, (float)Params.Output[0].Attributes.Pivot.Y + 36f);
                OnPingDocument().AddObject(regular, false, int.MaxValue);

                bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                if (canvasFullNames)
                {
                    regular.NickName = regular.Name;
                    foreach (IGH_Param pPar in regular.Params.Input)
                    {
                        pPar.NickName = pPar.Name;
                    }
                    foreach (IGH_Param oPar in regular.Params.Output)
                    {
                        oPar.NickName = oPar.Name;
                    }
                }
                ExpireSolution(true);
                tcExist.Add(regular);
            }

            if (transExist.Count > 0)
            {
                // The transparency helper is fed only by the texture clamp helper's first output.
                BmpTransparencyGhc regularExisting = OnPingDocument().FindObject(transExist[0].InstanceGuid, false) as BmpTransparencyGhc;
                if (regularExisting == null)
                {
                    // Placed 300 right of and 110 below output 0.
                    transExist[0].Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 300f, (float)Params.Output[0].Attributes.Pivot.Y + 110f);
                    OnPingDocument().AddObject(transExist[0], false, int.MaxValue);
                    bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                    if (canvasFullNames)
                    {
                        transExist[0].NickName = transExist[0].Name;
                        foreach (IGH_Param pPar in transExist[0].Params.Input)
                        {
                            pPar.NickName = pPar.Name;
                        }
                        foreach (IGH_Param oPar in transExist[0].Params.Output)
                        {
                            oPar.NickName = oPar.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            }

            if (transExist.Count == 0)
            {
                BmpTransparencyGhc regular = new BmpTransparencyGhc();
                regular.Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 300f, (float)Params.Output[0].Attributes.Pivot.Y + 110f);
                OnPingDocument().AddObject(regular, false, int.MaxValue);
                bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                if (canvasFullNames)
                {
                    regular.NickName = regular.Name;
                    foreach (IGH_Param pPar in regular.Params.Input)
                    {
                        pPar.NickName = pPar.Name;
                    }
                    foreach (IGH_Param oPar in regular.Params.Output)
                    {
                        oPar.NickName = oPar.Name;
                    }
                }
                ExpireSolution(true);
                transExist.Add(regular);
            }

            if (matExist.Count > 0)
            {
                DisplayMaterialSimpleGhc regularExisting = OnPingDocument().FindObject(matExist[0].InstanceGuid, false) as DisplayMaterialSimpleGhc;
                if (regularExisting == null)
                {
                    // The material helper is the only one placed from input 0 rather than from an
                    // output or the surface and bitmap inputs: 380 right of and 25 below the plane
                    // input's pivot.
                    matExist[0].Attributes.Pivot = new PointF((float)Params.Input[0].Attributes.Pivot.X + 380f, (float)Params.Input[0].Attributes.Pivot.Y + 25f);
                    OnPingDocument().AddObject(matExist[0], false, int.MaxValue);
                    bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                    if (canvasFullNames)
                    {
                        matExist[0].NickName = matExist[0].Name;
                        foreach (IGH_Param pPar in matExist[0].Params.Input)
                        {
                            pPar.NickName = pPar.Name;
                        }
                        foreach (IGH_Param oPar in matExist[0].Params.Output)
                        {
                            oPar.NickName = oPar.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            }

            if (matExist.Count == 0)
            {
                DisplayMaterialSimpleGhc regular = new DisplayMaterialSimpleGhc();
                regular.Attributes.Pivot = new PointF((float)Params.Input[0].Attributes.Pivot.X + 380f, (float)Params.Input[0].Attributes.Pivot.Y + 25f);
                OnPingDocument().AddObject(regular, false, int.MaxValue);
                bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                if (canvasFullNames)
                {
                    regular.NickName = regular.Name;
                    foreach (IGH_Param pPar in regular.Params.Input)
                    {
                        pPar.NickName = pPar.Name;
                    }
                    foreach (IGH_Param oPar in regular.Params.Output)
                    {
                        oPar.NickName = oPar.Name;
                    }
                }
                ExpireSolution(true);
                matExist.Add(regular);
            }

            if (dtExist.Count > 0)
            {
                DisplayTextureGhcOB regularExisting = OnPingDocument().FindObject(dtExist[0].InstanceGuid, false) as DisplayTextureGhcOB;
                if (regularExisting == null)
                {
                    // Placed 450 right of and 51 below output 0. This puts it between the
                    // transparency helper that feeds it and the geometry helper that reads it.
                    dtExist[0].Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 450f, (float)Params.Output[0].Attributes.Pivot.Y + 51f);
                    OnPingDocument().AddObject(dtExist[0], false, int.MaxValue);
                    bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                    if (canvasFullNames)
                    {
                        dtExist[0].NickName = dtExist[0].Name;
                        foreach (IGH_Param pPar in dtExist[0].Params.Input)
                        {
                            pPar.NickName = pPar.Name;
                        }
                        foreach (IGH_Param oPar in dtExist[0].Params.Output)
                        {
                            oPar.NickName = oPar.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            }

            if (dtExist.Count == 0)
            {
                DisplayTextureGhcOB regular = new DisplayTextureGhcOB();
                regular.Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 450f, (float)Params.Output[0].Attributes.Pivot.Y + 51f);
                OnPingDocument().AddObject(regular, false, int.MaxValue);
                bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                if (canvasFullNames)
                {
                    regular.NickName = regular.Name;
                    foreach (IGH_Param pPar in regular.Params.Input)
                    {
                        pPar.NickName = pPar.Name;
                    }
                    foreach (IGH_Param oPar in regular.Params.Output)
                    {
                        oPar.NickName = oPar.Name;
                    }
                }
                ExpireSolution(true);
                dtExist.Add(regular);
            }

            if (disExist.Count > 0)
            {
                DisplayGeometryGhc regularExisting = OnPingDocument().FindObject(disExist[0].InstanceGuid, false) as DisplayGeometryGhc;
                if (regularExisting == null)
                {
                    // This helper is the rightmost of the group, at 650 from output 0. It receives
                    // this component's brep and the display-texture helper's output.
                    disExist[0].Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 650f, (float)Params.Output[0].Attributes.Pivot.Y + 36f);
                    OnPingDocument().AddObject(disExist[0], false, int.MaxValue);
                    bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                    if (canvasFullNames)
                    {
                        disExist[0].NickName = disExist[0].Name;
                        foreach (IGH_Param pPar in disExist[0].Params.Input)
                        {
                            pPar.NickName = pPar.Name;
                        }
                        foreach (IGH_Param oPar in disExist[0].Params.Output)
                        {
                            oPar.NickName = oPar.Name;
                        }
                    }
                    ExpireSolution(true);
                }
            }

            if (disExist.Count == 0)
            {
                DisplayGeometryGhc regular = new DisplayGeometryGhc();
                regular.Attributes.Pivot = new PointF((float)Params.Output[0].Attributes.Pivot.X + 650f, (float)Params.Output[0].Attributes.Pivot.Y + 36f);
                OnPingDocument().AddObject(regular, false, int.MaxValue);
                bool canvasFullNames = Grasshopper.CentralSettings.CanvasFullNames;
                if (canvasFullNames)
                {
                    regular.NickName = regular.Name;
                    foreach (IGH_Param pPar in regular.Params.Input)
                    {
                        pPar.NickName = pPar.Name;
                    }
                    foreach (IGH_Param oPar in regular.Params.Output)
                    {
                        oPar.NickName = oPar.Name;
                    }
                }
                ExpireSolution(true);
                disExist.Add(regular);
            }
            // By this point each list holds one element, because every empty list was filled
            // above, so these [0] reads always find an object. The wiring forms a chain. The
            // clamp-by-surface helper's output 0 feeds input 1 and its output 2 feeds input 3. Its
            // output 1 passes through the AI filter into bitmap input 2. This component's brep
            // output flows on into the texture clamp, transparency, display-texture and geometry
            // helpers.
            outBrepExist[0].AddSource(Params.Output[0]);

            Params.Input[1].AddSource(bcbsExist[0].Params.Output[0]);
            aiExist[0].Params.Input[0].AddSource(bcbsExist[0].Params.Output[1]);
            Params.Input[2].AddSource(aiExist[0].Params.Output[0]);
            Params.Input[3].AddSource(bcbsExist[0].Params.Output[2]);
            tcExist[0].Params.Input[0].AddSource(Params.Output[0]);
            tcExist[0].Params.Input[1].AddSource(bcbsExist[0].Params.Output[0]);
            tcExist[0].Params.Input[2].AddSource(bcbsExist[0].Params.Output[1]);
            transExist[0].Params.Input[0].AddSource(tcExist[0].Params.Output[0]);
            dtExist[0].Params.Input[0].AddSource(matExist[0].Params.Output[0]);
            dtExist[0].Params.Input[1].AddSource(transExist[0].Params.Output[0]);
            disExist[0].Params.Input[0].AddSource(Params.Output[0]);
            disExist[0].Params.Input[1].AddSource(dtExist[0].Params.Output[0]);
            // One final recompute after all wires exist lets the solution run with the complete
            // network.
            ExpireSolution(true);
        }

        /// <summary>
        /// Adds one menu item. Its click builds the helper network through Set, then attaches value
        /// sources to inputs that still have none.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem regularExisting = new ToolStripMenuItem();
            regularExisting.Text = "自动展开电池";
            regularExisting.Click += delegate
            {
                GH_Document doc = OnPingDocument();
                // Without a document there is nothing to add objects to, so the click does
                // nothing.
                if (doc != null)
                {
                    Set();
                    // Inputs that already have a source are left alone, so a second click only
                    // fills inputs that are still unconnected.
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        GH_Panel text = new GH_Panel();

                        text.CreateAttributes();
                        text.Name = param.Name;
                        text.NickName = param.Name;
                        text.Properties.DrawPaths = false;
                        // The panel starts with the input's current persistent value, read from
                        // the first item of the first branch. For the degree input that is 11
                        // unless the user changed it. The cast relies on input 4 being the integer
                        // parameter registered in that slot.
                        GH_PersistentParam<GH_Integer> persentParm = param as GH_PersistentParam<GH_Integer>;
                        text.SetUserText(persentParm.PersistentData.Branches[0][0].Value.ToString());
                        text.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 110f, (float)param.Attributes.Pivot.Y - 19f);
                        // A width of 55 and height of 20 size the panel for one value. The
                        // four-value panels further down use a height of 82.
                        text.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        doc.AddObject(text, false, int.MaxValue);
                        param.AddSource(text);
                    }
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[5];
                        GH_Panel text = new GH_Panel();

                        text.CreateAttributes();
                        text.Name = param.Name;
                        text.NickName = param.Name;
                        text.Properties.DrawPaths = false;
                        // Same pattern for the depth interval at input 5, whose default is the
                        // interval 0 to 1.
                        GH_PersistentParam<GH_Interval> persentParm = param as GH_PersistentParam<GH_Interval>;
                        text.SetUserText(persentParm.PersistentData.Branches[0][0].Value.ToString());
                        text.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 110f, (float)param.Attributes.Pivot.Y - 19f);
                        text.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        doc.AddObject(text, false, int.MaxValue);
                        param.AddSource(text);
                    }
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[6];
                        GH_BooleanToggle boolToggle = new GH_BooleanToggle();
                        boolToggle.CreateAttributes();
                        // Boolean input 6 gets a toggle instead of a panel. The toggle takes its
                        // state from the persistent value, which is true by default, and sits 170
                        // left of the input.
                        boolToggle.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 170f, (float)param.Attributes.Pivot.Y - 11f);
                        boolToggle.Name = param.Name;
                        boolToggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> persentParm = param as GH_PersistentParam<GH_Boolean>;
                        boolToggle.Value = (bool)persentParm.PersistentData.Branches[0][0].Value;
                        doc.AddObject(boolToggle, false, int.MaxValue);
                        param.AddSource(boolToggle);
                    }
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[7];
                        GH_Panel text = new GH_Panel();
                        text.CreateAttributes();
                        // Input 7 is a list of four edge-lock flags in East, South West, North
                        // order, so the panel carries four lines of 0, one per edge.
                        text.Name = "东南西北";
                        text.NickName = "东南西北";
                        text.Properties.DrawPaths = false;
                        // Turning Multiline off makes each text line its own item rather than one
                        // four-line string, which yields the four entries that SolveInstance
                        // requires.
                        text.Properties.Multiline = false;
                        text.SetUserText("0\r\n0\r\n0\r\n0");
                        text.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 240f, (float)param.Attributes.Pivot.Y - 41f);
                        text.Attributes.Bounds = new RectangleF(0, 0, 55, 82);
                        doc.AddObject(text, false, int.MaxValue);
                        param.AddSource(text);
                    }
                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[8];
                        GH_Panel text = new GH_Panel();
                        text.CreateAttributes();
                        text.Name = "对齐黑白";
                        text.NickName = "对齐黑白";
                        text.Properties.DrawPaths = false;
                        text.Properties.Multiline = false;
                        // Four zeros again, for the four align heights of input 8.
                        text.SetUserText("0\r\n0\r\n0\r\n0");
                        text.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 175f, (float)param.Attributes.Pivot.Y - 41f);
                        text.Attributes.Bounds = new RectangleF(0, 0, 55, 82);
                        doc.AddObject(text, false, int.MaxValue);
                        param.AddSource(text);
                    }
                    if (Params.Input[9].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[9];
                        GH_Panel text = new GH_Panel();
                        text.CreateAttributes();
                        text.Name = "锁定范围";
                        text.NickName = "锁定范围";
                        text.Properties.DrawPaths = false;
                        text.Properties.Multiline = false;
                        // Input 9's panel starts at 0.1 per edge, unlike the parameter's own
                        // default of four zeros. With the East lock on and bmpWidth 10, a ratio of
                        // 0.1 locks the last two sample columns.
                        text.SetUserText("0.1\r\n0.1\r\n0.1\r\n0.1");
                        text.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 110f, (float)param.Attributes.Pivot.Y - 41f);
                        text.Attributes.Bounds = new RectangleF(0, 0, 55, 82);
                        doc.AddObject(text, false, int.MaxValue);
                        param.AddSource(text);
                    }
                    // Input 10 gets no source here. Only input 11, the run flag, gets a toggle,
                    // placed further left at 220.
                    if (Params.Input[11].SourceCount == 0)
                    {

                        IGH_Param runParam = Params.Input[11];
                        GH_BooleanToggle runToggle = new GH_BooleanToggle();
                        runToggle.CreateAttributes();
                        runToggle.Attributes.Pivot = new PointF((float)runParam.Attributes.Pivot.X - 220f, (float)runParam.Attributes.Pivot.Y - 11f);
                        runToggle.Name = runParam.Name;
                        runToggle.NickName = runParam.Name;
                        GH_PersistentParam<GH_Boolean> persentParm = runParam as GH_PersistentParam<GH_Boolean>;
                        runToggle.Value = (bool)persentParm.PersistentData.Branches[0][0].Value;
                        doc.AddObject(runToggle, false, int.MaxValue);
                        runParam.AddSource(runToggle);
                    }
                    // Recompute so the new sources are read at once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(regularExisting);
        }

        /// <summary>
        /// The order here fixes every index used elsewhere. SolveInstance reads slots 0 to 12 by
        /// position, and Set and the menu handler address inputs 1 to 9 and 11 by the same numbers,
        /// so inserting or moving a parameter shifts all of them.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("平行平面*", "PP*", "The plane where move vector project to, eg. project to World XY plane case no movement on Z axis.", GH_ParamAccess.item);
            pManager.AddBrepParameter("曲面", "S", "Referring brep face", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // Default density 1.2: a face 100 units wide gives Floor(120) - 1 = 119 segments,
            // which is 120 samples per row.
            pManager.AddNumberParameter("像素密度", "PU", "In pixels pre unit (mm)", GH_ParamAccess.item, 1.2);
            // The default of 11 is also the upper bound that SolveInstance clamps the degree to.
            pManager.AddIntegerParameter("曲面阶数", "D", "Degree of new brep face. Set to '0' to keep degrees from old.", GH_ParamAccess.item, 11);
            pManager.AddIntervalParameter("浮雕深度", "Dep", "Depth. T0 = Dark, T1 = Bright", GH_ParamAccess.item, new Interval(0, 1));
            pManager.AddBooleanParameter("绑定深度", "DR", "Brightness remap to depth range", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("锁定边缘", "LE", "Edge lock. List order: East, South, West, North", GH_ParamAccess.list, new List<bool> { false, false, false, false });
            pManager.AddNumberParameter("对齐高度", "AH", "Edge align with min or max height, between [0,1]", GH_ParamAccess.list, new List<double> { 0, 0, 0, 0 });
            pManager.AddNumberParameter("锁定范围", "LR", "Lock range in range of [0, 1]. List order: East, South, West, North.", GH_ParamAccess.list, new List<double> { 0, 0, 0, 0 });
            pManager.AddBooleanParameter("合缝归零", "AS", "True = Align seam to original t0", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            pManager.AddGenericParameter("证书", "L", "License", GH_ParamAccess.list);
            // Only the plane and the bitmap may be left empty. An empty plane leaves normals
            // unprojected, and an empty bitmap makes the component pass the surface through.
            pManager[0].Optional = true;
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "Brep face", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddCurveParameter("曲线表", "C", "Constructer curves", GH_ParamAccess.list);
            // The curve output is hidden from the viewport preview.
            pManager[2].Hidden = true;
        }
        /// <summary>
        /// Gathers inputs, checks the license, optionally watermarks the bitmap, and then either
        /// passes the face through with its constructing curves or rebuilds it from the bitmap.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Plane.Unset stays in place when the optional plane input is empty, which later turns
            // off normal projection.
            Plane planeProject = Plane.Unset;
            Brep brepFace = new Brep();
            Bitmap bitmap = null;
            double pixelsPerUnit = double.NaN;
            int degree = 0;
            Interval interval = Interval.Unset;
            bool clamp01 = false;
            List<bool> edgeClampESWN = new List<bool>();
            List<double> alignMaxMin = new List<double>();
            List<double> edgeClampRange = new List<double>();
            bool alignSeam = false;
            bool reRun = false;

            List<LicenseStatus> status = new List<LicenseStatus>();
            DA.GetData(0, ref planeProject);
            // A missing required input returns without a message and leaves the outputs empty. The
            // plane, bitmap and degree reads ignore failure and keep their initial values.
            if (!DA.GetData(1, ref brepFace)) return;
            DA.GetData(2, ref bitmap);
            if (!DA.GetData(3, ref pixelsPerUnit)) return;
            DA.GetData(4, ref degree);
            if (!DA.GetData(5, ref interval)) return;
            if (!DA.GetData(6, ref clamp01)) return;
            if (!DA.GetDataList(7, edgeClampESWN)) return;
            // Each of the three per-edge lists must have exactly four entries, because later code
            // indexes 0 to 3 in East, South, West, North order. Three or five entries stop the
            // solve with an error.
            if (!(edgeClampESWN.Count == 4))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input EdgeClamp MUST be a list of 4.");
                return;
            }
            if (!DA.GetDataList(8, alignMaxMin)) return;
            if (!(alignMaxMin.Count == 4))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input EdgeAlign MUST be a list of 4.");
                return;
            }
            if (!DA.GetDataList(9, edgeClampRange)) return;
            if (!(edgeClampRange.Count == 4))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input EdgeFrameRatio MUST be a list of 4 numbers in range of [0, 1].");
                return;
            }
            if (!DA.GetData(10, ref alignSeam)) return;
            if (!DA.GetData(11, ref reRun)) return;
            // The license input has no default, so leaving it unconnected stops the solve here.
            if (!DA.GetDataList(12, status))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "缺少证书。Input ShrinkFactor should between 0.05 to 0.5");
                return;
            }
            bool trueLicense = false;
            // One Trial, Standard or Demo entry anywhere in the list is enough to pass. A list
            // holding only other status values stops the solve.
            for (int i = 0; i < status.Count; i++)
            {
                if (status[i] == LicenseStatus.Trial || status[i] == LicenseStatus.Standard || status[i] == LicenseStatus.Demo)
                {
                    trueLicense = true;
                    break;
                }
            }
            if (!trueLicense)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "证书错误。Wrong license");
                return;
            }

            // A Demo entry marks the run as unregistered. That only adds a watermark to the
            // bitmap; it does not block output.
            bool unregistered = false;
            for (int i = 0; i < status.Count; i++)
            {
                if (status[i] == LicenseStatus.Demo)
                {
                    unregistered = true;
                    break;
                }
            }
            List<Curve> crvList = new List<Curve>();
            Brep breep = new Brep();
            // With run off or no bitmap, the face is returned unchanged together with its
            // constructing curves from DM_Brep. The two conditions are complements, so exactly one
            // of the two branches runs.
            if (!reRun || bitmap == null)
            {
                crvList = new DM_Brep().SurfaceConstructingCurves(brepFace.Faces[0]);
                breep = brepFace;
            }
            if (reRun && bitmap != null)
            {
                if (unregistered)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "试用版输出带水印。DEMO version with watermark 'D.M Simple'.");
                    int markWidth = bitmap.Width;
                    int markHeight = bitmap.Height;
                    // The watermark is drawn on a separate bitmap of the same size. A new Bitmap
                    // of this kind starts fully transparent, so only the text shows when it is
                    // laid over the image.
                    Bitmap watermark = new Bitmap(markWidth, markHeight);
                    using (Graphics graphics = Graphics.FromImage(watermark))
                    {
                        string markText = "D.M Sample";
                        // The font size is 7 percent of the image width. The three copies of the
                        // text start at 1, 20 and 40 percent across and 1, 40 and 80 percent down.
                        // For a 1000 by 500 image that is a 70 point font at (10, 5), (200, 200)
                        // and (400, 400).
                        using (System.Drawing.Font font = new System.Drawing.Font("Microsoft Sans Serif", (float)Convert.ToInt32(markWidth * 0.07)))
                        using (SolidBrush brush = new SolidBrush(Color.Black))
                        {
                            StringFormat format = new StringFormat();
                            graphics.DrawString(markText, font, brush, Convert.ToSingle(markWidth * 0.01), Convert.ToSingle(markHeight * 0.01), format);
                            graphics.DrawString(markText, font, brush, Convert.ToSingle(markWidth * 0.2), Convert.ToSingle(markHeight * 0.4), format);
                            graphics.DrawString(markText, font, brush, Convert.ToSingle(markWidth * 0.4), Convert.ToSingle(markHeight * 0.8), format);
                        }
                    }
                    GaussianBlurParallel blur = new GaussianBlurParallel(watermark);
                    // The blur runs once per step of two up to the rounded pixel density. A
                    // density of 1.2 rounds to 1 and gives one pass; 5 gives passes at k = 0, 2
                    // and 4, three in all. A density of 0.5 or below rounds to 0 and gives none.
                    for (int k = 0; k < Convert.ToInt32(pixelsPerUnit); k += 2)
                    {
                        watermark = blur.Process(1);
                    }
                    // The original image is drawn first and the watermark over it. The result
                    // replaces bitmap, so both the relief and the bitmap output carry the mark.
                    Bitmap marked = new Bitmap(markWidth, markHeight);
                    using (Graphics graphics = Graphics.FromImage(marked))
                    {
                        graphics.DrawImage(bitmap, new PointF(0, 0));
                        graphics.DrawImage(watermark, new PointF(0, 0));
                    }
                    bitmap = marked;
                }

                // Only the first face of the input brep is used; any further faces are ignored.
                BrepFace face = brepFace.Faces[0];
                int degreeU = 0;
                int degreeV = 0;
                // A degree of 0 keeps the face's own U and V degrees. Any other value is clamped
                // to 1 through 11 and used for both directions, so 15 becomes 11 and -3 becomes 1.
                if (degree == 0)
                {
                    degreeU = face.Degree(0);
                    degreeV = face.Degree(1);
                }
                if (degree != 0)
                {
                    degree = Math.Max(1, Math.Min(11, degree));
                    degreeU = degree;
                    degreeV = degree;
                }

                // The tolerance comes from the active Rhino document and is squared before being
                // passed on as the seam tolerance; 0.001 becomes 0.000001.
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                double tol = doc.ModelAbsoluteTolerance;
                breep = SurfaceRecreateByBitmapBrightness(planeProject, face, bitmap, pixelsPerUnit, degreeU, degreeV, interval, clamp01, edgeClampESWN.ToArray(), alignMaxMin.ToArray(),
                    edgeClampRange.ToArray(), alignSeam, tol * tol, out crvList);
            }
            // After a rebuild, the curve list returned by SurfaceRecreateByBitmapBrightness has
            // been emptied, so output 2 carries curves only on the pass-through path.
            DA.SetData(0, breep);
            DA.SetData(1, bitmap);
            DA.SetDataList(2, crvList);
        }
        protected override System.Drawing.Bitmap Icon => null;
        /// <summary>
        /// Fixed identifier that Grasshopper uses to match saved instances to this class. Changing
        /// it stops existing definitions from finding the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("f315a7b4-7a60-42fa-aa35-7a6787f95245");

        /// <summary>
        /// Samples a grid over the face and offsets each point along the normal by a height taken
        /// from pixel brightness. It then builds one curve per grid row and lofts the rows. A
        /// closed direction is brought into U first so that rows become closed curves, and the
        /// result is turned back after the loft.
        /// </summary>
        private static Brep SurfaceRecreateByBitmapBrightness(Plane planeProject, Surface surface, System.Drawing.Bitmap bitmap, double inPixelsPreUnit, int degreeU, int degreeV,
            Interval depth, bool depthRemap, bool[] edgeClampESWN, double[] alignHgt, double[] frameRatio, bool moveSeamTo0, double seamTol, out List<Curve> crvList)
        {
            Brep result = new Brep();
            crvList = new List<Curve>();
            surface.GetSurfaceSize(out double width, out double height);
            // Segment counts come from the face size: Floor(size times density) minus 1. A size of
            // 50 at density 1.2 gives Floor(60) - 1 = 59 segments, which is 60 samples. A count of
            // 0 later divides the bitmap size and throws.
            int bmpWidth = Convert.ToInt32(Math.Floor(width * inPixelsPreUnit) - 1);
            int bmpHeight = Convert.ToInt32(Math.Floor(height * inPixelsPreUnit) - 1);
            // Resetting both domains to 0..1 lets grid index times step be used directly as a
            // surface parameter.
            surface.SetDomain(0, new Interval(0, 1));
            surface.SetDomain(1, new Interval(0, 1));

            // stepU is only set after any transpose, because closedness in U decides the step.
            double stepU = double.NaN;
            bool putBack = false;
            // Only a V-closed face is transposed. A face closed only in U already has its closed
            // direction in U.
            if (surface.IsClosed(1) || surface.IsClosed(0))
            {
                if (surface.IsClosed(1))
                {
                    // Transpose swaps U and V, and ToBrep().Faces[0] turns the result back into a
                    // face for the calls below.
                    surface = surface.Transpose().ToBrep().Faces[0];
                    putBack = true;
                }
            }
            // uClosed is read after the possible transpose, so a face that was closed in V counts
            // as closed here.
            bool uClosed = surface.IsClosed(0);
            // On a closed U the row must not repeat the seam point, so the step is 1/(bmpWidth+1)
            // and the last sample stops one step short of 1. With 119 segments the last u is
            // 119/120. An open row uses 1/bmpWidth and reaches 1 exactly.
            if (uClosed) stepU = 1 / Convert.ToDouble(bmpWidth + 1);
            if (!uClosed) stepU = 1 / Convert.ToDouble(bmpWidth);
            // V is always sampled from 0 to 1 inclusive, since curves are never closed along V.
            double stepV = 1 / Convert.ToDouble(bmpHeight);

            // Integer division of the last pixel index gives the pixel stride between samples, and
            // the remainder is dropped. A 100 px wide image with bmpWidth = 11 gives a stride of 9,
            // so column 11 reads pixel 99; with bmpWidth = 10 the stride is 9 as well, so the last
            // column stays inside the image. A stride of 0 means every sample reads pixel 0.
            int widthPs = (bitmap.Width - 1) / bmpWidth;
            // Rows follow the same stride rule. An 80 px tall image with bmpHeight 9 gives 79/9 =
            // 8, and the flipped row index (9 - v) * 8 runs from 72 at v = 0 down to 0 at v = 9.
            int heightPs = (bitmap.Height - 1) / bmpHeight;

            // With remapping on, brightness is first gathered for the whole grid so that its
            // minimum and maximum can stretch the depth interval over the range actually present.
            if (depthRemap)
            {
                // 用这个列表来记录位图采样像素的黑白度
                List<double> brightList = new List<double>();
                // Rows are the outer loop and columns the inner, so the list is row-major with
                // bmpWidth+1 entries per row.
                for (int v = 0; v < bmpHeight + 1; v++)
                {
                    for (int u = 0; u < bmpWidth + 1; u++)
                    {
                        // System.Drawing.Bitmap的坐标系和RHINO的是反着的
                        Color colorTemp = bitmap.GetPixel(u * widthPs, (bmpHeight - v) * heightPs);
                        double brightTemp = colorTemp.GetBrightness();
                        brightList.Add(brightTemp);
                    }
                }

                // The list has at least one entry whenever bmpWidth and bmpHeight are not
                // negative, so Min and Max have data.
                double minBright = brightList.Min();
                double maxBright = brightList.Max();
                crvList.Clear();
                for (int v = 0; v < bmpHeight + 1; v++)
                {
                    List<Point3d> ptList = new List<Point3d>();
                    for (int u = 0; u < bmpWidth + 1; u++)
                    {
                        // The frame supplies both the point on the surface and its unit normal at
                        // the grid parameter.
                        surface.FrameAt(u * stepU, v * stepV, out var sampleFrame);
                        Point3d pt = sampleFrame.Origin;
                        double heightTemp = 0;
                        // A bitmap with one brightness everywhere would make the divisor zero. In
                        // that case the height stays 0, and only edge locks move points.
                        if (!(maxBright - minBright == 0))
                        {
                            double t0 = depth.T0;
                            double t1 = depth.T1;
                            double brightMin = minBright;
                            double brightMax = maxBright;
                            // The index reduces to v*(bmpWidth+1)+u, matching the row-major order
                            // of the first loop. With bmpWidth 9, row 2 column 3 is entry 23.
                            double brightTemp = brightList[v + (bmpWidth + 1 - 1) * v + u];
                            // A linear map of brightness from [min, max] onto [T0, T1]. With T0 0,
                            // T1 1, min 0.2, max 0.6 and a sample at 0.4, the height is 1/0.4 *
                            // 0.2 + 0 = 0.5. A decreasing interval makes bright areas lower.
                            heightTemp = (t1 - t0) / (brightMax - brightMin) * (brightTemp - brightMin) + t0;
                        }

                        // 如果打开了边缘保护，检测这个点的 u v是否在内容边缘领域，如果是，则堆高等于 depth.T1 乘以对齐高度;
                        // E
                        if (edgeClampESWN[0]) if (u >= bmpWidth - frameRatio[0] * bmpWidth)
                            {
                                // The East band runs from column bmpWidth*(1 - ratio) to the end;
                                // with bmpWidth 10 and ratio 0.1 that is columns 9 and 10. The
                                // checks run East, West, South, North and each one overwrites the
                                // height. Where two bands meet in a corner, the later check wins:
                                // North over South over West over East.
                                heightTemp = depth.T1 * alignHgt[0];
                            }
                        // W
                        if (edgeClampESWN[2]) if (u <= frameRatio[2] * bmpWidth)
                            {
                                // The West band mirrors the East band, covering columns 0 up to
                                // ratio*bmpWidth. A ratio of 0 still includes column 0, just as
                                // East then keeps the last column.
                                heightTemp = depth.T1 * alignHgt[2];
                            }
                        // S
                        if (edgeClampESWN[1]) if (v <= frameRatio[1] * bmpHeight)
                            {
                                // South counts from v = 0, the first sampled row, which is read
                                // from the bottom pixel row of the bitmap.
                                heightTemp = depth.T1 * alignHgt[1];
                            }
                        // N
                        if (edgeClampESWN[3]) if (v >= bmpHeight - frameRatio[3] * bmpHeight)
                            {
                                // A locked height uses T1 alone times the align value, not T0.
                                // With depth 2 to 6 and an align value of 0.5, the edge stands at
                                // 3.
                                heightTemp = depth.T1 * alignHgt[3];
                            }

                        Vector3d normal = sampleFrame.Normal;
                        // The projection keeps only the part of the normal lying in the plane and
                        // does not rescale it. A normal at 60 degrees to the plane's axis
                        // therefore moves the point about 0.87 times the height. A normal parallel
                        // to that axis leaves the point where it is.
                        if (planeProject != Plane.Unset && planeProject.IsValid) normal.Transform(Transform.PlanarProjection(planeProject));
                        pt += normal * heightTemp;
                        ptList.Add(pt);
                    }
                    // The row's points become the control points of one curve of degree U. Closed
                    // rows give a periodic curve, so the seam joins smoothly.
                    Curve rectifiedCurveTemp = NurbsCurve.Create(uClosed, degreeU, ptList);
                    crvList.Add(rectifiedCurveTemp);
                }
            }

            // Without remapping, height is raw brightness (0 to 1) times T1 minus T0, measured
            // from the surface itself rather than from T0. With depth 2 to 6, a brightness of 0.5
            // gives 2.
            if (!depthRemap)
            {
                crvList.Clear();
                for (int v = 0; v < bmpHeight + 1; v++)
                {
                    List<Point3d> ptList = new List<Point3d>();
                    for (int u = 0; u < bmpWidth + 1; u++)
                    {
                        surface.FrameAt(u * stepU, v * stepV, out var sampleFrame);
                        Point3d pt = sampleFrame.Origin;
                        Color colorTemp = bitmap.GetPixel(u * widthPs, (bmpHeight - v) * heightPs);
                        double brightTemp = colorTemp.GetBrightness();
                        double heightTemp = brightTemp * depth.Length;
                        Vector3d normal = sampleFrame.Normal;
                        if (planeProject != Plane.Unset && planeProject.IsValid) normal.Transform(Transform.PlanarProjection(planeProject));

                        // 如果打开了边缘保护，检测这个点的 u v是否在内容边缘领域，如果是，则堆高等于 depth.T1 乘以对齐高度;
                        // E
                        if (edgeClampESWN[0]) if (u >= bmpWidth - frameRatio[0] * bmpWidth)
                            {
                                heightTemp = depth.T1 * alignHgt[0];
                            }
                        // W
                        if (edgeClampESWN[2]) if (u <= frameRatio[2] * bmpWidth)
                            {
                                heightTemp = depth.T1 * alignHgt[2];
                            }
                        // S
                        if (edgeClampESWN[1]) if (v <= frameRatio[1] * bmpHeight)
                            {
                                heightTemp = depth.T1 * alignHgt[1];
                            }
                        // N
                        if (edgeClampESWN[3]) if (v >= bmpHeight - frameRatio[3] * bmpHeight)
                            {
                                heightTemp = depth.T1 * alignHgt[3];
                            }
                        // Here the normal is projected before the edge locks rather than after.
                        // The result is the same, since the locks only set the height.
                        pt += normal * heightTemp;
                        ptList.Add(pt);
                    }
                    Curve rectifiedCurveTemp = NurbsCurve.Create(uClosed, degreeU, ptList);
                    crvList.Add(rectifiedCurveTemp);
                }
            }

            // The seam step applies only when rows are closed. The frame at (0,0) is turned a
            // quarter turn about its V tangent, so the new plane's normal is the old U tangent.
            // That plane holds the surface normal and the V direction and crosses every row near
            // its start.
            if (uClosed & moveSeamTo0)
            {
                surface.FrameAt(0, 0, out var pl);
                Plane pl1 = pl;
                pl1.Transform(Transform.Rotation(RhinoMath.HalfPI, pl.YAxis, pl.Origin));

                // The rotated plane, all row curves and the squared tolerance are handed to
                // MoveSeam before lofting.
                new DM_Curve().MoveSeam(crvList, pl1, seamTol);
            }
            // The rows are lofted with degree V. For a transposed input the result is transposed
            // back so U and V match the original face.
            result = DM_Brep.Loft(crvList, degreeV);
            if (putBack) result = result.Faces[0].Transpose().ToBrep();
            // Clearing here empties the list the caller receives through crvList.
            crvList.Clear();
            return result;
        }
    }
}
