/*
 * Grasshopper component that lays out the most recent cups from a list of DM_Cup objects on a flat
 * grid for viewing. It keeps the last Max cups and builds a grid of slot planes six wide. It then
 * moves each selected cup's base brep from its own BasePlane onto a slot and puts a numeric label
 * above it. The display switch only gates the brep and label work; with it off, neither output is
 * set.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
  public class CupExhibitGhc : GH_Component
  {
    public CupExhibitGhc() : base("DM杯子展示", "CupExhibit", "Exhibit a DM_Cup", "RENRITIA", "杯子") { }
    public override GH_Exposure Exposure => GH_Exposure.tertiary;
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGenericParameter("DM杯子", "DM_C", "DM_Cup", GH_ParamAccess.list);
      pManager.AddIntegerParameter("最大数量", "Max", "Maximum number of exhibiting", GH_ParamAccess.item, 6);
      pManager.AddBooleanParameter("显示", "D", "The switch to turn on display", GH_ParamAccess.item, true);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddBrepParameter("基本体", "BB", "Basic brep", GH_ParamAccess.list);
      pManager.AddGenericParameter("数量", "N", "Head number", GH_ParamAccess.list);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<DM_Cup> DM_Cups = new List<DM_Cup>();
      int max = 0;
      bool run = true;
      if (!DA.GetDataList(0, DM_Cups)) { return; }
      if (!DA.GetData(1, ref max)) { return; }
      if (!DA.GetData(2, ref run)) { return; }

      // Clamping Max to the list size keeps the tail slice below in range; a Max of zero or less
      // selects nothing.
      if (max > DM_Cups.Count) { max = DM_Cups.Count; }
      var maxDMCups = new List<DM_Cup>();
      foreach (var s in DM_Cups)
      {
        maxDMCups.Add(s);
      }

      // 复制部分
      var twinDMCup = new List<DM_Cup>();
      for (int i = 0; i < max; i++)
      {
        // Indexes from the end: with 10 cups and Max 4 this takes items 6, 7, 8 and 9, so the
        // latest inputs are shown.
        var finalStone = maxDMCups[(maxDMCups.Count - max) + i];
        twinDMCup.Add(finalStone);
      }


      // 排列部分
      int displayNum = 6;
      int displayNumH = 0;
      // Up to six cups form one row as wide as the count; beyond that, rows are Count / 6 plus the
      // extra row from the loop bound, so 14 cups give 2 + 1 = 3 rows of 6, or 18 slots.
      if (twinDMCup.Count <= displayNum) { displayNum = twinDMCup.Count; }
      else { displayNumH = twinDMCup.Count / displayNum; }

      var distance = 135;
      var boxList = new List<Point3d>();
      for (int h = 0; h < displayNumH + 1; h++)
      {
        for (int w = 0; w < displayNum; w++)
        {
          var location = new Point3d(0, 0, 0);
          // Slots start at (135, 135) rather than at the origin and step 135 units in X per column
          // and in Y per row.
          location.X = (w + 1) * distance;
          location.Y = (h + 1) * distance;
          boxList.Add(location);
        }
      }
      var planeAlls = new List<Plane>();
      for (int i = 0; i < boxList.Count; i++)
      {
        var pl = new Plane(boxList[i], new Vector3d(0, 0, 1));
        planeAlls.Add(pl);
      }

      var brepList = new List<Brep>();
      var textList = new List<DM_Text>();
      if (!run) { return; }
      for (int i = 0; i < max; i++)
      {
        twinDMCup[i].BasicBrep(false, out _, out _, out _,
          out _, out _, out Brep baseBrep, out _, out Brep baseMiddleBrep);

        // PlaneToPlane moves the cup from its own base plane onto its grid slot; the label is placed
        // from the moved brep.
        baseBrep.Transform(Transform.PlaneToPlane(twinDMCup[i].BasePlane, planeAlls[i]));
        if (!(baseBrep is null)) { brepList.Add(baseBrep); }

        // With its X axis along world X and its Y axis toward world Z, this is an upright text
        // plane whose normal is world -Y.
        var planeText = new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 0, 1));
        var bbox = baseBrep.GetBoundingBox(false);
        // The label sits 30 units above the top of the moved brep's bounding box: the box centre
        // plus half its height.
        planeText.Origin = bbox.Center + new Vector3d(0, 0, new Box(bbox).Z.Length * 0.5 + 30);
        // Labels are 0-based positions within the selected tail, not indices into the input list.
        var txt = new Rhino.Display.Text3d(i.ToString(), planeText, 10);
        textList.Add(new DM_Text(txt));
      }

      DA.SetDataList(0, brepList);
      DA.SetDataList(1, textList);
    }

    protected override System.Drawing.Bitmap Icon => null;
    public override Guid ComponentGuid => new Guid("F72ABB4D-99C0-4BDF-8EFD-80FFBB6ADEF0");
  }
}
