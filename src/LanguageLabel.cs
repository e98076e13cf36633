/*
 * Fills the Text on this object with the localized string for localizationId at Start or on
 * demand; a negative id leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Fabric.Crashlytics;

namespace IdleDefense {
  public class LanguageLabel : MonoBehaviour {
    public int localizationId = -1;

    private void Start() {
      updateText();
    }

    public void updateText() {
      Text mLabel = GetComponent<Text>();

      if (mLabel != null && localizationId >= 0) {
        string vTerm = string.Empty;
        // If the lookup throws, the error is logged and reported and the label is set to empty
        // text.
        try {
          vTerm = Lang.get(localizationId);
        } catch (System.Exception e) {
          Debug.LogError(e.ToString());
          Crashlytics.RecordCustomException("My Custom Exception", string.Empty, e.StackTrace.ToString());
        }

        mLabel.text = vTerm;
      }
    }
  }
}
