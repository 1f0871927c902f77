/*
 * A Grasshopper component that cuts a cup-shaped brep with flat cutters placed at offsets from a
 * bottom plane and a top plane, then sorts the pieces into end pieces and a middle piece.
 * SolveInstance reads and clamps the inputs and falls back to bounding-box planes when fewer than
 * two planes are supplied. It offsets up to four planes, turns each into a large planar cutter
 * through DM_Brep, splits the brep, and chooses pieces by index depending on which distances are
 * zero. A context-menu item wires panels and a toggle to unconnected inputs and then triggers a
 * new solution.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Rhino;
using Rhino.Geometry;

namespace RENRITIA
{

	/// <summary>
	/// Inherits from GH_Component
	/// </summary>
	public class CupSplitGhc : GH_Component
	{

		#region Constructor
		/// <summary>
		/// Sets the display name, nickname, description, tab "RENRITIA" and subcategory.
		/// </summary>
		public CupSplitGhc() : base("杯身分割", "CupSplit", "分割一个杯身 Split a cup surface", "RENRITIA", "杯子") { }
		#endregion

		public override GH_Exposure Exposure
		{
			get
			{
				return GH_Exposure.primary;
			}
		}

		protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
		{
			ToolStripMenuItem menuItem = new ToolStripMenuItem();
			menuItem.Text = "自动展开电池";
			// Inputs 2 to 5 (distances and gaps) and input 7 (run flag) each get a panel or
			// toggle, but only when nothing is wired to them; tolerance (input 6) is skipped. Each
			// new control is placed to the left of its input grip and starts from the parameter's
			// current value.
			menuItem.Click += delegate (object o, EventArgs e)
			{
				GH_Document owner = OnPingDocument();
				// A component that is not yet in a document has nowhere to add objects, so the
				// handler exits.
				if (owner == null)
				{
					return;
				}
				if (Params.Input[2].SourceCount == 0)
				{
					IGH_Param param = Params.Input[2];
					GH_Panel panel = new GH_Panel();
					panel.CreateAttributes();
					panel.Name = param.Name;
					panel.NickName = param.Name;
					panel.Properties.DrawPaths = false;
					// The panel text is the first item of the first branch of persistent data,
					// which for these inputs is the registered default of 0.1 unless the user has
					// changed it.
					panel.SetUserText((param as GH_PersistentParam<GH_Number>).PersistentData.Branches[0][0].Value.ToString());
					panel.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19);
					panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
					// The false argument adds the panel without updating the document at once;
					// wiring follows, and the final ExpireSolution recomputes.
					owner.AddObject(panel, false);
					param.AddSource(panel);
				}
				if (Params.Input[3].SourceCount == 0)
				{
					IGH_Param param = Params.Input[3];
					GH_Panel panel = new GH_Panel();
					panel.CreateAttributes();
					panel.Name = param.Name;
					panel.NickName = param.Name;
					panel.Properties.DrawPaths = false;
					panel.SetUserText((param as GH_PersistentParam<GH_Number>).PersistentData.Branches[0][0].Value.ToString());
					panel.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19);
					panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
					owner.AddObject(panel, false);
					param.AddSource(panel);
				}
				if (Params.Input[4].SourceCount == 0)
				{
					IGH_Param param = Params.Input[4];
					GH_Panel panel = new GH_Panel();
					panel.CreateAttributes();
					panel.Name = param.Name;
					panel.NickName = param.Name;
					panel.Properties.DrawPaths = false;
					panel.SetUserText((param as GH_PersistentParam<GH_Number>).PersistentData.Branches[0][0].Value.ToString());
					panel.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19);
					panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
					owner.AddObject(panel, false);
					param.AddSource(panel);
				}
				if (Params.Input[5].SourceCount == 0)
				{
					IGH_Param param = Params.Input[5];
					GH_Panel panel = new GH_Panel();
					panel.CreateAttributes();
					panel.Name = param.Name;
					panel.NickName = param.Name;
					panel.Properties.DrawPaths = false;
					panel.SetUserText((param as GH_PersistentParam<GH_Number>).PersistentData.Branches[0][0].Value.ToString());
					panel.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 110, param.Attributes.Pivot.Y - 19);
					panel.Attributes.Bounds = new System.Drawing.RectangleF(0, 0, 60, 20);
					owner.AddObject(panel, false);
					param.AddSource(panel);
				}
				if (Params.Input[7].SourceCount == 0)
				{
					IGH_Param param = Params.Input[7];
					GH_BooleanToggle boolToggle = new GH_BooleanToggle();
					boolToggle.CreateAttributes();
					boolToggle.Name = param.Name;
					boolToggle.NickName = param.Name;
					// The toggle copies the run flag's persistent value, which defaults to true.
					boolToggle.Value = (param as GH_PersistentParam<GH_Boolean>).PersistentData.Branches[0][0].Value;
					boolToggle.Attributes.Pivot = new System.Drawing.PointF(param.Attributes.Pivot.X - 140, param.Attributes.Pivot.Y - 11);
					owner.AddObject(boolToggle, false);
					param.AddSource(boolToggle);
				}

				// Expires this component and recomputes it so the newly wired sources feed the
				// next solution.
				ExpireSolution(true);
			};
			menu.Items.Add(menuItem);
		}

		/// <summary>
		/// Registers all the input parameters for this component.
		/// </summary>
		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddBrepParameter("杯子基本体", "BB", "Basic brep to split", GH_ParamAccess.item);
			// Only the first and last planes of this list are used, as bottom and top.
			pManager.AddPlaneParameter("底和顶平面*", "Pls*", "Bottom plane and top plane", GH_ParamAccess.list);
			pManager.AddNumberParameter("下边距", "DB", "Distance to bottom", GH_ParamAccess.item, 0.1);
			pManager.AddNumberParameter("上边距", "DT", "Distance to top", GH_ParamAccess.item, 0.1);
			pManager.AddNumberParameter("下桥距", "GB", "Gap of bridge", GH_ParamAccess.item, 0.1);
			pManager.AddNumberParameter("上桥距", "GT", "Gap of bridge", GH_ParamAccess.item, 0.1);
			// Registered without a default, so an empty input leaves iTolerance as NaN and
			// triggers the document-tolerance fallback.
			pManager.AddNumberParameter("精度", "T", "Tolerance. Using rhDoc.ModelAbsoluteTolerance if NaN", GH_ParamAccess.item);
			pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);
			pManager[1].Optional = true;
			pManager[6].Optional = true;
		}

		/// <summary>
		/// Registers all the output parameters for this component.
		/// </summary>
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddBrepParameter("切割表", "CBs", "Cutter breps", GH_ParamAccess.list);
			pManager.AddBrepParameter("曲面表", "Bs", "Splited breps", GH_ParamAccess.list);
			pManager.AddBrepParameter("两端表", "BEs", "Brep at ends", GH_ParamAccess.list);
			pManager.AddBrepParameter("中段表", "BMs", "Brep at middle", GH_ParamAccess.list);
			pManager.AddNumberParameter("数据表", "Ds", "List of cutting distance", GH_ParamAccess.list);
			// Cutter breps are output but not previewed.
			pManager[0].Hidden = true;
		}

		/// <summary>
		/// This is the method that actually does the work.
		/// </summary>
		/// <param name="DA">The DA object can be used to retrieve data from input parameters and 
		/// to store data in output parameters.</param>
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			#region Input
			Brep brep = null;
			List<Plane> iPlanes = new List<Plane>();
			double dB = double.NaN;
			double dT = double.NaN;

			double gB = double.NaN;
			double gT = double.NaN;

			double iTolerance = double.NaN;
			bool iRun = false;

			// The brep and all four distances are required; if any is missing the method returns
			// without setting outputs.
			if (!DA.GetData(0, ref brep)) return;
			DA.GetDataList(1, iPlanes);
			if (!DA.GetData(2, ref dB)) return;
			// Negative values are clamped to 0, so 0 means no cut on that side or no bridge gap.
			dB = Math.Max(0, dB);
			if (!DA.GetData(3, ref dT)) return;
			dT = Math.Max(0, dT);
			if (!DA.GetData(4, ref gB)) return;
			gB = Math.Max(0, gB);
			if (!DA.GetData(5, ref gT)) return;
			gT = Math.Max(0, gT);
			DA.GetData(6, ref iTolerance);

			if (double.IsNaN(iTolerance))
			{
				RhinoDoc rhDoc = RhinoDoc.ActiveDoc;
				// Falls back to the active Rhino document's absolute tolerance; a zero or negative
				// result is still rejected below.
				iTolerance = rhDoc.ModelAbsoluteTolerance;
			}
			if (iTolerance <= 0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
				return;
			}
			if (!DA.GetData(7, ref iRun)) return;
			#endregion

			#region handle
			//1 当无输入时，按照杯子基本体的XYZ边界盒,提取其最低点和最高点平面
			if (iPlanes == null || iPlanes.Count < 2)
			{
				// The accurate bounding box gives centred bottom and top planes with a Z normal.
				// If exactly one plane was supplied, the list grows to three, so the user's plane
				// stays first and the box top becomes last.
				BoundingBox box = brep.GetBoundingBox(true);
				iPlanes.Add(new Plane(box.PointAt(0.5, 0.5, 0), Vector3d.ZAxis));
				iPlanes.Add(new Plane(box.PointAt(0.5, 0.5, 1), Vector3d.ZAxis));
			}

			List<Plane> cutPlanes = new List<Plane>();
			List<Brep> cutBreps = new List<Brep>();
			List<Brep> splitBreps = new List<Brep>();
			List<Brep> endBreps = new List<Brep>();
			List<Brep> middleBreps = new List<Brep>();
			List<double> bridgeList = new List<double>();

			if (!iRun)
			{
				// When not running, the original brep passes through as both split and middle
				// output, and the cutter, end and data outputs stay empty.
				splitBreps = new List<Brep>() { brep };
				middleBreps = new List<Brep>() { brep };
			}

			if (iRun)
			{
				// A fast, loose bounding box is enough here: ten times its X and Y lengths sizes
				// every cutter so it extends well past the cup.
				Box b0 = new Box(brep.GetBoundingBox(false));

				// Plane is a struct, so offsetting p1 leaves iPlanes[0] unchanged.
				Plane p1 = iPlanes[0];
				//底片盒同向偏移
				if (dB > 0)
				{
					Vector3d v = iPlanes[0].Normal * dB;
					Transform t = Transform.Translation(v);
					p1.Transform(t);
				}
				//底桥平面
				Plane p2 = p1;
				// p2 sits a further gB along the bottom normal. For example, bottom at z=0 with
				// dB=0.1 and gB=0.1 gives p1 at z=0.1 and p2 at z=0.2; with gB=0 the two coincide.
				Vector3d v1 = iPlanes[0].Normal * gB;
				Transform t1 = Transform.Translation(v1);
				p2.Transform(t1);

				//顶桥平面
				Plane pN1 = iPlanes[iPlanes.Count - 1];
				// The top plane moves against its normal by dT, then by gT more. For example, top
				// at z=10 with dT=0.1 and gT=0.1 gives pN1 at z=9.9 and pN2 at z=9.8.
				Vector3d v2 = iPlanes[iPlanes.Count - 1].Normal * -dT;
				Transform t2 = Transform.Translation(v2);
				pN1.Transform(t2);
				//顶片盒
				Plane pN2 = pN1;
				Vector3d v3 = iPlanes[iPlanes.Count - 1].Normal * -gT;
				Transform t3 = Transform.Translation(v3);
				pN2.Transform(t3);

				if (dB > 0 && dT > 0)
				{
					cutPlanes = new List<Plane>();
					// Cutters are listed from bottom to top: p1, p2, pN2, pN1.
					cutPlanes.Add(p1);
					cutPlanes.Add(p2);
					cutPlanes.Add(pN2);
					cutPlanes.Add(pN1);

					cutBreps = new List<Brep>();
					for (int i = 0; i < cutPlanes.Count; i++)
					{
						Brep b = new DM_Brep().FlatCutterBrep(cutPlanes[i], b0.X.Length * 10, b0.Y.Length * 10, iTolerance);
						cutBreps.Add(b);
					}
					splitBreps = new DM_Brep().BrepSplit(brep, cutBreps, iTolerance);
					// The first and last pieces are taken as the ends. When gB is 0, p1 and p2
					// coincide and the middle is piece 1; when gB is greater than 0, the bottom
					// gap slab is piece 1 and the middle becomes piece 2. gT does not change the
					// index because the top pieces come after the middle.
					endBreps = new List<Brep> { splitBreps[0], splitBreps[splitBreps.Count - 1] };
					if (gB == 0 && gT == 0)
						middleBreps = new List<Brep> { splitBreps[1] };
					if (gB == 0 && gT > 0)
						middleBreps = new List<Brep> { splitBreps[2] };
					if (gB > 0 && gT == 0)
						middleBreps = new List<Brep> { splitBreps[1] };
					if (gB > 0 && gT > 0)
						middleBreps = new List<Brep> { splitBreps[2] };
				}

				//无底片，有顶片
				if (dB == 0 && dT > 0)
				{
					// With only the top distance set, just the two top cutters are used: the last
					// piece is the end and the first is the middle.
					cutPlanes = new List<Plane>();
					cutPlanes.Add(pN2);
					cutPlanes.Add(pN1);

					cutBreps = new List<Brep>();
					for (int i = 0; i < cutPlanes.Count; i++)
					{
						Brep b = new DM_Brep().FlatCutterBrep(cutPlanes[i], b0.X.Length * 10, b0.Y.Length * 10, iTolerance);
						cutBreps.Add(b);
					}
					splitBreps = new DM_Brep().BrepSplit(brep, cutBreps, iTolerance);
					endBreps = new List<Brep> { splitBreps[splitBreps.Count - 1] };
					middleBreps = new List<Brep> { splitBreps[0] };
				}

				//有底片，无顶片
				if (dB > 0 && dT == 0)
				{
					// With only the bottom distance set, the first piece is the end and the last
					// is the middle.
					cutPlanes = new List<Plane>();
					cutPlanes.Add(p1);
					cutPlanes.Add(p2);

					cutBreps = new List<Brep>();
					for (int i = 0; i < cutPlanes.Count; i++)
					{
						Brep b = new DM_Brep().FlatCutterBrep(cutPlanes[i], b0.X.Length * 10, b0.Y.Length * 10, iTolerance);
						cutBreps.Add(b);
					}
					splitBreps = new DM_Brep().BrepSplit(brep, cutBreps, iTolerance);
					endBreps = new List<Brep> { splitBreps[0] };
					middleBreps = new List<Brep> { splitBreps[splitBreps.Count - 1] };
				}

				//无底片无顶片
				if (dB == 0 && dT == 0)
				{
					// With both distances zero, nothing is cut and the brep passes through
					// unchanged.
					splitBreps = new List<Brep>() { brep };
					middleBreps = new List<Brep>() { brep };
				}

				// Reports the clamped values in the order dB, dT, gB, gT.
				bridgeList = new List<double>() { dB, dT, gB, gT };
			}
			#endregion

			#region Output
			// Outputs are written in registration order; lists left unset stay empty.
			DA.SetDataList(0, cutBreps);
			DA.SetDataList(1, splitBreps);
			DA.SetDataList(2, endBreps);
			DA.SetDataList(3, middleBreps);
			DA.SetDataList(4, bridgeList);
			#endregion
		}

		protected override System.Drawing.Bitmap Icon
		{
			get
			{
				// No icon is supplied.
				return null;
			}
		}
		public override Guid ComponentGuid
		{
			get
			{
				// This fixed GUID identifies the component in saved definitions, so changing it
				// stops existing files from finding it.
				return new Guid("802a38a2-1d7f-4292-978d-c4c2f1da5b4e");
			}
		}
	}
}
