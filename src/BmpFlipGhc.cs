/*
 * Mirrors a bitmap horizontally, vertically or on both axes, as a Grasshopper component, and
 * reports which mode it used. SolveInstance reads the bitmap, an integer mode and a run flag. When
 * run is true, it clones the bitmap, applies RotateFlip to the clone and outputs it in a new
 * DM_Bitmap along with the mode name. The context-menu item adds a toggle to the run input if that
 * input is unwired, then expires the solution.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RENRITIA.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
namespace RENRITIA.DMComponent;
public class BmpFlipGhc : GH_Component
{
    public BmpFlipGhc() : base("位图翻转", "BmpFlip", "Flip a bitmap", "RENRITIA", "位图") { }
    public override GH_Exposure Exposure => GH_Exposure.quarternary;
    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
        ToolStripMenuItem item1 = new ToolStripMenuItem();
        item1.Text = "自动展开电池";
        // Only the run input at index 2 gets a toggle. It is placed 134 left of that input's pivot
        // and 11 up from it, and seeded from the input's first stored value.
        item1.Click += (o, e) =>
        {
            GH_Document doc = OnPingDocument();
            if (doc != null)
            {
                if (Params.Input[2].SourceCount == 0)
                {
                    IGH_Param param = Params.Input[2];
                    GH_BooleanToggle parentObj = new GH_BooleanToggle();
                    parentObj.CreateAttributes();
                    parentObj.Attributes.Pivot = new PointF(param.Attributes.Pivot.X - 134, param.Attributes.Pivot.Y - 11);
                    parentObj.Name = param.Name;
                    parentObj.NickName = param.Name;
                    parentObj.Value = (param as GH_PersistentParam<GH_Boolean>).PersistentData.Branches[0][0].Value;
                    doc.AddObject(parentObj, false);
                    param.AddSource(parentObj);
                }
                ExpireSolution(true);
            }
        };
        menu.Items.Add(item1);
    }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        pManager.AddIntegerParameter("模式", "M", "0 - FlipX, 1 - FlipY, 2 - FlipXY", GH_ParamAccess.item, 0);
        pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, false);

        // pManager[1] is the mode parameter registered above; the named values attach labels to 0,
        // 1 and 2 so they can be picked from that input's menu.
        Param_Integer param = pManager[1] as Param_Integer;
        param.AddNamedValue("0 - 水平翻转", 0);
        param.AddNamedValue("1 - 竖向翻转", 1);
        param.AddNamedValue("2 - 斜向翻转", 2);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
        // The mode text is null when run is false or when the mode is not 0, 1 or 2.
        pManager.AddTextParameter("模式", "M", "Mode", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
        DM_Bitmap bmpDMObj = null;
        int mode = 0;
        bool run = false;
        if (!DA.GetData(0, ref bmpDMObj)) return;
        if (!DA.GetData(1, ref mode)) return;
        if (!DA.GetData(2, ref run)) return;
        string outMode = null;
        if (run)
        {
            // Any mode other than 0, 1 or 2 keeps RotateNoneFlipNone, so an unchanged copy is
            // still made and output, with no mode text.
            RotateFlipType type = RotateFlipType.RotateNoneFlipNone;
            if (mode == 0)
            {
                outMode = "FlipX";
                type = RotateFlipType.RotateNoneFlipX;
            }
            if (mode == 1)
            {
                outMode = "FlipY";
                // Rotating 180° and then mirroring on X leaves only a vertical mirror, the same
                // result as RotateNoneFlipY.
                type = RotateFlipType.Rotate180FlipX;
            }
            if (mode == 2)
            {
                outMode = "FlipXY";
                // Mirroring on both axes is the same as a 180° rotation.
                type = RotateFlipType.Rotate180FlipNone;
            }
            Bitmap bmpObj = bmpDMObj.Bmp;
            // RotateFlip changes a bitmap in place, so it runs on a clone and the input's bitmap
            // is left untouched.
            Bitmap bitmapCopy = (Bitmap)bmpObj.Clone();
            bitmapCopy.RotateFlip(type);
            bmpDMObj = new DM_Bitmap(bitmapCopy);
        }
        DA.SetData(0, bmpDMObj);
        DA.SetData(1, outMode);
    }
    protected override Bitmap Icon => Resources.BmpFlipIcon;
    public override Guid ComponentGuid => new Guid("9935F483-94C1-473B-B942-22BEA0BD5FB7");
}
