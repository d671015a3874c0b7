/*
 * Drives a built two-player scene frame by frame at a fixed 1/60 s through EngineLoop.RunFrame,
 * feeding the players input values and checking positions, events, time freezes and the rationer's
 * game state and screen split. The constructor unloads the last scene, clears the shared respawn
 * list, builds a new scene and counts the first player's and first arrow's events in fields. Fire
 * presses, charges for a given number of frames and releases. Score fires a 95-frame charge and
 * waits for the round to leave Gamestate.game. RunUntil fails any wait that lasts past 600 frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The scripts keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the start's scene through the players' input messages and the stand-in's frame loop.
/// </summary>
public class GameTests
{
    readonly GameScene scene;
    readonly PlayerScript p0, p1;
    readonly ProjectileScript arrow0;
    /// <summary>
    /// Event counters raised by the constructor's listeners; xUnit makes a new instance for each
    /// test, so each test starts them at zero.
    /// </summary>
    int maxCharged, released, teleported, teleportDone, hits;

    /// <summary>
    /// Read through the singletons on every use, so they point at whatever instance the current
    /// scene built.
    /// </summary>
    ScreenShareRationer rationer => ScreenShareRationer.instance;
    FancyCanvasScript canvas => FancyCanvasScript.instance;

    public GameTests()
    {
        // Unloading and clearing the static respawn list first keep objects and spawn points from
        // an earlier test out of this build.
        EngineLoop.UnloadScene();
        RespawnPosScript.respawnPositions.Clear();
        scene = GameScene.Build();
        (p0, p1, arrow0) = (scene.players[0], scene.players[1], scene.projectiles[0]);
        p0.OnMaxCharged.AddListener(() => maxCharged++);
        p0.OnReleaseArrow.AddListener(() => released++);
        p0.OnTeleport.AddListener(() => teleported++);
        p0.OnTeleportDone.AddListener(() => teleportDone++);
        arrow0.onHit.AddListener(() => hits++);
        // Also outlasts a freeze that an earlier test left running.
        Run(15);
    }

    /// <summary>
    /// Every frame is exactly 1/60 s, so frame counts in the tests are fixed amounts of time.
    /// </summary>
    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) EngineLoop.RunFrame(1 / 60f);
    }

    /// <summary>
    /// The condition is checked before each frame, so no frame runs if it already holds; past 600
    /// frames, ten simulated seconds, the test fails.
    /// </summary>
    static void RunUntil(Func<bool> done)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 600, "it never happened");
            EngineLoop.RunFrame(1 / 60f);
        }
    }

    /// <summary>
    /// One extra frame after the release lets the released value be handled before the caller
    /// checks anything.
    /// </summary>
    static void Fire(PlayerScript player, int chargeFrames)
    {
        player.OnFire(new InputValue(1f));
        Run(chargeFrames);
        player.OnFire(new InputValue(0f));
        Run(1);
    }

    /// <summary>
    /// A round-ending hit shows up as the state leaving Gamestate.game; a miss makes RunUntil fail.
    /// </summary>
    void Score(PlayerScript scorer)
    {
        Fire(scorer, 95);
        RunUntil(() => rationer.activeGameState != Gamestate.game);
    }

    /// <summary>
    /// The player's transform carries yaw and its "Camera" child carries pitch, as the look test
    /// shows.
    /// </summary>
    static Vector3 CameraForward(PlayerScript player) => player.transform.Find("Camera").forward;

    /// <summary>
    /// The tolerance bounds the distance between the vectors, not each component separately.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");

    [Fact]
    public void LookTurnsYawAndPitchAndPitchStopsAt90()
    {
        p0.OnLook(new InputValue(new Vector2(1, 1)));
        Run(60);
        // 2 degrees a frame: facing +x (yaw 90) turns to yaw 210; the pitch would reach 120.
        Near(new Vector3(-0.5f, 0, -0.866f), p0.transform.forward);
        // Pitch is clamped at 90, so the camera points straight up instead of going over
        // backwards.
        Near(new Vector3(0, 1, 0), CameraForward(p0));
    }

    [Fact]
    public void HoldingFireChargesAndReleasingFiresFromTheCamera()
    {
        p0.OnFire(new InputValue(1f));
        Run(85);
        Assert.Equal(0, maxCharged);
        Run(30);
        // No max-charge event by frame 85 and exactly one by frame 115, so it fires once while the
        // button is still held.
        Assert.Equal(1, maxCharged);
        p0.OnFire(new InputValue(0f));
        Run(1);
        Assert.Equal(1, released);
        Vector3 from = p0.transform.Find("Camera").position;
        // The arrow leaves from the camera's position and the hand arrow is hidden while it flies.
        Near(from, arrow0.transform.position);
        Assert.False(p0.fpsArrow.gameObject.activeSelf);
        Run(10);
        // After ten frames it is more than 10 units along +x, the starting facing, and below the
        // launch height.
        Assert.True(arrow0.transform.position.x > from.x + 10);
        Assert.True(arrow0.transform.position.y < from.y);
    }

    [Fact]
    public void LandedArrowSticksAndNextPressTeleportsAlongTheArc()
    {
        // Looking down for 15 frames aims the short 30-frame shot at the nearby ground.
        p0.OnLook(new InputValue(new Vector2(0, -1)));
        Run(15);
        p0.OnLook(new InputValue(new Vector2(0, 0)));
        Fire(p0, 30);
        RunUntil(() => hits == 1);
        Vector3 landed = arrow0.transform.position;
        Assert.Equal(0, landed.y, 4);
        // Five frames after landing it has not moved, so it sticks where it hit.
        Run(5);
        Near(landed, arrow0.transform.position);

        // With the arrow stuck, pressing fire teleports instead of charging.
        p0.OnFire(new InputValue(1f));
        List<float> path = new List<float> { p0.transform.position.x };
        RunUntil(() =>
        {
            path.Add(p0.transform.position.x);
            return teleportDone == 1;
        });
        Assert.Equal(1, teleported);
        Assert.True(path.Count > 3);
        // More than three frames with x never falling shows a gradual move toward the arrow rather
        // than a jump.
        for (int i = 1; i < path.Count; i++) Assert.True(path[i] >= path[i - 1]);
        // The player ends half a unit above the landing point, and the arrow goes back to the
        // hand.
        Near(landed + new Vector3(0, 0.5f, 0), p0.transform.position);
        Assert.True(p0.fpsArrow.gameObject.activeSelf);
        Assert.False(arrow0.gameObject.activeSelf);
    }

    [Fact]
    public void HittingTheOtherPlayerScoresAndMovesTheScreenShare()
    {
        // Before any hit both flashes are clear, so neither half of the screen is covered.
        foreach (string side in new[] { "DamageLeft", "DamageRight" })
            Assert.Equal(0, canvas.transform.Find(side).GetComponent<UnityEngine.UI.Image>().color.a);
        Score(p0);
        Assert.Equal(Gamestate.points, rationer.activeGameState);
        // Each point moves the divider by 1/(2 × pointsToWin); with 3, one point gives 0.5 + 1/6 ≈
        // 0.667.
        float share = 0.5f + 1f / (2 * rationer.pointsToWin);
        Assert.Equal(share, rationer.LeftCamera.rect.width, 4);
        Assert.Equal(share, rationer.RightCamera.rect.x, 4);
        Assert.Equal(1 - share, rationer.RightCamera.rect.width, 4);
        // The divider sits at the same share of the screen width, in pixels.
        Assert.Equal(share * Screen.width, canvas.transform.Find("ScreenDivider").position.x, 1);
        // Player 0 is on the left, so only the right side, the one hit, flashes.
        Assert.Equal(0, canvas.damageLeftAmount);
        Assert.True(canvas.damageRightAmount > 0.9f);
        // The hit particle is placed at the player who was hit.
        Near(p1.transform.position, rationer.transform.Find("SlaffsParticle").position);
        Assert.True(p0.fpsArrow.gameObject.activeSelf);
        Run(1);
        // One frame after the hit, time is frozen.
        Assert.Equal(0, RootScript.timescale);
        Run(40);
        // Forty frames later the right flash has faded back to zero.
        Assert.Equal(0, canvas.damageRightAmount);
    }

    [Fact]
    public void ContinueRespawnsFacingEachOtherAndVictoryEvensTheShare()
    {
        Score(p0);
        // Player 1's arrow is out and its hat knocked off when the round ends.
        Fire(p1, 30);
        p1.hat.transform.SetParent(null);
        // Both players are moved and turned the same way so the checks below show continue sets
        // its own spawns.
        p0.ResetPlayerAndSetPosition(new Vector3(5, 1, 5), new Vector3(1, 0, 0));
        p1.ResetPlayerAndSetPosition(new Vector3(-3, 1, 2), new Vector3(1, 0, 0));
        // Continue from the loser also restarts the round.
        p1.OnContinue(new InputValue(1f));
        Assert.Equal(Gamestate.game, rationer.activeGameState);
        Near(new Vector3(12, 1, 0), p0.transform.position);
        Near(new Vector3(-12, 1, 0), p1.transform.position);
        Near(new Vector3(-1, 0, 0), p0.transform.forward);
        Near(new Vector3(1, 0, 0), p1.transform.forward);
        Assert.True(p1.fpsArrow.gameObject.activeSelf);
        // The knocked-off hat is parented back to its player.
        Assert.Equal(p1.transform, p1.hat.transform.parent);

        // Fifteen frames pass after each restart before the next shot.
        Run(15);
        Score(p0);
        p0.OnContinue(new InputValue(1f));
        Run(15);
        Score(p0);
        Assert.Equal(Gamestate.victory, rationer.activeGameState);
        // At victory the winner's camera fills the whole screen.
        Assert.Equal(1, rationer.LeftCamera.rect.width, 4);
        p0.OnContinue(new InputValue(1f));
        Assert.Equal(Gamestate.game, rationer.activeGameState);
        // Continue after victory resets the split to half each.
        Assert.Equal(0.5f, rationer.LeftCamera.rect.width, 4);
        Assert.Equal(0.5f, rationer.RightCamera.rect.x, 4);

        // From even again, one point of player 1's flashes the left side.
        Run(15);
        Score(p1);
        // The mirror of player 0's point: 0.5 − 1/(2 × pointsToWin).
        Assert.Equal(0.5f - 1f / (2 * rationer.pointsToWin), rationer.LeftCamera.rect.width, 4);
        Assert.True(canvas.damageLeftAmount > 0.9f);
    }

    [Fact]
    public void BambooSwaysTipFurthestAndTeleportLandingPushesIt()
    {
        Vector3 stalk = scene.bamboo.transform.position;
        Run(120);
        float[] sway = new float[3];
        for (int i = 0; i < 3; i++)
        {
            // Joins the first i + 2 names: "1/2" for i = 0, up to "1/2/3/4" for i = 2.
            string path = string.Join("/", new[] { "1", "2", "3", "4" }, 0, i + 2);
            // Each joint's distance from the point 3, 5 or 7 units straight above the base.
            sway[i] = Vector3.Distance(stalk + new Vector3(0, 3 + 2 * i, 0), scene.bamboo.transform.Find(path).position);
        }
        Assert.True(0 < sway[0] && sway[0] < sway[1] && sway[1] < sway[2]);

        // Six units out along +z, facing −z toward the stalk.
        p0.ResetPlayerAndSetPosition(stalk + new Vector3(0, 1, 6), new Vector3(0, 0, -1));
        Fire(p0, 30);
        RunUntil(() => hits == 1);
        p0.OnFire(new InputValue(1f));
        Vector3 before = scene.bamboo.wiggleSpeed;
        RunUntil(() =>
        {
            // Keeps the last wiggle speed before the teleport ends, so the difference is the
            // landing's push alone.
            if (teleportDone == 0) before = scene.bamboo.wiggleSpeed;
            return teleportDone == 1;
        });
        // The shot came from +z, so the stalk is pushed around +x.
        Assert.True(scene.bamboo.wiggleSpeed.x - before.x > 2);
    }

    /// <summary>
    /// The first Run(1) lets a newly requested freeze start; afterwards timescale must be back at
    /// 1.
    /// </summary>
    static int FrozenFrames()
    {
        int frames = 0;
        for (Run(1); RootScript.timescale == 0; Run(1)) frames++;
        Assert.Equal(1, RootScript.timescale, 3);
        return frames;
    }

    [Fact]
    public void FreezeFrameHoldsTimescaleAtZeroForThatManyFrames()
    {
        RootScript.FreezeFrame(30);
        // One frame of slack either way, for the frames on which the freeze starts and ends.
        Assert.InRange(FrozenFrames(), 29, 31);
    }

    [Fact]
    public void OverlappingFreezesKeepTheLongest()
    {
        RootScript.FreezeFrame(20);
        RootScript.FreezeFrame(5);
        // In either order the 20-frame freeze wins; a shorter request neither cuts it short nor
        // replaces it.
        Assert.InRange(FrozenFrames(), 19, 21);
        RootScript.FreezeFrame(5);
        RootScript.FreezeFrame(20);
        Assert.InRange(FrozenFrames(), 19, 21);
    }

    [Fact]
    public void WeakReleaseFiresNothing()
    {
        // Five frames of charge are too few: nothing is released and the hand arrow stays shown.
        Fire(p0, 5);
        Run(5);
        Assert.Equal(0, released);
        Assert.True(p0.fpsArrow.gameObject.activeSelf);
        Assert.False(arrow0.gameObject.activeSelf);
    }

    [Fact]
    public void ArrowThatHitsItsOwnerOrFallsOutGoesBackWithoutScore()
    {
        Fire(p0, 30);
        Run(2);
        // Standing ahead of and below its own flying arrow, player 0 is hit by it, and the arrow
        // returns to the hand.
        p0.ResetPlayerAndSetPosition(arrow0.transform.position + new Vector3(4, -0.6f, 0), new Vector3(1, 0, 0));
        RunUntil(() => p0.fpsArrow.gameObject.activeSelf);

        // Shooting from x = 200, the arrow falls below y = −25 before it returns.
        p0.ResetPlayerAndSetPosition(new Vector3(200, 1, 0), new Vector3(1, 0, 0));
        Fire(p0, 30);
        RunUntil(() => p0.fpsArrow.gameObject.activeSelf);
        Assert.True(arrow0.transform.position.y < -25);

        // Neither case counts a hit or changes the split.
        Assert.Equal(0, hits);
        Assert.Equal(Gamestate.game, rationer.activeGameState);
        Assert.Equal(0.5f, rationer.LeftCamera.rect.width);
    }

    [Fact]
    public void ArrowThroughAHatCarriesItToItsNextHit()
    {
        // Player 1 stands low, its hat at player 0's eye height.
        p1.ResetPlayerAndSetPosition(new Vector3(-4, 0.3f, 0), new Vector3(-1, 0, 0));
        // A full charge straight ahead passes the low player's hat; the first hit parents the hat
        // to the arrow.
        Fire(p0, 95);
        RunUntil(() => hits == 1);
        Assert.Equal(arrow0.transform, p1.hat.transform.parent);
        RunUntil(() => hits == 2);
        // At the next hit the hat is let go near the arrow, and the round goes on without a score.
        Assert.Null(p1.hat.transform.parent);
        Assert.True(Vector3.Distance(arrow0.transform.position, p1.hat.transform.position) < 1.5f);
        Assert.Equal(Gamestate.game, rationer.activeGameState);
    }
}
