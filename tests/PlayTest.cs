using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in keeps one scene for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the start program's scene and drives it with the commands that the start program reads.
/// </summary>
public abstract class PlayTest
{
    readonly StringWriter _output = new StringWriter();
    readonly Game _game;

    protected PlayTest() => _game = new Game(_output);

    /// <summary>
    /// Runs the commands and returns what they printed.
    /// </summary>
    protected string Run(params string[] commands)
    {
        _output.GetStringBuilder().Clear();
        foreach (string command in commands) {
            _game.Run(command);
        }
        return _output.ToString();
    }

    /// <summary>
    /// Runs frames until done, and returns how many it took. While the ball is in play, the paddle, the ceiling and
    /// the side walls bounce it back as a player's game would.
    /// </summary>
    protected int RunUntil(Func<bool> done, int limit = 3000, bool keepBall = false)
    {
        int frames = 0;
        for (; !done(); frames++) {
            Assert.True(frames < limit, "waited too long");
            if (keepBall) {
                Bounce();
            }
            Run("frames 1");
        }
        return frames;
    }

    void Bounce()
    {
        Vector3 at = Ball.position, heading = Ball.velocity;
        if (at.y < -15 && heading.y < 0) {
            Run("hit Ball, Player, 0 1");
        } else if (at.y > 20 && heading.y > 0) {
            Run("hit Ball, Ceiling, 0 -1");
        } else if (Math.Abs(at.x) > 33 && at.x * heading.x > 0) {
            Run($"hit Ball, Side Wall, {-Math.Sign(at.x)} 0");
        }
    }

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static Player Player => Find<Player>("Player");
    protected static Rigidbody Ball => Find<Rigidbody>("Ball");
    protected static int Value(string name) => int.Parse(Find<Text>(name).text);
    protected static Cup[] Cups() => Object.FindObjectsOfType<Cup>();
    protected static string Rows() => string.Join("\n", Object.FindObjectsOfType<Text>().Where(t => t.name.StartsWith("Row")).Select(t => t.text)).TrimEnd();

    /// <summary>
    /// Juggles a demo cup into a side wall, as a player starts a game.
    /// </summary>
    protected void StartGame() => Run("frames 1", "hit Player, Cup", "hit Side Wall, Cup");

    /// <summary>
    /// Waits for the level to start and the ball to reach its full speed.
    /// </summary>
    protected void Launch()
    {
        RunUntil(() => Player._gameState == Player.GameState.PlayingLevel);
        RunUntil(() => Ball.velocity.magnitude >= 20);
    }

    protected void SmashAllCups()
    {
        while (Cups().Length > 0) {
            Run("hit Player, Cup", "hit Side Wall, Cup");
        }
    }

    /// <summary>
    /// Starts a game, scores 40 a juggle, loses every ball and waits for what follows the game over text.
    /// </summary>
    protected void PlayAndLose(int juggles)
    {
        StartGame();
        for (int i = 0; i < juggles; i++) {
            Run("hit Player, Cup");
        }
        RunUntil(() => Player._gameState == Player.GameState.GameOver);
        RunUntil(() => Player._gameState == Player.GameState.InitScreen || GameObject.Find("Hi Score(Clone)") != null);
    }
}
