using System;
using System.Collections;
using System.Collections.Generic;
using OrbitTools;
using Proyecto26;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Searches departure and arrival windows for planet-to-planet transfers, lists each option as a
/// button, and draws and applies the chosen path to the satellite.
/// </summary>
public class Hohmann : MonoBehaviour
{
    public GameObject Sat;
    public GameObject CurrentPlanet;
    public GameObject TargetPlanet;
    public GameObject ContentHolder;
    public GameObject Button;
    private DateTime[] TimeConstraint;
    private const double TOL = 0.000001d;
    
    public int Months = 1;
    
    private PlanetPropagation CProp;
    private PlanetPropagation TProp;

    private PlanetPropagation currentPlanetStart;
    private PlanetPropagation targetPlanetEnd;
    private double deltaVStart;
    private double deltaVEnd;

    private List<Vector3> linePoints = new List<Vector3>();
    
    private DateTime departure;
    private DateTime arrival;

    private Vector3d SetVelocity;
    private Vector3d SetPosition;

    private bool Working;

    // Use this for initialization
    void Start()
    {
        // The four entries are earliest departure, latest departure, earliest arrival and latest
        // arrival. For example, departures run up to 24 months from now, and arrivals run from 2
        // months to 20 years out.
        TimeConstraint = new[]
        {
            JulianDate.Instance.TimeNow(), JulianDate.Instance.TimeNow().AddMonths(24), JulianDate.Instance.TimeNow().AddMonths(2),
            JulianDate.Instance.TimeNow().AddYears(20)
        };
        CProp = CurrentPlanet.GetComponent<PlanetPropagation>();
        TProp = TargetPlanet.GetComponent<PlanetPropagation>();
    }

    public void CalcTransfer()
    {
        // This guard stops a second search from starting while the coroutine is still filling the
        // list.
        if (!Working)
        {
            // The satellite that receives the transfer is whatever the main camera is following
            // when the search starts.
            Sat = Camera.main.GetComponent<CameraControl>().target.gameObject;
            StartCoroutine(CalculateInterPlanataryTransfer());
        }
    }


    IEnumerator CalculateInterPlanataryTransfer()
    {    
        // Working stays true until the last window has been listed, so CalcTransfer ignores clicks
        // during that time.
        Working = true;
        // Old option buttons are removed one every 0.04 s before the new list is built.
        foreach (NewTransferButton child in ContentHolder.GetComponentsInChildren<NewTransferButton>())
        {
            Destroy(child.gameObject);
            yield return new WaitForSeconds(0.04f);
        }   

        // Multiplying by 1.495978707e+08 converts astronomical units to km. For example, 1.52 AU
        // becomes about 2.27e8 km.
        var minSemiMajorAxis = Math.Min(CProp.a, TProp.a) * 1.495978707e+08;//in km

        var maxSemiMajorAxis = Math.Max(CProp.a, TProp.a) * 1.495978707e+08;//in km

        // This is Kepler's third law with the Sun's mu in km^3/s^2. For a = 1 AU it gives about
        // 3.156e7 s, roughly one year.
        var periodMin = 2 * Math.PI * Math.Sqrt(Math.Pow(minSemiMajorAxis, 3) / 1.32712440018E11d);//in seconds
        var periodMax = 2 * Math.PI * Math.Sqrt(Math.Pow(maxSemiMajorAxis, 3) / 1.32712440018E11d);//in seconds

        // Each departure window is a tenth of the inner planet's period, about 36.5 days for 1 AU,
        // and one button is made per window.
        for (var start = TimeConstraint[0]; start < TimeConstraint[1]; start = start.AddSeconds(periodMin / 10))
        {
            // The coroutine waits between windows so each minimisation runs in its own frame
            // instead of freezing the UI.
            yield return new WaitForSeconds(0.04f);
            // All four bounds are OADate days. The latest arrival is capped at one outer-planet
            // period after the window opens.
            CalculateTransferToPlanet(start.ToOADate(),//earliest deperature
                Math.Min(start.AddSeconds(periodMin / 10).ToOADate(), TimeConstraint[1].ToOADate()),//latest deperature
                Math.Max(TimeConstraint[2].ToOADate(), start.ToOADate()),  //earliest arrival
                Math.Min(start.AddSeconds(periodMax).ToOADate(), TimeConstraint[3].ToOADate()));//latest arrival
            // The button reads the fields that CalculateTransferToPlanet has just set, so it must
            // be created after that call.
            var transfer = Instantiate(Button);
            transfer.transform.SetParent(ContentHolder.transform);
            var transferButton = transfer.GetComponent<NewTransferButton>();

            transferButton.script = GetComponent<Hohmann>();
            transferButton.Depart = departure;
            transferButton.Arrive = arrival;
            transferButton.Departure.text = departure.ToString();
            transferButton.Arrival.text = arrival.ToString();
            transferButton.StartDeltaV.text = deltaVStart.ToString("f2");
            transferButton.EndDeltaV.text = deltaVEnd.ToString("f2");
            // This is the departure-planet position in km as left by the final Propagate in
            // CalculateTransferToPlanet.
            transferButton.Pos = currentPlanetStart.P;
            transferButton.Vel = SetVelocity;
        }
        Working = false;
    }

    // Closing the window stops the search, so a later click may start a new one.
    void OnDisable() { Working = false; }

    /// <summary>
    /// Builds the transfer line by interpolating between the positions of the origin and destination planets from departure to arrival.
    /// </summary>
    /// <param name="Dep">Departure time of the spacecraft from the origin planet.</param>
    /// <param name="Ari">Arrival time of the spacecraft at destination planet.</param>
    /// <param name="Pos1">Position of origin planet.</param>
    /// <param name="Pos2">Position of final planet.</param>
    public void DrawSpiral(DateTime Dep, DateTime Ari, Vector3d Pos1, Vector3d Pos2)
    {
        linePoints.Clear();
        // totalTime is in days. Each point's fraction along the line is its elapsed days divided
        // by this value.
        var totalTime = Ari.ToOADate() - Dep.ToOADate();

        // Points are spaced 15 days apart and the arrival instant itself is not included.
        for (var ti = Dep; ti < Ari; ti = ti.AddDays(15))
        {
            // Adding 2415018.5 converts an OADate to a Julian date. For example, OADate 0 (30 Dec
            // 1899) becomes JD 2415018.5.
            currentPlanetStart.Propagate(ti.ToOADate() + 2415018.5);
            targetPlanetEnd.Propagate(ti.ToOADate() + 2415018.5);

            var deltaTime = ti.ToOADate() - Dep.ToOADate();

            // The line runs straight from the departure planet to the arrival planet with no
            // Keplerian arc.
            var interpPosition = Vector3d.Lerp(currentPlanetStart.P, targetPlanetEnd.P, deltaTime / totalTime);            
            linePoints.Add(new Vector3((float) interpPosition.x, (float) interpPosition.y, (float) interpPosition.z) * 100);
        }
        Debug.Log(Dep + " " + Ari);
        departure = Dep;
        arrival = Ari;
    }

    /// <summary>
    /// Samples the coasting orbit from Pos and Vel every 6 hours, and stores the start state and
    /// dates for TransferSet.
    /// </summary>
    public void DrawOrbit(DateTime Dep, DateTime Ari, Vector3d Pos, Vector3d Vel)
    {
        linePoints.Clear();
        var spacecraftPosition = new Vector3d();
        var spacecraftVelocity = new Vector3d();

        for (var ti = Dep; ti < Ari; ti = ti.AddHours(6))
        {
            // Every sample restarts from the initial state, so propagation error does not build up
            // from step to step.
            spacecraftPosition = Pos;
            spacecraftVelocity = Vel;
            OrbitUpdate.UVPropagate(ref spacecraftPosition, ref spacecraftVelocity, Dep, ti);
            // Dividing by the AU constant turns km back into AU, and the factor of 100 sets the
            // scene scale.
            linePoints.Add(new Vector3((float) (spacecraftPosition.x / 1.495978707e+08), (float) (spacecraftPosition.y / 1.495978707e+08), (float) (spacecraftPosition.z / 1.495978707e+08)) * 100);
        }
        SetPosition = Pos;
        SetVelocity = Vel;
        departure = Dep;
        arrival = Ari; 
    }

    public void TransferSet()
    {
        // The satellite gets the state and line from the most recent DrawOrbit or DrawSpiral call.
        Sat.GetComponent<SatellitePropagator>().AssignTransfer(departure, arrival, SetPosition, SetVelocity, CurrentPlanet.transform,
            TargetPlanet.transform,linePoints);
    }


    /// <summary>
    /// NOTE: In this implementation of Algorithm 79, it is assumed that the planetary ephemeris
    /// objects exist (i.e. the origin and the target planet will both exist as objects).
    /// 
    /// Calculates a reasonable transfer time between the earliest deprature given, and the latest arrival.
    /// 
    /// Then calculates an appropriate transfer sequence to perform a Lambert transfer between the two planets.
    /// </summary>
    /// <param name="earliestDeparture"></param>
    /// <param name="latestDeparture"></param>
    /// <param name="earliestArrival"></param>
    /// <param name="latestArrival"></param>
    private void CalculateTransferToPlanet(double earliestDeparture, double latestDeparture, double earliestArrival , double latestArrival)
    {
        double t0, t1, t2, tf, bestArrivalDeltaV, deltaVa1, deltaVa2, deltaVa;
        var loopU = false;
        var loopX = false;
        var firstIteration = true;
        var mu = 132712440018d;

        // t0 is the departure date and t2 the arrival date, both in OADate days, and each is taken
        // from its minimiser's bounds.
        var t0Regime = new Minimiser(TOL, earliestDeparture, latestDeparture, out t0);
        var t2Regime = new Minimiser(TOL, earliestArrival, latestArrival, out t2);

        // This assigns a reference, not a copy, so later Propagate calls and the P scaling change
        // CProp and TProp themselves.
        currentPlanetStart = CProp;
        currentPlanetStart.Propagate(t0 + 2415018.5);
        // P is scaled only after Propagate, so the scaling must follow every Propagate call or
        // positions stay in AU.
        currentPlanetStart.P *= 1.495978707e+08; // convert to km
        targetPlanetEnd = TProp;
        targetPlanetEnd.Propagate(t2 + 2415018.5);
        targetPlanetEnd.P *= 1.495978707e+08; // convert to km

        // The cost is the summed delta-v of the cheaper short-way or long-way Lambert solution.
        // Transfer time is converted from days to seconds.
        bestArrivalDeltaV = LambertSolveC3(currentPlanetStart.P, targetPlanetEnd.P, currentPlanetStart.V, targetPlanetEnd.V,
            (t2 - t0) * 86400, mu, out firstIteration);
        t2Regime.CompleteSetup(bestArrivalDeltaV);
        // This inner search finds the cheapest arrival date for the starting departure date.
        do
        {
            t2Regime.UpdateU(TOL, t2, bestArrivalDeltaV, out tf);
            targetPlanetEnd.Propagate(tf + 2415018.5);
            targetPlanetEnd.P *= 1.495978707e+08;
            deltaVa2 = LambertSolveC3(currentPlanetStart.P, targetPlanetEnd.P, currentPlanetStart.V,
                targetPlanetEnd.V, (tf - t0) * 86400, mu, out firstIteration);
            t2Regime.UpdateXAndFx(TOL, tf, ref t2, deltaVa2, ref bestArrivalDeltaV);
            t2Regime.CheckCriterion(out loopU, t2);
        } while (loopU != true);

        deltaVa1 = bestArrivalDeltaV;
        t2Regime = null;
        // The arrival that goes with the best departure so far, t0.
        var t2Best = t2;

        t0Regime.CompleteSetup(deltaVa1);
        // The outer search moves the departure date. For each trial departure the arrival date is
        // searched again from its full bounds.
        do
        {
            t0Regime.UpdateU(TOL, t0, deltaVa1, out t1);
            var t2Bounds = new Minimiser(TOL, earliestArrival, latestArrival, out t2);
            currentPlanetStart.Propagate(t1 + 2415018.5);
            currentPlanetStart.P *= 1.495978707e+08;
            targetPlanetEnd.Propagate(t2 + 2415018.5);
            targetPlanetEnd.P *= 1.495978707e+08;
            bestArrivalDeltaV = LambertSolveC3(currentPlanetStart.P, targetPlanetEnd.P, currentPlanetStart.V,
                targetPlanetEnd.V, (t2 - t1) * 86400, mu, out firstIteration);
            t2Bounds.CompleteSetup(bestArrivalDeltaV);
            do
            {
                t2Bounds.UpdateU(TOL, t2, bestArrivalDeltaV, out tf);
                targetPlanetEnd.Propagate(tf + 2415018.5);
                targetPlanetEnd.P *= 1.495978707e+08;
                deltaVa2 = LambertSolveC3(currentPlanetStart.P, targetPlanetEnd.P, currentPlanetStart.V,
                    targetPlanetEnd.V, (tf - t1) * 86400, mu, out firstIteration);
                t2Bounds.UpdateXAndFx(TOL, tf, ref t2, deltaVa2, ref bestArrivalDeltaV);
                t2Bounds.CheckCriterion(out loopU, t2);
            } while (loopU != true);

            deltaVa = bestArrivalDeltaV;
            t2Bounds = null;
            // UpdateXAndFx takes t1 as the new t0 when it is cheaper.
            if (deltaVa < deltaVa1) t2Best = t2;
            t0Regime.UpdateXAndFx(TOL, t1, ref t0, deltaVa, ref deltaVa1);
            t0Regime.CheckCriterion(out loopX, t0);
        } while (loopX != true);

        t0Regime = null;
        t2 = t2Best;

        //final calculations
        var a0 = currentPlanetStart.a * 1.495978707e+08;
        var af = targetPlanetEnd.a * 1.495978707e+08;
        var sigmaptbe = 0.18d;
        var dotadotMt = sigmaptbe / 3.1e+06;
        var dotadotMt1 = (1 / dotadotMt) * (Math.Sqrt(1.32712440018E11/ a0) - Math.Sqrt(1.32712440018E11/af));
        var ti = dotadotMt * dotadotMt1;
        var realt0 = t0 + 2415018.5;

        // Both planets are re-propagated at the chosen dates, because the searches left them at
        // their last trial dates.
        currentPlanetStart.Propagate(t0 + 2415018.5);
        currentPlanetStart.P *= 1.495978707e+08;
        targetPlanetEnd.Propagate(t2 + 2415018.5);
        targetPlanetEnd.P *= 1.495978707e+08;

        // This call sets firstIteration, which tells LambertSolve whether to use the short-way or
        // long-way solution for the final velocities.
        LambertSolveC3(currentPlanetStart.P, targetPlanetEnd.P, currentPlanetStart.V, targetPlanetEnd.V,
            (t2 - t0) * 86400, mu, out firstIteration);

        Vector3d VoutLowC3, VoutHighC3;
        LambertSolve(currentPlanetStart.P, targetPlanetEnd.P, (t2 - t0) * 86400, out VoutLowC3, out VoutHighC3,
            firstIteration, mu);

        // departure and arrival must be set before DrawOrbit, which overwrites them with the same
        // values.
        departure = DateTime.FromOADate(t0);
        arrival = DateTime.FromOADate(t2);

        var vinfr1mag = (VoutLowC3 - currentPlanetStart.V).magnitude;
        var vinfr2mag = (VoutHighC3 - targetPlanetEnd.V).magnitude;

        Debug.Log(departure + " " + arrival);
        // The Lambert departure velocity is stored as the velocity that TransferSet will hand to
        // the satellite.
        SetVelocity = VoutLowC3;
        Debug.Log(vinfr1mag + vinfr2mag);
        DrawOrbit(departure, arrival, currentPlanetStart.P, VoutLowC3);        
    }

    /// <summary>
    /// Solves Lambert's problem for the initial and final velocities. The problem is simplified to being in the plane of the r1 and r2 vectors.
    /// </summary>
    /// <param name="r1"></param> initial position vector
    /// <param name="r2"></param> final position vector
    /// <param name="DeltaT"></param> time to complete transfer.
    /// <param name="v1req"></param> required V1 .
    /// <param name="v2req"></param> required V2 .
    /// <param name="shortway"></param> offer a short or a long way solution
    /// <param name="mu"></param> mu of central body
    private void LambertSolve(Vector3d r1, Vector3d r2, double DeltaT, out Vector3d v1req, out Vector3d v2req,
        bool shortway, double mu)
    {
        // Finds the velocities needed at r1 and r2 to coast between them in DeltaT seconds about a
        // body with parameter mu.
        var r1mag = r1.magnitude;
        var r2mag = r2.magnitude;
        var sign = shortway ? 1 : -1;

        var c = r1 - r2;
        var cmag = c.magnitude;
        var s = (cmag + r1mag + r2mag) / 2;
        // This minimum-energy-style semi-major axis is used only to estimate the transfer time t.
        var a = s / 2;

        var alpha = 2 * Math.Asin(Math.Sqrt(s / (2 * a)));
        var beta = 2 * Math.Asin(Math.Sqrt((s - cmag) / (2 * a)));

        var t = Math.Sqrt((a * a * a) / mu) * (alpha - beta - (Math.Sin(alpha) - Math.Sin(beta)));

        // If DeltaT is longer than the estimated time t, the long-way solution is used even when
        // short way was requested.
        if (DeltaT > t && shortway)
        {
            shortway = false;
            sign = -1;
        }

        // Clamping keeps the cosine inside [-1, 1] so rounding errors cannot make the square root
        // below negative.
        var cosdeltav = Mathd.Clamp(Vector3d.Dot(r1, r2) / (r1mag * r2mag), -1.0, 1.0);
        var A = sign * Math.Sqrt(r1mag * r2mag * (1 + cosdeltav));
        // When A is near zero (r1 and r2 opposite each other), the method throws instead of
        // dividing by it later.
        if (Math.Abs(A) < TOL)
        {
            throw new ArgumentOutOfRangeException(
                "Do a Hohmann Transfer instead. Otherwise you gonna have a bad day.");
        }

        //These are your min and max psi .. 
        //psi's lie between -4 * PI² and 4*PI²
        var psiLow = -4 * Math.PI * Math.PI;
        var psiHigh = 4 * Math.PI * Math.PI;
        double psi;
        var yn = 0.0;
        var solved = false;

        // If the bisection ends at one edge of the psi range, the range is shifted by 4*PI^2 and
        // the search runs again.
        do
        {
            LambertBisection(psiLow, psiHigh, out psi, out yn, r1mag, r2mag, A, DeltaT, mu);
            if (Math.Abs(psiLow - psi) < TOL)
            {
                psiLow -= 4 * Math.PI * Math.PI;
                psiHigh -= 4 * Math.PI * Math.PI;
            }
            else if (Math.Abs(psiHigh) - (psi) < TOL)
            {
                psiHigh += 4 * Math.PI * Math.PI;
                psiLow += 4 * Math.PI * Math.PI;
            }
            else
            {
                solved = true;
            }
        } while (solved != true);

        // f, gdot and gdotalt are the Lagrange coefficients built from y. They convert the two
        // positions into the two velocities.
        var f = 1 - (yn / r1mag);
        var gdot = A * Math.Sqrt(yn / mu);
        var gdotalt = 1 - (yn / r2mag);

        v1req = (r2 - r1 * f) / gdot;
        v2req = (r2 * gdotalt - r1) / gdot;
    }

    /// <summary>
    /// Calculates the effect of Lambert's inequality and determines whether the solution is the short or long way solution, ie whether C3 is minimised offering <paramref name="shortway"/> and using it to solve for V<sub>1</sub> and V<sub>2</sub>
    /// </summary>
    /// <param name="r1">Heliocentric position of departure planet</param>
    /// <param name="r2">Heliocentric position of arrival planet</param>
    /// <param name="vstart">Heliocentric velocity of departure planet</param>
    /// <param name="vend">Heliocentric velocity of arrival planet</param>
    /// <param name="DeltaT">Transfer time in seconds</param>
    /// <param name="mu">Gravitational parameter of sun</param>
    /// <param name="shortway">Output whether it is the short or the long way solution.</param>
    /// <returns></returns>
    private double LambertSolveC3(Vector3d r1, Vector3d r2, Vector3d vstart, Vector3d vend, double DeltaT, double mu, out bool shortway)
    {
        // Returns the summed delta-v of the cheaper direction. It also sets deltaVStart and
        // deltaVEnd, and the caller lists them later.
        Vector3d V1shortResult, V2shortResult;
        Vector3d V1longResult, V2longResult;

        LambertSolve(r1, r2, DeltaT, out V1shortResult, out V2shortResult, true, mu);
        LambertSolve(r1, r2, DeltaT, out V1longResult, out V2longResult, false, mu);

        var deltaV1short = vstart - V1shortResult;
        var deltaV2short = vend - V2shortResult;
        var deltaV1long = vstart - V1longResult;
        var deltaV2long = vend - V2longResult;

        var deltaVShortSum = deltaV1short.magnitude + deltaV2short.magnitude;
        var deltaVLongSum = deltaV1long.magnitude + deltaV2long.magnitude;


        // When the two sums are equal, the long-way solution is chosen.
        if (deltaVShortSum < deltaVLongSum)
        {
            shortway = true;
            deltaVStart = deltaV1short.magnitude;
            deltaVEnd = deltaV2short.magnitude;
            return deltaVShortSum;
        }
        else
        {
            shortway = false;
            deltaVStart = deltaV1long.magnitude;
            deltaVEnd = deltaV2long.magnitude;
            return deltaVLongSum;
        }
    }

    /// <summary>
    /// Solves the Lambert Equation by performing a bisection search of possible solutions for 'psi'.
    /// </summary>
    /// <param name="psiLow"></param>
    /// <param name="psiHigh"></param>
    /// <param name="psi"></param>
    /// <param name="yn"></param>
    /// <param name="r1mag"></param>
    /// <param name="r2mag"></param>
    /// <param name="A"></param>
    /// <param name="DeltaT"></param>
    /// <param name="mu"></param>
    private void LambertBisection(double psiLow, double psiHigh, out double psi, out double yn, double r1mag, double r2mag, double A, double DeltaT, double mu)
    {
        // Bisects psi until the bracket is narrower than TOL, so that the time of flight matches
        // DeltaT.
        double tresult;
        var delta = 1.0;
        do
        {
            delta = psiHigh - psiLow;
            psi = (psiLow + psiHigh) / 2;
            
            var c2 = OrbitUpdate.CStumpff(psi);
            var c3 = OrbitUpdate.SStumpff(psi);
            yn = r1mag + r2mag + (A * (((psi * c3) - 1) / (Math.Sqrt(c2))));

            // When A > 0 and y is negative, psi is pushed upward because a negative y would make
            // Xn impossible to compute.
            while (((A > 0) && (yn < 0)))
            {
                psiLow = psi;
                psi = (psiLow + psiHigh) / 2;
                c2 = OrbitUpdate.CStumpff(psi);
                c3 = OrbitUpdate.SStumpff(psi);
                yn = r1mag + r2mag + (A * (((psi * c3) - 1) / (Math.Sqrt(c2))));
            }

            var Xn = Math.Sqrt(yn/c2);
            tresult = ((Xn * Xn * Xn) * c3 + (A * Math.Sqrt(yn)))/Math.Sqrt(mu);

            // Time of flight rises with psi, so a result that is too short moves the lower bound
            // up.
            if (tresult < DeltaT)
            {
                psiLow = psi;
            }
            else
            {
                psiHigh = psi;
            }
        } while (Math.Abs(delta) > TOL);
    }

    /// <summary>
    /// Wraps an angle in radians into the range [0, 2*PI].
    /// </summary>
    private double OToTwopi(double input)
    {
        while (input < 0)
        {
            input += 2 * Math.PI;
        }

        while (input > 2 * Math.PI)
        {
            input -= 2 * Math.PI;
        }

        return input;
    }
}
