using System;
using System.Collections.Generic;

using Rhino.Geometry;

namespace RENRITIA
{
    /// <summary>
    /// Small numeric helpers: a least-squares polynomial fit solved for x at a given y, and the
    /// smallest value of a list with its index.
    /// </summary>
    public class DM_Math
    {
        /// <summary>
        /// Fits y = f(x) through the samples by polynomial least squares (degree up to 3, below the
        /// sample count), then searches searchDomain for the x where f(x) reaches targetY, until
        /// |f(x) - targetY| is below tolerance or the iterations run out.
        /// </summary>
        public double PolynomialRegression(List<double> xs, List<double> ys, double targetY, Interval searchDomain, int iterations, double tolerance)
        {
            int n = Math.Min(xs.Count, ys.Count);
            int degree = Math.Max(1, Math.Min(3, n - 1));
            int m = degree + 1;
            // Normal equations A c = b for the coefficients c0 + c1 x + c2 x^2 ...
            var a = new double[m, m + 1];
            for (int k = 0; k < n; k++)
            {
                for (int i = 0; i < m; i++)
                {
                    for (int j = 0; j < m; j++) a[i, j] += Math.Pow(xs[k], i + j);
                    a[i, m] += ys[k] * Math.Pow(xs[k], i);
                }
            }
            for (int c = 0; c < m; c++)
            {
                int pivot = c;
                for (int r = c + 1; r < m; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c])) pivot = r;
                for (int j = 0; j <= m; j++) { double t = a[c, j]; a[c, j] = a[pivot, j]; a[pivot, j] = t; }
                if (Math.Abs(a[c, c]) < 1e-300) continue;
                for (int r = 0; r < m; r++)
                {
                    if (r == c) continue;
                    double f = a[r, c] / a[c, c];
                    for (int j = c; j <= m; j++) a[r, j] -= f * a[c, j];
                }
            }
            var coef = new double[m];
            for (int i = 0; i < m; i++) coef[i] = Math.Abs(a[i, i]) < 1e-300 ? 0 : a[i, m] / a[i, i];
            Func<double, double> g = x => { double y = 0, p = 1; for (int i = 0; i < m; i++) { y += coef[i] * p; p *= x; } return y - targetY; };

            // Bisection where the domain brackets the target; otherwise the end nearest to it.
            double lo = searchDomain.Min, hi = searchDomain.Max, glo = g(lo), ghi = g(hi);
            if (Math.Abs(glo) < tolerance) return lo;
            if (Math.Abs(ghi) < tolerance) return hi;
            if (Math.Sign(glo) == Math.Sign(ghi)) return Math.Abs(glo) < Math.Abs(ghi) ? lo : hi;
            double mid = (lo + hi) / 2;
            for (int it = 0; it < iterations; it++)
            {
                mid = (lo + hi) / 2;
                double gm = g(mid);
                if (Math.Abs(gm) < tolerance || hi - lo < 1e-15) break;
                if (Math.Sign(gm) == Math.Sign(glo)) { lo = mid; glo = gm; } else hi = mid;
            }
            return mid;
        }

        /// <summary>The smallest value of the list and the index of its first occurrence.</summary>
        public void ListMinValue(List<double> values, out double min, out int index)
        {
            min = double.NaN;
            index = -1;
            for (int i = 0; i < values.Count; i++)
            {
                if (index < 0 || values[i] < min)
                {
                    min = values[i];
                    index = i;
                }
            }
        }
    }
}
