/*
 * Gives a button press feedback: while its Button is enabled, pressing shrinks it to 95% of the
 * scale cached in Start and plays the click sound, and releasing restores that scale.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using IdleDefense;

public class ButtonScaleFX : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private Vector3 mDefaultScale;
    private UnityEngine.UI.Button mButton;

    private void Start()
    {
        mDefaultScale = this.transform.localScale;
        mButton = this.GetComponent<UnityEngine.UI.Button>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (mButton.enabled)
        {
            this.transform.localScale = mDefaultScale * 0.95f;
            SoundManager.PlayUISFX(SoundsCollection.KEY.button_click);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (mButton.enabled)
        {
            this.transform.localScale = mDefaultScale;
        }
    }
}
