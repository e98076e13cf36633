namespace ralderix
{
    /// <summary>
    /// Turns a stored string into its hidden form and back (GameEncryption).
    /// </summary>
    public interface IDataEncryption
    {
        string encryptValue(string pValue);

        string decryptValue(string pValue);
    }
}
