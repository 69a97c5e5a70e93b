/*
 * Plain data classes whose lower-case, underscore-separated property names mirror the keys of JSON
 * bodies from the web API, so a deserializer that matches names can fill them directly. The login
 * reply carries the access and refresh tokens, a version and messages, plus a list of
 * subscriptions. The refresh reply carries only a new access token. The rest wrap time-tagged
 * series of Kp index, proton and electron flux and X-ray flux readings, each list held under one
 * key, along with the current and maximum values of the three space weather hazard scales.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
//-----------classes for Authentication------------//
[Serializable]
public class ApiAuthenticationResponse
{

    public string msg { get; set; }
    public string access_token { get; set; }
    public string refresh_token { get; set; }
    public string current_version { get; set; }
    public string message { get; set; }
    /// <summary>
    /// A field, not a property, and it starts as an empty list, so readers get an empty
    /// subscription list rather than null unless a deserializer overwrites it.
    /// </summary>
    public List<ActiveSubscription> active_subscription = new List<ActiveSubscription>();
}

[Serializable]
public class ActiveSubscription
{

    public string name { get; set; }
    public string next_billing_date { get; set; }
    public string status { get; set; }

}

[Serializable]
public class ApiRefreshReponse
{
    public string access_token { get; set; }
}

//-------geomagnetism Classes---------//
[Serializable]
public class KpIndex
{
    public double a_running { get; set; }
    public int k { get; set; }
    public double kp { get; set; }
    public string time_tag { get; set; }
}

[Serializable]
public class GoesEpead
{
    public double ce1 { get; set; }
    public double ce2 { get; set; }
    public double ce3 { get; set; }
    public double cpgt1 { get; set; }
    public double cpgt10 { get; set; }
    public double cpgt100 { get; set; }
    public double cpgt30 { get; set; }
    public double cpgt5 { get; set; }
    public double cpgt50 { get; set; }
    public double cpgt60 { get; set; }
    public double e1 { get; set; }
    public double e2 { get; set; }
    public double e3 { get; set; }
    public double p1 { get; set; }
    public double p10 { get; set; }
    public double p11 { get; set; }
    public double p2 { get; set; }
    public double p3 { get; set; }
    public double p4 { get; set; }
    public double p5 { get; set; }
    public double p6 { get; set; }
    public double p7 { get; set; }
    public double p8 { get; set; }
    public double p9 { get; set; }
    public string time_tag { get; set; }
}

[Serializable]
public class GoesXray
{
    public string time_tag { get; set; }
    public double x_long { get; set; }
    public double x_ratio { get; set; }
    public double x_short { get; set; }
}

[Serializable]
public class ApiLatestGeomagnetism
{
    /// <summary>
    /// Unlike active_subscription, this list has no initial value, so it stays null when the key is
    /// absent from the reply; the same holds for the other wrapper lists here.
    /// </summary>
    public List<KpIndex> kp_index { get; set; }
}

[Serializable]
public class ApiLatestProtonFlux
{
    public List<GoesEpead> goes_epead { get; set; }
}

[Serializable]
public class ApiLatestXrayFlux
{
    public List<GoesXray> goes_xray { get; set; }
}

//--------Space WEather Scales Classes-------------//


[Serializable]
public class SpaceWeatherScales
{
    public double g_hazard { get; set; }
    public double g_hazard_max { get; set; }
    public double r_hazard { get; set; }
    public double r_hazard_max { get; set; }
    public string retrieved_at { get; set; }
    public double s_hazard { get; set; }
    public double s_hazard_max { get; set; }
}

[Serializable]
public class ApiSpaceWeatherScales
{
    /// <summary>
    /// The scale values arrive nested one level down, under a status key.
    /// </summary>
    public SpaceWeatherScales status { get; set; }
}

//---------------Goes Xrays column By table---

[Serializable]
public class GoesXrayLongShort
{
    public string time_tag { get; set; }
    public double x_long { get; set; }
    public double x_short { get; set; }
}

[Serializable]
public class ApiGoesXrayColumnByTable
{
    public string end { get; set; }
    public List<GoesXrayLongShort> goes_xray { get; set; }
    public string start { get; set; }
}
