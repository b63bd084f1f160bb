/*
 * Holds the score, balls left, per-level smashed count and the high score, and writes every change
 * straight into UI Text objects found by name in Awake. GameReset runs once per game and
 * LevelReset once per level. The public point constants are shared with other components; Player
 * adds JuggleCup, for example. LevelBonus hands the level's counts and bonus values to
 * Instructions.Bonus.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour
{
    public const int            StartBalls = 3;
    public const int            HitCup1st = 10;
    public const int            HitCup2nd = 20;
    public const int            UnfixCup = 30;
    public const int            JuggleCup = 40;
    public const int            SmashedCupBonus = 150;
    public const int            ClearLevelBonus = 2500;
    public const int            AllSmashedBonus = 5000;
    private Instructions        _instructions;
    private Text                _scoreValue;
    private Text                _levelValue;
    private Text                _hiScoreValue;
    private Text                _hiScoreName;
    private Text                _smashedValue;
    private Text                _maxCupsValue;
    private Text                _ballsValue;
    /// <summary>
    /// Set only through NewHiScore, which also updates the displayed name.
    /// </summary>
    private int                 _hiScore;
    private string              _hiScorePerson;
    private int                 _score;
    private int                 _smashed;
    private int                 _maxCups;
    private int                 _ballsLeft;

    public void Awake()
    {
        _instructions = GameObject.Find("Instructions").GetComponent<Instructions>();
        _scoreValue = GameObject.Find("ScoreValue").GetComponent<Text>();
        _levelValue = GameObject.Find("LevelValue").GetComponent<Text>();
        _hiScoreValue = GameObject.Find("HiScoreValue").GetComponent<Text>();
        _hiScoreName = GameObject.Find("HiScoreName").GetComponent<Text>();
        _smashedValue = GameObject.Find("SmashedValue").GetComponent<Text>();
        _maxCupsValue = GameObject.Find("MaxCupsValue").GetComponent<Text>();
        _ballsValue = GameObject.Find("BallsValue").GetComponent<Text>();
    }

    /// <summary>
    /// The high score and smashed count are left untouched here.
    /// </summary>
    public void GameReset()
    {
        _score = 0;
        _scoreValue.text = _score.ToString();
        _ballsLeft = StartBalls;
        _ballsValue.text = _ballsLeft.ToString();
    }

    /// <summary>
    /// _maxCups is not reset here; it changes only through MaxCups.
    /// </summary>
    public void LevelReset(int level)
    {
        _levelValue.text = level.ToString();
        _smashed = 0;
        _smashedValue.text = _smashed.ToString();
    }

    /// <summary>
    /// Strictly greater, so equalling the high score does not count.
    /// </summary>
    public bool IsHiScore()
    {
        return _score > _hiScore;        
    }

    /// <summary>
    /// A positive score is recorded as given. Zero or less records the current score instead: after
    /// a 15000-point game, NewHiScore(name) stores 15000.
    /// </summary>
    public void NewHiScore(string person, int score = 0)
    {
        _hiScore = (score > 0) ? score : _score;
        _hiScorePerson = person;
        _hiScoreValue.text = _hiScore.ToString();
        _hiScoreName.text = _hiScorePerson;
    }

    public void Add(int value)
    {
        _score += value;
        _scoreValue.text = _score.ToString();
    }

    /// <summary>
    /// Returns the count after the decrement, which callers use to decide on game over.
    /// </summary>
    public int LoseBall()
    {
        _ballsLeft -= 1;
        _ballsValue.text = _ballsLeft.ToString();
        return _ballsLeft;
    }

    public void GainBall()
    {
        _ballsLeft += 1;
        _ballsValue.text = _ballsLeft.ToString();
    }

    public void IncSmashed()
    {
        _smashed += 1;
        _smashedValue.text = _smashed.ToString();
    }

    public void MaxCups(int value)
    {
        _maxCups = value;
        _maxCupsValue.text = _maxCups.ToString();
    }

    /// <summary>
    /// The all-smashed bonus applies only when every cup was smashed: 12 of 12 gives 5000, 11 of 12
    /// gives 0. The text carries {0}..{3} placeholders, and the values travel in the separate
    /// fields. The score and balls passed are the current ones; neither is changed here.
    /// </summary>
    public void LevelBonus(int level)
    {
        _instructions.Bonus(new Instructions.BonusInfo() {
            text            = "level " + level + " cleared\nsmash bonus {0} x {1}\nall smashed bonus {2}\nclear level bonus {3}\nextra ball awarded",
            smashed         = _smashed,
            smashedCupBonus = SmashedCupBonus,
            allSmashedBonus = (_smashed == _maxCups) ? AllSmashedBonus : 0,
            clearLevelBonus = ClearLevelBonus,
            extraBalls      = 1,
            score           = _score,
            ballsLeft       = _ballsLeft });
    }
}
