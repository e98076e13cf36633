/*
 * Plays a world's intro cinematic while game time is paused. setWorldInfo decides whether an intro
 * is due, playNewWorldIntro picks it, and playIntroCinematic records it as played and starts the
 * coroutine that spawns, scales and runs it. OnEnable and OnDisable tie the pause to this object's
 * active state, which the intro's completion callback turns off.
 */
using UnityEngine;
using System.Collections;
using ralderix;

namespace IdleDefense {
  public class IntroManager : MonoBehaviour {
    /// <summary>
    /// Static, so it is shared by all instances: the first intro request after launch plays intro 0
    /// in mode 0, whatever world was asked for.
    /// </summary>
    private static bool mJustStartedGame = true;

    [SerializeField]
    public int worldId;

    private Vector2 mCurrentWorld;
    private int mCurrentMode;

    private GameData mGameData {
      get {
        return GameData.getInstance();
      }
    }

    private void OnDisable() {
      Time.timeScale = 1;
    }

    private void OnEnable() {
      Time.timeScale = 0;
    }

    public void setWorldInfo(Vector2 pWorldInfo, int pGameMode) {
      mCurrentMode = pGameMode;
      // Compares against the previous world before it is overwritten below; mCurrentMode is set
      // first because playNewWorldIntro reads it.
      if (mJustStartedGame || pWorldInfo.x != mCurrentWorld.x) {
        playNewWorldIntro((int)pWorldInfo.x);
      }

      mCurrentWorld = pWorldInfo;
    }

    public void playIntro(int pWorldID) {
      playNewWorldIntro(pWorldID);
    }

    private void playNewWorldIntro(int pWorldID) {
      if (mJustStartedGame) {
        mJustStartedGame = false;
        playIntroCinematic(0, 0);
      } else if (!mGameData.getPlayTrackingGroup().IsIntroHasPlayed(pWorldID, mCurrentMode)) {
        // it means that player played the normal mode intro, so they played all the twist intro before.
        if (mCurrentMode == 1)
          return;
        playIntroCinematic(pWorldID, mCurrentMode);
      }
    }

    private void playIntroCinematic(int pIntroId, int pGameMode) {
      IntroCinematic intro = PrefabCollection.instance.getIntro(pIntroId, pGameMode == 1);
      if (intro == null)
        return;
      SuperUI.instance.stageTransitionFX.stop();
      SuperUI.instance.stageTransitionFX.hideAll();
      if (intro.playMusic)
        SoundManager.PlayIntroMusic(intro.musicKey);
      // Check it first
      bool aSkipAble = mGameData.getPlayTrackingGroup().IsIntroHasPlayed(pIntroId, pGameMode);
      if (!aSkipAble)
        mGameData.getPlayTrackingGroup().addIntroToPlayedList(pIntroId, pGameMode);

      // Activating runs OnEnable, which pauses time, and lets StartCoroutine run on this object.
      gameObject.SetActive(true);

      StartCoroutine(iEPlayIntro(intro, aSkipAble));
    }

    private IEnumerator iEPlayIntro(IntroCinematic pIntro, bool pCanSkip) {
      Time.timeScale = 0;
      yield return null;
      pIntro = Instantiate(pIntro, transform);
      pIntro.SetActive(true);

      transform.SetAsLastSibling();

      Vector2 camSize = ralderix.UIHelper.getCameraSize(Camera.main);

      // Scales by camera width against design width: a camera 10 units wide with a design width of
      // 1000 gives a scale of 1.
      float scale = 100 * camSize.x / GameConstants.SCREEN_DESIGN_WIDTH;
      pIntro.transform.localScale = new Vector3(scale, scale);

      pIntro.playIntro(pCanSkip, () => {
        gameObject.SetActive(false);
        Destroy(pIntro.gameObject);
        if (pIntro.playMusic)
          SoundManager.StopIntroMusic();
        Utils.collectGC();
        SuperUI.instance.playOpenGameFX(null);
        Time.timeScale = 1;
      });
    }
  }
}
