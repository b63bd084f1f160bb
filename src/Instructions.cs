/*
 * Types text out one character at a time across this object's child Text rows, with '\n' moving to
 * the next row. When typing ends it either hides or stays visible, then resumes the player. On the
 * bonus screen it instead tallies the bonus into the score step by step, refreshing the text as it
 * goes. Show starts typing, Bonus starts typing and then the tally, and Hide clears and
 * deactivates everything. All timing is counted in physics steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class Instructions : MonoBehaviour 
{
    const int CharDelay = 4;
    /// <summary>
    /// Pause after the last character before the text is finished with. The bonus tally reuses it
    /// as its closing pause.
    /// </summary>
    const int DoneDelay = 120;

    /// <summary>
    /// Values for the bonus screen. text is a format string whose placeholders 0 to 3 take smashed,
    /// smashedCupBonus, allSmashedBonus and clearLevelBonus.
    /// </summary>
    public class BonusInfo
    {
        public string text;
        public int smashed;
        public int smashedCupBonus;
        public int allSmashedBonus;
        public int clearLevelBonus;
        public int extraBalls;
        public int score;
        public int ballsLeft;
    }

    Player _player;
    Score _score;
    Sound _sound;
    
    int _maxRows;
    GameObject[] _lineGameObj;
    Text[] _lineOut;

    string _showStr = "";
    int _delay;
    int _row;
    bool _keepDisplaying;
    bool _done;
    bool _silent;

    BonusInfo _bonusInfo;
    bool _applyingBonus;
    int _nextBonusAmount;
    int _bonusIncrement;

    void Awake() {
        _player = GameObject.Find("Player").GetComponent<Player>();
        _score = GameObject.Find("Score").GetComponent<Score>();
        _sound = GameObject.Find("Sound").GetComponent<Sound>();
        // Each child is one output line, so typed text must not contain more '\n' breaks than
        // there are children minus one.
        _maxRows = gameObject.transform.childCount;
        _lineGameObj = new GameObject[_maxRows];
        _lineOut = new Text[_maxRows];
        for (int i=0; i < _maxRows; i++) {
            _lineGameObj[i] = gameObject.transform.GetChild(i).gameObject;
            _lineOut[i] = _lineGameObj[i].GetComponent<Text>();
        }
    }

    public void Start() {
        Hide();
    }

    void FixedUpdate() {
        if (_applyingBonus) {
            if (ApplyBonus()) {
                _applyingBonus = false;
                Hide();
                _player.Resume();         // bonus screen should never need to be skipped
            }
            return;
        }

        if (_done) {
            return;
        }
        if (_delay > 0) {
            _delay--; 
            return;
        }

        if (_showStr.Length==0) {
            if (_keepDisplaying) {
                // Text kept on screen must keep this object active. Hide deactivates it, which
                // stops FixedUpdate, so the bonus tally only works with keepDisplaying set, which
                // is how Bonus calls Show.
                _done = true;
            } else {
                Hide();
            }
            if (_player._gameState == Player.GameState.BonusScreen) {
                _applyingBonus = true;
                _nextBonusAmount = 0;
                _sound.BonusScoring(true);
            } else {
                _player.Resume();
            }
            return;
        }

        string ch = _showStr.Substring(0, 1);
        _showStr = _showStr.Substring(1);

        if (ch == "\n") {
            _row++;
        } else {
            _lineOut[_row].text += ch;
            if (!_silent) {
                _sound.Typing();
            }
        }
        if (_showStr.Length > 0) {
            _delay = CharDelay; 
        } else {
            _delay = DoneDelay;
        }
    }

    bool ApplyBonus() {
        // A closing delay counts down and then returns true, which makes FixedUpdate hide the text
        // and resume the player.
        if (_delay > 0) {
            _delay--;
            if (_delay == 0) {
                return true;
            }
            return false;
        }
        // The pending amount goes into the score one increment per step: 35 with increment 10 is
        // paid as 10, 10, 10, 5.
        if (_nextBonusAmount > 0) {
            if (_nextBonusAmount > _bonusIncrement) {
                _score.Add(_bonusIncrement);
                _nextBonusAmount -= _bonusIncrement;
            } else {
                _score.Add(_nextBonusAmount);
                _nextBonusAmount = 0;
            }
            return false;
        }

        // Phases run in order. First comes one smashedCupBonus per smashed cup, paid in 10s. Then
        // allSmashedBonus and then clearLevelBonus, each taken 25 at a time.
        if (_bonusInfo.smashed > 0) {
			_bonusInfo.smashed--;
			_nextBonusAmount = _bonusInfo.smashedCupBonus;
            _bonusIncrement = 10;
		} else if (_bonusInfo.allSmashedBonus > 0) {
            // The sound plays only at the start of a phase, while the remaining value still equals
            // the full constant.
            if (_bonusInfo.allSmashedBonus == Score.AllSmashedBonus) {
                _sound.BonusScoring(true);
            }
            _bonusIncrement = 25;
            _nextBonusAmount = _bonusIncrement;
			_bonusInfo.allSmashedBonus -= _bonusIncrement;
		} else if (_bonusInfo.clearLevelBonus > 0) {
            if (_bonusInfo.clearLevelBonus == Score.ClearLevelBonus) {
                _sound.BonusScoring(true);
            }
            _bonusIncrement = 25;
			_nextBonusAmount = _bonusIncrement;
			_bonusInfo.clearLevelBonus-=_bonusIncrement;
        }

		if (_nextBonusAmount > 0) {
			// The text is redrawn at once with the reduced counts, without typing.
			string text = string.Format(_bonusInfo.text, _bonusInfo.smashed, _bonusInfo.smashedCupBonus, _bonusInfo.allSmashedBonus, _bonusInfo.clearLevelBonus);
			if (_bonusInfo.extraBalls > 1) {
				text += "s";
			}
            ImmediateShow(text);
        } else {
			_sound.BonusScored();
			// With nothing left to pay, the extra balls are granted all at once and the closing
			// delay starts.
			while (_bonusInfo.extraBalls > 0) {
				_score.GainBall();
				_bonusInfo.extraBalls--;
			}
            _delay = DoneDelay;
		}
		return false;
	}

    public void Bonus(BonusInfo bonus) {
        _bonusInfo = bonus;
		// The "s" is added when more than one extra ball is awarded, so the format text must end
		// where the plural goes.
		string text = string.Format(bonus.text, bonus.smashed, bonus.smashedCupBonus, bonus.allSmashedBonus, bonus.clearLevelBonus);
		if (bonus.extraBalls > 1) {
			text += "s";
		}
		Show(text, true);
	}

    public void Show(string str, bool keepDisplaying = false, bool silent = false) {
        _silent = silent;
        // All rows are cleared and shown before typing begins. Rows stay empty until characters
        // reach them.
        for(int i=0; i < _maxRows; i++) {
            _lineOut[i].text = "";
            _lineGameObj[i].SetActive(true);
        }

        _delay = 0;
        _row = 0;
        _showStr = str;
        _keepDisplaying = keepDisplaying;
        _done = false;
        gameObject.SetActive(true);
    }

    public void ImmediateShow(string str) {
        // Writes lines straight into the rows. Rows beyond the number of lines keep their old
        // text.
        string[] strs = str.Split(new char[]{'\n'});
        for(int i=0; i < strs.Length; i++) {
            _lineOut[i].text = strs[i];
        }
    }

    public void Hide() {
        for (int i=0; i < _maxRows; i++) {
            _lineGameObj[i].SetActive(false);
        }
        // Clearing the pending text stops any typing in progress.
        _showStr = "";
        gameObject.SetActive(false);
    }
}
