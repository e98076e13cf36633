/*
 * Popup whose confirm button opens an external page, marks the like as done, plays a gem effect
 * from the icon and grants a reward before hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense {
  public class LikeRequestPopup : BasePanel {
    private const string FB_URL = "https://fanpage.example/";
    [SerializeField]
    private Transform mIcon;
    [SerializeField]
    private Button mBtnConfirm;

    private CustomFX mCustomFX;

    private void Start() {
      mBtnConfirm.onClick.AddListener(btnConfirm_Pressed);
    }

    private void btnConfirm_Pressed() {
      Application.OpenURL(FB_URL);
      GameData.getInstance().getPlayTrackingGroup().pressedLike = true;
      mCustomFX = CanvasFX.playGemFX(mIcon.transform.position, "100");
      LogicGeneral.collectRewards(1, 100f, -1, true, null, false, false);
      hidePanel();
    }

    /// <summary>
    /// Clears the gem effect started on confirm so it does not outlive the hidden panel.
    /// </summary>
    protected override void onDidHide() {
      base.onDidHide();

      if(mCustomFX != null) {
        mCustomFX.clear();
        mCustomFX.enabled = false;
        mCustomFX = null;
      }
    }
  }
}
