using System.Collections.Generic;
using System.Text.Json;

namespace ralderix
{
    /// <summary>
    /// Keeps every key in memory and stores them all as one JSON dictionary under a single key of
    /// the file data. Values reach the store only on commit; that stored content is what a cloud
    /// backup sends and restores.
    /// </summary>
    public class OneKeyDataSaver : DataSaver
    {
        private string mKey;
        private PrefFileData mFileData;
        private Dictionary<string, string> mContents = new Dictionary<string, string>();

        public OneKeyDataSaver(string pKey, PrefFileData pFileData)
        {
            mKey = pKey;
            mFileData = pFileData;
            loadTextContent();
        }

        protected override void setStringValue(string pKey, string pContent)
        {
            mContents[pKey] = pContent;
        }

        protected override string getStringValue(string pKey, string pDefaultValue)
        {
            string lContent;
            return mContents.TryGetValue(pKey, out lContent) ? lContent : pDefaultValue;
        }

        public override void commit()
        {
            mFileData.save(mKey, JsonSerializer.Serialize(mContents));
        }

        /// <summary>
        /// Forgets every key, in memory and in the store.
        /// </summary>
        public void clearData()
        {
            mContents.Clear();
            mFileData.delete(mKey);
        }

        /// <summary>
        /// The stored content; empty when there is no save.
        /// </summary>
        public string getFullDataContent()
        {
            return mFileData.load(mKey);
        }

        /// <summary>
        /// Replaces the whole stored content; loadTextContent then reads it into memory.
        /// </summary>
        public void saveTextContent(string pContent)
        {
            mFileData.save(mKey, pContent);
        }

        public void loadTextContent()
        {
            string lContent = mFileData.load(mKey);
            mContents = lContent.Length > 0 ? JsonSerializer.Deserialize<Dictionary<string, string>>(lContent) : new Dictionary<string, string>();
        }

        public static OneKeyDataSaver create(string pKey, PrefFileData pFileData)
        {
            return new OneKeyDataSaver(pKey, pFileData);
        }
    }
}
