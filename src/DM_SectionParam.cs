/*
 * Declares a persistent Grasshopper parameter that holds DM_Section values and can keep
 * internalised data, listed in the RENRITIA tab under the 截面 panel.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RENRITIA.DMComponent
{
    public sealed class DM_SectionParam : GH_PersistentParam<DM_Section>
    {
        public DM_SectionParam()
          : base("DM截面", "DM_Section", "Restore DM_Section", "RENRITIA", "截面")
        { }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Returning cancel leaves the value unchanged, so data cannot be picked through the prompt
        /// menu and arrives only by wire or stored persistent data.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref DM_Section value)
        {
            return GH_GetterResult.cancel;
        }

        protected override GH_GetterResult Prompt_Plural(ref List<DM_Section> values)
        {
            return GH_GetterResult.cancel;
        }
        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid
        {
            get { return new Guid("9094F618-0686-46AE-8D32-1685116175C3"); }
        }
    }
}
