using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings page. Current Settings include Resolution, antialiasing and texture quality.
/// </summary>
public class Settings : MonoBehaviour
{
    Resolution[] res;
    Display[] monitor;
    int ResIndex, MonitorIndex;

    // Start is called before the first frame update
    void Start()
    {
        res = Screen.resolutions;
        monitor = Display.displays;
        print(Display.displays.Length);
        for(int i = 0; i < res.Length; i++)
        {
            print(res[i].width + "x" + res[i].height);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Keys are polled every frame, so each setting changes on the key press itself.
        Resolution();
        AntiAliasing();
        TextureQuality();
    }

    /// <summary>
    /// masterTextureLimit skips that many top mip levels: 0 gives full size, 1 half, 2 quarter, 3
    /// an eighth.
    /// </summary>
    void TextureQuality()
    {
        if (Input.GetKeyDown(KeyCode.U))//fullres - problems with satellites being shown
            QualitySettings.masterTextureLimit = 0;
        if (Input.GetKeyDown(KeyCode.I))//halfres
            QualitySettings.masterTextureLimit = 1;
        if (Input.GetKeyDown(KeyCode.O))//quarterres
            QualitySettings.masterTextureLimit = 2;
        if (Input.GetKeyDown(KeyCode.P))//lowest - not recommended
            QualitySettings.masterTextureLimit = 3;
    }

    /// <summary>
    /// Unity accepts only 0, 2, 4 or 8 multisample counts; 0 turns MSAA off.
    /// </summary>
    void AntiAliasing()
    {
        if (Input.GetKeyDown(KeyCode.H))
            QualitySettings.antiAliasing = 0;//full screens
        if (Input.GetKeyDown(KeyCode.J))
            QualitySettings.antiAliasing = 2;//excellent quality - pixel purple on satellites
        if (Input.GetKeyDown(KeyCode.K))
            QualitySettings.antiAliasing = 4;//great for aesthetic but detrimental to framerate
        if (Input.GetKeyDown(KeyCode.L))
            QualitySettings.antiAliasing = 8;//will break framerate 
    }

    void Resolution()
    {
        if (Input.GetKeyDown(KeyCode.V))
            Screen.SetResolution(1920, 1080, Screen.fullScreen);
        if (Input.GetKeyDown(KeyCode.B))
            Screen.SetResolution(1280, 720, Screen.fullScreen);
        if (Input.GetKeyDown(KeyCode.M))
            FullScreen(!Screen.fullScreen);
    }

    /// <summary>
    /// Keeps the current width and height and only switches between fullscreen and windowed.
    /// </summary>
    void FullScreen(bool value)
    {
        Screen.SetResolution(Screen.width, Screen.height, value);
    }


    /// <summary>
    /// Monitor must be a valid index into Display.displays, or this throws. The resolution used is
    /// the display's native system size.
    /// </summary>
    void MonitorSwitch(int Monitor)
    {
        //save monitor choice
        PlayerPrefs.SetInt("UnitySelectMonitor", Monitor);

        Display disp = Display.displays[Monitor];
        int width = disp.systemWidth;
        int height = disp.systemHeight;             //sets resolution of full screen monitors to your resolution, not theirs
        Screen.SetResolution(width, height, Screen.fullScreen);
    }
}
