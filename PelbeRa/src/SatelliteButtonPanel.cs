/*
 * Builds one button per satellite object in existingSat and tracks which one the user picked.
 * Clicking a button resets every button to the prefab's colours, stores that button's satellite as
 * selected and then paints the button green, so one highlighted button remains. When nothing has
 * been picked, GetSelected and CreateSatellite fall back to the first entry of existingSat.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Assertions.Must;
using UnityEngine.UI;

public class SatelliteButtonPanel : MonoBehaviour
{
    public Button blankButtonPrefab;

    public AddSatElements satelliteCreator;
    private const string acceptableExtention = ".prefab";
    private string directory;


    public GameObject[] existingSat;
    private GameObject selectedSatellite;
    private Button[] ButtonList;
    private ColorBlock DefaultCol;
    private ColorBlock HighlightedCol;
    
    
    // Use this for initialization
    void Start()
    {
        DefaultCol = blankButtonPrefab.colors;
        // Only the normal and highlighted colours and the multiplier are set; the other ColorBlock
        // members keep their default values.
        HighlightedCol.normalColor = new Color(0 ,0.700000f, 0 ,1 );
        HighlightedCol.highlightedColor = HighlightedCol.normalColor;
        HighlightedCol.colorMultiplier = 1;
        
        ButtonList = new Button[existingSat.Length];
        
        PopulateList();
    }

    private void PopulateList()
    {
        for (int i = 0; i < existingSat.Length; i++)
        {
            Transform Obj = Instantiate(blankButtonPrefab, transform).transform;

            // satellite and Obj are declared inside the loop, so each click listener captures its
            // own button and satellite rather than the last ones.
            GameObject satellite = existingSat[i];
            Obj.GetChild(0).GetComponent<Text>().text = satellite.name;
            
            Obj.GetComponent<Button>().onClick.AddListener(() =>
            {
                SetSelected(satellite);
                Obj.GetComponent<Button>().colors = HighlightedCol;
            });
            ButtonList[i] = Obj.GetComponent<Button>();
        }
    }

    public void SetSelected(GameObject file)
    {
        for (int i = 0; i < ButtonList.Length; i++)
        {
            ButtonList[i].colors = DefaultCol;
        }
        selectedSatellite = file;
    }

    public GameObject GetSelected()
    {
        if (selectedSatellite != null)
        {
            return selectedSatellite; 
        }
        
        // This fallback needs existingSat to hold at least one entry.
        return existingSat[0];
    }

    public void CreateSatellite()
    {
        if (selectedSatellite != null)
        {
            satelliteCreator.CreateTLE(selectedSatellite);    
        }
        else
        {
            satelliteCreator.CreateTLE(existingSat[0]);
        }

        // The creator's object is deactivated after the call, whichever satellite was used.
        satelliteCreator.gameObject.SetActive(false);
    }

    void CustomeAdd()
    {
        directory = new DirectoryInfo(Application.dataPath).ToString() + "/Resources/SatellitePrefabs/";
        string[] files = Directory.GetFiles(directory);

        for (int i = 0; i < files.Length; i++)
        {
            FileInfo file = new FileInfo(files[i]);
            if (acceptableExtention == file.Extension.ToLower())
            {
                GameObject Obj = Instantiate(blankButtonPrefab, transform).gameObject;
                string fileName = Path.GetFileNameWithoutExtension(file.Name);
                
                Obj.transform.GetChild(0).GetComponent<Text>().text = fileName;
                
                Obj.GetComponent<Button>().onClick.AddListener(() => { SetSelected(Obj); });
            }
        }
    }

    public GameObject LoadSelectedPrefab()
    {
        // The prefab is looked up in Resources under SatellitePrefabs by the selected object's
        // name, so the prefab must share that name. Unlike GetSelected, there is no fallback to
        // existingSat[0].
        return Resources.Load<GameObject>("SatellitePrefabs/" + (selectedSatellite != null ? selectedSatellite.name : ""));
    }
}
