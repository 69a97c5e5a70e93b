/*
 * Moves this object along a preset path between two fixed Julian dates. Before departure it sits
 * on CP, after arrival it sits on FP, and in between iTween places it at the fraction of the
 * interval that has elapsed. Start first trims the inspector-filled point list, then computes
 * several orbital-transfer values whose only output is the log.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;
using System;


public class HardCodePath : MonoBehaviour {

    private float per;
    public GameObject CP;
    public GameObject FP;
    public List<Vector3> points = new List<Vector3>();
    private double dep = 2458073.5d;
    private double arr = 2459198.5d;

    void Start () {

        // The removals run one after another, so each index refers to the list as left by the
        // previous removal. Reordering them would drop different points. The list must hold at
        // least 49 points at the first call, or RemoveAt throws.
        points.RemoveAt(27);
        points.RemoveAt(31);
        points.RemoveAt(31);
        points.RemoveAt(33);
        points.RemoveAt(26);
        points.RemoveAt(31);
        points.RemoveAt(47);
        points.RemoveAt(47);
        points.RemoveAt(35);
        points.RemoveAt(42);
        points.RemoveAt(39);
        points.RemoveAt(28);
        points.RemoveAt(31);
        points.RemoveAt(36);
        points.RemoveAt(32);

        //Mars
        double SMA = 149.6 * Math.Pow(10, 6);
        double r2 = 228 * Math.Pow(10, 6);
        double toM = 0.18;
        double toH = toM / 3.1E+6;
        double mu = 1.327124399355E+11;

        // The transfer time comes from the difference between the circular orbital speeds
        // sqrt(mu/r) at the two radii, divided by toH. Dividing that time by 86400 then gives
        // days.
        double TOF = (1 / toH) * (Math.Sqrt(mu / SMA) - Math.Sqrt(mu / r2));
        double TPF = toH * TOF;
        double days = TOF / 86400;

        double radius = 290;
        double ve = 3100;
        double g = 9.8067;
        double e = 2.71828;

        // This uses the rocket-equation form ve * (1 - e^(-x)) scaled by 1000, and the result is
        // only logged.
        double Result = ve * (1 - Math.Pow(e, ((-14.19 / (g * radius))))) * 1000;
        Debug.Log(Result);
    }
	
	// Update is called once per frame
	void Update () {
        
        // Adding 2415018.5 to an OLE Automation date converts it to a Julian date.
        var time = JulianDate.Instance.TimeNow().ToOADate() + 2415018.5;

        if (time <= dep)
        {
            transform.position = CP.transform.position;
        }
        else if (time > dep && time < arr)
        {
            double elapsed = 0;
            double duration = 0;

            elapsed = time - dep;
            duration = arr - dep;
            // arr - dep is 1125 days, so 562.5 days after departure gives a fraction of 0.5 and
            // the object sits at the midpoint of the path.
            iTween.PutOnPath(gameObject, points.ToArray(), (float)(elapsed / duration));
        }
        else
        {
            // Also reached when time equals arr exactly.
            transform.position = FP.transform.position;
        }
	}
}
