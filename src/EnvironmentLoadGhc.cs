/*
 * Finds a .renv render environment file by name under the Rhino localization folder in the user's
 * application data and loads it as a RenderEnvironment. It can optionally add the environment to
 * the active Rhino document, then outputs its name and the object itself. A context-menu item can
 * create and wire a boolean toggle for the Add input so it can be switched on the canvas.
 */
using System;
using System.Linq;

using System.IO;

//Grasshopper basic
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

//Rhino basic
using Rhino;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Commands;

//Appearance
using System.Drawing;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
   /// <summary>
   /// Rhino Grasshopper Component
   /// </summary>
   public class EnvironmentLoadGhc : GH_Component
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public EnvironmentLoadGhc() : base("环境读取", "Env",
       "Load a .renv by giving file name from Rhino render content environment.",
       "DM", "渲染")
      { }
      /// <summary>
      /// Senary exposure places the component in the sixth toolbar group of its panel.
      /// </summary>
      public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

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

               // Only an unwired Add input gets a toggle, so choosing the menu item again does not
               // stack a second toggle once the first is connected.
               if (Params.Input[1].SourceCount == 0)
               {
                  IGH_Param booleanInput = Params.Input[1];
                  GH_BooleanToggle booleanSlider = new GH_BooleanToggle();
                  var v = booleanInput as GH_PersistentParam<GH_Boolean>;

                  booleanSlider.CreateAttributes();
                  booleanSlider.Name = booleanInput.Name;
                  booleanSlider.NickName = booleanInput.Name;
                  // The toggle starts from the input's own persistent value, the first item of the
                  // first branch (false unless changed), so wiring it in does not change the
                  // result.
                  booleanSlider.Value = v.PersistentData.Branches[0][0].Value;
                  // The toggle is placed 140 units left of and 11 above the input grip, so it sits
                  // beside the Add input.
                  booleanSlider.Attributes.Pivot = new PointF(booleanInput.Attributes.Pivot.X - 140,
                                                         booleanInput.Attributes.Pivot.Y - 11);

                  doc.AddObject(booleanSlider, false, int.MaxValue);
                  booleanInput.AddSource(booleanSlider);
               }
               // Recomputing afterwards makes the solution pick up the newly wired toggle; it runs
               // even when the input was already wired.
               ExpireSolution(recompute: true);
            }
         };
         menu.Items.Add(help);
         #endregion
      }

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
         pManager.AddTextParameter("文件名", "F", "犀牛材质库中的文件名 File name to search",
                                   GH_ParamAccess.item, "UNL.renv");
         pManager.AddBooleanParameter("添加", "A", "添加到犀牛文件 Add RenderEnvironment to RhinoDoc",
                                   GH_ParamAccess.item, false);
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.AddTextParameter("N", "N", "RenderEnvironment.Filename",
                                   GH_ParamAccess.list);
         pManager.AddGenericParameter("E", "E", "Rhino.Render.RenderEnvironment",
                                   GH_ParamAccess.item);
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
         string fileName = null;
         bool addRhinoDoc = false;
         if (!DA.GetData("文件名", ref fileName)) return;
         if (!DA.GetData("添加", ref addRhinoDoc)) return;

         string addressBase = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                              + "\\McNeel\\Rhinoceros\\7.0\\Localization\\";
         // The file name is used as a search pattern across every subfolder, so a wildcard such as
         // *.renv also matches. A missing base folder yields no matches rather than an exception.
         string[] foundFiles = Directory.Exists(addressBase)
                               ? Directory.GetFiles(addressBase, fileName, SearchOption.AllDirectories)
                               : new string[0];
         if (foundFiles.Length == 0)
         {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The file is NOT found.");
            return;
         }
         // When several files match, the first one returned by the file system enumeration is
         // used.
         string filePath = foundFiles[0];

         RenderEnvironment renderEnvironment = (RenderEnvironment)RenderContent.LoadFromFile(filePath);
         // The environment is added to the document before the null check, so a failed load never
         // touches the document, and it is skipped when one with the same name is already there.
         if (addRhinoDoc && renderEnvironment != null
             && !RhinoDoc.ActiveDoc.RenderEnvironments.Any(x => x.Name == renderEnvironment.Name))
            RhinoDoc.ActiveDoc.RenderEnvironments.Add(renderEnvironment);
         if (renderEnvironment == null)
         {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The file is NOT found.");
            return;
         }
         // N is registered with list access but receives the single environment name here.
         DA.SetData(0, renderEnvironment.Name);
         DA.SetData(1, renderEnvironment);
      }

      protected override Bitmap Icon => null;
      /// <summary>
      /// Each component must have a unique Guid to identify it.   
      /// It is vital this Guid doesn't change otherwise old ghx files   
      /// that use the old ID will partially fail during loading.   
      /// </summary>
      public override Guid ComponentGuid => new Guid("64ad0bc2-b9b3-423d-9e43-dd49bea56c05");
   }
}
