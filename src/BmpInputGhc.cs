using Grasshopper.Kernel;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Loads an image through a file dialog and holds it as a DM_Bitmap once internalised.
    /// </summary>
    public class BmpInputGhc : GH_Component
    {
        private string filenameTemp;
        private Bitmap bmp;
        private string filename = null;
        private DM_Bitmap bmpGoo = null;
        private Bitmap imgBmp = null;
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public BmpInputGhc()
          : base("DM位图导入", "BmpInp",
              "Open a picture file and internalise",
              "RENRITIA", "位图")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("打开", "O", "Button to open file dialog", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("嵌入", "I", "Button to internalise", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("DM位图", "RENRITIA", "DM_Bitmap", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool open = false;
            bool I = false;
            // Return values are ignored; both inputs have false defaults.
            DA.GetData(0, ref open);
            DA.GetData(1, ref I);

            if (open)
            {
                using (OpenFileDialog openDialog = new OpenFileDialog())
                {
                    openDialog.RestoreDirectory = true;
                    if (openDialog.ShowDialog() == DialogResult.OK)
                    {
                        filenameTemp = openDialog.FileName;
                        // Picking the same file as last time does not reload it.
                        if (filename != filenameTemp)
                        {
                            filename = filenameTemp;
                            if (filename != null && File.Exists(filename))
                            {
                                imgBmp = new Bitmap(filename);
                            }
                        }
                    }
                }
            }
            // Internalise embeds the image that the last Open loaded, in this or an earlier run.
            if (I)
            {
                if (imgBmp != null)
                {
                    // Copying through the Bitmap constructor gives a non-indexed image that no
                    // longer locks the file on disk.
                    bmp = new Bitmap(imgBmp); // 转换为非索引bitmap;
                    bmpGoo = new DM_Bitmap(bmp);
                }
            }

            // 输出data
            DA.SetData(0, bmpGoo);
        }



        /// <summary>
        /// The embedded bitmap is saved with the document.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            if (bmp != null) writer.SetDrawingBitmap("bmp", bmp);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // The internalised bitmap is restored and output again.
            if (reader.ItemExists("bmp")) { bmp = reader.GetDrawingBitmap("bmp"); bmpGoo = new DM_Bitmap(bmp); }
            return base.Read(reader);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0AA206C6-ADD3-4825-9B91-CABD0A40989C"); }
        }
    }
}
