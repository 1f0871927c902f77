/*
 * Defines a Grasshopper component that loads an image file into a bitmap and outputs it with its
 * pixel width and height. SolveInstance reads the path and run flag, loads .psd files through CPSD
 * and every other extension through GDI+, and copies each loaded image into a fresh Bitmap before
 * disposing the first. A context-menu item wires a file-path parameter and a boolean toggle into
 * whichever inputs have no source, then recomputes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;

using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace RENRITIA.DMComponent
{
    public class BmpReadGhc : GH_Component
    {
        public BmpReadGhc()
            : base("位图读取",
                   "BmpRead",
                   "Read a bitmap from an image file",
                   "RENRITIA", "位图")
        {
        }
        /// <summary>
        /// Exposure in panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Add item to component menu.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem replacePath = new System.Windows.Forms.ToolStripMenuItem();
            replacePath.Text = "自动展开电池";
            // The handler does nothing while the component is not part of a document, since there
            // is nowhere to add the new objects.
            replacePath.Click += delegate (object o, EventArgs e)
            {
                GH_Document doc = OnPingDocument();

                if (doc != null)
                {
                    // Only an unconnected path input gets a new file-path parameter, placed 65
                    // units left of the input and wired in as its source; an input that already
                    // has a source is left alone.
                    if (Params.Input[0].SourceCount == 0)
                    {
                        IGH_Param source = Params.Input[0];
                        var item = new Param_FilePath { Name = source.Name, NickName = source.NickName };
                        item.CreateAttributes();
                        item.Attributes.Pivot = new System.Drawing.PointF(source.Attributes.Pivot.X - 65, source.Attributes.Pivot.Y - 0);
                        doc.AddObject(item, false);
                        source.AddSource(item);
                    }
                    // The same rule applies to the run input, with a boolean toggle offset 100
                    // units left and 11 units up so it lines up with that grip.
                    if (Params.Input[1].SourceCount == 0)
                    {
                        IGH_Param source = Params.Input[1];
                        var item = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        item.CreateAttributes();
                        item.Attributes.Pivot = new System.Drawing.PointF(source.Attributes.Pivot.X - 100, source.Attributes.Pivot.Y - 11);
                        item.Name = "";
                        item.NickName = "";
                        // The toggle starts with the value stored in the R input's persistent
                        // data, which is true unless the user changed it, so adding the toggle
                        // keeps the current run state.
                        var p = source as GH_PersistentParam<GH_Boolean>;
                        item.Value = p.PersistentData.Branches[0][0].Value;
                        doc.AddObject(item, false);
                        source.AddSource(item);
                    }
                    // Expiring with recompute set to true makes the new sources take effect at
                    // once.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(replacePath);
        }

        /// <summary>
        /// Input parameters.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("路径", "P", "Image filename, using 'Path' component to select image file from disk.", GH_ParamAccess.item);
            // The default of true lets the component run when R has no source.
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Output parameters.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddNumberParameter("尺寸", "S", "Size of bitmap", GH_ParamAccess.item);
        }

        /// <summary>
        /// SolveInstance.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string path = null;
            bool run = false;

            // Any missing input, or a false run flag, ends the solve before any output is set.
            if (!DA.GetData(0, ref path)) { return; }
            if (!DA.GetData(1, ref run)) { return; }
            if (!run) { return; }

            Bitmap bitmap = null;
            List<int> imgSize = new List<int>();

            if (path == null || !File.Exists(path))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The image file does NOT exist.");
            }
            else
            {
                if (path != null && File.Exists(path))
                {
                    // The extension test ignores case, so both "a.psd" and "a.PSD" take the CPSD
                    // branch.
                    if (string.Compare(Path.GetExtension(path), ".psd", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        // A Bitmap built from a file keeps that file locked until it is disposed,
                        // so the image is copied into a new Bitmap and the file-backed one is
                        // disposed at once, leaving the file free to edit or overwrite.
                        Bitmap tempBitmap = new Bitmap(path);
                        bitmap = new Bitmap(tempBitmap);
                        tempBitmap.Dispose();
                    }
                    else
                    {
                        CPSD psd = new CPSD();
                        FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                        int ret = psd.Load(fs);
                        // Only a Load result of 0 counts as success; any other value leaves bitmap
                        // null and reaches the error below.
                        if (ret == 0)
                        {
                            // The GDI handle is turned into a GDI+ bitmap and then copied into a
                            // fresh Bitmap, as in the branch above.
                            Bitmap tempBitmap = (Bitmap)Bitmap.FromHbitmap(psd.GetHBitmap()).Clone();
                            bitmap = new Bitmap(tempBitmap);
                            tempBitmap.Dispose();
                        }
                        fs.Close();
                    }
                    if (bitmap == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The image file could not be read.");
                        return;
                    }
                    // A 640 × 480 image gives the size list [640, 480].
                    imgSize = new List<int> { bitmap.Width, bitmap.Height };
                }
                // Set
                DA.SetData(0, new DM_Bitmap(bitmap));
                DA.SetDataList(1, imgSize);
            }
        }

        /// <summary>
        /// Icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.BmpReadIcon;

        public override Guid ComponentGuid => new Guid("e815ce2f-c7ae-4a89-8b60-a9f2c283c9c4");
    }
}
