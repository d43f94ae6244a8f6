namespace PelvaZo.Services
{
    /// <summary>
    /// Regions declared inside views; the main window's regions are named where they are used.
    /// </summary>
    public static class RegionNames
    {
        public const string IdentityRegion = "IdentityRegion";
        public const string IdentityScanResultsRegion = "IdentityScanResultsRegion";
        public const string IdentityItemsDetailsRegion = "IdentityItemsDetailsRegion";
    }
}
