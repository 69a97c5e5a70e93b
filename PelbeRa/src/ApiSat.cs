/*
 * Downloads the orbital element catalog from the web API in pages when the B key is pressed, and
 * saves it as three JSON files under the persistent data folder: one each for payloads, rocket
 * bodies and debris. One coroutine makes the requests in turn and waits for each reply. It gathers
 * a category's results in the shared TleList, writes that category's file, then clears the list
 * for the next category. Requests carry the access token held by ApiHandler as a bearer header, so
 * a login must have set it first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;

public class ApiSat : ApiHandler
{
    TleRequest TlePage;
    PIGISettings settings;
    WaitForSeconds WaitTime = new WaitForSeconds(1);
    List<SatTleResult> TleList = new List<SatTleResult>();

    protected override void Start()
    {
        base.Start();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            StartCoroutine(this.DownloadCatalogues());
        }

    }

    private IEnumerator DownloadCatalogues()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        var auth_string = "Bearer " + AccessToken;
        headers.Add("Authorization", auth_string);
        // Creating the folder up front lets the later File.WriteAllText calls succeed on a first
        // run; it does nothing if the folder already exists.
        Directory.CreateDirectory(Application.persistentDataPath + "/SaveData/Catalog");

        // Pages 1 to 8 at 500 entries each, so at most 4000 payload records are fetched.
        for (int i = 1; i < 9; i++)
        {
            var destination = BaseUrl + "/tle?time=201701230001&type=payload&page=" + i + "&page_size=500";

            WWW refreshWww = new WWW(destination, null, headers);


            yield return refreshWww;

            if (refreshWww.error == null)
            {
                TlePage = JsonConvert.DeserializeObject<TleRequest>(refreshWww.text);



                for (int x = 0; x < TlePage.tle_results.Count; x++)
                {
                    // Drops the first two characters of each name line before keeping and logging
                    // it; a name line shorter than two characters would throw here and end the
                    // coroutine.
                    TlePage.tle_results[x].tle_line_0 = TlePage.tle_results[x].tle_line_0.Substring(2);
                    TleList.Add(TlePage.tle_results[x]);
                    print(TlePage.tle_results[x].tle_line_0);
                }
            }
            else
            {
                // A failed page is only logged and skipped, so the saved file may lack that page's
                // records.
                print("failed " + refreshWww.error + " " + refreshWww.text);
            }

        }
        // The last page's response object is reused as the wrapper, so the file carries that
        // page's metadata with every page's results. With no page received, no file is written.
        string Json;
        if (TlePage != null)
        {
            TlePage.tle_results = TleList;
            Json = JsonConvert.SerializeObject(TlePage);
            File.WriteAllText(Application.persistentDataPath + "/SaveData/Catalog/Payload.json", Json);
        }
        // TlePage.tle_results now points to this same list, so clearing it empties that too. This
        // does no harm, because the file has already been written.
        TleList.Clear();
        
        //repeat
        for (int i = 1; i < 4; i++)
        {
            var destination = BaseUrl + "/tle?time=201701230001&type=rocket body&page=" + i + "&page_size=500";

            WWW refreshWww = new WWW(destination, null, headers);


            yield return refreshWww;

            if (refreshWww.error == null)
            {
                TlePage = JsonConvert.DeserializeObject<TleRequest>(refreshWww.text);



                for (int x = 0; x < TlePage.tle_results.Count; x++)
                {
                    TlePage.tle_results[x].tle_line_0 = TlePage.tle_results[x].tle_line_0.Substring(2);
                    TleList.Add(TlePage.tle_results[x]);
                    print(TlePage.tle_results[x].tle_line_0);
                }
            }
            else
            {
                print("failed " + refreshWww.error + " " + refreshWww.text);
            }

        }
        // TlePage is a field that still holds the last page of any earlier category. So this check
        // passes even if every rocket body page failed, and the file then holds an empty result
        // list.
        if (TlePage != null)
        {
            TlePage.tle_results = TleList;
            Json = JsonConvert.SerializeObject(TlePage);
            File.WriteAllText(Application.persistentDataPath + "/SaveData/Catalog/RocketBody.json", Json);
        }
        TleList.Clear();
        //repeat
        for (int i = 1; i < 23; i++)
        {
            var destination = BaseUrl + "/tle?time=201701230001&type=debris&page=" + i + "&page_size=500";

            WWW refreshWww = new WWW(destination, null, headers);


            yield return refreshWww;

            if (refreshWww.error == null)
            {
                TlePage = JsonConvert.DeserializeObject<TleRequest>(refreshWww.text);



                for (int x = 0; x < TlePage.tle_results.Count; x++)
                {
                    TlePage.tle_results[x].tle_line_0 = TlePage.tle_results[x].tle_line_0.Substring(2);
                    TleList.Add(TlePage.tle_results[x]);
                    print(TlePage.tle_results[x].tle_line_0);
                }
            }
            else
            {
                print("failed " + refreshWww.error + " " + refreshWww.text);
            }

        }
        if (TlePage != null)
        {
            TlePage.tle_results = TleList;
            Json = JsonConvert.SerializeObject(TlePage);
            File.WriteAllText(Application.persistentDataPath + "/SaveData/Catalog/Debris.json", Json);
        }
   

        print("done");

    }
}
