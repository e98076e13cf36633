/*
 * Sets the assigned Text to the localized string for stringId each time the object is enabled.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CustomLanguage : MonoBehaviour
    {
        [SerializeField] private Text mText;

        [SerializeField] private int stringId; 

        void OnEnable()
        {
            this.mText.text = Lang.get(this.stringId);
        }
    }
}
