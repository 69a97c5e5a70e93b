/*
 * Polls the space weather scales from the web API and colours the current radio, solar radiation
 * and geomagnetic hazard texts by severity. One endless coroutine either starts a token refresh,
 * or waits for a status fetch and then maps each current value to an index into HazardScaleColors
 * through a ladder of thresholds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ApiWeatherScales : ApiHandler
{

    public Text RCurrent;
    public Text RMax;
    public Text SCurrent;
    public Text SMax;
    public Text GCurrent;
    public Text GMax;

    /// <summary>
    /// Seven colours, one for each index from 0 to 6 that the Process methods return; index 0
    /// covers zero or negative values.
    /// </summary>
    public Color[] HazardScaleColors = new Color[7];
    WaitForSeconds Delay60 = new WaitForSeconds(60);
    WaitForSeconds Delay10 = new WaitForSeconds(10);
    protected override void Start()
    {
        Debug.Log("commented out login shortcut");
        base.Start();
        StartCoroutine(UpdateWeatherScales());
    }


    public IEnumerator UpdateWeatherScales()
    {
        for (; ; )
        {
            // The refresh is started without waiting for it; the next pass, 60 seconds later,
            // checks again whether it is still needed.
            if (RefreshNeeded)
            {
                StartCoroutine(RefreshAccessToken());
            }
            else
            {
                yield return StartCoroutine(ApiRetrieveSpwxStatus());
                RCurrent.color = HazardScaleColors[ProcessRadioHazard(CurrentWeather.r_hazard)];
                SCurrent.color = HazardScaleColors[ProcessSolarHazard(CurrentWeather.s_hazard)];
                GCurrent.color = HazardScaleColors[ProcessGeomagHazard(CurrentWeather.g_hazard)];
            }

            // Polls every 10 seconds while logged in with a valid token, and otherwise backs off
            // to 60 seconds.
            if (RefreshNeeded || !LoggedIn)
            {
                yield return Delay60;
            }
            else
            {
                yield return Delay10;
            }
        }
    }

    /// <summary>
    /// Each band includes its lower bound and excludes its upper one. For example, 0.00003 falls in
    /// [0.00001, 0.00005) and gives 2, and anything from 0.002 up gives 6.
    /// </summary>
    int ProcessRadioHazard(double value)
    {
        if (value > 0 && value < 0.00001)
        {
            return 1;
        }

        else if (value >= 0.00001 && value < 0.00005)
        {
            return 2;
        }

        else if (value >= 0.00005 && value < 0.0001)
        {
            return 3;
        }

        else if (value >= 0.0001 && value < 0.001)
        {
            return 4;
        }

        else if (value >= 0.001 && value < 0.002)
        {
            return 5;
        }

        else if (value >= 0.002)
        {
            return 6;
        }
        return 0;

    }

    int ProcessSolarHazard(double value)
    {
        if (value > 0 && value < 10)
        {
            return 1;
        }

        else if (value >= 10 && value < 1000)
        {
            return 2;
        }

        else if (value >= 1000 && value < 10000)
        {
            return 3;
        }

        else if (value >= 10000 && value < 100000)
        {
            return 4;
        }

        else if (value >= 100000 && value < 1000000)
        {
            return 5;
        }

        else if (value >= 1000000)
        {
            return 6;
        }
        return 0;
    }

    /// <summary>
    /// Bands one unit wide from 5 to 9; a value of 5.5 gives 2 and 4.9 gives 1.
    /// </summary>
    int ProcessGeomagHazard(double value)
    {
        if (value > 0 && value < 5)
        {
            return 1;
        }

        else if (value >= 5 && value < 6)
        {
            return 2;
        }

        else if (value >= 6 && value < 7)
        {
            return 3;
        }

        else if (value >= 7 && value < 8)
        {
            return 4;
        }

        else if (value >= 8 && value < 9)
        {
            return 5;
        }

        else if (value >= 9)
        {
            return 6;
        }
        return 0;
    }
}
