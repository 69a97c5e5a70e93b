using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton owning floating text labels and repositioning them each frame while its canvas shows.
/// </summary>
public class LabelManager : MonoBehaviour {

    private static LabelManager _instance;

    public GameObject TextLabel;
    /// <summary>
    /// Static so the static toggles can reach it; it holds the canvas of the instance that is kept.
    /// </summary>
    static Canvas canvas;

    private List<TextLabel> FloatingText = new List<TextLabel>();

    public static LabelManager Instance { get { return _instance; } }

     
    // Use this for initialization
    void Awake()
    {

        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            _instance = this;
        }

        canvas = GetComponent<Canvas>();
    }

    // Update is called once per frame
    void Update () {

        // Positions are skipped while hidden, so labels may jump once shown again.
        if (canvas.enabled)
        {
            for (int i = 0; i < FloatingText.Count; i++)
            {
                FloatingText[i].UpdatePos();
            }
        }

        
	}


    /// <summary>
    /// Labels must be removed through Delete so the update list drops them before they are
    /// destroyed.
    /// </summary>
    public GameObject Create()
    {

        GameObject label =Instantiate(TextLabel);
        label.transform.SetParent(transform);
        FloatingText.Add(label.GetComponent<TextLabel>());

        return label;


    }

    public void Delete(GameObject label)
    {
        FloatingText.Remove(label.GetComponent<TextLabel>());
        Destroy(label);
    }



    public static void ToggleVisibility()
    {
        canvas.enabled = !canvas.enabled;
    }

    public static void ToggleVisibility(bool visible)
    {
        canvas.enabled = visible;
    }
}
