// Plain stand-in of Grasshopper (the host's visual programming kernel): the components the plug-in runs from code
// through Rhino.NodeInCode (Isotrim, ControlPointLoft, Taper, FilletEdge), registered with the RhinoCommon stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Components
{
    internal static class NodeInCodeComponents
    {
        /// <summary>Registers the component functions once (called before any component solves).</summary>
        internal static void Register()
        {
            Rhino.NodeInCode.Components.Register("Isotrim", Isotrim);
            Rhino.NodeInCode.Components.Register("ControlPointLoft", ControlPointLoft);
            Rhino.NodeInCode.Components.Register("Taper", Taper);
            Rhino.NodeInCode.Components.Register("FilletEdge", FilletEdge);
        }

        private static object Raw(object o) => o is IGH_Goo g ? g.ScriptVariable() : o;
        private static List<object> Items(object o) => o is IEnumerable e && !(o is string) ? e.Cast<object>().Select(Raw).ToList() : new List<object> { Raw(o) };
        private static double Num(object o) { GH_Convert.ToDouble(Raw(o), out double d, GH_Conversion.Both); return d; }
        private static bool Bool(object o) { GH_Convert.ToBoolean(Raw(o), out bool b, GH_Conversion.Both); return b; }
        /// <summary>One output: a tree with the items at {0}, or the plain list.</summary>
        private static object[] Output(bool keepTree, IEnumerable<object> items) =>
            new object[] { keepTree ? (object)new DataTree<object>(items, new GH_Path(0)) : items.ToList() };

        /// <summary>Sub-surfaces of a surface over UV domains (surface parameters), one per domain.</summary>
        private static object[] Isotrim(object[] args, bool keepTree, List<string> warnings)
        {
            Surface srf = null;
            if (!GH_Convert.ToSurface(args[0], ref srf, GH_Conversion.Both)) { warnings.Add("Isotrim: the input is not a surface"); return Output(keepTree, new object[0]); }
            var ns = srf.ToNurbsSurface(); var res = new List<object>();
            foreach (var d in Items(args[1]))
            {
                if (!(d is UVInterval uv)) { warnings.Add("Isotrim: the domain is not a two-dimensional domain"); res.Add(null); continue; }
                Interval Clip(Interval i, Interval dom) => new Interval(RhinoMath.Clamp(i.Min, dom.T0, dom.T1), RhinoMath.Clamp(i.Max, dom.T0, dom.T1));
                var u = Clip(uv.U, ns.Dom(0)); var v = Clip(uv.V, ns.Dom(1));
                if (u.Length <= 0 || v.Length <= 0) { warnings.Add("Isotrim: the domain " + uv + " does not cover part of the surface"); res.Add(null); continue; }
                var sub = Rhino.Geometry.Collections.Kinks.SubSurface(Rhino.Geometry.Collections.Kinks.SubSurface(ns, 0, u.T0, u.T1), 1, v.T0, v.T1);
                res.Add(Brep.CreateFromSurface(sub));
            }
            return Output(keepTree, res);
        }

        /// <summary>A surface whose control rows are the curves' control points: along U the curves' degree and knots,
        /// across the curves (V) the given degree with clamped uniform knots. Curves that differ are made compatible first.</summary>
        private static object[] ControlPointLoft(object[] args, bool keepTree, List<string> warnings)
        {
            var curves = Items(args[0]).OfType<Curve>().Select(c => c.ToNurbsCurve()).ToList();
            int degree = (int)Math.Round(Num(args[1]));
            if (curves.Count < 2) { warnings.Add("ControlPointLoft: at least two curves are needed"); return Output(keepTree, new object[] { null }); }
            var c0 = curves[0];
            if (curves.Any(c => c.N != c0.N || c.m_deg != c0.m_deg || !c.m_k.SequenceEqual(c0.m_k))) curves = NurbsSurface.MakeCompatible(curves);
            int m = curves.Count, n = curves[0].N, dv = Math.Max(1, Math.Min(degree, m - 1));
            if (dv != degree) warnings.Add("ControlPointLoft: degree " + degree + " lowered to " + dv + " for " + m + " curves");
            var p = new Point3d[n, m]; var w = new double[n, m];
            for (int i = 0; i < n; i++) for (int j = 0; j < m; j++) { p[i, j] = curves[j].m_p[i]; w[i, j] = curves[j].m_w[i]; }
            var srf = new NurbsSurface(curves[0].m_deg, dv, p, w, (double[])curves[0].m_k.Clone(), NurbsCurve.ClampedUniformKnots(m, dv));
            return Output(keepTree, new object[] { Brep.CreateFromSurface(srf) });
        }

        /// <summary>Tapers geometry along an axis: distances from the axis are scaled from 1 at its start to end/start at its
        /// end (flat: in one direction only; infinite: also beyond the axis ends; rigid: the object is only moved).
        /// Control points, trim curves and mesh vertices are moved.</summary>
        private static object[] Taper(object[] args, bool keepTree, List<string> warnings)
        {
            var geo = Raw(args[0]) as GeometryBase; var axis = (Line)Raw(args[1]);
            double start = Num(args[2]), end = Num(args[3]); bool flat = Bool(args[4]), infinite = Bool(args[5]), rigid = Bool(args[6]);
            if (geo == null || !axis.IsValid || Math.Abs(start) < 1e-12) { warnings.Add("Taper: needs geometry, a valid axis and a start radius other than zero"); return Output(keepTree, new object[] { geo?.Duplicate() }); }
            var a = axis.From; var d = axis.Direction; var x = new Plane(a, d).XAxis;
            Point3d Morph(Point3d pt)
            {
                double t = (pt - a) * d / d.SquareLength, s = (start + (end - start) * (infinite ? t : RhinoMath.Clamp(t, 0, 1))) / start;
                var c = a + d * t; var q = pt - c;
                return c + (flat ? q + x * ((s - 1) * (q * x)) : q * s);
            }
            if (rigid)
            {
                var moved = geo.Duplicate(); var ctr = geo.GetBoundingBox(true).Center;
                moved.Transform(Transform.Translation(Morph(ctr) - ctr)); return Output(keepTree, new object[] { moved });
            }
            return Output(keepTree, new object[] { MorphGeometry(geo, Morph) });
        }

        private static NurbsCurve MorphCurve(Curve c, Func<Point3d, Point3d> f)
        {
            var n = c.ToNurbsCurve(); for (int i = 0; i < n.N; i++) n.m_p[i] = f(n.m_p[i]); return n;
        }
        private static NurbsSurface MorphSurface(Surface s, Func<Point3d, Point3d> f)
        {
            var n = s.ToNurbsSurface(); for (int i = 0; i < n.CountU; i++) for (int j = 0; j < n.CountV; j++) n.m_p[i, j] = f(n.m_p[i, j]); return n;
        }
        private static GeometryBase MorphGeometry(GeometryBase g, Func<Point3d, Point3d> f)
        {
            switch (g)
            {
                case Brep b:
                    var r = new Brep();
                    foreach (var face in b.m_faces) r.AddFace(MorphSurface(face.m_srf, f), face.m_rev, face.m_loops?.Select(l => (Curve)MorphCurve(l, f)).ToList());
                    return r;
                case Surface s: return MorphSurface(s, f);
                case Curve c: return MorphCurve(c, f);
                case Mesh m:
                    var mm = m.DuplicateMesh(); for (int i = 0; i < mm.m_v.Count; i++) mm.m_v[i] = (Point3f)f((Point3d)mm.m_v[i]); return mm;
            }
            var dup = g.Duplicate(); var ctr = g.GetBoundingBox(true).Center; dup.Transform(Transform.Translation(f(ctr) - ctr)); return dup;
        }

        /// <summary>Plain stand-in of the edge fillet: no rolling-ball surface is built; the brep comes back unchanged
        /// (edge indices checked) with a warning.</summary>
        private static object[] FilletEdge(object[] args, bool keepTree, List<string> warnings)
        {
            Brep brep = null;
            if (!GH_Convert.ToBrep(args[0], ref brep, GH_Conversion.Both)) { warnings.Add("FilletEdge: the input is not a brep"); return Output(keepTree, new object[] { null }); }
            var ids = Items(args[3]).Select(o => (int)Math.Round(Num(o))).ToList(); var radii = Items(args[4]).Select(Num).ToList();
            int count = brep.Edges.Count; var bad = ids.Where(i => i < 0 || i >= count).ToList();
            if (bad.Count > 0) warnings.Add("FilletEdge: edge index out of range: " + string.Join(", ", bad));
            warnings.Add(string.Format("FilletEdge: edges {0} kept sharp (radius {1}); the fillet surfaces are not computed by the stand-in",
                string.Join(", ", ids.Except(bad)), string.Join(", ", radii)));
            return Output(keepTree, new object[] { brep.DuplicateBrep() });
        }
    }
}
