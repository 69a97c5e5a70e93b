using System;
using System.Collections.Generic;
using System.Linq;
using OrbitTools;
using UnityEngine;
using UnityEngine.UI;

// *********************************************************************************
// Handle propagation and translation from TLE to Unity coordinates from orbit class
// *********************************************************************************
public class SatellitePropagator : MonoBehaviour       // Equivelant to the prefab header
{
    public SatData Jsondata;                // Class containing format and export data
    public ParticleSystem Icon;
    public string Name;
    public string Line1;
    public string Line2;
    public bool Favourite;
    public double FOV = 90;
    private GameObject Label;            
    public Toggle OverPassObj;
    public Color ColLegend;
    // Predefined fields
    public GameObject explodedViewObject;
    public SatMov sat;                      // Sat movement and name
    private Tle tle;                        // Sat tle data
    private OrbitUpdate orbUpdate;
    public Transform Planet;                   // Reference to the rotating planet
    private Transform PreviousPlanet;
    private Transform FuturePlanet;             // Reference the planet we've maneuvered to
    private Vector3d CrashPos;                  // The exact point at which the satellites orbit crashes into the planet
    private DateTime CrashTime = new DateTime(3000, 1, 1);  // First crash

    private Vector3d EciPosition;
    public bool isSelected;
    public bool targetingMode;
    public Vector3d Velocity;
    public Vector3 Position;

    [HideInInspector]
    public double Latitude;
    [HideInInspector]
    public double Longitude;    // Position variables
    [HideInInspector]
    public double Altitude;
    public DateTime AOS = DateTime.MinValue;
    public DateTime LOS = DateTime.MinValue;
    public Vector2 LatLong = Vector2.zero;
    public double SemiMajor, Ecc, Inc, RAAN, ArgPer, TrueAnm, MeanAnm;

    public bool Crashed;

    private Vector3[] GroundTracePoints; // Points for the ground trace display
    private DateTime[] TimePoints;       // Store the time of proagation for each time this satellite is calculated
    private GameObject orbitLine;
    private Vector3[] OrbitPoints;       // Points for the orbit around the earth

    private DateTime MaxTrackTime;       // Time keeping variables for updates
    private DateTime MinTrackTime;
    private DateTime SatTime;
    private TimeSpan SatPeriod;
    private int SatPeriodMin;

    private DateTime SatDeparture;
    private DateTime SatArrival;         // Transfer data
    private Vector3d DeparturePos;
    private Vector3d DepartureVel;
    private bool HasTransfer;
    private GameObject transferLine;                               // The transfer path about the Sun

    private double MU;                                             // Gravity partem

    private Quaternion Obl;                                        // Needed for orbit propagation in right plane
    private Transform _transform;                                  // Cached local sat transform
    private JulianDate _JD;                                        // Time
    private EciTime Satellite;                                     // Local res

    [HideInInspector]
    public bool IsInPass;
    public bool DisabledCalc;

    // Create a new TLE element store and object references to parent and SatMov, get JD, Populate TLE
    public void Initialize()
    {
        Jsondata = new SatData();           // Initialise class for formatting future export data    
        Jsondata.planet = Planet.GetComponent<PlanetPropagation>().PlanetNumber;
        _JD = JulianDate.Instance;          // Get ref to time
        _transform = GetComponent<Transform>();
        tle = new Tle(Name, Line1, Line2);      // Format TLE as Tle class
        sat = new SatMov(tle, string.Empty);    // Create SatMov and format to match this parent object
        orbUpdate = new OrbitUpdate();
        SatPeriod = sat.Orbit.OrbitPeriod;
        // The element window spans one full period centred on now, one point per minute; a 95.6
        // minute period gives 47, so 94 points from 47 minutes before to 47 after.
        SatPeriodMin = (int)SatPeriod.TotalMinutes / 2;
        MaxTrackTime = _JD.TimeNow().AddMinutes(SatPeriodMin);
        MinTrackTime = _JD.TimeNow().AddMinutes(-SatPeriodMin);
        Obl.eulerAngles = Vector3.right * 23.45f;

        // Both arrays must keep this length, because Propergate refills them by index over the
        // same count.
        TimePoints = new DateTime[SatPeriodMin * 2];       // Keep track of orbit times
        GroundTracePoints = new Vector3[TimePoints.Length];
        OrbitPoints = new Vector3[TimePoints.Length];
        Satellite = sat.PositionEci(_JD.TimeNow());

        // Orbit Crash Detection,
        OverPassObj = OverPassController.Instance.SatelliteAdd(this);
        OverPassObj.transform.GetChild(2).GetComponent<Text>().text = Name;

        DateTime tempTime = sat.Orbit.EpochTime;
        // Steps a day at a time from the element epoch, so the crash time found can lie up to a
        // day after the true re-entry.
        while (tempTime < _JD.TimeNow() && tempTime < CrashTime)    // Iterate days till find the satellites re-entry point, store in class
        {
            tempTime = tempTime.AddDays(1);
            EciPosition = sat.PositionEci(tempTime).Position;
            Velocity = sat.PositionEci(tempTime).Velocity;
            if (sat.PositionEci(tempTime).Reentered)
            {
                Debug.Log("Hit " + tempTime);
                CrashTime = tempTime;
                Crashed = true;
                Satellite = sat.PositionEci(tempTime);
                var mainModule = Icon.main;
                mainModule.startColor = Color.red;
                OverPassObj.interactable = false;
                break;      // Break early. Easy performance improvements possible
            }
        }

        // Set current sat position scaled
        Position.x = (float)EciPosition.x;
        // Unity is Y-up, so the propagator's y and z are swapped here and in every later
        // conversion.
        Position.y = (float)EciPosition.z;
        Position.z = (float)EciPosition.y;
        if (Crashed) { SubPoint(); }

        // Create point coordinates of orbit and ground trace, plus time recorded
        int[] indecies = new int[SatPeriodMin * 2];
        Color[] colours = new Color[SatPeriodMin * 2];
        for (int j = 0; j < SatPeriodMin * 2; j++)
        {
            TimePoints[j] = MinTrackTime.AddMinutes(j);
            EciPosition = sat.PositionEci(TimePoints[j]).Position;
            GroundTracePoints[j].x = (float)EciPosition.x;
            GroundTracePoints[j].y = (float)EciPosition.z;
            GroundTracePoints[j].z = (float)EciPosition.y;
            // Dividing by 20000 shrinks kilometres to scene units; the tilt then sets the track in
            // the planet's axial plane.
            OrbitPoints[j] = Obl * (GroundTracePoints[j] / 20000f); // Creates orbit track around the earth in the correct axial plane
            colours[j] = Color.green;
            indecies[j] = j;
        }

        GroundTrace.Instance.UpdateGroundTrace(GroundTracePoints, TimePoints, LatLong);
        // The second call passes empty arrays, so the ground trace is left cleared rather than
        // showing this satellite.
        GroundTrace.Instance.UpdateGroundTrace(new Vector3[0], new DateTime[0], Vector3.zero);

        // Create orbit line if sat hasn't crashed
        if (sat.PositionEci(tempTime).Reentered)
        { orbitLine = LineManager.Instance.CreatePoints(new Vector3[0], new int[0], new Color[0]); }        // If crashed make a place holder orbit
        else
        { orbitLine = LineManager.Instance.CreatePoints(OrbitPoints, indecies, colours); }                  // Otherwise generate the real orbit

        // Generate the satellites Icon point and label naming
        Label = LabelManager.Instance.Create();
        Label.GetComponent<TextLabel>().SetTarget(_transform);
        Label.GetComponent<TextLabel>().SetName(Name);
        Label.GetComponent<TextLabel>().SetColor(new Color(0, 1, 1));
        Label.GetComponent<TextLabel>().SetOffset(3);
        Label.GetComponent<TextLabel>().SetDistance(10);
        // Set up parameteres for data export
        Jsondata.name = Name;
        Jsondata.line1 = Line1;
        Jsondata.line2 = Line2;
        Jsondata.fov = FOV;
        Jsondata.favourite = Favourite;
    }

    // Take the new satellite data and update the existing data and orbit
    public void Modify(SatData data)
    {
        gameObject.name = data.name.TrimEnd();
        Name = data.name.TrimEnd();                   // Namne
        Line1 = data.line1;                           // Line 1 of TLE
        Line2 = data.line2;                           // Line 2 of TLE
        FOV = data.fov;
        // The old elements' crash is forgotten; UpdatePos then propagates the new ones and, if
        // they have not re-entered, shows the satellite as flying again.
        CrashTime = new DateTime(3000, 1, 1);
        Label.GetComponent<TextLabel>().SetName(Name);
        OverPassObj.transform.GetChild(2).GetComponent<Text>().text = Name;
        sat.Orbit.Tle.TleUpdate(Name, Line1, Line2);
        sat.Orbit.UpdateOrbit();

        SatPeriod = sat.Orbit.OrbitPeriod;                          // Grab new length of orbit
        // Integer division, so an odd number of minutes loses one; the point count is always even.
        SatPeriodMin = (int)SatPeriod.TotalMinutes / 2;
        MaxTrackTime = _JD.TimeNow().AddMinutes(SatPeriodMin);
        MinTrackTime = _JD.TimeNow().AddMinutes(-SatPeriodMin);

        int[] indecies = new int[SatPeriodMin * 2];
        Color[] colours = new Color[SatPeriodMin * 2];

        TimePoints = new DateTime[SatPeriodMin * 2];       // Keep track of orbit times
        GroundTracePoints = new Vector3[TimePoints.Length];
        OrbitPoints = new Vector3[TimePoints.Length];
        for (int j = 0; j < SatPeriodMin * 2; j++)          // Generate new points from new TLE
        {
            TimePoints[j] = MinTrackTime.AddMinutes(j);
            EciPosition = sat.PositionEci(TimePoints[j]).Position;
            GroundTracePoints[j].x = (float)EciPosition.x;
            GroundTracePoints[j].y = (float)EciPosition.z;
            GroundTracePoints[j].z = (float)EciPosition.y;
            OrbitPoints[j] = Obl * (GroundTracePoints[j] / 20000f);
            colours[j] = Color.green;
            indecies[j] = j;
        }

        // Using our current mesh instead of destroying and re-making
        Mesh mesh = orbitLine.GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        mesh.vertices = OrbitPoints;
        mesh.SetIndices(indecies, MeshTopology.LineStrip, 0, false);
        mesh.colors = colours;
        orbitLine.GetComponent<MeshFilter>().mesh = mesh;

        // Set up parameteres for data export
        Jsondata.name = Name;
        Jsondata.line1 = Line1;
        Jsondata.line2 = Line2;
        Jsondata.fov = FOV;

        OverPassController.Instance.ForceRefresh();
    }

    // Keep track of maneuver and transition between planets
    public void AssignTransfer(DateTime Ddate, DateTime Adate, Vector3d pos, Vector3d vel, Transform oldPlanet, Transform NewPlanet, List<Vector3> points)
    {
        SatDeparture = Ddate;
        SatArrival = Adate;
        DeparturePos = pos;
        DepartureVel = vel;
        PreviousPlanet = oldPlanet;
        FuturePlanet = NewPlanet;
        HasTransfer = true;
        Destroy(transferLine);
        transferLine = LineManager.Instance.CreatePoints(points.ToArray(), Enumerable.Range(0, points.Count).ToArray(), Enumerable.Repeat(Color.yellow, points.Count).ToArray());
    }

    // Update all position variables or stop updates based on satellites reentry state
    public void UpdatePos()
    {        
        SatTime = _JD.TimeNow();                            // Current universal time from our JulianDate class
        // Runs once when the crash time passes during playback, freezing the satellite at its
        // crash position.
        if (CrashTime < SatTime && !Crashed)
        {
            Crashed = true;
            Satellite = sat.PositionEci(CrashTime);
            Position.x = (float)Satellite.Position.x;
            Position.y = (float)Satellite.Position.z;
            Position.z = (float)Satellite.Position.y;
            _transform.position = Planet.position + Planet.rotation * Position / 20000f;
            var mainModule = Icon.main;
            mainModule.startColor = Color.red;     
            OverPassObj.interactable = false;
            orbitLine.SetActive(false);
            GroundTrace.Instance.UpdateGroundTrace(new Vector3[0], new DateTime[0], Position);
            
        }
        if (Crashed)
        { _transform.position = Planet.position + Planet.rotation * Position / 20000f; }
        // After the crash time the state from the crash is kept, so Reentered stays set and
        // propagation stops.
        if (CrashTime > SatTime)
        {
            Satellite = sat.PositionEci(SatTime);
        }

        if (!Satellite.Reentered)       // Update satellite position if it hasn't reentered the atmosphere
        { Propergate(); }

        // Icon colour, orbit line and pass toggle only change when the re-entry state flips, not
        // every frame.
        if (Crashed != Satellite.Reentered) // Only run if value has changed since last frame (more efficient that every frame)
        {
            Crashed = Satellite.Reentered;
            ParticleSystem.MainModule main = Icon.main;
            if (Crashed)
            {
                main.startColor = Color.red;
                orbitLine.SetActive(false);
                OverPassObj.interactable = false;
                GroundTrace.Instance.UpdateGroundTrace(new Vector3[0], new DateTime[0], Position);
            }
            else
            {
                main.startColor = Color.white;
                orbitLine.SetActive(true);
                OverPassObj.interactable = true;
            }
        }
        transform.GetChild(0).LookAt(Planet.transform, transform.GetChild(0).up);
    }

    // Update the position of satellites and handle transfer orbits when applicable
    private void Propergate()
    {
        Satellite = sat.PositionEci(SatTime);
        // Before departure the satellite stays on the old planet; after arrival it belongs to the
        // new one.
        if (SatArrival < SatTime && HasTransfer)
        {
            Planet = FuturePlanet;
        }
        if (HasTransfer && SatDeparture > SatTime)
        {
            Planet = PreviousPlanet;
        }

        if (HasTransfer && SatDeparture <= SatTime && SatArrival >= SatTime)
        {
            // During the transfer the state is propagated about the Sun, and kilometres are
            // divided by one astronomical unit, then scaled by 100.
            MU = 1.327124400180E+11;
            // Each frame propagates the departure state, which is in the planets' Unity axis order
            // (y up); the elements shown are taken in ecliptic order (z up).
            EciPosition = DeparturePos;
            Velocity = DepartureVel;
            OrbitUpdate.UVPropagate(ref EciPosition, ref Velocity, SatDeparture, SatTime);
            EciPosition = new Vector3d(EciPosition.x, EciPosition.z, EciPosition.y);
            Velocity = new Vector3d(Velocity.x, Velocity.z, Velocity.y);
            Position.x = (float)(EciPosition.x/1.495978707E+8);
            Position.y = (float)(EciPosition.z/1.495978707E+8);
            Position.z = (float)(EciPosition.y/1.495978707E+8);
            _transform.position = Position * 100f;

        }
        else               // Otherwise +update the satellite normally
        {
            orbitLine.transform.position = Planet.position;
            MU = 3.986005E+05;
            Position.x = (float)Satellite.Position.x;
            Position.y = (float)Satellite.Position.z;
            Position.z = (float)Satellite.Position.y;
            _transform.position = Planet.position + Obl * Position / 20000f;
            SubPoint();
            // The track is rebuilt only when time leaves the current window, and the new window is
            // centred on now.
            if (SatTime > MaxTrackTime || SatTime < MinTrackTime)
            {
                MinTrackTime = SatTime.AddMinutes(-SatPeriodMin);
                for (int j = 0; j < SatPeriodMin * 2; j++)
                {
                    TimePoints[j] = MinTrackTime.AddMinutes(j);
                    EciPosition = sat.PositionEci(TimePoints[j]).Position;
                    GroundTracePoints[j].x = (float)EciPosition.x;
                    GroundTracePoints[j].y = (float)EciPosition.z;
                    GroundTracePoints[j].z = (float)EciPosition.y;
                    OrbitPoints[j] = Obl * (GroundTracePoints[j] / 20000f);
                }

                // Update orbit
                orbitLine.GetComponent<MeshFilter>().mesh.vertices = OrbitPoints;
                MaxTrackTime = SatTime.AddMinutes(SatPeriodMin);
            }
            EciPosition = Satellite.Position;
            Velocity = Satellite.Velocity;
        }
    }

    // Find the position of the Eci object at a given time
    public Vector3d PosTime(DateTime time)
    {
        return sat.PositionEci(time).Position;
    }

    // Format orbital elements as a string
    public string Elements()
    {
        return (SemiMajor.ToString("f2") + "\n \n"
                + Inc.ToString("f4")+ "\n \n"
                + Ecc.ToString("f8") + "\n \n"
                + ArgPer.ToString("f4") + "\n \n"
                + RAAN.ToString("f2") + "\n \n"
                + TrueAnm.ToString("f2") + "\n \n"
                + SatPeriod.TotalMinutes.ToString("f2") + " mins");
    }

    public void Groundtrace()
    {
        // Elements and mu are refreshed from the latest state before the trace is drawn.
        SatUpdate();
        GroundTrace.Instance.UpdateGroundTrace(GroundTracePoints, TimePoints,LatLong);
    }

    /// <summary>
    /// Sub Point calculation (including height above planet)
    /// </summary>
    private void SubPoint()
    {
        const double Req = 6378.137;
        const double E2 = 0.0066943799901413165;

        double r = Math.Sqrt(Position.x * Position.x + Position.z * Position.z);
        Latitude = Math.Atan2(Position.y, r);
        double c, s;
        double C = 0d;

        // Iterates geodetic latitude on the ellipsoid and stops when a step changes it by less
        // than 1E-7 radians, or after 100 passes.
        for (int i = 0; i < 100; i++)
        {
            c = Latitude;
            s = Math.Sin(c);

            C = 1d / (Math.Sqrt(1 - E2 * (s * s)));
            Latitude = Math.Atan2(Position.y + Req * C * E2 * s, r);
            if (Math.Abs(Latitude - c) < 1E-7)
            {
                break;
            }
        }

        //Get longitude
        Longitude = Math.Atan2(Position.z, Position.x) - _JD.LiveGmst();

        if (Longitude < -Math.PI)
        { Longitude = Longitude + 2 * Math.PI; }
        if (Longitude > Math.PI)
        { Longitude = Longitude - 2 * Math.PI; }

        //Get altitude above ground (km)
        Altitude = (r / Math.Cos(Latitude)) - Req * C;

        Latitude = Latitude * (180.0 / Math.PI);
        Longitude = Longitude * (180.0 / Math.PI);
        LatLong.x = (float)Longitude;        // and asign to our mapping variables
        LatLong.y = (float)Latitude;
        return;
    }

    // Update orbital parameters based on current position and velocity
    private void SatUpdate()
    {     
        double unused;
        // The outputs not needed are all sent to unused; angles come back in radians and are
        // converted below.
        orbUpdate.rv2coe(EciPosition, Velocity, MU, out unused, out SemiMajor, out Ecc, out Inc, out RAAN, out ArgPer, out TrueAnm, out MeanAnm, out unused, out unused, out unused);
        Inc *= 180.0 / Math.PI;
        ArgPer *= 180.0 / Math.PI;
        RAAN *= 180.0 / Math.PI;
        TrueAnm *= 180.0 / Math.PI;                     // Convert from Radians
        MeanAnm *= 180.0 / Math.PI;
    }

    private void OnDestroy()
    {
        Destroy(orbitLine);
        Destroy(transferLine);
        if (Label != null) { LabelManager.Instance.Delete(Label); }
        if (OverPassObj != null) { Destroy(OverPassObj.gameObject);}
        OverPassController.Instance.SatelliteRemove(this);
        // Keeps the manager's list free of destroyed satellites; the parent must hold a
        // SatelliteManager.
        transform.parent.GetComponent<SatelliteManager>().Delete(gameObject);  // Call the satellite manager to remove this satellite from its list of objects
    }
}
