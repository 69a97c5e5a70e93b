/*
 * Declares references to UI panels, prefabs, a slider, a camera and a model anchor, plus private
 * browsing and layout state. The class defines no methods, so these fields only hold values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SatelliteCustomiser : MonoBehaviour
{
    public Text currentDirectoryLabel;
    public RectTransform fileBrowser;
    public RectTransform checklist;
    public Text errorText;
    public Button folderButtonPrefab;
    public Button fileButtonPrefab;
    public RectTransform explosionVerificationPanel;
    public RectTransform namingAndSavingScreen;
    public InputField nameBox;
    public Slider maxExplosionDistanceSlider;
    public GameObject customModelAnchor;
    public GameObject loadingSign;
    public Camera customisationCamera;
    public List<GameObject> hideOnStartup;
    public List<string> acceptableFileFormats;

    private GameObject newlyCreatedSatellite;
    private List<Button> existingButtons = new List<Button>();
    private Vector3 buttonStartPosition;
    private Vector3 buttonSeparationDistance;
    private Dictionary<Transform, Vector3> originalLocalPositions = new Dictionary<Transform, Vector3>();
    /// <summary>
    /// Unlike existingButtons and originalLocalPositions, this dictionary has no initializer and is
    /// null until something assigns it.
    /// </summary>
    private Dictionary<string, ChecklistItem> checklistItems;
    private string rootModelDirectory;
    private string currentDirectory;
}
