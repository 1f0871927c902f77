/*
 * Builds a cup scene from an optional cup bounding box and an optional inner-volume brep. The box
 * drives the table, an ornament cube and an arm; the brep drives the water, the ice cubes and the
 * straw. SolveInstance first reads and range-checks the scalar inputs, and it stops without output
 * if the run toggle is false. It then builds whichever parts their source geometry allows. A part
 * whose source input is missing is written out as null, or as an empty list for the ice cubes.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Policy;
using System.Windows.Forms.Layout;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// The component keeps no fields, so every solve rebuilds the whole scene from its current
    /// inputs.
    /// </summary>
    public class CupSceneryGhc : GH_Component
    {
        // 创建新的元件
        public CupSceneryGhc()
          : base("杯子场景生成", "CupSceneryCreate",
              "生成杯子场景 Setup a cup scene",
              "DM", "杯子")
        {
        }

        /// <summary>
        /// 设置参数显示位置。
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        // 输入参数
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // SolveInstance reads these inputs by position, so inserting or reordering a parameter
            // shifts every DA.GetData index that follows.
            pManager.AddBoxParameter("杯子框体", "BB", "Cup Boundingbox", GH_ParamAccess.item);
            pManager.AddBrepParameter("内壁实体", "BV", "VolBrep", GH_ParamAccess.item);
            // SolveInstance rejects values outside 0..1 with a warning; both 0 and 1 themselves
            // are accepted.
            pManager.AddNumberParameter("液体高度", "F", "Set water level, range from 0 to 1", GH_ParamAccess.item, 0.85);
            pManager.AddNumberParameter("桌子直径", "TD", "Set table size", GH_ParamAccess.item, 900);
            pManager.AddNumberParameter("吸管长度", "SL", "Set straw length", GH_ParamAccess.item, 200);
            pManager.AddIntegerParameter("冰块数量", "CN", "Set number of ice cube", GH_ParamAccess.item, 2);
            // SolveInstance uses this value as the x parameter of box.PointAt, where 0.5 is the
            // box centre. The default 1.7 therefore puts the ornament 0.7 box-widths beyond the
            // box's far x side.
            pManager.AddNumberParameter("饰品距离", "OD", "Set distance of ornament", GH_ParamAccess.item, 1.7);
            // Transform.Rotation takes radians, so the default 3.0 is a little under a half turn
            // about the vertical axis through the box centre.
            pManager.AddNumberParameter("饰品角度", "OA", "Set table ornament posotion", GH_ParamAccess.item, 3.0);
            // This height is added to the box's own height before the arm is lifted.
            pManager.AddNumberParameter("手臂高度", "AH", "Adjust the height of arm", GH_ParamAccess.item, 50.0);
            pManager.AddBooleanParameter("计算", "R", "True = Run", GH_ParamAccess.item, true);

            // Only the box and the volume are optional. If either is absent, its part of the scene
            // is skipped instead of the solve being aborted.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        // 输出参数
        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // These output indices match the DA.SetData calls at the end of SolveInstance.
            pManager.AddGeometryParameter("液体", "W", "Water", GH_ParamAccess.item);
            pManager.AddGeometryParameter("桌面", "T", "Table", GH_ParamAccess.item);
            pManager.AddGeometryParameter("吸管", "S", "Straw", GH_ParamAccess.item);
            pManager.AddGeometryParameter("冰块", "I", "Ice cube cluster", GH_ParamAccess.list);
            pManager.AddGeometryParameter("饰品", "O", "Ornament", GH_ParamAccess.item);
            pManager.AddGeometryParameter("手臂", "A", "Arm", GH_ParamAccess.item);
        }

        // 求解区域
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 输入参数
            Box box = Box.Empty;
            Brep boxVolume = null;
            // These NaN and default values are never read: each numeric GetData that fails returns
            // before its variable is used.
            double fillHeight = double.NaN;
            double tableDia = double.NaN;
            double strawLength = double.NaN;
            int iceNum = 0;
            double ornamentDis = double.NaN;
            double ornamentRotation = double.NaN;
            double tableArmHeight = double.NaN;
            bool run = false;

            // The return values are ignored on purpose. An unconnected box stays Box.Empty and an
            // unconnected volume stays null, and the checks further down test for exactly those
            // values.
            DA.GetData(0, ref box);
            DA.GetData(1, ref boxVolume);

            if (!DA.GetData(2, ref fillHeight))
                return;
            if (fillHeight < 0 || fillHeight > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The range of water level should between 0 and 1.");
                return;
            }

            if (!DA.GetData(3, ref tableDia))
                return;
            // Zero passes these sign checks. A negative value raises a warning and ends the solve
            // with no outputs at all.
            if (tableDia < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input TableDia should be positive.");
                return;
            }
            if (!DA.GetData(4, ref strawLength))
                return;
            if (strawLength < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input StrawLng should be positive.");
                return;
            }
            if (!DA.GetData(5, ref iceNum))
                return;
            if (iceNum < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The input IceCube should be positive.");
                return;
            }

            // Ornament distance, rotation and arm height have no range checks, so negative values
            // are passed on unchanged.
            if (!DA.GetData(6, ref ornamentDis))
                return;
            if (!DA.GetData(7, ref ornamentRotation))
                return;
            if (!DA.GetData(8, ref tableArmHeight))
                return;
            if (!DA.GetData(9, ref run))
                return;
            // When R is false the solve ends before any geometry is made, so every output stays
            // empty.
            if (!run)
                return;

            // 默认元素
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            // The absolute tolerance of the active Rhino document is handed to CreateWaterBrep
            // below.
            double tolerance = doc.ModelAbsoluteTolerance;
            double angleTolerance = doc.ModelAngleToleranceRadians;

            // 默认参数
            double cubeEdge = 25.0;

            // 第一部分， 返回桌面，手臂和饰品。若输入几何为空，则返回默认模型
            Mesh table = null;
            Mesh ornament = null;
            Mesh arm = null;

            // The Box.Empty comparison catches an unconnected box, and IsValid catches a
            // degenerate one. In either case the table, ornament and arm stay null.
            if (!box.Equals(Box.Empty) && box.IsValid)
            {
                // Half the table diameter is passed here, so the default 900 becomes 450.
                table = new DM_Model().CreateTable(box, tableDia * 0.5, 50);

                // 实例化饰品
                Box ornamentBox = new DM_Brep().CreateBoxCenter(Plane.WorldXY, cubeEdge, cubeEdge, cubeEdge);
                // The ornament is a 25-unit cube (cubeEdge) centred on the world XY origin, and it
                // is meshed before it is moved.
                Mesh meshOrnament = new DM_Mesh().CreateFromBrepDefault(ornamentBox.ToBrep());

                // 定义向量
                Plane x = new Plane(meshOrnament.GetBoundingBox(false).PointAt(0.5, 0.5, 0), Vector3d.ZAxis);
                // The target point is at parameter (ornamentDis, 0.5, 0) of the cup box. That is
                // the box's base level, its mid-depth, and the x position set by the OD input.
                Plane y = new Plane(box.PointAt(ornamentDis, 0.5, 0), Vector3d.ZAxis);

                // 旋转平面
                y.Transform(Transform.Rotation(ornamentRotation, box.PointAt(0.5, 0.5, 0)));

                // 变换
                meshOrnament.Transform(Transform.PlaneToPlane(x, y));

                // If the transformed mesh is invalid, the ornament output stays null.
                if (((GeometryBase)meshOrnament).IsValid)
                    ornament = meshOrnament;

                // 返回手臂
                arm = new DM_Model().Arm();
                // The arm is moved up from its own position by the arm height plus the box height.
                // For example, a box 100 units tall with the default 50 lifts the arm by 150.
                arm.Transform(Transform.Translation(Vector3d.ZAxis * (tableArmHeight + box.Z.Length)));
            }

            Mesh water = null;
            Brep waterBrep = null;
            List<Mesh> cubeCluster = new List<Mesh>();
            Mesh straw = null;

            if (boxVolume != null)
            {
                // The water is meshed only when CreateWaterBrep reports success; otherwise W stays
                // null. The fill fraction, the factor 1.011 and the document tolerance are passed
                // through unchanged.
                bool b = new DM_Brep().CreateWaterBrep(boxVolume, fillHeight, 1.011, tolerance, out waterBrep);
                if (b)
                    water = new DM_Mesh().CreateFromBrep(waterBrep, 0.1);

                // 返回冰块
                cubeCluster = new DM_Model()
                    .CreateCubeCluster(boxVolume, iceNum, cubeEdge);

                // 返回吸管
                straw = new DM_Model().CreateStraw(boxVolume, 4, strawLength);
            }

            // Every output is set even when its value is null. A missing input therefore clears
            // its outputs instead of leaving earlier results in place.
            DA.SetData(0, water);
            DA.SetData(1, table);
            DA.SetData(2, straw);
            DA.SetDataList(3, cubeCluster);
            DA.SetData(4, ornament);
            DA.SetData(5, arm);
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
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("d4d986a0-3263-400e-9d98-6ec78350cccf"); }
        }
    }
}
