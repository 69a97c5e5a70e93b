/*
 * Data classes for what the program places and saves: ground stations with a position and field of
 * view, satellites with two element lines, and a catalog scene holding both lists. TleRequest
 * mirrors one page of the catalog download that ApiSat requests and later writes back out in full.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
//-----------classes for Ground Station---------//
[Serializable]
public class GSData
{
    public string name { get; set; }
    public double latitude { get; set; }
    public double longitude { get; set; }
    public double fov { get; set; }
    public int planet { get; set; }
    public bool favourite { get; set; }
}

//-----------classes for Satellite---------//
[Serializable]
public class SatData
{
    public string name { get; set; }
    public string line1 { get; set; }
    public string line2 { get; set; }
    public double fov { get; set; }
    public int model { get; set; }
    public int planet { get; set; }
    public bool favourite { get; set; }
}
//-----------classes for Catalog---------//

[Serializable]
public class SavedScene
{
    /// <summary>
    /// Both lists start empty, so a new scene serializes as two empty arrays rather than nulls.
    /// </summary>
    public List<SatData> Satellite = new List<SatData>();
    public List<GSData> Groundstation = new List<GSData>();
}

[Serializable]
public class TleRequest
{

    public int page { get; set; }
    public string request_time { get; set; }
    public string retrieval_time { get; set; }
    /// <summary>
    /// ApiSat replaces this page's list with every result gathered across pages before saving.
    /// </summary>
    public List<SatTleResult> tle_results { get; set; }
    public int total_pages { get; set; }
}

[Serializable]
public class SatTleResult
{
    
    public string last_updated { get; set; }
    public int norad_cat_id { get; set; }
    public string object_type { get; set; }
    public string tle_line_0 { get; set; }
    public string tle_line_1 { get; set; }
    public string tle_line_2 { get; set; }

}
