/*
 * Places one ground station on its planet's surface and keeps its label, overpass entry and saved
 * data in step. Initialize must follow setting Planet, Lat, Long and FOV. SetPos repositions the
 * station, and Modify republishes its name and values.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroundstationPropagator : MonoBehaviour {

    public GSData Jsondata;
    public Transform Planet;
    public double Lat;
    public double Long;
    public double FOV = 90;
    public double Elevation;
    public double MinEli;
    double CosTheta;
    double SinTheta;
    double C;
    double S;
    double R;
    Vector3 Pos;
    Vector3 SurfacePos;
    GameObject OverPassObj;
    public GameObject OverPassBar;
    GameObject Label;

	public void Initialize() {
        Jsondata = new GSData();
        R = Planet.lossyScale.x / 2;
        Label = LabelManager.Instance.Create();
        Label.GetComponent<TextLabel>().SetTarget(gameObject.transform);
        Label.GetComponent<TextLabel>().SetName(name.Trim());
        Label.GetComponent<TextLabel>().SetColor(Color.yellow);
        Label.GetComponent<TextLabel>().SetDistance(8f);
        name = name.Trim();
        // FOV converted to radians.
        MinEli = FOV * Mathf.Deg2Rad;
        Jsondata.name = name;
        Jsondata.latitude = Lat;
        Jsondata.longitude = Long;
        Jsondata.fov = FOV;
        // The planet's number, which Load later uses as a child index of the manager's planet.
        Jsondata.planet = Planet.gameObject.GetComponent<PlanetPropagation>().PlanetNumber;
        OverPassObj = OverPassController.Instance.GroundStationAdd(this);
        OverPassObj.transform.GetChild(0).GetComponent<Text>().text = gameObject.name;
        SetPos();
    }

    public void SetPos() {
        R = Planet.lossyScale.x / 2;
        double lat = Lat * Mathf.Deg2Rad;
        double lon = Long * Mathf.Deg2Rad;
        double cosLat = System.Math.Cos(lat);
        double sinLat = System.Math.Sin(lat);
        double cosLon = System.Math.Cos(lon);
        // C and S scale R by latitude, flattening the planet at the poles. At latitude 0, C is 1
        // and the point lies at R. At latitude 90, S is about 0.9966, so the pole sits at 0.9966
        // R.
        C = 1 / System.Math.Sqrt((cosLat * cosLat) + (0.9933056200098587 * sinLat * sinLat));
        S = 0.9933056200098587 * C;
        // Height above the surface, kept at 0.
        double H = 0;
        Pos.x = (float)((R * C + H) * cosLat * cosLon);
        Pos.z = (float)((R * C + H) * cosLat * System.Math.Sin(lon));
        Pos.y = (float)((R * S + H) * sinLat);

        // Rotating Pos by Planet.rotation turns the latitude and longitude frame with the planet,
        // and LookAt then points the station at the centre.
        transform.position = (Planet.rotation * Pos) + Planet.position;
        transform.LookAt(Planet.position);
    }

    /// <summary>
    /// Does not move the station, so SetPos has to be called after Lat or Long changes.
    /// </summary>
    public void Modify() {
        OverPassObj.transform.GetChild(0).GetComponent<Text>().text = gameObject.name;
        Label.GetComponent<TextLabel>().SetName(name);
        Jsondata.name = name;
        Jsondata.latitude = Lat;
        Jsondata.longitude = Long;
        Jsondata.fov = FOV;
        OverPassController.Instance.ForceRefresh();
    }

    /// <summary>
    /// Removes the label, overpass entry and bars and leaves the manager's list, so nothing outlives
    /// the station.
    /// </summary>
    void OnDestroy() {
        // Label is null if Initialize never ran.
        if (Label != null) { LabelManager.Instance.Delete(Label); }
        OverPassController.Instance.GroundStationRemove(this);
        Destroy(OverPassObj);
        Destroy(OverPassBar);
        FindObjectOfType<GroundStationManager>().Delete(gameObject);
    }
}
