// Replacement of Accord.NET: mean-shift clustering (Accord.MachineLearning) with a uniform kernel
// (Accord.Statistics.Distributions.DensityKernels); brute-force neighbour search.
using System;
using System.Collections.Generic;
using Accord.Statistics.Distributions.DensityKernels;

namespace Accord.Statistics.Distributions.DensityKernels
{
    /// <summary>Uniform kernel: every point within the bandwidth weighs the same.</summary>
    public class UniformKernel
    {
        internal double Weight(double normalizedDistance) => normalizedDistance <= 1 ? 1 : 0;
    }
}

namespace Accord.MachineLearning
{
    /// <summary>Mean-shift clustering: each seed moves to the kernel-weighted mean of the points within the
    /// bandwidth until it moves less than the tolerance; modes closer than the bandwidth form one cluster.</summary>
    public class MeanShift
    {
        public UniformKernel Kernel { get; set; } = new UniformKernel();
        public double Bandwidth { get; set; } = 1;
        public int MaxIterations { get; set; } = 100;
        public double Tolerance { get; set; } = 1e-3;
        public bool ComputeLabels { get; set; } = true;
        public bool ComputeProportions { get; set; } = true;
        /// <summary>True: seeds are the points binned to a grid of the bandwidth's size; false: every point is a seed.</summary>
        public bool UseSeeding { get; set; }

        public MeanShiftClusterCollection Learn(double[][] x)
        {
            var seeds = new List<double[]>();
            if (UseSeeding)
            {
                var bins = new HashSet<string>();
                foreach (var p in x)
                {
                    var b = new double[p.Length];
                    for (int k = 0; k < p.Length; k++) b[k] = System.Math.Round(p[k] / Bandwidth) * Bandwidth;
                    if (bins.Add(string.Join(";", b))) seeds.Add(b);
                }
            }
            else seeds.AddRange(x);
            var modes = new List<double[]>();
            foreach (var s in seeds)
            {
                var m = Shift(s, x);
                if (Nearest(modes, m, out double d) < 0 || d >= Bandwidth) modes.Add(m);
            }
            return new MeanShiftClusterCollection(this, x, modes);
        }

        internal double[] Shift(double[] start, double[][] x)
        {
            var cur = (double[])start.Clone();
            var kernel = Kernel ?? new UniformKernel();
            for (int it = 0; it < System.Math.Max(1, MaxIterations); it++)
            {
                var sum = new double[cur.Length]; double ws = 0;
                foreach (var p in x)
                {
                    double wgt = kernel.Weight(System.Math.Sqrt(Dist2(p, cur)) / Bandwidth);
                    if (wgt == 0) continue;
                    for (int k = 0; k < cur.Length; k++) sum[k] += wgt * p[k];
                    ws += wgt;
                }
                if (ws == 0) break;
                for (int k = 0; k < cur.Length; k++) sum[k] /= ws;
                double move = System.Math.Sqrt(Dist2(sum, cur));
                cur = sum;
                if (move < Tolerance) break;
            }
            return cur;
        }

        internal static double Dist2(double[] a, double[] b)
        {
            double d = 0;
            for (int k = 0; k < System.Math.Min(a.Length, b.Length); k++) d += (a[k] - b[k]) * (a[k] - b[k]);
            return d;
        }

        internal static int Nearest(List<double[]> modes, double[] p, out double dist)
        {
            int best = -1; dist = double.MaxValue;
            for (int i = 0; i < modes.Count; i++) { double d = System.Math.Sqrt(Dist2(modes[i], p)); if (d < dist) { dist = d; best = i; } }
            return best;
        }
    }

    /// <summary>The clusters (modes) found by MeanShift.</summary>
    public class MeanShiftClusterCollection
    {
        readonly MeanShift owner; readonly double[][] data; readonly List<double[]> modes;
        internal MeanShiftClusterCollection(MeanShift owner, double[][] data, List<double[]> modes) { this.owner = owner; this.data = data; this.modes = modes; }

        /// <summary>Cluster label (0..k-1) of each point: the mode nearest to where the point shifts to.</summary>
        public int[] Decide(double[][] x)
        {
            var labels = new int[x.Length];
            for (int i = 0; i < x.Length; i++) labels[i] = System.Math.Max(0, MeanShift.Nearest(modes, owner.Shift(x[i], data), out _));
            return labels;
        }
    }
}
