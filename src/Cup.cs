using UnityEngine;

public class Cup : MonoBehaviour
{
    public bool _canSmash;
    public bool _isFalling;
    
    Player _player;
    Cups _cups;

    void Awake() {
        _player = GameObject.Find("Player").GetComponent<Player>();
        _cups = GameObject.Find("Cups").GetComponent<Cups>();
    }

    public void Update() {
        // Past x of ±35 the cup is off screen, so it is smashed and counted as removed.
        if (transform.position.x < -35 || transform.position.x > 35) {  // removing Cup immediately when it is off screen fixes edging issue where ball kept bouncing between wall and cup
            _cups.RemoveCup(gameObject, true);
        }
    }

    public void OnCollisionEnter(Collision collision) {
        string otherName = collision.collider.name;
        if (otherName.StartsWith("Cup")) {
            Cup otherCup = collision.collider.gameObject.GetComponent<Cup>();
            // Only a cup flagged _canSmash breaks the cup it lands on. This never happens on the
            // init screen, so the attract layout stays whole.
            if (otherCup._canSmash && _player._gameState != Player.GameState.InitScreen)
                _cups.RemoveCup(gameObject, true);
        }
    }
}
