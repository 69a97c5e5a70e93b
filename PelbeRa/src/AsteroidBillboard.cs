/*
 * Places one asteroid in the scene from its Keplerian orbital elements. Once clicked, it draws the
 * asteroid's orbit, attaches a label and keeps moving the asteroid along the orbit. PositionCalc
 * turns a Julian day into a position: it advances the mean anomaly from the element epoch, solves
 * Kepler's equation in degrees, and rotates the in-plane ellipse point by argument of perihelion,
 * inclination and node. ShowAsteroidOrbit must run before AsteroidPropergation, since it sets the
 * JulianDate instance that the loop reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
//This script calculates the asteroids orbit and positions, along with adding functionality onto the object when clicked

// most of the positional math is porting the values from keplerEqSolver in JPL 
public class AsteroidBillboard : MonoBehaviour
{
    public float myDiam;
    Transform _transform;
    //keplers values
    public Vector3 CurrentPos;
    public int myNumber;
    JulianDate _JD;

    public double SemiMajor;
    public double Inc;
    public double Ecc;
    public double ArgPeri;
    public double LongNode;
    public double MeanAnamoly;
    public double EpochMJulDate;
    public double PeriodYear;
    public double DailyMotion;

    public Vector3[] OrbitPoints;
    public GameObject orbitLine;
    public GameObject myLabel;

    public bool orbitAndTracked;

    WaitForSeconds Wait = new WaitForSeconds(.01F);

    double E;
    double cosDeg_ArgPeri;
    double sinDeg_ArgPeri;
    double cosDegLongAscNod;
    private double sinDegLongAscNod;
    double cosDegInc;
    double sinDegInc;
    double x_orbital;
    double y_orbital;
    double x_elip;
    double y_elip;
    double z_elip;
    // Use this for initialization
    private void Awake()
    {
        _transform = gameObject.GetComponent<Transform>();
        _transform.localScale = Vector3.one * 0.25f;

    }


    void Start()
    {
        // Adding 2415018.5 turns the OLE Automation day count into a Julian day number for the
        // first placement.
        _transform.position = PositionCalc(DateTime.UtcNow.ToOADate() + 2415018.5);
    }


    public IEnumerator AsteroidPropergation()
    {

        while (orbitAndTracked)
        {
            yield return Wait;
            _transform.position = PositionCalc(_JD.JulianNumber());

        }


    }

    public void SetScale(float Scale)
    {
        // Only myDiam uses Scale; for example, a Scale of 30000 gives 1609.34. The object itself
        // is reset to unit scale whatever the value.
        myDiam = (Scale * 1609.34f) / 30000;
        transform.localScale = Vector3.one * 1f;
    }

    public void ShowAsteroidOrbit()
    {
        _JD = JulianDate.Instance;
        // number of line segments needed to describe orbit
        int orbitSegments = (int)(PeriodYear * 365.25 / 2);
        OrbitPoints = new Vector3[orbitSegments + 1];
        //the array for hiw it should look
        int[] orbitLines = new int[orbitSegments + 1];
        Color[] colors = new Color[orbitSegments + 1];
        // calculaate asetroid positoin
        for (int i = 0; i < orbitSegments; i++)
        {
            orbitLines[i] = i;
            colors[i] = Color.magenta;
            OrbitPoints[i] = PositionCalc(_JD.JulianNumber() + i * 2);
        }
        // The extra last point repeats the first, so the drawn line closes the loop.
        OrbitPoints[orbitSegments] = OrbitPoints[0];
        // draw line
        orbitLine = LineManager.Instance.CreatePoints(OrbitPoints, orbitLines, colors);
        // label game
        myLabel = LabelManager.Instance.Create();
        myLabel.name = gameObject.name + "Label";
        myLabel.GetComponent<TextLabel>().SetTarget(transform);
        myLabel.GetComponent<TextLabel>().SetName(gameObject.name);
        myLabel.GetComponent<TextLabel>().SetColor(Color.cyan);
        myLabel.GetComponent<TextLabel>().SetOffset(3f);
        myLabel.GetComponent<TextLabel>().SetDistance(0f);

        orbitAndTracked = true;
        StartCoroutine(AsteroidPropergation());
    }

    public void Clicked()
    {
        Debug.Log("Asteroid has been clicked");
        if (!orbitAndTracked)
        {
            ShowAsteroidOrbit();
            orbitAndTracked = true;

        }

    }

    // port 
    double keplerEqnSolver(double M, double e)
    {


        double E, dE;
        int i;
      
        // k converts radians to degrees, so that e times sin E stays in the same degree units as M
        // and E.
        double k = 180 / Math.PI;

        E = M + k * e * sin_deg(M);

        // Newton's method, starting from M + k·e·sin M and stopping when a step falls below
        // 0.00001 degrees or after 1000 tries. For M = 90 and e = 0.1, the start is about 95.73
        // and the first step about -0.03.
        for (i = 0; i < 1000; ++i)
        {
            dE = (M - (E - (k * e * sin_deg(E)))) / (1 - e * cos_deg(E));
            E = E + dE;
            if (Math.Abs(dE) < 0.00001)
                break;
        }
        return E;

    }


    double sin_deg(double degrees)
    {
        return Math.Sin((Math.PI / 180) * degrees);
    }
    double cos_deg(double degrees)
    {
        return Math.Cos((Math.PI / 180) * degrees);
    }


    public Vector3 PositionCalc(double JD)
    {
        // The mean anomaly grows by DailyMotion degrees per day from the epoch, taken as
        // EpochMJulDate plus 2400000; with DailyMotion 0.2 and 100 days elapsed, it rises by 20
        // degrees. The next line wraps the result, so 200 becomes -160. E and the other fields
        // below are scratch state shared across calls.
        E = MeanAnamoly + DailyMotion * (JD - (EpochMJulDate + 2400000));
        // put range in +-
        E = (E + 180) % 360 - 180;
        //solve kepler
        E = keplerEqnSolver(E, Ecc);
        // calculate 2D ellipse
        x_orbital = SemiMajor * (cos_deg(E) - Ecc);
        y_orbital = SemiMajor * (Math.Sqrt(1 - Ecc * Ecc)) * sin_deg(E);
        //
        cosDeg_ArgPeri = cos_deg(ArgPeri);
        sinDeg_ArgPeri = sin_deg(ArgPeri);
        cosDegLongAscNod = cos_deg(LongNode);
        sinDegLongAscNod = sin_deg(LongNode);
        cosDegInc = cos_deg(Inc);
        sinDegInc = sin_deg(Inc);
        //
        x_elip = ((cosDeg_ArgPeri * cosDegLongAscNod) - (sinDeg_ArgPeri * sinDegLongAscNod * cosDegInc)) * x_orbital + ((-sinDeg_ArgPeri * cosDegLongAscNod - cosDeg_ArgPeri * sinDegLongAscNod * cosDegInc) * y_orbital);
        y_elip = (cosDeg_ArgPeri * sinDegLongAscNod + sinDeg_ArgPeri * cosDegLongAscNod * cosDegInc) * x_orbital + (-sinDeg_ArgPeri * sinDegLongAscNod + cosDeg_ArgPeri * cosDegLongAscNod * cosDegInc) * y_orbital;
        z_elip = (sinDeg_ArgPeri * sinDegInc) * x_orbital + (cosDeg_ArgPeri * sinDegInc) * y_orbital;
        // The orbital z goes to Unity's y axis, which points up, and y goes to z. The returned
        // point is scaled by 100, while CurrentPos keeps the unscaled value.
        CurrentPos.x = (float)x_elip;
        CurrentPos.y = (float)z_elip;
        CurrentPos.z = (float)y_elip;
        return CurrentPos * 100;
    }
}
