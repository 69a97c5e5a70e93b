/*
 * Loads asteroid orbit data from a comma-separated text resource and creates one billboard per
 * data row, keeping a single instance that survives scene loads. Load runs as a coroutine: it
 * splits the text into rows, stores each row's fields in the shared lineData field, and then calls
 * LoadOneAsteroid, which spawns the prefab under this object and parses those fields. ShowOrDelete
 * is a toggle keyed by that row number: a tracked asteroid is removed through Delete, and any
 * other asteroid gets Clicked.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;

public class AsteroidManager : MonoBehaviour {

    public GameObject newAsteroid;
    WaitForSeconds wait = new WaitForSeconds(0.01f);
    string[] lineData;
    public float progress;
    public AsteroidBillboard[] list;

    private static AsteroidManager _instance;

    public static AsteroidManager Instance
    {
        get
        {
            return _instance;
        }

    }

    void Awake()
    {

        // The first instance keeps itself and persists, and any later copy destroys its own
        // GameObject.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (_instance != this)
        {
            Destroy(this.gameObject);
        }
       
    }

    // Use this for initialization
    public IEnumerator Load() {

        var raw = Resources.Load<TextAsset>("_DataFiles/Asteroid");
        string[] dataText = raw.text.Split("\n"[0]);
        // Sized to the full row count, so row i lands at list[i]; index 0 and the last index are
        // never filled.
        list = new AsteroidBillboard[dataText.Length];
        Debug.Log("Asteroid radius not set");
        // Skips the first row and the last split element: with 1002 elements, rows 1 to 1000 are
        // loaded.
        for (int i = 1; i < dataText.Length - 1; i++)
                    {
            // lineData must be set here before LoadOneAsteroid runs, because that method reads the
            // field rather than taking a parameter.
            lineData = dataText[i].Trim().Split(","[0]);
            LoadOneAsteroid(i);
            // Never reaches 1: with 1002 elements the last value is 1000/1002, about 0.998.
            progress = (float)i / dataText.Length;
            // Gives up the frame after every 500 rows, so a large file loads across several
            // frames.
            if (i % 500 == 0) {
                yield return wait;
            }

        }

    }
    /// <summary>
    /// lineData must hold the fields for row iter. Its ten comma-separated columns are read in
    /// fixed order, with a dot as the decimal separator whatever the system's locale.
    /// </summary>
    void LoadOneAsteroid(int iter)
    {
        GameObject asteroid = Instantiate(newAsteroid, transform);
        list[iter] = asteroid.GetComponent<AsteroidBillboard>();
        // myNumber equals the list index, which is the value ShowOrDelete expects.
        list[iter].myNumber = iter; 
        list[iter].name = lineData[0];
        list[iter].SemiMajor = double.Parse(lineData[1], CultureInfo.InvariantCulture);
        list[iter].Inc = double.Parse(lineData[2], CultureInfo.InvariantCulture);
        list[iter].Ecc = double.Parse(lineData[3], CultureInfo.InvariantCulture);
        list[iter].ArgPeri = double.Parse(lineData[4], CultureInfo.InvariantCulture);
        list[iter].LongNode = double.Parse(lineData[5], CultureInfo.InvariantCulture);
        list[iter].DailyMotion = double.Parse(lineData[6], CultureInfo.InvariantCulture);
        list[iter].MeanAnamoly = double.Parse(lineData[7], CultureInfo.InvariantCulture);
        list[iter].EpochMJulDate = double.Parse(lineData[8], CultureInfo.InvariantCulture);
        list[iter].PeriodYear = double.Parse(lineData[9], CultureInfo.InvariantCulture);
    }

    public void ShowOrDelete(int itsNum)
    {
        if (list[itsNum].orbitAndTracked)
        {
            Delete(list[itsNum]);

        }
        else
        {
            list[itsNum].Clicked();
        }
    }

    public void Delete(AsteroidBillboard Asteroid)
    {
       Asteroid.orbitAndTracked = false;
       Destroy(Asteroid.orbitLine);
       LabelManager.Instance.Delete(Asteroid.myLabel);
    }
}
