/*
 * Runs the game's flow and the player's paddle. Awake finds the Instructions, Sound, Score, Cups
 * and Ball objects by name, and Start seeds the high score and enters attract mode, where Update
 * cycles through demo cup layouts and knocks cups at random. The public methods InitGame, Resume,
 * LevelComplete and LoseBall move _gameState through NewLevel, PlayingLevel, BonusScreen and
 * GameOver. FixedUpdate moves and tilts the paddle from mouse deltas and drops bonus items on a
 * step countdown. The paddle's collision and trigger handlers score juggled cups and collect those
 * items.
 */
using System;
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Spawned under this object's parent when Resume finds a high score after game over; the cups
    /// are deactivated first.
    /// </summary>
    public GameObject            _prefabHiScore;
    /// <summary>
    /// FixedUpdate drops _prefabPunkHit with probability 0.9 and this prefab otherwise.
    /// </summary>
    public GameObject            _prefabExtraBall;
    public GameObject            _prefabPunkHit;
    public enum GameState { InitScreen, NewLevel, PlayingLevel, BonusScreen, GameOver };
    /// <summary>
    /// Resume's switch, Update's attract logic and FixedUpdate's bonus drops all branch on this.
    /// </summary>
    public GameState             _gameState;
    public int                   _level;
    /// <summary>
    /// Change in paddle angle for the latest physics step, taken before wrapping. It is only
    /// updated while the paddle is shown.
    /// </summary>
    public float                 _rotDiff;
    public string                _lastEnteredName = "";

    private Instructions         _instructions;
    private Sound                _sound;
    private Score                _score;
    private Cups                 _cups;
    private Ball                 _ball;
    private Rigidbody            _body;
    /// <summary>
    /// Paddle tilt in degrees about the X axis, kept within -360..360 by FixedUpdate.
    /// </summary>
    private float                _playerRot = -110.0f;
    private float                _playerPos;
    /// <summary>
    /// Horizontal clamp limit: LargePaddleMax while the scale is doubled, SmallPaddleMax otherwise.
    /// </summary>
    private float                _paddleMax = SmallPaddleMax;
    private int                  _attractLevel;
    private bool                 _nextAttractLevel;
    /// <summary>
    /// Update frames to wait after a new demo layout before random hits begin.
    /// </summary>
    private int                  _attractLevelHitDelay;
    private bool                 _paddleHidden = false;
    private bool                 _paddleLarge = false;
    /// <summary>
    /// FixedUpdate steps left before the next bonus drop. It is re-armed to a random value in [800,
    /// 2500), because the int Range excludes the maximum.
    /// </summary>
    private int                  _nextBonusItem = 0;
    private const float          SmallPaddleMax = 32.25f;
    private const float          LargePaddleMax = 30.1f;
    private const int            MinBonusItemDelay = 800;
    private const int            MaxBonusItemDelay = 2500;
    private const int            BonusStartHeight = -5;

    // functions

    void Awake()
    {
        // GameObject.Find returns null for a missing name, so each of these objects must exist in
        // the scene or the GetComponent call throws.
        _instructions = GameObject.Find("Instructions").GetComponent<Instructions>();
        _sound = GameObject.Find("Sound").GetComponent<Sound>();
        _score = GameObject.Find("Score").GetComponent<Score>();
        _cups = GameObject.Find("Cups").GetComponent<Cups>();
        _ball = GameObject.Find("Ball").GetComponent<Ball>();
        _body = GetComponent<Rigidbody>();
        // Hiding and locking the pointer keeps mouse deltas driving the paddle without the cursor
        // leaving the window.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    void Start()
    {
        // A positive score argument sets the high score directly instead of copying the current
        // score.
        _score.NewHiScore("casey brook", 12000);
        AttractMode(true);
    }

    /// <summary>
    /// Hiding parks the paddle at twice the current limit, for example 64.5 for the small one,
    /// beyond the clamped range. Showing it recentres it at x 0. That position uses the limit in
    /// force before the size change below. The scale is doubled or halved only when _paddleLarge
    /// actually changes, so repeated calls never compound it.
    /// </summary>
    private void HidePaddle(bool hide, bool large = false)
    {
        GetComponent<Renderer>().enabled = !hide;
        _playerPos = (hide) ? _paddleMax * 2.0f : 0.0f;
        _body.MovePosition(new Vector3(_playerPos, -17.0f));
        if (large && !_paddleLarge) {
            transform.localScale *= 2.0f;
            _paddleMax = LargePaddleMax;
        } else if (!large && _paddleLarge) {
            transform.localScale /= 2.0f;
            _paddleMax = SmallPaddleMax;
        }
        _paddleHidden = hide;
        _paddleLarge = large;
    }

    /// <summary>
    /// On the first run the score and level display are reset, and Update is asked to load a demo
    /// layout at once. Otherwise Update keeps hitting the cups already present until none remain,
    /// then moves to a demo layout.
    /// </summary>
    private void AttractMode(bool firstRun = false)
    {
        _sound.Music(1.0f);
        _gameState = GameState.InitScreen;
        _attractLevel = 0;
        if (firstRun) {
            _score.GameReset();
            _score.LevelReset(1);
            _nextAttractLevel = true;
        } else {
            _nextAttractLevel = false;
        }
        HidePaddle(false, true);
        _instructions.Show("\nwelcome to punk smash\n\nsmash a cup to start", true, true);
    }

    /// <summary>
    /// Music drops to 0.3 and the paddle shrinks to normal size. InitLevel leaves the game waiting
    /// in NewLevel until Resume starts play.
    /// </summary>
    public void InitGame()
    {
        _sound.Music(0.3f);
        _level = 1;
        _score.GameReset();
        HidePaddle(false, false);
        InitLevel();
    }

    /// <summary>
    /// Only counters, cups and the prompt are prepared here; paddle and ball start later in
    /// StartLevel.
    /// </summary>
    private void InitLevel()
    {
        _score.LevelReset(_level);
        _cups.Init(_level);
        _gameState = GameState.NewLevel;
        _instructions.Show(String.Format("level {0} ready\n\nsmash all the cups!", _level));
    }

    private void LevelBonus()
    {
        _gameState = GameState.BonusScreen;
        _score.LevelBonus(_level);
    }

    /// <summary>
    /// Advances from whichever waiting screen is showing; in other states the call does nothing.
    /// After game over, a high score spawns the entry prefab, and otherwise the game returns to
    /// attract mode. After the bonus screen, the next level is built.
    /// </summary>
    public void Resume()
    {
        switch (_gameState) {
            case GameState.NewLevel:
                StartLevel();
                break;
            case GameState.GameOver:
                if (_score.IsHiScore()) {
                    _cups.gameObject.SetActive(false);
                    Instantiate(_prefabHiScore, Vector3.zero, Quaternion.identity, transform.parent);
                } else {
                    _cups.gameObject.SetActive(true);
                    AttractMode(false);
                }
                break;
            case GameState.BonusScreen:
                _level++;
                InitLevel();
                break;
        }
    }

    /// <summary>
    /// HidePaddle's large defaults to false, so play always starts with the small paddle,
    /// recentred.
    /// </summary>
    private void StartLevel()
    {
        HidePaddle(false);
        _ball.Init();
        _nextBonusItem = UnityEngine.Random.Range(MinBonusItemDelay, MaxBonusItemDelay);
        _gameState = GameState.PlayingLevel;
    }

    /// <summary>
    /// Hiding the paddle also stops FixedUpdate's movement and bonus drops until StartLevel shows
    /// it again.
    /// </summary>
    public void LevelComplete()
    {
        HidePaddle(true);
        _ball.Hide();
        LevelBonus();
    }

    /// <summary>
    /// Score.LoseBall returns the count after decrementing. With 2 balls left it returns 1 and a
    /// new ball is served; with 1 left it returns 0 and the game ends.
    /// </summary>
    public void LoseBall()
    {
        _sound.LoseBall();
        if (_score.LoseBall() > 0) {
            _ball.Init();
        } else {
            GameOver();
        }
    }

    /// <summary>
    /// A volume of 0 makes Sound.Music stop the track, so the next positive call starts it again.
    /// </summary>
    private void GameOver()
    {
        _sound.Music(0.0f);
        _sound.GameOver();
        HidePaddle(true);
        _ball.Hide();
        _gameState = GameState.GameOver;
        String text = "game over";
        if (_score.IsHiScore()) {
            text += "\n\ncongratulations\n\nyou have a new high score";
        }
        _instructions.Show(text, false, true);
    }

    void Update()
    {
        // Escape quits at any time, regardless of state.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }

        if (_gameState == GameState.InitScreen) {
            if (_nextAttractLevel) {
                // Any value outside [FirstAttractLevel, LastAttractLevel) resets to
                // FirstAttractLevel, including the 0 that AttractMode sets and LastAttractLevel
                // itself. So the demo loops through the layouts.
                if (_attractLevel >= Cups.FirstAttractLevel && _attractLevel < Cups.LastAttractLevel) {
                    _attractLevel++;
                } else {
                    _attractLevel = Cups.FirstAttractLevel;
                }
                _cups.Init(_attractLevel);
                _nextAttractLevel = false;
                _attractLevelHitDelay = 200;
            } else {
                // The delay and the 12% chance are counted per Update frame, so their real pace
                // depends on frame rate.
                if (_attractLevelHitDelay <= 0) {
                    if (UnityEngine.Random.value < 0.12f) {
                        Rigidbody body = _cups.GetRandom();
                        // A null result ends the current demo layout and requests the next one on
                        // the following frame.
                        if (body == null) {
                            _nextAttractLevel = true;
                            return;
                        }
                        _cups.HitCup(body, new Vector3(0.0f, 0.0f), 1f);
                    }
                } else {
                    _attractLevelHitDelay--;
                }
            }
        }
    }

    void FixedUpdate()
    {
        // While hidden, neither the bonus countdown nor paddle input runs, so bonus and game-over
        // screens freeze the paddle.
        if (_paddleHidden) {
            return;
        }

        if (_gameState == GameState.PlayingLevel) {
            if (_nextBonusItem <= 0) {
                GameObject item = (UnityEngine.Random.value < 0.9f) ? _prefabPunkHit : _prefabExtraBall;
                // Drop x lies in [-32, 32], close to the small paddle's reach of ±32.25.
                float xpos = UnityEngine.Random.Range(-32.0f, 32.0f);
                _sound.BonusFall();
                Instantiate(item, new Vector3(xpos, BonusStartHeight), Quaternion.Euler(0, 180, 0), transform.parent);
                _nextBonusItem = UnityEngine.Random.Range(MinBonusItemDelay, MaxBonusItemDelay);
            } else {
                _nextBonusItem--;
            }
        }

        // player paddle move

        float playerMoveX = Input.GetAxis("Mouse X");
        // The raw mouse delta is added unscaled, then clamped to ±_paddleMax.
        _playerPos += playerMoveX;
        if (_playerPos < -_paddleMax) {
            _playerPos = -_paddleMax;
        } else if (_playerPos > _paddleMax) {
            _playerPos = _paddleMax;
        }
        _body.MovePosition(new Vector3(_playerPos, -17.0f));

        // player paddle rot

        float playerMoveY = Input.GetAxis("Mouse Y");
        // Each unit of vertical mouse movement tilts the paddle by 6 degrees.
        float newPlayerRot = _playerRot + playerMoveY * 6.0f;
        _rotDiff = newPlayerRot - _playerRot;
        // Wraps by one turn, for example -362 becomes -2. A step larger than 360 degrees would not
        // fully wrap.
        if (newPlayerRot < -360.0f) {
            newPlayerRot += 360.0f;
        } else if (newPlayerRot > 360.0f) {
            newPlayerRot -= 360.0f;
        }        
        _playerRot = newPlayerRot;
        _body.MoveRotation(Quaternion.Euler(_playerRot, 0.0f, 0.0f));
    }

    void OnCollisionEnter(Collision collision)
    {
        // Cups are recognised by name prefix. Marking _canSmash lets SideWall remove the cup when
        // it next touches a wall.
        if (collision.collider.name.StartsWith("Cup")) {
            GameObject cup = collision.collider.gameObject;
            cup.GetComponent<Cup>()._canSmash = true;
            cup.GetComponent<Rigidbody>().AddExplosionForce(300.0f, collision.GetContact(0).point, 10.0f, 200.0f);
            // Attract-mode hits push cups but never score or play the juggle sound.
            if (_gameState != GameState.InitScreen) {
                _sound.Juggle();
                _score.Add(Score.JuggleCup);
            }
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // Caught items are destroyed and their falling sound is stopped before the effect is
        // applied.
        if (collider.name.StartsWith("Punk Hit")) {
            Destroy(collider.gameObject);
            _sound.BonusFall(false);
            _sound.PunkHit();
            _cups.PunkHit();
        } else if (collider.name.StartsWith("Extra Ball")) {
            Destroy(collider.gameObject);
            _sound.BonusFall(false);
            _sound.ExtraBall();
            _score.GainBall();           
        }
    }
}
