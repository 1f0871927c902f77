using Grasshopper.Kernel;
using System;
using System.Drawing;

namespace RENRITIA
{
    /// <summary>
    /// Assembly description Grasshopper reads when loading this library.
    /// </summary>
    public class DMInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "DM";
            }
        }
        public override Bitmap Icon
        {
            get
            {
                //Return a 24x24 pixel bitmap to represent this GHA library.
                return null;
            }
        }
        public override string Description
        {
            get
            {
                //Return a short string describing the purpose of this GHA library.
                return "3D library";
            }
        }
        public override Guid Id
        {
            get
            {
                // Grasshopper identifies the library by this id. Keep it fixed, or saved files
                // referencing it may no longer resolve.
                return new Guid("6bb3e8da-ca2a-410e-95ea-04da70d54e96");
            }
        }

        public override string AuthorName
        {
            get
            {
                //Return a string identifying you or your company.
                return "Example Studio";
            }
        }
        public override string AuthorContact
        {
            get
            {
                //Return a string representing your preferred contact details.
                return "Example Studio info@studio.example";
            }
        }
    }
}
