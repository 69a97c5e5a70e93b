/*
 * Builds a satellite from classical orbital elements typed by the user. Every field change runs
 * Validate, which parses all fields, colors out-of-range ones, and enables the Add button only
 * when every check passes. CreateTLE then encodes these values into synthetic TLE lines stamped
 * with the current time and hands them to SatMan.Populate. CreateTLE reuses the element values
 * stored by the last Validate, so validation must run before it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AddSatElements : MonoBehaviour
{
    public InputField Name, SemiMajor, Ecc, Inc, RAAN, ArgP, MeanAnom, FovInput;
    double SmA, Eccentricity, Inclination, RightAsc, ArgPerigee, MeanA;
    public Text BStar;
    JulianDate JD;
    DateTime T;

    public SatelliteManager SatMan;
    public Button AddSat;

    bool Failed;
    Color Orange = new Color(1, 0.3f, 0);
    double FOV = 90f;

    SatData data = new SatData();

	void Start ()
    {
        JD = JulianDate.Instance;

        SemiMajor.text = "7000";
        Ecc.text = "0.0";
        Inc.text = "0.0";
        RAAN.text = "0.0";
        MeanAnom.text = "0.0";
        ArgP.text = "0.0";
        FovInput.text = "90.0";

        SemiMajor.onValueChanged.AddListener(delegate { Validate(); });
        Ecc.onValueChanged.AddListener(delegate { Validate(); });
        Inc.onValueChanged.AddListener(delegate { Validate(); });
        RAAN.onValueChanged.AddListener(delegate { Validate(); });
        MeanAnom.onValueChanged.AddListener(delegate { Validate(); });
        ArgP.onValueChanged.AddListener(delegate { Validate(); });
        FovInput.onValueChanged.AddListener(delegate { Validate(); });
        // Clicking Add hides the panel; OnEnable resets the fields when the panel is shown again.
        AddSat.onClick.AddListener(delegate { gameObject.SetActive(false); });
    }
    
    /// <summary>
    /// On first activation this runs before Start has added the listeners. On later activations,
    /// the reset text goes through the onValueChanged listeners into Validate.
    /// </summary>
    void OnEnable()
    {
        SemiMajor.text = "7000";
        Ecc.text = "0.0";
        Inc.text = "0.0";
        RAAN.text = "0.0";
        MeanAnom.text = "0.0";
        ArgP.text = "0.0";
        FovInput.text = "90.0";
    }

    double MeanMotionToSemiMajorAxis(double meanMotion)
    {
        double nsquared = Math.Pow((meanMotion * (720.0 / Math.PI)) / 86400.0, 2);
        return Math.Pow(398600.5 / nsquared / (2 * Math.PI * 2 * Math.PI), (1.0 / 3.0));
    }

    /// <summary>
    /// Applies Kepler's third law to get revolutions per day. For 7000: 7000^3 times 4π^2 is about
    /// 1.354e13, the root of 398601.2 over that is about 1.716e-4 per second, and times 86400 that
    /// gives about 14.82.
    /// </summary>
    string SmaToMeanMotion(string value)
    {
        double sma = double.Parse(value);

        double meanMotion = Math.Sqrt(398601.2 / (Math.Pow(sma, 3) * (2 * Math.PI * 2 * Math.PI))) * 86400f;

        return meanMotion.ToString("00.00000000");
    }
    double getMeanAnomaly(double circulationTime, double time)
    {
        return (2 * Math.PI) / circulationTime * time;
    }

    /// <summary>
    /// Converts true anomaly nu to mean anomaly through the eccentric anomaly, using atan2 to keep
    /// the quadrant. With ecc 0 it returns nu wrapped to (-π, π]. C# % keeps the sign, so a
    /// negative angle gives a negative result.
    /// </summary>
    double MeanAnomaly(double nu, double ecc)
    {
        double ratio = 1 + ecc * Math.Cos(nu);
        double rootStuff = Math.Sqrt(1 - ecc * ecc) * Math.Sin(nu);
        double sinEccentricAnomaly = rootStuff / ratio;
        double eccentricAnomaly = Math.Atan2(rootStuff, ecc + Math.Cos(nu));
        return (eccentricAnomaly - ecc * sinEccentricAnomaly) % (2 * Math.PI);
    }


    public void CreateTLE(GameObject explodedModelPrefab)
    {
        T = JD.TimeNow();

        Name.text = Name.text.TrimEnd();

        if (Name.text.Length == 0) // if name empty, custom name 
        { Name.text = "No Name"; }

        // Zero eccentricity and inclinations of exactly 0 or 180 are nudged just off those values.
        // The nudged values remain stored until the next Validate.
        if (Eccentricity < 0.000001)
        { Eccentricity = 0.000001; }

        if(Inclination == 0f)
        { Inclination = 0.0001; }

        if(Inclination == 180f)
        { Inclination = 179.9999; }

        data.name = Name.text;
        // The epoch is the two-digit year plus the day of year, with the time of day as its
        // fraction; for example, noon on day 45 gives '045.50000000'. The rest of the line is
        // fixed text.
        data.line1 = "1 00000U 98067A   " + T.ToString("yy") + (T.DayOfYear + T.TimeOfDay.TotalDays).ToString("000.00000000") + " -.00002182  000000-0 -11606-4 0  00000";
        // Eccentricity is written as seven digits with an implied decimal point, so 0.0012 becomes
        // '0012000'. Mean motion is derived from the semi-major axis text and followed by a fixed
        // digit string.
        data.line2 = "2 00000 " + String.Format("{0:000.0000}", Inclination) + " " + String.Format("{0:000.0000}", RightAsc) + " " + String.Format("{0:0000000}", Eccentricity * 10000000) + " " + String.Format("{0:000.0000}", ArgPerigee) + " " + String.Format("{0:000.0000}", MeanA) + " " + SmaToMeanMotion(SemiMajor.text) + "563537";
        data.fov = FOV;
        data.planet = 3;

        print(data.name);
        print(data.line1);
        print(data.line2);

        SatMan.Populate(data, explodedModelPrefab);
    }

    /// <summary>
    /// A failed TryParse leaves 0, so an empty semi-major axis or FOV fails its range check, while
    /// empty angles and an empty eccentricity pass.
    /// </summary>
    void Validate()
    {
        Failed = false;

        double.TryParse(SemiMajor.text, out SmA);
        double.TryParse(Ecc.text, out Eccentricity);
        double.TryParse(Inc.text, out Inclination);
        double.TryParse(RAAN.text, out RightAsc);
        double.TryParse(ArgP.text, out ArgPerigee);
        double.TryParse(MeanAnom.text, out MeanA);
        double.TryParse(FovInput.text, out FOV);
        
        if(SmA >= 6578.137 && SmA <= 100000)
        { SemiMajor.textComponent.color = Color.black; }
        else
        { Failed = true; SemiMajor.textComponent.color = Color.red; }
        
        if(Eccentricity >= 0 && Eccentricity <= 0.9999999)
        { Ecc.textComponent.color = Color.black; }
        else
        { Failed = true; Ecc.textComponent.color = Color.red; }
        
        if(Inclination >= 0 && Inclination <= 180f)
        { Inc.textComponent.color = Color.black; }
        else
        { Failed = true; Inc.textComponent.color = Color.red; }
        
        if(RightAsc >= 0 && RightAsc <= 360f)
        { RAAN.textComponent.color = Color.black; }
        else
        { Failed = true; RAAN.textComponent.color = Color.red; }
        
        if(ArgPerigee >= 0 && ArgPerigee <= 360f)
        { ArgP.textComponent.color = Color.black; }
        else
        { Failed = true; ArgP.textComponent.color = Color.red; }
        
        if(MeanA >= 0 && MeanA <= 360f)
        { MeanAnom.textComponent.color = Color.black; }
        else
        { Failed = true; MeanAnom.textComponent.color = Color.red; }

        if (FOV >= 1 && FOV <= 179)
        { FovInput.textComponent.color = Color.black; }
        else
        { Failed = true; FovInput.textComponent.color = Color.red; }

        if(!Failed)
        { Compare(); }

        if (Failed)
        { AddSat.interactable = false; }
        else
        { AddSat.interactable = true; }
    }

    /// <summary>
    /// Flags an orbit whose closest approach a(1-e) falls below 6578.137. For example, a = 7000
    /// with e = 0.1 gives 6300, so both fields turn orange and Add stays disabled.
    /// </summary>
    void Compare()
    {
        if ((SmA * (1 - Eccentricity)) < 6578.137)
        {
            SemiMajor.textComponent.color = Orange;
            Ecc.textComponent.color = Orange;
            Failed = true;
        }
        else
        {
            SemiMajor.textComponent.color = Color.black;
            Ecc.textComponent.color = Color.black;
            return;
        }
    }
}
