/*
 * Places four emission particle systems (short X-ray, long X-ray, proton and electron) on the
 * sun's surface at the point facing the earth, and switches each on or off from groups of UI
 * toggles. Start caches the toggles and particle systems and computes the sun radius, then runs
 * TransformSunSpotPositionRotation once; Update runs it again every frame, so the emitters follow
 * the earth. The public Start methods read the toggle arrays filled in Start, so Start must have
 * run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class SolarEmissions : MonoBehaviour
{
    public GameObject alphaTogglesParent, peTogglesParent, xrayTogglesParent;
    /// <summary>
    /// Filled in Start from the children of the matching parent objects rather than saved with the
    /// scene. GetComponentsInChildren returns them in hierarchy order, which fixes the indices the
    /// Start methods use, and it skips toggles that are inactive at that moment.
    /// </summary>
    [System.NonSerialized]
    public Toggle[] alphaToggles, peToggles, xrayToggles;

    private ParticleSystem  short_xray_system;
    private Transform       shortXraySystemTransform;
    public GameObject       shortXrayParticleSystemGO;

    private ParticleSystem  long_xray_system;
    private Transform       longXraySystemTransform;
    public GameObject       longXrayParticleSystemGO;

    private ParticleSystem  proton_system;
    private Transform       protonSystemTransform;
    public GameObject       protonParticleSystemGO;

    private ParticleSystem  electron_system;
    private Transform       electronSystemTransform;
    public GameObject       electronParticleSystemGO;

    public GameObject sun;
    /// <summary>
    /// Overwritten every frame by TransformSunSpotPositionRotation, so values set in the Inspector
    /// do not last.
    /// </summary>
    public float SunSpotLatDeg, SunSpotLongDeg;
    float SunRadius;
    Vector3 SunSpotPosOnSun;

    public GameObject earth;
    Vector3 vectorDifference = new Vector3();

    // Start is called before the first frame update
    void Start()
    {
        xrayToggles = xrayTogglesParent.GetComponentsInChildren<Toggle>();
        peToggles = peTogglesParent.GetComponentsInChildren<Toggle>();
        alphaToggles = alphaTogglesParent.GetComponentsInChildren<Toggle>();

        short_xray_system = shortXrayParticleSystemGO.GetComponent<ParticleSystem>();

        shortXraySystemTransform = shortXrayParticleSystemGO.GetComponent<Transform>();

        long_xray_system = longXrayParticleSystemGO.GetComponent<ParticleSystem>();

        longXraySystemTransform = longXrayParticleSystemGO.GetComponent<Transform>();

        proton_system = protonParticleSystemGO.GetComponent<ParticleSystem>();

        protonSystemTransform = protonParticleSystemGO.GetComponent<Transform>();

        electron_system = electronParticleSystemGO.GetComponent<ParticleSystem>();

        electronSystemTransform = electronParticleSystemGO.GetComponent<Transform>();

        // The emitters sit this far from the sun's centre, along the line from the sun to the
        // earth.
        SunRadius = sun.transform.localScale.x * 0.7f;

        TransformSunSpotPositionRotation();
    }

    public void StartShortXrayParticleSystem()
    {
        shortXrayParticleSystemGO.SetActive(xrayToggles[0].isOn);
        short_xray_system.Play();
    }

    public void StartLongXrayParticleSystem()
    {
        longXrayParticleSystemGO.SetActive(xrayToggles[1].isOn);
        long_xray_system.Play();
    }
    public void StartProtonParticleSystem()
    {
        // Protons follow the first eight particle toggles (indices 0 to 7) and electrons the next
        // two (8 and 9), so the group needs at least ten toggles in hierarchy order.
        protonParticleSystemGO.SetActive((peToggles[0].isOn) || (peToggles[1].isOn) || (peToggles[2].isOn) || (peToggles[3].isOn) || (peToggles[4].isOn) || (peToggles[5].isOn) || (peToggles[6].isOn) || (peToggles[7].isOn));
        proton_system.Play();
    }
    public void StartElectronParticleSystem()
    {
        electronParticleSystemGO.SetActive((peToggles[8].isOn) || (peToggles[9].isOn));
        electron_system.Play();
    }

    private void Update() {

        TransformSunSpotPositionRotation();
    }

    private void TransformSunSpotPositionRotation()
    {
        Vector3 earthPos = earth.transform.position;
        Vector3 sunPos = sun.transform.position;

        // Pitch stays zero, so the emitters turn only about the world y axis. A height difference
        // between earth and sun moves their position but not their aim.
        SunSpotLongDeg = 0.0f;

        vectorDifference = earthPos - sunPos;
        // A unit vector toward the earth, scaled to the radius. For example, a difference of (0,
        // 0, 10) with radius 3.5 gives (0, 0, 3.5).
        SunSpotPosOnSun = (vectorDifference / vectorDifference.magnitude) * SunRadius;

        Vector3 toTransform = SunSpotPosOnSun + sunPos;

        // Calculate latitude in degrees:
        SunSpotLatDeg = Mathf.Atan(vectorDifference.x / vectorDifference.z) * Mathf.Rad2Deg;

        // Atan only covers -90 to 90 degrees, so behind the sun (z below zero) half a turn is
        // added; for example, x = 1 and z = -1 gives -45 + 180 = 135.
        if (vectorDifference.z < 0.0f)
        {
            SunSpotLatDeg = SunSpotLatDeg + 180.0f;
        }

        // All four emitters share this position and rotation. Euler(0, yaw, 0) points each
        // system's forward axis along the earth's horizontal bearing; for example, yaw 45 for a
        // difference of (1, 0, 1).
        shortXraySystemTransform.position = toTransform;
        shortXraySystemTransform.rotation = Quaternion.Euler(SunSpotLongDeg, SunSpotLatDeg, 0.0f);

        longXraySystemTransform.position = toTransform;
        longXraySystemTransform.rotation = Quaternion.Euler(SunSpotLongDeg, SunSpotLatDeg, 0.0f);

        protonSystemTransform.position = toTransform;
        protonSystemTransform.rotation = Quaternion.Euler(SunSpotLongDeg, SunSpotLatDeg, 0.0f);

        electronSystemTransform.position = toTransform;
        electronSystemTransform.rotation = Quaternion.Euler(SunSpotLongDeg, SunSpotLatDeg, 0.0f);
    }

    /// <summary>
    /// Setting isOn through the property fires the toggle's onValueChanged listeners whenever the
    /// value changes.
    /// </summary>
    public void ResetXrayToggles()
    {
        for (int i = 0; i < xrayToggles.Length; i++)
        {
            xrayToggles[i].isOn = false;
        }
    }

    public void ResetPEToggles()
    {
        for (int i = 0; i < peToggles.Length; i++)
        {
            peToggles[i].isOn = false;
        }
    }

    public void ResetAlphaToggles()
    {
        for (int i = 0; i < alphaToggles.Length; i++)
        {
            alphaToggles[i].isOn = false;
        }
    }
}
