/*
 * Persists a saved version code as child 0 and reports that saved data should be cleared only when
 * the stored code is negative.
 */
using ralderix;

namespace IdleDefense
{
    public class VersionManager : DataGroup
    {
        private const int REQUIRE_VERSION_CODE = 0;

        private IntegerData mCurrentSavedVersionCode;

        public VersionManager(int pId)
            : base(pId)
        {
            mCurrentSavedVersionCode = addData(IntegerData.create(0));
        }

        public bool isSaveDataNeedToBeCleared()
        {
            return mCurrentSavedVersionCode.getValue() < 0;
        }

        public void recordVersion()
        {
            // Writes 0 and saves this single value right away.
            mCurrentSavedVersionCode.setValue(0);
            mCurrentSavedVersionCode.save();
        }
    }
}
