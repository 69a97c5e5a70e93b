/*
 * Keeps a simulated UTC clock, SimTime, that other scripts read through the single Instance, and
 * converts it to Julian dates and Greenwich mean sidereal time. Each frame SimulatedTime either
 * copies the real UTC clock or rebuilds SimTime as real UTC plus accumulated year, month, day and
 * second offsets minus a pause lag. The scrollbar sets a per-frame step added to the second
 * offset, the button handlers switch between live, simulated and paused modes and label them in
 * LiveStatus, and the current time is written to this object's Text.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using Vectrosity;
using Proyecto26;
using RSG;





public class JulianDate : MonoBehaviour {

    // Use this for initialization
    private Text contentArea;
    private TimeSpan PassedTime;
    private DateTime oldTime;
    public Scrollbar bar;

    public Text LiveStatus;
    public Text timeMultiplier;
    private bool Simulated = false;
    private bool Paused = false;
    public GraphDrawing graphScr;
    public Text graphTime;



    /// <summary>
    /// Cached by JulianNumber; LiveGmst and ToLmst read it, so they follow SimTime only as of the
    /// latest JulianNumber call and see 0 before the first one.
    /// </summary>
    private double Julian;




    //Seconds added for simulation 
    private int Years = 0;
    private int Months = 0;
    private int Days = 0;
    /// <summary>
    /// Grows by Speed every unpaused simulated frame.
    /// </summary>
    private double Seconds = 0;

    private double Speed = 0;



    private static JulianDate _instance;
    /// <summary>
    /// Starts at real UTC when the component is created and stays frozen while paused.
    /// </summary>
    private DateTime SimTime = DateTime.UtcNow;

    public static JulianDate Instance { get { return _instance; } }


    void Awake()
    {

        if(_instance != null && _instance !=this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
        }

        contentArea = GetComponent<Text>();
        oldTime = SimTime;
        bar.onValueChanged.AddListener(delegate { ScrollChange(); } );





        Debug.Log("TimeZone");
        Debug.Log("graph drawing is being used here it should not at all!");
        Debug.Log("SimTime.ToString() Causes garbage every frame. needs fixing");

    }

    void TZ()
    {
        // Get TimeZone information.
        ReadOnlyCollection<TimeZoneInfo> tzCollection;
        tzCollection = TimeZoneInfo.GetSystemTimeZones();

        Debug.Log("The local system has the following {0} time zones " + tzCollection.Count);
        foreach (TimeZoneInfo tzInfo in tzCollection)
        {
            Debug.Log("time zone id : " + tzInfo.Id + " display name : " + tzInfo.DisplayName);
        }

        Debug.Log("This example of selected TimeZone class elements generates the following \noutput, which varies depending on the time zone in which it is run.\n");

        // Get TimeZone information.
        System.TimeZone tz = System.TimeZone.CurrentTimeZone;
        DateTime now = DateTime.Now;
        int now_year = now.Year;

        Debug.Log("Standard time name: " + tz.StandardName);
        Debug.Log("Daylight saving time name: " + tz.DaylightName);
        Debug.Log("Current date and time: " + now);
        Debug.Log("Daylight saving time? " + tz.IsDaylightSavingTime(now));


        // Get DateTime information.
        DateTime dt_utc = tz.ToUniversalTime(now);
        TimeSpan ts_offset = tz.GetUtcOffset(now);

        Debug.Log("Coordinated Universal Time: " + dt_utc);
        Debug.Log("UTC offset: " + ts_offset);


        // Get Daylight saving time information.
        System.Globalization.DaylightTime dtime = tz.GetDaylightChanges(now_year);

        Debug.Log("Daylight saving time for year: " + now_year);
        Debug.Log(dtime.Start + " to " + dtime.End + " delta: " + dtime.Delta);
    }




    // Update is called once per frame
    void Update () {

        SimulatedTime();

    }



    public double JulianNumber()
    {
        // Adding 2415018.5 to an OLE Automation date gives the Julian date, since OA day 0 begins
        // at Julian date 2415018.5.
        Julian = SimTime.ToOADate() + 2415018.5;
        return Julian;
    }

    public DateTime UTCtimeLive()
    {
        return DateTime.UtcNow;
    }

    public void UnixTime()
    {
    }


    public DateTime ToTime()
    {
        // Midnight of SimTime's date, built as January 1 plus day-of-year minus one; the result's
        // Kind is Unspecified.
        DateTime midnight = new DateTime(SimTime.Year, 1, 1);
        midnight = midnight.AddDays(SimTime.DayOfYear - 1);

        return midnight;


    }




    public double LiveGmst()
    {

        // t is the fraction of the day since 0h UT, shifted by half a day because Julian dates
        // begin at noon. Example: 2451545.25 gives t = 0.75 and j2k = -0.5 / 36525, Julian
        // centuries from J2000 to 0h UT of that day.
        double t = Julian + .5 - Math.Floor(Julian + .5);
        double j2k = (Julian - t - 2451545.0) / 36525;

        // Mean sidereal time at 0h UT in seconds as a polynomial in j2k; the day fraction is then
        // added at the sidereal rate of 86636.555366976 seconds per solar day and the sum wrapped
        // to one day.
        double gmst = 24110.54841 + j2k * (8640184.812866 + j2k * (.093104 - j2k * 6.2e-6));
        gmst = (gmst + 86636.555366976 * t) % 86400;
        
        // C# % keeps the dividend's sign, so a negative sum needs one day added; the result lies
        // in [0, 2π) radians.
        if (gmst < 0)
            gmst += 86400;

        return OrbitTools.Globals.TwoPi * (gmst / 86400);
    }

    /// <summary>
    /// Same computation as LiveGmst, but for the Julian date passed in rather than the cached one.
    /// </summary>
    public double ToGmst(double jd)
    {
        double t = jd + .5 - Math.Floor(jd + .5);
        double j2k = (jd - t - 2451545.0) / 36525;

        double gmst = 24110.54841 + j2k * (8640184.812866 + j2k * (.093104 - j2k * 6.2e-6));
        gmst = (gmst + 86636.555366976 * t) % 86400;

        if (gmst < 0)
            gmst += 86400;

        return OrbitTools.Globals.TwoPi * (gmst / 86400);
    }


    /// <summary>
    /// Adds a longitude in radians to the cached sidereal time and wraps by 2π.
    /// </summary>
    public double ToLmst(double lon)
    {
        return (LiveGmst() + lon) % OrbitTools.Globals.TwoPi;
    }

    public void SimulatedTime()
    {
        //Sets simulation to real time UTC minus any past simulated time

        if (Paused)
        {
            // SimTime stays frozen while PassedTime tracks how far the offset real clock has run
            // past its time of day; only TimeOfDay is kept, so it stays under 24 hours. Example:
            // frozen at 10:00 with the clock at 10:05 gives 00:05, and subtracting it on resume
            // picks SimTime up at 10:00.
            PassedTime = ((DateTime.UtcNow.AddYears(Years).AddMonths(Months).AddDays(Days).AddSeconds(Seconds) - SimTime.TimeOfDay)).TimeOfDay;
            return;
        }

        //Adds daily movement in sim seconds in seconds
        if (Simulated && !Paused)
        {

            // Speed is added once per frame, so a fixed scrollbar position advances time faster at
            // higher frame rates.
            Seconds = Seconds +Speed;

            // Offsets apply as years, months, days, then seconds; AddMonths clamps to the month's
            // last day, so the order can change the result near month ends.
            SimTime = DateTime.UtcNow.AddYears(Years).AddMonths(Months).AddDays(Days).AddSeconds(Seconds).Add(-PassedTime);



        }

        if (!Simulated)
            SimTime = DateTime.UtcNow;


        // The text is rebuilt only when the shown second changes, not every frame.
        if (SimTime.Second != oldTime.Second)

        {
            contentArea.text = SimTime.ToString("ddd, dd-MMM-yyyy HH:mm:ss");

            oldTime = SimTime;

        }


        if (graphTime.enabled) {

            graphTime.text = SimTime.ToString(" HH:mm \n :ss");

        }

    }

    public DateTime TimeNow()
    {
        return SimTime;
    }

    public void LivePressed()
    {
        Simulated = false;
        Paused = false;
        Seconds = 0;
        Days = 0;
        Months = 0;
        Years = 0;
        // Speed is not reset, so the scrollbar's step resumes once any handler sets simulated mode
        // again.
        PassedTime = TimeSpan.Zero;

        LiveStatus.text = "LIVE";
        LiveStatus.color = Color.green;
        timeMultiplier.text = string.Empty;

    }

    public void PausePressed()
    {
        // Both branches set simulated mode; pausing from live freezes SimTime at the current real
        // time.
        Paused = !Paused;
        if (Paused)
        {
            Simulated = true;
            LiveStatus.text = "PAUSE";
            LiveStatus.color = Color.red;
        }
        if (!Paused)
        {
            Simulated = true;
            LiveStatus.text = "SIMULATED";
            LiveStatus.color = Color.yellow;
        }

    }

        public void AddDay(int value)
    {
        Simulated = true;
        Days = Days + value;
        LiveStatus.text = "SIMULATED";
        LiveStatus.color = Color.yellow;

    }

    public void AddMonth(int value)
    {
        Simulated = true;
        Months = Months + value;
        LiveStatus.text = "SIMULATED";
        LiveStatus.color = Color.yellow;

    }


    public void AddYear(int value)
    {
        Simulated = true;
        Years = Years + value;
        LiveStatus.text = "SIMULATED";
        LiveStatus.color = Color.yellow;

    }

    private void ScrollChange()
    {

        // (v - 0.5)^8 is never negative, so Speed is 1e8 × (v - 0.5)^9 seconds per frame: zero at
        // the centre, signed by the side, steep near the ends. Example: v = 0.75 gives about 381,
        // v = 1 about 195,312.
        Speed = 1E8f * (bar.value - .5f) * Math.Abs(Math.Pow(bar.value - .5f, 8));

        // While paused the new speed is stored but the PAUSE status stays.
        if (!Paused)
        {
            Simulated = true;
            LiveStatus.text = "SIMULATED";
            LiveStatus.color = Color.yellow;
        }

    }

}
