/*
 * Builds each level's rows of cups from a layout string, takes ball and bonus hits on cups, scores
 * them, and removes cups until the count reaches zero and the level is complete. A cup's hit state
 * is kept in its x rotation: 0 is unhit, 320 is hit once, 290 is hit twice. The level decides how
 * many hits free a cup. A punk hit runs for ten physics steps: it shakes the container and hits
 * random cups. HitCup is shared by the ball, the punk hit and the attract screen. On the init
 * screen, smashing a cup starts the game instead of removing it.
 */
using UnityEngine;

public class Cups : MonoBehaviour
{
    public GameObject _prefabCupsRow;
    public GameObject _prefabBrokenCup;

    public const int FirstAttractLevel = 6;
    public const int LastAttractLevel = 8;
    
    /// <summary>
    /// Levels below 3 free a cup on its first hit, levels below 7 on its second, and all others on
    /// its third.
    /// </summary>
    const int First2HitLevel = 3;
    const int First3HitLevel = 7;
    const int PunkHitDuration = 10;

    Player _player;
    Sound _sound;
    Score _score;
    /// <summary>
    /// Counts down the remaining steps of a punk hit. _punkHits counts how many of its hits landed
    /// on cups that were still fixed in place.
    /// </summary>
    int _punkHit;
    int _punkHits;

    int _cupCount;

    void Awake() {
        _player = GameObject.Find("Player").GetComponent<Player>();
        _sound = GameObject.Find("Sound").GetComponent<Sound>();
        _score = GameObject.Find("Score").GetComponent<Score>();
    }

    void FixedUpdate() {
        if (_punkHit > 0) {
            // Integer division makes the container bob in three-step blocks: counts 10 and 9 give
            // 3, which is odd, so the container is raised. Counts 8, 7 and 6 give 2, so it is
            // lowered, and so on.
            if (_punkHit/3%2 == 1) {
                transform.localPosition = new Vector3(0, 1);
            } else {
                transform.localPosition = Vector3.zero;
            }
            Rigidbody[] bodies = gameObject.GetComponentsInChildren<Rigidbody>(false);
            // Each step has a 25% chance to hit one random active cup. Falling cups can be picked
            // too, but they do not count toward _punkHits.
            if (bodies.Length > 0 && Random.value < 0.25f) {
                int r = Random.Range(0, bodies.Length);
                if (!bodies[r].gameObject.GetComponent<Cup>()._isFalling) {
                    _punkHits++;
                }
                HitCup(bodies[r], Vector3.zero, 1f);
            }
            _punkHit--;
            if (_punkHit == 0) {
                transform.localPosition = Vector3.zero;
                // At the last step, if no fixed cup was hit and fewer than 10 cups are active, one
                // standing cup is hit so the bonus always has some effect. The bodies array is the
                // one taken earlier in this step.
                if (_punkHits == 0 && bodies.Length > 0 && bodies.Length < PunkHitDuration) {
                    System.Collections.Generic.List<Rigidbody> upBodies = new System.Collections.Generic.List<Rigidbody>();
                    for (int i=0; i<bodies.Length; i++) {
                        if (!bodies[i].gameObject.GetComponent<Cup>()._isFalling) {
                            upBodies.Add(bodies[i]);
                        }
                    }
                    if (upBodies.Count > 0) {
                        int r = Random.Range(0, upBodies.Count);
                        HitCup(upBodies[r], Vector3.zero, 1f);      // one last hit to make up for not hitting the one above
                    }
                }
            }
        }
    }

    public void Init(int level) {
        // Removes every row left from the previous level before the new layout is built.
        foreach (Transform t in transform) {
            Destroy(t.gameObject);
        }
        _cupCount = 0;

        switch (level) 
        {
            case 1:
                CreateLevel ("------------------------X-X-X-X-X---X-X-X-X-X-");
                break;
            case 2:
                CreateLevel ("X-X--X-X--X-X--X-X--X-X-----------------------X-X--X-X--X-X--X-X--X-X");
                break;
            case 3:
                CreateLevel ("-----------------------XXXXXXXXXXXXXXXXXXXXXXX");
                break;
            case 4:
                CreateLevel ("-X----X----X----X----X-XXX--XXX--XXX--XXX--XXX-X----X----X----X----X-");
                break;
            case 5:
                CreateLevel ("-X------X-----X------X-XXX----XXX---XXX----XXX-XXX--XXX-----XXX--XXX---X----X-------X----X--");
                break;
            case 6:
                CreateLevel ("-XXX---X--X--XXX---X--X-X--X--X--X--X--X--X-X--X--X--X--X--X--X--XX---XXX----XXX--X--X--XX---X-----------------X-X--X-----------------X--X");
                break;
            case 7:
                CreateLevel ("--X-----X-----X-----X---XXX---XXX---XXX---XXX-XXXXX-XXXXX-XXXXX-XXXXX");
                break;
            case 8:
                CreateLevel ("XXX--XXX--XXX--XXX--XXXXXX--XXX--XXX--XXX--XXX-----------------------XXX--XXX--XXX--XXX--XXX");
                break;
            case 9:
                CreateLevel ("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX-----------------------XXXXXXXXXXXXXXXXXXXXXXX");
                break;
            // Covers level 10 and above, and also any value not matched above, such as 0.
            default:    // 10+
                CreateLevel ("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");
                break;
        }
        // Passes on the cup count from CreateLevel, which counts only the cups that were kept.
        _score.MaxCups(_cupCount);
    }

    /// <summary>
    /// Each character is one slot. Every 23 characters a new row prefab is placed 3 units lower
    /// than the last, starting at y = 11. 'X' keeps the cup in that slot and any other character
    /// destroys it. The row prefab must have at least 23 Rigidbody children.
    /// </summary>
    void CreateLevel(string cups) {
        Rigidbody[] rowBodies = null;
        int rowNum = -1;
        // Starting above 22 makes the first character create row 0.
        int cupNum = 23;

        foreach (char cupInfo in cups) {
            if (cupNum > 22) {
                rowNum++;
                cupNum = 0;
                GameObject rowGO = Instantiate<GameObject>(_prefabCupsRow, new Vector3(0, 11 - rowNum * 3), Quaternion.identity, transform);
                rowBodies = rowGO.GetComponentsInChildren<Rigidbody>();
            }
            if (cupInfo=='X') {
                _cupCount++;
            } else {
                Destroy(rowBodies[cupNum].gameObject);
            }
            cupNum++;
        }
    }

    public void HitCup(Rigidbody cupBody, Vector3 contactPoint, float scoreModifier) {
        if (_player._gameState != Player.GameState.InitScreen) {
            // In play there is a 10% chance that a hit smashes the cup outright, skipping the
            // hit-state steps. On the init screen cups are never smashed or sounded here and are
            // never freed before their third hit.
            if (Random.value < 0.1f) {  // randomly smash cup
                RemoveCup(cupBody.gameObject, true);
                return;
            } else {
                _sound.CupHit();
            }
        }

        Vector3 rot = cupBody.rotation.eulerAngles;

        if (rot.x == 0) {   // cup unhit
            if (_player._level < First2HitLevel && _player._gameState != Player.GameState.InitScreen) {
                UnfixCup(cupBody, contactPoint, scoreModifier);
            } else {
                cupBody.MoveRotation(Quaternion.Euler(320, rot.y, rot.z));
                // The score is scaled by the ball's speed modifier and truncated to int.
                _score.Add((int)(Score.HitCup1st * scoreModifier));
            }

        } else if (rot.x == 320) {  // cup once hit
            if (_player._level < First3HitLevel && _player._gameState != Player.GameState.InitScreen) {
                UnfixCup(cupBody, contactPoint, scoreModifier);
            } else {
                cupBody.MoveRotation(Quaternion.Euler(290, rot.y, rot.z));
                _score.Add((int)(Score.HitCup2nd * scoreModifier));
            }
        } else if (rot.x == 290) {  // cup twice hit
            UnfixCup(cupBody, contactPoint, scoreModifier);
        }
    }

    void UnfixCup(Rigidbody cupBody, Vector3 contactPoint, float scoreModifier) {
        cupBody.isKinematic = false;
        cupBody.useGravity = true;
        // Explosion of force 10 at the contact point with radius 5 and an upward modifier of 3.
        // Punk hits pass Vector3.zero as the point.
        cupBody.AddExplosionForce(10, contactPoint, 5, 3f);
        // Marks the cup so the punk-hit logic no longer treats it as standing.
        cupBody.gameObject.GetComponent<Cup>()._isFalling = true;
        _score.Add((int)(Score.UnfixCup * scoreModifier));
    }

    public void RemoveCup(GameObject cupGameObj, bool smash) {
        if (smash) {
            _sound.Smash();
            // The debris is parented to this object's parent, not to Cups, so Init does not delete
            // it and GetComponentsInChildren here never finds it.
            Instantiate<GameObject>(_prefabBrokenCup, cupGameObj.transform.position, Quaternion.Euler(0, -40, 0), transform.parent);
            if (_player._gameState == Player.GameState.InitScreen) {
                // On the init screen a smash starts the game and returns before the cup is
                // deactivated or the count changes.
                _player.InitGame();
                return;
            } else {
                _score.IncSmashed();
            }
        }

        cupGameObj.SetActive(false);
        // The count only goes down here, and it reaches zero only through removals. Cups that are
        // freed and still falling stay counted until the floor or an edge removes them.
        _cupCount -= 1;

        if (_player._gameState != Player.GameState.InitScreen && _cupCount == 0) {
            _player.LevelComplete();
        }
    }

    public void PunkHit() {
        _punkHit = PunkHitDuration;
        _punkHits = 0;
    }

    public Rigidbody GetRandom() {
        // Only active cups are found, falling ones included. Returns null when none are left.
        Rigidbody[] bodies = gameObject.GetComponentsInChildren<Rigidbody>(false);
        if (bodies.Length == 0) {
            return null;
        }
        int r = Random.Range(0, bodies.Length);
        return bodies[r];
    }
}
