/*
 * Runs in edit mode to expose the saved test ids and the last backup record as inspector fields.
 * Start loads them from FreeData and makes the test id the logged user; SaveID writes the edited
 * values back and persists them through FreeSaver.
 */
using UnityEngine;

using IdleDefense;

namespace IdleDefense
{ 
    [ExecuteInEditMode]
    public class TestFirebaseDatabase : MonoBehaviour
    {
        public string toUserId;
        public string currenUserId;
        public RFirebaseDatabase.BaseCompareData compareData;
        void Start()
        {
            toUserId = FreeData.testUserId;
            currenUserId = FreeData.lastPlayServiceUserId;
            compareData = JsonUtility.FromJson<RFirebaseDatabase.BaseCompareData>(FreeData.lastBackUp);

            Temp.loggedPlayServiceUserId = toUserId;
        }

        public void SaveID()
        {
            FreeData.testUserId = toUserId;
            FreeData.lastPlayServiceUserId = currenUserId;
            FreeData.lastBackUp = JsonUtility.ToJson(compareData);
            ralderix.FreeSaver.instance.save();
            Debug.Log("last user id: " + Temp.loggedPlayServiceUserId + ", new user id:" + FreeData.testUserId);
        }
    }
}
