// Plain stand-in of Grasshopper (the host's visual programming kernel): the components that code runs by name
// through Rhino.NodeInCode, registered when the first component is made.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public abstract partial class GH_Component
    {
        static GH_Component() { ComponentFunctions.Register(); }
    }

    internal static class ComponentFunctions
    {
        internal static void Register()
        {
            Rhino.NodeInCode.Components.Register("ControlPointLoft", (args, keepTree, warnings) => new object[] { ControlPointLoft(args) });
        }

        private static IEnumerable<object> Items(object arg) => arg is IEnumerable e && !(arg is string) ? e.Cast<object>() : new[] { arg };
        private static object Raw(object o) => o is IGH_Goo g ? g.ScriptVariable() : o;

        /// <summary>Control Point Loft: the sections' control points become the rows of the surface, of the given degree across them.</summary>
        private static DataTree<object> ControlPointLoft(object[] args)
        {
            var tree = new DataTree<object>();
            var curves = Items(args[0]).Select(Raw).OfType<Curve>().ToList();
            if (curves.Count < 2) return tree;
            int degree = Convert.ToInt32(Raw(args.Length > 1 ? args[1] : 3));
            var secs = NurbsSurface.MakeCompatible(curves);
            int m = secs.Count, n = secs[0].N, dv = Math.Max(1, Math.Min(degree, m - 1));
            var p = new Point3d[n, m]; var w = new double[n, m];
            for (int i = 0; i < n; i++) for (int j = 0; j < m; j++) { p[i, j] = secs[j].m_p[i]; w[i, j] = secs[j].m_w[i]; }
            var srf = new NurbsSurface(secs[0].m_deg, dv, p, w, (double[])secs[0].m_k.Clone(), NurbsCurve.ClampedUniformKnots(m, dv));
            tree.Add(Brep.CreateFromSurface(srf), new Data.GH_Path(0));
            return tree;
        }
    }
}
