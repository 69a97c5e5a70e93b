/*
 * Edits the ground station that the main camera is targeting. Each time the window is enabled, the
 * station's name, latitude, longitude and FOV are copied into the input fields. Every change to
 * the three numeric fields reruns Validate, which colours the fields and enables or disables the
 * save button. Saving writes the fields back, calls SetPos and Modify on the station, passes a
 * summary to the HudManager and closes the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EditGroundStation : MonoBehaviour
{
    public InputField nameField;
    public InputField latitudeField, longitudeField, FOVField;
    public Button saveButton;
    private bool Failed;
    private GroundstationPropagator GSP;
    private CameraControl cam;
    public HudManager Manager;
    
    void Awake()
    {
        latitudeField.onValueChanged.AddListener((a) => {Validate(); });
        longitudeField.onValueChanged.AddListener((a) => {Validate(); });
        FOVField.onValueChanged.AddListener((a) => {Validate(); });
        saveButton.onClick.AddListener(()=> { SaveChanges(); });
        // Awake runs before the first OnEnable, so cam is set before Initialize reads it.
        cam = Camera.main.GetComponent<CameraControl>();
    }

    void OnEnable()
    {
        Initialize();
    }

    void Initialize()
    {
        GSP = cam.GetTarget().GetComponent<GroundstationPropagator>();
        // Setting the field texts fires their onValueChanged listeners, so Validate runs here and
        // the save button state matches the loaded values.
        nameField.text = GSP.name;
        latitudeField.text = GSP.Lat.ToString();
        longitudeField.text = GSP.Long.ToString();
        FOVField.text = GSP.FOV.ToString();
    }

    public void SaveChanges()
    {
        // GSP stays unset if Initialize never ran or the target had no GroundstationPropagator; in
        // that case nothing is saved.
        if (!GSP)
        {
            print("Initialize was not run on this groundstation. Evteno's fault.");
            return;
        }

        GSP.name = nameField.text;
        // The values are read as Validate read them: an empty or non-numeric latitude or longitude
        // is 0, and an empty FOV is 90.
        Double.TryParse(latitudeField.text, out GSP.Lat);
        Double.TryParse(longitudeField.text, out GSP.Long);
        if (FOVField.text.Length == 0)
        {
            GSP.FOV = 90;
        }
        else
        {
            Double.TryParse(FOVField.text, out GSP.FOV);
        }
        GSP.SetPos();
        GSP.Modify();
        
        string info = GSP.Lat.ToString() + "\n \n" +
                      GSP.Long.ToString() + "\n \n" +
                      GSP.Elevation.ToString() + "\n \n";
        Manager.SetInfo(GSP.name, 1, info);
        gameObject.SetActive(false);
    }
   
    void Validate()
    {
        Failed = false;
        
        // When TryParse rejects a text it leaves 0. That passes the latitude and longitude ranges
        // but fails the FOV range: an FOV of "abc" gives 0 and turns red, while an empty FOV
        // counts as 90 and passes.
        Double.TryParse(latitudeField.text, out var Lat);
        Double.TryParse(longitudeField.text, out var Long);

        double FOVValue;

        if (FOVField.text.Length == 0)
        {
            FOVValue = 90;
        }
        else
        {
            Double.TryParse(FOVField.text, out FOVValue);
        }
        
        if (Long >= -180 && Long <= 180)
        {
            longitudeField.textComponent.color = Color.black;
        }
        else
        {
            Failed = true;
            longitudeField.textComponent.color = Color.red;
        }
        if (Lat >= -90 && Lat <= 90)
        {
            latitudeField.textComponent.color = Color.black;
        }
        else
        {
            Failed = true;
            latitudeField.textComponent.color = Color.red;
        }
        if (FOVValue >= 1 && FOVValue <= 170)
        {
            FOVField.textComponent.color = Color.black;
        }
        else
        {
            Failed = true;
            FOVField.textComponent.color = Color.red;
        }
        
        if (Failed == true)
        {
            saveButton.interactable = false;
        }
        else
        {
            saveButton.interactable = true;
        }
    }
}
