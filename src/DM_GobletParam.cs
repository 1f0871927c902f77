using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace RENRITIA.DMComponent
{
    /// <summary>
    /// This class provides user interface into Grasshopper for a DM_Goblet object.
    /// </summary>
    public sealed class DM_GobletParam : GH_PersistentParam<DM_Goblet>
    {
        public DM_GobletParam()
          : base("DM高脚杯", "DM_Goblet", "The parameters which present a DM_Goblet.", "RENRITIA", "杯子")
        {
        }

        /// <summary>
        /// Septenary places this parameter in the seventh panel group, after the primary through
        /// senary groups.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        /// <summary>
        /// Gets the unique ID for this parameter. Parameter ID's should remain stable across versions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("0658f6ff-b020-45b3-8118-9281f00d0d0a");

        /// <summary>
        /// Accepting without changing value means Set One leaves the persistent data as it is.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref DM_Goblet value)
        {
            return GH_GetterResult.accept;
        }

        /// <summary>
        /// Set Multiple likewise returns accept and leaves the list unchanged.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<DM_Goblet> values)
        {
            return GH_GetterResult.accept;
        }
    }
}
