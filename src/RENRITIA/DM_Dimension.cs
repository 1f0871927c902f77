using System;
using System.Collections.Generic;
using Rhino.Display;
using Rhino.Geometry;

namespace RENRITIA
{
    /// <summary>
    /// Represents a dimension object.
    /// </summary>
    public class DM_Dimension
    {
        /// <summary>
        /// Number of decimal places passed to Math.Round for the length label; the Round setter
        /// keeps it between 0 and 10.
        /// </summary>
        private double textHeight;
        private double endLineLength;
        private double gapTextToLine;
        private string dimUnit;
        private int round;

        /// <summary>
        /// Constructor for DM_Dimension class.
        /// </summary>
        public DM_Dimension() { }

        /// <summary>
        /// Constructor for DM_Dimension class.
        /// </summary>
        /// <param name="TextHeight">The height of the text.</param>
        /// <param name="EndLineLength">The length of the end line.</param>
        /// <param name="GapTextToLine">The gap between the text and the line.</param>
        /// <param name="DimUnit">The dimension unit.</param>
        /// <param name="Round">The rounding value.</param>
        public DM_Dimension(
          double TextHeight, double EndLineLength, double GapTextToLine, string DimUnit, int Round)
        {
            // Values are stored as given, except Round, which goes through the Round setter so a
            // value outside 0 to 10 is ignored.
            textHeight = TextHeight;
            endLineLength = EndLineLength;
            gapTextToLine = GapTextToLine;
            dimUnit = DimUnit;
            this.Round = Round;
        }

        #region Variables
        /// <summary>
        /// Gets or sets the text height.
        /// </summary>
        public double TextHeight
        {
            get => textHeight;
            set
            {
                if (value.Equals(null))
                    return;
                textHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the end line length.
        /// </summary>
        public double EndLineLength
        {
            get => endLineLength;
            set
            {
                if (value.Equals(null))
                    return;
                endLineLength = value;
            }
        }

        /// <summary>
        /// Gets or sets the gap between the text and the line.
        /// </summary>
        public double GapTextToLine
        {
            get => gapTextToLine;
            set
            {
                if (value.Equals(null))
                    return;
                gapTextToLine = value;
            }
        }

        /// <summary>
        /// Gets or sets the dimension unit.
        /// </summary>
        public string DimUnit
        {
            get => dimUnit;
            set
            {
                if (value.Equals(null))
                    return;
                dimUnit = value;
            }
        }

        /// <summary>
        /// Gets or sets the rounding value.
        /// </summary>
        public int Round
        {
            get => round;
            set
            {
                if (value.Equals(null))
                    return;
                // Values outside 0 to 10 are ignored and the previous value is kept, with no error
                // raised.
                if (value < 0 || value > 10)
                    return;
                round = value;
            }
        }
        #endregion

        /// <summary>
        /// Generates linear dimensions for a bounding box in the X-axis direction.
        /// </summary>
        /// <param name="bBox">The bounding box.</param>
        /// <param name="dimOffset">The dimension offset.</param>
        /// <param name="length">The length of the bounding box.</param>
        /// <param name="text3dGoo">The 3D text asset.</param>
        /// <param name="dimCurves">The dimension curves.</param>
        /// <param name="dimension">The dimension asset.</param>
        /// <returns>True if the dimensions are generated successfully, false otherwise.</returns>
        public bool LinearDimFX(BoundingBox bBox, double dimOffset,
          out double length, out DM_Text text3dGoo, out List<NurbsCurve> dimCurves, out List<object> dimension)
        {
            //out var
            text3dGoo = null;
            dimCurves = null;
            dimension = null;

            // Min and Max are opposite corners, so ptA.DistanceTo(ptB) is the box diagonal that
            // default tick and text sizes scale from.
            Point3d ptA = bBox.Min;
            Point3d ptB = bBox.Max;

            // The measuring line runs along X at the lower Z face, halfway across Y. For a box
            // from (0,0,0) to (10,4,2) this gives ptS (0,2,0), ptE (10,2,0) and a length of 10.
            Point3d ptS = new Point3d(ptA.X, 0.5 * (ptA.Y + ptB.Y), ptA.Z);
            Point3d ptE = new Point3d(ptB.X, 0.5 * (ptA.Y + ptB.Y), ptA.Z);

            // length
            length = ptS.DistanceTo(ptE);

            // A box with no extent along the measured axis returns false, and the out values other
            // than length stay null.
            if (length == 0)
                return false;

            // Only the reported length and label are rounded; the drawn line keeps the exact
            // extent.
            length = Math.Round(length, round);

            List<Line> crvs = new List<Line>();

            Line crv = new Line(ptS, ptE);          // line = curve
            crvs.Add(crv);

            #region end-lines
            // An end-line length of zero draws the measuring line alone, with no ticks.
            if (endLineLength != 0)
            {
                // A negative value is replaced by 3% of the box diagonal and written back to the
                // field, so later calls on the same instance use this length rather than
                // recomputing it. For the 10 x 4 x 2 box the diagonal is about 10.95, giving ticks
                // of about 0.33.
                if (endLineLength < 0)
                    endLineLength = 0.03 * ptA.DistanceTo(ptB);

                // The tick is built along Z, perpendicular to the X measuring line, and centred on
                // ptS through its midpoint.
                Line lEndLine = new Line(new Point3d(0, 0, 0), new Point3d(0, 0, endLineLength));

                Point3d ptMid = lEndLine.PointAt(0.5);

                lEndLine.Transform(Transform.Translation(ptS - ptMid));

                // Line is a struct, so this makes an independent copy. Moving the copy by ptE -
                // ptS places the second tick at the other end without changing the first.
                Line rEndLine = lEndLine;
                rEndLine.Transform(Transform.Translation(ptE - ptS));

                crvs.Add(lEndLine);
                crvs.Add(rEndLine);
            }
            #endregion

            #region Dimension Curves
            // for dim curves
            Vector3d vecOffset = new Vector3d(0, 0, dimOffset);

            // Every curve, including the ticks, is moved by the same offset, so the whole
            // dimension moves together below the box by dimOffset.
            dimCurves = new List<NurbsCurve>();
            for (int i = 0; i < crvs.Count; i++)
            {
                NurbsCurve c = crvs[i].ToNurbsCurve();
                c.Transform(Transform.Translation(-vecOffset));

                dimCurves.Add(c);
            }
            #endregion

            #region Text
            // for dim text
            Plane planeText = new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 0, 1));

            Point3d txtOrigin = 0.5 * (ptS + ptE);
            txtOrigin -= vecOffset;
            planeText.Origin = txtOrigin;

            // length.ToString() follows the current culture, so the decimal separator in the label
            // depends on the machine's settings.
            string txt = length.ToString() + dimUnit;   // dim text
            // A non-positive height is replaced by 2% of the box diagonal (about 0.22 for the 10 x
            // 4 x 2 box) and stored in the field, like the end-line length.
            if (textHeight <= 0)
                textHeight = 0.02 * ptA.DistanceTo(ptB);

            // This first text exists only to be measured. Its bounding-box centre is used to find
            // the shift that centres the label over the line.
            text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));

            BoundingBox textBBox = text3dGoo.Boundingbox;
            Point3d textCenter = textBBox.Center;

            // The label is centred along the line and lifted by gapTextToLine perpendicular to it.
            // The text is then rebuilt on the moved plane because the measured instance was built
            // on the old plane.
            Vector3d moveVecText = new Vector3d(txtOrigin.X - textCenter.X, 0, gapTextToLine);
            planeText.Transform(Transform.Translation(moveVecText));

            text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));
            #endregion

            // The text always comes first, followed by the measuring line and then any ticks, so
            // consumers can rely on index 0 being the label.
            dimension = new List<object> { text3dGoo };
            foreach (var item in dimCurves)
                dimension.Add(item);

            return true;
        }


        /// <summary>
        /// Generates linear dimensions for a bounding box in the Z-axis direction.
        /// </summary>
        /// <param name="bBox">The bounding box.</param>
        /// <param name="dimOffset">The dimension offset.</param>
        /// <param name="length">The length of the bounding box.</param>
        /// <param name="text3dGoo">The 3D text asset.</param>
        /// <param name="dimCurves">The dimension curves.</param>
        /// <param name="dimension">The dimension asset.</param>
        /// <returns>True if the dimensions are generated successfully, false otherwise.</returns>
        public bool LinearDimFZ(BoundingBox bBox, double dimOffset,
          out double length, out DM_Text text3dGoo, out List<NurbsCurve> dimCurves, out List<object> dimension)
        {
            //out var
            text3dGoo = null;
            dimCurves = null;
            dimension = null;

            Point3d ptA = bBox.Min;
            Point3d ptB = bBox.Max;

            // The measuring line runs along Z at the box's minimum X, halfway across Y, so it
            // measures the height of the box.
            Point3d ptS = new Point3d(ptA.X, 0.5 * (ptA.Y + ptB.Y), ptA.Z);
            Point3d ptE = new Point3d(ptA.X, 0.5 * (ptA.Y + ptB.Y), ptB.Z);

            // length
            length = ptS.DistanceTo(ptE);

            if (length == 0)
                return false;

            length = Math.Round(length, round);

            List<Line> crvs = new List<Line>();

            Line crv = new Line(ptS, ptE);          // line = curve
            crvs.Add(crv);

            #region end-lines
            if (endLineLength != 0)
            {
                if (endLineLength < 0)
                    endLineLength = 0.03 * ptA.DistanceTo(ptB);

                // The ticks lie along X, perpendicular to the vertical measuring line.
                Line lEndLine = new Line(new Point3d(0, 0, 0), new Point3d(endLineLength, 0, 0));

                Point3d ptMid = lEndLine.PointAt(0.5);

                lEndLine.Transform(Transform.Translation(ptS - ptMid));

                Line rEndLine = lEndLine;
                rEndLine.Transform(Transform.Translation(ptE - ptS));

                crvs.Add(lEndLine);
                crvs.Add(rEndLine);
            }
            #endregion

            #region Dimension Curves
            // for dim curves
            Vector3d vecOffset = new Vector3d(dimOffset, 0, 0);

            dimCurves = new List<NurbsCurve>();
            for (int i = 0; i < crvs.Count; i++)
            {
                NurbsCurve c = crvs[i].ToNurbsCurve();
                c.Transform(Transform.Translation(-vecOffset));

                dimCurves.Add(c);
            }
            #endregion

            #region Text
            // for dim text
            Plane planeText = new Plane(new Point3d(0, 0, 0), new Point3d(0, 0, 1), new Point3d(-1, 0, 1));

            Point3d txtOrigin = 0.5 * (ptS + ptE);
            txtOrigin -= vecOffset;
            planeText.Origin = txtOrigin;

            string txt = length.ToString() + dimUnit;   // dim text
            if (textHeight <= 0)
                textHeight = 0.02 * ptA.DistanceTo(ptB);

            text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));

            BoundingBox textBBox = text3dGoo.Boundingbox;
            Point3d textCenter = textBBox.Center;

            // The label is centred along Z and moved a further gapTextToLine toward -X, away from
            // the box.
            Vector3d moveVecText = new Vector3d(-gapTextToLine, 0, txtOrigin.Z - textCenter.Z);
            planeText.Transform(Transform.Translation(moveVecText));

            text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));
            #endregion

            dimension = new List<object> { text3dGoo };
            foreach (var item in dimCurves)
                dimension.Add(item);

            return true;
        }


        /// <summary>
        /// Generates linear dimensions for a bounding box in the X-axis direction, in the top view.
        /// </summary>
        /// <param name="bBox">The bounding box.</param>
        /// <param name="dimOffset">The dimension offset.</param>
        /// <param name="length">The length of the bounding box.</param>
        /// <param name="text3dGoo">The 3D text asset.</param>
        /// <param name="dimCurves">The dimension curves.</param>
        /// <param name="dimension">The dimension asset.</param>
        /// <returns>True if the dimensions are generated successfully, false otherwise.</returns>
        public bool LinearDimTX(BoundingBox bBox, double dimOffset,
          out double length, out DM_Text text3dGoo, out List<NurbsCurve> dimCurves, out List<object> dimension)
        {
            //out var
            text3dGoo = null;
            dimCurves = null;
            dimension = null;

            Point3d ptA = bBox.Min;
            Point3d ptB = bBox.Max;

            // In the top view the width is measured along X at the maximum Y edge, at the box's
            // lower Z.
            Point3d ptS = new Point3d(ptA.X, ptB.Y, ptA.Z);
            Point3d ptE = new Point3d(ptB.X, ptB.Y, ptA.Z);

            // length
            length = ptS.DistanceTo(ptE);

            if (length == 0)
                return false;

            length = Math.Round(length, round);

            List<Line> crvs = new List<Line>();

            Line crv = new Line(ptS, ptE);          // line = curve
            crvs.Add(crv);

            #region end-lines
            if (endLineLength != 0)
            {
                if (endLineLength < 0)
                    endLineLength = 0.03 * ptA.DistanceTo(ptB);

                // Ticks lie along Y, perpendicular to the X measuring line in plan.
                Line lEndLine = new Line(new Point3d(0, 0, 0), new Point3d(0, endLineLength, 0));

                Point3d ptMid = lEndLine.PointAt(0.5);

                lEndLine.Transform(Transform.Translation(ptS - ptMid));

                Line rEndLine = lEndLine;
                rEndLine.Transform(Transform.Translation(ptE - ptS));

                crvs.Add(lEndLine);
                crvs.Add(rEndLine);
            }
            #endregion

            #region Dimension Curves
            // for dim curves
            Vector3d vecOffset = new Vector3d(0, dimOffset, 0);

            dimCurves = new List<NurbsCurve>();
            for (int i = 0; i < crvs.Count; i++)
            {
                NurbsCurve c = crvs[i].ToNurbsCurve();
                c.Transform(Transform.Translation(vecOffset));

                dimCurves.Add(c);
            }
            #endregion

            #region Text
            // for dim text
            Plane planeText = new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0));

            Point3d txtOrigin = 0.5 * (ptS + ptE);
            txtOrigin += vecOffset;
            planeText.Origin = txtOrigin;

            string txt = length.ToString() + dimUnit;   // dim text
            if (textHeight <= 0)
                textHeight = 0.02 * ptA.DistanceTo(ptB);

            text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));

            BoundingBox textBBox = text3dGoo.Boundingbox;
            Point3d textCenter = textBBox.Center;

            // The label is centred along X and raised by gapTextToLine in +Y, further away from
            // the box.
            Vector3d moveVecText = new Vector3d(txtOrigin.X - textCenter.X, gapTextToLine, 0);
            planeText.Transform(Transform.Translation(moveVecText));

            text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));
            #endregion

            dimension = new List<object> { text3dGoo };
            foreach (var item in dimCurves)
                dimension.Add(item);

            return true;
        }


        /// <summary>
        /// Generates linear dimensions for a bounding box in the Y-axis direction, in the top view.
        /// </summary>
        /// <param name="bBox">The bounding box.</param>
        /// <param name="dimOffset">The dimension offset.</param>
        /// <param name="length">The length of the bounding box.</param>
        /// <param name="text3dGoo">The 3D text asset.</param>
        /// <param name="dimCurves">The dimension curves.</param>
        /// <param name="dimension">The dimension asset.</param>
        /// <returns>True if the dimensions are generated successfully, false otherwise.</returns>
        public bool LinearDimTY(BoundingBox bBox, double dimOffset,
          out double length, out DM_Text text3dGoo, out List<NurbsCurve> dimCurves, out List<object> dimension)
        {
            //out var
            text3dGoo = null;
            dimCurves = null;
            dimension = null;

            Point3d ptA = bBox.Min;
            Point3d ptB = bBox.Max;

            // The Y extent is measured along the minimum-X edge at the lower Z.
            Point3d ptS = new Point3d(ptA.X, ptA.Y, ptA.Z);
            Point3d ptE = new Point3d(ptA.X, ptB.Y, ptA.Z);

            // length
            length = ptS.DistanceTo(ptE);

            if (length == 0)
                return false;

            length = Math.Round(length, round);

            List<Line> crvs = new List<Line>();

            Line crv = new Line(ptS, ptE);          // line = curve
            crvs.Add(crv);

            #region end-lines
            if (endLineLength != 0)
            {
                if (endLineLength < 0)
                    endLineLength = 0.03 * ptA.DistanceTo(ptB);

                Line lEndLine = new Line(new Point3d(0, 0, 0), new Point3d(endLineLength, 0, 0));

                Point3d ptMid = lEndLine.PointAt(0.5);

                lEndLine.Transform(Transform.Translation(ptS - ptMid));

                Line rEndLine = lEndLine;
                rEndLine.Transform(Transform.Translation(ptE - ptS));

                crvs.Add(lEndLine);
                crvs.Add(rEndLine);
            }
            #endregion

            #region Dimension Curves
            // for dim curves
            Vector3d vecOffset = new Vector3d(dimOffset, 0, 0);

            dimCurves = new List<NurbsCurve>();
            for (int i = 0; i < crvs.Count; i++)
            {
                NurbsCurve c = crvs[i].ToNurbsCurve();
                c.Transform(Transform.Translation(-vecOffset));

                dimCurves.Add(c);
            }
            #endregion

            #region Text
            // for dim text
            Plane planeText = new Plane(new Point3d(0, 0, 0), new Point3d(0, 1, 0), new Point3d(-1, 1, 0));

            Point3d txtOrigin = 0.5 * (ptS + ptE);
            txtOrigin -= vecOffset;
            planeText.Origin = txtOrigin;

            string txt = length.ToString() + dimUnit;   // dim text
            if (textHeight <= 0)
                textHeight = 0.02 * ptA.DistanceTo(ptB);

            text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));

            BoundingBox textBBox = text3dGoo.Boundingbox;
            Point3d textCenter = textBBox.Center;

            // The label is centred along Y and moved gapTextToLine toward -X.
            Vector3d moveVecText = new Vector3d(-gapTextToLine, txtOrigin.Y - textCenter.Y, 0);
            planeText.Transform(Transform.Translation(moveVecText));

            text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));
            #endregion

            dimension = new List<object> { text3dGoo };
            foreach (var item in dimCurves)
                dimension.Add(item);

            return true;
        }

        /// <summary>
        /// Generates linear dimensions between two points in the Z-axis direction.
        /// </summary>
        /// <param name="ptFirst">The first point.</param>
        /// <param name="ptSecond">The second point.</param>
        /// <param name="dimOffset">The dimension offset.</param>
        /// <param name="length">The length of the bounding box.</param>
        /// <param name="text3dGoo">The 3D text asset.</param>
        /// <param name="dimCurves">The dimension curves.</param>
        /// <param name="dimension">The dimension asset.</param>
        /// <returns>True if the dimensions are generated successfully, false otherwise.</returns>
        public bool LinearDim2PtsFZ(Point3d ptFirst, Point3d ptSecond, double dimOffset,
          out double length, out DM_Text text3dGoo, out List<NurbsCurve> dimCurves, out List<object> dimension)
        {
            //out var
            text3dGoo = null;
            dimCurves = null;
            dimension = null;

            Point3d ptA = ptFirst;
            Point3d ptB = ptSecond;

            // Both points are projected onto a vertical line at the first point's X, using the
            // average Y of the two points. Only their Z difference counts, so points (0,0,0) and
            // (5,2,3) give a length of 3.
            Point3d ptS = new Point3d(ptA.X, 0.5 * (ptB + ptA).Y, ptA.Z);
            Point3d ptE = new Point3d(ptA.X, 0.5 * (ptB + ptA).Y, ptB.Z);

            // length
            length = ptS.DistanceTo(ptE);

            if (length == 0)
                return false;

            length = Math.Round(length, round);

            List<Line> crvs = new List<Line>();

            Line crv = new Line(ptS, ptE);          // line = curve
            crvs.Add(crv);

            #region end-lines
            if (endLineLength != 0)
            {
                // Here the default tick size comes from the straight distance between the two
                // points rather than from a box diagonal.
                if (endLineLength < 0)
                    endLineLength = 0.03 * ptA.DistanceTo(ptB);

                Line lEndLine = new Line(new Point3d(0, 0, 0), new Point3d(endLineLength, 0, 0));

                Point3d ptMid = lEndLine.PointAt(0.5);

                lEndLine.Transform(Transform.Translation(ptS - ptMid));

                Line rEndLine = lEndLine;
                rEndLine.Transform(Transform.Translation(ptE - ptS));

                crvs.Add(lEndLine);
                crvs.Add(rEndLine);
            }
            #endregion

            #region Dimension Curves
            // for dim curves
            Vector3d vecOffset = new Vector3d(dimOffset, 0, 0);

            dimCurves = new List<NurbsCurve>();
            for (int i = 0; i < crvs.Count; i++)
            {
                NurbsCurve c = crvs[i].ToNurbsCurve();
                c.Transform(Transform.Translation(-vecOffset));

                dimCurves.Add(c);
            }
            #endregion

            #region Text
            // for dim text
            Plane planeText = new Plane(new Point3d(0, 0, 0), new Point3d(0, 0, 1), new Point3d(-1, 0, 1));

            Point3d txtOrigin = 0.5 * (ptS + ptE);
            txtOrigin -= vecOffset;
            planeText.Origin = txtOrigin;

            string txt = length.ToString() + dimUnit;   // dim text
            if (textHeight <= 0)
                textHeight = 0.02 * ptA.DistanceTo(ptB);

            text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));

            BoundingBox textBBox = text3dGoo.Boundingbox;
            Point3d textCenter = textBBox.Center;

            Vector3d moveVecText = new Vector3d(-gapTextToLine, 0, txtOrigin.Z - textCenter.Z);
            planeText.Transform(Transform.Translation(moveVecText));

            text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));
            #endregion

            dimension = new List<object> { text3dGoo };
            foreach (var item in dimCurves)
                dimension.Add(item);

            return true;
        }

        /// <summary>
        /// Generates linear dimensions between two points in the Z-axis direction.
        /// </summary>
        /// <param name="ptFirst">The first point.</param>
        /// <param name="ptSecond">The second point.</param>
        /// <param name="dimOffset">The dimension offset.</param>
        /// <param name="length">The length of the bounding box.</param>
        /// <param name="dimension">The dimension asset.</param>
        /// <returns>True if the dimensions are generated successfully, false otherwise.</returns>
        public bool LinearDim2PtsFZSimple(Point3d ptFirst, Point3d ptSecond, double dimOffset,
          out double length, out List<object> dimension)
        {
            // This variant returns only the combined list, with the text first and the curves
            // after it, and builds the same geometry as LinearDim2PtsFZ.
            dimension = null;

            Point3d ptA = ptFirst;
            Point3d ptB = ptSecond;

            Point3d ptS = new Point3d(ptA.X, 0.5 * (ptB + ptA).Y, ptA.Z);
            Point3d ptE = new Point3d(ptA.X, 0.5 * (ptB + ptA).Y, ptB.Z);

            // length
            length = ptS.DistanceTo(ptE);

            // Points at the same Z give a length of zero and return false, with dimension left
            // null.
            if (length == 0)
                return false;

            length = Math.Round(length, round);

            List<Line> crvs = new List<Line>();

            Line crv = new Line(ptS, ptE);          // line = curve
            crvs.Add(crv);

            #region end-lines
            if (endLineLength != 0)
            {
                if (endLineLength < 0)
                    endLineLength = 0.03 * ptA.DistanceTo(ptB);

                Line lEndLine = new Line(new Point3d(0, 0, 0), new Point3d(endLineLength, 0, 0));

                Point3d ptMid = lEndLine.PointAt(0.5);

                lEndLine.Transform(Transform.Translation(ptS - ptMid));

                Line rEndLine = lEndLine;
                rEndLine.Transform(Transform.Translation(ptE - ptS));

                crvs.Add(lEndLine);
                crvs.Add(rEndLine);
            }
            #endregion

            #region Dimension Curves
            // for dim curves
            Vector3d vecOffset = new Vector3d(dimOffset, 0, 0);

            List<NurbsCurve> dimCurves = new List<NurbsCurve>();
            for (int i = 0; i < crvs.Count; i++)
            {
                NurbsCurve c = crvs[i].ToNurbsCurve();
                c.Transform(Transform.Translation(-vecOffset));

                dimCurves.Add(c);
            }
            #endregion

            #region Text
            // for dim text
            Plane planeText = new Plane(new Point3d(0, 0, 0), new Point3d(0, 0, 1), new Point3d(-1, 0, 1));

            Point3d txtOrigin = 0.5 * (ptS + ptE);
            txtOrigin -= vecOffset;
            planeText.Origin = txtOrigin;

            string txt = length.ToString() + dimUnit;   // dim text
            if (textHeight <= 0)
                textHeight = 0.02 * ptA.DistanceTo(ptB);

            DM_Text text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));

            BoundingBox textBBox = text3dGoo.Boundingbox;
            Point3d textCenter = textBBox.Center;

            Vector3d moveVecText = new Vector3d(-gapTextToLine, 0, txtOrigin.Z - textCenter.Z);
            planeText.Transform(Transform.Translation(moveVecText));

            text3dGoo = new DM_Text(new Text3d(txt, planeText, textHeight));
            #endregion

            dimension = new List<object> { text3dGoo };
            foreach (var item in dimCurves)
                dimension.Add(item);

            return true;
        }
    }
}
