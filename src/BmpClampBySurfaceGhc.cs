/*
 * Builds a Grasshopper component that takes a brep, an optional bitmap, a pixel density, a
 * sampling multiple and a run flag, and passes them through. When the run flag is true and a
 * bitmap is present, it replaces the bitmap with the result of DM_Bitmap.ClampBySurface on the
 * brep's first face and outputs two size lists from that call. Its context-menu item calls Set,
 * which places nine image-processing components on the canvas, wires them into a chain that ends
 * at the bitmap input, and adds panels, a toggle and a brep parameter to unconnected inputs. The
 * nine lists remember those placed components between clicks, so repeated clicks reuse them
 * instead of adding more.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Geometry.Collections;
using RENRITIA;
using Accord.Math;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// The attribute makes any code that references this class get a compiler warning; the
    /// component still loads and runs inside Grasshopper.
    /// </summary>
    [System.Obsolete]
    public class BmpClampBySurfaceGhc : GH_Component
    {
      /// <summary>
      /// Holds at most one edge-gradient component, the last link of the chain, whose first output
      /// Set wires straight into this component's bitmap input. Set adds an element only when the
      /// list is empty, so index 0 is the only slot ever used.
      /// </summary>
      private List<BmpEdgeGradientGhcOB> snExist = new List<BmpEdgeGradientGhcOB>();

      /// <summary>
      /// A second edge-gradient component of the same type as in snExist. Set wires it between the
      /// colour-invert component and the concatenate component, so the two lists must stay separate
      /// even though their element type is the same.
      /// </summary>
      private List<BmpEdgeGradientGhcOB> ewExist = new List<BmpEdgeGradientGhcOB>();

      /// <summary>
      /// Tracks the concatenate component, which takes the ew edge-gradient output and feeds the sn
      /// edge-gradient input.
      /// </summary>
      private List<BmpConcatenateGhcOB> concateExist = new List<BmpConcatenateGhcOB>();

      /// <summary>
      /// Tracks the colour-invert component; its output fans out to two consumers, the ew
      /// edge-gradient and the resize component.
      /// </summary>
      private List<BmpColourInvertGhc> invertExist = new List<BmpColourInvertGhc>();

      /// <summary>
      /// Tracks the black-and-white enhance component that sits between the background-clean
      /// component and the colour-invert component.
      /// </summary>
      private List<BmpBWEnhanceGhc> enhanceExist = new List<BmpBWEnhanceGhc>();

      /// <summary>
      /// Tracks the background-clean component, fed by the bitmap reader and feeding the enhance
      /// component.
      /// </summary>
      private List<BmpBackgroundCleanGhcOB> bgCleanExist = new List<BmpBackgroundCleanGhcOB>();

      /// <summary>
      /// Tracks the bitmap reader, the first component in the chain; Set gives it no source, so its
      /// file input is left for the user.
      /// </summary>
      private List<BmpReadGhc> loadExist = new List<BmpReadGhc>();

      /// <summary>
      /// Tracks the resize component, a side branch fed from the colour-invert output rather than
      /// part of the main chain.
      /// </summary>
      private List<BmpResizeGhcOB> resizeExist = new List<BmpResizeGhcOB>();

      /// <summary>
      /// Tracks the bitmap display component, which shows the resize output; together with
      /// resizeExist it forms the preview branch.
      /// </summary>
      private List<DisplayBitmapGhcOBB> disExist = new List<DisplayBitmapGhcOBB>();

      /// <summary>
      /// The arguments give the full name, nickname, description, tab and panel in the order
      /// GH_Component expects.
      /// </summary>
      public BmpClampBySurfaceGhc()
        : base("位图夹板", "BmpClamp", "Clamp a bitmap to a brep face", "RENRITIA", "位图")
      {
      }

      /// <summary>
      /// Hidden exposure keeps the component off the toolbar panels, so it can still be found by
      /// search or loaded from a saved file.
      /// </summary>
      public override GH_Exposure Exposure => GH_Exposure.hidden;

      /// <summary>
      /// Places and wires nine helper components to the left of this component, using input 0's
      /// pivot as the anchor. For each list it either re-adds a remembered component that is no
      /// longer in the document, or creates one when the list is empty. Both paths set the same
      /// offsets. Wiring only happens at the end, after all nine lists hold one element. Example:
      /// with input 0 at (1000, 500), the reader lands at (-210, 300), background clean at (-60,
      /// 375), enhance at (80, 510), invert at (200, 550), ew at (500, 524), concatenate at (660,
      /// 410), sn at (800, 524), resize at (450, 700) and display at (580, 717).
      /// </summary>
      private void Set()
      {
            // First case: a component was placed by an earlier click. It is looked up by
            // InstanceGuid so that one the user has deleted from the canvas is put back, instead
            // of wires being made to an object outside the document.
            if (this.snExist.Count > 0)
            {
                // A null lookup means the component is gone from the document. The same instance
                // object is re-added, so its InstanceGuid and settings carry over.
                if (base.OnPingDocument().FindObject<BmpEdgeGradientGhcOB>(this.snExist[0].InstanceGuid, false) == null)
                {
                    // Offsets are in canvas units from input 0's pivot: 200 left and 24 down for
                    // the sn edge-gradient component.
                    this.snExist[0].Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 200f, base.Params.Input[0].Attributes.Pivot.Y + 24f);
                    // The same pattern, with other offsets, repeats below for each of the nine
                    // lists.
                    base.OnPingDocument().AddObject(this.snExist[0], false, int.MaxValue);
                    // When the canvas shows full names, the component and each of its input and
                    // output parameters take their full name as nickname, so the placed component
                    // matches how the rest of the canvas is labelled.
                    if (CentralSettings.CanvasFullNames)
                    {
                        this.snExist[0].NickName = this.snExist[0].Name;
                        foreach (IGH_Param item in this.snExist[0].Params.Input)
                        {
                            item.NickName = item.Name;
                        }
                        foreach (IGH_Param item2 in this.snExist[0].Params.Output)
                        {
                            item2.NickName = item2.Name;
                        }
                    }
                    // Expiring with true schedules a new solve of this component after the
                    // document has changed. Each placement or re-placement below does the same.
                    base.ExpireSolution(true);
                }
            }
            // Second case: nothing placed yet. A new instance is created, positioned at the same
            // offset as in the re-add branch, added to the document, and then recorded. Once
            // recorded, the list is no longer empty, so this branch runs at most once per list for
            // the life of the component.
            if (this.snExist.Count == 0)
            {
                // A new component instance is created, positioned and added here, and gets its
                // attributes during its own construction, so Attributes.Pivot can be set right
                // away.
                BmpEdgeGradientGhcOB bmpEdgeGradientGhcOB = new BmpEdgeGradientGhcOB();
                bmpEdgeGradientGhcOB.Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 200f, base.Params.Input[0].Attributes.Pivot.Y + 24f);
                base.OnPingDocument().AddObject(bmpEdgeGradientGhcOB, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    bmpEdgeGradientGhcOB.NickName = bmpEdgeGradientGhcOB.Name;
                    foreach (IGH_Param item3 in bmpEdgeGradientGhcOB.Params.Input)
                    {
                        item3.NickName = item3.Name;
                    }
                    foreach (IGH_Param item4 in bmpEdgeGradientGhcOB.Params.Output)
                    {
                        item4.NickName = item4.Name;
                    }
                }
                // Recording happens after the document add, so the list only ever holds a
                // component that has been added to the document at least once.
                base.ExpireSolution(true);
                // From here on index 0 is the tracked instance; later clicks go through the re-add
                // branch above.
                this.snExist.Add(bmpEdgeGradientGhcOB);
            }
            // Concatenate component: 340 left and 90 up from input 0, between the two
            // edge-gradient components on the canvas.
            if (this.concateExist.Count > 0)
            {
                if (base.OnPingDocument().FindObject<BmpConcatenateGhcOB>(this.concateExist[0].InstanceGuid, false) == null)
                {
                    // Uses the same offsets as the creation branch below so a restored component
                    // returns to its original spot.
                    this.concateExist[0].Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 340f, base.Params.Input[0].Attributes.Pivot.Y - 90f);
                    base.OnPingDocument().AddObject(this.concateExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        this.concateExist[0].NickName = this.concateExist[0].Name;
                        foreach (IGH_Param item5 in this.concateExist[0].Params.Input)
                        {
                            item5.NickName = item5.Name;
                        }
                        foreach (IGH_Param item6 in this.concateExist[0].Params.Output)
                        {
                            item6.NickName = item6.Name;
                        }
                    }
                    base.ExpireSolution(true);
                }
            }
            // Creates the concatenate component on the first click, at the same offset as the
            // re-add branch.
            if (this.concateExist.Count == 0)
            {
                BmpConcatenateGhcOB bmpConcatenateGhcOB = new BmpConcatenateGhcOB();
                bmpConcatenateGhcOB.Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 340f, base.Params.Input[0].Attributes.Pivot.Y - 90f);
                base.OnPingDocument().AddObject(bmpConcatenateGhcOB, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    bmpConcatenateGhcOB.NickName = bmpConcatenateGhcOB.Name;
                    foreach (IGH_Param item7 in bmpConcatenateGhcOB.Params.Input)
                    {
                        item7.NickName = item7.Name;
                    }
                    foreach (IGH_Param item8 in bmpConcatenateGhcOB.Params.Output)
                    {
                        item8.NickName = item8.Name;
                    }
                }
                base.ExpireSolution(true);
                this.concateExist.Add(bmpConcatenateGhcOB);
            }
            // The ew edge-gradient component sits 500 left and 24 down, the same height as sn so
            // the two line up on the canvas.
            if (this.ewExist.Count > 0)
            {
                if (base.OnPingDocument().FindObject<BmpEdgeGradientGhcOB>(this.ewExist[0].InstanceGuid, false) == null)
                {
                    // The type lookup shares BmpEdgeGradientGhcOB with sn; each is matched by its
                    // own InstanceGuid, so removing one does not restore the other.
                    this.ewExist[0].Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 500f, base.Params.Input[0].Attributes.Pivot.Y + 24f);
                    base.OnPingDocument().AddObject(this.ewExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        this.ewExist[0].NickName = this.ewExist[0].Name;
                        foreach (IGH_Param item9 in this.ewExist[0].Params.Input)
                        {
                            item9.NickName = item9.Name;
                        }
                        foreach (IGH_Param item10 in this.ewExist[0].Params.Output)
                        {
                            item10.NickName = item10.Name;
                        }
                    }
                    base.ExpireSolution(true);
                }
            }
            // Creates the second edge-gradient instance, independent of the one in snExist.
            if (this.ewExist.Count == 0)
            {
                BmpEdgeGradientGhcOB bmpEdgeGradientGhcOB2 = new BmpEdgeGradientGhcOB();
                bmpEdgeGradientGhcOB2.Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 500f, base.Params.Input[0].Attributes.Pivot.Y + 24f);
                base.OnPingDocument().AddObject(bmpEdgeGradientGhcOB2, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    bmpEdgeGradientGhcOB2.NickName = bmpEdgeGradientGhcOB2.Name;
                    foreach (IGH_Param item11 in bmpEdgeGradientGhcOB2.Params.Input)
                    {
                        item11.NickName = item11.Name;
                    }
                    foreach (IGH_Param item12 in bmpEdgeGradientGhcOB2.Params.Output)
                    {
                        item12.NickName = item12.Name;
                    }
                }
                base.ExpireSolution(true);
                this.ewExist.Add(bmpEdgeGradientGhcOB2);
            }
            // Colour-invert component: 800 left and 50 down from input 0.
            if (this.invertExist.Count > 0)
            {
                if (base.OnPingDocument().FindObject<BmpColourInvertGhc>(this.invertExist[0].InstanceGuid, false) == null)
                {
                    // Restored at the same offset used when it is first created.
                    this.invertExist[0].Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 800f, base.Params.Input[0].Attributes.Pivot.Y + 50f);
                    base.OnPingDocument().AddObject(this.invertExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        this.invertExist[0].NickName = this.invertExist[0].Name;
                        foreach (IGH_Param item13 in this.invertExist[0].Params.Input)
                        {
                            item13.NickName = item13.Name;
                        }
                        foreach (IGH_Param item14 in this.invertExist[0].Params.Output)
                        {
                            item14.NickName = item14.Name;
                        }
                    }
                    base.ExpireSolution(true);
                }
            }
            // Creates the colour-invert component; both the ew edge-gradient and the resize
            // component will later take its output.
            if (this.invertExist.Count == 0)
            {
                BmpColourInvertGhc bmpColourInvertGhc = new BmpColourInvertGhc();
                bmpColourInvertGhc.Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 800f, base.Params.Input[0].Attributes.Pivot.Y + 50f);
                base.OnPingDocument().AddObject(bmpColourInvertGhc, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    bmpColourInvertGhc.NickName = bmpColourInvertGhc.Name;
                    foreach (IGH_Param item15 in bmpColourInvertGhc.Params.Input)
                    {
                        item15.NickName = item15.Name;
                    }
                    foreach (IGH_Param item16 in bmpColourInvertGhc.Params.Output)
                    {
                        item16.NickName = item16.Name;
                    }
                }
                base.ExpireSolution(true);
                this.invertExist.Add(bmpColourInvertGhc);
            }
            // Enhance component: 920 left and 10 down from input 0.
            if (this.enhanceExist.Count > 0)
            {
                if (base.OnPingDocument().FindObject<BmpBWEnhanceGhc>(this.enhanceExist[0].InstanceGuid, false) == null)
                {
                    this.enhanceExist[0].Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 920f, base.Params.Input[0].Attributes.Pivot.Y + 10f);
                    base.OnPingDocument().AddObject(this.enhanceExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        this.enhanceExist[0].NickName = this.enhanceExist[0].Name;
                        foreach (IGH_Param item17 in this.enhanceExist[0].Params.Input)
                        {
                            item17.NickName = item17.Name;
                        }
                        foreach (IGH_Param item18 in this.enhanceExist[0].Params.Output)
                        {
                            item18.NickName = item18.Name;
                        }
                    }
                    base.ExpireSolution(true);
                }
            }
            // Creates the enhance component, wired later between background clean and invert.
            if (this.enhanceExist.Count == 0)
            {
                BmpBWEnhanceGhc bmpBWEnhanceGhc = new BmpBWEnhanceGhc();
                bmpBWEnhanceGhc.Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 920f, base.Params.Input[0].Attributes.Pivot.Y + 10f);
                base.OnPingDocument().AddObject(bmpBWEnhanceGhc, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    bmpBWEnhanceGhc.NickName = bmpBWEnhanceGhc.Name;
                    foreach (IGH_Param item19 in bmpBWEnhanceGhc.Params.Input)
                    {
                        item19.NickName = item19.Name;
                    }
                    foreach (IGH_Param item20 in bmpBWEnhanceGhc.Params.Output)
                    {
                        item20.NickName = item20.Name;
                    }
                }
                base.ExpireSolution(true);
                this.enhanceExist.Add(bmpBWEnhanceGhc);
            }
            // Background-clean component: 1060 left and 125 up from input 0.
            if (this.bgCleanExist.Count > 0)
            {
                if (base.OnPingDocument().FindObject<BmpBackgroundCleanGhcOB>(this.bgCleanExist[0].InstanceGuid, false) == null)
                {
                    this.bgCleanExist[0].Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 1060f, base.Params.Input[0].Attributes.Pivot.Y - 125f);
                    base.OnPingDocument().AddObject(this.bgCleanExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        this.bgCleanExist[0].NickName = this.bgCleanExist[0].Name;
                        foreach (IGH_Param item21 in this.bgCleanExist[0].Params.Input)
                        {
                            item21.NickName = item21.Name;
                        }
                        foreach (IGH_Param item22 in this.bgCleanExist[0].Params.Output)
                        {
                            item22.NickName = item22.Name;
                        }
                    }
                    base.ExpireSolution(true);
                }
            }
            // Creates the background-clean component, wired later between the reader and enhance.
            if (this.bgCleanExist.Count == 0)
            {
                BmpBackgroundCleanGhcOB bmpBackgroundCleanGhcOB = new BmpBackgroundCleanGhcOB();
                bmpBackgroundCleanGhcOB.Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 1060f, base.Params.Input[0].Attributes.Pivot.Y - 125f);
                base.OnPingDocument().AddObject(bmpBackgroundCleanGhcOB, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    bmpBackgroundCleanGhcOB.NickName = bmpBackgroundCleanGhcOB.Name;
                    foreach (IGH_Param item23 in bmpBackgroundCleanGhcOB.Params.Input)
                    {
                        item23.NickName = item23.Name;
                    }
                    foreach (IGH_Param item24 in bmpBackgroundCleanGhcOB.Params.Output)
                    {
                        item24.NickName = item24.Name;
                    }
                }
                base.ExpireSolution(true);
                this.bgCleanExist.Add(bmpBackgroundCleanGhcOB);
            }
            // Bitmap reader: 1210 left and 200 up, the leftmost and highest of the nine, as the
            // start of the chain.
            if (this.loadExist.Count > 0)
            {
                if (base.OnPingDocument().FindObject<BmpReadGhc>(this.loadExist[0].InstanceGuid, false) == null)
                {
                    this.loadExist[0].Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 1210f, base.Params.Input[0].Attributes.Pivot.Y - 200f);
                    base.OnPingDocument().AddObject(this.loadExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        this.loadExist[0].NickName = this.loadExist[0].Name;
                        foreach (IGH_Param item25 in this.loadExist[0].Params.Input)
                        {
                            item25.NickName = item25.Name;
                        }
                        foreach (IGH_Param item26 in this.loadExist[0].Params.Output)
                        {
                            item26.NickName = item26.Name;
                        }
                    }
                    base.ExpireSolution(true);
                }
            }
            // Creates the reader; nothing is wired into its inputs.
            if (this.loadExist.Count == 0)
            {
                BmpReadGhc bmpReadGhc = new BmpReadGhc();
                bmpReadGhc.Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 1210f, base.Params.Input[0].Attributes.Pivot.Y - 200f);
                base.OnPingDocument().AddObject(bmpReadGhc, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    bmpReadGhc.NickName = bmpReadGhc.Name;
                    foreach (IGH_Param item27 in bmpReadGhc.Params.Input)
                    {
                        item27.NickName = item27.Name;
                    }
                    foreach (IGH_Param item28 in bmpReadGhc.Params.Output)
                    {
                        item28.NickName = item28.Name;
                    }
                }
                base.ExpireSolution(true);
                this.loadExist.Add(bmpReadGhc);
            }
            // Resize component: 550 left and 200 down, below the main chain, as the start of the
            // preview branch.
            if (this.resizeExist.Count > 0)
            {
                if (base.OnPingDocument().FindObject<BmpResizeGhcOB>(this.resizeExist[0].InstanceGuid, false) == null)
                {
                    this.resizeExist[0].Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 550f, base.Params.Input[0].Attributes.Pivot.Y + 200f);
                    base.OnPingDocument().AddObject(this.resizeExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        this.resizeExist[0].NickName = this.resizeExist[0].Name;
                        foreach (IGH_Param item29 in this.resizeExist[0].Params.Input)
                        {
                            item29.NickName = item29.Name;
                        }
                        foreach (IGH_Param item30 in this.resizeExist[0].Params.Output)
                        {
                            item30.NickName = item30.Name;
                        }
                    }
                    base.ExpireSolution(true);
                }
            }
            // Creates the resize component, later fed from the invert output.
            if (this.resizeExist.Count == 0)
            {
                BmpResizeGhcOB bmpResizeGhcOB = new BmpResizeGhcOB();
                bmpResizeGhcOB.Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 550f, base.Params.Input[0].Attributes.Pivot.Y + 200f);
                base.OnPingDocument().AddObject(bmpResizeGhcOB, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    bmpResizeGhcOB.NickName = bmpResizeGhcOB.Name;
                    foreach (IGH_Param item31 in bmpResizeGhcOB.Params.Input)
                    {
                        item31.NickName = item31.Name;
                    }
                    foreach (IGH_Param item32 in bmpResizeGhcOB.Params.Output)
                    {
                        item32.NickName = item32.Name;
                    }
                }
                base.ExpireSolution(true);
                this.resizeExist.Add(bmpResizeGhcOB);
            }
            // Display component: 420 left and 217 down, to the right of resize.
            if (this.disExist.Count > 0)
            {
                if (base.OnPingDocument().FindObject<DisplayBitmapGhcOBB>(this.disExist[0].InstanceGuid, false) == null)
                {
                    this.disExist[0].Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 420f, base.Params.Input[0].Attributes.Pivot.Y + 217f);
                    base.OnPingDocument().AddObject(this.disExist[0], false, int.MaxValue);
                    if (CentralSettings.CanvasFullNames)
                    {
                        this.disExist[0].NickName = this.disExist[0].Name;
                        foreach (IGH_Param item33 in this.disExist[0].Params.Input)
                        {
                            item33.NickName = item33.Name;
                        }
                        foreach (IGH_Param item34 in this.disExist[0].Params.Output)
                        {
                            item34.NickName = item34.Name;
                        }
                    }
                    base.ExpireSolution(true);
                }
            }
            // Creates the display component, the end of the preview branch.
            if (this.disExist.Count == 0)
            {
                DisplayBitmapGhcOBB displayBitmapGhcOBB = new DisplayBitmapGhcOBB();
                displayBitmapGhcOBB.Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 420f, base.Params.Input[0].Attributes.Pivot.Y + 217f);
                base.OnPingDocument().AddObject(displayBitmapGhcOBB, false, int.MaxValue);
                if (CentralSettings.CanvasFullNames)
                {
                    displayBitmapGhcOBB.NickName = displayBitmapGhcOBB.Name;
                    foreach (IGH_Param item35 in displayBitmapGhcOBB.Params.Input)
                    {
                        item35.NickName = item35.Name;
                    }
                    foreach (IGH_Param item36 in displayBitmapGhcOBB.Params.Output)
                    {
                        item36.NickName = item36.Name;
                    }
                }
                base.ExpireSolution(true);
                this.disExist.Add(displayBitmapGhcOBB);
            }
            // Wiring runs downstream to upstream: this component's bitmap input takes the sn
            // edge-gradient output. All the links here use input 0 and output 0 of each helper.
            base.Params.Input[1].AddSource(this.snExist[0].Params.Output[0]);
            // The main chain is: reader, background clean, enhance, invert, ew edge gradient,
            // concatenate, sn edge gradient, this component.
            this.snExist[0].Params.Input[0].AddSource(this.concateExist[0].Params.Output[0]);
            this.concateExist[0].Params.Input[0].AddSource(this.ewExist[0].Params.Output[0]);
            this.ewExist[0].Params.Input[0].AddSource(this.invertExist[0].Params.Output[0]);
            this.invertExist[0].Params.Input[0].AddSource(this.enhanceExist[0].Params.Output[0]);
            this.enhanceExist[0].Params.Input[0].AddSource(this.bgCleanExist[0].Params.Output[0]);
            this.bgCleanExist[0].Params.Input[0].AddSource(this.loadExist[0].Params.Output[0]);
            // Second consumer of the invert output: the resize component, which starts a branch
            // that ends at the display component rather than at this component.
            this.resizeExist[0].Params.Input[0].AddSource(this.invertExist[0].Params.Output[0]);
            this.disExist[0].Params.Input[0].AddSource(this.resizeExist[0].Params.Output[0]);
            // A final expire solves this component with the new wiring in place.
            base.ExpireSolution(true);
      }

      /// <summary>
      /// Adds one item to the component's right-click menu. Clicking it places the helper chain and
      /// fills any unconnected inputs among 0, 2, 3 and 4 with matching canvas objects. Input 1 is
      /// left out because Set already wires it.
      /// </summary>
      protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
      {
            ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem.Text = "自动展开电池";
            // The handler checks the document again at click time, so a component outside a
            // document does nothing.
            toolStripMenuItem.Click += delegate
            {
                GH_Document gH_Document = base.OnPingDocument();
                if (gH_Document != null)
                {
                    // Set runs first, so the helper chain and the bitmap input wiring exist before
                    // the other inputs are filled.
                    this.Set();
                    // Only an input with no wire gets a new source, so existing user connections
                    // are never replaced.
                    if (base.Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param iGH_Param = base.Params.Input[0];
                        Param_Brep param_Brep = new Param_Brep();
                        param_Brep.Name = iGH_Param.Name;
                        param_Brep.NickName = iGH_Param.NickName;
                        param_Brep.CreateAttributes();
                        // The brep parameter goes 75 units left of input 0, at the same height.
                        param_Brep.Attributes.Pivot = new PointF(iGH_Param.Attributes.Pivot.X - 75f, iGH_Param.Attributes.Pivot.Y + 0f);
                        gH_Document.AddObject(param_Brep, false, int.MaxValue);
                        // Wiring the new parameter gives input 0 a source, so a second click sees
                        // SourceCount 1 and skips this block.
                        iGH_Param.AddSource(param_Brep);
                        // The full-name swap runs after the parameter is named and wired, so the
                        // nickname becomes the input's full name when that canvas setting is on.
                        if (CentralSettings.CanvasFullNames)
                        {
                            param_Brep.NickName = param_Brep.Name;
                        }
                    }
                    // Input 2, the pixel density, gets a panel 140 left and 19 up.
                    if (base.Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param iGH_Param2 = base.Params.Input[2];
                        GH_Panel gH_Panel = new GH_Panel();
                        gH_Panel.CreateAttributes();
                        gH_Panel.Attributes.Pivot = new PointF(iGH_Param2.Attributes.Pivot.X - 140f, iGH_Param2.Attributes.Pivot.Y - 19f);
                        // A fixed 55 by 20 bound keeps the panel to a single short line.
                        gH_Panel.Attributes.Bounds = new RectangleF(0f, 0f, 55f, 20f);
                        gH_Panel.Name = iGH_Param2.Name;
                        gH_Panel.NickName = iGH_Param2.Name;
                        // Turning off path drawing hides the branch header, so the panel shows
                        // only the number.
                        gH_Panel.Properties.DrawPaths = false;
                        // The input was registered with AddNumberParameter, so the cast to a
                        // number persistent param matches its type.
                        GH_PersistentParam<GH_Number> gH_PersistentParam = iGH_Param2 as GH_PersistentParam<GH_Number>;
                        // The panel starts with the first item of the first branch of the
                        // persisted data, which is 1.2 unless the user changed it. The wired panel
                        // then feeds the same value the component used before.
                        gH_Panel.SetUserText(gH_PersistentParam.PersistentData.Branches[0][0].Value.ToString());
                        gH_Document.AddObject(gH_Panel, false, int.MaxValue);
                        iGH_Param2.AddSource(gH_Panel);
                    }
                    // Input 3, the sampling multiple, gets a panel 95 left and 19 up, seeded with
                    // its persisted integer, which is 2 by default.
                    if (base.Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param iGH_Param3 = base.Params.Input[3];
                        GH_Panel gH_Panel2 = new GH_Panel();
                        gH_Panel2.CreateAttributes();
                        gH_Panel2.Attributes.Pivot = new PointF(iGH_Param3.Attributes.Pivot.X - 95f, iGH_Param3.Attributes.Pivot.Y - 19f);
                        gH_Panel2.Attributes.Bounds = new RectangleF(0f, 0f, 55f, 20f);
                        gH_Panel2.Name = iGH_Param3.Name;
                        gH_Panel2.NickName = iGH_Param3.Name;
                        gH_Panel2.Properties.DrawPaths = false;
                        GH_PersistentParam<GH_Integer> gH_PersistentParam2 = iGH_Param3 as GH_PersistentParam<GH_Integer>;
                        // The integer is written as text; the panel's text is then read back as
                        // the input value.
                        gH_Panel2.SetUserText(gH_PersistentParam2.PersistentData.Branches[0][0].Value.ToString());
                        gH_Document.AddObject(gH_Panel2, false, int.MaxValue);
                        iGH_Param3.AddSource(gH_Panel2);
                    }
                    // Input 4, the run flag, gets a boolean toggle 140 left and 11 up instead of a
                    // panel.
                    if (base.Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param iGH_Param4 = base.Params.Input[4];
                        GH_BooleanToggle gH_BooleanToggle = new GH_BooleanToggle();
                        gH_BooleanToggle.CreateAttributes();
                        gH_BooleanToggle.Attributes.Pivot = new PointF(iGH_Param4.Attributes.Pivot.X - 140f, iGH_Param4.Attributes.Pivot.Y - 11f);
                        gH_BooleanToggle.Name = iGH_Param4.Name;
                        gH_BooleanToggle.NickName = iGH_Param4.Name;
                        GH_PersistentParam<GH_Boolean> gH_PersistentParam3 = iGH_Param4 as GH_PersistentParam<GH_Boolean>;
                        // The toggle starts at the persisted boolean, true by default, so wiring
                        // it does not change whether the component runs.
                        gH_BooleanToggle.Value = gH_PersistentParam3.PersistentData.Branches[0][0].Value;
                        gH_Document.AddObject(gH_BooleanToggle, false, int.MaxValue);
                        iGH_Param4.AddSource(gH_BooleanToggle);
                    }
                    // One last expire solves the component with all new sources in place.
                    this.ExpireSolution(true);
                }
            };
            // The item is added after the base menu items that Grasshopper builds.
            menu.Items.Add(toolStripMenuItem);
      }

      /// <summary>
      /// Registers five inputs in the fixed order 0 to 4. Set and the menu handler index
      /// Params.Input by position, so reordering these breaks both.
      /// </summary>
      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
            // Input 0 takes a whole brep, but SolveInstance only uses its first face.
            pManager.AddBrepParameter("曲面", "S", "Referring surface", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B*", "Bitmap", GH_ParamAccess.item);
            // Defaults to 1.2 pixels per unit; the panel made by the menu item copies this value.
            pManager.AddNumberParameter("像素密度", "PU", "In pixels pre unit (mm)", GH_ParamAccess.item, 1.2);
            // Defaults to 2; SolveInstance raises any value below 1 to 1.
            pManager.AddIntegerParameter("采样倍数", "Mu", "PU multiple", GH_ParamAccess.item, 2);
            // Defaults to true, so the component runs unless the user turns it off.
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            ((GH_ParamManager)pManager)[1].Optional = true;
      }

      /// <summary>
      /// Six outputs: four pass-through values (the brep, the bitmap, the density and the
      /// multiple), then two size lists filled only when a bitmap was processed.
      /// </summary>
      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
            pManager.AddBrepParameter("曲面", "S", "Referring brep face", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("像素密度", "PU", "In pixels pre unit (mm)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("采样倍数", "Mu", "PU multiple", GH_ParamAccess.item);
            // Outputs 4 and 5 are lists so they can be empty when nothing ran. When a bitmap is
            // processed, each holds two values.
            pManager.AddNumberParameter("曲面尺寸", "SS", "The size of input BrepFace in unit (mm)", GH_ParamAccess.list);
            pManager.AddNumberParameter("位图尺寸", "BS", "The size of output bitmap in pixel", GH_ParamAccess.list);
            ((IGH_PreviewObject)((GH_ParamManager)pManager)[0]).Hidden = true;
      }

      /// <summary>
      /// Reads the inputs and, if the run flag is true and a bitmap is present, replaces the bitmap
      /// with the ClampBySurface result; otherwise outputs carry the inputs unchanged. A failed
      /// read of inputs 0, 2, 3 or 4 returns early with no outputs set. The bitmap read may fail
      /// and leaves image null.
      /// </summary>
      protected override void SolveInstance(IGH_DataAccess DA)
      {
            // The brep local starts as an empty Brep; it is only used after GetData has put the
            // input into it.
            Brep brep = new Brep();
            Bitmap image = null;
            double value = double.NaN;
            int value2 = 1;
            bool flag = false;
            // Input 0 is required; with no brep nothing is output for this iteration.
            if (!DA.GetData(0, ref brep))
            {
                return;
            }
            // The bitmap input is optional, so its result is not checked; on failure image stays
            // null and the clamp step is skipped.
            DA.GetData(1, ref image);
            if (!DA.GetData(2, ref value))
            {
                return;
            }
            if (!DA.GetData(3, ref value2))
            {
                return;
            }
            // Clamping keeps the multiple at least 1: an input of 0 or -3 becomes 1, 4 stays 4.
            // This clamped value is what output 3 shows.
            value2 = Math.Max(1, value2);
            if (!DA.GetData(4, ref flag))
            {
                return;
            }
            List<double> list = new List<double>();
            List<int> list2 = new List<int>();
            // Both conditions are needed: with the flag false, or no bitmap, the size lists stay
            // empty and the input bitmap, or null, goes out as is.
            if (flag && image != null)
            {
                DM_Bitmap dM_Bitmap = new DM_Bitmap();
                // Only brep.Faces[0] is passed, so for a multi-face brep the other faces are
                // ignored. The call returns the new bitmap, which replaces image, and four sizes
                // through out arguments.
                image = dM_Bitmap.ClampBySurface(brep.Faces[0], image, value, value2, out var SwRangedPU, out var SHRangedPU, out var BwRangedPU, out var BHRangedPU);
                // The two double out values go to the surface-size list in call order, the two
                // integer ones to the bitmap-size list.
                list.Add(SwRangedPU);
                list.Add(SHRangedPU);
                list2.Add(BwRangedPU);
                list2.Add(BHRangedPU);
            }
            // Outputs are set after the branch, so the passed-through values reach the outputs
            // whether or not the clamp ran.
            DA.SetData(0, brep);
            // Carries the clamped bitmap after a run, otherwise the input bitmap or null.
            DA.SetData(1, image);
            DA.SetData(2, value);
            DA.SetData(3, value2);
            // Empty lists are written when the clamp did not run, so the size outputs are empty
            // rather than holding stale values.
            DA.SetDataList(4, list);
            DA.SetDataList(5, list2);
      }

      /// <summary>
      /// Returning null leaves the component without an icon bitmap.
      /// </summary>
      protected override Bitmap Icon => null;

      /// <summary>
      /// This fixed GUID is how saved Grasshopper files find the component, so changing it stops
      /// existing definitions from loading it.
      /// </summary>
      public override Guid ComponentGuid => new Guid("62D33BB1-808E-4846-9BC4-2C3C2699E432");
    }
}
