/*
 * Three independent Grasshopper components, each working only through its own input and output
 * params inside SolveInstance. The first collects every item of a geometry tree and outputs either
 * one box per recognised item or a single union box, each with a plane moved to the box center.
 * The second turns a string into outline curves on the world XY plane and also outputs a matching
 * Text3d wrapped in DM_Text. The third copies an input tree into the persistent data of floating
 * Data params wired into its first input when its trigger is true, and its context menu can create
 * and wire that Data param and a Button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace RENRITIA
{
    namespace DMComponent
    {
        /// <summary>
        /// Bounding box component: each input item is tested against a fixed set of Grasshopper goo
        /// types, and its ClippingBox is either kept per item or merged into one box.
        /// </summary>
        public class UtiBoundingBoxFastGhc : GH_Component
        {
            public UtiBoundingBoxFastGhc()
              : base("物件框体快速", "BBF",
                "Fast bounding box", "RENRITIA", "实用工具")
            { }

            public override GH_Exposure Exposure => GH_Exposure.primary;

            protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
            {
                // Tree access hands the whole structure to one SolveInstance call, but both
                // outputs are flat lists, so branch paths are not kept.
                pManager.AddGenericParameter("物件", "G", "Geometry", GH_ParamAccess.tree);
                // Defaults to true, so an unconnected input produces a single union box.
                pManager.AddBooleanParameter("联合", "U", "True = Union bounding box", GH_ParamAccess.item, true);
            }

            protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
            {
                // One box per recognised item in individual mode, or exactly one box in union
                // mode.
                pManager.AddBoxParameter("框体", "B", "Bounding box", GH_ParamAccess.list);
                // Planes line up index for index with the boxes output.
                pManager.AddPlaneParameter("中心", "C", "Box center plane", GH_ParamAccess.list);
            }

            protected override void SolveInstance(IGH_DataAccess DA)
            {
                GH_Structure<IGH_Goo> items = new GH_Structure<IGH_Goo>();
                bool runUnion = false;
                // With no geometry, the method returns before setting either output.
                if (!DA.GetDataTree(0, out items)) return;
                if (!DA.GetData(1, ref runUnion)) return;

                List<Box> boxes = new List<Box>();
                List<Plane> cPlanes = new List<Plane>();

                // Individual Box
                if (!runUnion)
                {
                    // Enumerating a GH_Structure visits the items of every branch in path order.
                    // An item that matches none of the casts below (a number or text, say) adds
                    // nothing, so box indices need not match input item indices.
                    foreach (var item in items)
                    {
                        // Brep
                        GH_Brep brep = item as GH_Brep;
                        if (brep != null)
                        {
                            // ClippingBox is aligned to the world axes, and Box(BoundingBox)
                            // places it on a world XY plane whose origin is the world origin.
                            Box mBox = new Box(brep.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // Mesh
                        GH_Mesh mesh = item as GH_Mesh;
                        if (mesh != null)
                        {
                            Box mBox = new Box(mesh.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // Box 
                        GH_Box box = item as GH_Box;
                        if (box != null)
                        {
                            // Box items keep their own plane here, so an oriented box is passed
                            // through unchanged rather than replaced by its world-aligned extents.
                            Box mBox = box.Value;
                            boxes.Add(mBox);
                        }
                        // Surface
                        GH_Surface surface = item as GH_Surface;
                        if (surface != null)
                        {
                            Box mBox = new Box(surface.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // SubD
                        GH_SubD subd = item as GH_SubD;
                        if (subd != null)
                        {
                            Box mBox = new Box(subd.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // Curve
                        GH_Curve curve = item as GH_Curve;
                        if (curve != null)
                        {
                            Box mBox = new Box(curve.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // Circle
                        GH_Circle circle = item as GH_Circle;
                        if (circle != null)
                        {
                            Box mBox = new Box(circle.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // Field
                        GH_Field field = item as GH_Field;
                        if (field != null)
                        {
                            Box mBox = new Box(field.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // Line
                        GH_Line line = item as GH_Line;
                        if (line != null)
                        {
                            Box mBox = new Box(line.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // LineCharge
                        GH_LineCharge lineC = item as GH_LineCharge;
                        if (lineC != null)
                        {
                            Box mBox = new Box(lineC.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // Point
                        GH_Point point = item as GH_Point;
                        if (point != null)
                        {
                            Box mBox = new Box(point.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // PointCharge
                        GH_PointCharge pointC = item as GH_PointCharge;
                        if (pointC != null)
                        {
                            Box mBox = new Box(pointC.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // Arc
                        GH_Arc arc = item as GH_Arc;
                        if (arc != null)
                        {
                            Box mBox = new Box(arc.ClippingBox);
                            boxes.Add(mBox);
                        }
                        // Rectangle
                        GH_Rectangle rectangle = item as GH_Rectangle;
                        if (rectangle != null)
                        {
                            Box mBox = new Box(rectangle.ClippingBox);
                            boxes.Add(mBox);
                        }
                    }
                }
                // Union
                if (runUnion)
                {
                    // Starts invalid. Rhino's BoundingBox.Union takes the other box whole when
                    // this one is invalid, so the first recognised item sets the extents. If
                    // nothing is recognised, uBox stays invalid and the single output box is built
                    // from it.
                    var uBox = BoundingBox.Empty;
                    foreach (var item in items)
                    {
                        // Brep
                        GH_Brep brep = item as GH_Brep;
                        if (brep != null)
                        {
                            var bBox = brep.ClippingBox;
                            // BoundingBox is a struct and Union grows the local uBox in place, so
                            // no reassignment is needed.
                            uBox.Union(bBox);
                        }
                        // Mesh
                        GH_Mesh mesh = item as GH_Mesh;
                        if (mesh != null)
                        {
                            var mBox = mesh.ClippingBox;
                            uBox.Union(mBox);
                        }
                        // Box 
                        GH_Box gBox = item as GH_Box;
                        if (gBox != null)
                        {
                            // Unlike individual mode, a Box item contributes its world-aligned
                            // ClippingBox here, so an oriented box adds the extents of its corners
                            // rather than its own orientation.
                            var bBox = gBox.ClippingBox;
                            uBox.Union(bBox);
                        }
                        // Surface
                        GH_Surface surface = item as GH_Surface;
                        if (surface != null)
                        {
                            var sBox = surface.ClippingBox;
                            uBox.Union(sBox);
                        }
                        // SubD
                        GH_SubD subd = item as GH_SubD;
                        if (subd != null)
                        {
                            var sBox = subd.ClippingBox;
                            uBox.Union(sBox);
                        }
                        // Curve
                        GH_Curve curve = item as GH_Curve;
                        if (curve != null)
                        {
                            var cBox = curve.ClippingBox;
                            uBox.Union(cBox);
                        }
                        // Circle
                        GH_Circle circle = item as GH_Circle;
                        if (circle != null)
                        {
                            var cBox = circle.ClippingBox;
                            uBox.Union(cBox);
                        }
                        // Field
                        GH_Field field = item as GH_Field;
                        if (field != null)
                        {
                            var fBox = field.ClippingBox;
                            uBox.Union(fBox);
                        }
                        // Line
                        GH_Line line = item as GH_Line;
                        if (line != null)
                        {
                            var lBox = line.ClippingBox;
                            uBox.Union(lBox);
                        }
                        // LineCharge
                        GH_LineCharge lineC = item as GH_LineCharge;
                        if (lineC != null)
                        {
                            var lBox = lineC.ClippingBox;
                            uBox.Union(lBox);
                        }
                        // Point
                        GH_Point point = item as GH_Point;
                        if (point != null)
                        {
                            var pBox = point.ClippingBox;
                            uBox.Union(pBox);
                        }
                        // PointCharge
                        GH_PointCharge pointC = item as GH_PointCharge;
                        if (pointC != null)
                        {
                            var pBox = pointC.ClippingBox;
                            uBox.Union(pBox);
                        }
                        // Arc
                        GH_Arc arc = item as GH_Arc;
                        if (arc != null)
                        {
                            var aBox = arc.ClippingBox;
                            uBox.Union(aBox);
                        }
                        // Rectangle
                        GH_Rectangle rectangle = item as GH_Rectangle;
                        if (rectangle != null)
                        {
                            var rBox = rectangle.ClippingBox;
                            uBox.Union(rBox);
                        }
                    }
                    // Union mode always adds exactly one box, whatever the number of items.
                    var box = new Box(uBox);
                    boxes.Add(box);
                }

                // 计算 Box 的中心
                foreach (var box in boxes)
                {
                    // Box.Center is the midpoint of the three intervals mapped through the box
                    // plane.
                    Point3d center = box.Center;
                    // For boxes built from a BoundingBox the plane origin is the world origin, not
                    // the box center.
                    Plane oriPlane = box.Plane;

                    // 平移平面的方式将平面移动到中心
                    oriPlane.Transform(Transform.Translation(new Vector3d(center) - new Vector3d(oriPlane.Origin)));
                    cPlanes.Add(oriPlane);
                }

                // Both lists are written even when empty, which clears the outputs from a previous
                // solution.
                DA.SetDataList(0, boxes);
                DA.SetDataList(1, cPlanes);
            }

            protected override System.Drawing.Bitmap Icon
            {
                get
                {
                    // Returning null leaves Grasshopper to draw its default icon.
                    return null;
                }
            }

            public override Guid ComponentGuid
            {
                // This GUID is how saved definitions find this component type; changing it orphans
                // existing instances.
                get { return new Guid("83a5dc29-120b-462b-95bc-3d27fe9f6891"); }
            }
        }

        /// <summary>
        /// Text component: builds outline curves with Curve.CreateTextOutlines and a Text3d
        /// carrying the same content, font, height and style.
        /// </summary>
        public class TextOutlineGhc : GH_Component
        {
            public TextOutlineGhc()
              : base("文字轮廓线", "TextOutline",
                  "Create bakeable 3d text and outline", "RENRITIA", "文字")
            { }

            public override GH_Exposure Exposure => GH_Exposure.secondary;

            protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
            {
                // Input order matters: SolveInstance reads these params by index 0 to 4.
                pManager.AddTextParameter("内容", "C", "Content which is going to be converted to 3d text", GH_ParamAccess.item, "RENRITIA");
                pManager.AddTextParameter("字体", "F", "FontFace", GH_ParamAccess.item, "Times New Roman");
                // Values outside 0–2 are clamped in SolveInstance rather than rejected.
                pManager.AddIntegerParameter("风格", "S", "0 - Normal, 1 - Bold, 2 - Italic", GH_ParamAccess.item, 0);
                pManager.AddNumberParameter("字高", "H", "Height of 3d text", GH_ParamAccess.item, 2.5);
                pManager.AddBooleanParameter("粗线", "CL", "You may want to set this to False when specifying a single-stroke font where you don't want closed loops", GH_ParamAccess.item, true);
                // Index 2 is the style input registered above; the cast to Param_Integer lets the
                // three named values appear in its menu. Reordering the inputs would break this
                // cast.
                var param2 = pManager[2] as Grasshopper.Kernel.Parameters.Param_Integer;
                param2.AddNamedValue("0 - 正常", 0);
                param2.AddNamedValue("1 - 粗体", 1);
                param2.AddNamedValue("2 - 斜体", 2);
            }

            protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
            {
                pManager.AddCurveParameter("曲线", "C", "Text outline curves", GH_ParamAccess.list);
                pManager.AddGenericParameter("DM文字", "DM_T", "Bakeable text", GH_ParamAccess.list);
            }

            protected override void SolveInstance(IGH_DataAccess DA)
            {
                string content = "RENRITIA";
                // There is no plane input, so text is always placed on world XY at the origin.
                Plane plane = Plane.WorldXY;
                string fontFace = null;
                int mode = 0;
                double textPointHeight = 5.0;
                bool closeLoops = true;

                if (!DA.GetData(0, ref content)) return;
                // An empty string ends the solve with no outputs.
                if (string.IsNullOrEmpty(content)) return;
                if (!DA.GetData(1, ref fontFace)) return;
                // An empty font name likewise ends the solve.
                if (fontFace.Length == 0) return;
                if (!DA.GetData(2, ref mode)) return;
                // Clamps the style into 0..2, e.g. 5 becomes 2 and -1 becomes 0, so it always maps
                // to one of the named values.
                mode = Math.Max(0, Math.Min(2, mode));
                if (!DA.GetData(3, ref textPointHeight)) return;
                // Only exactly zero is rejected; a negative height passes through to both the
                // outlines and the Text3d.
                if (textPointHeight == 0.0) return;
                if (!DA.GetData(4, ref closeLoops)) return;

                // Arguments are text, font, height, style, closeLoops, plane, then 1.0 as the
                // small-caps scale and 0.01 as the tolerance. The style integer follows the same
                // 0/1/2 meaning as the input.
                var outlines = Curve.CreateTextOutlines(content, fontFace, textPointHeight, mode, closeLoops, plane, 1.0, 0.01);

                var list = outlines.ToList();
                Rhino.Display.Text3d myTxt = new Rhino.Display.Text3d(content, plane, textPointHeight);

                // Bold and italic are set so the Text3d matches the style used for the outlines;
                // mode 0 leaves both false.
                if (mode == 1) myTxt.Bold = true;
                if (mode == 2) myTxt.Italic = true;
                myTxt.FontFace = fontFace;

                DM_Text txt = new DM_Text(myTxt);

                // Outlines go out in the order Rhino returned them, with no grouping per
                // character.
                DA.SetDataList(0, outlines);
                DA.SetData(1, txt);

                // Runs on every solve, so the DM_Text output's preview is hidden again even if a
                // user re-enabled it.
                Params.Output[1].Hidden = true;
            }

            protected override System.Drawing.Bitmap Icon
            {
                get
                {
                    return null;
                }
            }

            public override System.Guid ComponentGuid
            {
                get { return new Guid("bfdd7afb-832b-48b4-87d9-e391b1f5ad6c"); }
            }
        }

        /// <summary>
        /// Data internalising component: it has no outputs and works by writing into the persistent
        /// data of other params on the canvas.
        /// </summary>
        public class UtiDataInternaliseGhc : GH_Component
        {
            public UtiDataInternaliseGhc()
              : base("数据嵌入", "DataInt",
                "Internalise data into a param component.", "RENRITIA", "实用工具")
            { }

            public override GH_Exposure Exposure => GH_Exposure.tertiary;

            /// <summary>
            /// Adds a menu item that, for whichever of input 0 and input 2 has no wire, creates a
            /// matching object on the canvas and wires it in.
            /// </summary>
            protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
            {
                var m_start = new ToolStripMenuItem();
                m_start.Text = "自动展开电池";

                m_start.Click += (o, e) =>
                {
                    var doc = OnPingDocument();
                    if (doc != null)
                    {
                        // Checking SourceCount first keeps repeated clicks from adding duplicate
                        // Data params.
                        if (Params.Input[0].SourceCount == 0)
                        {
                            var p_data = Params.Input[0];
                            var newParam = new Param_GenericObject();
                            newParam.Name = p_data.Name;
                            newParam.NickName = p_data.Name;
                            newParam.CreateAttributes();
                            // Placed 75 pixels left of the input grip at the same height.
                            newParam.Attributes.Pivot = new PointF(p_data.Attributes.Pivot.X - 75.0F, p_data.Attributes.Pivot.Y - 0.0F);
                            doc.AddObject(newParam, false);
                            // Wiring the new Data param as a source makes it the target that
                            // SolveInstance will fill.
                            p_data.AddSource(newParam);
                        }
                        // Input 2 is the trigger input, which is meant to be fed by a Button.
                        if (Params.Input[2].SourceCount == 0)
                        {
                            var p_btn = Params.Input[2];
                            var newButton = new Grasshopper.Kernel.Special.GH_ButtonObject();
                            newButton.CreateAttributes();
                            // Placed 140 pixels left and 11 pixels up from the trigger input's
                            // grip.
                            newButton.Attributes.Pivot = new PointF(p_btn.Attributes.Pivot.X - 140.0F, p_btn.Attributes.Pivot.Y - 11.0F);
                            newButton.Name = p_btn.Name;
                            newButton.NickName = p_btn.Name;
                            doc.AddObject(newButton, false);
                            p_btn.AddSource(newButton);
                        }
                        // Recomputes so the newly wired sources are picked up at once.
                        ExpireSolution(recompute: true);
                    }
                };

                menu.Items.Add(m_start);
            }

            protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
            {
                pManager.AddGenericParameter("Data电池", "C", "Connect to a 'Data' param component where data to restore", GH_ParamAccess.list);
                pManager.AddGenericParameter("数据", "D", "Input data which to be internalised", GH_ParamAccess.tree);
                // Defaults to false, so nothing is written until the trigger is true; a Button is
                // true only for the solve its press starts.
                pManager.AddBooleanParameter("嵌入", "I", "Use 'Button' component.", GH_ParamAccess.item, false);

                // make certain param optional
                pManager[0].Optional = true;
                // Inputs 0 and 1 are optional so the component can sit unwired without an error;
                // input 2 has a default value instead.
                pManager[1].Optional = true;
            }

            protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
            {
            }

            /// <summary>
            /// When triggered, finds every floating Data param wired into input 0 and replaces its
            /// persistent data with a copy of the input tree.
            /// </summary>
            protected override void SolveInstance(IGH_DataAccess DA)
            {
                List<object> paramComponents = new List<object>();
                GH_Structure<IGH_Goo> items = new GH_Structure<IGH_Goo>();
                bool toBake = false;

                DA.GetDataList(0, paramComponents);
                DA.GetDataTree(1, out items);
                // Without a trigger value the method returns and no Data param is touched.
                if (!DA.GetData(2, ref toBake)) return;

                if (toBake)
                {
                    // 获取第一个输入参数的所有源组件（理论上只会有一个）
                    var inputParameter = this.Params.Input[0];
                    // Sources are the upstream params themselves, not the data they carry.
                    var sources = inputParameter.Sources;
                    List<Param_GenericObject> dataParams = new List<Param_GenericObject>();

                    // 遍历输入参数上的所有源组件
                    foreach (var source in sources)
                    {
                        // 获取源组件的拥有者组件实例
                        IGH_DocumentObject sourceComponentObj = source.Attributes.GetTopLevel.DocObject;

                        // GetTopLevel.DocObject is the param itself when it floats on the canvas,
                        // but the owning component when the wire comes from a component output, so
                        // such sources fail the cast below.
                        bool flag = true;

                        // 检查源组件是否为 Data 组件
                        var sourceComponentDataObj = sourceComponentObj as Param_GenericObject;
                        if (sourceComponentDataObj == null)
                            flag = false;

                        // 如果源组件为 Data 组件
                        if (flag)
                        {
                            dataParams.Add(sourceComponentDataObj);
                        }
                        else
                        {
                            // One warning per rejected source; the remaining Data params are still
                            // filled.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input 'Component' MUST be 'Data' param component.");
                        }
                    }

                    // 遍历相关的所有 Data 组件
                    foreach (var p in dataParams)
                    {
                        // 将该 Data 组件的数据清空
                        p.PersistentData.ClearData();

                        // 重新将数据加入该 Data 组件
                        for (int index = 0; index < items.Branches.Count; index++)
                        {
                            foreach (var item in items.Branches[index])
                            {
                                GH_Curve curveItem = item as GH_Curve;
                                if (curveItem != null)
                                {
                                    // Curves, surfaces, breps, meshes and SubDs are duplicated so
                                    // the Data param holds its own geometry instead of sharing the
                                    // instance held upstream; any other goo is appended as the
                                    // same instance.
                                    p.PersistentData.Append(new GH_Curve(curveItem.Value.DuplicateCurve()), items.Paths[index]);
                                }
                                else
                                {
                                    GH_Surface surfaceItem = item as GH_Surface;
                                    if (surfaceItem != null)
                                        p.PersistentData.Append(new GH_Surface(surfaceItem.Value.DuplicateBrep()), items.Paths[index]);
                                    else
                                    {
                                        GH_Brep brepItem = item as GH_Brep;
                                        if (brepItem != null)
                                            p.PersistentData.Append(new GH_Brep(brepItem.Value.DuplicateBrep()), items.Paths[index]);
                                        else
                                        {
                                            GH_Mesh meshItem = item as GH_Mesh;
                                            if (meshItem != null)
                                                p.PersistentData.Append(new GH_Mesh(meshItem.Value.DuplicateMesh()), items.Paths[index]);
                                            else
                                            {
                                                GH_SubD subDItem = item as GH_SubD;
                                                if (subDItem != null)
                                                {
                                                    // Duplicate returns GeometryBase, hence the cast
                                                    // back to SubD on the next line.
                                                    var duplicationCopy = subDItem.Value.Duplicate();
                                                    p.PersistentData.Append(new GH_SubD((SubD)duplicationCopy), items.Paths[index]);
                                                }
                                                else
                                                    p.PersistentData.Append(item, items.Paths[index]);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // 强制更新该 Data 组件
                        OnPingDocument()?.ScheduleSolution(1, d =>
                        {
                            p.ExpireSolution(false);
                            p.VolatileData.ClearData();
                        });
                    }
                }
            }

            protected override System.Drawing.Bitmap Icon
            {
                get
                {
                    // Null again leaves the default icon in use.
                    return null;
                }
            }

            public override Guid ComponentGuid
            {
                // Identifies this component type in saved files; it must stay fixed for existing
                // definitions to load.
                get { return new Guid("0B475F64-53A6-466D-BFA1-F8107C90E617"); }
            }
        }
    }
}
