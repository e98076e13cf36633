/*
 * Base for key-value stores. Subclasses supply raw string storage and commit, while setString and
 * getString pass keys and contents through an optional IDataEncryption. Keys are encrypted before
 * storage and lookup, so a read finds what a write stored. With no encryption set, strings pass
 * through unchanged.
 */
namespace ralderix
{
    public abstract class DataSaver
    {
        private IDataEncryption mDataEncryption;

        protected DataSaver()
        {
        }

        public DataSaver setDataEncryption(IDataEncryption pDataEncryption)
        {
            mDataEncryption = pDataEncryption;
            return this;
        }

        public IDataEncryption getDataEncryption()
        {
            return mDataEncryption;
        }

        public void setString(string pKey, string pContent)
        {
            setStringValue(encrypt(pKey), encrypt(pContent));
        }

        /// <summary>
        /// The default is encrypted before lookup, so a missing key returns it through the same
        /// decrypt step as stored content.
        /// </summary>
        public string getString(string pKey, string pDefaultValue)
        {
            return decrypt(getStringValue(encrypt(pKey), encrypt(pDefaultValue)));
        }

        protected abstract void setStringValue(string pKey, string pContent);

        protected abstract string getStringValue(string pKey, string pDefaultValue);

        public abstract void commit();

        private string encrypt(string pValue)
        {
            IDataEncryption lDataEncryption = getDataEncryption();
            if (lDataEncryption != null)
                return lDataEncryption.encryptValue(pValue);
            return pValue;
        }

        private string decrypt(string pValue)
        {
            IDataEncryption lDataEncryption = getDataEncryption();
            if (lDataEncryption != null)
                return lDataEncryption.decryptValue(pValue);
            return pValue;
        }
    }
}
