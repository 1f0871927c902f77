/*
 * Turns one input object (a point, line, curve, vector or rectangle) into a Rhino light on a
 * "Lights" layer of the active Rhino document whenever Run is true, and records each added light's
 * Guid. Before every new solution, BeforeSolveInstance deletes the lights recorded during the
 * previous one, so the lights in the model follow the current inputs rather than piling up. A
 * context-menu item wires default source objects into any unconnected inputs and re-solves. When
 * Refresh is true and the active viewport is in Raytraced mode, the viewport is briefly switched
 * to Rendered and back so the new lighting is picked up.
 */
using RENRITIA.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// 光源创建
    /// </summary>
    public class RenderLightCreateGhc : GH_Component
    {
        /// <summary>
        /// Guids of the Rhino objects added by SolveInstance since the last BeforeSolveInstance.
        /// Every solve iteration in one solution appends here, and all of them are removed together
        /// before the next solution.
        /// </summary>
        private List<Guid> _lightIds = new List<Guid>();
        public RenderLightCreateGhc() : base("光源创建", "LightCreate", "Create lights for render", "RENRITIA", "渲染") { }
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Runs once per solution, before any SolveInstance iteration. It deletes every recorded
        /// light quietly, ignores the Delete result for objects already removed by hand, then
        /// clears the list so the coming iterations start from empty.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            foreach (Guid id in _lightIds)
                doc.Objects.Delete(id, true);
            _lightIds.Clear();
        }
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem itemButton = new ToolStripMenuItem();
            itemButton.Text = "自动展开电池";
            // For each of the five inputs that has no wire, this creates a matching source object,
            // places it left of that input's grip, adds it to the canvas and connects it. Inputs
            // that already have sources are left alone.
            itemButton.Click += (o, e) =>
            {
                //默认的颜色输入参数
                GH_Document doc = this.OnPingDocument();//电池所在的文档
                if (doc != null)
                {
                    if (Params.Input[0].SourceCount == 0)
                    {
                        var param = Params.Input[0];
                        Param_Point basePoint = new Param_Point();
                        basePoint.CreateAttributes();
                        basePoint.Name = param.Name;
                        basePoint.NickName = param.Name;
                        // Pivot offsets are canvas units relative to the input's pivot. For
                        // example, an input grip at (500, 200) puts the point parameter at (430,
                        // 200).
                        basePoint.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 70, (float)param.Attributes.Pivot.Y - 0);
                        doc.AddObject(basePoint, false, int.MaxValue);
                        param.AddSource(basePoint);
                    }
                    if (Params.Input[1].SourceCount == 0)
                    {
                        var param = Params.Input[1];
                        GH_ColourSwatch colorSwatch = new GH_ColourSwatch();
                        colorSwatch.CreateAttributes();
                        // The swatch is white, matching the default colour registered for input 1.
                        colorSwatch.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 100, (float)param.Attributes.Pivot.Y - 10);
                        colorSwatch.Name = "C";
                        colorSwatch.NickName = "C";
                        colorSwatch.SwatchColour = System.Drawing.Color.White;
                        doc.AddObject(colorSwatch, false, int.MaxValue);
                        param.AddSource(colorSwatch);
                    }
                    if (Params.Input[2].SourceCount == 0)
                    {
                        var param = Params.Input[2];
                        GH_NumberSlider numberSlidder = new GH_NumberSlider();
                        numberSlidder.CreateAttributes();
                        numberSlidder.Name = param.Name;
                        numberSlidder.NickName = param.Name;
                        // Sets a 0–10 range with two decimals. The starting value is copied from
                        // the input's first persistent value, which is the registered default of 1
                        // unless the user changed it.
                        numberSlidder.Slider.Minimum = 0;
                        numberSlidder.Slider.Maximum = 10;
                        numberSlidder.Slider.DecimalPlaces = 2;
                        var paramData = param as GH_PersistentParam<GH_Number>;
                        numberSlidder.SetSliderValue((decimal)paramData.PersistentData.Branches[0][0].Value);
                        numberSlidder.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 195, (float)param.Attributes.Pivot.Y - 10);
                        doc.AddObject(numberSlidder, false, int.MaxValue);
                        param.AddSource(numberSlidder);
                    }
                    if (Params.Input[3].SourceCount == 0)
                    {
                        var param = Params.Input[3];
                        // A button sends true only while pressed, so Refresh runs once per click
                        // instead of on every solve.
                        GH_ButtonObject button = new GH_ButtonObject();
                        button.CreateAttributes();
                        button.Name = param.Name;
                        button.NickName = param.Name;
                        button.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 130, (float)param.Attributes.Pivot.Y - 11);
                        doc.AddObject(button, false, int.MaxValue);
                        param.AddSource(button);
                    }
                    if (Params.Input[4].SourceCount == 0)
                    {
                        var param = Params.Input[4];
                        GH_BooleanToggle pointAddShow = new GH_BooleanToggle();
                        pointAddShow.CreateAttributes();
                        pointAddShow.Name = param.Name;
                        pointAddShow.NickName = param.Name;
                        // Copies the input's persistent boolean, false by default, so Run stays
                        // off until the user flips the toggle.
                        var paramData = param as GH_PersistentParam<GH_Boolean>;
                        pointAddShow.Value = (bool)paramData.PersistentData.Branches[0][0].Value;
                        pointAddShow.Attributes.Pivot = new PointF((float)param.Attributes.Pivot.X - 130, (float)param.Attributes.Pivot.Y - 11);
                        doc.AddObject(pointAddShow, false, int.MaxValue);
                        param.AddSource(pointAddShow);
                    }
                    // Re-solves with the newly connected sources in place.
                    this.ExpireSolution(true);
                }
            };
            menu.Items.Add(itemButton);//添加自定义添加输入端选项
        }

        /// <summary>
        /// The input indices 0–4 are hard-coded in both the menu handler and SolveInstance, so
        /// reordering inputs means updating all three places.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // A generic parameter keeps the incoming Goo type, so SolveInstance can choose the
            // light style by testing that type.
            pManager.AddGenericParameter("点线", "G", "Point, Line, Vector, Rectangle", GH_ParamAccess.item);
            pManager.AddColourParameter("颜色", "C", "Colour of light", GH_ParamAccess.item, Color.White);
            pManager.AddNumberParameter("强度", "I", "Intensity of light", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("刷新", "R", "True = Refresh viewport. Use it in Raytraced mode", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// There are no outputs; the only results are the lights added to the Rhino document.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object geometry = new object();
            Color colour = new Color();
            double intensity = double.NaN;
            bool refresh = false;
            bool run = false;

            //输入
            if (!DA.GetData(0, ref geometry)) return;
            // If any input has no data, this iteration returns before creating a light.
            if (!DA.GetData(1, ref colour)) return;
            if (!DA.GetData(2, ref intensity)) return;
            if (!DA.GetData(3, ref refresh)) return;
            if (!DA.GetData(4, ref run)) return;

            RhinoDoc redDoc = RhinoDoc.ActiveDoc;

            if (run)
            {
                // The type tests below are separate ifs on distinct Goo classes, so at most one of
                // them configures this light. Colour goes to the diffuse, ambient and specular
                // channels alike.
                Light rhLight = new Light();

                if (geometry is GH_Point)//点
                {
                    Point3d actualGeometry = new Point3d();
                    GH_Convert.ToPoint3d(geometry, ref actualGeometry, GH_Conversion.Both);
                    rhLight.LightStyle = LightStyle.WorldPoint;
                    rhLight.Location = actualGeometry;
                    rhLight.Diffuse = colour;
                    rhLight.Ambient = colour;
                    rhLight.Specular = colour;
                    rhLight.Intensity = intensity;
                    rhLight.Name = "Point light";
                }

                // A line becomes a linear light that starts at its From point and uses its full
                // direction vector as Length. For example, (0,0,0)–(4,0,0) gives Length (4,0,0).
                // Width is fixed at (1,1,1).
                if (geometry is GH_Line)//线
                {
                    Line actualGeometry = new Line();
                    GH_Convert.ToLine(geometry, ref actualGeometry, GH_Conversion.Both);
                    rhLight.LightStyle = LightStyle.WorldLinear;
                    rhLight.Location = actualGeometry.From;
                    rhLight.Width = new Vector3d(1, 1, 1);
                    rhLight.Length = actualGeometry.Direction;
                    rhLight.Diffuse = colour;
                    rhLight.Ambient = colour;
                    rhLight.Specular = colour;
                    rhLight.Intensity = intensity;
                    rhLight.Name = "Linear";
                }

                // Only the curve's end points are used, so Length is the chord. For example, an
                // arc from (0,0,0) to (2,0,0) gives Length (2,0,0) however much it bulges.
                if (geometry is GH_Curve)//曲线
                {
                    Curve actualGeometry = null;
                    GH_Convert.ToCurve(geometry, ref actualGeometry, GH_Conversion.Both);
                    rhLight.LightStyle = LightStyle.WorldLinear;
                    rhLight.Location = actualGeometry.PointAtStart;
                    rhLight.Width = new Vector3d(1, 1, 1);
                    rhLight.Length = new Vector3d(actualGeometry.PointAtEnd) - new Vector3d(actualGeometry.PointAtStart);
                    rhLight.Diffuse = colour;
                    rhLight.Ambient = colour;
                    rhLight.Specular = colour;
                    rhLight.Intensity = intensity;
                    rhLight.Name = "Linear";
                }

                // A vector sets only the Direction of a directional light; no location is
                // assigned.
                if (geometry is GH_Vector)//向量
                {
                    Vector3d actualGeometry = new Vector3d();
                    GH_Convert.ToVector3d(geometry, ref actualGeometry, GH_Conversion.Both);
                    rhLight.LightStyle = LightStyle.WorldDirectional;
                    rhLight.Direction = actualGeometry;
                    rhLight.Diffuse = colour;
                    rhLight.Ambient = colour;
                    rhLight.Specular = colour;
                    rhLight.Intensity = intensity;
                    rhLight.Name = "Directional";
                }

                // Corner 0 is the light's origin, the edge to corner 1 is Width and the edge to
                // corner 3 is Length. For example, a 4×2 rectangle at the origin in XY has corners
                // (0,0), (4,0), (4,2), (0,2), giving Width (4,0,0) and Length (0,2,0).
                if (geometry is GH_Rectangle)//矩形
                {
                    Rectangle3d actualGeometry = new Rectangle3d();
                    GH_Convert.ToRectangle3d(geometry, ref actualGeometry, GH_Conversion.Both);
                    rhLight.LightStyle = LightStyle.WorldRectangular;
                    rhLight.Location = actualGeometry.Corner(0);
                    rhLight.Width = new Vector3d(actualGeometry.Corner(1)) - new Vector3d(actualGeometry.Corner(0));
                    rhLight.Length = new Vector3d(actualGeometry.Corner(3)) - new Vector3d(actualGeometry.Corner(0));
                    rhLight.Diffuse = colour;
                    rhLight.Ambient = colour;
                    rhLight.Specular = colour;
                    rhLight.Intensity = intensity;
                    rhLight.Name = "Rectangular";
                }
                //属性设置。图层。
                int layerIndex = 0;
                // Reuses the "Lights" layer if one exists, otherwise creates it in white and uses
                // the index that Add returns.
                if (redDoc.Layers.FindName("Lights") != null)
                    layerIndex = redDoc.Layers.FindName("Lights").Index;
                else
                    layerIndex = redDoc.Layers.Add("Lights", Color.White);

                // Starts from the document's default attributes and overrides only the layer. The
                // new object's Guid is then recorded so the next BeforeSolveInstance can delete
                // it.
                ObjectAttributes attr = redDoc.CreateDefaultAttributes();
                attr.LayerIndex = layerIndex;
                //添加模型，记录添加模型Guid
                _lightIds.Add(redDoc.Objects.Add(rhLight, attr));
            }
            if (refresh)
            {
                //光线追踪种特殊流程刷新视图
                Rhino.DocObjects.Tables.ViewTable views = redDoc.Views;
                // Acts on the active viewport of the active view only.
                Rhino.Display.RhinoView currentView = views.ActiveView;
                Rhino.Display.RhinoViewport viewport = currentView.ActiveViewport;

                // The current mode is captured before switching so it can be restored afterwards.
                Rhino.Display.DisplayModeDescription mode = viewport.DisplayMode;
                // The mode is matched by its English name. Switching to Rendered, expiring the
                // preview and switching back forces the raytraced view to rebuild with the changed
                // lights.
                if (viewport.DisplayMode.EnglishName == "Raytraced") // Raytraced mode will block ghuser changes.
                {
                    viewport.DisplayMode = Rhino.Display.DisplayModeDescription.FindByName("Rendered");
                    ExpirePreview(true);
                    viewport.DisplayMode = mode;
                }
            }
        }

        protected override Bitmap Icon => Resources.RenderLightCreateIcon;
        /// <summary>
        /// Grasshopper uses this Guid to identify the component in saved definitions, so it must
        /// stay the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C36DCA6A-691D-4C5A-A2B3-7C1639416A4B");
    }
}
