/*
 * Spins the object about its own up axis at speed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class FakePlanetRotation : MonoBehaviour {

    public float speed = .25f;

    void Update() {
        transform.Rotate(Vector3.up, speed * Time.deltaTime);
    }
}
