/*
 * Creates, saves and removes ground stations. Awake ties the three coordinate fields to Validate,
 * which parses them and turns the Add button on or off. Add builds a station from the last
 * validated values under the camera's target, while Load builds one from saved data under a child
 * of planet. Each station goes into GSProp, which Save turns into a data list and Clear destroys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GroundStationManager : MonoBehaviour {
    public GameObject GSTemplate;
    public InputField GSName;
    public InputField Lattext;
    public InputField Longtext;
    public InputField FOVtext;
    public Button AddGS;
    CameraControl cam;
    public GameObject ContentHolder;
    public List<GSData> JsonGS = new List<GSData>();
    public List<GroundstationPropagator> GSProp = new List<GroundstationPropagator>();
    public Transform planet;
    private double Lat;
    private double Long;
    private double FOV;
    private bool Failed = false;


    private void Awake()
    {
        cam = Camera.main.GetComponent<CameraControl>();
        Lattext.onValueChanged.AddListener(a =>
        {
            Validate();
        });
        Longtext.onValueChanged.AddListener(a =>
        {
            Validate();
        });
        FOVtext.onValueChanged.AddListener(a =>
        {
            Validate();
        });
        AddGS.onClick.AddListener(delegate { Add(); });
        // Setting the texts raises onValueChanged, so Validate runs here and Lat, Long and FOV
        // start at 0, 0 and 90.
        Lattext.text = "0.0";
        Longtext.text = "0.0";
        FOVtext.text = "90.0";
    }

    private void Validate()
    {
        Failed = false;
        // A text that fails to parse leaves 0, so an empty or unreadable latitude or longitude
        // passes as 0. Only an empty FOV falls back to 90; an unreadable FOV becomes 0 and fails
        // its range.
        double.TryParse(Lattext.text, out Lat);
        double.TryParse(Longtext.text, out Long);
        if (FOVtext.text.Length == 0)
        {
            FOV = 90;
        }
        else
        {
            double.TryParse(FOVtext.text, out FOV);
        }

        if (Long >= -180 && Long <= 180)
        {
            Longtext.textComponent.color = Color.black;
        }
        else
        {
            Failed = true;
            Longtext.textComponent.color = Color.red;
        }

        if (Lat >= -90 && Lat <= 90)
        {
            Lattext.textComponent.color = Color.black;
        }
        else
        {
            Failed = true;
            Lattext.textComponent.color = Color.red;
        }

        if (FOV >= 1 && FOV <= 170)
        {
            FOVtext.textComponent.color = Color.black;
        }
        else
        {
            Failed = true;
            FOVtext.textComponent.color = Color.red;
        }

        if (Failed)
        {
            AddGS.interactable = false;
        }
        else
        {
            AddGS.interactable = true;
        }
    }

    public void Load(GSData data) {
        // data.planet is a child index of planet, the PlanetNumber the station stored in
        // Initialize.
        GroundstationPropagator groundstation = Instantiate(GSTemplate, planet.GetChild(data.planet)).GetComponent<GroundstationPropagator>();
        groundstation.gameObject.name = data.name;
        groundstation.Lat = data.latitude;
        groundstation.Long = data.longitude;
        groundstation.FOV = data.fov;
        groundstation.Planet = planet.GetChild(data.planet);
        GSProp.Add(groundstation);
        groundstation.Initialize();
    }
	public void Add() {
        string name = GSName.text;
        if (name == string.Empty)
        {
            name = "No Name";
        }
        // Parents the station to whatever the camera targets and uses Lat, Long and FOV from the
        // last Validate. The button stays off while any of them is out of range.
        GroundstationPropagator groundstation = Instantiate(GSTemplate, cam.Target()).GetComponent<GroundstationPropagator>();
        groundstation.gameObject.name = name;
        groundstation.Planet = cam.Target();
        groundstation.Lat = Lat;
        groundstation.Long = Long;
        groundstation.FOV = FOV;
        GSProp.Add(groundstation);
        groundstation.Initialize();
    }
    /// <summary>
    /// JsonGS is rebuilt on each call and then returned, so the caller gets the list this object
    /// keeps.
    /// </summary>
    public List<GSData> Save() {
        JsonGS.Clear();
        for (int i = 0; i < GSProp.Count; i++)
        {
            JsonGS.Add(GSProp[i].Jsondata);
        }
        return JsonGS;
    }
    public void Clear() {
        // A camera target on layer 10 is read as a ground station, and the camera is moved to that
        // station's planet before the stations are destroyed.
        if (cam.target.gameObject.layer == 10) {
            cam.SetTarget(cam.target.GetComponent<GroundstationPropagator>().Planet.transform);
        }
        for(int i = 0; i < GSProp.Count; i++) { 
            if (cam.favourites.IsAFavourite(GSProp[i].transform)) { cam.favourites.RemoveFavourite(GSProp[i].transform); }
            // Destroy takes effect at the end of the frame, so each station's OnDestroy calls
            // Delete after this loop, not during it.
            Destroy(GSProp[i].gameObject);
        }
        GSProp.Clear();
    }
    public void Delete(GameObject groundstation) {
        // Called from a station's OnDestroy to drop it from GSProp.
        GSProp.Remove(groundstation.GetComponent<GroundstationPropagator>());
    }
}
