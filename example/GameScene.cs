// The start's scene: it does the engine's part, building with the stand-in the objects that a Unity
// scene of this game would hold, and setting their fields as the inspector would.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Two players on a ground box, a bamboo stalk, respawn points, the canvas and the score keeper.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Layer numbers serve as bit positions in the masks built in BuildPlayer, so levels get mask 1
    /// &lt;&lt; 6 = 64, players 128 and hats 256.
    /// </summary>
    const int levelLayer = 6;
    const int playerLayer = 7;
    const int hatLayer = 8;
    /// <summary>
    /// Both arrays are indexed by player index 0 or 1 and filled by BuildPlayer; the rationer
    /// shares the players array, so index 0 plays on the left.
    /// </summary>
    public PlayerScript[] players = new PlayerScript[2];
    public ProjectileScript[] projectiles = new ProjectileScript[2];
    public BambooScript bamboo;

    public static GameScene Build()
    {
        GameScene scene = new GameScene();
        // Created before every other object, so in each frame EngineLoop calls its messages first,
        // since it runs components in the order they were added.
        new GameObject("Root").AddComponent<RootScript>();
        for (int i = 0; i < 2; i++)
        {
            // Gives (-2, 1, 0) for player 0 and (2, 1, 0) for player 1; a 2-unit-tall box centred
            // at y 1 rests on the ground's top face at y 0.
            BuildPlayer(scene, i, new Vector3(i * 4 - 2, 1, 0));
        }

        GameObject rationerObject = new GameObject("ScreenShareRationer");
        ScreenShareRationer rationer = rationerObject.AddComponent<ScreenShareRationer>();
        // Find needs the child named "Camera" that BuildPlayer adds, so this must follow the loop
        // above.
        rationer.LeftCamera = scene.players[0].transform.Find("Camera").GetComponent<Camera>();
        rationer.RightCamera = scene.players[1].transform.Find("Camera").GetComponent<Camera>();
        // The screen starts split evenly, and UpdateScore moves this boundary later; the two rects
        // must always meet, with the right one starting where the left one ends.
        rationer.LeftCamera.rect = new Rect(0, 0, 0.5f, 1);
        rationer.RightCamera.rect = new Rect(0.5f, 0, 0.5f, 1);
        rationer.players = scene.players;
        Child("SlaffsParticle", rationerObject.transform, Vector3.zero).AddComponent<ParticleSystem>();

        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<FancyCanvasScript>();
        // The ui flag gives the divider a RectTransform; Program.Status finds it by this name to
        // print its x position.
        Child("ScreenDivider", canvas.transform, Vector3.zero, ui: true);
        foreach (string side in new[] { "DamageLeft", "DamageRight" })
        {
            // One half-transparent red overlay per side; the names must match what the canvas
            // script looks for.
            Child(side, canvas.transform, Vector3.zero, ui: true).AddComponent<Image>().color = new Color(1, 0, 0, 0.5f);
        }

        GameObject ground = new GameObject("Ground");
        // Centred half a unit down with height 1, so the ground's top face is at y 0, where the
        // players and the bamboo stand.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        Box(ground, new Vector3(100, 1, 100), levelLayer);
        GameObject stalk = new GameObject("Bamboo");
        stalk.transform.position = new Vector3(0, 0, -8);
        Transform segment = stalk.transform;
        for (int i = 1; i <= 4; i++)
        {
            // Segments stand 2 units apart, the first one's box from the ground up.
            segment = Child(i.ToString(), segment, new Vector3(0, i == 1 ? 1 : 2, 0)).transform;
            // The segment positions compose through the parents, giving world centres at y 1, 3, 5
            // and 7, so the stalk spans y 0 to 8 at z -8.
            Box(segment.gameObject, new Vector3(0.6f, 2, 0.6f), levelLayer);
        }
        scene.bamboo = stalk.AddComponent<BambooScript>();

        // ScreenShareRationer spawns the players by calling RespawnPosScript.GetFurthestPoint over
        // these objects.
        foreach (Vector3 point in new[] { new Vector3(-12, 1, 0), new Vector3(12, 1, 0), new Vector3(0, 1, 6) })
        {
            new GameObject("RespawnPos").AddComponent<RespawnPosScript>().transform.position = point;
        }
        return scene;
    }

    static void BuildPlayer(GameScene scene, int index, Vector3 position)
    {
        GameObject player = new GameObject("Player" + index);
        player.transform.position = position;
        Box(player, new Vector3(1, 2, 1), playerLayer);

        GameObject cam = Child("Camera", player.transform, new Vector3(0, 0.6f, 0));
        cam.AddComponent<Camera>();
        GameObject bow = Child("Bow", cam.transform, new Vector3(0.4f, -0.3f, 0.8f));
        GameObject bowLine = Child("BowLine", bow.transform, Vector3.zero);
        GameObject fpsArrow = Child("Arrow", cam.transform, new Vector3(0, 0, 3));

        ProjectileScript projectile = Child("Projectile", player.transform, Vector3.zero).AddComponent<ProjectileScript>();
        // The three masks come to 64, 128 and 256, and their union is 448, so the projectile's
        // combined mask covers the level, the players and the hats.
        projectile.levelMask = 1 << levelLayer;
        projectile.playerMask = 1 << playerLayer;
        projectile.hatMask = 1 << hatLayer;
        projectile.playerAndLevelLayers = projectile.levelMask | projectile.playerMask | projectile.hatMask;
        Child("BowChargeAudio", player.transform, Vector3.zero).AddComponent<AudioSource>();
        Child("BowFireAudio", player.transform, Vector3.zero).AddComponent<AudioSource>();
        GameObject hat = Child("Hat", player.transform, new Vector3(0, 1.3f, 0));
        // The hat sits 1.3 above the player's centre, so its 0.4-tall box spans y 1.1 to 1.5
        // relative to the player, just above the body box's top at 1.
        Box(Child("HatCollider", hat.transform, Vector3.zero), new Vector3(0.6f, 0.4f, 0.6f), hatLayer);

        // Added after its projectile's script, so that the projectile's Start makes its anchor first.
        PlayerScript script = player.AddComponent<PlayerScript>();
        script.playerIndex = index;
        script.fpsBow = bow.transform;
        script.bowLine = bowLine.transform;
        script.fpsArrow = fpsArrow.transform;
        script.hat = hat;
        // Links the projectile back to its shooter, alongside the player's own fields set above.
        projectile.owner = script;

        // For example, player 0 prints "p0 OnReleaseArrow" each time that event fires.
        string prefix = "p" + index + " ";
        Print(script.OnMaxCharged, prefix + "OnMaxCharged");
        Print(script.OnReleaseArrow, prefix + "OnReleaseArrow");
        Print(script.OnTeleport, prefix + "OnTeleport");
        Print(script.OnTeleportDone, prefix + "OnTeleportDone");
        Print(projectile.onHit, prefix + "onHit");
        scene.players[index] = script;
        scene.projectiles[index] = projectile;
    }

    /// <summary>
    /// The RectTransform must be added before SetParent, because adding a Transform type replaces
    /// the object's transform; parenting first would leave the discarded Transform in the parent's
    /// child list.
    /// </summary>
    static GameObject Child(string name, Transform parent, Vector3 localPosition, bool ui = false)
    {
        GameObject child = new GameObject(name);
        if (ui)
        {
            child.AddComponent<RectTransform>();
        }
        // Passing false keeps the local values rather than the world ones, so the localPosition
        // set next is relative to the parent.
        child.transform.SetParent(parent, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>
    /// Stub colliders are axis-aligned boxes centred on the transform's position, so size alone
    /// fixes the extent.
    /// </summary>
    static void Box(GameObject target, Vector3 size, int layer)
    {
        target.AddComponent<BoxCollider>().size = size;
        target.layer = layer;
    }

    // Stands where a scene would wire its sounds and effects.
    static void Print(UnityEvent unityEvent, string line)
    {
        // The lambda captures line, so each listener prints its own label.
        unityEvent.AddListener(() => Console.WriteLine(line));
    }
}
