using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// *********************************************************************************
// This class handle the satellites in the scene, adding, removing and keeping the
// list up to date
// *********************************************************************************
public class SatelliteManager : MonoBehaviour
{
    public GameObject template;                 // Satellite prefab to generate
    public Transform planet;                    // Earth object
    public GameObject[] SatelliteModels; // Models for generating new satellites

    private CameraControl cam;
    public List<SatData> JsonSat = new List<SatData>(); // Store satellite data between file imports/exports
    private List<string> rowData = new List<string>();  // TLE data rows
    public List<SatellitePropagator> SatProp = new List<SatellitePropagator>();   // List of instantiated satellites
    private List<GameObject> children = new List<GameObject>();    // List of children

    // Get camera reference
    private void Awake()
    {
        cam = Camera.main.GetComponent<CameraControl>();
    }

    
    /// <summary>
    /// Builds a satellite from saved data; the planet index picks a child of the planet object.
    /// </summary>
    public void Load(SatData data, GameObject explodedModelPrefab = null)
    {
        
        
        SatellitePropagator p = Instantiate(template, transform).GetComponent<SatellitePropagator>();     // Make from prefab
        p.gameObject.name = data.name.TrimEnd();
        p.Name = data.name.TrimEnd();                   // Namne
        p.Line1 = data.line1;                           // Line 1 of TLE
        p.Line2 = data.line2;                           // Line 2 of TLE
        p.FOV = data.fov;
        p.Planet = planet.GetChild(data.planet);

        if (explodedModelPrefab != null)
        {
            p.explodedViewObject = explodedModelPrefab;
            // Removes the model already in the template so only the new one is shown.
            if (p.transform.GetChild(0).childCount > 0)
            {Destroy(p.transform.GetChild(0).GetChild(0).gameObject);}
            GameObject newModel = Instantiate(explodedModelPrefab, p.transform.GetChild(0));
            newModel.transform.localPosition = Vector3.zero;
            newModel.transform.rotation = Quaternion.identity;
            newModel.transform.localScale = Vector3.one * .85f;
            var _OriginalLODs = p.GetComponent<LODGroup>().GetLODs();
                var _LocalizedRenderers = newModel.GetComponentsInChildren<Renderer>();
                Debug.Log(_LocalizedRenderers.Length);
                // Only the first level of detail is given the new model's renderers so it follows
                // that level's culling.
                _OriginalLODs[0].renderers = _LocalizedRenderers;
                p.GetComponent<LODGroup>().SetLODs(_OriginalLODs);
                p.GetComponent<LODGroup>().RecalculateBounds();                                
                p.GetComponent<LODGroup>().localReferencePoint = Vector3.zero;
                p.GetComponent<LODGroup>().size = .75f;
        Stare s = newModel.AddComponent<Stare>();
                        s.target = planet.GetChild(data.planet); 
        }
        // Here the satellite is listed before Initialize, while Populate lists it after.
        SatProp.Add(p);
        p.Initialize();                                 // Start
        if (data.favourite) { cam.favourites.AddFavourite(p.transform); }

        
    }
    
    // Create a new satellite from the manager, set up tags and parametres
    public void Populate(SatData data, GameObject explodedModelPrefab)
    {
        // A new satellite is put around whichever planet the camera currently targets.
        data.planet = cam.target.GetComponent<PlanetPropagation>().PlanetNumber;
        SatellitePropagator p = Instantiate(template, transform).GetComponent<SatellitePropagator>();     // Make from prefab
        p.gameObject.name = data.name.TrimEnd();
        p.Name = data.name.TrimEnd();                   // Namne
        p.Line1 = data.line1;                           // Line 1 of TLE
        p.Line2 = data.line2;                           // Line 2 of TLE
        p.FOV = data.fov;
        p.Planet = planet.GetChild(data.planet);
        p.explodedViewObject = explodedModelPrefab;
            if (p.transform.GetChild(0).childCount > 0)
            {Destroy(p.transform.GetChild(0).GetChild(0).gameObject);}
            GameObject newModel = Instantiate(explodedModelPrefab, p.transform.GetChild(0));
            newModel.transform.localPosition = Vector3.zero;
            newModel.transform.rotation = Quaternion.identity;
            newModel.transform.localScale = Vector3.one * .85f;
            var _OriginalLODs = p.GetComponent<LODGroup>().GetLODs();
            var _LocalizedRenderers = newModel.GetComponentsInChildren<Renderer>();
                _OriginalLODs[0].renderers = _LocalizedRenderers;
                p.GetComponent<LODGroup>().SetLODs(_OriginalLODs);
                p.GetComponent<LODGroup>().RecalculateBounds();                                
                p.GetComponent<LODGroup>().localReferencePoint = Vector3.zero;
                p.GetComponent<LODGroup>().size = .75f;
        Stare s = newModel.AddComponent<Stare>();
        s.target = planet.GetChild(data.planet);
        
        p.Initialize();                                 // Start
        SatProp.Add(p);
    }
    
    private void Update()
    {
        // Satellites are moved from here, once per frame, not from their own Update.
        for (int i = 0; i < SatProp.Count; i++)
        {
            SatProp[i].UpdatePos();
        }
    }

    // Take all SatelliteElement objects word a List and add them to the JSON container to save out
    public List<SatData> Save()
    {
        JsonSat.Clear();
        for (int i = 0; i < SatProp.Count; i++)
        {
            // Load reads the model (its index in SatelliteModels) and the favourite back.
            SatProp[i].Jsondata.model = System.Array.IndexOf(SatelliteModels, SatProp[i].explodedViewObject);
            SatProp[i].Jsondata.favourite = cam.favourites.IsAFavourite(SatProp[i].transform);
            JsonSat.Add(SatProp[i].Jsondata);
        }
        return JsonSat;
    }

    // Destroy all satellites, moving the camera to the planet first if a satellite is targeted
    public void Clear()
    {
        // Layer 9 marks a satellite target; the camera moves to its planet before it is destroyed.
        if (cam.target.gameObject.layer == 9)
        {
            cam.SetTarget(cam.target.GetComponent<SatellitePropagator>().Planet);
        }
        for (int i = 0; i < SatProp.Count; i++)
        {
            // Destroyed satellites leave the list through their OnDestroy calling Delete.
            // Its favourite goes too, as with the trash, so no entry is left to a destroyed target.
            if (cam.favourites.IsAFavourite(SatProp[i].transform)) { cam.favourites.RemoveFavourite(SatProp[i].transform); }
            Destroy(SatProp[i].gameObject);
        }
    }

    // Link to destroy action to remove from list 
    public void Delete(GameObject satellite)
    {
        SatProp.Remove(satellite.GetComponent<SatellitePropagator>());
    }
    
    public void MakeNewCustomSatellite(GameObject explodableModel)
    {
        // Gives the most recently added satellite its model; the list must not be empty.
        SatProp.Last().explodedViewObject = explodableModel;
    }
}
