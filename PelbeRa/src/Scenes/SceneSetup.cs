using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the program's scenes as its Unity scene files hold them: the objects, the components,
/// the values of their public fields and the listeners wired in the editor. No art: missing
/// models, sprites and textures are blank placeholders.
/// </summary>
public static partial class SceneSetup
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void FillBuildSettings()
    {
        SceneManager.RegisterScene(0, BuildSplash);
        SceneManager.RegisterScene(1, BuildLogin);
        SceneManager.RegisterScene(2, BuildMain);
    }

    static GameObject Node(string name, Transform parent)
    {
        GameObject node = new GameObject(name);
        node.transform.SetParent(parent, false);
        return node;
    }

    static GameObject UiNode(string name, Transform parent)
    {
        GameObject node = new GameObject(name, typeof(RectTransform));
        node.transform.SetParent(parent, false);
        return node;
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        return UiNode(name, parent).AddComponent<T>();
    }

    static Text NewText(string name, Transform parent, string text = "")
    {
        Text label = Ui<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button NewButton(string name, Transform parent, params UnityAction[] onClick)
    {
        Button button = Ui<Button>(name, parent);
        Ui<Image>("Image", button.transform);
        foreach (UnityAction action in onClick)
            button.onClick.AddListener(action);
        return button;
    }

    static InputField NewField(string name, Transform parent)
    {
        InputField field = Ui<InputField>(name, parent);
        field.textComponent = NewText("Text", field.transform);
        return field;
    }

    static Toggle NewToggle(string name, Transform parent, bool isOn)
    {
        Toggle toggle = Ui<Toggle>(name, parent);
        toggle.isOn = isOn;
        return toggle;
    }

    /// <summary>An EventTrigger entry on the object that calls the method on that pointer event.</summary>
    static void OnPointer(GameObject node, EventTriggerType eventID, UnityAction call)
    {
        EventTrigger trigger = node.GetComponent<EventTrigger>();
        if (trigger == null) trigger = node.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = eventID };
        entry.callback.AddListener(data => call());
        trigger.triggers.Add(entry);
    }

    /// <summary>A blank placeholder for a sprite the scene would hold.</summary>
    static Sprite BlankSprite(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    /// <summary>Prefabs sit under an inactive holder, so they get no messages until copied.</summary>
    static Transform PrefabHolder()
    {
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return holder.transform;
    }

    static Camera NewCamera(string name, Transform parent, string tag)
    {
        Camera camera = Node(name, parent).AddComponent<Camera>();
        camera.gameObject.tag = tag;
        return camera;
    }

    static void BuildSplash()
    {
        Transform canvas = UiNode("Canvas", null).transform;
        canvas.gameObject.AddComponent<Canvas>();
        NewCamera("Main Camera", null, "MainCamera");
        UiNode("Background", canvas);
        UiNode("Title", canvas);
        UiNode("Frame", canvas);
        Ui<Image>("BlackOverlay", canvas).color = Color.black;
        Ui<RawImage>("Logo", canvas).color = new Color(1f, 1f, 1f, 0f);
        canvas.gameObject.AddComponent<SplashLoader>();
    }

    static void BuildLogin()
    {
        NewCamera("Main Camera", null, "MainCamera");
        Transform prefabs = PrefabHolder();

        PIGISettings settings = new GameObject("Settings").AddComponent<PIGISettings>();

        AsteroidManager asteroids = new GameObject("Asteroids").AddComponent<AsteroidManager>();
        GameObject asteroid = Node("Asteroid", prefabs);
        asteroid.layer = 12;
        asteroid.AddComponent<SphereCollider>();
        asteroid.AddComponent<AsteroidBillboard>();
        asteroids.newAsteroid = asteroid;

        GameObject stars = new GameObject("Stars");
        Camera starCamera = NewCamera("StarCamera", stars.transform, "Untagged");
        starCamera.cullingMask = 1 << 17;
        StarFieldCreator starField = stars.AddComponent<StarFieldCreator>();
        starField.mat = new Material(Shader.Find("Unlit/Texture"));
        GameObject star = Node("Star", prefabs);
        star.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        star.AddComponent<MeshRenderer>();
        starField.StarBillboard = star;

        Transform canvas = UiNode("Canvas", null).transform;
        canvas.gameObject.AddComponent<Canvas>();
        ApiSplashScreen login = canvas.gameObject.AddComponent<ApiSplashScreen>();
        login.settingsObject = settings;
        login.myAsteroids = asteroids;
        login.myStars = starField;

        Transform menus = UiNode("Menus", canvas).transform;
        Transform loginScreen = UiNode("Login", menus).transform;
        Transform quickScreen = UiNode("Quick", menus).transform;
        SplashMenuSwapper swapper = menus.gameObject.AddComponent<SplashMenuSwapper>();
        login.swapper = swapper;

        login.UserField = NewField("UserField", loginScreen);
        login.PassField = NewField("PassField", loginScreen);
        login.saveToggle = NewToggle("RememberMe", loginScreen, false);
        login.PIGISimpleButton = NewButton("LoginButton", loginScreen);
        RegistrationURL registration = UiNode("SignUp", loginScreen).AddComponent<RegistrationURL>();
        registration.gameObject.AddComponent<Button>().onClick.AddListener(registration.urlLinkOrWeb);

        login.quickLoginText = NewText("UserName", quickScreen);
        NewButton("LoginButton", quickScreen, login.ApiLogin);
        NewButton("ForgetMe", quickScreen, login.ForgetMe, swapper.Swap);

        login.LoginOutputMessage = NewText("Message", canvas);
        login.loadingwheel = Ui<Image>("LoadingWheel", canvas);
        login.mainloadingwheel = Ui<Image>("MainLoadingWheel", canvas);
        UiNode("Version", canvas).AddComponent<Text>().gameObject.AddComponent<PigiVersion>();

        SplashQuit quit = UiNode("Quit", canvas).AddComponent<SplashQuit>();
        Transform quitPanel = UiNode("QuitPanel", quit.transform).transform;
        QuitFunction quitFunction = quitPanel.gameObject.AddComponent<QuitFunction>();
        NewButton("QuitButton", quitPanel, quitFunction.CloseApp);
        quitPanel.gameObject.SetActive(false);
    }

}
