using RENRITIA.Properties;
using Grasshopper.Kernel;
using NAudio.Wave;
using System;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Hidden test component with no outputs. When Run is true, it writes five seconds of random
    /// noise to a fixed WAV path.
    /// </summary>
    public class SoundRandomGhc : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        private WaveFileWriter _writer;
        private readonly Random _random = new Random();

        /// <summary>
        /// Initializes a new instance of the SoundRandomGhc class.
        /// </summary>
        public SoundRandomGhc()
          : base("SoundRandom", "SR",
              "Generates random sound",
              "DM", "Test")
        {
        }


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Run", "R", "True = Run.", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool _run = false;
            if (!DA.GetData(0, ref _run)) return;
            // Every solve with Run true overwrites the same file.
            if (!_run) return;




            int sampleRate = 44100;
            int seconds = 5;
            int channels = 1;
            byte[] buffer = new byte[0];
            // 16-bit mono needs 2 bytes per sample: 44100 × 5 × 2 = 441000 bytes, or 220500
            // samples.
            buffer = new byte[sampleRate * seconds * 2];
            for (int i = 0; i < buffer.Length; i++)
            {
                // Next(256) returns 0 to 255, so every byte, and hence every sample, is uniform
                // random noise.
                buffer[i] = (byte)_random.Next(256);
            }
            // This constructor gives 16-bit PCM, which matches the 2 bytes per sample above.
            var waveFormat = new NAudio.Wave.WaveFormat(sampleRate, channels);
            // The writer creates the file but not its folder, so C:\SoundFiles must already exist.
            _writer = new WaveFileWriter(@"C:\SoundFiles\RandomSound.wav", waveFormat);
            _writer.Write(buffer, 0, buffer.Length);
            // Closing writes the final data length into the WAV header; without it the file
            // reports a wrong size.
            _writer.Close();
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
            get { return new Guid("2E9D3DE6-CA36-431D-9D34-8551D81192CF"); }
        }
    }
}
