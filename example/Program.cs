// The start: it does the engine's and the gamepads' part. It builds the scene, runs it at 60 frames
// a second through the stand-in's frame loop, and reads typed lines in place of the two gamepads.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Program
{
    /// <summary>
    /// P is player 0 or 1, and N is a whole, non-negative number of frames.
    /// </summary>
    const string usage = "fire P V | look P X Y | move P X Y | continue P | wait N";

    public static void Main()
    {
        GameScene scene = GameScene.Build();
        int frame = 0;
        string line;
        // Reading stops at end of input, which ends the program.
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // Words that are not numbers become NaN, so "fire 0 x" gives [0, NaN], which the
            // checks below reject.
            float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
            // Only exactly 0 or 1 names a player; "1.5" or "2" leaves isPlayer false and the line
            // falls through to the usage message.
            bool isPlayer = numbers.Length > 0 && (numbers[0] == 0 || numbers[0] == 1);
            PlayerScript player = isPlayer ? scene.players[(int)numbers[0]] : null;
            // For example, "fire 1 0.5" hands player 1 a boxed float of 0.5, which the script
            // reads back with Get<float>.
            if (words[0] == "fire" && isPlayer && numbers.Length == 2 && !float.IsNaN(numbers[1]))
            {
                player.OnFire(new InputValue(numbers[1]));
            }
            else if ((words[0] == "look" || words[0] == "move") && isPlayer && numbers.Length == 3 && !numbers.Any(float.IsNaN))
            {
                InputValue stick = new InputValue(new Vector2(numbers[1], numbers[2]));
                if (words[0] == "look") player.OnLook(stick); else player.OnMove(stick);
            }
            else if (words[0] == "continue" && isPlayer && numbers.Length == 1)
            {
                player.OnContinue(new InputValue(1f));
            }
            else if (words[0] == "wait" && numbers.Length == 1 && numbers[0] >= 0 && numbers[0] % 1 == 0)
            {
                for (int i = 0; i < numbers[0]; i++, frame++)
                {
                    // The first frame run here is also the one that calls Awake and Start on every
                    // object built by GameScene.Build.
                    EngineLoop.RunFrame(1 / 60f);
                }
                Console.WriteLine(Status(scene, frame));
            }
            else
            {
                Console.WriteLine($"cannot read \"{line}\"; the commands are {usage}");
            }
        }
    }

    static string Status(GameScene scene, int frame)
    {
        ScreenShareRationer rationer = ScreenShareRationer.instance;
        FancyCanvasScript canvas = FancyCanvasScript.instance;
        // The share is the left camera's width, which UpdateScore moves from 0.5 towards 0 or 1.
        string status = FormattableString.Invariant($"frame {frame} state {rationer.activeGameState} share {rationer.LeftCamera.rect.width:F3} divider {canvas.transform.Find("ScreenDivider").position.x:F0} damage {canvas.damageLeftAmount:F2} {canvas.damageRightAmount:F2}");
        foreach (PlayerScript player in scene.players)
        {
            // While the first-person arrow is shown, the shot is still held; otherwise this prints
            // where that player's projectile is.
            string arrow = player.fpsArrow.gameObject.activeSelf ? "in hand" : scene.projectiles[player.playerIndex].transform.position.ToString();
            status += $" | p{player.playerIndex} at {player.transform.position} facing {player.transform.Find("Camera").forward} arrow {arrow}";
        }
        // The path walks the four nested segments named "1" to "4", so this prints the top
        // segment's centre, initially (0.00, 7.00, -8.00).
        return status + $" | bamboo tip {scene.bamboo.transform.Find("1/2/3/4").position}";
    }
}
