/*
 * Plays the game's effects and music from AudioSources found by scene object name in Awake. Single
 * sounds have their own play method. Smash, CanHit and Juggle each pick one random AudioSource
 * from the children of a group object. The music's volume doubles as its playing flag: zero means
 * stopped.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
    private AudioSource        _wallBounce;
    private AudioSource        _cupHit;
    private AudioSource        _bonusFall;
    private AudioSource        _punkHit;
    private AudioSource        _extraBall;
    private AudioSource        _loseBall;
    private AudioSource        _music;
    private AudioSource        _hiScoreMusic;
    private AudioSource        _gameOver;
    private AudioSource        _typing;
    private AudioSource        _bonusScoring;
    private AudioSource        _bonusScored;
    private AudioSource[]      _smash;
    private AudioSource[]      _canHit;
    private AudioSource[]      _juggle;

    void Awake()
    {
        _wallBounce = GameObject.Find("Wall Bounce").GetComponent<AudioSource>();
        _cupHit = GameObject.Find("Cup Hit").GetComponent<AudioSource>();
        _bonusFall = GameObject.Find("Bonus Fall").GetComponent<AudioSource>();
        _punkHit = GameObject.Find("Punk Hit").GetComponent<AudioSource>();
        _extraBall = GameObject.Find("Extra Ball").GetComponent<AudioSource>();
        _loseBall = GameObject.Find("Lose Ball").GetComponent<AudioSource>();
        _music = GameObject.Find("Music").GetComponent<AudioSource>();
        _hiScoreMusic = GameObject.Find("Hi Score Music").GetComponent<AudioSource>();
        _gameOver = GameObject.Find("Game Over").GetComponent<AudioSource>();
        _typing = GameObject.Find("Typing").GetComponent<AudioSource>();
        _bonusScoring = GameObject.Find("Bonus Scoring").GetComponent<AudioSource>();
        _bonusScored = GameObject.Find("Bonus Scored").GetComponent<AudioSource>();
        _smash = GameObject.Find("Smash").GetComponentsInChildren<AudioSource>();
        _canHit = GameObject.Find("Can Hit").GetComponentsInChildren<AudioSource>();
        _juggle = GameObject.Find("Can Juggle").GetComponentsInChildren<AudioSource>();
        // Starting at zero volume means the first positive Music call also starts playback.
        _music.volume = 0.0f;
    }

    public void WallBounce()
    {
        _wallBounce.Play();
    }

    public void CupHit()
    {
        _cupHit.Play();
    }

    /// <summary>
    /// Passing false stops a falling sound that is still playing, as Player does when an item is
    /// caught.
    /// </summary>
    public void BonusFall(bool play = true)
    {
        if (play) {
            _bonusFall.Play();
        } else {
            _bonusFall.Stop();
        }
    }

    public void PunkHit()
    {
        _punkHit.Play();
    }

    public void ExtraBall()
    {
        _extraBall.Play();
    }
    
    public void LoseBall()
    {
        _loseBall.Play();
    }

    /// <summary>
    /// A positive volume starts the track only when it is at zero, meaning stopped. Otherwise only
    /// the level changes, so moving from 1.0 to 0.3 keeps it playing without restarting. Zero or
    /// less stops it and zeroes the volume, so the next positive call plays it again.
    /// </summary>
    public void Music(float volume = 1.0f)
    {
        if (volume > 0.0f) {
            if (_music.volume == 0.0f) {
                _music.volume = volume;
                _music.Play();
            } else {
                _music.volume = volume;
            }
        } else {
            _music.Stop();
            _music.volume = 0.0f;
        }
    }

    public void HiScoreMusic(bool play = true)
    {
        if (play) {
            _hiScoreMusic.Play();
        } else {
            _hiScoreMusic.Stop();
        }
    }

    public void GameOver()
    {
        _gameOver.Play();
    }

    public void Typing()
    {
        _typing.Play();
    }

    /// <summary>
    /// As with BonusFall, the flag chooses between starting and stopping the same source.
    /// </summary>
    public void BonusScoring(bool play = true)
    {
        if (play) {
            _bonusScoring.Play();
        } else {
            _bonusScoring.Stop();
        }
    }

    public void BonusScored()
    {
        _bonusScored.Play();
    }

    public void Smash()
    {
        // Integer Random.Range excludes the maximum, so the index stays within [0, Length). A
        // group with no child sources would make this throw.
        int index = UnityEngine.Random.Range(0, _smash.Length);
        _smash[index].Play();
    }

    public void CanHit()
    {
        int index = UnityEngine.Random.Range(0, _canHit.Length);
        _canHit[index].Play();
    }

    /// <summary>
    /// Player calls this when the paddle strikes a cup outside attract mode.
    /// </summary>
    public void Juggle()
    {
        int index = UnityEngine.Random.Range(0, _juggle.Length);
        _juggle[index].Play();
    }
}
