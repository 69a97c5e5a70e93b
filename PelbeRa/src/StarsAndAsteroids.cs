/*
 * Binds two toggles to the asteroid and star-field singletons. Start replaces the inspector
 * references with the Instance objects and sets each toggle from its object's current active
 * state. It then makes each toggle switch that object on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarsAndAsteroids : MonoBehaviour
{
    public Toggle asteroidToggle;
    public Toggle starToggle;

    public AsteroidManager asteroidManager;
    public StarFieldCreator starFieldCreator;

    // Use this for initialization
    void Start()
    {
        asteroidManager = AsteroidManager.Instance;
        starFieldCreator = StarFieldCreator.Instance;
        
        asteroidToggle.isOn = AsteroidManager.Instance.gameObject.activeSelf;
        starToggle.isOn = StarFieldCreator.Instance.gameObject.activeSelf;
        
        // Listeners are added after isOn is set, so the initial assignment does not reach them.
        asteroidToggle.onValueChanged.AddListener((a) =>
        {
            asteroidManager.gameObject.SetActive(asteroidToggle.isOn);
        });
        
        starToggle.onValueChanged.AddListener((a) =>
        {
            starFieldCreator.gameObject.SetActive(starToggle.isOn);
        });
    }
}
