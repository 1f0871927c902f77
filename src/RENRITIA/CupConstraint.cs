namespace RENRITIA
{
    /// <summary>Keys of the Grasshopper settings the cup components read.</summary>
    public static class CupConstraint
    {
        public const string ToleranceModel = "DM.Cup.ToleranceModel";
    }

    /// <summary>Defaults used when a setting has not been stored.</summary>
    public static class DefaultValues
    {
        public const double ToleranceModel = 1e-6;
    }
}
