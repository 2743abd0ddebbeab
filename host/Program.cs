// The start: does what the engine does when the app is launched. It builds the first scene (an
// object holding LoadLogo), runs the frame loop, and builds each scene's objects as the scripts
// load it (scenes are engine content: this program plays that part). After a few seconds of game
// time it prints where the app is and exits, 0 when it reached the start menu.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    const string FirstScene = "Init";

    static int Main(string[] args)
    {
        EngineLoop.Reset();
        EngineLoop.RegisterScene(FirstScene, () => new GameObject("LoadLogo").AddComponent<LoadLogo>());
        EngineLoop.RegisterScene("Logo", () => new GameObject("LogoLogic").AddComponent<LogoLogic>());
        EngineLoop.RegisterScene(Scenes.Start, BuildStartMenu);
        SceneManager.sceneLoaded += (scene, mode) => Debug.Log("Scene loaded: " + scene.name);

        EngineLoop.StartScene(FirstScene);
        EngineLoop.Run(5f);

        string scene = SceneManager.GetActiveScene().name;
        Debug.Log("After " + Time.time.ToString("0.0") + " s the app is in scene '" + scene + "'.");
        foreach (Exception e in EngineLoop.Errors) Console.Error.WriteLine(e);
        return scene == AppSettings.AfterLogoScene && EngineLoop.Errors.Count == 0 ? 0 : 1;
    }

    // The start menu scene's objects.
    static void BuildStartMenu()
    {
    }
}
