/*
 * Loads telemetry series and per-part metric definitions from two text resources and uses them to
 * fill a telemetry panel, open graphs and list parts out of limits. GetData must run first: it
 * hand-splits longForm into arrNames and data, one float array per series, and
 * satSearchStyleClassif into part3DNames plus per-part arrays of metric names, units, minimum and
 * maximum limits and flags saying whether each limit was given, all sharing index i. The other
 * methods match metric names to series names case-insensitively and judge each metric by the first
 * sample of its series.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using UnityEngine.Events;

public class TelemData : MonoBehaviour
{
    public GameObject exceptionCauser;

    public GameObject telemPanel;
    public GameObject telemScrView;
    public GameObject telemScrCont;
    public GameObject telemEntry;
    public GameObject graphPanel;
    public GameObject upArrow;
    public GameObject downArrow;
    public GraphDrawing telemGraph;

    /// <summary>
    /// One array per series, index-aligned with arrNames.
    /// </summary>
    private List<float[]> data = new List<float[]>();
    private List<string> arrNames = new List<string>();
    /// <summary>
    /// Scratch buffer reused for each series while parsing.
    /// </summary>
    private List<float> dataPoints = new List<float>();
    private List<string> part3DNames = new List<string>();
    private List<string[]> allTelNames = new List<string[]>();
    private List<string[]> allTelUnits = new List<string[]>();
    private List<float[]> allMinVals = new List<float[]>();
    /// <summary>
    /// True where a metric gave minimum_value; a limit is checked only when its flag is set, so the
    /// 0 placeholder never acts as a limit.
    /// </summary>
    private List<bool[]> assMinVals = new List<bool[]>();
    private List<float[]> allMAXVals = new List<float[]>();
    private List<bool[]> assMAXVals = new List<bool[]>();
    /// <summary>
    /// Mirrors the latest result of CreateAlert.
    /// </summary>
    public string[] alerts;
    private List<string> alertParts = new List<string>();

  public void GetData()
    {
        allTelNames.Clear();
        allTelUnits.Clear();
        allMinVals.Clear();
        assMinVals.Clear();
        allMAXVals.Clear();
        assMAXVals.Clear();
        part3DNames.Clear();
        data.Clear();
        arrNames.Clear();
        TextAsset jsonText = Resources.Load<TextAsset>("_DataFiles/longForm");
        char[] splitChars = { '[', ']' };
        // Splitting on brackets puts array contents at odd indexes and the text between arrays,
        // which holds the keys, at even ones. Example: {"a":[1,2],"b":[3]} gives {"a": then 1,2
        // then ,"b": then 3 then }; this relies on arrays not being nested.
        string[] words = jsonText.text.Split(splitChars);

        for (int i = 1; i < words.Length; i += 2)
        {
            // An empty array gives one empty entry that fails to parse and becomes 0, so every
            // series has at least one sample and data[p][0] exists.
            string[] contentSplit = words[i].Split(',');
            dataPoints.Clear();
            for (int j = 0; j < contentSplit.Length; j++)
            {
                float dataPoint = 0;
                // Unparsable entries become 0 rather than being skipped, keeping sample positions.
                // The files use a dot as the decimal separator whatever the system's locale.
                float.TryParse(contentSplit[j], NumberStyles.Float, CultureInfo.InvariantCulture, out dataPoint);
                dataPoints.Add(dataPoint);
            }
            // ToArray copies the buffer, so clearing it for the next series leaves this one
            // intact.
            data.Add(dataPoints.ToArray());
        }

        for (int i = 0; i < words.Length; i += 2)
        {
            // Stripping braces, colons, quotes and commas leaves the bare key: ,"b": becomes b and
            // the final } becomes empty and is dropped, so arrNames[k] pairs with data[k] while
            // each array has a key before it.
            words[i] = words[i].Replace("{", string.Empty);
            words[i] = words[i].Replace("}", string.Empty);
            words[i] = words[i].Replace(":", string.Empty);
            words[i] = words[i].Replace("\"", string.Empty);
            words[i] = words[i].Replace(",", string.Empty);
            words[i] = words[i].Trim();
            if (words[i] != string.Empty)
            {
                arrNames.Add(words[i]);
            }
        }

        TextAsset partsText = Resources.Load<TextAsset>("_DataFiles/satSearchStyleClassif");
        // All spaces are removed, so part and metric names are stored without spaces and lookups
        // must use that form.
        string jsonTextContent = partsText.text.Replace(" ", string.Empty);
        string[] splitChars2 = { "]}," };
        // Each record ends where a part's attributes array closes; empty pieces are dropped.
        string[] partRecords = jsonTextContent.Split(splitChars2, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < partRecords.Length; i++)
        {
            string[] splitChars3 = { "\"attributes\"" };
            // sections[0] holds the part's own fields and sections[1] its attribute list.
            string[] sections = partRecords[i].Split(splitChars3, StringSplitOptions.RemoveEmptyEntries);
            string[] splitChars4 = { "\"name\"" };
            // The part name is the value after the first "name" key, cut at the next comma with
            // colons and quotes stripped: {"name":"Panel", gives Panel.
            string[] words5 = sections[0].Split(splitChars4, StringSplitOptions.RemoveEmptyEntries);
            string partName = words5[1];
            string[] splitChars5 = { ",", };
            string[] words6 = partName.Split(splitChars5[0][0]);
            string part = words6[0];
            part = part.Replace(":", string.Empty);
            part = part.Replace("\"", string.Empty);
            part = part.Trim();
            part3DNames.Add(part);
            string[] splitChars7 = { "\"uuid\"" };
            // Splitting on "uuid" gives one piece per metric; a piece with no "name" key adds no
            // metric.
            string[] metricPieces = sections[1].Split(splitChars7, StringSplitOptions.RemoveEmptyEntries);
            List<string> tempNameArray = new List<string>();
            List<string> tempUnitArr = new List<string>();
            List<float> tempMinArr = new List<float>();
            List<bool> tempMinBArr = new List<bool>();
            List<float> tempMAXArr = new List<float>();
            List<bool> tempMAXBArr = new List<bool>();
            for (int j = 0; j < metricPieces.Length; j++)
            {
                string metricText = metricPieces[j];
                string[] words9 = metricText.Split(splitChars4, StringSplitOptions.RemoveEmptyEntries);
                if (words9.Length > 1)
                {
                    string nameWord = words9[1];
                    string[] words10 = nameWord.Split(splitChars5[0][0]);
                    string telName1 = words10[0];
                    telName1 = telName1.Replace(":", string.Empty);
                    telName1 = telName1.Replace("\"", string.Empty);
                    telName1 = telName1.Trim();
                    tempNameArray.Add(telName1);
                    // Each metric starts with unit "-", limits 0 and both flags false; the unit
                    // and limit blocks below overwrite the last added metric, so they apply to the
                    // metric named in the same piece.
                    float minVal = 0;
                    bool assMin = false;
                    string unitText = "-";
                    tempMinArr.Add(minVal);
                    tempMinBArr.Add(assMin);
                    tempMAXArr.Add(minVal);
                    tempMAXBArr.Add(assMin);
                    tempUnitArr.Add(unitText);
                }
               string[] splitChars6 = { "\"measurement_unit\"" };
                string[] words7 = metricText.Split(splitChars6, StringSplitOptions.RemoveEmptyEntries);
                if (words7.Length > 1)
                {
                    string unitWord = words7[1];
                    string[] words10 = unitWord.Split(splitChars5[0][0]);
                    string unitName1 = words10[0];
                    unitName1 = unitName1.Replace(":", string.Empty);
                    unitName1 = unitName1.Replace("\"", string.Empty);
                    unitName1 = unitName1.Trim();
                    tempUnitArr[tempUnitArr.Count - 1] = unitName1;
                }
                string[] splitChars8 = { "\"minimum_value\"" };
                string[] words11 = metricText.Split(splitChars8, StringSplitOptions.RemoveEmptyEntries);
                if (words11.Length > 1)
                {
                    string minWord = words11[1];
                    string[] words10 = minWord.Split(splitChars5[0][0]);
                    string minText = words10[0];
                    minText = minText.Replace(":", string.Empty);
                    minText = minText.Replace("\"", string.Empty);
                    minText = minText.Trim();
                    float minValue = 0;
                    // A minimum_value key sets the flag even when its text fails to parse, leaving
                    // a limit of 0.
                    float.TryParse(minText, NumberStyles.Float, CultureInfo.InvariantCulture, out minValue);
                    tempMinArr[tempMinArr.Count - 1] = minValue;
                    tempMinBArr[tempMinBArr.Count - 1] = true;
                }
                string[] splitChars9 = { "\"maximum_value\"" };
                string[] words12 = metricText.Split(splitChars9, StringSplitOptions.RemoveEmptyEntries);
                if (words12.Length > 1)
                {
                    string maxWord = words12[1];
                    string[] words10 = maxWord.Split(splitChars5[0][0]);
                    string maxVal = words10[0];
                    maxVal = maxVal.Replace(":", string.Empty);
                    maxVal = maxVal.Replace("\"", string.Empty);
                    maxVal = maxVal.Trim();
                    float maxValue = 0;
                    float.TryParse(maxVal, NumberStyles.Float, CultureInfo.InvariantCulture, out maxValue);
                    tempMAXArr[tempMAXArr.Count - 1] = maxValue;
                    tempMAXBArr[tempMAXBArr.Count - 1] = true;
                }

            }
            // One entry per part in every list, keeping them aligned with part3DNames.
            allTelNames.Add(tempNameArray.ToArray());
            allTelUnits.Add(tempUnitArr.ToArray());
            allMinVals.Add(tempMinArr.ToArray());
            assMinVals.Add(tempMinBArr.ToArray());
            allMAXVals.Add(tempMAXArr.ToArray());
            assMAXVals.Add(tempMAXBArr.ToArray());
        }
    }

    public void DisplayTelem(string pName)
    {
        ClearEntries();
        for (int i = 0; i < part3DNames.Count; i++)
        {
            if (pName.Equals(part3DNames[i], StringComparison.OrdinalIgnoreCase))
            {
                // Parts with up to three metrics use the fixed panel, more go into the scrolling
                // list; each part record with a matching name adds its own entries.
                if (allTelNames[i].Length <= 3)
                {
                    telemPanel.SetActive(true);
                    telemScrView.SetActive(false);
                    CreateTelB(false, i, allTelNames[i]);
                }
                else
                {
                    telemPanel.SetActive(false);
                    telemScrView.SetActive(true);
                    CreateTelB(true, i, allTelNames[i]);
                }
               
            }
        }
    }

    public void CreateTelB(bool moreThanThree, int i, string[] telemWords)
    {
        float value = 0;
        for (int j = 0; j < telemWords.Length; j++)
        {
            // NaN until a data array matches, so a metric with no data raises no alert, as in
            // CreateAlert.
            value = float.NaN;
            // Child 0 of the entry shows the name, 1 the value, 2 the unit, and 3 is the
            // out-of-limit marker.
            Transform telemButton = Instantiate(telemEntry).GetComponent<Transform>();
            string name = telemWords[j];
            telemButton.GetChild(0).GetComponent<Text>().text = name;
            // name is declared inside the loop, so each button's delegate captures its own metric
            // name.
            telemButton.GetComponent<Button>().onClick.AddListener(delegate { ShowGraph(name); });
            if (moreThanThree)
            {
                telemButton.SetParent(telemScrCont.transform);
            }
            else
            {
                telemButton.SetParent(telemPanel.transform);
            }

            // The value shown is the first sample of the series; if several series match, the last
            // wins, and with none the value text keeps the prefab's content.
            for (int p = 0; p < arrNames.Count; p++)
            {
                if (telemWords[j].Equals(arrNames[p], StringComparison.OrdinalIgnoreCase))
                {
                    value = data[p][0];
                    telemButton.GetChild(1).GetComponent<Text>().text = value.ToString();
                }
            }
            telemButton.GetChild(2).GetComponent<Text>().text = allTelUnits[i][j];
            // Any comparison with NaN is false, so a metric without data never shows the marker.
            if ((value < allMinVals[i][j] && assMinVals[i][j]) || (value > allMAXVals[i][j] && assMAXVals[i][j]))
                telemButton.GetChild(3).gameObject.SetActive(true);
            else
                telemButton.GetChild(3).gameObject.SetActive(false);

            Vector2 tempSizeDelta = telemButton.parent.GetComponent<RectTransform>().sizeDelta;
            // Entry width is the parent's width minus 50 and height one eighth of that: a 450-wide
            // parent gives 400 by 50.
            telemButton.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(tempSizeDelta.x - 50, (tempSizeDelta.x - 50) / 8);
            // SetParent keeps world scale, so local scale is reset to one after parenting.
            telemButton.localScale = Vector3.one;
        }

    }

    public void ShowGraph(string metricName)
    {
        int partIndex = 0;
        int metricIndex = 0;
        bool doMinMAX = false;
        // The panel opens with its GraphUp animation and the arrows swap before any lookup, even
        // when no series matches.
        graphPanel.SetActive(true);
        graphPanel.GetComponent<Animator>().enabled = true;
        graphPanel.GetComponent<Animator>().Play("GraphUp");
        upArrow.SetActive(false);
        downArrow.SetActive(true);

        // Finds the part and index of the metric for its limits; with several matches the last is
        // used, with none doMinMAX stays false.
        for (int i = 0; i < allTelNames.Count; i++)
        {
            for (int j = 0; j < allTelNames[i].Length; j++)
            {
                if (metricName.Equals(allTelNames[i][j], StringComparison.OrdinalIgnoreCase))
                {
                    partIndex = i;
                    metricIndex = j;
                    doMinMAX = true;
                }
            }
        }

        // Every series whose name matches is drawn, with the metric's unit and limits when found,
        // otherwise with unit "-" and no limits.
        for (int p = 0; p < arrNames.Count; p++)
        {
                if (metricName.Equals(arrNames[p], StringComparison.OrdinalIgnoreCase))
                {
                if (doMinMAX)
                {
                    string[] units = allTelUnits[partIndex];
                    float[] min = allMinVals[partIndex];
                    bool[] minB = assMinVals[partIndex];
                    float[] max = allMAXVals[partIndex];
                    bool[] maxB = assMAXVals[partIndex];
                    telemGraph.Drawing(metricName, data[p], units[metricIndex], min[metricIndex], minB[metricIndex], max[metricIndex], maxB[metricIndex]);
                }
                else
                {
                    telemGraph.Drawing(metricName, data[p], "-", 0, false, 0, false);
                }
            } 
        }
    }


    public void CreateAlert(out string[] partAlerts)
    {
        alertParts.Clear();

        for (int i = 0; i < part3DNames.Count; i++)
        {
            for (int j = 0; j < allTelNames[i].Length; j++)
            {
                    // A part is added once per out-of-limit metric and matching series, so it can
                    // appear more than once.
                    for (int p = 0; p < arrNames.Count; p++)
                {
                    if (allTelNames[i][j].Equals(arrNames[p], StringComparison.OrdinalIgnoreCase))
                    {
                        // Only the first sample is checked, against each limit whose flag is set.
                        if ((data[p][0] < allMinVals[i][j] && assMinVals[i][j]) || (data[p][0] > allMAXVals[i][j] && assMAXVals[i][j]))
                        {
                            alertParts.Add(part3DNames[i]);
                        }
                    }
                }
            }
        }
        partAlerts = alertParts.ToArray();
        alerts = partAlerts;
    }


    public void ClearEntries()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and every child is reached; entries created later in the same frame sit beside the old
        // ones until then.
        for (int i = 0; i < telemPanel.transform.childCount; i++)
        {
            Destroy((telemPanel.transform.GetChild(i).gameObject));
        }
        for (int i = 0; i < telemScrCont.transform.childCount; i++)
        {
            Destroy((telemScrCont.transform.GetChild(i).gameObject));
        }
    }

 }
