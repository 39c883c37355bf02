namespace HP.ActiveSupportLibrary.Issues
{
    /// <summary>
    /// Parts of the computer that support topics and checks belong to.
    /// </summary>
    public enum SupportCategories
    {
        Specifications,
        GenSpecifications,
        SysErrors,
        SystemErrors,
        Performance,
        Software,
        Graphic,
        Audio,
        HDD,
        HardDiskDrive,
        ODD,
        HardwareOpticalDrives,
        ExtMem,
        FlashMediaReader,
        BackupRecovery,
        Connection,
        Networking,
        Accessories,
        IODevices,
        Keyboard,
        Printing,
        Power,
        Thermal,
        Mechanical,
        eMechanical,
        NonTechnical,
        eNonTechRegWarrantyServices,
        MyComputer
    }
}
