/*
 * Copies the world position of pos onto this object every frame, leaving its rotation unchanged.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour {

    public GameObject pos;

    void Update() {
        transform.position = pos.transform.position;
    }
}
