/*
 * Drives the scene through PlayTest's commands to check the rules the ball, paddle, cups, scoring
 * and high score entry keep. Each test starts from a fresh Game and reads state back from the
 * scene's objects and texts.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, from the start program's scene.
/// </summary>
public class RuleTests : PlayTest
{
    /// <summary>
    /// Angle and Heading convert between a heading and degrees counterclockwise from +x, so
    /// Heading(-10) points slightly below the right.
    /// </summary>
    static float Angle(Vector3 heading) => Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg;

    static Vector3 Heading(float degrees) => new Vector3(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad));

    [Fact]
    public void BallWaitsThenRampsToFullSpeedAndLeavesShallowAngles()
    {
        StartGame();
        RunUntil(() => Player._gameState == Player.GameState.PlayingLevel);
        Vector3 start = Ball.position;
        // For 45 frames after the level starts the ball must not move at all, then reach a speed
        // of 20 within 150 frames.
        Run("frames 45");
        Assert.Equal(start, Ball.position);
        RunUntil(() => Ball.velocity.magnitude >= 20, 150);
        Assert.InRange(Ball.velocity.magnitude, 20, 20.01);

        // Each pair is a heading before a ceiling hit and the angle expected after it: -10° leaves
        // at 25° and -80° at 65°.
        foreach ((float from, float to) in new[] { (-10f, 25f), (-80f, 65f) }) {
            Ball.velocity = Heading(from);
            Run("frames 3", "hit Ball, Ceiling, 0 -1");
            Assert.Equal(to, Angle(Ball.velocity), 3);
        }
        // A level heading keeps its y, which FixIfStuck would take for stuck after one more step.
        Run("frames 2");
        // Even a perfectly level heading must leave the ceiling at -25°.
        Ball.velocity = Heading(0);
        Run("frames 1", "hit Ball, Ceiling, 0 -1");
        Assert.Equal(-25, Angle(Ball.velocity), 3);
    }

    [Fact]
    public void StuckBallHeadsForTheCentreAtItsSpeed()
    {
        StartGame();
        Launch();
        // With the ball stopped, the next frame must send it toward the origin at about 20, moving
        // exactly speed × Engine.Step in that frame.
        Ball.velocity = Vector3.zero;
        Run("frames 1");
        Vector3 stopped = Ball.position;
        Run("frames 1");
        Vector3 heading = Ball.velocity;
        Assert.Equal(1, Vector3.Dot(heading.normalized, (-stopped).normalized), 3);
        Assert.InRange(heading.magnitude, 20, 20.1);
        Assert.Equal(heading.magnitude * Engine.Step, (Ball.position - stopped).magnitude, 3);
    }

    [Fact]
    public void PaddleTravelIsClampedNarrowerForTheLargeDemoPaddle()
    {
        Rigidbody paddle = Find<Rigidbody>("Player");
        // Before a game the demo paddle stops at 30.1, while after StartGame the paddle reaches
        // -32.25.
        Run("frames 1", "mouse 100 0", "frames 1");
        Assert.Equal(30.1f, paddle.position.x);
        Run("mouse 0 0");
        StartGame();
        Run("mouse -100 0", "frames 1");
        Assert.Equal(-32.25f, paddle.position.x);
    }

    [Fact]
    public void CupsTakeTwoHitsFromLevelThreeAndThreeFromLevelSeven()
    {
        StartGame();
        for (int level = 1; level < 7; level++) {
            if (level == 3) {
                Launch();
                // From level 3, the first hit on a cup scores 10 and leaves it standing, and the
                // second makes it fall for 30 more, 40 in total.
                Cup cup = Cups()[0];
                int score = Value("ScoreValue");
                Run("hit Ball, Cup");
                Assert.False(cup._isFalling);
                Assert.Equal(score + 10, Value("ScoreValue"));
                Run("frames 3", "hit Ball, Cup");
                Assert.True(cup._isFalling);
                Assert.Equal(score + 40, Value("ScoreValue"));
            }
            SmashAllCups();
            RunUntil(() => Value("LevelValue") == level + 1);
        }
        // At level 7, two hits give 30 and leave the cup standing, and the third makes it fall,
        // for 60 in total.
        Launch();
        Cup last = Cups()[0];
        int before = Value("ScoreValue");
        Run("hit Ball, Cup", "frames 3", "hit Ball, Cup");
        Assert.False(last._isFalling);
        Assert.Equal(before + 30, Value("ScoreValue"));
        Run("frames 3", "hit Ball, Cup");
        Assert.True(last._isFalling);
        Assert.Equal(before + 60, Value("ScoreValue"));
    }

    [Fact]
    public void EveryCupSmashedEarnsTheAllSmashedBonus()
    {
        StartGame();
        SmashAllCups();
        RunUntil(() => Value("LevelValue") == 2);
        // Ten cups each earn 40 for the juggle and 150 for the smash, plus 5000 and 2500, with
        // four balls left.
        Assert.Equal(10 * 40 + 10 * 150 + 5000 + 2500, Value("ScoreValue"));
        Assert.Equal(4, Value("BallsValue"));
    }

    [Fact]
    public void HighScoreNamesAreCappedTrimmedOfferedAgainAndDefaulted()
    {
        Text name = GameObject.Find("NewHiScore").transform.GetChild(0).GetComponent<Text>();
        // 301 juggles score 12040. In the keys, a is typed, z is typed then erased, and of the
        // fifteen b's only fourteen fit, capping the name at 15 characters.
        PlayAndLose(301);
        Run("frames 1");
        foreach (string key in "space a z backspace b b b b b b b b b b b b b b b".Split(' ')) {
            Run("key " + key, "frames 1");
        }
        Assert.Equal("abbbbbbbbbbbbbb", name.text);
        Run("key return", "frames 1");
        Assert.Equal("abbbbbbbbbbbbbb", Find<Text>("HiScoreName").text);

        // A new high score offers the previous name for editing.
        PlayAndLose(302);
        Run("frames 1");
        Assert.Equal("abbbbbbbbbbbbbb", name.text);
        // Sixteen backspaces empty the name, so return stores "anne onymous". The score is 302 ×
        // 40 = 12080.
        for (int i = 0; i < 16; i++) {
            Run("key backspace", "frames 1");
        }
        Run("key return", "frames 1");
        Assert.Equal("anne onymous", Find<Text>("HiScoreName").text);
        Assert.Equal(12080, Value("HiScoreValue"));

        // Matching 12080 doesn't beat it, so the game returns to the start screen with the name
        // unchanged.
        PlayAndLose(302);
        Assert.Equal(Player.GameState.InitScreen, Player._gameState);
        Assert.Equal("anne onymous", Find<Text>("HiScoreName").text);
    }
}
