using UnityEngine;

public enum Gamestate { game, points, victory }

/// <summary>
/// Runs the rounds and the score: every hit moves the split-screen boundary toward the victim's
/// side, and a player who takes the whole screen wins.
/// </summary>
public class ScreenShareRationer : MonoBehaviour
{
    public static ScreenShareRationer instance;
    public Camera LeftCamera;
    public Camera RightCamera;
    public PlayerScript[] players;
    public int pointsToWin = 3;
    internal Gamestate activeGameState;
    int[] score = new int[2];
    private void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        SetActiveGameState(Gamestate.game);
    }

    /// <summary>
    /// The player at playerIndex hit the other one.
    /// </summary>
    public void UpdateScore(int playerIndex)
    {
        score[playerIndex]++;
        int victim = 1 - playerIndex;
        // Each point of lead is worth half a screen over pointsToWin, so a lead of pointsToWin
        // takes the whole screen.
        float share = Mathf.Clamp01(0.5f + (score[0] - score[1]) / (2f * pointsToWin));
        SetScreenShare(share);
        // Player 0 plays on the left side of the screen.
        if (victim == 0)
        {
            FancyCanvasScript.instance.damageLeftAmount = 1;
        }
        else
        {
            FancyCanvasScript.instance.damageRightAmount = 1;
        }
        RootScript.FreezeFrame(10);
        RootScript.instance.FireSlaffsParticles(players[victim].transform.position);
        bool holdsWholeScreen = playerIndex == 0 ? share >= 1 : share <= 0;
        SetActiveGameState(holdsWholeScreen ? Gamestate.victory : Gamestate.points);
    }

    public void SetActiveGameState(Gamestate state)
    {
        if (state == Gamestate.game)
        {
            if (activeGameState == Gamestate.victory)
            {
                score = new int[2];
                SetScreenShare(0.5f);
            }
            // Player 0 goes as far as it can from player 1, then player 1 as far as it can from
            // player 0's new spot.
            Vector3[] positions = new Vector3[2];
            positions[0] = RespawnPosScript.GetFurthestPoint(players[1].transform.position);
            positions[1] = RespawnPosScript.GetFurthestPoint(positions[0]);
            for (int i = 0; i < players.Length; i++)
            {
                players[i].ResetArrow();
                players[i].ResetHat();
                players[i].ResetPlayerAndSetPosition(positions[i], positions[1 - i] - positions[i]);
            }
        }
        activeGameState = state;
    }

    void SetScreenShare(float leftShare)
    {
        LeftCamera.rect = new Rect(0, 0, leftShare, 1);
        RightCamera.rect = new Rect(leftShare, 0, 1 - leftShare, 1);
    }
}
