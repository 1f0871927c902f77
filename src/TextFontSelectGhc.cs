/*
 * Lists the installed font families and picks one by a clamped index. It outputs every name, the
 * chosen name and a bakeable text specimen in that font. The viewport preview is custom: a shared
 * list of Text3d objects is rebuilt on each solve according to the display mode. That list holds
 * the specimen and/or a table with every font's row set in its own face, and the clipping box is
 * recomputed from the same list so the drawn text is not culled.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Display;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    public class TextFontSelectGhc : GH_Component
    {
        public TextFontSelectGhc() : base("字体表", "FontSelect", "Text font table", "DM", "文字") { }
        public override GH_Exposure Exposure { get => GH_Exposure.primary; }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("预览内容", "C", "Preview content", GH_ParamAccess.item);
            pManager.AddIntegerParameter("字体编号", "I", "Search a font by its index", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("显示模式", "M", "0 - Null, 1 - Only content, 2 - Only front table, 3 - Both", GH_ParamAccess.item, 3);

            pManager[0].Optional = true;
            pManager[1].Optional = true;

            var p1 = (Param_Integer)pManager[2];
            p1.AddNamedValue("0 - 不显示", 0);
            p1.AddNamedValue("1 - 只显示内容", 1);
            p1.AddNamedValue("2 - 只显示字体表", 2);
            p1.AddNamedValue("3 - 全部显示", 3);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("字体表", "T", "The font table installed on the system", GH_ParamAccess.list);
            pManager.AddTextParameter("字体", "F", "The name of selected font", GH_ParamAccess.item);
            pManager.AddGenericParameter("DM文字", "DM_T", "Bakeable text", GH_ParamAccess.item);
        }

        /// <summary>
        /// Returned by ClippingBox. It is reset on the first iteration and then replaced by the
        /// bounds of whatever was queued for drawing.
        /// </summary>
        private BoundingBox clippingBox = BoundingBox.Empty;
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (DA.Iteration == 0) { clippingBox = BoundingBox.Empty; }

            // Enumerated on every solve, so fonts installed meanwhile show up, and the indices can
            // shift when the installed set changes.
            FontFamily[] fonts = new System.Drawing.Text.InstalledFontCollection().Families;

            string text = null;
            int index = 0;
            int displayMode = 0;

            DA.GetData(0, ref text);
            DA.GetData(1, ref index);
            // Clamps the index into the installed range; with 200 fonts, 500 becomes 199 and -3
            // becomes 0.
            index = Math.Max(0, Math.Min(fonts.Length - 1, index));

            if (!DA.GetData(2, ref displayMode)) return;
            displayMode = Math.Max(0, Math.Min(3, displayMode));

            List<string> fontName = new List<string>();
            for(int i = 0; i < fonts.Length; i++)
            {
                fontName.Add(fonts[i].Name);
            }

            string font = fontName[index];
            Text3d _t = new Text3d("Font Index: " + index.ToString() + "\r\n" +
                "Font Name: " + font + "\r\n" +
                "`~@#$%^&_()<>{}[],.:;?!\'+-*/=\r\n0123456789\r\nabcdefghijklmnopqrstuvwxyz\r\nABCDEFGHIJKLMNOPQRSTUVWXYZ\r\n李明 Ming_Li 示例科技有限公司\r\nmingli@mail.example" , 
                Plane.WorldXY, 
                2.5);
            // A non-empty preview input replaces the default specimen text but keeps the chosen
            // font and plane.
            if(!string.IsNullOrEmpty(text)) { _t.Text = text; }
            _t.FontFace = font;
            DM_Text d = new DM_Text(_t);

            DA.SetDataList(0, fontName);
            DA.SetData(1, font);
            DA.SetData(2, d);

            Params.Output[2].Hidden = true;

            // Preview strings
            List<Text3d> _Tlist = new List<Text3d>();
            // Arrage font preview
            if (displayMode == 2 || displayMode == 3)
            {
                // The table starts to the right of the specimen, at its width plus 5, at y = 100.
                // Row i then sits at y = 100 - 2.5·i, because the origin steps down after each
                // row.
                Plane pl = new Plane(new Point3d(new Box(_t.BoundingBox).X.Length + 5, 100, 0), Vector3d.ZAxis);
                for (int i = 0; i < fonts.Length; i++)
                {
                    Text3d _t_ = new Text3d("[" + i.ToString() + "] " + fonts[i].Name + " | " + "Stroke Charater Preview: " + "示例科技有限公司", pl, 1);
                    _t_.FontFace = fonts[i].Name;
                    pl.Origin -= new Vector3d(0, 2.5, 0);
                    _Tlist.Add(_t_);
                }
            }

            // Each mode empties the shared preview list before refilling it, so only the latest
            // solve's text is drawn. Mode 0 leaves it empty.
            switch (displayMode)
            {
                case 0:
                    previewOverrideText3d.Add(new Text3d("0", Plane.WorldXY, 1));
                    previewOverrideText3d.Clear();
                    break;
                case 1:
                    previewOverrideText3d.Add(new Text3d("0", Plane.WorldXY, 1));
                    previewOverrideText3d.Clear();
                    previewOverrideText3d.Add(_t);
                    break;
                case 2:
                    previewOverrideText3d.Add(new Text3d("0", Plane.WorldXY, 1));
                    previewOverrideText3d.Clear();
                    previewOverrideText3d.AddRange(_Tlist);
                    break;
                case 3:
                    previewOverrideText3d.Add(new Text3d("0", Plane.WorldXY, 1));
                    previewOverrideText3d.Clear();
                    previewOverrideText3d.Add(_t);
                    previewOverrideText3d.AddRange(_Tlist);
                    break;
            }

            // Built from exactly the texts that will be drawn; in mode 0 it stays empty.
            BoundingBox overall = BoundingBox.Empty;
            foreach(Text3d t in previewOverrideText3d)
            {
                overall = BoundingBox.Union(overall, t.BoundingBox);
            }

            clippingBox = overall;
        }

        public override BoundingBox ClippingBox => clippingBox;

        /// <summary>
        /// Written by SolveInstance and read by DrawViewportMeshes, so what is drawn always
        /// reflects the most recent solve.
        /// </summary>
        List<Text3d> previewOverrideText3d = new List<Text3d>();
        /// <summary>
        /// Draws every queued text in black. Nothing else of this component is previewed, because
        /// the DM_T output is hidden.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if(previewOverrideText3d != null)
            {
                foreach(Text3d t in previewOverrideText3d)
                {
                    args.Display.Draw3dText(t, System.Drawing.Color.Black);
                }
            }
        }

        protected override System.Drawing.Bitmap Icon { get { return null; } }
        public override Guid ComponentGuid { get { return new Guid("55695586-e2f4-41f4-a3d1-e491f9526771"); } }
    }
}
