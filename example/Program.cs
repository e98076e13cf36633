// The start: does Unity's part of starting the game. It points the Unity stand-in at the save folder
// and the game at its server, registers the root objects of the two scenes, runs the frame loop for
// the seconds given and quits the application, which saves. Everything else is the game's own code.
// Usage: dotnet run --project example -- [SECONDS]   (default 30; save folder: $IDLEDEFENSE_SAVE or ./save)
using System;
using System.IO;
using IdleDefense;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const float FRAME = 1f / 30f;

    public static void Main(string[] pArgs)
    {
        float lSeconds = pArgs.Length > 0 ? float.Parse(pArgs[0]) : 30f;
        Application.persistentDataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("IDLEDEFENSE_SAVE") ?? "save");
        RServer.URL_MAIN = "http://127.0.0.1:8765";

        registerScenes();
        SceneManager.LoadScene("LoadingScene");

        for (float lTime = 0f; lTime < lSeconds && !EngineLoop.quitRequested; lTime += FRAME)
        {
            EngineLoop.Step(FRAME);
            // The player's tap once the loading screen asks for it.
            if (LoadingScene.instance != null && LoadingScene.instance.btnTapAnyWhere.gameObject.activeSelf)
            {
                LoadingScene.instance.btnTapAnyWhere.onClick.Invoke();
            }
        }
        EngineLoop.Quit();
    }

    /// The scenes' root objects, as Unity would create them (the tests start the game through this too).
    public static void registerScenes()
    {
        // The first scene: GameInit first, as the base of every other instance.
        SceneManager.registerScene("LoadingScene", () => createRoots(typeof(GameInit), typeof(PreloadManager), typeof(LoadingScene)));
        // The game scene. The components that serialized fields reach and that must be live (they
        // update, run coroutines or are looked up) come before the fields that reach them, so the
        // fields get these objects; then the roots that no field reaches.
        SceneManager.registerScene("GamePrototype", () =>
        {
            createRoots(
                typeof(PoolsManager), typeof(CameraFollower), typeof(GameManager), typeof(GameUI), typeof(TutorialScene), typeof(WaveStateProgress),
                typeof(GameScene), typeof(MenuScene), typeof(GiftsManager), typeof(SuperUI),
                typeof(CanvasFX), typeof(ralderix.FXController), typeof(TransitionController), typeof(CameraRenderer), typeof(ShowDailyGift));
            // The effects layer sits in the menu's canvas, above the other UI.
            UnityEngine.Object.FindObjectOfType<CanvasFX>().transform.SetParent(MenuScene.instance.transform, false);
        });
    }

    /// A scene's fields that refer to the prefab collection asset get the one in Resources.
    static void createRoots(params Type[] pTypes)
    {
        Resources.Load<PrefabCollection>("Collections/PrefabsCollection");
        foreach (Type lType in pTypes)
        {
            new GameObject(lType.Name).AddComponent(lType);
        }
    }
}
