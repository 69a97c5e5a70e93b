/*
 * Projects a field-of-view footprint onto the planet under a satellite each frame. The satellite's
 * latitude and longitude become a point on a sphere of the planet's scaled radius. That point is
 * rotated with the planet and offset from its centre. The object then faces the centre and is
 * scaled from half the field of view and the altitude.
 */
using UnityEngine;
using PelbeRa.Decals;

public class FOV : MonoBehaviour
{

    public Transform Planet;
    public SatellitePropagator Satellite;
    ProjectionRenderer FovRender;
    Quaternion Obl;
    Vector3 Pos;
    double Lat;
    double Long;
    double radius;
    double Fov;

    void Start()
    {
        FovRender = GetComponent<ProjectionRenderer>();
        FovRender.enabled = false;
    }

    void Update()
    {
        if (Satellite != null && Planet != null)
        {
            // A crashed satellite returns early, which leaves the footprint where and as it last
            // was.
            if (Satellite.Crashed) { return; }
            FovRender.enabled = true;
            Lat = Satellite.Latitude * Mathf.Deg2Rad;
            Long = Satellite.Longitude * Mathf.Deg2Rad;
            Fov = Satellite.FOV / 2;
            radius = Planet.lossyScale.x / 2;

            Pos.x = (float)(radius * System.Math.Cos(Lat) * System.Math.Cos(Long));
            Pos.z = (float)(radius * System.Math.Cos(Lat) * System.Math.Sin(Long));
            Pos.y = (float)(radius * System.Math.Sin(Lat));

            double Ael = System.Math.Asin(6378 / (6378 + Satellite.Altitude));
            double d = System.Math.Cos(System.Math.Sin(Fov * Mathf.Deg2Rad) / System.Math.Sin(Ael));
            // Maps d from the range -1..1 onto 1..0, so d = 0 gives a scale of 0.5.
            double size = 1 - ((d + 1) / 2);

            transform.localScale = Vector3.one * (float)size;
            Obl.eulerAngles = Vector3.right * 23.45f;
            transform.position = Planet.position + (Planet.rotation * Pos);
            transform.LookAt(Planet.position);
        }
        if ((Planet == null) && (Satellite == null)) { FovRender.enabled = false; }

    }
}
