/*
 * Builds a background star field from a CSV catalogue and shows it through a separate camera that
 * copies the main camera's rotation. Awake keeps one persistent instance and takes its first child
 * as that star camera. The Load coroutine detaches the camera and creates an empty mesh group per
 * constellation under this object. It then places a billboard for each catalogue record on a
 * sphere of radius 1000, sized by magnitude and filed under its group, pausing every 2000 records.
 * MergeMesh finally folds each group's billboards into one mesh and destroys them, and LateUpdate
 * keeps the star camera's rotation in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RSG;
using System;
using System.Globalization;
using UnityEngine.UI;

public class StarFieldCreator : MonoBehaviour
{
    /// <summary>
    /// Cloned once per catalogue record; MergeMesh only picks up stars that carry an active
    /// MeshFilter.
    /// </summary>
    public GameObject StarBillboard;
    public Material mat;
    /// <summary>
    /// mag, rarad, decrad and con hold the fields of the record being parsed; Pos is reused for
    /// every star in the same way.
    /// </summary>
    float mag;
    float rarad;
    float decrad;
    string con;

    private string baseStuff;

    private const float Parsec2AU = 206265;

    /// <summary>
    /// Reused list of mesh pieces for the group being merged, cleared for each group.
    /// CombineInstance is a struct, so each Add stores its own copy of ci's current values.
    /// </summary>
    List<CombineInstance> combine = new List<CombineInstance>();
    CombineInstance ci = new CombineInstance();

    /// <summary>
    /// One shared wait object for every pause in Load, instead of a new one per pause.
    /// </summary>
    WaitForSeconds wait = new WaitForSeconds(0.01f);

    Vector3 Pos = Vector3.zero;

    Transform StarCam;
    Transform MainCam;

    /// <summary>
    /// Set to y divided by the record count, so it runs from 2/N up to (N-1)/N and is not set to 1
    /// at the end; for 10000 records it stops at 0.9999.
    /// </summary>
    public float progress;

    public static StarFieldCreator Instance { get { return _instance; } }
    static StarFieldCreator _instance;

    /// <summary>
    /// The first instance to wake becomes the shared one and survives scene loads. Any later copy
    /// destroys its whole game object, so its own StarCam is never set.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
            // The star camera must be the first child of this object.
            StarCam = transform.GetChild(0);
        }
        else if (_instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    public IEnumerator Load()
    {

        // detach blackout camera
        StarCam.parent = null;

        // StarCam has just been detached, so after this call this object's children are exactly
        // the constellation groups, which Find looks up by name and MergeMesh walks by index.
        CreateConstellations();

        // Read in csv file line by line
        TextAsset catalogue = Resources.Load<TextAsset>("_DataFiles/Starfield");
        // Splitting on newline alone leaves any carriage return at each line's end; the Trim below
        // removes it before the comma split.
        string[] records = catalogue.text.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

        // Starts at record 2, so the first two lines are skipped as headers. Empty records, as
        // after a trailing newline, are dropped by the split.
        for (int y = 2; y < records.Length; ++y)
        {
            // A record with fewer than 30 fields makes the indexing below throw, and a non-numeric
            // field makes float.Parse throw; either ends the coroutine before MergeMesh runs.
            string[] fields = records[y].Trim().Split(",".ToCharArray());

            mag = float.Parse(fields[13], CultureInfo.InvariantCulture);   //magnitude
            rarad = float.Parse(fields[23], CultureInfo.InvariantCulture);   // right ascension in radians
            decrad = float.Parse(fields[24], CultureInfo.InvariantCulture);   // declination in radians
            con = fields[29]; // constellation

            // Set position
            Pos.x = (float)(System.Math.Cos(decrad) * System.Math.Cos(rarad));
            // Spherical to Cartesian with z toward the pole, giving a unit vector. Declination 0
            // and right ascension 0 give (1, 0, 0); declination 90 degrees gives (0, 0, 1).
            Pos.y = (float)(System.Math.Cos(decrad) * System.Math.Sin(rarad));
            Pos.z = (float)System.Math.Sin(decrad);

            //Create the star
            GameObject star = Instantiate(StarBillboard);
            // Magnitude is clamped before it becomes a divisor: above 15 it becomes 20, and at 2
            // or below it becomes 1.5, which also keeps zero and negative magnitudes out of the
            // division.
            if (mag > 15)
            {
                mag = 20;
            }

            if (mag <= 2)
            {
                mag = 1.5f;
            }
            // Brighter stars are drawn larger. A clamped 1.5 gives scale 10, magnitude 5 gives 3,
            // 15 gives 1, and anything fainter gives 0.75.
            star.transform.localScale = Vector3.one * (15 / mag);
            // Every star lies on one sphere of radius 1000 around the world origin.
            star.transform.position = Pos * 1000f;
            // Find matches a direct child by exact name, so the catalogue text must equal a name
            // made in CreateConstellations. If nothing matches, Find returns null and the star
            // stays at the scene root, outside every merged group.
            if (con != string.Empty)
            {
                star.transform.parent = transform.Find(con);
            }
            else
            {
                star.transform.parent = transform.Find("Misc");
            }

            // Turns each billboard to face the centre of the sphere.
            star.transform.LookAt(Vector3.zero);

            progress = (float)y / records.Length;

            // Spreads loading over several frames by waiting after records 2000, 4000, 6000 and so
            // on.
            if (y % 2000 == 0)
                yield return wait;
        }

        // Runs once, after every star has been parented to its group.
        MergeMesh();
    }

    /// <summary>
    /// Combines the stars under each child into one mesh
    /// </summary>
    private void MergeMesh()
    {
        // Combine all the children meshes
        for (int i = 0; i < transform.childCount; i++)
        {
            // GetComponentsInChildren also returns the group's own MeshFilter, which is skipped
            // below; inactive stars are left out because includeInactive is false.
            Transform CurrentTransform = transform.GetChild(i);

            MeshFilter[] filters = CurrentTransform.GetComponentsInChildren<MeshFilter>(false);

            combine.Clear();

            for (int j = 0; j < filters.Length; j++)
            {
                if (filters[j].transform == transform.GetChild(i))
                {
                    continue;
                }

                // Each star's mesh and world matrix are recorded before the star is destroyed;
                // Destroy takes effect at the end of the frame.
                ci.mesh = filters[j].sharedMesh;
                ci.transform = filters[j].transform.localToWorldMatrix;
                Destroy(filters[j].gameObject);

                combine.Add(ci);
            }

            // A fresh mesh receives all of the group's pieces, with each recorded world matrix
            // applied to its vertices. A group with no stars gets an empty mesh.
            CurrentTransform.GetComponent<MeshFilter>().mesh = new Mesh();
            CurrentTransform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine.ToArray());

            // Turns off shadows, light probes and reflection probes on the merged renderer, the
            // same settings as the template.
            CurrentTransform.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            CurrentTransform.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            CurrentTransform.GetComponent<MeshRenderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            CurrentTransform.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Builds one unparented template with a MeshFilter, plus a MeshRenderer using mat on layer 17,
    /// then clones it under this object once per name. Child order here is the order MergeMesh
    /// visits the groups.
    /// </summary>
    private void CreateConstellations()
    {
        GameObject star = new GameObject();
        star.AddComponent<MeshFilter>();

       star.AddComponent<MeshRenderer>().material = mat;
        star.GetComponent<MeshRenderer>().receiveShadows = false;
        star.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        star.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        star.GetComponent<MeshRenderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        star.layer = 17;

        Instantiate<GameObject>(star, transform).name = "Phoenix";
        Instantiate<GameObject>(star, transform).name = "Octans";
        Instantiate<GameObject>(star, transform).name = "Sculptor";
        
            Instantiate<GameObject>(star, transform).name = "Andromeda";
            Instantiate<GameObject>(star, transform).name = "Cassiopeia";
            Instantiate<GameObject>(star, transform).name = "Pegasus";
            Instantiate<GameObject>(star, transform).name = "Cetus";
            Instantiate<GameObject>(star, transform).name = "Tucana";
            Instantiate<GameObject>(star, transform).name = "Hydrus";
            Instantiate<GameObject>(star, transform).name = "Pisces";
            Instantiate<GameObject>(star, transform).name = "Eridanus";
            Instantiate<GameObject>(star, transform).name = "Perseus";
            Instantiate<GameObject>(star, transform).name = "Triangulum";
            Instantiate<GameObject>(star, transform).name = "Aries";
            Instantiate<GameObject>(star, transform).name = "Fornax";
            Instantiate<GameObject>(star, transform).name = "Horologium";
            Instantiate<GameObject>(star, transform).name = "Ursa Minor";
            Instantiate<GameObject>(star, transform).name = "Reticulum";
            Instantiate<GameObject>(star, transform).name = "Taurus";
            Instantiate<GameObject>(star, transform).name = "Camelopardalis";
            Instantiate<GameObject>(star, transform).name = "Dorado";
            Instantiate<GameObject>(star, transform).name = "Mensa";
            Instantiate<GameObject>(star, transform).name = "Caelum";
            Instantiate<GameObject>(star, transform).name = "Pictor";
            Instantiate<GameObject>(star, transform).name = "Orion";
            Instantiate<GameObject>(star, transform).name = "Auriga";
            Instantiate<GameObject>(star, transform).name = "Lepus";
            Instantiate<GameObject>(star, transform).name = "Columba";
            Instantiate<GameObject>(star, transform).name = "Monoceros";
            Instantiate<GameObject>(star, transform).name = "Gemini";
            Instantiate<GameObject>(star, transform).name = "Canis Major";
            Instantiate<GameObject>(star, transform).name = "Carina";
            Instantiate<GameObject>(star, transform).name = "Puppis";
            Instantiate<GameObject>(star, transform).name = "Volans";
            Instantiate<GameObject>(star, transform).name = "Canis Minor";
            Instantiate<GameObject>(star, transform).name = "Cancer";
            Instantiate<GameObject>(star, transform).name = "Vela";
            Instantiate<GameObject>(star, transform).name = "Chamaeleon";
            Instantiate<GameObject>(star, transform).name = "Lynx";
            Instantiate<GameObject>(star, transform).name = "Ursa Major";
            Instantiate<GameObject>(star, transform).name = "Hydra";
            Instantiate<GameObject>(star, transform).name = "Pyxis";
            Instantiate<GameObject>(star, transform).name = "Leo";
            Instantiate<GameObject>(star, transform).name = "Antlia";
            Instantiate<GameObject>(star, transform).name = "Sextans";
            Instantiate<GameObject>(star, transform).name = "Leo Minor";
            Instantiate<GameObject>(star, transform).name = "Crater";
            Instantiate<GameObject>(star, transform).name = "Centaurus";
            Instantiate<GameObject>(star, transform).name = "Draco";
            Instantiate<GameObject>(star, transform).name = "Virgo";
            Instantiate<GameObject>(star, transform).name = "Musca";
            Instantiate<GameObject>(star, transform).name = "Crux";
            Instantiate<GameObject>(star, transform).name = "Corvus";
            Instantiate<GameObject>(star, transform).name = "Coma Berenices";
            Instantiate<GameObject>(star, transform).name = "Canes Venatici";
            Instantiate<GameObject>(star, transform).name = "Bootes";
            Instantiate<GameObject>(star, transform).name = "Apus";
            Instantiate<GameObject>(star, transform).name = "Lupus";
            Instantiate<GameObject>(star, transform).name = "Circinus";
            Instantiate<GameObject>(star, transform).name = "Libra";
            Instantiate<GameObject>(star, transform).name = "Triangulum Australe";
            Instantiate<GameObject>(star, transform).name = "Corona Borealis";
            Instantiate<GameObject>(star, transform).name = "Serpens";
            Instantiate<GameObject>(star, transform).name = "Hercules";
            Instantiate<GameObject>(star, transform).name = "Scorpius";
            Instantiate<GameObject>(star, transform).name = "Norma";
            Instantiate<GameObject>(star, transform).name = "Ophiuchus";
            Instantiate<GameObject>(star, transform).name = "Ara";
            Instantiate<GameObject>(star, transform).name = "Pavo";
            Instantiate<GameObject>(star, transform).name = "Sagittarius";
            Instantiate<GameObject>(star, transform).name = "Telescopium";
            Instantiate<GameObject>(star, transform).name = "Lyra";
            Instantiate<GameObject>(star, transform).name = "Scutum";
            Instantiate<GameObject>(star, transform).name = "Corona Austrina";
            Instantiate<GameObject>(star, transform).name = "Aquila";
            Instantiate<GameObject>(star, transform).name = "Cygnus";
            Instantiate<GameObject>(star, transform).name = "Vulpecula";
            Instantiate<GameObject>(star, transform).name = "Sagitta";
            Instantiate<GameObject>(star, transform).name = "Cepheus";
            Instantiate<GameObject>(star, transform).name = "Capricornus";
            Instantiate<GameObject>(star, transform).name = "Delphinus";
            Instantiate<GameObject>(star, transform).name = "Microscopium";
            Instantiate<GameObject>(star, transform).name = "Indus";
            Instantiate<GameObject>(star, transform).name = "Aquarius";
            Instantiate<GameObject>(star, transform).name = "Equuleus";
            Instantiate<GameObject>(star, transform).name = "Grus";
            Instantiate<GameObject>(star, transform).name = "Piscis Austrinus";
            Instantiate<GameObject>(star, transform).name = "Lacerta";

        // Catch-all group for records whose constellation field is empty.
        Instantiate<GameObject>(star, transform).name = "Misc"; // Constellation not named
    }


    /// <summary>
    /// Maps a B-V colour index to an RGB colour with piecewise polynomial fits. The input is
    /// clamped to -0.4 through 2.0; the first chain sets red and green, and the second chain then
    /// decides blue in every case. For bv = 1.0: t = 0.5 gives red 1.0 and green 0.90, and the blue
    /// pass gives t of about 0.545 and blue of about 0.77.
    /// </summary>
    private Color bv2rgb(float bv)
    {

        float t = 0;
        float r = 0;
        float g = 0;
        float b = 0;

        if (bv < -0.4) { bv = -0.4f; } if (bv > 2.0) { bv = 2.0f; }

        if ((bv >= -0.40) && (bv < 0.00))
        {
            // Within each band, t runs from 0 at the band's lower edge to 1 at its upper edge, and
            // the fit is evaluated in t.
            t = (bv + 0.40f) / (0.00f + 0.40f);
            r = 0.61f + (0.11f * t) + (0.1f * t * t);
            g = 0.7f + (0.07f * t) + (0.1f * t * t);
            b = 1.0f;
        }
        else if ((bv >= 0.00) && (bv < 0.40))
        {
            t = (bv - 0.00f) / (0.40f - 0.00f);
            r = 0.83f + (0.17f * t);
            g = 0.87f + (0.11f * t);
            b = 1.0f;
        }
        else if ((bv >= 0.40) && (bv < 1.60))
        {
            t = (bv - 0.40f) / (1.60f - 0.40f);
            r = 1.00f;
            g = 0.98f - 0.16f * t;
        }
        else
        {
            t = (bv - 1.60f) / (2.00f - 1.60f);
            r = 1.0f;
            g = 0.82f - (0.5f * t * t);
        }

        if ((bv >= 0.40) && (bv < 1.50))
        {
            t = (bv - 0.40f) / (1.50f - 0.40f);
            b = 1.00f - (0.47f * t) + (0.1f * t * t);
        }
        else if ((bv >= 1.50) && (bv < 1.951f))
        {
            t = (bv - 1.50f) / (1.94f - 1.50f);
            b = 0.63f - (0.6f * t * t);
        }
        else
        {
            b = 0.0f;
        }

        return new Color(r, g, b);
    }

    /// <summary>
    /// The main camera is looked up once and cached. Copying only its rotation means the star field
    /// turns with the view but never shifts as the main camera moves. LateUpdate runs after every
    /// Update, so rotation changed this frame is picked up.
    /// </summary>
    void LateUpdate()
    {
        if (MainCam == null)
        {
            MainCam = Camera.main.transform;
        }

        StarCam.rotation = MainCam.rotation;
    }
}
