namespace LANVENIXCplusplus
{
    /// <summary>
    /// Option kinds shared with the native side; TYPE_FILE_PATH is the file-select kind.
    /// </summary>
    public enum EConfigType
    {
        TYPE_FILE_PATH = 6,
    }
}
