namespace HP.ActiveSupportLibrary.Issues
{
    /// <summary>
    /// Parts of the computer that support topics and checks belong to.
    /// </summary>
    public enum SupportCategories
    {
        GenSpecifications,
        SystemErrors,
        Performance,
        Software,
        Graphic,
        Audio,
        HardDiskDrive,
        HardwareOpticalDrives,
        FlashMediaReader,
        BackupRecovery,
        Networking,
        Accessories,
        Keyboard,
        Printing,
        Power,
        Thermal,
        eMechanical,
        eNonTechRegWarrantyServices,
        MyComputer
    }
}
