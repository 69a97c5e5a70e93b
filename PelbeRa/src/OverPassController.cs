/*
 * Finds when satellites can see ground stations on the same planet and shows those passes. Each
 * station/satellite pair is sampled once a minute across a window centred on the current simulated
 * time. A change in visibility is refined by bisection into an acquisition (AOS) or loss (LOS)
 * time, and each complete AOS–LOS pair becomes a point under the station's pass bar, while a
 * per-minute colour array feeds the graph. The current pair, the shared angle Theta and the
 * visibility flags live in fields, so CurrentSat and CurrentGS must be set before the per-minute
 * and geometry methods run. Update rebuilds everything after a refresh request and extends the
 * window in 12-hour segments as time moves.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
public class OverPassController : MonoBehaviour
{


    public OverPassInfo PassInfo;
    public GameObject GSHolder;
    public GameObject GsButton;
    public GameObject SatHolder;
    public GameObject SatButton;
    public GameObject OverPassHolder;
    public GameObject OverPassBar;
    public GameObject OverPassPoint;
    GameObject PassPointObj;

    public OverPassGraph TestGraph;



    JulianDate Julian;




    /// <summary>
    /// Registered stations and satellites; sweeps pair each station with each satellite that shares
    /// its planet.
    /// </summary>
    private List<GroundstationPropagator> GSComponent = new List<GroundstationPropagator>();
    private List<SatellitePropagator> SatComponent = new List<SatellitePropagator>();
    /// <summary>
    /// Sidereal angle of the point being converted; IsVisible sets it before each SurfacePosition
    /// or NormalPosition call, which read it instead of taking a parameter.
    /// </summary>
    double Theta;
    double CosTheta;
    double SinTheta;
    /// <summary>
    /// Scratch factors written by SurfacePosition; C scales the equatorial radius by latitude and S
    /// is C times (1 - eSquared) for the z axis.
    /// </summary>
    double C;
    double S;
    /// <summary>
    /// Equals 1 / (1 - eSquared) to the digits shown; NormalPosition scales z by it.
    /// </summary>
    const double flatnessFactor = 1.0067394967422765;
    const double radius = 6378.137;
    const double eSquared = 0.0066943799901413165;
    /// <summary>
    /// Results of the last IsVisible call: unit vector at the satellite's subpoint, station
    /// position, and station unit vector.
    /// </summary>
    Vector3d SatNormalPos;
    Vector3d SurfacePos;
    Vector3d NormalPos;
    /// <summary>
    /// Carried from one tick to the next so CalculatePasses can spot a change. It is reset at the
    /// start of each satellite and station sweep.
    /// </summary>
    bool isVisible = false;
    bool visibilityFlipped = false;

    /// <summary>
    /// The pair being processed; CalculatePasses, IsVisible and AssignPassColor read these, so
    /// callers set them first.
    /// </summary>
    public SatellitePropagator CurrentSat;
    public GroundstationPropagator CurrentGS;



    /// <summary>
    /// One colour per minute of a 48-hour window (2880 = 48 × 60), index i being minute i of the
    /// latest sweep. Alpha 0 marks a minute with no pass, and a later pair overwrites an earlier
    /// one at the same minute.
    /// </summary>
    Color[] Col = new Color[2880];
    Color[] LegendCol = new Color[8];



    /// <summary>
    /// Time seen by the previous Update, used to measure each frame's step.
    /// </summary>
    private DateTime oldTime;
    /// <summary>
    /// Window edges 12 hours either side of the time of the last PassCheck; once the current time
    /// crosses one, Update sweeps another 12-hour segment.
    /// </summary>
    private DateTime FutureTime;
    private DateTime PastTime;


    private DateTime PropergatedTime;


    /// <summary>
    /// Requests a full rebuild on the next Update whose time step is small enough.
    /// </summary>
    bool Refresh = false;

    /// <summary>
    /// Written by RefinePass and read by CalculatePasses right after each call.
    /// </summary>
    DateTime RefinedTime;

    #region Singleton
    static OverPassController _instance;

    public static OverPassController Instance
    {
        get
        {
            return _instance;
        }
    }
    #endregion

    CameraControl cam;

    /// <summary>
    /// Caches the clock and places both window edges 12 h around now before any PassCheck; it also
    /// needs a main camera carrying CameraControl.
    /// </summary>
    void Awake()
    {
        // A second instance destroys its own GameObject and leaves the first as Instance.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
        }

        Julian = JulianDate.Instance;
        PropergatedTime = Julian.TimeNow();
        oldTime = PropergatedTime;
        PastTime = PropergatedTime.AddHours(-12);
        FutureTime = PropergatedTime.AddHours(12);

        cam = Camera.main.GetComponent<CameraControl>();

        // Alpha 0 in every slot so the graph starts with no minutes marked.
        for (int i = 0; i<2880;i++)
        {
            Col[i].a = 0;
        }

        LegendCol[0] = Color.red;
        LegendCol[1] = new Color(1.0f,0.4f,0.0f);
        LegendCol[2] = Color.yellow;
        LegendCol[3] = Color.green;
        LegendCol[4] = Color.cyan;
        LegendCol[5] = Color.blue;
        LegendCol[6] = new Color(0.5f, 0.0f, 1.0f);
        LegendCol[7] = Color.magenta;

    }

    // Update is called once per frame
    void Update()
    {

        PropergatedTime = Julian.TimeNow();


        // A step over 0.3 h (18 min) counts as a jump: this frame only records the new time and
        // requests a rebuild, which runs on the first later frame with a smaller step. E.g. a 2 h
        // jump does no pass work now; the next 1 s step rebuilds.
        if (Math.Abs((PropergatedTime - oldTime).TotalHours) > 0.3) //cut of time needs to be taken into account when refreshing passes
        {
            oldTime = PropergatedTime;
            Refresh = true;
            return;
        }
        else if (Refresh)
        {

            // Clears every station's pass points before the full recompute so passes are not
            // duplicated.
            for (int GSCurrentIndex = 0; GSCurrentIndex < GSComponent.Count; GSCurrentIndex++)
            {
                foreach (Transform child in GSComponent[GSCurrentIndex].OverPassBar.transform)
                {
                    Destroy(child.gameObject);
                }
            }

            // 2880 one-minute samples starting 1440 minutes back: now − 24 h to now + 24 h − 1
            // min.
            PassCheck(PropergatedTime, 2880, -1440);
            TestGraph.UpdateFull(Col);
            Refresh = false;

        }
        // Time has moved back past PastTime. The argument is read before PassCheck resets
        // PastTime, so with old check time T0 the samples run from T0 − 36 h to T0 − 24 h, the 12
        // hours before the earlier window's start.
        if (PastTime > PropergatedTime)
        {
            PassCheck(PastTime.AddHours(-12), 720, -720);
            TestGraph.BackUpdateSegment(Col);
        }
        // Mirror case: from check time T0 the samples run from T0 + 24 h to T0 + 36 h. After
        // either PassCheck both edges sit 12 h around now again, so the other test fails this
        // frame.
        if (FutureTime < PropergatedTime)
        {
            PassCheck(FutureTime.AddHours(12), 720, 0);
            TestGraph.ForwardUpdateSegment(Col);
        }



        oldTime = PropergatedTime;
    }

    /// <summary>
    /// Sweeps each eligible pair over iterations minutes starting at time plus addition minutes,
    /// writing Col[0..iterations-1] and making a point for each complete pass. Both edges move to
    /// 12 h around the current time, not around time.
    /// </summary>
    void PassCheck(DateTime time, int iterations,int addition){

        PastTime = PropergatedTime.AddHours(-12);
        FutureTime = PropergatedTime.AddHours(12);
        // Only the slots this sweep writes are cleared; a 720-sample sweep leaves slots 720 and up
        // as they were.
        for (int i = 0; i < iterations; i++)
        {
            Col[i].a = 0;
        }
        for (int GSCurrentIndex = 0; GSCurrentIndex < GSComponent.Count; GSCurrentIndex++)
        {
            CurrentGS = GSComponent[GSCurrentIndex];

            for (int SatCurrentIndex = 0; SatCurrentIndex < SatComponent.Count; SatCurrentIndex++)
            {
                CurrentSat = SatComponent[SatCurrentIndex];

                if (CurrentSat.Jsondata.planet != CurrentGS.Jsondata.planet)
                    continue;

                // Satellites whose OverPassObj toggle is off, or that have crashed, get no passes.
                if (!(CurrentSat.OverPassObj.isOn)) continue;

                if (CurrentSat.Crashed) continue;

                // Each pair's sweep starts out of pass, so no edge of another pair carries over.
                isVisible = false;
                CurrentSat.IsInPass = false;

                for (int i = 0; i < iterations; i++)
                {
                    CalculatePasses(time.AddMinutes(addition + i), i);

                    // Both edges set means a pass just ended with a valid AOS; AssignPassColor
                    // turns it into a point and clears both.
                    if (CurrentSat.LOS != DateTime.MinValue && CurrentSat.AOS != DateTime.MinValue)
                    {
                        AssignPassColor();
                    }
                }

            }
        }
    }


    /// <summary>
    /// Samples visibility at time and records the edge when it flips. The exact AOS or LOS comes
    /// from RefinePass over the preceding minute, which stores its result in RefinedTime.
    /// </summary>
    public void CalculatePasses(DateTime time, int index)
    {

        // The previous result comes from the isVisible field, so one pair's samples must arrive in
        // time order, one minute apart.
        bool isLastTickVisible = isVisible;

        isVisible = IsVisible(time);

        visibilityFlipped = (isLastTickVisible != isVisible);

        // Still in a pass from earlier samples, so this minute is marked.
        if (CurrentSat.IsInPass)
        {
            Col[index] = CurrentSat.ColLegend;
        }
        if (visibilityFlipped)
        {

            // Rising edge; the previous sample was one minute earlier, so that minute brackets the
            // change. On a sweep's first sample the flag started false, so a satellite already
            // visible gives a bracket visible at both ends, AOS becomes MinValue and that pass
            // gets no point.
            if (isVisible)
            {

                RefinePass(time.AddMinutes(-1), time);
                CurrentSat.IsInPass = true;
                CurrentSat.AOS = RefinedTime;
                CurrentSat.LOS = DateTime.MinValue;

                Col[index] = CurrentSat.ColLegend;

            }
            else if (CurrentSat.IsInPass)
            {
                Col[index] = CurrentSat.ColLegend;
                RefinePass(time.AddMinutes(-1), time);

                CurrentSat.IsInPass = false;
                CurrentSat.LOS = RefinedTime;
            }

        }
    }
    /// <summary>
    /// Makes one point under the current station's bar carrying the pass's AOS, LOS and colour,
    /// then clears both times so the pass is not emitted twice.
    /// </summary>
    private void AssignPassColor()
    {
        PassPointObj = Instantiate(OverPassPoint, CurrentGS.OverPassBar.transform);
        PassPointObj.GetComponent<OverPassPoint>().AOS = CurrentSat.AOS;
        PassPointObj.GetComponent<OverPassPoint>().LOS = CurrentSat.LOS;
        PassPointObj.GetComponent<Image>().color = CurrentSat.ColLegend;

        CurrentSat.AOS = DateTime.MinValue;
        CurrentSat.LOS = DateTime.MinValue;
    }

    bool IsVisible(DateTime time)
    {
        // Adding 2415018.5 turns the OLE Automation date into a Julian date for the sidereal time.
        double gmst = Julian.ToGmst(time.ToOADate() + 2415018.5);

        Vector3d SatPos = CurrentSat.PosTime(time);

        // SubPoint returns latitude in x and longitude relative to gmst in y, in radians;
        // ThetaCalc adds gmst back so NormalPosition, which reads Theta, gets the right angle.
        Vector3d SatSub = SubPoint(SatPos, gmst);

        Theta = ThetaCalc(SatSub.y, gmst);

        SatNormalPos = NormalPosition(SatSub.x);


        // Theta is overwritten for the station before its position and unit vector are built.
        Theta = ThetaCalc(CurrentGS.Long * (Math.PI / 180), gmst);

        SurfacePos = SurfacePosition(CurrentGS.Lat * (Math.PI / 180));

        NormalPos = NormalPosition(CurrentGS.Lat * (Math.PI / 180));


        Vector3d SatDirection = (SatPos - SurfacePos).normalized;

        // The threshold simplifies to cos(FOV/2): the satellite must lie within half the station
        // FOV of its up vector. E.g. FOV 180 gives cos 90° = 0, anywhere above the station's
        // plane; FOV 160 needs at least 10° of elevation.
        bool StationSeesSat = Vector3d.Dot(NormalPos, SatDirection) > Math.Cos(Math.PI / 2 - (90 - (CurrentGS.FOV / 2)) * (Math.PI / 180));


        // The angle between the station-to-satellite direction and the unit vector at the subpoint
        // equals the station's angle off the satellite's downward axis; it must be under half the
        // satellite FOV.
        bool SatSeesStation = Vector3d.Dot(SatDirection, SatNormalPos) > Math.Cos(CurrentSat.FOV * (Math.PI / 180) / 2);



        return (StationSeesSat && SatSeesStation);
    }
    /// <summary>
    /// Bisection on a one-minute bracket until the interval is under 0.1 s, which takes about 10
    /// halvings. It needs exactly one visibility change inside the bracket; otherwise RefinedTime
    /// becomes MinValue and that edge is lost.
    /// </summary>
    void RefinePass(DateTime begin, DateTime end)
    {
        // Each level evaluates IsVisible at both ends and the middle, about 30 calls per edge, and
        // keeps the half whose ends differ; the answer is the final interval's midpoint.
        TimeSpan interval = end - begin;
        DateTime mid = begin.AddSeconds(interval.TotalSeconds / 2);

        if (Math.Abs(interval.TotalSeconds) < TimeSpan.FromSeconds(0.1).TotalSeconds)
        {
            RefinedTime = mid;
        }
        else
        {
            bool IsBeginVis = IsVisible(begin);
            bool IsEndVis = IsVisible(end);
            bool IsMidVis = IsVisible(mid);
            // Visible to hidden: a visible middle puts the change in the later half.
            if (IsBeginVis && !IsEndVis)
            {
                if (IsMidVis)
                {
                    RefinePass(mid, end);
                }
                else
                {
                    RefinePass(begin, mid);
                }
            }
            else if (!IsBeginVis && IsEndVis)
            {
                if (IsMidVis)
                {
                    RefinePass(begin, mid);
                }
                else
                {
                    RefinePass(mid, end);
                }
            }
            else
            {
                RefinedTime = DateTime.MinValue;
                print(IsBeginVis + " " + IsEndVis + " " + IsMidVis);
                print(CurrentSat.name + " Bounds did not contain exactly one root");
            }
        }
    }

    /// <summary>
    /// Returns (gmst + Long) wrapped into [0, 2π). C# % keeps the sign, hence the fix-up: gmst 0.2
    /// with Long −0.5 gives −0.3, then 5.98.
    /// </summary>
    double ThetaCalc(double Long,double gmst){
        gmst = (gmst + Long) % (Math.PI * 2);
        if (gmst < 0.0)
        {
            gmst += 2*Math.PI;
        }
        return gmst;
    }
    /// <summary>
    /// Point on the ellipsoid at latitude Lat and the shared Theta, in km. At Lat 0, C = 1, so the
    /// point lies radius km from the axis with z = 0.
    /// </summary>
    public Vector3d SurfacePosition(double Lat)
    {
        C = 1.0 / Math.Sqrt(1 - eSquared * (Math.Sin(Lat) * Math.Sin(Lat)));
        S = (1 - eSquared) * C;

        Vector3d vector;
        vector.x = (float)(radius * C * Math.Cos(Lat) * Math.Cos(Theta));
        vector.y = (float)(radius * C * Math.Cos(Lat) * Math.Sin(Theta));
        vector.z = (float)(radius * S * Math.Sin(Lat));

        return vector;
    }
    /// <summary>
    /// Unit vector from Lat and the shared Theta, with z scaled by flatnessFactor before
    /// normalising.
    /// </summary>
    public Vector3d NormalPosition(double Lat)
    {
        Vector3d vector;
        vector.x = (float)(Math.Cos(Lat) * Math.Cos(Theta));
        vector.y = (float)(Math.Cos(Lat) * Math.Sin(Theta));
        vector.z = (float)(flatnessFactor * Math.Sin(Lat));


        return Vector3d.Normalize(vector);
    }
    /// <summary>
    /// Latitude starts at the geocentric value and is refined by fixed-point iteration, stopping
    /// once it moves under 1e-7 rad or after 100 rounds. Longitude is atan2(y, x) minus gmst,
    /// shifted by 2π at most once toward [−π, π].
    /// </summary>
    public Vector3d SubPoint(Vector3d Pos,double gmst)
    {

        double x = Pos.x;
        double y = Pos.y;
        double z = Pos.z;

        double axisDistance = Math.Sqrt((x*x) + (y*y));
        double lat = Math.Atan2(z, axisDistance);

        double previousLat;
        double sin;
        double c = 0;
        for (int i = 0; i < 100; i++)
        {
            previousLat = lat;
            sin = Math.Sin(previousLat);
            c = 1 / Math.Sqrt(1 - eSquared * (sin * sin));
            lat = Math.Atan2(z + (radius * c * eSquared * sin), axisDistance);

            if (Math.Abs(lat - previousLat) < 1e-7)
            {
                break;
            }
        }

        double longi = (Math.Atan2(y, x) - gmst);

        if (longi < -Math.PI)
        {
            longi += 2 * Math.PI;
        }
        if (longi > Math.PI)
        {
            longi -= 2 * Math.PI;
        }
        Vector3d vector;
        vector.x = lat;
        vector.y = longi;
        vector.z = 0;
        return  vector;
    }

    /// <summary>
    /// Registers a satellite, builds its toggle (child 2 shows the name, child 0 focuses the
    /// camera), and sweeps only this satellite across ±24 h. Toggling requests a rebuild.
    /// </summary>
    public Toggle SatelliteAdd(SatellitePropagator satellite)
    {
        CurrentSat = satellite;
        PassInfo.AddSat(satellite.gameObject);

        GameObject TempSatButtonObj = Instantiate(SatButton, SatHolder.transform);

        TempSatButtonObj.transform.GetChild(2).GetComponent<Text>().text = satellite.name;
        TempSatButtonObj.GetComponent<Toggle>().onValueChanged.AddListener(delegate { Refresh = true; });

        TempSatButtonObj.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => cam.SetTarget(satellite.transform));

        ColorBlock cb = TempSatButtonObj.GetComponent<Toggle>().colors;

        // The index is the count before adding, so colours cycle every 8: the ninth satellite gets
        // red again.
        cb.normalColor = LegendCol[SatComponent.Count % 8];
        cb.highlightedColor = cb.normalColor;
        CurrentSat.ColLegend = cb.normalColor;

        SatComponent.Add(CurrentSat);
        TempSatButtonObj.GetComponent<Toggle>().colors = cb;


        // Col is not cleared first, so minutes from earlier sweeps stay marked.
        for (int GSCurrentIndex = 0; GSCurrentIndex < GSComponent.Count; GSCurrentIndex++)
        {
            CurrentGS = GSComponent[GSCurrentIndex];

            if (CurrentSat.Jsondata.planet != CurrentGS.Jsondata.planet)
                continue;

            // Only the new satellite is swept, against every station on the same planet, across
            // the full ±24h window; each sweep starts out of pass.
            isVisible = false;
            CurrentSat.IsInPass = false;
            for(int i = 0;i < 2880; i++)
            {
                CalculatePasses(PropergatedTime.AddMinutes(-1440 + i), i);

                if (CurrentSat.LOS != DateTime.MinValue && CurrentSat.AOS != DateTime.MinValue)
                {
                    AssignPassColor();
                }
            }
        }
        TestGraph.UpdateFull(Col);
        return TempSatButtonObj.GetComponent<Toggle>();
    }

    /// <summary>
    /// The pass bar is made before the sweep because AssignPassColor parents points to
    /// CurrentGS.OverPassBar.
    /// </summary>
    public GameObject GroundStationAdd(GroundstationPropagator station)
    {
        CurrentGS = station;
        PassInfo.AddGs(station.gameObject);
        GSComponent.Add(station);


        GameObject TempOverPassBarObj = Instantiate(OverPassBar, OverPassHolder.transform);
        CurrentGS.OverPassBar = TempOverPassBarObj;

        GameObject TempGsButtonObj = Instantiate(GsButton, GSHolder.transform);
        TempGsButtonObj.GetComponent<Button>().onClick.AddListener(() => cam.SetTarget(station.transform));

        for (int SatCurrentIndex = 0; SatCurrentIndex < SatComponent.Count; SatCurrentIndex++)
        {
            CurrentSat = SatComponent[SatCurrentIndex];

            if (CurrentSat.Jsondata.planet != CurrentGS.Jsondata.planet)
                continue;

            // Only the new station is swept against the existing satellites; each sweep starts out
            // of pass. This path does not check the OverPassObj toggle or the Crashed flag.
            isVisible = false;
            CurrentSat.IsInPass = false;
            for (int i = 0; i < 2880; i++)
            {
                CalculatePasses(PropergatedTime.AddMinutes(-1440d + i), i);

                if (CurrentSat.LOS != DateTime.MinValue && CurrentSat.AOS != DateTime.MinValue)
                {
                    AssignPassColor();
                }
            }
        }
        TestGraph.UpdateFull(Col);
        return TempGsButtonObj;
    }

    /// <summary>
    /// Only unregisters; passes for the remaining pairs are rebuilt by the next Update that runs a
    /// refresh.
    /// </summary>
    public void SatelliteRemove(SatellitePropagator satellite)
    {
        SatComponent.Remove(satellite);
        PassInfo.RemoveSat(satellite.gameObject);
        Refresh = true;
        
    }
    public void GroundStationRemove(GroundstationPropagator station)
    {
        GSComponent.Remove(station);
        PassInfo.RemoveGS(station.gameObject);
        Refresh = true;
    }

    /// <summary>
    /// Requests the same full rebuild as a toggle change.
    /// </summary>
    public void ForceRefresh()
    {
        Refresh = true;
    }
}
