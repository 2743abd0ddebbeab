/*
 * Drives the launch through the EngineLoop harness: scene builders are registered, Init is
 * started, and the test checks which scene is active after two frames and again after three
 * simulated seconds. Test parallelization is turned off for the whole assembly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests
{
    // The first scene's LoadLogo leads through the Logo scene to the start menu.
    [Fact]
    public void LaunchReachesTheStartMenuThroughTheLogo()
    {
        EngineLoop.Reset();
        EngineLoop.RegisterScene("Init", () => new GameObject("LoadLogo").AddComponent<LoadLogo>());
        EngineLoop.RegisterScene("Logo", () => new GameObject("LogoLogic").AddComponent<LogoLogic>());
        EngineLoop.RegisterScene(Scenes.Start, () => new GameObject("Menu"));

        EngineLoop.StartScene("Init");
        EngineLoop.Step(2);
        Assert.Equal("Logo", SceneManager.GetActiveScene().name);

        EngineLoop.Run(3f);
        Assert.Equal(Scenes.Start, SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("Menu"));
        // The LoadLogo object built in Init must be gone after the two scene changes.
        Assert.Null(GameObject.Find("LoadLogo"));
        Assert.Empty(EngineLoop.Errors);
    }
}
