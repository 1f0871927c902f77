/*
 * Exports curve-like and point inputs to a file. It adds them to the active Rhino document,
 * selects exactly those objects, runs Rhino's -_Export command on the selection and then deletes
 * them. The target path comes from the folder and name inputs, or from the saved .gh file's
 * location and name, with an underscore suffix and, in sequence mode, the first free number.
 * Nothing is exported until the export flag is true, and an early stop leaves the output unset. A
 * right-click menu item creates and wires toggles for the sequence and export inputs and re-runs
 * the solution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.DocObjects.Tables; //for objecttable

namespace RENRITIA.DMComponent
{
    public class IOExportCurveGhc : GH_Component
    {

        public IOExportCurveGhc()
          : base("导出曲线", "ExportCrv",
            "Export curves", "RENRITIA", "读写")
        { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }


        //右键菜单
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {

            System.Windows.Forms.ToolStripMenuItem item1 = new System.Windows.Forms.ToolStripMenuItem();
            item1.Text = "自动展开电池";
            // Each of inputs 4 (sequence) and 5 (export) that is still unconnected gets a toggle
            // named after it, seeded from its stored default (true and false), and placed 140
            // pixels left and 11 up of its pivot. The recompute runs even when no document is
            // found.
            item1.Click += delegate (object o, EventArgs e)
            {
                var doc = OnPingDocument();
                if (doc != null)
                {
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var booleanParam = Params.Input[4];
                        var m_toggle = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        m_toggle.CreateAttributes();
                        m_toggle.Attributes.Pivot = new PointF(booleanParam.Attributes.Pivot.X -140,booleanParam.Attributes.Pivot.Y-11);
                        m_toggle.Name = booleanParam.Name;
                        m_toggle.NickName = booleanParam.Name;
                        var persistentParam = (Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean> )booleanParam;
                        m_toggle.Value = persistentParam.PersistentData.Branches[0][0].Value;
                        doc.AddObject(m_toggle, false);
                        booleanParam.AddSource(m_toggle);
                    }

                    if (Params.Input[5].SourceCount == 0)
                    {
                        var booleanParam = Params.Input[5];
                        var m_toggle = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                        m_toggle.CreateAttributes();
                        m_toggle.Attributes.Pivot = new PointF(booleanParam.Attributes.Pivot.X - 140, booleanParam.Attributes.Pivot.Y - 11);
                        m_toggle.Name = booleanParam.Name;
                        m_toggle.NickName = booleanParam.Name;
                        var persistentParam = (Grasshopper.Kernel.GH_PersistentParam<Grasshopper.Kernel.Types.GH_Boolean> )booleanParam;
                        m_toggle.Value = persistentParam.PersistentData.Branches[0][0].Value;
                        doc.AddObject(m_toggle, false);
                        booleanParam.AddSource(m_toggle);
                    }
                }
                ExpireSolution(true);
            };
            menu.Items.Add(item1);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("曲线", "C", "Curve to export", GH_ParamAccess.list);
            pManager.AddTextParameter("文件夹*", "F*", "If leave it empty, file will be saved in the same folder of this .gh file.", GH_ParamAccess.item);
            pManager.AddTextParameter("文件名*", "N*", "If leave it empty, file's name is auto generated.", GH_ParamAccess.item);
            pManager.AddTextParameter("后缀", "Ex", "File extension, e.g. igs, dwg, pdf...", GH_ParamAccess.item,"igs");
            pManager.AddBooleanParameter("加序号", "S", "WARNING! FALSE = Replace last, TRUE = Save in sequence", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("导出", "E", "Start Exporting", GH_ParamAccess.item, false);
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("文件名", "N", "Fullname", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Object> crvs = new List<object>();
            string dir = null;
            string name = null;
            string extension = null;
            bool sequential = false;
            bool exporting = false;
            // An empty or missing curve list ends the solve before any other input is read.
            if (!DA.GetDataList(0, crvs)) return;
            DA.GetData(1, ref dir);
            DA.GetData(2, ref name);
            if (!DA.GetData(3, ref extension)) return;
            if (!DA.GetData(4, ref sequential)) return;
            if (!DA.GetData(5, ref exporting)) return;
            // Exporting happens only while this flag is true, so with a wired toggle every solve
            // that sees true writes a file.
            if (!exporting) return;
            Rhino.RhinoDoc activeDoc = Rhino.RhinoDoc.ActiveDoc;
            if (activeDoc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The .3dm file is not exist.");
                return;
            }
            string fullname = null;
            
                var ghDoc = OnPingDocument();
                // When no folder is given, the saved .gh file's folder is used, with the .gh
                // file's name unless a name is given. A given folder must exist, and its default
                // name is "MyModel". Example: with folder and name unset and the definition saved
                // as C:\w\site.gh, fullname becomes C:\w\site.
                if (dir == null)
                {
                    if (!ghDoc.IsFilePathDefined)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Set the input Path, or save current .gh file as exporting path.");
                        return;
                    }
                    else
                    {
                        String path = System.IO.Path.GetDirectoryName(ghDoc.FilePath);
                        String file = System.IO.Path.GetFileNameWithoutExtension(ghDoc.FilePath); //.gh file's name
                        if (name == null)
                            fullname = System.IO.Path.Combine(path, file);
                        else
                            fullname = System.IO.Path.Combine(path, name); 
                    }
                }
                else
                {
                    if (!System.IO.Directory.Exists(dir))
                    {
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input Path does NOT exist.");
                        return;
                    }
                    else if (name == null)
                        fullname = System.IO.Path.Combine(dir, "MyModel" ); //if empty, give it a default name
                    else
                        fullname = System.IO.Path.Combine(dir, name);
                }

            // The path is placed inside a quoted command string, so a double quote would end the
            // quoted name early and a line break would split the command; names containing either
            // stop the solve.
            char[] scriptBreakers = new char[] { '"', '\r', '\n' };
            if (fullname.IndexOfAny(scriptBreakers) >= 0 || extension.IndexOfAny(scriptBreakers) >= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The file name contains invalid characters.");
                return;
            }

            
            //--------------------------------------------
            //Code part
            List<Guid> guids = new List<Guid>();
            ObjectTable table = Rhino.RhinoDoc.ActiveDoc.Objects;
            for (int i = 0; i < crvs.Count; i++) 
            {
                
                // A null item stops the solve with a warning.
                if (crvs[i] == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The Input curve is NOT valid.");
                    return;
                }
                // Each item is tested against every handled type; items of any other type add
                // nothing, so they do not count in the selection check below.
                var gcrv=crvs[i] as Grasshopper.Kernel.Types.GH_Curve;
                if (gcrv != null)
                {
                    // The comparison is exact and case-sensitive, so only the text "dwg" takes the
                    // conversion path; every other extension adds the curve unchanged.
                    if (extension != "dwg")
                    {
                        Guid guid = table.AddCurve(gcrv.Value);
                        guids.Add(guid);
                    }
                    if (extension == "dwg")
                    {
                        // Convert to arcs and lines
                        double absTol = activeDoc.ModelAbsoluteTolerance;
                        double angleTol = activeDoc.ModelAngleToleranceRadians;
                        // For DWG, the curve is approximated by arcs and line segments within the
                        // document's absolute and angle tolerances before it is added.
                        PolyCurve pcurve = gcrv.Value.ToArcsAndLines(absTol, angleTol, 0.0, 0.0);
                        Guid pcrv = table.AddCurve(pcurve);
                        guids.Add(pcrv);
                    }

                }
                var crcl = crvs[i] as Grasshopper.Kernel.Types.GH_Circle;
                if (crcl != null)
                {                          
                        Guid guid = table.AddCircle(crcl.Value);
                        guids.Add(guid);                   
                }
                var garc = crvs[i] as Grasshopper.Kernel.Types.GH_Arc;
                if (garc != null)
                {
                        Guid guid = table.AddArc(garc.Value);
                        guids.Add(guid);
                }
                var grec = crvs[i] as Grasshopper.Kernel.Types.GH_Rectangle;
                if (grec != null)
                {
                    Guid guid = table.AddRectangle(grec.Value);
                    guids.Add(guid);
                }
                var gline = crvs[i] as Grasshopper.Kernel.Types.GH_Line;
                if (gline != null)
                {
                    Guid guid = table.AddLine(gline.Value);
                    guids.Add(guid);
                }
                var gpt = crvs[i] as Grasshopper.Kernel.Types.GH_Point;
                if (gpt != null)
                {
                    Guid guid = table.AddPoint(gpt.Value);
                    guids.Add(guid);
                }

            }          
            // Selection must cover every added object; otherwise the export stops, and the objects
            // already added are deleted again.
            table.UnselectAll();
            int result= table.Select(guids);
            if (result!=guids.Count)
            {
                table.Delete(guids, true);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Some invalid objects are NOT exported.");
                return;
            }
            List<string> filenames = new List<string>();
            // In replace mode the name gets a bare underscore suffix: site becomes site_.igs, and
            // that same path is used on every export.
            if (!sequential)
            {
                fullname = String.Format("{0}_.{1}", fullname, extension);
                String cmd = "-_Export \"" + fullname + "\" _Enter";
                // RunScript runs with echo off; -_Export writes the currently selected objects,
                // which at this point are just the ones added above.
                Rhino.RhinoApp.RunScript(cmd, false); //Export selected only
                filenames.Add(fullname);
            }
            else
            {
                // In sequence mode numbering starts at 0: if site_0.igs exists, site_1.igs,
                // site_2.igs and so on are tried until a free name is found.
                string basename = fullname;
                fullname = String.Format("{0}_0.{1}", fullname, extension); 
                if(System.IO.File.Exists(fullname))
                {
                    for (int i = 1; i < Int32.MaxValue; i++)
                    {
                        string cookiename = String.Format("{0}_{1}.{2}", basename, i.ToString(), extension); //fullname +sequence
                        if (cookiename == fullname)
                            return;
                        if (!System.IO.File.Exists(cookiename))
                        {
                            fullname = cookiename;
                            break;
                        }                        
                    }
                }
                String cmd = "-_Export \"" + fullname + "\" _Enter";
                Rhino.RhinoApp.RunScript(cmd, false); //Export selected only
                filenames.Add(fullname);
            }
            // The temporary objects are deleted after the export, and the output lists the one
            // path that was passed to the command.
            table.Delete(guids, true);
            DA.SetDataList(0, filenames);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("04523A45-D561-43FE-B3BA-641B3DAEABFE"); }
        }
    }
    
}
