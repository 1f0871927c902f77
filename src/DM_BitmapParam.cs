using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RENRITIA.Properties;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// Class DM_BitmapParam.
    /// Implements the <see cref="GH_PersistentParam{DM_Bitmap}" />
    /// </summary>
    /// <seealso cref="GH_PersistentParam{DM_Bitmap}" />
    public class DM_BitmapParam : GH_PersistentParam<DM_Bitmap>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DM_BitmapParam"/> class.
        /// </summary>
        public DM_BitmapParam() 
            : base("DM位图", "DM_Bmp", "The parameters which present a DM_Bitmap. Use this to internalise a bitmap.", "RENRITIA", "位图") { }

        /// <summary>
        /// Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Gets the unique ID for this parameter component.
        /// </summary>
        /// <value>The component unique identifier.</value>
        public override Guid ComponentGuid => new Guid(@"7de399df-61f9-4d1b-887c-08a3622c235a");

        /// <summary>
        /// This optinoal method allows you to 'prompt' for parameter data.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        protected override GH_GetterResult Prompt_Singular(ref DM_Bitmap value)
        {
            // Both prompts cancel, so data can only enter this param through wiring or
            // internalising, not by manual picking.
            return GH_GetterResult.cancel;
        }
        /// <summary>
        /// This optinoal method allows you to 'prompt' for parameter data.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        protected override GH_GetterResult Prompt_Plural(ref List<DM_Bitmap> values)
        {
            return GH_GetterResult.cancel;
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override Bitmap Icon => Resources.BmpParamIcon;
    }
}
