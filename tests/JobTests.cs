/*
 * Plays the game through the same text commands the start program reads, then checks UI texts,
 * sound counts, script fields and body states. Collisions are never detected here: each test
 * reports them with hit and trigger commands, naming objects by prefix. Random has a fixed seed
 * and every frame is a fixed 0.02-second step, so frame counts, scores and angles repeat, and the
 * assertions compare exact numbers.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game, each from the start program's scene.
/// </summary>
public class JobTests : PlayTest
{
    [Fact]
    public void AttractDemoTypesWelcomeAndCyclesDemoLevels()
    {
        // 1000 frames is 20 seconds of game time at 0.02 seconds a frame.
        string shown = Run("frames 1000", "show");
        Assert.Contains("HiScoreName: casey brook", shown);
        Assert.Contains("HiScoreValue: 12000", shown);
        Assert.Contains("Row 2: welcome to punk smash\nRow 3: \nRow 4: smash a cup to start", shown);
        Assert.Contains("MaxCupsValue: 42", shown);
        Cup[] falling = Cups().Where(cup => cup._isFalling).ToArray();
        Assert.NotEmpty(falling);
        // The stub Quaternion keeps Euler angles exactly as given, so 290 can be compared
        // directly.
        Assert.All(falling, cup => Assert.Equal(290, cup.GetComponent<Rigidbody>().rotation.eulerAngles.x));
        // Each pass sends every active cup to the floor, then waits 300 frames (6 seconds) for the
        // next demo level. The demo levels' cup maxima run 36, 45, then 42.
        foreach (string next in new[] { "36", "45", "42" }) {
            while (Cups().Length > 0) {
                Run("trigger Floor, Cup");
            }
            Assert.Contains("MaxCupsValue: " + next, Run("frames 300", "show"));
        }
    }

    [Fact]
    public void SmashingADemoCupStartsAGame()
    {
        StartGame();
        string shown = Run("frames 200", "show");
        foreach (string text in new[] { "ScoreValue: 0", "BallsValue: 3", "LevelValue: 1", "MaxCupsValue: 10", "Row 1: level 1 ready", "sound Smash" }) {
            Assert.Contains(text, shown);
        }
        // A scale of 1 on the player's x axis is expected once a game has started.
        Assert.Equal(1, Player.transform.localScale.x);
        RunUntil(() => Player._gameState == Player.GameState.PlayingLevel);
        Assert.True(Find<Renderer>("Ball").enabled);
        Run("frames 100");
        Assert.True(Ball.position.y < -1);
    }

    [Fact]
    public void MouseMovesAndTiltsThePaddle()
    {
        // The mouse axes stay at 2 and 1 through all three frames, and the paddle reaches x 6 and
        // a tilt of -92 degrees.
        Run("frames 1", "mouse 2 1", "frames 3");
        Rigidbody paddle = Find<Rigidbody>("Player");
        Assert.Equal(6, paddle.position.x);
        Assert.Equal(-92, paddle.rotation.eulerAngles.x, 3);
    }

    [Fact]
    public void BallBouncesOffWallsAndTheTiltedPaddle()
    {
        StartGame();
        Launch();
        float headingX = Ball.velocity.x;
        // The normal (1, 0) is as seen from the ball, and the wall bounce must reverse the sign of
        // its x velocity.
        Assert.Contains("sound Wall Bounce", Run("hit Ball, Side Wall, 1 0", "show"));
        Assert.Equal(-Math.Sign(headingX), Math.Sign(Ball.velocity.x));
        float speed = Ball.velocity.magnitude;
        // The paddle is tilted for one frame before the hit, and the bounce must add 15 to the
        // speed (to one decimal place) and send the ball upwards.
        Run("mouse 0 5", "frames 1", "hit Ball, Player, 0 1", "frames 1");
        Assert.Equal(speed + 15, Ball.velocity.magnitude, 1);
        Assert.True(Ball.velocity.y > 0);
    }

    [Fact]
    public void HitCupsScoreAndFallOrSmashUntilTheLevelIsClear()
    {
        StartGame();
        Launch();
        // Each round hits the first active cup. It either starts falling, scoring 30 and vanishing
        // at the floor without counting as smashed, or it smashes at once. The bonus screen must
        // appear exactly when no cup is left.
        while (Cups().Length > 0) {
            Cup cup = Cups()[0];
            int score = Value("ScoreValue"), smashed = Value("SmashedValue");
            Run("hit Ball, Cup");
            if (cup.gameObject.activeSelf) {
                Assert.True(cup._isFalling);
                Assert.Equal(score + 30, Value("ScoreValue"));
                Run("trigger Floor, Cup");
                Assert.False(cup.gameObject.activeSelf);
                Assert.Equal(smashed, Value("SmashedValue"));
            } else {
                Assert.Equal(smashed + 1, Value("SmashedValue"));
            }
            Assert.Equal(Cups().Length == 0, Player._gameState == Player.GameState.BonusScreen);
        }
    }

    [Fact]
    public void JuggledCupsSmashOnWallsOnOtherCupsAndOffScreen()
    {
        StartGame();
        // The first cup is not yet juggled, so hitting the wall leaves all 10 cups in place.
        Run("hit Side Wall, Cup");
        Assert.Equal(10, Cups().Length);
        // The paddle juggles the cup, scoring 40.
        Assert.Contains("sound Can Juggle", Run("hit Player, Cup", "show"));
        Assert.Equal(40, Value("ScoreValue"));
        // Now juggled, the cup smashes on the wall and leaves a broken cup clone.
        Run("hit Side Wall, Cup");
        Assert.Equal(1, Value("SmashedValue"));
        Assert.NotNull(GameObject.Find("Broken Cup(Clone)"));
        Run("hit Player, Cup (5)", "hit Cup (7), Cup (5)");
        Assert.Equal(2, Value("SmashedValue"));
        // This cup is placed beyond the side wall at x 36. One frame later it must count as the
        // third smash, leaving seven cups.
        Cups()[0].transform.position = new Vector3(40, 0);
        Run("frames 1");
        Assert.Equal(3, Value("SmashedValue"));
        Assert.Equal(7, Cups().Length);
        // 210 frames is 4.2 seconds, by which time the broken cup must have been destroyed, and
        // Find skips destroyed objects.
        Run("frames 210");
        Assert.Null(GameObject.Find("Broken Cup(Clone)"));
    }

    [Fact]
    public void BonusItemsFallAndAreCaughtOrMissed()
    {
        StartGame();
        Launch();
        GameObject item = null;
        // The closure stores the found item as a side effect, so later lines use whichever bonus
        // item appeared.
        Func<bool> falling = () => (item = GameObject.Find("Punk Hit(Clone)") ?? GameObject.Find("Extra Ball(Clone)")) != null;
        Assert.InRange(RunUntil(falling, 2500, true), 600, 2500);
        Assert.Contains("sound Bonus Fall", Run("show"));
        Run("trigger Floor, " + item.name);
        // The item reaching the floor must stop the falling sound.
        Assert.False(Find<AudioSource>("Bonus Fall").isPlaying);
        bool punkHit = false, extraBall = false;
        // Which item falls follows the fixed Random seed, so this loop ends the same way on every
        // run.
        while (!(punkHit && extraBall)) {
            RunUntil(falling, 2500, true);
            int balls = Value("BallsValue");
            string shown = Run($"trigger Player, {item.name}", "frames 1", "show");
            Assert.Null(GameObject.Find(item.name));
            if (item.name.StartsWith("Extra Ball")) {
                extraBall = true;
                Assert.Contains("sound Extra Ball", shown);
                Assert.Equal(balls + 1, Value("BallsValue"));
            } else {
                punkHit = true;
                Assert.Contains("sound Punk Hit", shown);
                // A punk hit lifts the cups to y 1, and within 10 they must be back at 0.
                Assert.Equal(1, Find<Transform>("Cups").localPosition.y);
                RunUntil(() => Find<Transform>("Cups").localPosition.y == 0, 10);
            }
        }
    }

    [Fact]
    public void ClearedLevelTalliesItsBonusThenStartsTheNext()
    {
        StartGame();
        // Nine juggle-and-smash rounds, with the tenth cup dropped to the floor, clear level 1
        // with 9 smashes.
        for (int i = 0; i < 9; i++) {
            Run("hit Player, Cup", "hit Side Wall, Cup");
        }
        Run("trigger Floor, Cup");
        RunUntil(() => Rows().EndsWith("extra ball awarded"));
        Assert.Equal("level 1 cleared\nsmash bonus 9 x 150\nall smashed bonus 0\nclear level bonus 2500\nextra ball awarded", Rows());
        RunUntil(() => Value("LevelValue") == 2);
        // 360 is nine juggles at 40 each, so the total score is 360 + 1350 + 2500 = 4210.
        Assert.Equal(360 + 9 * 150 + 2500, Value("ScoreValue"));
        // The player started with 3 balls and gains 1 from the awarded extra ball.
        Assert.Equal(4, Value("BallsValue"));
        Assert.Equal(20, Value("MaxCupsValue"));
    }

    [Fact]
    public void LosingEveryBallEndsTheGameAndReturnsToTheDemo()
    {
        StartGame();
        Launch();
        // The launched ball, left alone, is lost, so the player drops from 3 balls to 2.
        RunUntil(() => Value("BallsValue") == 2);
        Assert.Contains("sound Lose Ball", Run("show"));
        RunUntil(() => Rows() == "game over");
        Assert.False(Find<Renderer>("Player").enabled);
        RunUntil(() => Player._gameState == Player.GameState.InitScreen);
        Assert.Equal(0, Value("BallsValue"));
        // The music is back at full volume in the demo, after 0.3 during play.
        Assert.Equal(1, Find<AudioSource>("Music").volume);
    }

    [Fact]
    public void NewHighScoreTakesANameFromKeysAndTheWheel()
    {
        PlayAndLose(301);
        // The keys b and o type two letters, and the mouse movements then pick the third from the
        // wheel, giving "bop".
        Run("frames 1", "key b", "frames 1", "key o", "frames 25", "mouse 1 0", "frames 1", "mouse 0 0", "frames 6", "mouse 0 2", "frames 6", "mouse 0 0", "frames 10");
        Assert.Contains("Name: bop", Run("show"));
        Run("key return", "frames 1");
        Assert.Equal("bop", Find<UnityEngine.UI.Text>("HiScoreName").text);
        // 12040 beats the demo's 12000 and replaces it.
        Assert.Equal(12040, Value("HiScoreValue"));
        Assert.Equal(Player.GameState.InitScreen, Player._gameState);
        Assert.NotEmpty(Cups());
    }

    [Fact]
    public void EachEffectPlaysItsSourceAndTheMusicFollowsTheGame()
    {
        AudioSource music = Find<AudioSource>("Music");
        Run("frames 1");
        Assert.True(music.isPlaying);
        StartGame();
        Assert.Equal(0.3f, music.volume);
        Launch();
        // Show counts only plays since the game started, so "Music x1" means the music started
        // exactly once.
        string shown = Run("hit Ball, Ceiling, 0 -1", "hit Ball, Player, 0 1", "hit Ball, Cup", "hit Player, Cup", "show");
        foreach (string sound in new[] { "Music x1", "Smash", "Typing", "Wall Bounce x1", "Can Hit", "Can Juggle" }) {
            Assert.Contains("sound " + sound, shown);
        }
        RunUntil(() => Player._gameState == Player.GameState.GameOver);
        Assert.False(music.isPlaying);
        Assert.Contains("sound Game Over x1", Run("show"));
    }

    [Fact]
    public void EscapeQuitsAndF12LogsTheBall()
    {
        // Debug.Log writes to the console, so the test captures it here and restores the console
        // in finally even if a command throws.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try {
            Run("key f12", "frames 1");
        } finally {
            Console.SetOut(console);
        }
        // Before a game starts, the ball is expected to rest at about y 22 with no velocity.
        Assert.Matches(@"^pos: 0,22(\.\d+)?,0 speed: 0 velocity: 0,0,0", log.ToString());
        // Escape requests the quit, and the frames loop stops as soon as it is set.
        Run("key escape", "frames 5");
        Assert.True(Application.quitRequested);
    }
}
