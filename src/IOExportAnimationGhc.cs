/*
 * Turns a folder of PNG images into an uncompressed AVI with SharpAvi and, when enabled, converts
 * that AVI to MP4 through FFMpegCore. SolveInstance does nothing until the export input is true.
 * It then resolves the output path from the folder and name inputs or from the saved .gh file's
 * location, and writes each PNG as one frame, ordered by creation time. Two fields shared with the
 * context menu control the MP4 step: the ffmpeg bin folder picked in a folder dialog and the flag
 * that enables conversion. Another menu item attaches panels and a toggle to unconnected inputs.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using SharpAvi;
using SharpAvi.Codecs;
using SharpAvi.Output;
using FFMpegCore;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters;
using Rhino;

using RENRITIA.DMClass;

namespace RENRITIA.DMComponent
{
    public class IOExportAnimationGhc : GH_Component
    {
        /// <summary>
        /// Set only by the folder-dialog menu item and null until a folder is picked; both that
        /// handler and SolveInstance check it for ffmpeg.exe before relying on it.
        /// </summary>
        string ffmpegBinFolder;
        /// <summary>
        /// Set by the folder check in the menu and flipped by the check item; SolveInstance
        /// re-checks the folder before converting, so true alone does not guarantee an MP4.
        /// </summary>
        bool mp4_ON = false;

        public IOExportAnimationGhc()
            : base("导出动画", "ExportAnimation", "Export animation, using picture format PNG", "DM", "读写") { }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var AutoExpand = new ToolStripMenuItem();
            AutoExpand.Text = "自动展开电池";
            AutoExpand.Click += (o, e) =>
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    // A panel is attached only when nothing feeds the input, so existing wires are
                    // kept; inputs 4 and 5 follow the same pattern.
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var P3 = Params.Input[3];
                        var GP = new GH_Panel();
                        GP.CreateAttributes();
                        GP.Name = P3.Name;
                        GP.NickName = P3.Name;
                        GP.Properties.DrawPaths = false;

                        var param = P3 as GH_PersistentParam<GH_Integer>;

                        // Panels sit 110 units left of and 18 units above the input grip; a grip
                        // at (100, 250) gives a pivot of (-10, 232).
                        GP.Attributes.Pivot = new PointF((float)P3.Attributes.Pivot.X - 110, (float)P3.Attributes.Pivot.Y - 18);
                        GP.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(GP, false, int.MaxValue);
                        P3.AddSource(GP);
                    }

                    if (Params.Input[4].SourceCount == 0)
                    {
                        var P4 = Params.Input[4];
                        var GP = new GH_Panel();
                        GP.CreateAttributes();
                        GP.Name = P4.Name;
                        GP.NickName = P4.Name;
                        GP.Properties.DrawPaths = false;

                        var param = P4 as GH_PersistentParam<GH_Integer>;

                        GP.Attributes.Pivot = new PointF((float)P4.Attributes.Pivot.X - 110, (float)P4.Attributes.Pivot.Y - 18);
                        GP.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(GP, false, int.MaxValue);
                        P4.AddSource(GP);
                    }

                    if (Params.Input[5].SourceCount == 0)
                    {
                        var P5 = Params.Input[5];
                        var GP = new GH_Panel();
                        GP.CreateAttributes();
                        GP.Name = P5.Name;
                        GP.NickName = P5.Name;
                        GP.Properties.DrawPaths = false;

                        var param = P5 as GH_PersistentParam<GH_Number>;

                        GP.Attributes.Pivot = new PointF((float)P5.Attributes.Pivot.X - 110, (float)P5.Attributes.Pivot.Y - 18);
                        GP.Attributes.Bounds = new RectangleF(0, 0, 60, 20);
                        doc.AddObject(GP, false, int.MaxValue);
                        P5.AddSource(GP);
                    }

                    // The export input gets a boolean toggle instead of a panel, placed 140 units
                    // left of and 11 units above its grip.
                    if (Params.Input[6].SourceCount == 0)
                    {
                        var P6 = Params.Input[6];
                        var BT = new GH_BooleanToggle();
                        BT.CreateAttributes();
                        BT.Attributes.Pivot = new PointF((float)P6.Attributes.Pivot.X - 140, (float)P6.Attributes.Pivot.Y - 11);
                        BT.Name = P6.Name;
                        BT.NickName = P6.Name;
                        var param = P6 as GH_PersistentParam<GH_Boolean>;
                        // Registration gives this input a default of false, so its persistent data
                        // has a first item for the toggle to copy.
                        BT.Value = param.PersistentData.Branches[0][0].Value;
                        doc.AddObject(BT, false, int.MaxValue);
                        P6.AddSource(BT);
                    }
                    // A single re-solve after all the new sources are wired.
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(AutoExpand);

            var GetFFmpegPath = new ToolStripMenuItem();
            GetFFmpegPath.Text = @"选择...\ffmpeg\bin路径";
            GetFFmpegPath.Click += (o, e) =>
            {
                // 创建一个FolderBrowserDialog对象
                using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
                {
                    // 显示文件夹选择对话框
                    if (folderDialog.ShowDialog() == DialogResult.OK)
                    {
                        // 获取选择的文件夹路径
                        ffmpegBinFolder = folderDialog.SelectedPath;
                    }
                    // This check runs even when the dialog is cancelled, so a previously chosen
                    // folder is re-validated; the result is shown in the component's Message.
                    if ((ffmpegBinFolder != null) && (File.Exists(Path.Combine(ffmpegBinFolder, "ffmpeg.exe"))))
                    {
                        Message = "mp4解码器已加载";
                        mp4_ON = true;
                    }
                    else
                    {
                        Message = "mp4解码器加载失败";
                        mp4_ON = false;
                    }
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(GetFFmpegPath);

            var OutMP4 = new ToolStripMenuItem();
            OutMP4.Text = "同时生成mp4";
            // The check mark reflects the field's value at the moment the menu is built.
            OutMP4.Checked = mp4_ON;
            OutMP4.Click += (o, e) =>
            {
                // Toggles without checking the ffmpeg folder; SolveInstance performs that check
                // before converting.
                mp4_ON = !mp4_ON;
                ExpireSolution(true);
            };
            menu.Items.Add(OutMP4);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("图片文件夹", "IF", "Images' folder.", GH_ParamAccess.item);
            pManager.AddTextParameter("文件夹*", "F*", "If leave it empty, file will be saved in the same folder of this .gh file.", GH_ParamAccess.item);
            pManager.AddTextParameter("文件名*", "N*", "If leave it empty, file's name is auto generated.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("宽", "W", "The width of image.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("高", "H", "The Height of image", GH_ParamAccess.item);
            pManager.AddNumberParameter("帧率", "Fr", "每秒帧数 Frame count of each second", GH_ParamAccess.item);
            pManager.AddBooleanParameter("导出", "E", "Start Exporting", GH_ParamAccess.item, false);
            // Only folder and name are optional; any other input without data makes SolveInstance
            // return before exporting.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("文件名", "N", "Fullname", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string inputfolder = null;
            string folder = null;
            string filename = null;
            int w = 1;
            int h = 1;
            double fr = 1;
            bool Export = false;

            if (!DA.GetData(0, ref inputfolder)) return;
            // Left null when no data arrives, which selects the fallback paths further down.
            DA.GetData(1, ref folder);
            DA.GetData(2, ref filename);
            if (!DA.GetData(3, ref w)) return;
            if (!DA.GetData(4, ref h)) return;
            if (!DA.GetData(5, ref fr)) return;
            if (!DA.GetData(6, ref Export)) return;
            // With export false the method returns without output, so files are written only while
            // the toggle is on.
            if (!Export) return;
            if (!Directory.Exists(inputfolder))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "图片文件夹不存在。Images' folder does NOT exist.");
                return;
            }
            // Counts every file in the folder, not just PNGs; PNGs are filtered separately below.
            if (Directory.GetFiles(inputfolder).Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "图片文件夹为空。Images' folder is empty.");
                return;
            }

            RhinoDoc RhinoDoc = Rhino.RhinoDoc.ActiveDoc;
            // Aborts with a warning when Rhino has no active document.
            if (RhinoDoc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"The .3dm file is not exist.");
                return;
            }
            String ExportPath = null;
            var doc = OnPingDocument();
            // With no folder input, the saved .gh file's directory is used with the name input or
            // the .gh base name; for a document saved as scene.gh with no inputs, ExportPath ends
            // in scene and the video becomes scene_.avi. With a folder input, the folder must
            // exist and the name defaults to MyModel.
            if (folder == null)
            {
                if (!doc.IsFilePathDefined)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"请先保存此gh文件，或添加导出文件夹和文件名。Save this gh file first, ratherwise provide output folder and name.");
                    return;
                }

                var dir = Path.GetDirectoryName((string)doc.FilePath);
                var fileName = Path.GetFileNameWithoutExtension((string)doc.FilePath);

                if (filename == null)
                    ExportPath = Path.Combine(dir, fileName);
                else
                    ExportPath = Path.Combine(dir, filename);
            }
            else
            {
                if (!Directory.Exists(folder))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"The input Path does NOT exist.");
                    return;
                }
                if (filename == null)
                    ExportPath = Path.Combine(folder, "MyModel");
                else
                    ExportPath = Path.Combine(folder, filename);
            }
            var FileType = "avi";
            String FileFullName = null;

            //忽略PNG以外的文件，按日期排序（否则win下是按名字）
            var imagefiles = Directory.GetFiles(inputfolder, "*.png")
                                        .Select(fn => new FileInfo(fn))
                                        .OrderBy(f => f.CreationTime)
                                        .Select(f => f.FullName).ToList();

            // All files present may be non-PNG, so the filtered list can still be empty here.
            if (imagefiles.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"图片文件不存在。NO image exist.");
                return;
            }
            else
            {
                // Appends an underscore and the extension, giving ExportPath + "_.avi".
                FileFullName = string.Format(@"{0}_.{1}", ExportPath, FileType);
                // The frame rate is cast to decimal, so 24.0 becomes 24 frames per second.
                var writer = new AviWriter(FileFullName)
                {
                    FramesPerSecond = (decimal)fr,
                    EmitIndex1 = true
                };
                // The stream is created as 1 by 1 at 32 bits per pixel and then resized, so every
                // frame written must be w × h × 4 bytes.
                var stream = writer.AddVideoStream(1, 1, BitsPerPixel.Bpp32);
                stream.Width = w;
                stream.Height = h;
                stream.BitsPerPixel = BitsPerPixel.Bpp32;
                foreach (var imagefile in imagefiles)
                {

                    Bitmap image = new Bitmap(imagefile);
                    // Uncompressed AVI frames are stored bottom-up, so flipping vertically makes
                    // the video play upright.
                    image.RotateFlip(RotateFlipType.Rotate180FlipX);
                    Bitmap source = image;
                    // ReduceBitmap resizes to w by h and may return the same object, so the
                    // original is disposed only when a different bitmap comes back.
                    image = new DM_Avi().ReduceBitmap(image, w, h);
                    if (!ReferenceEquals(source, image)) source.Dispose();
                    byte[] framePx = DM_Avi.BitmapToByteArray(image);
                    image.Dispose();
                    // Each frame is written as a key frame with its full byte buffer.
                    stream.WriteFrame(true, framePx, 0, framePx.Length);
                }
                // Closing finalizes the AVI headers and index, which must happen before ffmpeg
                // reads the file.
                writer.Close();
                if (mp4_ON)
                {
                    string tmpPath = @"C:\tmp";
                    GlobalFFOptions.Configure(new FFOptions { BinaryFolder = ffmpegBinFolder, TemporaryFilesFolder = tmpPath });
                    // This check runs after the AVI is written, so on failure the AVI stays on
                    // disk but no output is set.
                    if (ffmpegBinFolder == null || !File.Exists(Path.Combine(ffmpegBinFolder, "ffmpeg.exe")))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"mp4解码器加载失败");
                        return;
                    }
                    var outputpathmp4 = string.Format(@"{0}_.{1}", ExportPath, "mp4");
                    // Re-encodes the closed AVI to H.264 in an MP4 container next to it,
                    // overwriting any existing file, and blocks until ffmpeg finishes.
                    FFMpegArguments
                        .FromFileInput(FileFullName, true)
                        .OutputToFile(outputpathmp4, true, options => options.WithVideoCodec("libx264").ForceFormat("mp4").WithVariableBitrate(5))
                        .ProcessSynchronously();
                }

                // The output is the AVI path even when an MP4 was also produced.
                DA.SetData(0, FileFullName);
            }
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid
        {
            get { return new Guid("E150643B-7581-4BAB-9FFE-01ED261F18BB"); }
        }
    }
}
