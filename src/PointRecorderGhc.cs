/*
 * Records incoming point trees across successive solutions and reports how many merges have
 * happened since the last clear. The record lives in instance fields, so it persists from one
 * SolveInstance call to the next. Every solution with the clear input false merges the current
 * input again, including recomputations triggered by unrelated changes. A context-menu item wires
 * a button to the clear input when nothing is connected there.
 */
using System;
using System.Windows.Forms;
using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    public class PointRecorderGhc : GH_Component
    {
        /// <summary>
        /// This accumulated tree is shared by every solution of this component instance, and only a
        /// true clear input replaces it.
        /// </summary>
        GH_Structure<GH_Point> myTree = new GH_Structure<GH_Point>();
        /// <summary>
        /// This counts merges since the last clear and starts at 0.
        /// </summary>
        int count;
        /// <summary>
        /// Initializes a new instance of the PointRecorderGhc class.
        /// </summary>
        public PointRecorderGhc()
          : base("点记录", "PR",
              "Record Point3d",
              "RENRITIA", "点")
        {
        }
        #region 主要
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item1 = new ToolStripMenuItem();
            item1.Text = "自动展开电池";
            item1.Click += (object o, EventArgs e) =>
            {
                GH_Document doc = OnPingDocument();
                if (doc is not null)
                {
                    // This fixed offset puts the button to the left of the clear input and
                    // slightly above it.
                    float Xoffset = -140;
                    float Yoffset = -11;
                    //设置电池起点
                    if (Params.Input[1].SourceCount == 0)
                    {
                        // A button sends true while pressed. Pressing it clears the record;
                        // releasing it triggers a solution with false, which merges the current
                        // input again and sets the count to 1.
                        var source = Params.Input[1];
                        GH_ButtonObject button = new GH_ButtonObject();
                        //创建实例
                        button.CreateAttributes();
                        // Position it
                        //改变电池位置
                        button.Attributes.Pivot = new PointF(source.Attributes.Pivot.X + Xoffset, source.Attributes.Pivot.Y + Yoffset);
                        //命名电池
                        button.Name = source.Name;
                        button.NickName = source.Name;
                        //加入摆放列表
                        doc.AddObject(button, false, int.MaxValue);
                        //电池绑定
                        source.AddSource(button);
                    }

                    //重建数据
                    ExpireSolution(true);
                }
            };
            menu.Items.Add(item1);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Tree access keeps the input's branch paths, so merging later can line branches up by
            // path.
            pManager.AddPointParameter("点", "P", "Point3d", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("清", "C", "True = Clear data", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output is generic rather than a point parameter, but it still receives the
            // GH_Point tree unchanged.
            pManager.AddGenericParameter("点", "P", "Point3d", GH_ParamAccess.tree);
            pManager.AddNumberParameter("数", "C", "Counting record times", GH_ParamAccess.item);
        }
        #endregion
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //数据树:PT
            var PT = new GH_Structure<GH_Point>();
            //清空开关
            var C = false;

            //读取数据
            if (!DA.GetDataTree(0, out PT)) return;
            // If either read fails, the method returns before touching the record, so the stored
            // tree and count stay as they were.
            if (!DA.GetData(1, ref C)) return;

            //如果C为真，则清空
            if (C)
            {
                // A fresh structure is assigned instead of changing the old one, and the count
                // resets to 0.
                myTree = new GH_Structure<GH_Point>();
                count = 0;
            }
            else
            {
                // Branches with matching paths are appended. For example, two solutions that each
                // carry three points on path {0} leave {0} holding six points, and count becomes
                // 2.
                myTree.MergeStructure(PT);
                count++;
            }
            DA.SetDataTree(0, myTree);
            // The count is reported as a number, even though it is stored as an int.
            DA.SetData(1, count);
        }
        #region 次要
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("76e56202-eda6-4247-86d9-c6a51a2ee5db");
        #endregion

    }
}
