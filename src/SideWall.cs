/*
 * Removes a cup that hits this wall, but only once the paddle has marked it smashable; cups are
 * recognised by a "Cup" name prefix.
 */
using UnityEngine;

public class SideWall : MonoBehaviour
{
    private Cups _cups;

    private void Awake()
    {
        _cups = GameObject.Find("Cups").GetComponent<Cups>();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.name.StartsWith("Cup")) {
            GameObject cup = collision.collider.gameObject;
            if (cup.GetComponent<Cup>()._canSmash) {
                _cups.RemoveCup(cup, true);
            }
        }
    }
}
