/*
 * Drives the splash screen as a small state machine. It logs in, either with a stored refresh
 * token or with the typed username and password, then loads scene 2 in the background, waits for
 * asteroids and stars to load, and finally lets the scene activate. ChangeState runs each state's
 * entry work once, while Update polls the login flags and loader progress every frame to move to
 * the next state. Login results arrive through ApiHandler's LoggedIn and returnedErrorMessage. The
 * username, remember-me flag and refresh token are read from and written to settingsObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ApiSplashScreen : ApiHandler
{
    AsyncOperation sceneLoad;
    public AsteroidManager myAsteroids;
    public StarFieldCreator myStars;
    TextAsset fileData;
    float progress;

    public Button PIGISimpleButton;

    public Image loadingwheel;
    public Image mainloadingwheel;

    float timer;

    public Toggle saveToggle;
    public InputField UserField;
    public InputField PassField;
    public SplashMenuSwapper swapper;

    public Text quickLoginText;

    /// <summary>
    /// True when a non-empty refresh token was found in settings. It picks token login over
    /// password login, and is cleared when the server answers with a 401.
    /// </summary>
    bool tokenGood;

    float ongoingAsyncProgress;

    WaitForSeconds WaitTime = new WaitForSeconds(1);

    /// <summary>
    /// Starts at DONE so that the first ChangeState(STARTUP) in Start differs from the current
    /// state and runs its entry work.
    /// </summary>
    LoadState state = LoadState.DONE;

    protected override void Start()
    {

        base.Start();
        tokenGood = false;

        // Settings must be loaded before the toggle and the STARTUP state read rememberMe,
        // userNInput and refreshToken.
        settingsObject.Load();

        saveToggle.isOn = settingsObject.rememberMe;

        PIGISimpleButton.onClick.AddListener(() => { ApiLogin(); });
        ChangeState(LoadState.STARTUP);
    }


    public void ApiLogin()
    {
        // Ignored once logged in, so repeated clicks or Enter presses after success do not restart
        // login.
        if (!LoggedIn)
        {
            ChangeState(LoadState.LOGGING_IN);
        }
    }

    public void GoScene()
    {
        ChangeState(LoadState.LOADSCENE);
    }
    void ChangeState(LoadState newState)
    {
        // Asking for the current state again does nothing, which lets Update request SERVER_SLOW
        // every frame without re-running its entry work.
        if (newState != state)
        {
            state = newState;
            Debug.Log(state);
            switch (state)
            {
                case LoadState.STARTUP:
                    loadingwheel.gameObject.SetActive(false);
                    mainloadingwheel.gameObject.SetActive(false);
                    // Gives the login reply ten seconds, counted down in Update, before the
                    // message switches to waiting on the server.
                    timer = 10;
                    UserField.text = settingsObject.userNInput;
                    PassField.text = string.Empty;
                    if (settingsObject.refreshToken == string.Empty)
                    {
                        tokenGood = false;
                        Debug.Log("token null");
                    }
                    else
                    {
                        Debug.Log("token exists");

                        tokenGood = true;
                    }
                    // With remember-me on and a stored token, the quick login screen is shown with
                    // the saved username in place of the input fields.
                    if (settingsObject.rememberMe && tokenGood)
                    {
                        swapper.Swap();
                        quickLoginText.text = settingsObject.userNInput;
                    }
                    break;

                case LoadState.LOGGING_IN:
                    LoginOutputMessage.text = "Logging In";
                    UserField.interactable = false;
                    
                    PassField.interactable = false;
                    PIGISimpleButton.interactable = false;
                    saveToggle.interactable = false;
                    Debug.Log(tokenGood);
                    // The token is used only while the toggle is still on; turning it off before
                    // logging in sends the typed credentials instead.
                    if (tokenGood && saveToggle.isOn )
                    {
                        Debug.Log("attempting login with token");
                        StartCoroutine(LoginAccessToken());

                    }
                    else
                    {

                       
                        
                        StartCoroutine(ApiLoginHandler(UserField.text, PassField.text));
                    }

                    break;
                case LoadState.SERVER_SLOW:
                    LoginOutputMessage.text = "Waiting on Server";
                    break;

                case LoadState.LOGIN_BAD:
                    timer = 10;
                    // A 401 in the error text is treated as wrong credentials; any other error is
                    // shown as it came back. A rejected stored token is not tried again, so the
                    // next login sends the typed username and password.
                    if (returnedErrorMessage.Contains("401"))
                    {
                        LoginOutputMessage.text = "Incorrect <color=red>Username & Password</color>";
                        tokenGood = false;
                    }
                    else
                    {
                        LoginOutputMessage.text = returnedErrorMessage;
                    }

                    if (swapper.isQuickScreenActive())
                    {
                        swapper.Swap();
                    }

                    // Clearing the error here stops Update from taking the old message as a new
                    // failure on the next attempt.
                    returnedErrorMessage = null;
                    UserField.interactable = true;
                    PassField.interactable = true;
                    PIGISimpleButton.interactable = true;
                    saveToggle.interactable = true;
                    LoginResult = ErrorCodes.OK;
                    break;

                case LoadState.LOADASTEROIDS:
                    LoginOutputMessage.text = "Loading Asteroids";
                    StartCoroutine(myAsteroids.Load());
                    progress = 0;
                    loadingwheel.fillAmount = 0;
                    break;

                case LoadState.LOADSCENE:
                    LoginOutputMessage.text = "Loading Media " + progress + "%";
                    UserField.interactable = false;
                    PassField.interactable = false;
                    PIGISimpleButton.interactable = false;
                    loadingwheel.gameObject.SetActive(true);
                    mainloadingwheel.gameObject.SetActive(true);
                    StartCoroutine(LoadALevel(2));
                    break;

                case LoadState.LOADMATERIALS:
                    LoginOutputMessage.text = "Setting up the universe";
                    break;

                case LoadState.LOADSTARS:
                    LoginOutputMessage.text = "Loading Stars " + Math.Round(100 * loadingwheel.fillAmount) + "%";
                    StartCoroutine(myStars.Load());
                    break;

                case LoadState.DONE:
                default:
                    LoginOutputMessage.text = "Launching...";
                    // Activation was held back in LoadALevel, so allowing it here lets scene 2
                    // replace the splash scene once stars and asteroids are loaded. sceneLoad is
                    // set only by LoadALevel, so this state must come after LOADSCENE.
                    sceneLoad.allowSceneActivation = true;

                    break;

            }
        }

    }






    private enum LoadState
    {
        STARTUP,
        LOGGING_IN,
        LOGIN_BAD,
        SERVER_SLOW,
        LOADSCENE,
        LOADSTARS,
        LOADASTEROIDS,
        LOADMATERIALS,
        DONE
    }

    /// <summary>
    /// Values are always copied into settingsObject, but written to storage only when remember-me
    /// is on.
    /// </summary>
    private void SaveSettings()
    {
        settingsObject.userNInput = UserField.text;

        settingsObject.rememberMe = saveToggle.isOn;
        settingsObject.refreshToken = RefreshToken;

        if (saveToggle.isOn)
        {
            settingsObject.Save();
        }
       
    }

    IEnumerator LoadALevel(int levelIndex)
    {
        SaveSettings();

        bool sceneLoadComplete = false;
        // With activation disabled, Unity holds the load at a progress of 0.9, so dividing by 0.9
        // turns that pause into a full wheel; for example, 0.45 gives 0.5.
        sceneLoad = SceneManager.LoadSceneAsync(levelIndex);
        sceneLoad.allowSceneActivation = false;
        loadingwheel.gameObject.SetActive(true);
        while (!sceneLoadComplete)
        {

            progress = Mathf.Clamp01(sceneLoad.progress / .9f);

            loadingwheel.fillAmount = progress;



            // Progress is sampled once a second, so the wheel moves in steps and the switch to
            // asteroids can lag by up to a second.
            yield return WaitTime;


            if (loadingwheel.fillAmount >= 1)
            {
                loadingwheel.fillAmount = 1f;
                sceneLoadComplete = true;
                StopCoroutine(LoadALevel(levelIndex));
                progress = 0;
                ChangeState(LoadState.LOADASTEROIDS);


            }


        }

    }

    private void Update()
    {
        switch (state)
        {
            case LoadState.STARTUP:



                break;
            case LoadState.LOGGING_IN:
            case LoadState.SERVER_SLOW:
                // The countdown keeps running in SERVER_SLOW, but it only changes the message; a
                // late success or error still moves the state on.
                timer -= Time.deltaTime;
                if (LoggedIn)
                {
                    ChangeState(LoadState.LOADSCENE);
                }
                else if (returnedErrorMessage != null)
                {
                    ChangeState(LoadState.LOGIN_BAD);

                }
                else if (timer <= 0)
                {
                    ChangeState(LoadState.SERVER_SLOW);

                }

                break;
            case LoadState.LOGIN_BAD:

                break;
            case LoadState.LOADSCENE:
                LoginOutputMessage.text = "Loading Media " + Math.Round(100 * loadingwheel.fillAmount) + "%";



                break;
            case LoadState.LOADASTEROIDS:


                progress = Mathf.Clamp01(myAsteroids.progress / 1f);
                loadingwheel.fillAmount = progress;
                LoginOutputMessage.text = "Loading Asteroids " + Math.Round(100 * loadingwheel.fillAmount) + "%";
                // Reaching 99% counts as finished, and the wheel is reset to empty for the star
                // stage.
                if (loadingwheel.fillAmount >= .99f)
                {
                    LoginOutputMessage.text = "Loading Asteroids 100%";
                    loadingwheel.fillAmount = 0f;

                    progress = 0;
                    ChangeState(LoadState.LOADSTARS);
                }
                break;

            case LoadState.LOADSTARS:
                progress = Mathf.Clamp01(myStars.progress / 1f);
                loadingwheel.fillAmount = progress;
                LoginOutputMessage.text = "Loading Stars " + Math.Round(100 * loadingwheel.fillAmount) + "%";
                if (loadingwheel.fillAmount >= .99f)
                {
                    loadingwheel.fillAmount = 1f;
                    ChangeState(LoadState.DONE);
                }
                break;
            default:
                print("Loading has encountered an issue");
                break;



        }

        // Enter first leaves the quick login screen if it is showing, then goes through ApiLogin
        // like the button does.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            if (swapper.isQuickScreenActive())
            {
                swapper.Swap();
            }
            ApiLogin();

        }
    }

    /// <summary>
    /// Clears the remembered username and token both in memory and in stored settings, and saves
    /// even though remember-me is now off.
    /// </summary>
    public void ForgetMe()
    {
        UserField.text = string.Empty;
        PassField.text = string.Empty;
        tokenGood = false;
        RefreshToken = string.Empty;
        saveToggle.isOn = false;
        settingsObject.rememberMe = false;
        settingsObject.userNInput = string.Empty;
        settingsObject.refreshToken = string.Empty;
        settingsObject.Save();
    }
}
