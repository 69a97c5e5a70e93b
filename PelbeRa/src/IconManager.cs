/*
 * Keeps one scene-wide instance, destroying later duplicates, and creates copies of the IconLabel
 * prefab parented under its own transform, returning each new object.
 */
using UnityEngine;

public class IconManager : MonoBehaviour {
    private static IconManager _instance;

    public GameObject IconLabel;

    public static IconManager Instance { get { return _instance; } }


    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
        }
    }





    public GameObject Create()
    {

        return Instantiate(IconLabel, transform);


    }
}
