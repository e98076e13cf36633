/*
 * Runs the startup loading screen: a 1.5-second splash, then game initialization, then a progress
 * bar filled in four weighted phases while the game scene loads in the background and troops and
 * enemies are preloaded. Progress is held as a 0 to 100 integer whose change handler updates the
 * bar. The scene loads with activation held back, so it only switches when the player taps after
 * the bar finishes. The first instance is kept behind the static accessor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using ralderix;

namespace IdleDefense {
  public class LoadingScene : MonoBehaviour {
    private static LoadingScene mInstance;
    public static LoadingScene instance {
      get {
        return mInstance;
      }
    }

    public Transform splashScene;
    public Transform background;
    public GameObject progressBar;
    public Image imgProgress;
    public Text mTxtConnect;
    public Button btnTapAnyWhere;

    private bool mDidLoadIntro = false;
    private AsyncOperation mLoadingProgress;
    private ObservedValue<int> mLoadingFill;

    /// <summary>
    /// Keeps the first instance; later duplicates destroy their game object.
    /// </summary>
    private void Awake() {
      if(mInstance == null) {
        mInstance = this;
      } else if(mInstance != this) {
        Destroy(gameObject);
      }
    }

    private IEnumerator Start() {
      // Resets time scale, since the wait below and the loading timers run on scaled time.
      Time.timeScale = 1;
      splashScene.SetActive(true);
      background.SetActive(false);
      yield return new WaitForSeconds(1.5f);
      splashScene.SetActive(false);
      background.SetActive(true);
      progressBar.SetActive(true);
      btnTapAnyWhere.SetActive(false);
      btnTapAnyWhere.onClick.AddListener(btnTapAnyWhere_Pressed);
      GameInit.instance.init();

      mLoadingFill = new ObservedValue<int>(0);
      mLoadingFill.onValueChange = onLoading;
      imgProgress.fillAmount = 0;
    }

    public void waitForConnection(bool pValue) {
      mTxtConnect.SetActive(pValue);
    }

    public void load() {
      StartCoroutine(iELoad());
    }

    public void showCheckingDataText() {
      mTxtConnect.text = "CHECKING DATA...";
    }

    public void showTimeOutText() {
      mTxtConnect.text = "COULD NOT CONNECT TO SERVER";
    }

    private void onLoading() {
      imgProgress.fillAmount = mLoadingFill.Value / 100f;
    }

    private IEnumerator iELoad() {
      imgProgress.fillAmount = 0;
      float startTime = Time.time;
      float currentProgress = 0;
      float ratio = 0.2f;

      mLoadingProgress = SceneManager.LoadSceneAsync("GamePrototype");
      if (mLoadingProgress != null) {
        mLoadingProgress.allowSceneActivation = false;

        float progress = 0;

        while (progress < 1) {
          // The progress max value is 0.9, we must clamp it to receive the right value.
          progress = Mathf.Clamp01(mLoadingProgress.progress / 0.9f);
          // Scene loading fills the first 20 percent: raw progress 0.45 clamps to 0.5, giving fill
          // 0.1 and a bar value of 10.
          float fill = currentProgress + progress * ratio;
          if (fill > 0.2f) fill = 0.2f;
          mLoadingFill.Value = (int)(fill * 100);
          yield return null;
        }
      }

      currentProgress += ratio;
      ratio = 0.35f;

      // Troops fill 20 to 55 percent; halfway through, the bar shows 20 + 17.5, truncated to 37.
      yield return StartCoroutine(PreloadManager.instance.iEPreLoadTroops((float progress) => {
        mLoadingFill.Value = (int)(currentProgress * 100 + progress * ratio * 100);
      }));

      currentProgress += ratio;
      ratio = 0.35f;

      yield return StartCoroutine(PreloadManager.instance.iEPreloadEnemies((float progress) => {
        mLoadingFill.Value = (int)(currentProgress * 100 + progress * ratio * 100);
      }));

      currentProgress += ratio;
      ratio = 0.1f;

      // Pads the last 10 percent so the whole load takes at least 2.5 seconds; if that time has
      // already passed, the bar is set full directly.
      float remainTime = startTime + 2.5f - Time.time;
      float elapsedTime = 0;

      if (elapsedTime < remainTime) {
        while (elapsedTime < remainTime) {
          float progress = Mathf.Clamp01(elapsedTime / remainTime);
          mLoadingFill.Value = (int)(currentProgress * 100 + progress * ratio * 100);
          elapsedTime += Time.deltaTime;
          yield return null;
        }
      } else {
        imgProgress.fillAmount = 1;
      }
      
      // Logs the pass_home event once, with the flag kept in play tracking so later launches skip
      // it.
      if (!GameData.getInstance().getPlayTrackingGroup().passHome && RFirebaseManager.analytics != null) {
        RFirebaseManager.analytics.LogEvent("pass_home");
        GameData.getInstance().getPlayTrackingGroup().passHome = true;
      }
      Utils.collectGC();

      yield return new WaitForSeconds(0.2f);

      progressBar.SetActive(false);
      btnTapAnyWhere.SetActive(true);
    }

    #region buttons handlers
    private void btnTapAnyWhere_Pressed() {
      // Lets the held-back scene load complete and switch to the game scene.
      mLoadingProgress.allowSceneActivation = true;
    }
    #endregion
  }
}
