/*
 * Builds a Grasshopper component that takes a surface and a bitmap, fits the bitmap to the
 * surface's first face and can blur it several times with a Gaussian kernel. It then outputs the
 * bitmap together with the face and pixel sizes. A context-menu item calls Set, which places five
 * helper components to the left of the component and chains them into the bitmap input: read,
 * invert, edge gradient, concatenate, and a second edge gradient. The same menu item then attaches
 * a surface parameter, panels and toggles to any other unconnected inputs. The five cached helper
 * lists are shared state between Set calls, so helpers deleted from the canvas are re-added rather
 * than recreated.
 */
using System;
using System.Collections.Generic;
using Accord.Imaging;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using RENRITIA;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Marked obsolete and hidden from the toolbar through Exposure. The class still registers nine
    /// inputs and seven outputs, and SolveInstance reads and writes them by fixed index.
    /// </summary>
    [Obsolete]
    /// <summary>
    /// 图片曲面浮雕效果的灰阶和AI识能力
    /// </summary>
    public class BmpSrfReliefMapGhc : GH_Component
    {
        /// <summary>
        /// Holds at most one edge gradient instance, the one Set wires directly into bitmap input
        /// 1. Set only ever reads index 0 and adds an item only when the list is empty.
        /// </summary>
        List<BmpEdgeGradientGhcOB> snExist = new List<BmpEdgeGradientGhcOB>();
        /// <summary>
        /// Holds the second edge gradient instance, which Set wires between the invert helper and
        /// the concatenate helper. It follows the same at-most-one rule as snExist.
        /// </summary>
        List<BmpEdgeGradientGhcOB> ewExist = new List<BmpEdgeGradientGhcOB>();
        /// <summary>
        /// Holds the concatenate helper that sits between the two edge gradient instances in the
        /// chain.
        /// </summary>
        List<BmpConcatenateGhcOB> concateExist = new List<BmpConcatenateGhcOB>();
        /// <summary>
        /// Holds the invert helper, which is fed by the read helper and feeds the ewExist edge
        /// gradient.
        /// </summary>
        List<BmpColourInvertGhc> invertExist = new List<BmpColourInvertGhc>();
        /// <summary>
        /// Holds the read helper at the head of the chain. Its first output ends up, through four
        /// other components, at bitmap input 1.
        /// </summary>
        List<BmpReadGhc> loadExist = new List<BmpReadGhc>();
        /// <summary>
        /// Registers the display name, nickname, description, category "RENRITIA" and a subcategory
        /// under which the component would appear.
        /// </summary>
        public BmpSrfReliefMapGhc()
          : base("位图曲面浮雕映射", "BmpSrfRelMap",
              "Mapping bitmap to surface",
              "RENRITIA", "位图")
        {
        }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar. It can still run in documents that
        /// already contain it.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Makes sure each of the five helpers is on the canvas, then connects them in a fixed
        /// chain. For each helper, a cached instance that the document no longer contains is added
        /// again at its slot. An empty cache gets a new instance that is added and then cached.
        /// Every position is an offset from the pivot of input 0, so the component must already
        /// have attributes on a canvas. The method uses the document without a null check, so
        /// callers must check it first, as the menu handler does.
        /// </summary>
        void Set()
        {
            BmpSrfReliefMapGhc ghc = this;
            // The document that this component belongs to. It is used both to look up cached
            // helpers and to add them.
            GH_Document doc = ghc.OnPingDocument();
            // The helper was created earlier. If it was removed from the canvas, its GUID is no
            // longer found, and the same object is placed again 200 px left and 20 px below input
            // 0.
            if (ghc.snExist.Count > 0)
            {
                if (doc.FindObject<BmpEdgeGradientGhcOB>(ghc.snExist[0].InstanceGuid, false) == null)
                {
                    ghc.snExist[0].Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 200f, base.Params.Input[0].Attributes.Pivot.Y + 20f);
                    doc.AddObject(ghc.snExist[0], false, int.MaxValue);
                    // When the canvas shows full names, nicknames are copied from names on the
                    // component and on each of its parameters, so the added helper matches the
                    // rest of the canvas.
                    if (Grasshopper.CentralSettings.CanvasFullNames == true)
                    {
                        ghc.snExist[0].NickName = ghc.snExist[0].Name;
                        foreach (IGH_Param para in ghc.snExist[0].Params.Input)
                        {
                            para.NickName = para.Name;
                        }
                        foreach (IGH_Param para in ghc.snExist[0].Params.Output)
                        {
                            para.NickName = para.Name;
                        }
                    }
                    // Each re-add or creation expires this component. Set expires it once more
                    // after wiring at the end.
                    ghc.ExpireSolution(true);
                }

            }
            // This branch runs only on the first call, when nothing is cached yet. The block above
            // never empties the list, so at most one of the two blocks acts per helper.
            if (ghc.snExist.Count == 0)
            {
                BmpEdgeGradientGhcOB edgeAD = new BmpEdgeGradientGhcOB();
                edgeAD.Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 200f, base.Params.Input[0].Attributes.Pivot.Y + 20f);
                doc.AddObject(edgeAD, false, int.MaxValue);
                if (Grasshopper.CentralSettings.CanvasFullNames == true)
                {
                    edgeAD.NickName = edgeAD.Name;
                    foreach (IGH_Param para in edgeAD.Params.Input)
                    {
                        para.NickName = para.Name;
                    }
                    foreach (IGH_Param para in edgeAD.Params.Output)
                    {
                        para.NickName = para.Name;
                    }
                }
                ghc.ExpireSolution(true);

                // The new instance is cached only after it has been added, so later calls see
                // Count > 0 and take the re-add path instead.
                ghc.snExist.Add(edgeAD);
            }
            // Same re-add check for the concatenate helper, whose slot is 340 px left of input 0
            // and 30 px above it.
            if (ghc.concateExist.Count > 0)
            {
                if (doc.FindObject<BmpConcatenateGhcOB>(ghc.concateExist[0].InstanceGuid, false) == null)
                {
                    ghc.concateExist[0].Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 340f, base.Params.Input[0].Attributes.Pivot.Y - 30f);
                    doc.AddObject(ghc.concateExist[0], false, int.MaxValue);
                    if (Grasshopper.CentralSettings.CanvasFullNames == true)
                    {
                        ghc.concateExist[0].NickName = ghc.concateExist[0].Name;
                        foreach (IGH_Param para in ghc.concateExist[0].Params.Input)
                        {
                            para.NickName = para.Name;
                        }
                        foreach (IGH_Param para in ghc.concateExist[0].Params.Output)
                        {
                            para.NickName = para.Name;
                        }
                    }
                    ghc.ExpireSolution(true);
                }

            }
            // First-time creation of the concatenate helper, at the same slot as the re-add path.
            if (ghc.concateExist.Count == 0)
            {
                BmpConcatenateGhcOB concat = new BmpConcatenateGhcOB();
                concat.Attributes.Pivot = new PointF(base.Params.Input[0].Attributes.Pivot.X - 340f, base.Params.Input[0].Attributes.Pivot.Y - 30f);
                doc.AddObject(concat, false, int.MaxValue);
                if (Grasshopper.CentralSettings.CanvasFullNames == true)
                {
                    concat.NickName = concat.Name;
                    foreach (IGH_Param para in concat.Params.Input)
                    {
                        para.NickName = para.Name;
                    }
                    foreach (IGH_Param para in concat.Params.Output)
                    {
                        para.NickName = para.Name;
                    }
                }
                ghc.ExpireSolution(true);

                ghc.concateExist.Add(concat);
            }
            // Re-add check for the second edge gradient. Its slot is 500 px left and 20 px below,
            // level with the first edge gradient at 200 px.
            if (ghc.ewExist.Count > 0)
            {
                if (doc.FindObject<BmpEdgeGradientGhcOB>(ghc.ewExist[0].InstanceGuid, false) == null)
                {
                    ghc.ewExist[0].Attributes.Pivot = new PointF(ghc.Params.Input[0].Attributes.Pivot.X - 500f, ghc.Params.Input[0].Attributes.Pivot.Y + 20f);
                    doc.AddObject(ghc.ewExist[0], false, int.MaxValue);
                    if (Grasshopper.CentralSettings.CanvasFullNames == true)
                    {
                        ghc.ewExist[0].NickName = ghc.ewExist[0].Name;
                        foreach (IGH_Param para in ghc.ewExist[0].Params.Input)
                        {
                            para.NickName = para.Name;
                        }
                        foreach (IGH_Param para in ghc.ewExist[0].Params.Output)
                        {
                            para.NickName = para.Name;
                        }
                    }
                    ghc.ExpireSolution(true);
                }

            }
            // First-time creation of the ewExist edge gradient.
            if (ghc.ewExist.Count == 0)
            {
                BmpEdgeGradientGhcOB edgeWE = new BmpEdgeGradientGhcOB();
                edgeWE.Attributes.Pivot = new PointF(ghc.Params.Input[0].Attributes.Pivot.X - 500f, ghc.Params.Input[0].Attributes.Pivot.Y + 20f);
                doc.AddObject(edgeWE, false, int.MaxValue);
                if (Grasshopper.CentralSettings.CanvasFullNames == true)
                {
                    edgeWE.NickName = edgeWE.Name;
                    foreach (IGH_Param para in edgeWE.Params.Input)
                    {
                        para.NickName = para.Name;
                    }
                    foreach (IGH_Param para in edgeWE.Params.Output)
                    {
                        para.NickName = para.Name;
                    }
                }
                ghc.ExpireSolution(true);

                ghc.ewExist.Add(edgeWE);
            }

            // Re-add check for the invert helper, at 650 px left and 16 px above input 0.
            if (ghc.invertExist.Count > 0)
            {
                if (doc.FindObject<BmpColourInvertGhc>(ghc.invertExist[0].InstanceGuid, false) == null)
                {
                    ghc.invertExist[0].Attributes.Pivot = new PointF(ghc.Params.Input[0].Attributes.Pivot.X - 650f, ghc.Params.Input[0].Attributes.Pivot.Y - 16f);
                    doc.AddObject(ghc.invertExist[0], false, int.MaxValue);
                    if (Grasshopper.CentralSettings.CanvasFullNames == true)
                    {
                        ghc.invertExist[0].NickName = ghc.invertExist[0].Name;
                        foreach (IGH_Param para in ghc.invertExist[0].Params.Input)
                        {
                            para.NickName = para.Name;
                        }
                        foreach (IGH_Param para in ghc.invertExist[0].Params.Output)
                        {
                            para.NickName = para.Name;
                        }
                    }
                    ghc.ExpireSolution(true);
                }


            }
            // First-time creation of the invert helper. Here the instance is cached directly after
            // the expire call.
            if (ghc.invertExist.Count == 0)
            {
                BmpColourInvertGhc invert = new BmpColourInvertGhc();
                invert.Attributes.Pivot = new PointF(ghc.Params.Input[0].Attributes.Pivot.X - 650f, ghc.Params.Input[0].Attributes.Pivot.Y - 16f);
                doc.AddObject(invert, false, int.MaxValue);
                if (Grasshopper.CentralSettings.CanvasFullNames == true)
                {
                    invert.NickName = invert.Name;
                    foreach (IGH_Param para in invert.Params.Input)
                    {
                        para.NickName = para.Name;
                    }
                    foreach (IGH_Param para in invert.Params.Output)
                    {
                        para.NickName = para.Name;
                    }
                }
                ghc.ExpireSolution(true);
                ghc.invertExist.Add(invert);
            }
            // Re-add check for the read helper, the leftmost slot at 800 px left and 39 px above.
            if (ghc.loadExist.Count > 0)
            {
                if (doc.FindObject<BmpReadGhc>(ghc.loadExist[0].InstanceGuid, false) == null)
                {
                    ghc.loadExist[0].Attributes.Pivot = new PointF(ghc.Params.Input[0].Attributes.Pivot.X - 800f, ghc.Params.Input[0].Attributes.Pivot.Y - 39f);
                    doc.AddObject(ghc.loadExist[0], false, int.MaxValue);
                    if (Grasshopper.CentralSettings.CanvasFullNames == true)
                    {
                        ghc.loadExist[0].NickName = ghc.loadExist[0].Name;
                        foreach (IGH_Param para in ghc.loadExist[0].Params.Input)
                        {
                            para.NickName = para.Name;
                        }
                        foreach (IGH_Param para in ghc.loadExist[0].Params.Output)
                        {
                            para.NickName = para.Name;
                        }
                    }
                    ghc.ExpireSolution(true);
                }

            }
            // First-time creation of the read helper.
            if (ghc.loadExist.Count == 0)
            {
                BmpReadGhc aload = new BmpReadGhc();
                aload.Attributes.Pivot = new PointF(ghc.Params.Input[0].Attributes.Pivot.X - 800f, ghc.Params.Input[0].Attributes.Pivot.Y - 39f);
                doc.AddObject(aload, false, int.MaxValue);
                if (Grasshopper.CentralSettings.CanvasFullNames == true)
                {
                    aload.NickName = aload.Name;
                    foreach (IGH_Param para in aload.Params.Input)
                    {
                        para.NickName = para.Name;
                    }
                    foreach (IGH_Param para in aload.Params.Output)
                    {
                        para.NickName = para.Name;
                    }
                }
                ghc.ExpireSolution(true);
                ghc.loadExist.Add(aload);
            }
            // Wiring goes from the bitmap input back to the head of the chain. The data flows the
            // other way: read, invert, ewExist edge gradient, concatenate, snExist edge gradient,
            // bitmap input. Only index 0 of each list and the first input and output of each
            // helper are wired. Every list holds an item by now because each empty list was filled
            // above.
            ghc.Params.Input[1].AddSource(ghc.snExist[0].Params.Output[0]);
            ghc.snExist[0].Params.Input[0].AddSource(ghc.concateExist[0].Params.Output[0]);
            ghc.concateExist[0].Params.Input[0].AddSource(ghc.ewExist[0].Params.Output[0]);
            ghc.ewExist[0].Params.Input[0].AddSource(ghc.invertExist[0].Params.Output[0]);
            ghc.invertExist[0].Params.Input[0].AddSource(ghc.loadExist[0].Params.Output[0]);
            // A final expire makes the new connections take effect in a fresh solution.
            ghc.ExpireSolution(true);
        }
        /// <summary>
        /// Adds one context-menu entry. When clicked, it builds the helper chain and gives each
        /// unconnected input a source that carries its current value.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item1 = new ToolStripMenuItem();
            item1.Text = "自动展开电池";
            // The handler runs on every click. Sources are added only to inputs with a SourceCount
            // of 0, so inputs that are already wired keep their sources.
            item1.Click += delegate(object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();
                // Without a document there is no canvas to place objects on, so nothing happens.
                if (doc != null)
                {
                    // Set runs first, so bitmap input 1 is wired by the helper chain. Input 1
                    // therefore has no branch of its own below.
                    Set();

                    #region panel0 plane
                    // Input 0 gets a surface parameter named after it and placed 75 px to its
                    // left. The input itself is registered as a Brep parameter.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[0];
                        Param_Surface panel1 = new Param_Surface();
                        panel1.Name = param.Name;
                        panel1.NickName = param.NickName;
                        // Attributes have to exist before the pivot can be set.
                        panel1.CreateAttributes();
                        panel1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 75f, param.Attributes.Pivot.Y + 0f);
                        doc.AddObject(panel1, false, int.MaxValue);
                        // The source is connected after the object has been added to the document.
                        param.AddSource(panel1);
                        if (Grasshopper.CentralSettings.CanvasFullNames == true)
                        {
                            panel1.NickName = panel1.Name;
                        }
                    }
                    #endregion
                    #region panel2 plane
                    // Inputs 2 to 6 each get a panel 100 px left and 18 px above, at a fixed 55 by
                    // 20 size. Each panel is seeded with the input's own stored value.
                    if (Params.Input[2].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[2];
                        GH_Panel panel1 = new GH_Panel();

                        panel1.CreateAttributes();

                        panel1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100f, param.Attributes.Pivot.Y - 18.0f);
                        // Sets the panel to a fixed 55 by 20 size, so each panel has the same
                        // compact box regardless of its text.
                        panel1.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        panel1.Name = param.Name;
                        panel1.NickName = param.Name;
                        panel1.Properties.DrawPaths = false;
                        // The cast type must match the registered type of input 2, which is
                        // Number. Branches[0][0] exists because a default of 0.0 was registered,
                        // so the panel text would be "0".
                        GH_PersistentParam<GH_Number> silder = param as GH_PersistentParam<GH_Number>;
                        panel1.SetUserText(silder.PersistentData.Branches[0][0].Value.ToString());
                        doc.AddObject(panel1, false, int.MaxValue);
                        param.AddSource(panel1);
                    }
                    #endregion
                    #region panel3 plane
                    if (Params.Input[3].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[3];
                        GH_Panel panel1 = new GH_Panel();

                        panel1.CreateAttributes();
                        panel1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100f, param.Attributes.Pivot.Y - 18.0f);
                        panel1.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        panel1.Name = param.Name;
                        panel1.NickName = param.Name;
                        panel1.Properties.DrawPaths = false;
                        // Input 3 is an Integer parameter with a default of 2, so the panel starts
                        // with "2" unless the stored value was changed.
                        GH_PersistentParam<GH_Integer> silder = param as GH_PersistentParam<GH_Integer>;
                        panel1.SetUserText(silder.PersistentData.Branches[0][0].Value.ToString());
                        doc.AddObject(panel1, false, int.MaxValue);
                        param.AddSource(panel1);
                    }
                    #endregion
                    #region panel4 plane
                    if (Params.Input[4].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[4];
                        GH_Panel panel1 = new GH_Panel();
                        panel1.CreateAttributes();
                        panel1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100f, param.Attributes.Pivot.Y - 18.0f);
                        panel1.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        panel1.Name = param.Name;
                        panel1.NickName = param.Name;
                        panel1.Properties.DrawPaths = false;
                        // Input 4 is a Number parameter with a default of 1.2, the blur sigma.
                        GH_PersistentParam<GH_Number> silder = param as GH_PersistentParam<GH_Number>;
                        panel1.SetUserText(silder.PersistentData.Branches[0][0].Value.ToString());
                        doc.AddObject(panel1, false, int.MaxValue);
                        param.AddSource(panel1);
                    }
                    #endregion
                    #region panel5 plane
                    if (Params.Input[5].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[5];
                        GH_Panel panel1 = new GH_Panel();
                        panel1.CreateAttributes();
                        panel1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100f, param.Attributes.Pivot.Y - 18.0f);
                        panel1.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        panel1.Name = param.Name;
                        panel1.NickName = param.Name;
                        panel1.Properties.DrawPaths = false;
                        // Input 5 is an Integer parameter with a default of 6, the blur kernel
                        // size.
                        GH_PersistentParam<GH_Integer> silder = param as GH_PersistentParam<GH_Integer>;
                        panel1.SetUserText(silder.PersistentData.Branches[0][0].Value.ToString());
                        doc.AddObject(panel1, false, int.MaxValue);
                        param.AddSource(panel1);
                    }
                    #endregion
                    #region panel6 plane
                    if (Params.Input[6].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[6];
                        GH_Panel panel1 = new GH_Panel();
                        panel1.CreateAttributes();
                        panel1.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100f, param.Attributes.Pivot.Y - 18.0f);
                        panel1.Attributes.Bounds = new RectangleF(0, 0, 55, 20);
                        panel1.Name = param.Name;
                        panel1.NickName = param.Name;
                        panel1.Properties.DrawPaths = false;
                        // Input 6 is an Integer parameter with a default of 1, the number of blur
                        // passes.
                        GH_PersistentParam<GH_Integer> silder = param as GH_PersistentParam<GH_Integer>;
                        panel1.SetUserText(silder.PersistentData.Branches[0][0].Value.ToString());
                        doc.AddObject(panel1, false, int.MaxValue);
                        param.AddSource(panel1);
                    }
                    #endregion
                    #region bool7
                    // Inputs 7 and 8 get boolean toggles 140 px left and 11 px above, set to each
                    // input's stored value. That value is true by default for both.
                    if (Params.Input[7].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[7];
                        GH_BooleanToggle button3 = new GH_BooleanToggle();
                        button3.CreateAttributes();
                        button3.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140.0f, param.Attributes.Pivot.Y - 11.0f);
                        button3.Name = param.Name;
                        button3.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> p3 = param as GH_PersistentParam<GH_Boolean>;
                        // Copies the input's first stored boolean value, so switching to the
                        // toggle does not change the current result.
                        button3.Value = p3.PersistentData.Branches[0][0].Value;
                        doc.AddObject(button3, false, int.MaxValue);
                        param.AddSource(button3);
                    }
                    #endregion
                    #region bool8
                    // Same as above for the run switch on input 8.
                    if (Params.Input[8].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[8];
                        GH_BooleanToggle button3 = new GH_BooleanToggle();
                        button3.CreateAttributes();
                        button3.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140.0f, param.Attributes.Pivot.Y - 11.0f);
                        button3.Name = param.Name;
                        button3.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> p3 = param as GH_PersistentParam<GH_Boolean>;
                        button3.Value = p3.PersistentData.Branches[0][0].Value;
                        doc.AddObject(button3, false, int.MaxValue);
                        param.AddSource(button3);
                    }
                    #endregion
                    // Expires the component once after all sources are attached, so it solves
                    // again with the new inputs.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(item1);
        }

        /// <summary>
        /// The order sets the indices used by SolveInstance and by the menu handler. Inputs 2 to 8
        /// have defaults, which the menu handler reads through PersistentData.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面", "S", "Referring surface", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            // A density of 0 means SolveInstance derives it from the first face of the input.
            pManager.AddNumberParameter("结构密度", "N", "Number of isocurves pre unit. If input = 0, it will set automatically.", GH_ParamAccess.item, 0.0f);
            pManager.AddIntegerParameter("采样倍数", "Mu", "Image simple multiple", GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("卷积衰减", "Sig", "Kernal sigma (AI)", GH_ParamAccess.item, 1.2);
            pManager.AddIntegerParameter("卷积尺寸", "Siz", "Kernal size (AI)", GH_ParamAccess.item, 6);
            pManager.AddIntegerParameter("AI迭代数", "Iter", "Iteration (AI)", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("AI开", "AI", "True = Turn on AI", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
            // Only the bitmap is optional. SolveInstance returns early when any other input has no
            // data.
            pManager[1].Optional = true;
        }
        /// <summary>
        /// Output indices 0 to 6 are the ones SolveInstance writes: info, multiple, face sizes,
        /// bitmap sizes, the brep passed through, the bitmap and the density.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
      
            pManager.AddTextParameter("信息", "I", "message", GH_ParamAccess.item);
            pManager.AddIntegerParameter("采样倍数", "Mu", "Image simple multiple", GH_ParamAccess.item);
            pManager.AddNumberParameter("曲面尺寸", "SS", "The size of input BrepFace in unit", GH_ParamAccess.list);
            pManager.AddNumberParameter("位图尺寸", "BS", "The size of output bitmap in pixel", GH_ParamAccess.list);
            //输出
            pManager.AddBrepParameter("曲面", "S", "Referring brep face", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("结构密度", "N", "Number of isocurves pre unit.", GH_ParamAccess.item);
            // Hides the preview of the passed-through brep on output 4.
            pManager[4].Hidden = true;
        }
        /// <summary>
        /// Reads all inputs and fits the bitmap to the first face. It blurs the bitmap if asked,
        /// then writes every output, passing the inputs through when no bitmap is processed.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The starting values are placeholders, because every non-optional read returns early
            // on failure.
            Brep input1 = new Rhino.Geometry.Brep();
            Bitmap input2 = null;
            double input3 = double.NaN;
            int input4 = 1;
            double input5 = 0;
            int input6 = 0;
            int input7 = 0;
            bool input8 = false;
            bool input9 = false;
            if (!DA.GetData(0, ref input1)) { return; }
            // No return here: a missing bitmap leaves input2 null, and the component still outputs
            // sizes and values that are empty or passed through.
            DA.GetData(1, ref input2);
            if (!DA.GetData(2, ref input3)) { return; }
            if (!DA.GetData(3, ref input4)) { return; }
            // Sets the sampling multiple to at least 1, so an input of 0 or of -3 becomes 1.
            input4 = Math.Max(1, input4);
            if (!DA.GetData(4, ref input5)) { return; }
            if (!DA.GetData(5, ref input6)) { return; }
            if (!DA.GetData(6, ref input7)) { return; }
            if (!DA.GetData(7, ref input8)) { return; }
            if (!DA.GetData(8, ref input9)) { return; }
            List<double> output2 = new List<double>();
            List<int> output3 = new List<int>();
            string info = null;
            // This compares exactly with 0, so only an explicit zero, such as the registered
            // default, triggers the automatic density.
            if (input3 == 0)
            {
                input3 = new DM_Brep().InPixelPreUnitFloat(input1.Faces[0]);
            }
            // Processing needs the run switch on and a bitmap. Otherwise info stays null and the
            // size lists stay empty.
            if (input9 == true && input2 != null)
            {
                // Returns a new bitmap for the first face and reports the face size in units
                // through wid and hei and the pixel size through w and h. These fill outputs 2 and
                // 3 in that order.
                Bitmap src1 = new DM_Bitmap().ClampBySurface(input1.Faces[0], input2, input3, input4, out double wid, out double hei, out int w, out int h);
                output2.Add(wid);
                output2.Add(hei);
                output3.Add(w);
                output3.Add(h);
                // For a density of 2.5 and a multiple of 2, this gives "Number: 2.5", "Multiple:
                // 2" and "AI = OFF" on separate lines.
                info = "Number: " + input3 + "\r\nMultiple: " + input4 + "\r\nAI = OFF";
                if (input8 == true)
                {
                    info = "Number: " + input3 + "\r\nMultiple: " + input4 + "\r\nAI = ON" + "\r\nSigma: " + input5 + "\r\nSize: " + input6 + "\r\nI:" + input7;
                    // The blur uses sigma from input 4 and kernel size from input 5.
                    Accord.Imaging.Filters.GaussianBlur filter = new Accord.Imaging.Filters.GaussianBlur(input5, input6);
                    // Each pass blurs the already blurred bitmap again, so the effect grows with
                    // the count. A count of 0 or less leaves the bitmap unblurred even with AI on.
                    for (int i = 0; i < input7; i++)
                        filter.ApplyInPlace(src1);

                }
                // Outputs the processed bitmap in place of the input bitmap.
                input2 = src1;

            }

            // Info is null when processing was skipped.
            DA.SetData(0, info);
            DA.SetData(1, input4);
            DA.SetDataList(2, output2);
            DA.SetDataList(3, output3);
            DA.SetData(4, input1);
            // This is the processed bitmap, or the original input when processing was skipped,
            // which may be null.
            DA.SetData(5, input2);
            // Outputs either the density as given or the value derived from the face.
            DA.SetData(6, input3);

        }
        /// <summary>
        /// The toolbar and canvas icon comes from the project's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return (Properties.Resources.BmpSrfReliefMapIcon);
            }
        }
        /// <summary>
        /// Grasshopper matches saved components to this class by this GUID. Changing it would stop
        /// existing documents from loading the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("539849C6-C003-48EB-B981-2C833B40209F"); }
        }
    }
}
