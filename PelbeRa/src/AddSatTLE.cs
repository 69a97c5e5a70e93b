/*
 * Adds a satellite from a name and two raw TLE lines. AddTLE checks the field of view and then
 * each line's format in turn, and stops with a message at the first problem. Otherwise it passes
 * the filled data to Manager.Load with the panel's selection and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddSatTLE : MonoBehaviour {

    double FOV;

    public InputField Name, FovInput, TLE1, TLE2;
    public SatelliteManager Manager;
    public Button AddSat;
    public Text Error;

    public SatelliteButtonPanel buttonPanel;

    SatData data = new SatData();

    // Use this for initialization
    void Start ()
    {
        AddSat.onClick.AddListener(delegate { AddTLE(); });
        data.name = "No Name";
        // Placeholder lines that stay in data until AddTLE overwrites them.
        data.line1 = "1 25544U 98067A   17235.96491645  .00000504  00000 - 0  14863 - 4 0  9997";
        data.line2 = "2 25544  51.6378  10.4473 0004967 171.1019 343.0877 15.54186924 72299";
    }

    public void AddTLE()
    {
        Error.text = string.Empty;

        if (FovInput.text.Length == 0)
        { FovInput.text = "90.0"; }

        // An empty field has already become 90.0; text that fails to parse leaves 0, which the
        // 1-179 range check rejects.
        double.TryParse(FovInput.text, out FOV);

        if(FOV < 1 || FOV > 179)
        {
            Error.text = "Field of view range is incorrect";
            return;
        } 

        if(!OrbitTools.Tle.IsValidFormat(Name.text, OrbitTools.Tle.Line.Zero))
        {
            Error.text = "Name format is incorrect";
            return;
        }

        if(!OrbitTools.Tle.IsValidFormat(TLE1.text, OrbitTools.Tle.Line.One))
        {
            Error.text = "Line 1 format is incorrect";
            return;
        }

        if(!OrbitTools.Tle.IsValidFormat(TLE2.text, OrbitTools.Tle.Line.Two))
        {
            Error.text = "Line 2 format is incorrect";
            return;
        }

        // Applied only after the format checks, so it matters only when the line-zero check
        // accepts empty text.
        if (Name.text == string.Empty)
        { Name.text = "No Name"; }

        data.name   = Name.text;
        data.line1  = TLE1.text;
        data.line2  = TLE2.text;
        data.fov    = FOV;
        data.planet = 3;

        Manager.Load(data, buttonPanel.GetSelected());
        gameObject.SetActive(false);
    }
}
