/*
 * Lets the player enter a high-score name on a rotating letter wheel. Letter positions run from
 * -14 to 14: -14 to 11 are a to z, 12 is space, 13 deletes and 14 finishes. Keys jump straight to
 * a position and select it. With the mouse, sideways movement steps the wheel and spins the can,
 * and an upward push lifts the can, which selects the letter when it reaches the top. Wheel
 * movement is animated over a number of physics steps, and while it runs, can and mouse stepping
 * are paused. Done stores the name, reports it to Score, destroys this object and resumes the
 * player.
 */
using UnityEngine;
using UnityEngine.UI;

public class HiScore : MonoBehaviour
{
    const string DefaultName = "anne onymous";
    const int MaxNameLength = 15;

    const float CanUpPos = -11;
    const float CanDownPos = -15;
    const float CanSpeed = 0.8f;
    const float WheelSegment = 12.413794f;
    const float WheelSensitivity = 0.5f;
    const float CanSensitivity = 1;
    const int WheelDelay = 6;
    
    /// <summary>
    /// The can's current height and its target. Both rest at CanDownPos, and any difference starts
    /// a lift or a descent.
    /// </summary>
    float _canPos = CanDownPos;
    float _canDest = CanDownPos;
    int _letterNum = -14;

    Player _player;
    Sound _sound;
    Score _score;
    Text _newHiScoreName;
    Rigidbody _wheel;
    Rigidbody _can;
    float _rotation;

    /// <summary>
    /// Physics steps left in the current wheel animation. Each step adds _wheelRotationInc to
    /// _wheelRotation.
    /// </summary>
    int _nextWheelMove;
    float _wheelRotation;        // how far the wheel has actually rotated, which is used to actually display the moving wheel
    float _targetWheelRotation;    // how far the wheel needs to rotate between letters
    float _wheelRotationInc;       // how much to rotate it each move

    void Awake() {
        _player = GameObject.Find("Player").GetComponent<Player>();
        _sound = GameObject.Find("Sound").GetComponent<Sound>();
        _score = GameObject.Find("Score").GetComponent<Score>();
        _newHiScoreName = GameObject.Find("NewHiScore").transform.GetChild(0).GetComponent<Text>();
        _wheel = gameObject.transform.GetChild(0).GetComponent<Rigidbody>();
        _can = gameObject.transform.GetChild(1).GetComponent<Rigidbody>();
    }

    void Start() {
        _sound.HiScoreMusic(true);
        // Starts the wheel on position -14, the letter a, to match _letterNum.
        _wheelRotation = _letterNum * WheelSegment;
        _wheel.MoveRotation(Quaternion.Euler(-80, 180, _wheelRotation));
        _newHiScoreName.text = _player._lastEnteredName;
        _newHiScoreName.gameObject.SetActive(true);
    }

    void Update() {   // using Update to catch keys is more reliable than FixedUpdate
        // Keys are tested in this order and only the first one pressed in a frame counts. 99 means
        // no relevant key was pressed.
        int letter = Input.GetKeyDown(KeyCode.A) ? -14 : Input.GetKeyDown(KeyCode.B) ? -13 :
            Input.GetKeyDown(KeyCode.C) ? -12 : Input.GetKeyDown(KeyCode.D) ? -11 :
            Input.GetKeyDown(KeyCode.E) ? -10 : Input.GetKeyDown(KeyCode.F) ? -9 :
            Input.GetKeyDown(KeyCode.G) ? -8 : Input.GetKeyDown(KeyCode.H) ? -7 :
            Input.GetKeyDown(KeyCode.I) ? -6 : Input.GetKeyDown(KeyCode.J) ? -5 :
            Input.GetKeyDown(KeyCode.K) ? -4 : Input.GetKeyDown(KeyCode.L) ? -3 :
            Input.GetKeyDown(KeyCode.M) ? -2 : Input.GetKeyDown(KeyCode.N) ? -1 :
            Input.GetKeyDown(KeyCode.O) ? 0 : Input.GetKeyDown(KeyCode.P) ? 1 :
            Input.GetKeyDown(KeyCode.Q) ? 2 : Input.GetKeyDown(KeyCode.R) ? 3 :
            Input.GetKeyDown(KeyCode.S) ? 4 : Input.GetKeyDown(KeyCode.T) ? 5 :
            Input.GetKeyDown(KeyCode.U) ? 6 : Input.GetKeyDown(KeyCode.V) ? 7 :
            Input.GetKeyDown(KeyCode.W) ? 8 : Input.GetKeyDown(KeyCode.X) ? 9 :
            Input.GetKeyDown(KeyCode.Y) ? 10 : Input.GetKeyDown(KeyCode.Z) ? 11 :
            Input.GetKeyDown(KeyCode.Space) ? 12 : Input.GetKeyDown(KeyCode.Backspace) ? 13 :
            Input.GetKeyDown(KeyCode.Return) ? 14 : 99;
        if (letter != 99) {
            if (_letterNum != letter) {
                // If the wheel is still animating, it jumps to its previous target so the new
                // animation starts from a settled angle.
                if (_nextWheelMove > 0) {
                    _wheelRotation = _targetWheelRotation;
                }
                // The step count grows with distance but is capped at 4. Going from a (-14) to t
                // (5) is 19 positions, which is capped to 4, giving 24 steps that each add
                // 19·WheelSegment/24.
                int moves = System.Math.Abs(letter - _letterNum);
                if (moves > 4) {
                    moves = 4;        // max speed
                }

                _nextWheelMove = WheelDelay * moves;
                _letterNum = letter;
                _targetWheelRotation = _letterNum * WheelSegment;
                _wheelRotationInc = (_targetWheelRotation - _wheelRotation) / _nextWheelMove;
            }
            // A key selects at once, even while the wheel is still turning.
            SelectLetter();
        }
    }

    void FixedUpdate() {
        float axisx = Input.GetAxis("Mouse X");
        float axisy = Input.GetAxis("Mouse Y");

        // The can spins 6 degrees per unit of mouse X and is wrapped to stay within ±360.
        _rotation += (axisx * 6);
        if (_rotation < -360) {
            _rotation += 360;
        } else if (_rotation > 360) {
            _rotation -= 360;
        }
        _can.MoveRotation(Quaternion.Euler(0, _rotation, 0));
        if (_nextWheelMove > 0) {   // animation in progress
            _nextWheelMove--;
            _wheelRotation += _wheelRotationInc;
            _wheel.MoveRotation(Quaternion.Euler(-80, 180, _wheelRotation));
            return;
        }

        // Runs while the can is away from rest or heading up. Mouse stepping waits until it is
        // back down.
        if (_canPos != CanDownPos || _canDest != CanDownPos) {
            if (_canPos < _canDest) {
                _canPos += CanSpeed;
                // The clamp lands _canPos exactly on CanUpPos, so the equality test below fires
                // despite float steps of 0.8.
                if (_canPos > CanUpPos) {
                    _canPos = CanUpPos;
                }
                if (_canPos == CanUpPos) {
                    SelectLetter();
                    _canDest = CanDownPos;
                }
            } else if (_canPos > _canDest) {
                _canPos -= CanSpeed;
                if (_canPos < CanDownPos) {
                    _canPos = CanDownPos;
                }
            }
            _can.MovePosition(new Vector3(0, _canPos));       // move the can up and down
            return;
        }

        if (axisx > WheelSensitivity) {     // can shifted to right - move wheel left
            if (_letterNum < 14)
                _letterNum++;
            else {
                // Wrapping from 14 back to -14 moves the current angle back a full turn, which is
                // the same orientation. The animation then starts from that equivalent angle
                // instead of sweeping back across every position.
                _letterNum = -14;
                _wheelRotation = _wheelRotation - 360;
            }
            // A hard flick takes 3 steps instead of 6.
            if (axisx > 1.5) {
                _nextWheelMove = WheelDelay / 2;
            }
            else {
                _nextWheelMove = WheelDelay;
            }
            _targetWheelRotation = _letterNum * WheelSegment;
            _wheelRotationInc = (_targetWheelRotation - _wheelRotation) / _nextWheelMove;

        } else if (axisx < -WheelSensitivity) {     // can shifted to left - move wheel right
            if (_letterNum > -14) {
                _letterNum--;
            }
            else {
                _letterNum = 14;
                _wheelRotation = _wheelRotation + 360;
            }

            if (axisx < -1.5) {
                _nextWheelMove = WheelDelay / 2;
            }
            else {
                _nextWheelMove = WheelDelay;
            }
            _targetWheelRotation = _letterNum * WheelSegment;
            _wheelRotationInc = (_targetWheelRotation - _wheelRotation) / _nextWheelMove;
        } else if (axisy > 1) {
            _canDest = CanUpPos;
        }
    }

    void SelectLetter() {
        if (_letterNum == 14) {
            Done();
        }
        else if (_letterNum == 13) {
            if (_newHiScoreName.text.Length > 0) {
                _newHiScoreName.text = _newHiScoreName.text.Substring(0, _newHiScoreName.text.Length - 1);
            }
        }
        else {
            char c;
            if (_letterNum != 12) {
                // 111 plus the position gives the character code: -14 gives 97, 'a', and 11 gives
                // 122, 'z'.
                c = (char)(111 + _letterNum);     // lower case letters
            } else {
                c = ' ';
            }

            // A leading space is ignored, and no characters are added once the name has 15.
            if (_newHiScoreName.text.Length > 0 || c != ' ') {
                if (_newHiScoreName.text.Length < MaxNameLength) {
                    _newHiScoreName.text += c.ToString();
                }
            }
        }
    }

    void Done() {
        string name = _newHiScoreName.text.Trim();
        _newHiScoreName.gameObject.SetActive(false);
        // The trimmed name is stored before the default is applied, so an empty entry leaves the
        // next entry blank rather than prefilled with the default.
        _player._lastEnteredName = name;
        if (name == "") {
            name = DefaultName;                     // no hiscore entered, use default
        }
        _score.NewHiScore(name, 0);
        _sound.HiScoreMusic(false);
        // Destroy takes effect at the end of the frame, so the Resume call below still runs.
        Destroy(gameObject);
        _player.Resume();
    }
}
