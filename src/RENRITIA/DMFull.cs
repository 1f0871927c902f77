namespace DMLicenses
{
    /// <summary>
    /// The plug-in's licence entity: the tiers a licence file grants, each a flag. The licence
    /// library creates it when it parses a licence file and sets the flags the file grants.
    /// </summary>
    public class DMFull
    {
        public bool FULL { get; set; }
        public bool DEMO { get; set; }
        public bool SCULPT { get; set; }
        public bool TRACE { get; set; }
        public bool CUP { get; set; }
    }
}
