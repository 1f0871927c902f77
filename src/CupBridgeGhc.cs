/*
 * Assembles the pieces of a split cup surface into one ordered list, inserting bridge surfaces
 * between an end piece and the middle piece where a gap needs filling. The cutting-distance list
 * Ds picks the case. Each entry is tested as zero or positive, and the pattern of zeros decides
 * which BE and BM breps appear, in what order, and where DM_Brep.CreateBridgeBrep is called. With
 * no distances, the middle breps pass through unchanged. The tolerance is resolved first and only
 * gates the run; it is not passed to the bridging calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// 杯身桥接
    /// </summary>
    public class CupBridgeGhc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CupBridgeGhc class.
        /// </summary>
        public CupBridgeGhc()
          : base("杯身桥接", "CupBridge",
              "桥接分割的杯身 Bridge splited surfaces",
              "RENRITIA", "杯子")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// 输入参数
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input order fixes the indices 0 to 3 read back in SolveInstance; BE holds the end
            // pieces, BM the middle pieces, Ds the distances that select the case.
            pManager.AddBrepParameter("两端表", "BE", "Brep at ends", GH_ParamAccess.list);
            pManager.AddBrepParameter("中段表", "BM", "Brep at middle", GH_ParamAccess.list);
            pManager.AddNumberParameter("数据表", "Ds", "List of cutting distance", GH_ParamAccess.list);
            pManager.AddNumberParameter("精度", "T", "Tolerance. Default value use model tolerance.", GH_ParamAccess.item);

            // Every input is optional, so the component still solves when some are unconnected; an
            // empty Ds then takes the pass-through path.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("曲面表", "Bs", "splited breps", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var mainBrepList = new List<Brep>();
            var scendBrepList = new List<Brep>();
            // NaN marks "not supplied", because GetData leaves T unchanged when input 3 has no
            // value.
            var T = double.NaN;
            var cutDataList = new List<double>();

            DA.GetDataList(0, mainBrepList);
            DA.GetDataList(1, scendBrepList);
            DA.GetDataList(2, cutDataList);
            DA.GetData(3, ref T);

            if (double.IsNaN(T))
            {
                // With no tolerance given, the active Rhino document's absolute model tolerance is
                // used instead.
                var doc = Rhino.RhinoDoc.ActiveDoc;
                var abs = doc.ModelAbsoluteTolerance;
                var radians = doc.ModelAngleToleranceRadians;
                T = abs;
            }

            // Zero or negative tolerance stops here with an error, and no output is set.
            if (T <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input Tolerance should be larger than 0.");
            }
            else
            {
                // Placeholders that are overwritten by the bridging calls in the cases that need a
                // bridge.
                Brep result0 = new Brep();
                Brep result1 = new Brep();
                // If no pattern below matches, for example when an entry is negative, this empty
                // list is what gets output.
                var resultBrepList = new List<Brep>();

                // With no distances at all, the middle breps are returned exactly as supplied.
                if (cutDataList == null || cutDataList.Count == 0) resultBrepList = scendBrepList;

                if (cutDataList != null && cutDataList.Count != 0)
                {
                    //情况1:0+正+正+0
                    if (cutDataList[0] == 0 && cutDataList[1] > 0 && cutDataList[3] > 0)
                    {
                        // Ds like {0, 5, x, 2}: the first distance is zero, so the output starts
                        // with the middle piece, then a bridge from BE[0] to BM[0], then BE[0].
                        // The out curves are discarded.
                        result1 = new DM_Brep().CreateBridgeBrep(mainBrepList[0], scendBrepList[0], out var line1, out var line0);

                        resultBrepList = new List<Brep> { scendBrepList[0], result1, mainBrepList[0] };
                    }
                    // Same leading pattern, but the fourth distance is zero, so the middle and end
                    // pieces are placed next to each other with no bridge.
                    if (cutDataList[0] == 0 && cutDataList[1] > 0 && cutDataList[3] == 0)
                    {
                        resultBrepList = new List<Brep> { scendBrepList[0], mainBrepList[0] };
                    }
                    //情况2：正+0+正+0
                    if (cutDataList[0] > 0 && cutDataList[1] == 0 && cutDataList[2] > 0)
                    {
                        // Ds like {3, 0, 4, x}: end piece first, then the bridge, then the middle
                        // piece.
                        result0 = new DM_Brep().CreateBridgeBrep(mainBrepList[0], scendBrepList[0], out var line1, out var line0);

                        resultBrepList = new List<Brep> { mainBrepList[0], result0, scendBrepList[0] };
                    }
                    // Third distance zero as well, so the end piece is followed directly by the
                    // middle piece.
                    if (cutDataList[0] > 0 && cutDataList[1] == 0 && cutDataList[2] == 0)
                    {
                        resultBrepList = new List<Brep> { mainBrepList[0], scendBrepList[0] };
                    }
                    //情况3：正+正+0+0
                    if (cutDataList[0] > 0 && cutDataList[1] > 0 && cutDataList[2] == 0 && cutDataList[3] == 0)
                    {
                        // No bridges are needed; the middle piece sits between two end pieces, so
                        // BE must hold two breps.
                        resultBrepList = new List<Brep> { mainBrepList[0], scendBrepList[0], mainBrepList[1] };
                    }
                    //情况4：正+正+正+正
                    if (cutDataList[0] > 0 && cutDataList[1] > 0 && cutDataList[2] > 0 && cutDataList[3] > 0)
                    {
                        // All four distances positive: one bridge per side, giving five pieces in
                        // the order end0, bridge, middle, bridge, end1.
                        result0 = new DM_Brep().CreateBridgeBrep(mainBrepList[0], scendBrepList[0], out var line1, out var line0);
                        result1 = new DM_Brep().CreateBridgeBrep(mainBrepList[1], scendBrepList[0], out var line2, out var line3);
                        resultBrepList = new List<Brep> { mainBrepList[0], result0, scendBrepList[0], result1, mainBrepList[1] };
                    }
                    //情况5：正+正+0+正
                    if (cutDataList[0] > 0 && cutDataList[1] > 0 && cutDataList[2] == 0 && cutDataList[3] > 0)
                    {
                        // Only the second gap is bridged, between BE[1] and the middle piece.
                        result1 = new DM_Brep().CreateBridgeBrep(mainBrepList[1], scendBrepList[0], out var line1, out var line0);
                        resultBrepList = new List<Brep> { mainBrepList[0], scendBrepList[0], result1, mainBrepList[1] };
                    }
                    //情况6：正+正+正+0
                    if (cutDataList[0] > 0 && cutDataList[1] > 0 && cutDataList[2] > 0 && cutDataList[3] == 0)
                    {
                        // Only the first gap is bridged, between BE[0] and the middle piece.
                        result0 = new DM_Brep().CreateBridgeBrep(mainBrepList[0], scendBrepList[0], out var line1, out var line0);
                        resultBrepList = new List<Brep> { mainBrepList[0], result0, scendBrepList[0], mainBrepList[1] };
                    }
                    //情况7：0+0
                    if (cutDataList[0] == 0 && cutDataList[1] == 0)
                    {
                        // With the first two distances zero, only the middle piece is output,
                        // whatever the later entries are. The patterns tested above do not overlap
                        // for non-negative input, so at most one block sets the result.
                        resultBrepList = new List<Brep> { scendBrepList[0] };
                    }
                }

                // Output is set only on the positive-tolerance branch.
                DA.SetDataList(0, resultBrepList);
            }
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so changing
            // it breaks existing files.
            get { return new Guid("ce69e4aa-915a-4c6a-83df-efa7993ad09b"); }
        }
    }
}
