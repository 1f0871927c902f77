using System;

namespace RENRITIA
{
    internal partial class DM_Model
    {
        /// <summary>
        /// Base64 keeps the serialised geometry as plain text that can be stored or passed along.
        /// </summary>
        public string ConvertGeoToString(Rhino.Runtime.CommonObject geo)
        {
            byte[] byteArray = Grasshopper.Kernel.GH_Convert.CommonObjectToByteArray(geo);

            // Output length is four characters per three input bytes, rounded up.
            string base64String = Convert.ToBase64String( byteArray );
            return base64String;
        }
    }
}
