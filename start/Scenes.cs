using UnityEngine;

/// <summary>
/// Plays the Unity editor's part for the scenes: each scene name gets the objects that the scene holds.
/// Scenes and prefabs are not part of the scripts, so only what the jobs need is created here.
/// </summary>
public static class Scenes
{
    public const string First = "Initialize";

    public static void Register()
    {
        Host.RegisterScene(First, () => new GameObject("InitializeGame").AddComponent<InitializeGame>());
        Host.RegisterScene("StudentLogin", () => { });
    }
}
