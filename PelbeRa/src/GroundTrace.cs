/*
 * Draws a satellite's ground track as a 2D line of longitude and latitude in degrees and moves a
 * marker image to the given map position. Each point's longitude is its angle in the x-z plane
 * minus Greenwich sidereal time from JulianDate at that point's time, so Start must have fetched
 * that instance before UpdateGroundTrace runs.
 */
using UnityEngine;
using Vectrosity;
using UnityEngine.UI;
using System;


public class GroundTrace : MonoBehaviour
{
    private static GroundTrace _instance;
    public Image SatPosimage;
    private VectorLine TracePoints;
    private double OldLong;
    private JulianDate _JD;
    private Vector3 Point1 = Vector3.one;


    public static GroundTrace Instance { get { return _instance; } }


    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
        }
        TracePoints = GetComponent<VectorObject2D>().vectorLine;
        TracePoints.Draw();


    }
    // Use this for initialization
    void Start()
    {
        _JD = JulianDate.Instance;
    }


    public void UpdateGroundTrace(Vector3[] points, DateTime[] period, Vector2 LatLong)
    {
        // With one point or none, the line and marker are hidden and nothing is drawn.
        if (points.Length <= 1)
        {
            TracePoints.active = false;

            SatPosimage.gameObject.SetActive(false);

            return;
        }

        TracePoints.active = true;

        SatPosimage.gameObject.SetActive(true);
        SatPosimage.rectTransform.localPosition = LatLong;

        // The line is rebuilt only when the first point changes, and period must hold at least as
        // many times as points.
        if (Point1 != points[0])
        {
            Point1 = points[0];
            TracePoints.points2.Clear();

            for (int i = 0; i < points.Length; i++)
            {

                double newLong = Math.Atan2(points[i].z, points[i].x) - _JD.ToGmst(period[i].ToOADate() + 2415018.5);
                double newLat = Math.Atan2(points[i].y, Math.Sqrt(points[i].x * points[i].x + points[i].z * points[i].z)) * 57.2957795130823;

                // Example: an angle of 0.5 rad with sidereal time 5.0 rad gives -4.5, wrapped to
                // 1.78 rad, about 102.2 degrees.
                if (newLong < -Math.PI) { newLong += OrbitTools.Globals.TwoPi; }
                if (newLong > Math.PI) { newLong -= OrbitTools.Globals.TwoPi; }
                newLong *= 57.2957795130823;


                TracePoints.points2.Add(new Vector2((float)newLong, (float)newLat));
                TracePoints.SetColor(Color.green, i);

            }
        }


        TracePoints.Draw();

    }

}
