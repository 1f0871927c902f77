/*
 * Holds a nested enumeration, LicenseStatus, whose values run upward by one from UNDEFINED at zero
 * in declared order.
 */
namespace RENRITIA.DMClass
{
    internal class DMDM
    {
        protected internal enum LicenseStatus
        {
            UNDEFINED=0,
            INVALID,
            CRACKED,
            FULL,
            DEMO,
            SCULPT,
            TRACE,
            CUP,
            VALID,
        }
    }
}
