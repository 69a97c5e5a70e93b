/*
 * Each frame, turns this object to face target whenever one is set.
 */
using UnityEngine;

public class Stare : MonoBehaviour
{
    public Transform target;

    void Update()
    {
        if (target)
        {
            transform.LookAt(target);
        }
    }
}
