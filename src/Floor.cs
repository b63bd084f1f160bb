/*
 * A trigger that catches objects falling off the bottom of the play area: cups are removed without
 * smashing, and bonus pickups whose names start with "Punk Hit" or "Extra Ball" are destroyed with
 * a sound. Objects are told apart only by name prefix.
 */
using UnityEngine;

public class Floor : MonoBehaviour
{
    Cups _cups;
    Sound _sound;

    void Awake() {
        _cups = GameObject.Find("Cups").GetComponent<Cups>();
        _sound = GameObject.Find("Sound").GetComponent<Sound>();
    }

    void OnTriggerEnter(Collider collider) {
        if (collider.name.StartsWith("Cup")) {
            _cups.RemoveCup(collider.gameObject, false);        // cup has fallen off the bottom of the map
        }
        else if (collider.name.StartsWith("Punk Hit") || collider.name.StartsWith("Extra Ball")) {
            _sound.BonusFall(false);
            Destroy(collider.gameObject);
        }
    }
}
