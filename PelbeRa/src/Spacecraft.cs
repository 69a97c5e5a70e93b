using UnityEngine.UI;
using UnityEngine;

public class Spacecraft : MonoBehaviour
{
    /* The different types of satellites.
     * CUBE_SAT represents a standard [10 x 10 x 10] cm CubeSat.
     * ISS represents the International Space Station.
     * COM_SAT represents a comunication satellite such as an Iridum "NEXT" satellite.
     * IMAGE_SAT represents an image/intelligence gathering satellite. Such as a Maxar IMAGE_SAT.
     * NAV_SAT represents a navigation sattelite. Such as GPS or GLONASS.
     * GEN_STATION represents a generic groundstation.
     */
    private enum SCType { CUBE_SAT, ISS, COM_SAT, IMAGE_SAT, NAV_SAT, GEN_STATION }
    /// <summary>
    /// Starts as COM_SAT, so a spacecraft whose type is never set elsewhere is treated as a
    /// communication satellite.
    /// </summary>
    private SCType spacecraftType = SCType.COM_SAT;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
