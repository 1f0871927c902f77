// Plain stand-in of Grasshopper (the host's visual programming kernel): the Grasshopper components that the
// plug-in runs from code through Rhino.NodeInCode, registered by name when Grasshopper's components load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public abstract partial class GH_Component
    {
        static GH_Component() { NodeInCode.RegisterAll(); }
    }

    internal static class NodeInCode
    {
        private static bool s_done;
        internal static void RegisterAll()
        {
            if (s_done) return; s_done = true;
            Rhino.NodeInCode.Components.Register("ControlPointLoft", (a, keep, w) => Tree(ControlPointLoft(((IEnumerable)a[0]).Cast<Curve>().ToList(), Convert.ToInt32(a[1]))));
        }

        private static object[] Tree(object item) { var t = new DataTree<object>(); if (item != null) t.Add(item, new GH_Path(0)); return new object[] { t }; }

        /// <summary>Loft through the sections' control points: each section is a row of control points, the loft
        /// direction has the given degree (at most sections - 1) and clamped uniform knots.</summary>
        private static Brep ControlPointLoft(List<Curve> curves, int degree)
        {
            var secs = NurbsSurface.MakeCompatible(curves.Where(c => c != null)); int m = secs.Count; if (m < 2) return null;
            int dv = Math.Max(1, Math.Min(degree, m - 1)), n = secs[0].N;
            var p = new Point3d[n, m]; var w = new double[n, m];
            for (int i = 0; i < n; i++) for (int j = 0; j < m; j++) { p[i, j] = secs[j].m_p[i]; w[i, j] = secs[j].m_w[i]; }
            return Brep.CreateFromSurface(new NurbsSurface(secs[0].m_deg, dv, p, w, (double[])secs[0].m_k.Clone(), NurbsCurve.ClampedUniformKnots(m, dv)));
        }
    }
}
