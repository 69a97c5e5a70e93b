/*
 * Pushes a satellite's parts outward from their parents and back while PageUp or PageDown is held.
 * Start records the local position of every active MeshRenderer under the satellite and the depth
 * of its deepest descendant. Update moves a shared 0–1 value and applies it by hierarchy level, so
 * parents separate before their children; with Home held, it applies the value to all recorded
 * parts at once. Each part's target position is its recorded local position times
 * maximumExplosionDistanceMultiplier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SatelliteExploder : MonoBehaviour
{
    public Transform satellite;
    private MeshRenderer[] allParts;
    private float explosionSliderValue;

    private int maxDepth;
    private Dictionary<Transform, Vector3> originalLocalPositions = new Dictionary<Transform, Vector3>();
    private float maximumExplosionDistanceMultiplier = 2;
    private float explosionSpeed = 0.5f;
	

	// Use this for initialization
	void Start ()
    {
        // Passing false leaves inactive parts out, and the satellite's own renderer is included if
        // it has one.
        allParts = satellite.GetComponentsInChildren<MeshRenderer>(false);

        print("Number of ALLPARTS: " + allParts.Length);

        for (int i = 0; i < allParts.Length; i++)
        {
            originalLocalPositions.Add(allParts[i].transform, allParts[i].transform.localPosition);
        }

        maxDepth = GetNumberOfLowerGenerations(satellite);

        print(maxDepth);
	}

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.PageUp))
        {
            // At explosionSpeed 0.5, holding the key for two seconds takes the value from 0 to 1.
            explosionSliderValue = Mathf.Clamp(explosionSliderValue + Time.deltaTime * explosionSpeed, 0, 1);
            if (Input.GetKey(KeyCode.Home))
            {
                UpdateExplosionSimple(explosionSliderValue);
            }
            else
            {
                UpdateExplosion(satellite, explosionSliderValue);
            }
        }
        else if (Input.GetKey(KeyCode.PageDown))
        {
            explosionSliderValue = Mathf.Clamp(explosionSliderValue - Time.deltaTime * explosionSpeed, 0, 1);
            if (Input.GetKey(KeyCode.Home))
            {
                UpdateExplosionSimple(explosionSliderValue);
            }
            else
            {

                UpdateExplosion(satellite, explosionSliderValue);
            }
        }


    }

    private void UpdateExplosion(Transform target, float value, int depth = 0)
    {
        for (int i = 0; i < target.childCount; i++)
        {
            Transform child = target.GetChild(i);
            // Children without an active MeshRenderer at Start (groups, highlight copies added
            // later) are recorded when first reached.
            Vector3 originalPosition;
            if (!originalLocalPositions.TryGetValue(child, out originalPosition)) originalLocalPositions[child] = originalPosition = child.localPosition;
            // Each generation gets an equal slice of the 0–1 value. With maxDepth 2, direct
            // children (depth 0) move while the value goes from 0 to 0.5, and grandchildren move
            // from 0.5 to 1. Vector3.Lerp clamps progress, so outside its slice a child stays
            // fully in or fully out.
            float min = (depth * 1.0f) / (maxDepth * 1.0f);
            float max = min + 1.0f / (float)maxDepth;

            float progress = (value - min) / (max - min);

            // Scaling the local position moves the child along the line from its parent's origin,
            // so a child sitting at that origin does not move.
            child.localPosition = Vector3.Lerp(originalPosition, originalPosition * maximumExplosionDistanceMultiplier, progress);



            if (child.childCount > 0)
                UpdateExplosion(child, value, depth + 1);
        }
    }

    private void UpdateExplosionSimple(float value)
    {
        for (int i = 0; i < allParts.Length; i++)
        {
            Transform child = allParts[i].transform;
            Vector3 originalPosition = originalLocalPositions[child];
            child.localPosition = Vector3.Lerp(originalPosition, originalPosition * maximumExplosionDistanceMultiplier, value);
        }
    }

    private int GetNumberOfLowerGenerations(Transform root)
    {
        int deepest = 0;
        int current = 0;

        // GetComponentsInChildren includes the root itself, counted as 0, and skips inactive
        // objects; for root → A → B the result is 2.
        foreach (Transform t in root.GetComponentsInChildren<Transform>())
        {
            current = 0;
            for (var tmp = t; tmp != root; tmp = tmp.parent)
            {
                current++;
            }

            if (deepest < current)
                deepest = current;
        }

        return deepest;
    }

    private IEnumerator SpreadSideways()
    {
        if (allParts.Length > 1)
        {
            float t = 0;
            while (t < 1)
            {
                for (int i = 0; i < allParts.Length; i++)
                {
                    allParts[i].transform.position = Vector3.Lerp(allParts[i].transform.parent.position, allParts[i].transform.parent.position + new Vector3(.08f * i, 0, 0), t);
                    t += Time.deltaTime * .35f;
                }

                yield return null;
            }
        }
    }
}
