/*
 * Boots the first registered scene and checks that it alone loaded. It then presses Space on three
 * consecutive frames and checks that StudentLogin loaded exactly once, became active, and that no
 * exceptions were recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void SpaceLoadsStudentLoginOnceHoweverOftenPressed()
    {
        Host.Reset();
        var loaded = new List<string>();
        // Records scene names in load order, so duplicate loads show up.
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        Scenes.Register();
        Host.LoadFirstScene(Scenes.First);
        Host.Run(0.5f);
        Assert.Equal(new[] { Scenes.First }, loaded);

        for (int i = 0; i < 3; i++)
        {
            Input.ReleaseKey(KeyCode.Space);
            Input.PressKey(KeyCode.Space);
            Host.Step(1f / 60f);
        }
        // Gives any load started by the presses time to finish before asserting.
        Host.Run(0.5f);

        Assert.Equal(new[] { Scenes.First, "StudentLogin" }, loaded);
        Assert.Equal("StudentLogin", SceneManager.GetActiveScene().name);
        Assert.Empty(Host.Exceptions);
    }
}
