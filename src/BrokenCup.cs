/*
 * Turns a broken-cup object into debris: each active child Rigidbody is pushed by an explosion at
 * a random point within 5 units of the centre, and the whole object is destroyed after 4 seconds.
 */
using UnityEngine;

public class BrokenCup : MonoBehaviour
{
    const float MaxOffset = 5;
    const float Lifetime = 4;
    
    Rigidbody[] _cupParts;

    void Start() {
        _cupParts = gameObject.GetComponentsInChildren<Rigidbody>(false);
        foreach (Rigidbody part in _cupParts) {
            Vector3 aroundPos = transform.position + Random.insideUnitSphere*MaxOffset;
            part.AddExplosionForce(100, aroundPos, 10, 0f);
        }
        Destroy(gameObject, Lifetime);
    }
}
