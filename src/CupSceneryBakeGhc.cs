/*
 * A Grasshopper component with no outputs that writes Grasshopper data into the active Rhino
 * document or clears it, one fixed layer name per input. It takes twelve generic list inputs and
 * two required boolean inputs. On each solve it checks each list in turn. If bake is true, every
 * object on that list's layer is deleted and then the list goes to DM_Bake.BakeGeometry with the
 * layer name. If delete is true, only the clearing runs. A context-menu item wires boolean toggles
 * into the two action inputs. The input indexes set in RegisterInputParams are shared by the menu
 * handler and SolveInstance, so the order of registration must not change.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Data;  
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Documentation;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;


using RENRITIA.DMComponent;




namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Grasshopper component holding no fields of its own. All state it acts on lives in its input
    /// parameters and in the active Rhino document's object and layer tables.
    /// </summary>
    public class CupSceneryBakeGhc : GH_Component
    {
        /// <summary>
        /// Passes the display name, nickname, description, tab name and subcategory name, in that
        /// order, to GH_Component. The tab is RENRITIA and the subcategory is "杯子".
        /// </summary>
        public CupSceneryBakeGhc()
          : base("杯子场景烘培", "CupSceneryBake",
              "Bake scenery for cup",
              "RENRITIA", "杯子")
        {
        }

        /// <summary>
        /// Quinary places the component in the fifth exposure group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        //override AppendAdditionalComponentMenuItems
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem AddBoolToggle = new ToolStripMenuItem();
            AddBoolToggle.Text = "自动添加开关";

            // The lambda uses this component's Params and document at click time, so it sees the
            // current wiring rather than the wiring from when the menu opened.
            AddBoolToggle.Click += (o, e) =>
            {
                // OnPingDocument returns the Grasshopper document that owns this component. When
                // it is null, for example for a component not placed in any document, the click
                // does nothing.
                GH_Document doc = OnPingDocument();

                if (doc != null)
                {
                    // Index 12 is the bake input, as registered in RegisterInputParams. A toggle
                    // is added only when nothing is wired in yet, so clicking the item again does
                    // not stack a second toggle on an input that already has a source.
                    if (Params.Input[12].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[12];
                        GH_BooleanToggle booleanToggle = new GH_BooleanToggle();

                        booleanToggle.CreateAttributes();
                        // Offsets the toggle 140 units left and 11 units up from the input's pivot
                        // so it sits beside the input grip. For example, an input pivot at (500,
                        // 300) puts the toggle at (360, 289).
                        booleanToggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        // Both the name and the nickname take the input's full name, so the toggle
                        // shows the same label as the input it feeds.
                        booleanToggle.Name = param.Name;
                        booleanToggle.NickName = param.Name;
                        // Reads the first item of the first branch of the input's persistent data.
                        // That is the value the input used while unwired: false from registration
                        // unless the user changed it. The toggle therefore starts with the same
                        // value and flipping it is the first change in behaviour.
                        GH_PersistentParam<GH_Boolean> boolparam = param as GH_PersistentParam<GH_Boolean>;
                        booleanToggle.Value= boolparam.PersistentData.Branches[0][0].Value;
                        doc.AddObject(booleanToggle, false);
                        
                        // Wires the toggle's output into the input. From then on SourceCount is 1
                        // and the input reads the toggle instead of its persistent value.
                        param.AddSource(booleanToggle);
                    }

                    // Same steps for index 13, the delete input. Each input is checked separately,
                    // so one may get a toggle while the other keeps an existing wire.
                    if (Params.Input[13].SourceCount == 0)
                    {
                        IGH_Param param = Params.Input[13];
                        GH_BooleanToggle booleanToggle = new GH_BooleanToggle();

                        booleanToggle.CreateAttributes();
                        booleanToggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
                        booleanToggle.Name = param.Name;
                        booleanToggle.NickName = param.Name;
                        GH_PersistentParam<GH_Boolean> boolparam = param as GH_PersistentParam<GH_Boolean>;
                        booleanToggle.Value = boolparam.PersistentData.Branches[0][0].Value;
                        doc.AddObject(booleanToggle, false);

                        param.AddSource(booleanToggle);
                    }

                    // Expiring with recompute true makes the component solve again at once, so the
                    // new toggles' values are read without waiting for another change.
                    ExpireSolution(true);
                }
            };

            // The item is appended after whatever entries GH_Component already put in the menu.
            menu.Items.Add(AddBoolToggle);
        }



        /// <summary>
        /// The order of these calls fixes the indexes 0 to 13. SolveInstance reads the inputs by
        /// those numbers and the menu handler uses 12 and 13, so inserting or reordering inputs
        /// shifts every one of them.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Generic parameters accept any data type and list access hands the whole list to each
            // solve. Whatever arrives is passed on as plain objects to BakeGeometry without being
            // converted here.
            pManager.AddGenericParameter("杯子组合", "BJ", "Cup brep", GH_ParamAccess.list);
            pManager.AddGenericParameter("正视标注", "DF", "DimFrontView", GH_ParamAccess.list);
            pManager.AddGenericParameter("俯视标注", "DT", "DimTopView", GH_ParamAccess.list);
            pManager.AddGenericParameter("杯子网格", "M", "CupMesh", GH_ParamAccess.list);
            pManager.AddGenericParameter("液体", "W", "Water", GH_ParamAccess.list);
            pManager.AddGenericParameter("桌面", "T", "Table", GH_ParamAccess.list);
            pManager.AddGenericParameter("吸管", "S", "Straw", GH_ParamAccess.list);
            pManager.AddGenericParameter("冰块", "I", "IceCube", GH_ParamAccess.list);
            pManager.AddGenericParameter("饰品", "O", "Ornament", GH_ParamAccess.list);
            pManager.AddGenericParameter("部件", "P", "Parts", GH_ParamAccess.list);
            pManager.AddGenericParameter("配件", "A", "Attachment", GH_ParamAccess.list);
            pManager.AddGenericParameter("环境", "E", "Environment", GH_ParamAccess.list);

            // Item access with a default of false. An unwired action input therefore reads false
            // and neither baking nor deleting runs.
            pManager.AddBooleanParameter("烘培", "B", "True = Bake action", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("删除", "D", "True = Delete action", GH_ParamAccess.item, false);
            

            // All inputs are first marked optional, then the last two are overridden. ParamCount -
            // 2 is 12 (bake) and ParamCount - 1 is 13 (delete). The overrides must come after the
            // loop or the loop would undo them.
            for (int i = 0; i < pManager.ParamCount; i++) pManager[i].Optional = true;
            pManager[pManager.ParamCount - 2].Optional = false;
            pManager[pManager.ParamCount - 1].Optional = false;


        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // One list per generic input, filled below by index. An unconnected optional input
            // leaves its list empty.
            List<object> cupBrep = new List<object>();
            List<object> dimFrontView = new List<object>();
            List<object> dimTopView = new List<object>();
            List<object> cupMesh = new List<object>();
            List<object> water = new List<object>();
            List<object> table = new List<object>();
            List<object> straw = new List<object>();
            List<object> iceCube = new List<object>();
            List<object> ornament = new List<object>();
            List<object> parts = new List<object>();
            List<object> attachment = new List<object>();
            List<object> environment = new List<object>();
            bool bake = false;
            bool delete = false;

            // The return values of GetDataList are not checked. An empty or failed list still
            // reaches its block below and, when bake is true, is still passed to BakeGeometry
            // after its layer has been cleared.
            DA.GetDataList(0, cupBrep);
            DA.GetDataList(1, dimFrontView);
            DA.GetDataList(2, dimTopView);
            DA.GetDataList(3, cupMesh);
            DA.GetDataList(4, water);
            DA.GetDataList(5, table);
            DA.GetDataList(6, straw);
            DA.GetDataList(7, iceCube);
            DA.GetDataList(8, ornament);
            DA.GetDataList(9, parts);
            DA.GetDataList(10, attachment);
            DA.GetDataList(11, environment);
            // GetData returning false on either required boolean ends the solve before any
            // document change, so no layer is cleared or baked in that case.
            if (!DA.GetData(12, ref bake)) return;
            if (!DA.GetData(13, ref delete)) return;

            // Both tables come from RhinoDoc.ActiveDoc at solve time, so the changes land in
            // whichever Rhino document is active when the component runs.
            ObjectTable rhinoObjTable = RhinoDoc.ActiveDoc.Objects;
            LayerTable rhinolayerTable = RhinoDoc.ActiveDoc.Layers;

            

            // Input 0 maps to layer "CupBrep". Every block below repeats this pattern with its own
            // list and layer name.
            if (cupBrep != null)
            {
                
                // With bake true, the layer is cleared first and BakeGeometry is then called with
                // the list and the same layer name string.
                if (bake)
                {
                    
                    // FindName returns null when no layer has this name, for example before the
                    // first bake. Deleting is then skipped and only the bake call runs.
                    if (rhinolayerTable.FindName("CupBrep") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("CupBrep");

                        // FindByLayer gives the objects currently on the layer. Delete with quiet
                        // set to true removes each one without reporting a message when an object
                        // cannot be deleted.
                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    // A new DM_Bake is created for each list, so nothing held in a DM_Bake
                    // instance carries over from one layer to the next.
                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(cupBrep, "CupBrep");
                }
                // The delete step comes after the bake step inside each block. With both booleans
                // true, the layer is cleared again after BakeGeometry has been called.
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("CupBrep") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("CupBrep");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }
            // Input 1 maps to layer "DimFrontView", with the same clear-then-bake and clear-only
            // steps.
            if (dimFrontView != null)
            {
                
                if (bake)
                {
                
                    if (rhinolayerTable.FindName("DimFrontView") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("DimFrontView");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(dimFrontView, "DimFrontView");
                }
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("DimFrontView") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("DimFrontView");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }
            // Input 2 maps to layer "DimTopView".
            if (dimTopView != null)
            {
                
                if (bake)
                {
                    
                    if (rhinolayerTable.FindName("DimTopView") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("DimTopView");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(dimTopView, "DimTopView");
                }
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("DimTopView") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("DimTopView");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }
            // Input 3 maps to layer "CupMesh".
            if (cupMesh != null)
            {
                
                if (bake)
                {
                    
                    if (rhinolayerTable.FindName("CupMesh") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("CupMesh");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(cupMesh, "CupMesh");
                }
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("CupMesh") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("CupMesh");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }
            // Input 4 maps to layer "Water".
            if (water != null)
            {
                
                if (bake)
                {
                    
                    if (rhinolayerTable.FindName("Water") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Water");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(water, "Water");
                }
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("Water") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Water");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }
            // Input 5 maps to layer "Table".
            if (table != null)
            {
                
                if (bake)
                {
                    
                    if (rhinolayerTable.FindName("Table") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Table");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(table, "Table");
                }
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("Table") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Table");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }
            // Input 6 maps to layer "Straw".
            if (straw != null)
            {
                
                if (bake)
                {
                    
                    if (rhinolayerTable.FindName("Straw") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Straw");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(straw, "Straw");
                }
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("Straw") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Straw");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }
            // Input 7 maps to layer "IceCube".
            if (iceCube != null)
            {
                
                if (bake)
                {
                    
                    if (rhinolayerTable.FindName("IceCube") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("IceCube");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(iceCube, "IceCube");
                }
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("IceCube") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("IceCube");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }
            // Input 8 maps to layer "Ornament".
            if (ornament != null)
            {
                
                if (bake)
                {
                    
                    if (rhinolayerTable.FindName("Ornament") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Ornament");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(ornament, "Ornament");
                }
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("Ornament") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Ornament");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }
            // Input 9 maps to layer "Parts".
            if (parts != null)
            {
                
                if (bake)
                {
                    
                    if (rhinolayerTable.FindName("Parts") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Parts");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(parts, "Parts");
                }
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("Parts") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Parts");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }
            // Input 10 maps to layer "Attachment".
            if (attachment != null)
            {
                
                if (bake)
                {
                    
                    if (rhinolayerTable.FindName("Attachment") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Attachment");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(attachment, "Attachment");
                }
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("Attachment") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Attachment");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }
            // Input 11, the last generic input, maps to layer "Environment". After this block the
            // solve ends with no outputs set, since none are registered.
            if (environment != null)
            {
                
                if (bake)
                {
                    
                    if (rhinolayerTable.FindName("Environment") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Environment");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }

                    DM_Bake gh_Bake = new DM_Bake();
                    gh_Bake.BakeGeometry(environment, "Environment");
                }
                if (delete)
                {
                    
                    if (rhinolayerTable.FindName("Environment") != null)
                    {
                        Layer layer = rhinolayerTable.FindName("Environment");

                        foreach (RhinoObject obj in rhinoObjTable.FindByLayer(layer))
                        { rhinoObjTable.Delete(obj, true); }
                    }
                }
            
            }



        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
               
                // No bitmap is supplied, so the component has no custom icon of its own.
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
            // The string is parsed into a new Guid on each call, but the value is the same every
            // time.
            get { return new Guid("5efc5189-1bc0-4461-954c-c7813a5ae9cc"); }
        }
    }
}
