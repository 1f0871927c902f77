/*
 * Saves a bitmap to disk when its Export input is true. The folder comes from the input or from
 * the saved .gh file's folder, the base name from the input or a default, and the image format
 * from the extension text. With sequencing on, it appends _BMP_ plus the first unused number so
 * earlier exports remain; with it off, it overwrites a fixed _BMP_ name. A context-menu item wires
 * a panel to the output, and a panel and toggles to the extension, sequence and export inputs when
 * they are unconnected, seeded from their stored defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Rhino.Geometry;
using System.Windows.Forms;

//Grasshopper基本内核
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper;
using System.IO;
using System.Drawing.Imaging;
using Grasshopper.Kernel.Special;


namespace RENRITIA.DMComponent
{
   /// <summary>
   /// Grasshopper component for exporting bitmap
   /// </summary>
   public class IOExportBitmapGhc : GH_Component
   {
      /// <summary>
      /// Holds the output panel created by Set, so later menu clicks reuse it instead of making
      /// another; it belongs to this component instance and stays empty until the menu item is
      /// first used.
      /// </summary>
      List<GH_Panel> panelExist = new List<GH_Panel>();
      public IOExportBitmapGhc() : base("导出位图", "ExpoBmp",
        "Save bitmap as a image file on disk",
        "DM", "读写")
      { }
      public override GH_Exposure Exposure => GH_Exposure.secondary;

      /// <summary>
      /// Attaches a GH_Panel to the file-name output. The first call creates the panel, places it
      /// 50 units right of and 18 above the output grip, adds it to the document and records it in
      /// panelExist. Later calls re-add the recorded panel only when the document no longer
      /// contains it.
      /// </summary>
      void Set()
      {

         IGH_Param Path = Params.Output[0];
         // FindObject with the panel's instance GUID returns null once the panel is gone from the
         // canvas, and that is the only case in which it is put back.
         if (panelExist.Count > 0)
            if (OnPingDocument().FindObject(panelExist[0].InstanceGuid, false) == null)
            {
               panelExist[0].Name = Path.Name;
               panelExist[0].NickName = Path.Name;
               panelExist[0].Properties.DrawPaths = false;
               panelExist[0].Attributes.Pivot = new PointF(Path.Attributes.Pivot.X + 50, Path.Attributes.Pivot.Y - 18);
               panelExist[0].Attributes.Bounds = new RectangleF(0, 0, 60, 20);
               ExpireSolution(recompute: true);
               OnPingDocument().AddObject(panelExist[0], false, int.MaxValue);
               panelExist[0].AddSource(Path);


               if (CentralSettings.CanvasFullNames)
               {
                  panelExist[0].NickName = panelExist[0].Name;
               }
               ExpireSolution(recompute: true);
            }
         if (panelExist.Count == 0)
         {
            GH_Panel panel = new GH_Panel();
            panel.CreateAttributes();
            panel.Name = Path.Name;
            panel.NickName = Path.Name;
            panel.Properties.DrawPaths = false;
            panel.Attributes.Pivot = new PointF(Path.Attributes.Pivot.X + 50, Path.Attributes.Pivot.Y - 18);
            panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);

            ExpireSolution(recompute: true);
            ExpireSolution(recompute: true);
            OnPingDocument().AddObject(panel, false, int.MaxValue);
            panel.AddSource(Path);
            if (CentralSettings.CanvasFullNames)
            {
               panel.NickName = panel.Name;
            }
            ExpireSolution(recompute: true);
            panelExist.Add(panel);
         }
      }
      /// <summary>
      /// Set some extra menus.
      /// </summary>
      protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
      {
         #region
         ToolStripMenuItem help = new ToolStripMenuItem();
         help.Text = "自动展开电池";
         help.Click += delegate (object o, EventArgs e)
         {
            GH_Document doc = OnPingDocument();
            if (doc != null)
            {
               Set();
               // Each of inputs 3, 4 and 5 (extension, sequence, export) gets a feeder only if it
               // has no source yet, so existing wires are left alone.
               if (Params.Input[3].SourceCount == 0)//Extension
               {

                  IGH_Param valueInput = Params.Input[3];
                  GH_Panel panel = new GH_Panel();

                  panel.CreateAttributes();
                  panel.Name = valueInput.Name;
                  panel.NickName = valueInput.Name;
                  panel.Properties.DrawPaths = false;
                  var v = valueInput as GH_PersistentParam<GH_String>;
                  // The panel text is the extension input's persistent value (bmp unless changed),
                  // so connecting the panel keeps the same format.
                  panel.SetUserText(v.PersistentData.Branches[0][0].Value.ToString());
                  panel.Attributes.Pivot = new PointF(valueInput.Attributes.Pivot.X - 110, valueInput.Attributes.Pivot.Y - 19);
                  panel.Attributes.Bounds = new RectangleF(0, 0, 60, 20);

                  doc.AddObject(panel, false, int.MaxValue);
                  valueInput.AddSource(panel);

               }
               if (Params.Input[4].SourceCount == 0)//Sequence
               {

                  IGH_Param booleanInput = Params.Input[4];
                  GH_BooleanToggle booleanSlider = new GH_BooleanToggle();
                  var v = booleanInput as GH_PersistentParam<GH_Boolean>;

                  booleanSlider.CreateAttributes();
                  booleanSlider.Attributes.Pivot = new PointF(booleanInput.Attributes.Pivot.X - 140,
                                                         booleanInput.Attributes.Pivot.Y - 11);
                  booleanSlider.Name = booleanInput.Name;
                  booleanSlider.NickName = booleanInput.Name;
                  // Toggles start from the inputs' stored values, by default sequence true and
                  // export false, so adding them does not trigger an export by itself.
                  booleanSlider.Value = v.PersistentData.Branches[0][0].Value;

                  doc.AddObject(booleanSlider, false, int.MaxValue);
                  booleanInput.AddSource(booleanSlider);
               }
               if (Params.Input[5].SourceCount == 0)//Export
               {

                  IGH_Param booleanInput = Params.Input[5];
                  GH_BooleanToggle booleanSlider = new GH_BooleanToggle();
                  booleanSlider.CreateAttributes();
                  booleanSlider.Attributes.Pivot = new PointF(booleanInput.Attributes.Pivot.X - 140,
                                                         booleanInput.Attributes.Pivot.Y - 11);
                  booleanSlider.Name = booleanInput.Name;
                  booleanSlider.NickName = booleanInput.Name;
                  var v = booleanInput as GH_PersistentParam<GH_Boolean>;
                  booleanSlider.Value = v.PersistentData.Branches[0][0].Value;
                  doc.AddObject(booleanSlider, false, int.MaxValue);
                  booleanInput.AddSource(booleanSlider);
               }
            }
            ExpireSolution(true);
         };
         menu.Items.Add(help);
         #endregion
      }

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
         pManager.AddGenericParameter("位图", "B", "Bitmap",
                                       GH_ParamAccess.item);
         pManager.AddTextParameter("文件夹*", "F*", "If leave it empty, file will be saved in the same folder of this .gh file.",
                                       GH_ParamAccess.item);
         pManager.AddTextParameter("文件名*", "N*", "If leave it empty, file's name is auto generated.",
                                       GH_ParamAccess.item);
         pManager.AddTextParameter("后缀名", "E", "File extension, e.g. png, jpg, bmp.",
                                       GH_ParamAccess.item, "bmp");
         pManager.AddBooleanParameter("加序号", "S", "WARNING! FALSE = Replace last save, TRUE = Save new file in sequence",
                                       GH_ParamAccess.item, true);
         pManager.AddBooleanParameter("导出", "E", "Start Exporting",
                                       GH_ParamAccess.item, false);

         // The bitmap being optional means an unwired bitmap ends the solve quietly. Folder and
         // name left unwired stay null, which the path logic below treats as a request for a
         // default.
         pManager[0].Optional = true;
         pManager[1].Optional = true;
         pManager[2].Optional = true;
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.AddTextParameter("文件名", "N", "Fullname",
                                       GH_ParamAccess.list);
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
         //Define the input and the output.
         //定义输入输出；
         Bitmap importedBmp = null;
         string pathFolder = null;
         string fileName = null;
         string exten = "bmp";
         bool seq = false;
         bool export = false;
         //Receive the data from the previous wired components.
         //从前级电池接收数据；
         if (!DA.GetData<Bitmap>("位图", ref importedBmp)) return;
         DA.GetData<string>("文件夹*", ref pathFolder);
         DA.GetData<string>("文件名*", ref fileName);
         if (!DA.GetData<string>("后缀名", ref exten)) return;//mandatory（强制性）
         if (!DA.GetData<bool>("加序号", ref seq)) return;
         if (!DA.GetData<bool>("导出", ref export)) return;
         // Nothing is written and the output stays empty until Export is true; every solve with
         // Export true writes again.
         if (!export) return;


         #region Decide exporting path

         string wholeName = null;

         //Whether specific path is given.
         //是否给出确切路径和文件名；

         GH_Document doc = OnPingDocument();

         // With no folder given, the .gh file's own folder is used, with the document name as base
         // name unless a name is given. An unsaved document has no folder, so this case stops with
         // an error.
         if (pathFolder is null)
         {
            //若不给出确切路径和文件名，则需要根据电池所处位置予以确定。
            //可将文件保存在某电池所在文档/同文件夹/电池指定子目录下；

            //若仍未保存则不予保存文件，并抛出警样。
            if (doc.IsFilePathDefined == false)
            {
               AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Set the input Path, or save current .gh file as exporting path.");
               return;
            }
            else
            {
               string folderPath = Path.GetDirectoryName(doc.FilePath);
               string docName = Path.GetFileNameWithoutExtension(doc.FilePath);

               if (fileName is null)
                  wholeName = Path.Combine(folderPath, docName);
               else
                  wholeName = Path.Combine(folderPath, fileName);
            }
         }
         else
         {
            //Whether pathFolder exist
            if (!Directory.Exists(pathFolder))
            {
               AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                                    "The input Path does NOT exist.");
               return;
            }
            else
            {
               //如果给出确切路径，则直接保存文件，$如果不带后缀会自动增加后缀
               if (fileName is null)
                  wholeName = Path.Combine(pathFolder, "MyModel");
               else
                  wholeName = Path.Combine(pathFolder, fileName);
            }
         }
         List<string> saveNames = new List<string>();
         #endregion

         #region Export
         string name;
         if (!seq)//决定导出是否需要避免覆盖
         {
            // Without sequencing the name is fixed, e.g. C:\out\MyModel_BMP_.png, so each export
            // replaces the previous one.
            name = $"{wholeName}_BMP_.{exten}";
            #region 按后缀保存；
            // The extension is compared case-sensitively against png, jpg, jpeg, bmp, gif and tif.
            // Any other text, including PNG, writes no file, though the name is still output.
            if (exten == "png")
               importedBmp.Save(name, ImageFormat.Png);
            if (exten == "jpg")
               importedBmp.Save(name, ImageFormat.Jpeg);
            if (exten == "jpeg")
               importedBmp.Save(name, ImageFormat.Jpeg);
            if (exten == "bmp")
               importedBmp.Save(name, ImageFormat.Bmp);
            if (exten == "gif")
               importedBmp.Save(name, ImageFormat.Gif);
            if (exten == "tif")
               importedBmp.Save(name, ImageFormat.Tiff);
            #endregion

            saveNames.Add(name);
         }
         else
         {
            // Sequenced names start at _BMP_0; if that file exists, _BMP_1, _BMP_2 and so on are
            // tried until one is free. Example: with _0 and _1 present, the list becomes _0, _1,
            // _2 and the bitmap goes to _2, so the output holds every path checked, with the
            // written one last.
            name = $"{wholeName}_BMP_0.{exten}";
            saveNames.Add(name);
            if (File.Exists(name))
            {
               for (int i = 1; i < int.MaxValue; i++)
               {
                  string nameNext = $"{wholeName}_BMP_{i.ToString()}.{exten}";
                  saveNames.Add(nameNext);
                  if (nameNext == name)
                     return;
                  if (!File.Exists(nameNext))
                  {
                     name = nameNext;
                     break;
                  }
               }
            }
            #region 按后缀保存；
            if (exten == "png")
               importedBmp.Save(name, ImageFormat.Png);
            if (exten == "jpg")
               importedBmp.Save(name, ImageFormat.Jpeg);
            if (exten == "jpeg")
               importedBmp.Save(name, ImageFormat.Jpeg);
            if (exten == "bmp")
               importedBmp.Save(name, ImageFormat.Bmp);
            if (exten == "gif")
               importedBmp.Save(name, ImageFormat.Gif);
            if (exten == "tif")
               importedBmp.Save(name, ImageFormat.Tiff);
            #endregion
         }


         #endregion
         // The output is the list gathered above: one path without sequencing, or each candidate
         // tried with sequencing.
         DA.SetDataList(0, saveNames);
      }

      protected override Bitmap Icon => Properties.Resources.IOExportBitmapIcon;
      /// <summary>
      /// Each component must have a unique Guid to identify it.   
      /// It is vital this Guid doesn't change otherwise old ghx files   
      /// that use the old ID will partially fail during loading.   
      /// </summary>
      public override Guid ComponentGuid => new Guid("20581190-973b-43db-a1f6-3dc7e1a8df68");
   }
}
