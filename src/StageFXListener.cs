/*
 * Receives the transition's two moments and forwards each to a callback that
 * StageTransitionFXController installs before the effect plays. At the start moment it first
 * clears the controller's animator flags; at the end it hides the controller before calling back.
 */
using UnityEngine;

namespace IdleDefense
{
    public class StageFXListener : MonoBehaviour
    {
        public StageTransitionFXController stageFxCtr;
        private System.Action mNewWorldStart;
        private System.Action mNewWorldEnd;

        public void setOnNewWorldStartListener(System.Action pNewWorldStart)
        {
            mNewWorldStart = pNewWorldStart;
        }

        public void setOnNewWorldEndListener(System.Action pNewWorldEnd)
        {
            mNewWorldEnd = pNewWorldEnd;
        }

        public void onNewWorldStart()
        {
            stageFxCtr.resetVariables();
            if(mNewWorldStart != null)
            {
                mNewWorldStart();
            }
        }

        public void onNewWorldAnimEnd()
        {
            ralderix.UIHelper.setVisible(stageFxCtr, false);
            if (mNewWorldEnd != null)
            {
                mNewWorldEnd();
            }
        }

    }
}
