/*
 * Lists the pass windows between chosen ground stations and satellites, and exports them as a CSV
 * file. AddSat and AddGs add a checkbox entry for each scene object and keep it in a parallel
 * list, so an object and its checkbox share an index. Calculate steps minute by minute over the
 * From–To window and hands each checked satellite and station pair to the shared
 * OverPassController. It then reads back the AOS and LOS written onto the satellite. Each finished
 * pass becomes one on-screen row and one line in Data, which CsvExport writes out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class OverPassInfo : MonoBehaviour
{
    // Objects
    public GameObject SatList;
    public GameObject GsList;
    public GameObject Button;

    // Buttons
    public Button CSV;
    public Button CalculateButton;

    // Date Buttons
    public Text FromTimeText;
    public Text ToTimeText;

    // Date Time
    DateTime FromTime;
    DateTime ToTime;
    DateTime ToDuration;
    /// <summary>
    /// Length of the From–To window in minutes, recomputed whenever either end changes; Calculate
    /// runs one step per minute below it.
    /// </summary>
    double TimeLeft;

    // Text
    public Text SatText;
    public Text AOStext;
    public Text LOStext;
    public Text GSText;
    public Text DurationText;

    // Boxes
    public Scrollbar scroll;
    public Toggle julianDateMode;
    public InputField fileNameBox;

    // Script Refrences
    OverPassController PassController;

    // Cache
    SatellitePropagator CurrentSat;
    GroundstationPropagator CurrentGS;

    // Output
    List<string> Data = new List<string>();
    /// <summary>
    /// Scratch buffer for one table row, reused for every pass; CsvReset fills it with column
    /// titles, which the first pass overwrites.
    /// </summary>
    string[] RowData = new string[5];

    // Objects List
    List<GameObject> GSComponent = new List<GameObject>();
    List<GameObject> SatComponent = new List<GameObject>();

    // Checkboxes
    List<GameObject> GSCheck = new List<GameObject>();
    List<GameObject> SatCheck = new List<GameObject>();

    // Wait Delay
    WaitForSeconds Wait = new WaitForSeconds(0.025f);

    // Start is called before the first frame update
    void Start()
    {
        FromTime = DateTime.UtcNow;
        ToTime = FromTime.AddDays(2);

        TimeLeft = ToTime.Subtract(FromTime).TotalMinutes;

        PassController = OverPassController.Instance;

        FromTimeText.text = FromTime.ToString("dd-MMM-yyyy HH:mm:ss");
        ToTimeText.text = ToTime.ToString("dd-MMM-yyyy HH:mm:ss");

        CSV.onClick.AddListener(() => { CsvExport(); });
        // A calculation still running is stopped first, so only one fills the table.
        CalculateButton.onClick.AddListener(() => { StopAllCoroutines(); StartCoroutine(Calculate()); });

        // Clears Data and disables the export button until a calculation produces rows.
        CsvReset();
    }

    public void AddSat(GameObject obj)
    {
        // The name goes on the entry's third child; the Toggle on the entry's root decides whether
        // Calculate includes this satellite.
        GameObject Sat = Instantiate(Button, SatList.transform);
        Sat.transform.GetChild(2).GetComponent<Text>().text = obj.name;

        // Both lists grow together so SatComponent[i] and SatCheck[i] refer to the same satellite.
        SatComponent.Add(obj);
        SatCheck.Add(Sat);
    }

    public void AddGs(GameObject obj)
    {
        GameObject Gs = Instantiate(Button, GsList.transform);
        Gs.transform.GetChild(2).GetComponent<Text>().text = obj.name;

        GSComponent.Add(obj);
        GSCheck.Add(Gs);
    }

    public void RemoveGS(GameObject obj)
    {
        // The index from the object list locates its checkbox; both entries are then removed so
        // the parallel lists stay aligned.
        int index = GSComponent.IndexOf(obj);

        Destroy(GSCheck[index]);

        GSCheck.RemoveAt(index);
        GSComponent.Remove(obj);
    }

    public void RemoveSat(GameObject obj)
    {
        int index = SatComponent.IndexOf(obj);

        Destroy(SatCheck[index]);

        SatCheck.RemoveAt(index);
        SatComponent.Remove(obj);
    }

    public void SetFromDate(DateTime time)
    {
        FromTime = time;
        FromTimeText.text = FromTime.ToString("dd-MMM-yyyy HH:mm:ss");

        // A start at or after the end pushes the end one day past the start, so the window keeps a
        // positive length.
        if (FromTime >= ToTime)
        {
            ToTime = FromTime.AddDays(1);
            ToTimeText.text = ToTime.ToString("dd-MMM-yyyy HH:mm:ss");
        }

        TimeLeft = ToTime.Subtract(FromTime).TotalMinutes;
    }

    public void SetToDate(DateTime time)
    {
        ToTime = time;
        ToTimeText.text = ToTime.ToString("dd-MMM-yyyy HH:mm:ss");

        // Mirrors SetFromDate: an end at or before the start pulls the start back one day.
        if (FromTime >= ToTime)
        {
            FromTime = ToTime.AddDays(-1);
            FromTimeText.text = FromTime.ToString("dd-MMM-yyyy HH:mm:ss");
        }

        TimeLeft = ToTime.Subtract(FromTime).TotalMinutes;
    }

    public void JulianToggleClicked()
    {
        // Recalculates only when results exist, so the table is rebuilt in the other date format;
        // StopAllCoroutines ends any run still going.
        if (Data.Count > 0)
        {
            StopAllCoroutines();
            StartCoroutine(Calculate());
        }
    }

    IEnumerator Calculate()
    {
        CsvReset();

        SatText.text = string.Empty;
        AOStext.text = string.Empty;
        LOStext.text = string.Empty;
        GSText.text = string.Empty;
        DurationText.text = string.Empty;

        // Returns the scrollbar to its value-1 end while the table is rebuilt.
        scroll.value = 1;

        for (int g = 0; g <= GSComponent.Count - 1; g++)
        {
            CurrentGS = GSComponent[g].GetComponent<GroundstationPropagator>();

            if (!GSCheck[g].GetComponent<Toggle>().isOn)
            {
                continue;
            }

            for (int s = 0; s <= SatComponent.Count - 1; s++)
            {
                if (!SatCheck[s].GetComponent<Toggle>().isOn)
                {
                    continue;
                }

                CurrentSat = SatComponent[s].GetComponent<SatellitePropagator>();

                // Clearing AOS and LOS first means only times written during this run count as a
                // pass; crashed satellites are skipped after this reset.
                CurrentSat.AOS = DateTime.MinValue;
                CurrentSat.LOS = DateTime.MinValue;

                if (CurrentSat.Crashed)
                {
                    continue;
                }

                // One iteration per minute; because TimeLeft is a double, a 90.5-minute window
                // runs i from 0 to 90.
                for (int i = 0; i < TimeLeft; i++)
                {
                    // Every 1440 steps, including i = 0, the coroutine waits 0.025 s so the UI can
                    // update; the two-day default of 2880 minutes yields at i = 0 and 1440.
                    if (i % 1440 == 0)
                    {
                        yield return Wait;
                    }

                    // The pair is handed to the controller through its fields before each
                    // CalculatePasses call.
                    PassController.CurrentSat = CurrentSat;
                    PassController.CurrentGS = CurrentGS;

                    PassController.CalculatePasses(FromTime.AddMinutes(i), 0);

                    // A pass is recorded only once both AOS and LOS have been set on the
                    // satellite.
                    if (CurrentSat.AOS != DateTime.MinValue && CurrentSat.LOS != DateTime.MinValue)
                    {
                        RowData[0] = SatComponent[s].name.TrimEnd();

                        if (julianDateMode.isOn)
                        {
                            // Julian Date Method
                            // A dot as the decimal separator whatever the locale, as the CSV's commas need.
                            RowData[1] = (CurrentSat.AOS.ToOADate() + 2415018.5).ToString(System.Globalization.CultureInfo.InvariantCulture);
                            RowData[2] = (CurrentSat.LOS.ToOADate() + 2415018.5).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            RowData[1] = CurrentSat.AOS.ToString("dd-MMM-yyyy HH:mm:ss");
                            RowData[2] = CurrentSat.LOS.ToString("dd-MMM-yyyy HH:mm:ss");
                        }

                        RowData[3] = GSComponent[g].name;

                        // Adding the span to DateTime.MinValue lets it be formatted as HH:mm:ss; a
                        // 1 h 5 min 30 s pass shows 01:05:30, and a pass of 24 hours or more shows
                        // only the hours beyond whole days.
                        ToDuration = DateTime.MinValue + CurrentSat.LOS.Subtract(CurrentSat.AOS);
                        RowData[4] = ToDuration.ToString("HH:mm:ss");

                        SatText.text += RowData[0] + "\n";
                        AOStext.text += RowData[1] + "\n";
                        LOStext.text += RowData[2] + "\n";
                        GSText.text += RowData[3] + "\n";
                        DurationText.text += RowData[4] + "\n";

                        // Columns are joined with ", " and the station name is trimmed; this
                        // string is what CsvExport writes.
                        Data.Add(RowData[0] + ", " + RowData[1] + ", " + RowData[2] + ", " + RowData[3].Trim() + ", " + RowData[4]);

                        // Resetting lets a later minute's call find the satellite's next pass.
                        CurrentSat.AOS = DateTime.MinValue;
                        CurrentSat.LOS = DateTime.MinValue;
                    }
                }
            }
        }

        // Export becomes available only when at least one pass was found.
        if (Data.Count > 0)
        {
            CSV.interactable = true;
        }
        else
        {
            CSV.interactable = false;
        }
    }

    void CsvReset()
    {
        Data.Clear();

        RowData[0] = "Satellite";
        RowData[1] = "AOS";
        RowData[2] = "LOS";
        RowData[3] = "Ground Station";
        RowData[4] = "Duration";

        CSV.interactable = false;
    }

    public void CsvExport(string path = "")
    {
        StringBuilder CsvFile = new StringBuilder();

        CsvFile.AppendLine("Satellite,AOS,LOS,Ground Station, Duration");

        for (int i = 0; i < Data.Count; i++)
        {
            CsvFile.AppendLine(Data[i]);
        }

        StreamWriter sw;

        // The name from the box loses everything from its first dot and gets ".csv"; "passes.txt"
        // becomes "/passes.csv" under the chosen folder.
        string fileName = "/" + fileNameBox.text;
        if (fileName.Contains("."))
        {
            fileName = fileName.Substring(0, fileName.IndexOf('.'));
        }

        // If no specified path, download to application data path
        if (path == string.Empty)
        {
            // The CSV button calls CsvExport with no argument, so that path writes under
            // Application.dataPath.
            sw = File.CreateText(Application.dataPath + fileName + ".csv");
        }
        else
        {
            sw = File.CreateText(path + fileName + ".csv");
        }

        sw.WriteLine(CsvFile);

        sw.Close();
    }
}
