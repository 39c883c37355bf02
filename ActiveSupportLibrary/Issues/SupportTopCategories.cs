namespace HP.ActiveSupportLibrary.Issues
{
    /// <summary>
    /// Top-level groups of the troubleshooting area.
    /// </summary>
    public enum SupportTopCategories
    {
        AllParts,
        Specifications,
        GraphicSound,
        ConnectionNetwork,
        Audio,
        Registration,
        PerformanceSoftware,
        AroundHouse,
        PowerMechanical,
        Applications
    }
}
