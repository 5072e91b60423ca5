/*
 * Builds the Jetpack Party lobby and game scenes as deferred builders handed to Host. Each builder
 * makes its objects under an inactive root from SceneRoot and activates that root last, so every
 * component's Awake sees the finished hierarchy. The lobby fills four player slots, each with
 * labels, a ready button, a status image and an avatar. The game adds the shared HUD with four
 * virtual direction controls, two ranking panels, a spawner and an event controller with fixed
 * PhotonView ids, and the network prefabs. Those prefabs wait under a deactivated holder and are
 * registered with Resources by object name, so the player and the five pooled pickups can be
 * cloned later.
 */
using System;
using Thinksquirrel.CShake;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// The Jetpack Party lobby and game scenes, and the prefabs the game network-instantiates (the
/// player and the five pooled pickups, registered with Resources under the names the scripts use).
/// </summary>
public static partial class Scenes
{
    /// <summary>The scene PhotonViews' ids: the event controller's and the spawner's.</summary>
    public const int JetpackEventView = 1, JetpackSpawnerView = 2;

    /// <summary>
    /// Registers two builders from one base name: the lobby under the name plus "Lobby", the game
    /// under the plain name. Nothing is built until Host runs a builder.
    /// </summary>
    static partial void RegisterJetpack()
    {
        string game = SceneLoader.SceneName(GameType.JetpackParty);
        Host.RegisterScene(game + "Lobby", () =>
        {
            var root = SceneRoot();
            var t = root.transform;
            Make("ChooseScopePanel", t);
            Make("WaitingPanel", t);
            Make("ChooseClassButton", t, typeof(Button));
            Make("ChoosePublicButton", t, typeof(Button));
            // The four lobby slots go under this container. PlayerPanelContainerCTF is made beside
            // it and stays empty.
            var slots = Make("PlayerPanelContainer", t);
            Make("PlayerPanelContainerCTF", t);
            // Four slots, named LobbyPlayerContainer1 through LobbyPlayerContainer4.
            for (int i = 1; i <= 4; i++)
            {
                var slot = Make("LobbyPlayerContainer" + i, slots.transform, typeof(PhotonLobbyPlayerContainer));
                Labels(slot.transform, "NameLabel", "SchoolLabel", "StatusLabel");
                Labels(Make("ReadyButton", slot.transform, typeof(Button)).transform, "ReadyButtonLabel");
                // StatusImage sits one level down, inside StatusContainer, not directly under the
                // slot.
                Make("StatusImage", Make("StatusContainer", slot.transform).transform, typeof(Image));
                // Avatar adds a child named "Avatar" with its four layer images, a Ring and the
                // LobbyAvatarController.
                Avatar(slot.transform, typeof(LobbyAvatarController));
            }
            Labels(t, "JetpackPartySubTitleLabel", "SchoolPlayerCountLabel", "WorldPlayerCountLabel", "NameTeamA", "NameTeamB");
            Make("NameGradientA", t, typeof(Image));
            Make("NameGradientB", t, typeof(Image));
            Make("GameTypeLogo", t, typeof(Image));
            // One object carries both the lobby HUD controller and PhotonLobby.
            Make("PhotonLobbyHUD", t, typeof(PhotonLobbyHUDController), typeof(PhotonLobby));
            // Activated only now, after all slots and labels exist, so the lobby components can
            // find them when they wake.
            root.SetActive(true);
        });

        Host.RegisterScene(game, () =>
        {
            var root = SceneRoot();
            var t = root.transform;
            // The tag is set right after creation, while the root is still inactive, so the camera
            // is already tagged "MainCamera" when the scene wakes.
            var camera = Make("Main Camera", t, typeof(Camera), typeof(CameraShake), typeof(CameraShakeQualityWrapper));
            camera.tag = "MainCamera";
            // Hud already makes an empty VirtualControls child, but this loop puts the four
            // direction controls directly under the HUD.
            var hud = Hud(t);
            foreach (var side in new[] { "Left", "Right", "Up", "Down" })
            {
                var control = Make(side + "VirtualControl", hud.transform);
                Make("FirstImage", control.transform, typeof(Image));
                Make("SecondImage", control.transform, typeof(Image));
                control.AddComponent<DownStateButton>();
            }
            // Depends on Hud having made a direct child named exactly "RankingPanel". Its four
            // rows get RankingAvatarController avatars.
            RankingRows(hud.transform.Find("RankingPanel"), typeof(RankingAvatarController));
            var post = Make("PostMultMenuBlur", hud.transform).transform;
            Labels(post, "PostMultiCreditsEarnedLabel", "PostMultiPlaceLabel", "PostMultiLearningCardsLabel", "PostMultiNewlyMasteredLabel",
                "PostMultiMasteredFractionLabel", "PostMultiSemiMasteredFractionLabel", "PostMultiNewlySemiMasteredLabel", "PostMultiLevelLabel");
            Make("PostMultiNextRoundButton", post, typeof(Button));
            Make("PostMultiMainMenuButton", post, typeof(Button));
            // The post-game panel gets its own HUDRankingPanelController and four rows whose
            // avatars use PostMultiRankingAvatarController.
            RankingRows(Make("PostMultiRankingPanel", post, typeof(HUDRankingPanelController)).transform, typeof(PostMultiRankingAvatarController));
            // Added after the post-game labels and buttons exist under the HUD.
            hud.AddComponent<PostMultiGameMenuController>();

            Make("WorldDisplay", t, typeof(Canvas));
            Make("JetSystem", t, typeof(ParticleSystem));
            Make("Flare", Make("FlareSunContainer", t, typeof(SolarFlareController)).transform, typeof(ParticleSystem));
            var spawner = Make("JetpackPartySpawner", t, typeof(PhotonView), typeof(JetpackPartyAsteroidSpawner));
            spawner.tag = "PhotonPool";
            // The spawner and the event controller get the fixed ids 2 and 1, so the same scene
            // object has the same id on every client.
            spawner.GetComponent<PhotonView>().viewID = JetpackSpawnerView;
            var events = EventController(t, typeof(PhotonView), typeof(JetpackPartyEventController), typeof(JetpackPartyNetworkManager), typeof(JetpackPartyFlareSpawner));
            events.GetComponent<PhotonView>().viewID = JetpackEventView;

            // The prefabs wait under an inactive holder, so that only their network clones run.
            var prefabs = Make("JetpackPrefabs", t);
            // Deactivated before any prefab is added, so the player and pickups built below never
            // wake as scene objects.
            prefabs.SetActive(false);
            // JetpackPlayer builds and registers the player prefab, and the network manager keeps
            // a direct reference to it in playerPrefabJPP.
            events.GetComponent<JetpackPartyNetworkManager>().playerPrefabJPP = JetpackPlayer(prefabs.transform);
            // Each pool name is used three ways. "Diamond", for example, gives the object
            // JetpackPartyDiamond, the tag Diamond and the poolname Diamond.
            foreach (var pool in new[] { "Asteroid", "Diamond", "DiamondCluster", "RadiationPowerup", "MagnetPowerup" })
            {
                var pickup = Make("JetpackParty" + pool, prefabs.transform, typeof(PhotonView), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D),
                    typeof(AudioSource), typeof(DeathScript), typeof(PhotonNetworkPoolMember), typeof(PhotonDestroyOffscreen));
                pickup.tag = pool;
                // A 40 by 40 box, with gravityScale 0 so the pickups do not fall under 2D gravity.
                pickup.GetComponent<BoxCollider2D>().size = new Vector2(40f, 40f);
                pickup.GetComponent<Rigidbody2D>().gravityScale = 0f;
                // Asteroids stay on layer 0, and the four other pickups go on layer 24.
                pickup.layer = pool == "Asteroid" ? 0 : 24;
                pickup.GetComponent<PhotonNetworkPoolMember>().poolname = pool;
                var death = pickup.GetComponent<DeathScript>();
                // With shouldDestroy false the object is kept for reuse by the pool. The three
                // lists are set to empty arrays, not left null.
                death.shouldDestroy = false;
                death.objectsToDelete = new GameObject[0];
                death.systemsToStop = new ParticleSystem[0];
                death.playOnDeath = new AudioClip[0];
                // Only asteroids get their own movement component.
                if (pool == "Asteroid") pickup.AddComponent<JetpackPartyAsteroidMovement>();
                // Registered under the object's name, such as "JetpackPartyAsteroid".
                Resources.Register(pickup.name, pickup);
            }
            root.SetActive(true);
        });
    }

    /// <summary>The player prefab "JetpackPartyPlayer": the astronaut with its jets, shield bubble and effects.</summary>
    static GameObject JetpackPlayer(Transform parent)
    {
        // The player's box is 100 by 100, with no gravity, like the pickups.
        var player = Make("JetpackPartyPlayer", parent, typeof(PhotonView), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(AudioSource));
        player.tag = "Player";
        player.GetComponent<BoxCollider2D>().size = new Vector2(100f, 100f);
        player.GetComponent<Rigidbody2D>().gravityScale = 0f;
        var t = player.transform;
        Make("Bubble", t, typeof(SpriteRenderer));
        // Six particle systems made as direct children of the player.
        foreach (var system in new[] { "Explosion", "LowQualityExplosion", "JetSystem", "SmokeSystem", "RadiationPowerupSystem", "MagnetPowerupSystem" })
            Make(system, t, typeof(ParticleSystem));
        var sprite = Make("PlayerSprite", t).transform;
        // The three body sprites are nested under PlayerSprite, while PlayerIcon and PlayerLabel
        // sit directly on the player.
        foreach (var part in new[] { "PlayerBase", "PlayerVisor", "PlayerPattern" }) Make(part, sprite, typeof(SpriteRenderer));
        Make("PlayerIcon", t, typeof(SpriteRenderer));
        Make("PlayerLabel", t, typeof(TextMeshPro));
        // The six behaviours are added in this order, after every child they might look up exists.
        foreach (var type in new[] { typeof(InputState), typeof(JetpackPartyPowerupManager), typeof(JetpackPartyPlayerMovement),
            typeof(JetpackPartyPlayerVisualController), typeof(JetpackPartyPlayerCollisionManager), typeof(JetpackPartyPlayerMonitor) })
            player.AddComponent(type);
        // A one-element clip list holding a newly created AudioClip.
        player.GetComponent<JetpackPartyPowerupManager>().explosionClips = new[] { new AudioClip() };
        // The arrow keys stay on screen (as on a touch screen): a later player's InputState looks them up.
        player.GetComponent<InputState>().showArrowKeys = true;
        // Registered as "JetpackPartyPlayer", the same name the network manager's prefab carries.
        Resources.Register(player.name, player);
        return player;
    }

    /// <summary>Four ranking rows, each a "NameLabel" and an "Avatar".</summary>
    static void RankingRows(Transform panel, Type avatar)
    {
        // Rows are named Row1 through Row4, each with a NameLabel and an Avatar using the given
        // controller type.
        for (int i = 1; i <= 4; i++)
        {
            var row = Make("Row" + i, panel);
            Labels(row.transform, "NameLabel");
            Avatar(row.transform, avatar);
        }
    }

    /// <summary>An "Avatar" with its layer images and ring.</summary>
    static GameObject Avatar(Transform parent, Type controller)
    {
        var avatar = Make("Avatar", parent);
        foreach (var layer in new[] { "AvatarBase", "AvatarVisor", "AvatarIcon", "AvatarPattern" }) Make(layer, avatar.transform, typeof(Image));
        Make("Ring", avatar.transform, typeof(ProceduralImage));
        // The controller is added last, after the four layer images and the Ring exist under the
        // avatar.
        avatar.AddComponent(controller);
        return avatar;
    }
}
