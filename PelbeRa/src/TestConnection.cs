/*
 * When Engage is called, this posts a fixed username and password as a form to a local login URL
 * and logs whether the response body is the 403 page path. GetRequest performs a GET, logs the
 * result and then starts the same POST. OnGUI draws the status labels every frame.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class TestConnection : MonoBehaviour
{
    private bool doneTesting;
    private string testStatus = "Testing network connection capabilities.";
    private string testMessage = "Standing by";
    private string shouldEnableNatMessage = string.Empty;


    string url = "http://localhost:5000/login";
    // Use this for initialization
    void Start()
    {

    }

    public void Engage()
    {
        if (!doneTesting)
        {
            testMessage = "Test in progress";
        }

        // The request runs as a coroutine, so Engage returns before any response arrives.
        StartCoroutine(NetCall());
    }

    IEnumerator GetRequest()
    {
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("WWW Error: " + www.error);
        }
        else
        {
            Debug.Log("WWW Result!: " + www.downloadHandler.text);
        }
        
        // Once the GET finishes, whatever its outcome, it starts the POST coroutine, so one GET is
        // always followed by one login attempt.
        StartCoroutine(NetCall());
    }

    IEnumerator NetCall()
    {
        
        WWWForm form = new WWWForm();
        form.AddField("Username", "test");
        form.AddField("Password", "test");
        // Passing a form makes WWW send a POST rather than a GET.
        UnityEngine.WWW www = new UnityEngine.WWW(url, form);
        yield return www;
        Debug.Log("Waiting " + www.text);
        if (www.error == null)
        {
            Debug.Log("We are in "+ www.text);
            // Failure is judged only by the body equalling this exact string, not by HTTP status.
            // Any other body with no error is logged as success.
            if (www.text == "errors/page_403.html")
            {
                Debug.Log("Failed");
            }
            else
            {
                Debug.Log("Success");
            }
            
        }
        else
        {
            Debug.Log("ERROR: " + www.error);
        }
        // Dispose runs after both the error branch and the success branch, releasing the request.
        www.Dispose();
    }

    private void OnGUI()
    {
        GUILayout.Label("Current Status: " + testStatus);
        GUILayout.Label("Test result : " + testMessage);
        GUILayout.Label(shouldEnableNatMessage);
        if (!doneTesting)
        {
            testMessage = "Test in progress";
        }
    }
}
