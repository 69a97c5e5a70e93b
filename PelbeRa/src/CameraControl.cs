/*
 * Runs an orbit camera with a small state machine for picking objects and flying to them. Update
 * reads keys and left clicks and raycasts under the cursor, handing hits to SetTarget. SetTarget
 * resets the HUD, minimap and trash button, then sets orbit distances according to the object's
 * layer. LateUpdate then orbits the target in Track or flies freely in FreeRoam. A new selection,
 * or leaving free roam, steps through LookTo → TurnToTarget → GoTo → ChargeAtTarget → GoToEnd →
 * Track, and a flag on each coroutine keeps it from starting twice. Lock, set while an InputField
 * has focus, blocks keyboard control.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CameraControl : MonoBehaviour
{
    /// <summary>
    /// Current selection, read by Track, LateUpdate and both coroutines. SetTarget assigns it last,
    /// after all its checks and per-layer setup.
    /// </summary>
    public Transform target;
    private SatellitePropagator SatTarget; //local satellite perturbing references
    private GroundstationPropagator GSTarget;
    public GameObject TargetCanvas;	//GO that holds canvases related to the camera on its target
    public GameObject MiniMapShade;	//Mask for the minimap's earth
    public Toggle SatButton;
    public Toggle GSButton;
    public GameObject satDiagnosticsB;
    public Button TrashCan;
    public Favourites favourites;

    /// <summary>
    /// x, y and z hold this frame's turn amounts in degrees; h and v hold FreeRoam strafe and
    /// forward moves.
    /// </summary>
    private float x;
    private float y;
    private float z;
    private float h;
    private float v;
    private Quaternion rotation;
    /// <summary>
    /// Orbit spot: rotation × (0,0,-distance) + target position, which puts the camera distance
    /// units behind the target along its own facing.
    /// </summary>
    private Vector3 position;
    public bool ExplodedView;
	
	/// <summary>
	/// Mouse position at the right-button press, moved forward on each drag frame. Dragging treats
	/// Vector3.zero as "no drag start".
	/// </summary>
	private Vector3	clickdragCursorStartPosition = Vector3.zero;
	/// <summary>
	/// Time of the last right-button press; Dragging compares the hold time against
	/// maximumQuickClickDelay.
	/// </summary>
	private float quickClickTime;
	private const float maximumQuickClickDelay = 0.2f;
	private bool dragging;
	/// <summary>
	/// charging and turning stay true while ChargeAtTarget or TurnToTarget runs, so Update doesn't
	/// start a second copy each frame.
	/// </summary>
	private bool charging;
	private bool turning;
	private bool curvyCamera;
	/// <summary>
	/// Speed factor for key and mouse moves. Update resets it for each state; Shift multiplies it
	/// by 4 and Control by 0.1.
	/// </summary>
	private float speedBase;
	
    private GameObject MiniMap;
    private RawImage MiniMapTex;
    public HudManager hudm;
    private EventSystem eventSys;
    private bool Lock; //locks out keyboard inputs
	
	public FOV SatFov;

    /// <summary>
    /// Orbit radius. Scroll zoom clamps it between distanceMin and distanceMax, and SetTarget sets
    /// it for each layer.
    /// </summary>
    private float distance = 5.0f;
    private float distanceMin = 0.5f;
    private float distanceMax = 4000.0f;

    float xSpeed = 120.0f;
    float ySpeed = 120.0f;

    private Vector3 negDistance = new Vector3(0.0f, 0.0f, 0.0f);

	
	[Range(0.05f, 2f)]
	public float clickdragSpeedCap = 0.1f;

    private State state;

    /// <summary>
    /// When false, SetTarget ignores layer-12 objects unless their orbitAndTracked is set.
    /// </summary>
    private bool AsteroidClicks = true;
	
	/// <summary>
	/// Zero-length arrays used to clear the ground trace on each new selection.
	/// </summary>
	private Vector3[] EmptyVector = new Vector3[0];
	private DateTime[] EmptyTime = new DateTime[0];
	
	private Vector3 mousePos;
	private Camera cam;

    enum State
    {
        /// <summary>
        /// Track orbits the target and FreeRoam is mouse-look flight. LookTo, GoTo and GoToEnd are
        /// the steps of flying to a target; Idle does nothing.
        /// </summary>
        Track,
        FreeRoam,
        LookTo,
        GoTo,
        Idle,
        GoToEnd
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("Geosync over pass doesnt work yet");
        Debug.Log("Debug controls active");

        // Starting distances come from the target's z scale: scale 2 gives a minimum of 1.4 and a
        // starting range of 2.2.
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
        state = State.Track;
        if (target)
        {
            distanceMin = target.lossyScale.z * 0.7f;
            distance = target.lossyScale.z * 1.1f;
        }
        else
        {
            Debug.Log("Missing target on start up!");
        }

        // The minimap is found upward from the shade: the shade's parent holds the RawImage, and
        // that object's parent is the minimap root, hidden until a selection shows it.
        MiniMapTex = MiniMapShade.transform.parent.GetComponent<RawImage>();
        MiniMap = MiniMapTex.transform.parent.gameObject;
        MiniMap.SetActive(false);
        eventSys = EventSystem.current;
        cam = gameObject.GetComponent<Camera>();
    }

    void Update()
    {
        // HUD and ground trace refresh before input handling, in every state.
        Track();
		
        switch (state)
        {
            case State.Track:
				
				speedBase = 0.01f;
                if (!ExplodedView && !Lock)
                {
                    // Space enters FreeRoam and hides the cursor, HUD and diagnostics until the
                    // next selection.
                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        Cursor.visible = false;
                        hudm.NewSelection();
                        satDiagnosticsB.SetActive(false);
                        hudm.SetVisible(false);
                        state = State.FreeRoam;
                    }
                    distanceMax = 4000f;
					if(Input.GetKey(KeyCode.LeftShift))
					{
						speedBase = speedBase * 4;
					}
					if(Input.GetKey(KeyCode.LeftControl))
					{
						speedBase = speedBase * 0.1f;
					}
					// The near clip plane grows only as distance nears distanceMax. At 5 of 4000,
					// t = 1/3995 and the plane sits near 0.011; closer than 1 unit to the max,
					// Lerp clamps t to 1 and the plane sits at 5.
					cam.nearClipPlane = Mathf.Lerp(0.01f, 5f, 1 / (distanceMax - distance));
				}
				
                else
                {
                    distanceMax = maximumQuickClickDelay;
                    // In exploded view or while keys are locked, the near plane stays at its
                    // minimum.
                    cam.nearClipPlane = 0.01f;
                }
                
                break;
                
            case State.FreeRoam:
				
				speedBase = 0.02f;
                if (!Lock)
                {
                    // Space only toggles the cursor here. Flight moves only while the cursor is
                    // hidden, so showing it pauses flight and allows clicking.
                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        Cursor.visible = !Cursor.visible;
                    }
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        state = State.LookTo;
                        if (target != null)
                        {
                            // With distance set to the present range, the GoTo spot computed after
                            // the turn lies at the camera's own position if the target hasn't
                            // moved, so the camera turns back without changing range.
                            distance = Vector3.Distance(transform.position, target.position);
                        }
                    }
                }			
                break;

            case State.Idle:
                break;
			
            case State.LookTo:
                // The cursor stays hidden and locked for the whole turn-and-fly sequence; GoToEnd
                // releases it.
                Cursor.visible = false;
				Cursor.lockState = CursorLockMode.Locked;
                if (!turning)
                {
                    StartCoroutine(TurnToTarget());
                }
                break;
            case State.GoTo:
                // ChargeAtTarget recomputes its destination each frame; the charging flag keeps it
                // from being restarted while it runs.
                negDistance.z = -distance;
                position = transform.rotation * negDistance + target.position;
                if(!charging) {
				    StartCoroutine(ChargeAtTarget());
                }
                break;
            case State.GoToEnd:
                // Lasts one frame: it frees the cursor and returns to Track, whose LateUpdate then
                // sets the exact orbit spot.
                Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
                state = State.Track;
                break;
        }

        // Picking works only with a visible cursor. The input lock is refreshed first, so clicking
        // into a text field locks keys even though the click itself stops at the UI.
        if (Input.GetMouseButtonDown(0) && Cursor.visible)
        {
            UpdateInputLock();
            if (eventSys.IsPointerOverGameObject())
            {
                return;
            }
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // Any collider hit goes to SetTarget, which applies its own filters.
                SetTarget(hit.transform);
            }
        }

        //make sure there are no events baked into right mouse click, unless for ground trace
        if (Input.GetMouseButtonDown(1))
        {
			// The press position and time feed both right-drag turning in LateUpdate and the
			// quick-click timer in Dragging.
			clickdragCursorStartPosition = Input.mousePosition;
			quickClickTime = Time.timeSinceLevelLoad;
        }
		
		// This applies after each state's own speed, in every state; in FreeRoam, Shift turns 0.02
		// into 0.08.
		if (Input.GetKey(KeyCode.LeftShift))
		{
			speedBase = speedBase * 4;
		}
		if (Input.GetKey(KeyCode.LeftControl))
		{
			speedBase = speedBase * 0.1f;
		}
    }

    void Track()
    {
        // Only for a layer-9 target: SatTarget, cached by SetTarget for that layer, feeds its
        // elements to the HUD and redraws its ground trace every frame.
        if (target != null && !ExplodedView && target.gameObject.layer == 9) {
            hudm.UpdateInfo(SatTarget.Elements());
			SatTarget.Groundtrace();
        }
    }

    public Transform GetTarget() {
        return target;
    }

    void LateUpdate()
    {
        switch (state)
        {
            case State.Track:
                if (Lock || target == null) { return; }
                // The key axes turn the camera around the target about its own axes. A full
                // Horizontal input at speedBase 0.01 gives 1.2 degrees per frame.
                x = Input.GetAxis("Horizontal") * xSpeed * speedBase;
                y = Input.GetAxis("Vertical") * ySpeed * speedBase;
                z = Input.GetAxis("Roll") * ySpeed * speedBase;

                negDistance.z = -distance;
                
                transform.RotateAround(target.position, transform.up, -x);
                transform.RotateAround(target.position, transform.right, y);
                transform.RotateAround(target.position, transform.forward, z);
                position = transform.rotation * negDistance + target.position;
                // The keys have turned the camera; below, only a right-button drag turns it again.
                x = 0; y = 0; z = 0;

				
				
				if (Input.GetMouseButton(1) ) { 
					
					// Start is moved to the current mouse position each frame, so this is the drag
					// since the last frame. Moving 20 pixels right gives x = -2, which
					// RotateAround negates to 2 degrees about up.
					x = (clickdragCursorStartPosition.x - Input.mousePosition.x)*clickdragSpeedCap;
					y = (clickdragCursorStartPosition.y - Input.mousePosition.y)*clickdragSpeedCap;
					clickdragCursorStartPosition = Input.mousePosition;
				}

                if (Input.GetAxis("Mouse ScrollWheel") != 0 && !ExplodedView)
                {
                    // Zoom is proportional to range: scroll 0.1 at distance 10 gives 9, which is
                    // then clamped to [distanceMin, distanceMax].
                    distance = Mathf.Clamp(distance - (Input.GetAxis("Mouse ScrollWheel") * distance), distanceMin, distanceMax);
                }

                negDistance.z = -distance;
                // The second pass applies only the drag turn, since z is now 0. Writing position
                // last keeps the camera at the orbit range behind the target even if the target
                // moved.
                transform.RotateAround(target.position, transform.up, -x);
                transform.RotateAround(target.position, transform.right, y);
                transform.RotateAround(target.position, transform.forward, z);
                position = transform.rotation * negDistance + target.position;
                
                transform.position = position;
                break;
            case State.FreeRoam:
                // Mouse look and movement run only with the cursor hidden and keys unlocked.
                if (!Cursor.visible && !Lock)
                {
                    x = Input.GetAxis("Mouse X") * xSpeed * speedBase;
                    y = Input.GetAxis("Mouse Y") * ySpeed * speedBase;
                    // Roll uses a fixed 0.02 instead of speedBase, so Shift and Control don't
                    // change it; moves use speedBase/12.
                    z = Input.GetAxis("Roll") * ySpeed * 0.02f;
                    h = Input.GetAxis("Horizontal") * xSpeed * speedBase/12;
					v = Input.GetAxis("Vertical") * ySpeed * speedBase/12;
					
					
                    // Mouse Y pitches, mouse X yaws and Roll rolls. Multiplying on the right
                    // applies the turn in the camera's own frame.
                    rotation = Quaternion.Euler(y, x, z);
					transform.position += transform.forward * v;
					transform.position += transform.right * h;
                    transform.rotation *= rotation;
                }
                break;
        }
    }

    public void SetTarget(Transform t)
    {
        // A pick is ignored for layer 0, for re-picking the tracked target, during exploded view,
        // and for layer 12 while AsteroidClicks is off unless that object's orbit is tracked.
        if (t.gameObject.layer == 0) { return; }
        if (t == target && state == State.Track) {
            return; //Clicked the same item? Don't bother
        }
        if (ExplodedView) { return; }
        if (t.gameObject.layer == 12 && !AsteroidClicks && !t.GetComponent<AsteroidBillboard>().orbitAndTracked) {
            return;
        }
        // All selection-specific UI is reset first; each layer case below turns back on what it
        // needs.
        hudm.SetVisible(false);
        MiniMap.SetActive(false);
        satDiagnosticsB.SetActive(false);
        MiniMapShade.SetActive(false);
        GSButton.interactable = false;
        SatButton.interactable = false;
        TrashCan.gameObject.SetActive(false);
        TargetCanvas.gameObject.SetActive(false);
        distanceMax = 4000f;
		// Empty arrays clear the ground trace. Track redraws it on later frames when a satellite
		// is selected.
		GroundTrace.Instance.UpdateGroundTrace(EmptyVector, EmptyTime, Vector2.zero);
		SatFov.Planet=null;
		SatFov.Satellite=null;
        hudm.NewSelection();
        switch (t.gameObject.layer)
        {
	        case 8:	//Planet
		        
		        // Range follows the planet's scale. The two toggle buttons are enabled and the
		        // minimap shows this planet's texture; the shade appears only when PlanetNumber is
		        // 3.
		        distanceMin = t.lossyScale.z * 0.7f;

		        distance = t.lossyScale.z * 1.1f;

		        GSButton.interactable = true;
		        SatButton.interactable = true;
		        MiniMapTex.texture = t.GetComponent<PlanetPropagation>().Tex;
		        MiniMap.SetActive(true);

		        if (t.GetComponent<PlanetPropagation>().PlanetNumber == 3)
		        {
			        MiniMapShade.SetActive(true);
		        }

		        break;
	        case 9:	//Satellite
		        // SatTarget and the FOV's planet and satellite are set here, so Track and the FOV
		        // follow this selection. The minimap shows the satellite's planet.
		        SatTarget = t.GetComponent<SatellitePropagator>();
		        hudm.SetInfo(t.name, 0, string.Empty);
		        hudm.SetVisible(true);
		        distanceMin = t.lossyScale.z * 1f;
		        distance = t.lossyScale.z * 1f;

		        TrashCan.gameObject.SetActive(true);

                MiniMap.SetActive(true);
		        satDiagnosticsB.SetActive(true);
		        Transform SCPlanet = SatTarget.Planet;
		        MiniMapTex.texture = SCPlanet.GetComponent<PlanetPropagation>().Tex;
		        SatFov.Planet = SCPlanet;
		        SatFov.Satellite = SatTarget;

		        if (SCPlanet.GetComponent<PlanetPropagation>().PlanetNumber == 3)
		        {
			        MiniMapShade.SetActive(true);
		        }

		        break;
	        case 10: //GroundStation
		        GSTarget = t.GetComponent<GroundstationPropagator>();
		        // The HUD gets latitude, longitude and elevation as one string, each value
		        // followed by a blank line.
		        string Coords = GSTarget.Lat + "\n \n" + GSTarget.Long + "\n \n" + GSTarget.Elevation + "\n \n";
		        hudm.SetInfo(t.name, 1, Coords);
		        hudm.SetVisible(true);
		        // Ground stations orbit at 2.7 times their scale, both as minimum and as starting
		        // range.
		        distanceMin = t.lossyScale.z * 2.7f;
		        distance = t.lossyScale.z * 2.7f;
		        TrashCan.gameObject.SetActive(true);
		        MiniMap.SetActive(true);
		        GameObject GSPlanet = GSTarget.Planet.gameObject;
		        MiniMapTex.texture = GSPlanet.GetComponent<PlanetPropagation>().Tex;
		        if (GSPlanet.GetComponent<PlanetPropagation>().PlanetNumber == 3)
		        {
			        MiniMapShade.SetActive(true);
		        }

		        break;
            case 11: //Stars
		        // Layer-11 objects only set the orbit range.
		        distanceMin = t.lossyScale.z * 0.7f;
		        distance = t.lossyScale.z * 1.1f;
		        break;
	        case 12:	//Asteroid
		        // Layer-12 objects can be trashed and are told they were clicked.
		        TrashCan.gameObject.SetActive(true);
		        distanceMin = t.lossyScale.z * 0.7f;
		        distance = t.lossyScale.z * 1.1f;
		        t.GetComponent<AsteroidBillboard>().Clicked();
		        break;
	        default:
		        UnityEngine.Debug.Log("you done clicking"); 
		        break;
        }
        // The target is set only after every check and per-layer setup; LookTo then turns and
        // flies the camera to it.
        target = t;
        state = State.LookTo;
    }

    /// <summary>
    /// Deletes the selected satellite or ground station, then selects its planet, or the selected
    /// asteroid's orbit. Favourites are removed first. Destroy is deferred to the end of the frame,
    /// so target is still readable.
    /// </summary>
    public void TrashClicked()
    {
        Transform newTarget = null;
        
        //Check planet value here, can only destroy non-planets.
        switch (target.gameObject.layer)
        {
            case 9: //Satellite
                newTarget = target.GetComponent<SatellitePropagator>().Planet;
                if (favourites.IsAFavourite(target))
                    favourites.RemoveFavourite(target);
                Destroy(target.gameObject);
                break;
            case 10: //GroundStation
                newTarget = target.GetComponent<GroundstationPropagator>().Planet.transform;
                if(favourites.IsAFavourite(target))
                    favourites.RemoveFavourite(target);
                Destroy(target.gameObject);
                break;
            case 12:
                newTarget = target;
                AsteroidManager.Instance.Delete(target.GetComponent<AsteroidBillboard>());
                // The asteroid stays selected, so SetTarget changes nothing; with its orbit gone
                // there is nothing left to delete.
                TrashCan.gameObject.SetActive(false);
                break;
            default:
                Debug.Log("trying to delete something WRONG!");
                break;
        }
        SetTarget(newTarget);
    }

    public Transform Target()
    {
        return target;
    }

    public bool Dragging()
    {
        // Locked input never counts as dragging. A right-button hold becomes a drag only after 0.2
        // s: pressed at 3.0 s, this returns false at 3.1 s and true at 3.3 s.
        if (Lock) { return false; }
        var heldClickTime = Time.timeSinceLevelLoad - quickClickTime;
        if (Input.GetMouseButton(1) && heldClickTime > maximumQuickClickDelay)
        {
            // A zero start means no drag is in progress, so the first drag frame seeds it with the
            // mouse position.
            if (clickdragCursorStartPosition == Vector3.zero)
            {
                clickdragCursorStartPosition = Input.mousePosition;
            }
            return true;
        }
        // Any frame without a drag clears the start back to zero.
        clickdragCursorStartPosition = Vector3.zero;
        return false;
    }

    public IEnumerator ZoomToExplodedView()
    {
        float t = 0;
        const float explodedZoomSpeed = 0.25f;
        // SmoothStep eases from the current distance toward distanceMin as t grows 0.25 per
        // second. SmoothStep clamps t, so from t = 1 (about 4 s) it returns distanceMin exactly
        // and the loop ends.
        while (distance != distanceMin)
        {
            distance = Mathf.SmoothStep(distance, distanceMin, t);
            t = t + Time.deltaTime*explodedZoomSpeed;
            // Yielding a float just waits one frame.
            yield return t;
        }
    }

    public void AsteroidToggle()
    {
        // Flips the asteroid-click filter that SetTarget checks.
        AsteroidClicks = !AsteroidClicks;
    }

    private void UpdateInputLock()
    {
        // Lock is true only while the selected UI object has an InputField, so typing doesn't move
        // the camera.
        if (eventSys.currentSelectedGameObject != null)
        {
           InputField focusedField = eventSys.currentSelectedGameObject.GetComponent<InputField>();
            if (focusedField != null)
            {
                Lock = true;
                return;
            }
        }
        Lock = false;
    }

    IEnumerator ChargeAtTarget()
    {
        charging = true;
        // t grows by frame time, so the flight takes about one second of frames.
        float t = 0f;
        float k = 0f;    
        var startpos = transform.position;
        while (t < 1)
        {
            negDistance.z = -distance;
            // The destination is recomputed each frame, so a moving target is followed. Slerp
            // blends the two points' directions and lengths about world origin, giving an arc;
            // Lerp gives a straight line.
            if(curvyCamera)
            {
                transform.position = Vector3.Slerp(startpos, (transform.rotation * negDistance + target.position), k);
            }
            else
            {
                transform.position = Vector3.Lerp(startpos, (transform.rotation * negDistance + target.position), k);
            }
            transform.LookAt(target);
            // k is computed after its use, so the first frame uses 0 and the last uses the value
            // from before t passed 1; Track then sets the exact spot.
            k = Mathf.SmoothStep(0.0f, 1.0f, t);
            t += Time.deltaTime;

            yield return null;
        }
        charging = false;
        // GoToEnd hands control back to Track on the next Update.
        state = State.GoToEnd;
    }

    IEnumerator TurnToTarget()
    {
        turning = true;
        float t = 0f;
        float k = 0f;
        // The start rotation is fixed but the goal is recomputed each frame from the current
        // position, so the turn ends facing the target even if it moved.
        var startRot = transform.rotation;

        while (t < 1)
        {
			var targetRotation = Quaternion.LookRotation(target.position - transform.position, Vector3.up);
            transform.rotation = Quaternion.Lerp(startRot, targetRotation, k);
            k = Mathf.SmoothStep(0.0f, 1.0f, t);
            t += Time.deltaTime;
			
            yield return null;
        }
        turning = false;
		// GoTo next moves the camera to its orbit range.
		state = State.GoTo;
    }

    public void ToggleCurvyCamera()
    {
        // Chooses Slerp over Lerp in ChargeAtTarget for later flights.
        curvyCamera = !curvyCamera;
    }
}
