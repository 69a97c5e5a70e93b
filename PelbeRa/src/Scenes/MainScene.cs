using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Build index 2, the main scene. Each part is built in its own file, in the
/// order below; later parts may wire themselves to what earlier parts built.
/// </summary>
public static partial class SceneSetup
{
    /// <summary>The main scene's UI canvas, its inactive prefab holder and its main camera.</summary>
    static Transform mainCanvas;
    static Transform mainPrefabs;
    static Camera mainCamera;

    static void BuildMain()
    {
        mainPrefabs = PrefabHolder();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        mainCamera = NewCamera("Main Camera", null, "MainCamera");
        mainCanvas = UiNode("Canvas", null).transform;
        mainCanvas.gameObject.AddComponent<Canvas>();
        BuildMainCore();
        BuildMainStations();
        BuildMainPasses();
        BuildMainServices();
        BuildMainTransfer();
        BuildMainDiagnostics();
        BuildMainWeather();
        BuildMainAsteroids();
    }

    static partial void BuildMainCore();
    static partial void BuildMainStations();
    static partial void BuildMainPasses();
    static partial void BuildMainServices();
    static partial void BuildMainTransfer();
    static partial void BuildMainDiagnostics();
    static partial void BuildMainWeather();
    static partial void BuildMainAsteroids();
}
