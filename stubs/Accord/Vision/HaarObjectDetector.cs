// Replacement of Accord.NET (Accord.Vision.Detection): PLAIN STAND-IN of the trained Haar face detector. No
// cascade model data is shipped; FaceHaarCascade is an empty marker. HaarObjectDetector instead reports skin-
// coloured regions of roughly face-like shape (a simple colour heuristic, not a Viola-Jones detector), so that
// its caller runs from its input bitmap to its outputs.
using System;
using System.Collections.Generic;
using System.Drawing;
using Accord.Imaging;

namespace Accord.Vision.Detection
{
    /// <summary>A cascade of classifiers (stand-in: carries no stages).</summary>
    public class HaarCascade
    {
    }

    /// <summary>Finds objects of at least minSize x minSize pixels (stand-in: skin-tone regions).</summary>
    public class HaarObjectDetector
    {
        readonly int minSize;
        public HaarObjectDetector(HaarCascade cascade, int minSize)
        {
            if (cascade == null) throw new ArgumentNullException(nameof(cascade));
            this.minSize = System.Math.Max(1, minSize);
        }

        public Rectangle[] ProcessFrame(Bitmap image)
        {
            var s = Img.Read(image);
            if (s.C == 1) return new Rectangle[0];   // no colour, no skin tone
            var skin = new bool[s.W * s.H];
            for (int i = 0; i < skin.Length; i++)
            {
                int r = s.P[3 * i], g = s.P[3 * i + 1], b = s.P[3 * i + 2];
                int max = System.Math.Max(r, System.Math.Max(g, b)), min = System.Math.Min(r, System.Math.Min(g, b));
                skin[i] = r > 95 && g > 40 && b > 20 && max - min > 15 && System.Math.Abs(r - g) > 15 && r > g && r > b
                          && (s.A == null || s.A[i] > 0);
            }
            var lab = Components.Label(skin, s.W, s.H, true, out var boxes);
            var area = new int[boxes.Count + 1];
            foreach (var l in lab) area[l]++;
            var found = new List<Rectangle>();
            for (int l = 1; l <= boxes.Count; l++)
            {
                var b = boxes[l - 1];
                int w = b[2] - b[0] + 1, h = b[3] - b[1] + 1;
                double aspect = (double)w / h, fill = (double)area[l] / (w * h);
                if (w >= minSize && h >= minSize && aspect >= 0.5 && aspect <= 1.5 && fill >= 0.4)
                    found.Add(new Rectangle(b[0], b[1], w, h));
            }
            return found.ToArray();
        }
    }
}

namespace Accord.Vision.Detection.Cascades
{
    /// <summary>Frontal face cascade (stand-in: no trained stages; see HaarObjectDetector).</summary>
    public class FaceHaarCascade : HaarCascade
    {
    }
}
