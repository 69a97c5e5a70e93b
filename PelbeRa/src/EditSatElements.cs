/*
 * Edits the orbital elements of the satellite the main camera targets. Each time the panel is
 * enabled, the fields are filled from that satellite's TLE. Every field change re-runs Validate,
 * which colors bad fields and enables the add button only when all fields pass. A click then
 * parses the fields, rebuilds the second TLE line, passes it to the propagator, re-targets the
 * camera and hides the panel.
 */
using OrbitTools;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EditSatElements : MonoBehaviour {

    public InputField Name, SemiMajor, Ecc, Inc, RAAN, ArgP, TrueAnom;
    /// <summary>
    /// Parsed field values, shared by Validate, SaveValues and ConvertTLEAndModify.
    /// </summary>
    private double SmA, Eccentricity, Inclination, RightAsc, ArgPerigee, TrueA, FOV = 90d;
    public Text BStar;
    SatData data = new SatData();
    JulianDate JD;
    DateTime editTime;
    public InputField FovInput;

    public Button AddSat;
    private bool Failed;
    /// <summary>
    /// Marks two fields that are each in range but together give too low a perigee.
    /// </summary>
    private Color Orange = new Color(1f, 0.3f, 0);

    private Orbit orbit;
    private SatellitePropagator satProp;
    private CameraControl cam;

    public HudManager Manager;

    void Awake() {
        JD = JulianDate.Instance;

        SemiMajor.onValueChanged.AddListener(delegate {
            Validate();
        });
        Ecc.onValueChanged.AddListener(delegate {
            Validate();
        });
        Inc.onValueChanged.AddListener(delegate {
            Validate();
        });
        RAAN.onValueChanged.AddListener(delegate {
            Validate();
        });
        TrueAnom.onValueChanged.AddListener(delegate {
            Validate();
        });
        ArgP.onValueChanged.AddListener(delegate {
            Validate();
        });
        FovInput.onValueChanged.AddListener(delegate {
            Validate();
        });

        // Must be set here, because OnEnable reads cam.target.
        cam = Camera.main.gameObject.GetComponent<CameraControl>();
        AddSat.onClick.AddListener(delegate {
            SaveValues();
            gameObject.SetActive(false);
        });
    }

    private void OnEnable() {
        // Refills the form from whichever satellite is targeted each time the panel is shown.
        PrepareValues();
    }

    void PrepareValues() {
        satProp = cam.target.GetComponent<SatellitePropagator>();
        orbit = satProp.sat.Orbit;

        // Each assignment below fires that field's onValueChanged, so Validate runs once per field
        // while later fields may still hold the previous satellite's values. The last call sees
        // the complete set.
        Name.text = satProp.Name;
        SemiMajor.text = GetSemiMajorAxis(orbit.TleMeanMotion);
        Ecc.text = orbit.Tle.Eccentricity;
        Inc.text = orbit.Tle.Inclination;
        RAAN.text = orbit.Tle.RAAscendingNode;
        ArgP.text = orbit.Tle.ArgPerigee;
        // The result is in radians and is shown in degrees.
        TrueAnom.text = (TrueAnomalyFromMeanAnomaly(orbit.MeanAnomaly, orbit.Eccentricity) * 180 / Math.PI).ToString();
        FovInput.text = satProp.FOV.ToString();
    }

    private void SaveValues() {
        SatellitePropagator satProp = cam.target.GetComponent<SatellitePropagator>();

        // Renames the GameObject. The TLE name is taken from the trimmed field in
        // ConvertTLEAndModify.
        satProp.name = Name.text;
        SmA = double.Parse(SemiMajor.text);
        Eccentricity = double.Parse(Ecc.text);
        Inclination = double.Parse(Inc.text);
        RightAsc = double.Parse(RAAN.text);
        ArgPerigee = double.Parse(ArgP.text);
        TrueA = double.Parse(TrueAnom.text);
        FOV = double.Parse(FovInput.text);

        Manager.SetInfo(satProp.name, 0, string.Empty);

        ConvertTLEAndModify(satProp);
    }

    /// <summary>
    /// Converts true anomaly nu (radians) to mean anomaly in degrees within 0..360. It finds the
    /// eccentric anomaly with atan2, then applies Kepler's equation M = E - e·sin E. Example: nu =
    /// 90° and e = 0.1 give E ≈ 1.4706 rad, so M ≈ 78.56°.
    /// </summary>
    private double MeanAnomalyFromTrueAnomaly(double nu, double e) {

        double cos_nu = Math.Cos(nu);
        double den_cos = 1 + e * cos_nu;
        double sinEaNumerator = Math.Sqrt(1 - e * e) * Math.Sin(nu);
        double sinEa = sinEaNumerator / den_cos;
        double EA = Math.Atan2(sinEaNumerator, e + cos_nu);
        double meanAnomaly = EA - e * sinEa;
        meanAnomaly %= (2 * Math.PI);
        if (meanAnomaly < 0) {
            meanAnomaly += 2 * Math.PI;
        }

        return meanAnomaly * 180 / Math.PI;
    }

    /// <summary>
    /// Solves Kepler's equation M = E - e·sin E for E by Newton's method, taking at most 1000 steps
    /// and stopping once a step is below 1e-5. It then returns the true anomaly in radians within
    /// 0..2π. With e = 0 the first guess is already exact.
    /// </summary>
    private double TrueAnomalyFromMeanAnomaly(double M, double e) {

        double E = M + e * Math.Sin(M);
        double dE;

        for (int i = 0; i < 1000; ++i) {
            double eps = M - (E - e * Math.Sin(E));
            dE = eps / (1 - e * Math.Cos(E));
            E += dE;
            if (Math.Abs(dE) < 0.00001) {
                break;
            }
        }

        E %= (2 * Math.PI);
        if (E < 0) {
            E += 2 * Math.PI;
        }

        double cosHalfE = Math.Cos(E / 2);
        double sinHalfE = Math.Sin(E / 2);
        double trueAnomaly = 2 * Math.Atan2(Math.Sqrt(1 + e) * sinHalfE, Math.Sqrt(1 - e) * cosHalfE);

        return trueAnomaly;
    }

    public void ConvertTLEAndModify(SatellitePropagator satProp) {
        editTime = JD.TimeNow();

        // TrimEnd(null) removes trailing white space, and an empty result becomes "No Name".
        this.Name.text = this.Name.text.TrimEnd(null);
        if (Name.text.Length == 0) {
            this.Name.text = "No Name";
        }

        // Eccentricity is raised to at least 1e-6, and inclination is moved off exactly 0 and 180.
        // This keeps the written elements away from cases where the node or perigee is undefined.
        if (Eccentricity < 0.000001) {
            Eccentricity = 0.000001;
        }

        if (Inclination == 0) {
            Inclination = 0.0001;
        }

        if (Inclination == 180) {
            Inclination = 179.9999;
        }

        data.name = Name.text;
        data.line1 = satProp.Line1;
        data.line2 =
            satProp.Line2.Substring(0, 8)
            + string.Format("{0:000.0000}", Inclination) + " "
            + string.Format("{0:000.0000}", RightAsc) + " "
            + string.Format("{0:0000000}", Eccentricity * 10000000) + " "
            + string.Format("{0:000.0000}", ArgPerigee) + " "
            + string.Format("{0:000.0000}", MeanAnomalyFromTrueAnomaly(TrueA * Math.PI / 180, Eccentricity)) + " "
            + GetMeanMotion(SemiMajor.text) + "563537"
        ;
        data.fov = this.FOV;

        satProp.Modify(data);

        cam.SetTarget(satProp.transform);
    }

    /// <summary>
    /// Mean motion in revolutions per day from the semi-major axis: sqrt(398601.2 / (a³·4π²)) ×
    /// 86400. Example: a = 7000 gives about 14.82.
    /// </summary>
    string GetMeanMotion(string SmA) {
        double sma = double.Parse(SmA);
        double MeanMotion = Math.Sqrt(398601.2 / (Math.Pow(sma, 3) * 39.47841760435743)) * 86400;
        return MeanMotion.ToString("00.00000000");
    }

    /// <summary>
    /// Treats the input as revolutions per day and converts it to radians per second (×2π/1440/60).
    /// It then returns a = 398600.5^(1/3) / n^(2/3), e.g. 15 rev/day gives about 6946.
    /// </summary>
    string GetSemiMajorAxis(double MeanMotion) {
        double n = MeanMotion * Math.PI * 2 / 1440 / 60;
        double left = Math.Pow(n, 2.0 / 3.0);
        double right = Math.Pow(398600.5, 1.0 / 3.0);

        double SmA = right / left;
        return SmA.ToString();
    }

    private void Validate() {
        Failed = false;

        // A failed parse leaves 0. That fails the semi-major axis and FOV checks but passes for
        // eccentricity and all the angles.
        double.TryParse(SemiMajor.text, out SmA);
        double.TryParse(Ecc.text, out Eccentricity);
        double.TryParse(Inc.text, out Inclination);
        double.TryParse(RAAN.text, out RightAsc);
        double.TryParse(ArgP.text, out ArgPerigee);
        double.TryParse(TrueAnom.text, out TrueA);
        double.TryParse(FovInput.text, out FOV);

        // Each field is checked on its own, with bounds inclusive, and colored red or black.
        // Failed records any failure.
        if (SmA < 6578.137 || SmA > 100000) {
            Failed = true;
            SemiMajor.textComponent.color = Color.red;
        } else {
            SemiMajor.textComponent.color = Color.black;
        }

        if (Eccentricity < 0 || Eccentricity > 0.9999999) {
            Failed = true;
            Ecc.textComponent.color = Color.red;
        } else {
            Ecc.textComponent.color = Color.black;
        }

        if (Inclination < 0 || Inclination > 180) {
            Failed = true;
            Inc.textComponent.color = Color.red;
        } else {
            Inc.textComponent.color = Color.black;
        }

        if (RightAsc < 0 || RightAsc > 360) {
            Failed = true;
            RAAN.textComponent.color = Color.red;
        } else {
            RAAN.textComponent.color = Color.black;
        }

        if (ArgPerigee < 0 || ArgPerigee > 360) {
            Failed = true;
            ArgP.textComponent.color = Color.red;
        } else {
            ArgP.textComponent.color = Color.black;
        }

        if (TrueA < 0 || TrueA > 360) {
            Failed = true;
            TrueAnom.textComponent.color = Color.red;
        } else {
            TrueAnom.textComponent.color = Color.black;
        }

        if (FOV < 1 || FOV > 180) {
            Failed = true;
            FovInput.textComponent.color = Color.red;
        } else {
            FovInput.textComponent.color = Color.black;
        }

        // The perigee check runs only when every field is in range.
        if (Failed == false) {
            Compare();
        }

        if (Failed) {
            AddSat.interactable = false;
        } else {
            AddSat.interactable = true;
        }
    }

    void Compare() {
        // Perigee radius a(1 - e) must not fall below the same lower bound used for the semi-major
        // axis, e.g. a = 7000 with e = 0.1 gives 6300, and both fields turn orange.
        if (SmA * (1d - Eccentricity) < 6578.137) {
            SemiMajor.textComponent.color = Orange;
            Ecc.textComponent.color = Orange;
            Failed = true;
        } else {
            SemiMajor.textComponent.color = Color.black;
            Ecc.textComponent.color = Color.black;
        }
    }
}
