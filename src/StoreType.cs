namespace IdleDefense
{
    /// <summary>
    /// StorePanel scroll targets; the silo cards sit in the misc section, target 5.
    /// </summary>
    public enum StoreType
    {
        STORE_TYPE_SILO = 5
    }
}
