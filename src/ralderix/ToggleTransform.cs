using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Shows one of two views for an on/off state.
    /// </summary>
    public class ToggleTransform : MonoBehaviour
    {
        [SerializeField]
        Transform mEnableTransform;
        [SerializeField]
        Transform mDisableTransform;

        public void onValueChanged(bool pValue)
        {
            UIHelper.setVisible(mEnableTransform, pValue);
            UIHelper.setVisible(mDisableTransform, !pValue);
        }
    }
}
