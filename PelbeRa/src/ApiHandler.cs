/*
 * Base class for the app's web API access: it logs in, refreshes the bearer token and reads
 * space-weather data from one service. The URL, tokens and login state are static, so every
 * subclass shares the session created by whichever instance logged in last. Each coroutine sends a
 * request through Unity's WWW, yields until it finishes, then parses the JSON with Json.NET into a
 * response field or reports a value through a callback. Several failure paths set RefreshNeeded
 * for callers to check.
 */
using System.Collections;
using Proyecto26;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class ApiHandler : MonoBehaviour
{
    public Text LoginOutputMessage;
    /// <summary>
    /// Static, so it is shared by all handlers and cleared by each run of the base Start.
    /// </summary>
    protected static bool LoggedIn;
    protected ErrorCodes LoginResult;
    
    public PIGISettings settingsObject;

    protected static string BaseUrl;
    protected static string AccessToken { get; set; }
    protected static string RefreshToken { get; set; }
    protected static bool RefreshNeeded { get; set; }
    /// <summary>
    /// Raw error text from the last failed login or token login.
    /// </summary>
    protected string returnedErrorMessage;

    private ApiAuthenticationResponse _response = new ApiAuthenticationResponse();
    private ApiRefreshReponse _refreshResponse = new ApiRefreshReponse();
    protected ApiLatestGeomagnetism GeoResponse = new ApiLatestGeomagnetism();
    protected ApiLatestProtonFlux ProtonResponse = new ApiLatestProtonFlux();
    protected ApiLatestXrayFlux XrayResponse = new ApiLatestXrayFlux();

    protected SpaceWeatherScales CurrentWeather = new SpaceWeatherScales();

    /// <summary>
    /// 10 ms poll interval for the isDone loops, allocated once.
    /// </summary>
    WaitForSeconds delay = new WaitForSeconds(0.01f);
    protected enum ErrorCodes
    {
        OK,
        LOGIN_NO_HOST,
        LOGIN_401_BAD_PW,
    }

    protected virtual void Start()
    {

        // Each run of this Start sets the shared BaseUrl. Subclasses that override Start without
        // calling base depend on another instance having run it.
        BaseUrl = "https://spacedata.example";

        CurrentWeather.g_hazard = 0;
        CurrentWeather.g_hazard_max = 0;
        CurrentWeather.r_hazard = 0;
        CurrentWeather.r_hazard_max = 0;
        CurrentWeather.s_hazard = 0;
        CurrentWeather.s_hazard_max = 0;
        
        LoggedIn = false;
    }

    /// <summary>
    /// Replaces CurrentWeather with the status block from /spwx/status. Any failure, 401 or not,
    /// only sets RefreshNeeded and keeps the previous scales.
    /// </summary>
    public IEnumerator ApiRetrieveSpwxStatus()
    {
        WWW apiWww = ApiGetBuilder("/spwx/status");

        yield return apiWww;
        while (!apiWww.isDone)
            yield return delay;

        if (apiWww.error == null)
        {
            ApiSpaceWeatherScales apiResponse = JsonConvert.DeserializeObject<ApiSpaceWeatherScales>(apiWww.text);

            CurrentWeather = apiResponse.status;
        }
        else if (string.Compare(apiWww.error, "401 UNAUTHORIZED") == 0)
        {
            RefreshNeeded = true;
        }
        else
        {
            RefreshNeeded = true;
        }
    }

    /// <summary>
    /// Fetches the latest row of a table and reports one number through result: kp for kp_index, p1
    /// for goes_epead, x_long for goes_xray, and -1 for any other table name. A failed request
    /// reports -999. Only element 0 of the returned list is read, so an empty list throws.
    /// </summary>
    public IEnumerator ApiLatestTableCall(string destination_path, string table, System.Action <double> result)
    {
        string auth_string = "Bearer " + AccessToken;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", auth_string);

        string destination = BaseUrl + destination_path;

        Debug.Log(destination);

        WWW apiWww = new WWW(destination, null, headers);

        yield return apiWww;
        while (!apiWww.isDone)
            yield return delay;

        if (apiWww.error == null)
        {
            // Cleared on any successful call, even for an unknown table.
            RefreshNeeded = false;

            string returned;

            if (table == "kp_index")
            {
                GeoResponse = JsonConvert.DeserializeObject<ApiLatestGeomagnetism>(apiWww.text);
                returned = GeoResponse.kp_index[0].kp.ToString();
                result.Invoke(GeoResponse.kp_index[0].kp);
            }

            else if (table == "goes_epead")
            {
                ProtonResponse = JsonConvert.DeserializeObject<ApiLatestProtonFlux>(apiWww.text);
                returned = ProtonResponse.goes_epead[0].cpgt10.ToString();
                result.Invoke(ProtonResponse.goes_epead[0].p1);
            }

            else if (table == "goes_xray")
            {
                XrayResponse = JsonConvert.DeserializeObject<ApiLatestXrayFlux>(apiWww.text);
                returned = XrayResponse.goes_xray[0].x_long.ToString();
                result.Invoke(XrayResponse.goes_xray[0].x_long);
            }
            else
            {
                returned = "Unknown Table";
                result.Invoke(-1);
            }

        }
        else if (string.Compare(apiWww.error, "401 UNAUTHORIZED") == 0)
        {
            // Only a 401 marks the token for refresh; other errors just report -999.
            RefreshNeeded = true;
            result.Invoke(-999);
        }
        else
        {
            result.Invoke(-999);
        }
    }


    /// <summary>
    /// Posts the credentials as form fields to /login; on success, both tokens are stored in the
    /// shared statics.
    /// </summary>
    protected IEnumerator ApiLoginHandler(string username, string password)
    {
        WWWForm loginform = new WWWForm();
        loginform.AddField("username", username);
        loginform.AddField("password", password);

        WWW loginWww = new WWW(BaseUrl + "/login", loginform);
        yield return loginWww;
        while (!loginWww.isDone)
            yield return delay;

        if (loginWww.error == null)
        {
            _response = JsonConvert.DeserializeObject<ApiAuthenticationResponse>(loginWww.text);
            AccessToken = _response.access_token;
            RefreshToken = _response.refresh_token;
            LoggedIn = true;
            RefreshNeeded = false;
        }
        else
        {
            Debug.Log("This is what went wrong: " + loginWww.error);
            returnedErrorMessage = loginWww.error;
            // The error text is compared literally, so only exactly '401 UNAUTHORIZED' counts as a
            // bad password. Any other error, including other statuses, is reported as no host.
            if (string.Compare(loginWww.error, "401 UNAUTHORIZED") == 0)
            {
                LoginResult = ErrorCodes.LOGIN_401_BAD_PW;
            }
            else if (string.Compare(loginWww.error, "401 UNAUTHORIZED") != 0)
            {
                LoginResult = ErrorCodes.LOGIN_NO_HOST;
                Debug.Log("no host");
            }
            LoggedIn = false;
            RefreshNeeded = true;
        }
    }

    /// <summary>
    /// Sends the refresh token as the bearer to /refresh and swaps in the new access token. A
    /// 'Token is expired' reply keeps the old token but still clears RefreshNeeded. A failed
    /// request only logs and leaves every flag unchanged.
    /// </summary>
    protected IEnumerator RefreshAccessToken()
    {
        string auth_string = "Bearer " + RefreshToken;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", auth_string);
        headers.Add("Content-Type", "application/json");
        string destination = BaseUrl + "/refresh";

        WWW refreshWww = new WWW(destination, null, headers);
        yield return refreshWww;

        if (refreshWww.error == null)
        {
            _refreshResponse = JsonConvert.DeserializeObject<ApiRefreshReponse>(refreshWww.text);
            RefreshNeeded = false;
            if (_refreshResponse.access_token != "Token is expired")
            {
                AccessToken = _refreshResponse.access_token;
            }
        }
        else
        {
            Debug.Log(refreshWww.text);
            Debug.Log(refreshWww.error);
        }
    }

    /// <summary>
    /// Restores a session from a stored refresh token: the one in memory if set, otherwise the one
    /// from settingsObject. It calls the same /refresh endpoint as RefreshAccessToken, but also
    /// sets LoggedIn and LoginResult the way ApiLoginHandler does.
    /// </summary>
    protected IEnumerator LoginAccessToken()
    {
        if (RefreshToken == null)
        {
            RefreshToken = settingsObject.refreshToken;
        }

        Dictionary<string, string> headers = new Dictionary<string, string>();
        string auth_string = "Bearer " + RefreshToken;
        headers.Add("Authorization", auth_string);
        headers.Add("Content-Type", "application/json");
        headers.Add("Access-Control-Allow-Origin", "*");

        string destination = BaseUrl + "/refresh";

        WWW refreshWww = new WWW(destination, null, headers);

        yield return refreshWww;

        foreach (string headerName in refreshWww.responseHeaders.Keys)
        {
            Debug.Log("Response header: " + headerName + " " + refreshWww.responseHeaders[headerName]);
        }

        if (refreshWww.error == null)
        {
            _refreshResponse = JsonConvert.DeserializeObject<ApiRefreshReponse>(refreshWww.text);
            RefreshNeeded = false;
            if (_refreshResponse.access_token != "Token is expired")
            {
                AccessToken = _refreshResponse.access_token;
            }
            // Set even when the reply is the expired-token text and the old access token is kept.
            LoggedIn = true;
            RefreshNeeded = false;
        }
        else
        {
            LoggedIn = false;
            Debug.Log("2This is what went wrong: " + refreshWww.error);
            returnedErrorMessage = refreshWww.error;
            if (string.Compare(refreshWww.error, "401 UNAUTHORIZED") == 0)
            {
                LoginResult = ErrorCodes.LOGIN_401_BAD_PW;
            }
            else 
            {
                LoginResult = ErrorCodes.LOGIN_NO_HOST;
                Debug.Log("no host");
            }
            LoggedIn = false;
            RefreshNeeded = true;
        }
    }

    /// <summary>
    /// Builds a GET request with the access token current at call time, so a request built before a
    /// refresh carries the old token.
    /// </summary>
    private WWW ApiGetBuilder(string destination_path)
    {
        string auth_string = "Bearer " + AccessToken;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", auth_string);

        string destination = BaseUrl + destination_path;

        return new WWW(destination, null, headers);
    }
}
