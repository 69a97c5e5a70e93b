/*
 * Shows a locally cached satellite catalog as a sorted list of buttons. The user can inspect one
 * entry's TLE, pass it to SatelliteManager, and refresh one entry or the whole catalog from the
 * web API. Start loads Payload.json into SatCat, SatCatLoader builds the buttons, and a click runs
 * AddData, which fills the shared data object that the Add button hands to Manager.Load. The
 * update coroutines use the inherited static BaseUrl and AccessToken. Start here does not call
 * base.Start, so another ApiHandler must already have set them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class AddSatCatalog : ApiHandler {
    public SatelliteManager Manager;
    public GameObject SatButton;

    /// <summary>
    /// Set by each catalog button click; UpdateSatID rewires this button's listener.
    /// </summary>
    private  Button LastButtonClicked;

    public Button AddSatButton;
    public Button UpdateTleButton;
    public Button UpdateAllButton;

    public Transform SatCatContainer;
    public Scrollbar SatScroll;

    public Text Info;
    public Text Name;
    public Text Message;
    public Text AllMessage;

    public SatelliteButtonPanel buttonPanel;
    SatData data = new SatData();

    /// <summary>
    /// Kept in alphabetical order, because SearchCat turns an index in this list into a scroll
    /// position.
    /// </summary>
    List<GameObject> children = new List<GameObject>();

    TleRequest SatCat = new TleRequest();
    bool Success = true;

    DateTime TLEepoch;

    WaitForSeconds time = new WaitForSeconds(5);

    protected override void Start()
    {
        AddSatButton.onClick.AddListener(delegate { Manager.Load(data, buttonPanel.GetSelected()); });
        UpdateTleButton.onClick.AddListener(delegate { StartCoroutine(UpdateSatID()); });
        UpdateAllButton.onClick.AddListener(delegate { StartCoroutine(UpdateAll()); });

        AddSatButton.interactable = false;
        UpdateTleButton.interactable = false;

        // The catalog is loaded only when both the directory and the file exist; a missing
        // directory is created so that SaveCatalog can write later.
        if (Directory.Exists(Application.persistentDataPath + "/SaveData/Catalog"))
        {
            if (File.Exists(Application.persistentDataPath + "/SaveData/Catalog/Payload.json"))
            {
                SatCat = JsonConvert.DeserializeObject<TleRequest>(File.ReadAllText(Application.persistentDataPath + "/SaveData/Catalog/Payload.json"));
                SatCatLoader();
            }
        }
        else
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/SaveData/Catalog");
        }
    }

    /// <summary>
    /// Appends to children, so a rebuild must first clear the list and destroy the old buttons, as
    /// UpdateAll does.
    /// </summary>
    void SatCatLoader()
    {
        //need to populate the buttons in the scroll
        for (int a = 0; a < SatCat.tle_results.Count; a++)
        {
            GameObject Sat = Instantiate(SatButton);
            Sat.name = SatCat.tle_results[a].tle_line_0;
            // Copied to a per-iteration local because the loop variable a is shared by all
            // iterations; a closure reading tle_results[a] would see a's value after the loop
            // ends.
            SatTleResult TempTle = SatCat.tle_results[a];
            Sat.transform.GetChild(0).GetComponent<Text>().text = SatCat.tle_results[a].tle_line_0;
            Sat.GetComponent<Button>().onClick.AddListener(delegate {
                AddData(TempTle);
                LastButtonClicked = Sat.GetComponent<Button>();
                });
            children.Add(Sat);
        }

       
        // Sorting before parenting makes the container's sibling order alphabetical, so it matches
        // the order of children that SearchCat uses.
        children = children.OrderBy(tile => tile.name).ToList();

        for (int c = 0; c < children.Count; c++)
        {
            children[c].transform.SetParent(SatCatContainer);
            children[c].transform.localScale = Vector2.one;
        }
    }

    /// <summary>
    /// Fields are cut from fixed TLE columns, so a short line makes Substring throw and bad digits
    /// make Parse throw.
    /// </summary>
    void AddData(SatTleResult tledata)
    {
        Message.text = string.Empty;
        data.name = tledata.tle_line_0;
        data.line1 = tledata.tle_line_1;
        data.line2 = tledata.tle_line_2;
        data.fov = 90f;
        data.planet = 3;

        AddSatButton.interactable = true;
        UpdateTleButton.interactable = true;

        int     epochyear   = int.Parse(tledata.tle_line_1.Substring(18, 2));
        double  epochDay    = double.Parse(tledata.tle_line_1.Substring(20, 11));
        // This field is a sign column, five digits with an implied leading decimal point, and a
        // signed exponent, so ' 12345-4' becomes ' 0.12345e-4', which is 1.2345e-5.
        double  drag        = double.Parse(tledata.tle_line_1.Substring(53, 1) + "0." + tledata.tle_line_1.Substring(54, 5) + "e" + tledata.tle_line_1.Substring(59, 2));
        double  Inclination = double.Parse(tledata.tle_line_2.Substring(8, 8));
        // Seven digits with an implied leading decimal point, so '0004967' gives 0.0004967.
        double  Eccentric   = double.Parse(tledata.tle_line_2.Substring(26, 7)) / 10000000f;
        double  Right       = double.Parse(tledata.tle_line_2.Substring(17, 8));
        double  ArgPer      = double.Parse(tledata.tle_line_2.Substring(34, 8));
        double  MeanMotion  = double.Parse(tledata.tle_line_2.Substring(52, 11));

        // Two-digit years always map into 2000-2099. Subtracting 2415018.5, the Julian date of the
        // OLE Automation epoch, gives an OA date; for example, 2457989.46 becomes 42970.96.
        TLEepoch = DateTime.FromOADate(YearDayToJulian(2000 + epochyear, epochDay) - 2415018.5);

        double timeSinceUpdated = (DateTime.Now - DateTime.Parse(tledata.last_updated)).TotalDays;

        string color = "<color=#ffffffff>" + timeSinceUpdated.ToString("f1") + " days old \n</color>";

        // Later tests override earlier ones: an entry 7.2 days old passes the 3-day and 6-day
        // tests but not the 10-day test, so it takes the third color.
        if (timeSinceUpdated >= 3)
        {
            color = "<color=#ffff00ff>" + timeSinceUpdated.ToString("f1") + " days old \n</color>";
        }
        if (timeSinceUpdated > 6)
        {
            color = "<color=#ffa500ff>" + timeSinceUpdated.ToString("f1") + " days old \n</color>";
        }
        if (timeSinceUpdated > 10)
        {
            color = "<color=#a52a2aff>" + timeSinceUpdated.ToString("f1") + " days old \n</color>";
        }

        Name.text = data.name;
        Info.text = color + tledata.tle_line_1 + "\n" + tledata.tle_line_2 + "\n" + " " + "\n" + TLEepoch.ToString() + "\n" + " " + "\n" + drag + "\n" + " " + "\n" + Inclination + "\n" + " " + "\n" + Eccentric + "\n" + " " + "\n" + Right + "\n" +  " " + "\n" + ArgPer + "\n" +  " " + "\n" + MeanMotion + "\n" + " " + "\n";
    }

    /// <summary>
    /// Returns the Julian date for a year and fractional day, where day 1.0 is January 1 at 00:00.
    /// Example with 2017 and 235.96491645: year becomes 2016, century 20, correction -13, and
    /// 736344+428+1720994.5-13 = 2457753.5; adding the day gives 2457989.46491645.
    /// </summary>
    double YearDayToJulian(int year, double doy)
    {
        if (year < 1900 || year > 2100)
        {
            throw new ArgumentOutOfRangeException("year");
        }
        if (doy < 1 || doy >= 367)
        {
            throw new ArgumentOutOfRangeException("doy");
        }

        year--;

        int century = year / 100;
        int leapCorrection = 2 - century + century / 4;
        double julian = (int)(365.25 * year) + 428 + 1720994.5 + leapCorrection;

        return julian + doy;
    }

    IEnumerator UpdateSatID()
    {
        Message.text = "Updating... Please wait";

        Dictionary<string, string> headers = new Dictionary<string, string>();
        string auth_string = "Bearer " + AccessToken;
        headers.Add("Authorization", auth_string);

        string destination = BaseUrl + "/tle/" + data.line1.Substring(2, 5);

        WWW refreshWww = new WWW(destination, null, headers);
        yield return refreshWww;

        if (refreshWww.error == null)
        {
            // Captured so that the new listener can restore LastButtonClicked to this same button
            // on later clicks.
            Button button = LastButtonClicked;

            SatTleResult TempResult = JsonConvert.DeserializeObject<SatTleResult>(refreshWww.text);
            // Drops the first two characters, as UpdateAll does, so refreshed names are stored in
            // the same form as the others.
            TempResult.tle_line_0 = TempResult.tle_line_0.Substring(2);

            // The old listener still holds the stale entry; replacing it makes later clicks show
            // the refreshed data.
            LastButtonClicked.onClick.RemoveAllListeners();
            LastButtonClicked.onClick.AddListener(delegate
            {
                AddData(TempResult);
                LastButtonClicked = button;
            });

            AddData(TempResult);

            for(int a = 0; a < SatCat.tle_results.Count; a++)
            {
                if(TempResult.norad_cat_id == SatCat.tle_results[a].norad_cat_id)
                {
                    SatCat.tle_results[a] = TempResult;
                }
            }

            Message.text = "Done";
            SaveCatalog();
        }
        else
        {
            Message.text = "failed " + refreshWww.error + " " + refreshWww.text;
        }
    }

    /// <summary>
    /// Fetches pages 1 to 89, 500 results each, one at a time. The first failed page aborts the
    /// run, and nothing is then saved or rebuilt.
    /// </summary>
    IEnumerator UpdateAll()
    {
        int progress = 0;
        UpdateAllButton.interactable = false;

        Success = true;

        AllMessage.text = "Updating " + progress + "%";

        Dictionary<string, string> headers = new Dictionary<string, string>();
        string auth_string = "Bearer " + AccessToken;
        headers.Add("Authorization", auth_string);

        List<SatTleResult> TleList = new List<SatTleResult>();

        for (int i = 1; i < 90; i++)
        {
            string destination = BaseUrl + "/tle?time=201701230001&type=payload&page=" + i + "&page_size=500";

            WWW refreshWww = new WWW(destination, null, headers);
            yield return refreshWww;

            if (refreshWww.error == null)
            {
                // Shows the number of pages finished before this one, not a computed percentage.
                AllMessage.text = "Updating " + progress + "%";
                progress++;

                TleRequest tlePage = JsonConvert.DeserializeObject<TleRequest>(refreshWww.text);

                for (int c = 0; c < tlePage.tle_results.Count; c++)
                {
                    tlePage.tle_results[c].tle_line_0 = tlePage.tle_results[c].tle_line_0.Substring(2);
                    TleList.Add(tlePage.tle_results[c]);

                    // Because of the break, only the first matching catalog entry is updated for
                    // each downloaded entry.
                    if (SatCat.tle_results != null)
                    {
                        for (int a = 0; a < SatCat.tle_results.Count; a++)
                        {
                            if (tlePage.tle_results[c].norad_cat_id == SatCat.tle_results[a].norad_cat_id)
                            {
                                SatCat.tle_results[a] = tlePage.tle_results[c];
                                break;
                            }
                        }
                    }
                }
               
            }
            else
            {
                AllMessage.text = "Failed!";
                Success = false;
                print("failed " + refreshWww.error + " " + refreshWww.text);
                // Entries already merged into SatCat in memory stay merged, but nothing is saved
                // here.
                break;
            }
        }

        if(Success)
        {
            // Destroy is deferred to the end of the frame, so childCount and the child indexes
            // stay valid while this loop runs.
            for (int c = 0; c < SatCatContainer.childCount; c++)
            {
                Destroy(SatCatContainer.GetChild(c).gameObject);
            }
            children.Clear();

            SatCat.tle_results = TleList;

            SaveCatalog();
            SatCatLoader();
            
            AllMessage.text = "Done!";
            UpdateAllButton.gameObject.SetActive(false);
            yield return time;
            AllMessage.text = string.Empty;
        }
        else
        {
            UpdateAllButton.interactable = true;
            yield return time;
            AllMessage.text = string.Empty;
        }
    }

    /// <summary>
    /// Scrolls to the first button whose name starts with the upper-cased text. With 100 buttons, a
    /// scrollbar size of 0.2 and a match at index 40, the value is 1 - 40/0.8/100 = 0.5. If nothing
    /// matches, the scroll position is left unchanged.
    /// </summary>
    public void SearchCat(string name)
    {
        name = name.ToUpper();

        for (int a = 0; a < children.Count; a++)
        {
            if(children[a].name.StartsWith(name))
            {
                SatScroll.value = 1 - ((a + 0f) / (1 - SatScroll.size) / children.Count);
                break;
            }
        }
    }

    /// <summary>
    /// Overwrites Payload.json with the whole catalog; it relies on the directory that Start found
    /// or created.
    /// </summary>
    public void SaveCatalog()
    {
        string json = JsonConvert.SerializeObject(SatCat);

        File.WriteAllText(Application.persistentDataPath + "/SaveData/Catalog/Payload.json", json);
    }
    
}
