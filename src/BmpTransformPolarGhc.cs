/*
 * A Grasshopper component that converts a bitmap between rectangular and polar layouts with
 * Accord.NET's TransformToPolar and TransformFromPolar filters. SolveInstance reads eleven inputs,
 * clamps the mode and fill values, and returns the input bitmap unchanged unless the run toggle is
 * true. When it runs, it resizes a clone to the working width and height, then applies the chosen
 * filter the requested number of times. The context-menu item places a slider, colour swatch or
 * toggle beside each unconnected input from index 2 on, preset to that input's stored value, and
 * wires it in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.GUI.Canvas;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;
using Grasshopper.Kernel.Geometry;
using Rhino.Geometry;

using Accord.Imaging.Filters;
using RENRITIA.Properties;
using Grasshopper.Kernel.Parameters;
using System.Resources;
using System.Windows.Forms;
using Grasshopper.Kernel.Special;

namespace RENRITIA.DMComponent {
	public class BmpTransformPolarGhc : GH_Component {

		public BmpTransformPolarGhc() : base("位图极坐标转换", "BmpTransPolar",
		"Transform rectangle image to/from polar coordinates",
		"RENRITIA", "位图") { }

		/// <summary>
		/// Places the component in the fourth exposure group of its panel.
		/// </summary>
		public override Grasshopper.Kernel.GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }

		/// <summary>
		/// Adds one menu entry. Clicking it does nothing when the component is not in a document.
		/// </summary>
		protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) {

			ToolStripMenuItem item = new ToolStripMenuItem();
			item.Text = "自动展开电池";
			item.Click += delegate (object sender, EventArgs e) {

				GH_Document doc = this.OnPingDocument();
				if (doc != null) {


					// Each block only acts on an input with no sources, so clicking again never
					// duplicates widgets on inputs that are already wired. Inputs 0 and 1 never
					// get a widget.
					if (Params.Input[2].SourceCount == 0) {
						IGH_Param param = Params.Input[2];
						//create slider object and add it to the canvas
						GH_NumberSlider slider = new GH_NumberSlider();
						slider.CreateAttributes();
						slider.Name = param.Name;
						slider.NickName = param.Name;
						slider.Slider.Minimum = 0;
						slider.Slider.Maximum = 1500;
						slider.Slider.DecimalPlaces = 0;
						// Takes the slider's start value from the first item of the parameter's
						// persistent data. That item is the default registered in
						// RegisterInputParams unless the user changed it, so W starts at 0.
						GH_PersistentParam<GH_Integer> valP = param as GH_PersistentParam<GH_Integer>;
						slider.SetSliderValue(valP.PersistentData.Branches[0][0].Value);
						// Puts the widget about 200 units to the left of the input's pivot so it
						// sits beside the component.
						slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
						doc.AddObject(slider, false, int.MaxValue);
						param.AddSource(slider);

					}

					if (Params.Input[3].SourceCount == 0) {
						IGH_Param param = Params.Input[3];
						//create slider object and add it to the canvas
						GH_NumberSlider slider = new GH_NumberSlider();
						slider.CreateAttributes();
						slider.Name = param.Name;
						slider.NickName = param.Name;
						slider.Slider.Minimum = 0;
						slider.Slider.Maximum = 1500;
						slider.Slider.DecimalPlaces = 0;
						GH_PersistentParam<GH_Integer> valP = param as GH_PersistentParam<GH_Integer>;
						slider.SetSliderValue(valP.PersistentData.Branches[0][0].Value);
						slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
						doc.AddObject(slider, false, int.MaxValue);
						param.AddSource(slider);

					}

					// The swatch starts as black, which matches the fill colour default, instead
					// of reading the stored value like the sliders do.
					if (Params.Input[4].SourceCount == 0) {
						IGH_Param param = Params.Input[4];
						//create colour swatch and add it to the canvas
						GH_ColourSwatch swatch = new GH_ColourSwatch();
						swatch.CreateAttributes();

						swatch.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 100, param.Attributes.Pivot.Y - 10);
						swatch.Name = "C";
						swatch.NickName = "C";
						swatch.SwatchColour = Color.Black;
						doc.AddObject(swatch, false, int.MaxValue);
						param.AddSource(swatch);

					}

					// The angle slider covers 0 to 2π radians with two decimals, the same unit
					// SolveInstance expects before converting to degrees.
					if (Params.Input[5].SourceCount == 0) {
						IGH_Param param = Params.Input[5];
						//create slider object and add it to the canvas
						GH_NumberSlider slider = new GH_NumberSlider();
						slider.CreateAttributes();
						slider.Name = param.Name;
						slider.NickName = param.Name;
						slider.Slider.Minimum = 0;
						slider.Slider.Maximum = (decimal)(Math.PI * 2);
						slider.Slider.DecimalPlaces = 2;
						GH_PersistentParam<GH_Number> valP = param as GH_PersistentParam<GH_Number>;
						// Number inputs hold doubles, but the slider needs a decimal, hence the
						// cast.
						slider.SetSliderValue((decimal)valP.PersistentData.Branches[0][0].Value);
						var snapList = new List<Grasshopper.GUI.Base.SliderSnapRange>();

						snapList.Add(new Grasshopper.GUI.Base.SliderSnapRange(new decimal(1267866477, 3657, 0, false, 13)));
						snapList.Add(new Grasshopper.GUI.Base.SliderSnapRange(new decimal(-412474237, 73145, 0, false, 14)));
						snapList.Add(new Grasshopper.GUI.Base.SliderSnapRange(new decimal(-618711355, 109718, 0, false, 14)));



						slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
						doc.AddObject(slider, false, int.MaxValue);
						param.AddSource(slider);
					}

					// The fill slider runs 0 to 1, the same range SolveInstance clamps F to.
					if (Params.Input[6].SourceCount == 0) {
						IGH_Param param = Params.Input[6];
						//create slider object and add it to the canvas
						GH_NumberSlider slider = new GH_NumberSlider();
						slider.CreateAttributes();
						slider.Name = param.Name;
						slider.NickName = param.Name;
						slider.Slider.Minimum = 0;
						slider.Slider.Maximum = 1;
						slider.Slider.DecimalPlaces = 2;
						GH_PersistentParam<GH_Number> valP = param as GH_PersistentParam<GH_Number>;
						slider.SetSliderValue((decimal)valP.PersistentData.Branches[0][0].Value);
						slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
						doc.AddObject(slider, false, int.MaxValue);
						param.AddSource(slider);
					}


					// Boolean inputs get toggles that copy the parameter's current stored value.
					if (Params.Input[7].SourceCount == 0) {
						IGH_Param param = Params.Input[7];
						//create boolean toggle and add it to canvas
						GH_BooleanToggle toggle = new GH_BooleanToggle();
						toggle.CreateAttributes();

						toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
						toggle.Name = param.Name;
						toggle.NickName = param.Name;
						GH_PersistentParam<GH_Boolean> boolP = param as GH_PersistentParam<GH_Boolean>;
						toggle.Value = (boolP.PersistentData.Branches[0][0]).Value;
						doc.AddObject(toggle, false, int.MaxValue);
						param.AddSource(toggle);
					}

					if (Params.Input[8].SourceCount == 0) {
						IGH_Param param = Params.Input[8];
						//create boolean toggle and add it to canvas
						GH_BooleanToggle toggle = new GH_BooleanToggle();
						toggle.CreateAttributes();

						toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
						toggle.Name = param.Name;
						toggle.NickName = param.Name;
						GH_PersistentParam<GH_Boolean> boolP = param as GH_PersistentParam<GH_Boolean>;
						toggle.Value = (boolP.PersistentData.Branches[0][0]).Value;
						doc.AddObject(toggle, false, int.MaxValue);
						param.AddSource(toggle);
					}

					// The iteration slider is capped at 10 whole steps.
					if (Params.Input[9].SourceCount == 0) {
						IGH_Param param = Params.Input[9];
						//create slider object and add it to the canvas
						GH_NumberSlider slider = new GH_NumberSlider();
						slider.CreateAttributes();
						slider.Name = param.Name;
						slider.NickName = param.Name;
						slider.Slider.Minimum = 0;
						slider.Slider.Maximum = 10;
						slider.Slider.DecimalPlaces = 0;
						GH_PersistentParam<GH_Integer> valP = param as GH_PersistentParam<GH_Integer>;
						slider.SetSliderValue(valP.PersistentData.Branches[0][0].Value);
						slider.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 200, param.Attributes.Pivot.Y - 10);
						doc.AddObject(slider, false, int.MaxValue);
						param.AddSource(slider);
					}

					if (Params.Input[10].SourceCount == 0) {
						IGH_Param param = Params.Input[10];
						//create boolean toggle and add it to canvas
						GH_BooleanToggle toggle = new GH_BooleanToggle();
						toggle.CreateAttributes();

						toggle.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 130, param.Attributes.Pivot.Y - 11);
						toggle.Name = param.Name;
						toggle.NickName = param.Name;
						GH_PersistentParam<GH_Boolean> boolP = param as GH_PersistentParam<GH_Boolean>;
						toggle.Value = (boolP.PersistentData.Branches[0][0]).Value;
						doc.AddObject(toggle, false, int.MaxValue);
						param.AddSource(toggle);
					}

					// Forces a recompute so the new sources feed the component at once.
					ExpireSolution(true);
				}
			};
			menu.Items.Add(item);
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager) {
			pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
			// Defaults to 1, Polar To XY. SolveInstance clamps any other integer into 0 or 1.
			pManager.AddIntegerParameter("模式", "M", "0 - XY To Polar, 1 - Polar To XY", GH_ParamAccess.item, 1);
			pManager.AddIntegerParameter("宽", "W", "Width for internal transform. If input = 0, use original width.", GH_ParamAccess.item, 0);
			pManager.AddIntegerParameter("高", "H", "Height for internal transform. If input = 0, use original height.", GH_ParamAccess.item, 0);
			pManager.AddColourParameter("颜色", "C", "Fill colour", GH_ParamAccess.item, Color.Black);
			pManager.AddNumberParameter("角度", "A", "Rotate angle", GH_ParamAccess.item, 0);
			pManager.AddNumberParameter("填充", "F", "0 - Shape occupy entire area, 1 - Shape ideal circle", GH_ParamAccess.item, 1);
			pManager.AddBooleanParameter("方向", "D", "False = Clockwise direction, True = Counter clockwise direction.", GH_ParamAccess.item, false);
			pManager.AddBooleanParameter("反转", "T", "True = Top to the center of the result image; otherwise it goes to the edge.", GH_ParamAccess.item, false);
			pManager.AddIntegerParameter("迭代", "I", "Iteration", GH_ParamAccess.item, 1);
			pManager.AddBooleanParameter("计算", "R", "True = Run filter", GH_ParamAccess.item, false);


			// Named values let a value list or the input menu offer the two modes by label.
			Param_Integer eMode = (Param_Integer)pManager[1];
			eMode.AddNamedValue("0 - XY To Polar", 0);
			eMode.AddNamedValue("1 - Polar To XY", 1);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
			pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
			pManager.AddColourParameter("颜色", "C", "Fill colour", GH_ParamAccess.item);
			pManager.AddTextParameter("信息", "I", "message", GH_ParamAccess.item);
		}

		/// <summary>
		/// The outputs are the bitmap (transformed or passed through), the fill colour as given,
		/// and a status text.
		/// </summary>
		protected override void SolveInstance(IGH_DataAccess DA) {

			DM_Bitmap bmp = null;
			int mode = 0;
			int width = 0;
			int height = 0;
			Color fc = Color.Black;
			double angle = double.NaN;
			double a_radius = double.NaN;
			bool flip = false;
			bool topCenter = false;
			int iteration = 0;
			bool toggle = false;

			// If any input has no usable data, the method returns before setting outputs, so all
			// three outputs stay empty.
			if (!DA.GetData<DM_Bitmap>(0, ref bmp)) {
				return;
			}
			if (!DA.GetData<int>(1, ref mode)) {
				return;
			}
			// Forces the mode into 0 or 1. For example, 5 becomes 1 and -3 becomes 0.
			mode = Math.Max(0, Math.Min(1, mode));

			if (!DA.GetData<int>(2, ref width)) {
				return;
			}

			if (!DA.GetData<int>(3, ref height)) {
				return;
			}

			if (!DA.GetData<Color>(4, ref fc)) {
				return;
			}

			if (!DA.GetData<double>(5, ref angle)) {
				return;
			}

			if (!DA.GetData<double>(6, ref a_radius)) {
				return;
			}
			// Clamps the fill depth into 0 to 1. For example, 1.7 becomes 1.0.
			a_radius = Math.Max(0.0d, Math.Min(1.0d, a_radius));

			if (!DA.GetData<bool>(7, ref flip)) {
				return;
			}

			if (!DA.GetData<bool>(8, ref topCenter)) {
				return;
			}

			if (!DA.GetData<int>(9, ref iteration)) {
				return;
			}

			if (!DA.GetData<bool>(10, ref toggle)) {
				return;
			}

			// The message stays null when R is false, which clears the component's label and
			// leaves the text output empty.
			string message = null;
			if (toggle) {


				Bitmap bitmap = bmp.Bmp;
				// The filters work on a copy, so the bitmap held by the incoming DM_Bitmap is not
				// the one handed to them.
				Bitmap imageClone = (Bitmap)bitmap.Clone();
				// A zero W or H falls back to the source size. For example, W=0 and H=300 on an
				// 800x600 image gives 800x300.
				if (width == 0) width = bitmap.Width;
				if (height == 0) height = bitmap.Height;

				// The resize sets the resolution the polar filter samples from, not the output
				// size.
				ResizeBilinear filterSize = new ResizeBilinear(width, height);
				imageClone = filterSize.Apply(imageClone);

				if (mode == 0) {
					message = "XY To Polar" + "\r\n" + "iteration: " + iteration;
					TransformToPolar filter = new TransformToPolar();

					filter.UseOriginalImageSize = false;
					// The output is always the source's original size. For example, an 800x600
					// source with W=200 and H=150 is sampled at 200x150 but returned at 800x600.
					filter.NewSize = new Size(bitmap.Width, bitmap.Height);
					filter.FillColor = fc;
					// Converts the radian input to degrees for the filter. For example, π/2
					// becomes 90.
					filter.OffsetAngle = angle * 180.0 / Math.PI;;
					filter.CirlceDepth = a_radius;
					filter.MapBackwards = flip;
					filter.MapFromTop = topCenter;
					// Each pass feeds the previous result back in. An iteration of 0 or less skips
					// the loop and outputs only the resized clone.
					for (int i = 0; i < iteration; i++) imageClone = filter.Apply(imageClone);
				}

				// The reverse mapping sets no fill colour, so C only affects mode 0.
				if (mode == 1) {
					message = "Polar To XY" + "\r\n" + "iteration: " + iteration;
					TransformFromPolar filter = new TransformFromPolar();
					filter.UseOriginalImageSize = false;
					filter.NewSize = new Size(bitmap.Width, bitmap.Height);
					filter.OffsetAngle = angle * 180.0 / Math.PI; ;
					filter.CirlceDepth = a_radius;
					filter.MapBackwards = flip;
					filter.MapFromTop = topCenter;
					for (int i = 0; i < iteration; i++) imageClone = filter.Apply(imageClone);
				}


				// The output is wrapped in a new DM_Bitmap. Without this line the untouched input
				// would be returned.
				bmp = new DM_Bitmap(imageClone);

			}
			// Shows the mode and iteration count as the label under the component.
			Message = message;
			DA.SetData(0, bmp);
			// The fill colour is passed through whether or not the filter ran.
			DA.SetData(1, fc);
			DA.SetData(2, message);
		}

		protected override Bitmap Icon => Resources.BmpTransformPolarIcon;

		/// <summary>
		/// Saved documents find the component by this fixed identifier, so changing it breaks
		/// existing files.
		/// </summary>
		public override Guid ComponentGuid => new Guid("4BAB5FB6-BE9F-48AE-A369-E04B019BD327");
	}
}
