/*
 * Builds and drives an exploded view of a satellite model. MeasuringModel collects the direct mesh
 * children and gives them colliders, records the original local positions and hierarchy depth,
 * aligns the model, and builds a parts list marked with telemetry alerts, which finally starts
 * AutoExplode. The slider moves parts outward level by level through UpdateExplosion. Update keeps
 * the view centred, scaled and facing the planet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExplodedView : MonoBehaviour {

    public RectTransform   partsListContent;
    public Scrollbar       partsListScroll;

    public GameObject      satPartButPrefab;

    public GameObject      partsListPanel;
    public MeshCollider[]  allPartsColl;
    public  KeyCode        zoomButton = KeyCode.LeftControl;

    [HideInInspector]
    public Transform orbitalTransform;

    public Transform          theSat;
    public float              specFact;
    public Slider             explosionSlider;

    [Range(0.2f, 5f)]
    public float              maxExplosionMultiplier = 3;
    public TelemData          telemData;
    Renderer                  ptRenderer;
    public Text               pLiAlCount;
    public secCamera          theSecCamera;
    List<Transform>           partTransf = new List<Transform>();
    List<Vector3>             distances  = new List<Vector3>();
    MeshRenderer[]            allParts;
    /// <summary>
    /// Positions the parts return to at slider value 0. Children without a MeshRenderer are added
    /// later by UpdateExplosion.
    /// </summary>
    Dictionary<Transform, Vector3> originalLocalPositions = new Dictionary<Transform, Vector3>();
    /// <summary>
    /// Deepest level below theSat. It splits the slider value into one equal band per level.
    /// </summary>
    int                       maxDepth;

    [Range(0f, 1f)]
    public float startupExplosionPercentage;
    [Range(0.1f,10)]
    public float startupExplosionSpeed;

    void Start() {
        explosionSlider.onValueChanged.AddListener(delegate {
            UpdateExplosion(explosionSlider.value);
        });
    }

    void Update() {
        if (transform.childCount > 0) {
            if (Input.GetKey(zoomButton)) {
                // Holding the zoom key lets the scroll wheel move the slider, whose listener calls
                // UpdateExplosion.
                explosionSlider.value = explosionSlider.value + Input.GetAxis("Mouse ScrollWheel");
            }

            transform.localPosition = Vector3.zero;
            // Reset every frame so this object stays at its parent's origin at six times scale.
            transform.localScale = Vector3.one * 6;
            transform.GetChild(0).position = transform.position;
            // If the parent has no SatellitePropagator or planet, this throws; the exception is
            // caught and only logged.
            try {
                transform.GetChild(0).LookAt(transform.parent.GetComponent<SatellitePropagator>().Planet.transform, transform.GetChild(0).up);
            } catch {
                print("You should only see this once when exiting exploded view.");
            }
        }
    }

    public IEnumerator AutoExplode() {
        explosionSlider.value = 0;
        float time = 0;

        // Eases the slider from 0 to startupExplosionPercentage over 1 / startupExplosionSpeed
        // seconds, e.g. speed 2 takes half a second. Holding the zoom key ends the loop.
        // SmoothStep returns exactly the target once time reaches 1.
        while (explosionSlider.value < startupExplosionPercentage && !Input.GetKey(zoomButton)) {
            explosionSlider.value = Mathf.SmoothStep(0, startupExplosionPercentage, time);
            time += Time.deltaTime * startupExplosionSpeed;
            // Yielding a plain value waits one frame.
            yield return time;
        }
    }

    int genChild;
    public void MeasuringModel() {
        float t = 0;

        partTransf.Clear();
        distances.Clear();

        // Only direct children with a MeshFilter get list buttons. Deeper parts still explode but
        // get no button.
        for (int i = 0; i < theSat.childCount; i++) {
            MeshFilter mf = theSat.GetChild(i).GetComponent<MeshFilter>();

            if (mf != null) {
                partTransf.Add(theSat.GetChild(i));
                theSat.GetChild(i).gameObject.AddComponent<MeshCollider>();

                Vector3 ds = theSat.localPosition - mf.mesh.bounds.center; /// inverse the distances!
                distances.Add(ds);
            }
        }

        allParts = theSat.GetComponentsInChildren<MeshRenderer>(false);
        for (int i = 0; i < allParts.Length; i++) {
            if (allParts[i].tag != "Highlight") {
                // Parts tagged Highlight are skipped here and in UpdateExplosion.
                originalLocalPositions.Add(allParts[i].transform, allParts[i].transform.localPosition);
            }
        }

        maxDepth = GetNumberOfLowerGenerations(theSat);

        MeshCollider[] allColliders = theSat.GetComponentsInChildren<MeshCollider>();
        for (int i = 0; i < allColliders.Length; i++) {
            t = allColliders[i].bounds.size.x + t;
        }

        // Starts the model with the rotation of the orbital object's first child.
        theSat.rotation = orbitalTransform.GetChild(0).rotation;

        CreatePartListButtons();
    }

    public void CreatePartListButtons() {
        // Destroy takes effect at the end of the frame, so childCount does not shrink during this
        // loop.
        for (int i = 0; i < partsListContent.childCount; i++) { ///first clear list
            Destroy(partsListContent.GetChild(i).gameObject);
        }
        partsListScroll.value = 1f;

        telemData.GetData();

        string[] AlertParts = null;
        int AlertsCount = 0;

        telemData.CreateAlert(out AlertParts);

        for (int i = 0; i < partTransf.Count; ++i) {
            Transform newPartButton = Instantiate(satPartButPrefab).transform;
            newPartButton.SetParent(partsListContent);
            newPartButton.GetChild(0).GetComponent<Text>().text = DisplayCamelCaseString(partTransf[i].name);


            // Copied on each pass so each button selects its own part rather than the last one.
            Transform Item = partTransf[i];
            newPartButton.GetComponent<Button>().onClick.AddListener(() => {
                theSecCamera.SelectPart(Item, true);
            });

            // Matching ignores case. AlertsCount is a running total over all parts, so the badge
            // ends up showing every match, and a part matching two alert entries counts twice.
            for (int alertIndex = 0; alertIndex < AlertParts.Length; alertIndex++) {
                if (partTransf[i].name.Equals(AlertParts[alertIndex], System.StringComparison.OrdinalIgnoreCase)) {
                    AlertsCount++;
                    theSecCamera.Highlight(partTransf[i], false, false);
                    newPartButton.GetComponent<Image>().color = Color.red;
                    newPartButton.GetChild(1).gameObject.SetActive(true);
                }
            }

            if (AlertsCount > 0) {
                pLiAlCount.gameObject.SetActive(true);
                pLiAlCount.text = AlertsCount.ToString();
            } else {
                pLiAlCount.gameObject.SetActive(false);
            }

            // SetParent keeps the world scale by changing localScale, so localScale is reset to
            // one.
            newPartButton.localScale = Vector3.one;
        }

        StartCoroutine(AutoExplode());
    }

    /// <summary>
    /// Inserts a space before each uppercase letter after the first and lowercases that letter,
    /// e.g. "SolarPanelLeft" becomes "Solar panel left".
    /// </summary>
    public string DisplayCamelCaseString(string camelCase) {
        List<char> words = new List<char>();
        words.Add(camelCase[0]);

        for (int i = 1; i < camelCase.Length; i++) {
            if (char.IsUpper(camelCase[i])) {
                words.Add(' ');
                words.Add(char.ToLower(camelCase[i]));
            } else {
                words.Add(camelCase[i]);
            }
        }

        return new string(words.ToArray());
    }

    /// <summary>
    /// Recursively moves each non-Highlight child. Depth d owns the slider band
    /// d/maxDepth..(d+1)/maxDepth and slides from its original position toward that position times
    /// maxExplosionMultiplier as the value crosses the band. With maxDepth 3 and value 0.5, depth 0
    /// is fully out (t = 1.5, clamped by Lerp), depth 1 is halfway and depth 2 is still at rest. A
    /// part at its parent's origin never moves.
    /// </summary>
    void UpdateExplosion(float value, Transform target = null, int depth = 0) {
        if (target == null) {
            target = theSat;
        }

        for (int i = 0; i < target.childCount; i++) {
            if (target.GetChild(i).tag != "Highlight") {
                Transform child = target.GetChild(i);
                // Children without a MeshRenderer (groups) are recorded when first reached.
                Vector3 originalPosition;
                if (!originalLocalPositions.TryGetValue(child, out originalPosition)) originalLocalPositions[child] = originalPosition = child.localPosition;

                float start = depth * (1f / (maxDepth * 1f));
                float end = start + (1f / maxDepth);
                float lerpValue = (value - start) / (end - start);

                child.localPosition = Vector3.Lerp(originalPosition, originalPosition * maxExplosionMultiplier, lerpValue);

                if (child.childCount > 0) {
                    UpdateExplosion(value, child, depth + 1);
                }
            }
        }
    }

    /// <summary>
    /// Largest number of parent steps from any active descendant up to root, e.g. root → child →
    /// grandchild gives 2. Inactive children are skipped by GetComponentsInChildren's default.
    /// </summary>
    public int GetNumberOfLowerGenerations(Transform root) {
        int maxDepth = 0;
        int depth = 0;
        Transform[] allTransforms = root.GetComponentsInChildren<Transform>();
        foreach (Transform currentTransform in allTransforms) {
            depth = 0;
            for (Transform t = currentTransform; t != root; t = t.parent) {
                depth++;
            }

            if (maxDepth < depth) {
                maxDepth = depth;
            }
        }

        return maxDepth;
    }
}
