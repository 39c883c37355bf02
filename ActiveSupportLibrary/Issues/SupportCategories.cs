namespace HP.ActiveSupportLibrary.Issues
{
    /// <summary>
    /// Parts of the computer that support topics and checks belong to.
    /// </summary>
    public enum SupportCategories
    {
    }
}
