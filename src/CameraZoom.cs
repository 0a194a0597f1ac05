/*
 * Drives an orthographic camera from EasyTouch gestures and mouse input. The gesture handlers only
 * set velocities (swipeSpeed, SwipeVector, zoomSpeed). Update applies and decays those velocities
 * each frame, writes position and zoom into the player data, and clamps the position to the
 * Min/Max bounds. While a city item is dragged or selected, the camera edge-scrolls to keep that
 * item's cell inside the central part of the view instead of panning. CityGrid reads swipeSpeed
 * and DraggedOnThisMouseDown to tell a pan from a click, and sets CTileToPointTo through its
 * DraggingCityItem setter.
 */
using System.Linq;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CameraZoom : MonoBehaviour
{
    //component do ISO

    Camera CameraIso;

    /// <summary>
    /// Panning translates this object, while edge-scrolling and the bound clamps move the camera
    /// component's own transform; both move the same thing only when this field points at this
    /// GameObject.
    /// </summary>
    public GameObject ISOCamObject;

    //vetor do movimento
    public Vector2 SwipeVector;


    /// <summary>
    /// Update writes the normalized zoom to this slider every frame, so the slider must be
    /// assigned.
    /// </summary>
    public Slider ZoomScroll;

    //accessable variables

    public float distMax = 8;
    public float distMin = 4;
    /// <summary>
    /// Scales both the pinch or wheel velocity and its per-frame application, so doubling it
    /// quadruples the wheel's effect.
    /// </summary>
    public float zoomSpeedModifier = 5;
    Vector3 deltaPosition;

    /// <summary>
    /// Target orthographic size; Start restores it from the player data and Update writes it back
    /// after clamping.
    /// </summary>
    public float zoomDistance;

    internal CityGrid cityGrid;
    bool moving;

    internal Vector3 myPosLocalT;
    /// <summary>
    /// Pan speed, capped at 20 by the gesture handlers and decaying by 10 per second in
    /// UpdateCameraMovement; CityGrid treats any value above zero as a pan in progress.
    /// </summary>
    public float swipeSpeed;

    /// <summary>
    /// Zoom velocity: a pinch sets it to ±20, the wheel subtracts from it, and Update shrinks it
    /// each frame.
    /// </summary>
    public float zoomSpeed;
    /// <summary>
    /// Edge-scroll acceleration: it grows by deltaTime every frame while a target cell exists and
    /// returns to 0 when the target is released.
    /// </summary>
    public float Speed;

    //close
    [Header("Bounds")]
    public Vector3 Min;
    //far
    public Vector3 Max;
    [Header("Runtime")]
    public float Zoom01;

    /// <summary>
    /// Per-frame pan displacement, recomputed in UpdateCameraMovement.
    /// </summary>
    public float SpeedX;
    public float SpeedY;

    /// <summary>
    /// Viewport coordinates of the target cell, where 0..1 on each axis is inside the view.
    /// </summary>
    public Vector3 MovingItemScreenPos;
    /// <summary>
    /// Cell the camera keeps in view. It is set by CityGrid's DraggingCityItem setter, or from the
    /// dragged or selected item while not panning, and cleared once that cell sits inside the
    /// central band.
    /// </summary>
    public CityGridCell CTileToPointTo;
    /// <summary>
    /// Becomes true once a pan happens while the left button is held, and is cleared on release;
    /// CityGrid skips click selection while it is true.
    /// </summary>
    public bool DraggedOnThisMouseDown;

    /// <summary>
    /// Reads CityInterface.instance and Main.main.player, so both must exist before this Start
    /// runs.
    /// </summary>
    void Start()
    {
        //pegando componentes
        cityGrid = CityInterface.instance.CityGrid;


        //pegando metodos dos componentes
        CameraIso = gameObject.GetComponent<Camera>();

        //inicializa o slider do zoom

        zoomDistance = Main.main.player.CameraZoom;

        // Restores the saved position; Update overwrites the saved value every frame, so it always
        // holds the last frame's position.
        CameraIso.transform.localPosition = Main.main.player.CameraPosition;
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps each handler registered once per
    /// enable; the extra removal in OnDestroy has no effect because removing a handler that is not
    /// subscribed does nothing.
    /// </summary>
    void OnEnable()
    {
        EasyTouch.On_PinchIn += On_PinchIn;
        EasyTouch.On_PinchOut += On_PinchOut;
        EasyTouch.On_PinchEnd += On_PinchEnd;

        EasyTouch.On_Swipe += On_Swipe;
        EasyTouch.On_Drag += On_Drag;
        EasyTouch.On_TouchStart += On_Touch;
    }
    void OnDisable()
    {
        UnsubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
        EasyTouch.On_PinchIn -= On_PinchIn;
        EasyTouch.On_PinchOut -= On_PinchOut;
        EasyTouch.On_PinchEnd -= On_PinchEnd;

        EasyTouch.On_Swipe -= On_Swipe;
        EasyTouch.On_Drag -= On_Drag;
        EasyTouch.On_TouchStart -= On_Touch;


    }

    /// <summary>
    /// A new touch stops any remaining pan inertia.
    /// </summary>
    void On_Touch(Gesture gesture)
    {
        swipeSpeed = 0;
    }

    /// <summary>
    /// The direction is negated so the camera moves opposite to the finger. The speed is the delta
    /// length capped at 20. The handler is ignored while CityGrid reports a moving item.
    /// </summary>
    void On_Drag(Gesture gesture)
    {
        if (cityGrid.MovingItem)
            return;

        SwipeVector = new Vector2(-gesture.deltaPosition.normalized.x, -gesture.deltaPosition.normalized.y);
        // atualiza a variável pública

        swipeSpeed = Mathf.Min(gesture.deltaPosition.magnitude, 20);
    }

    /// <summary>
    /// Same as On_Drag, except the direction comes from swipeVector while the speed still comes
    /// from deltaPosition.
    /// </summary>
    void On_Swipe(Gesture gesture)
    {
        if (cityGrid.MovingItem)
            return;

        SwipeVector = new Vector2(-gesture.swipeVector.normalized.x, -gesture.swipeVector.normalized.y);
        // atualiza a variável pública

        swipeSpeed = Mathf.Min(gesture.deltaPosition.magnitude, 20);
    }
    /// <summary>
    /// A pinch sets a fixed velocity whatever the pinch amount; a negative value reduces the
    /// orthographic size.
    /// </summary>
    void On_PinchIn(Gesture gesture)
    {

        zoomSpeed = -20f;
    }

    void On_PinchOut(Gesture gesture)
    {

        zoomSpeed = 20f;
    }

    void On_PinchEnd(Gesture gesture)
    {
        moving = false;

    }


    /// <summary>
    /// The order of steps matters: the mouse-drag flag and the saved position update even while a
    /// modal is open, but zoom, panning, edge-scrolling and bounds are skipped then.
    /// </summary>
    void Update()
    {
        //debug
        if (Main.main.IsCheatEnabled && Input.GetKeyDown(KeyCode.F1))
        {
            distMax *= 10;
        }

        if (Input.GetMouseButtonUp(0))
        {
            DraggedOnThisMouseDown = false;
        }

        if (Input.GetMouseButton(0))
        {
            if (swipeSpeed > 0)
            {
                DraggedOnThisMouseDown = true;
            }
        }


        Main.main.player.CameraPosition = transform.localPosition;


        if (Dialogs.Modals.Count > 0) return;

        // Example: zoomSpeed 20, modifier 5 and deltaTime 0.016 add 1.6 to the size in one frame;
        // the velocity is then multiplied by 1 - 0.064 = 0.936.
        zoomDistance += (Time.deltaTime * zoomSpeed * zoomSpeedModifier);
        zoomDistance = Mathf.Clamp(zoomDistance, distMin, distMax);
        CameraIso.orthographicSize = zoomDistance;
        zoomSpeed *= 1 - (Time.deltaTime * 4);


        // A wheel axis of 0.1 subtracts 0.1 × 10 × 5 = 5 from zoomSpeed, so scrolling up shrinks
        // the size.
        if (!moving && !Dialogs.IsThereAnyVisible && Main.main.player.MouseWheel)
            zoomSpeed -= Input.GetAxis("Mouse ScrollWheel") * 10 * zoomSpeedModifier;


        // A target is picked only when not panning, and a dragged item takes priority over a
        // selected one.
        if (swipeSpeed <= 0)
        {
            if (CityInterface.instance.CityGrid.DraggingCityItem)
            {
                CTileToPointTo = CityInterface.instance.CityGrid.DraggingCityItem.GridSnap.GridCell;
            }
            else if (CityInterface.instance.CityGrid.SelectedCityItem)
            {
                CTileToPointTo = CityInterface.instance.CityGrid.SelectedCityItem.GridSnap.GridCell;
            }
        }

        // When the cell leaves the middle band (viewport 0.2..0.8), the camera moves 500 × Speed
        // units per second toward it. Speed keeps growing, so after about 0.5 s a frame of 0.016 s
        // moves roughly 500 × 0.5 × 0.016 = 4 units.
        if (CTileToPointTo != null)
        {
            var runNext = false;
            MovingItemScreenPos = CameraIso.WorldToViewportPoint(CTileToPointTo.transform.position);
            Speed += Time.deltaTime;
            if (MovingItemScreenPos.x < 0.2f)
            {
                CameraIso.transform.Translate((-500 * Speed) * Time.deltaTime, 0, 0);
                runNext = true;
            }
            if (MovingItemScreenPos.x > 0.8f)
            {
                CameraIso.transform.Translate((500 * Speed) * Time.deltaTime, 0, 0);
                runNext = true;
            }
            if (MovingItemScreenPos.y < 0.2f)
            {
                CameraIso.transform.Translate(0, (-500 * Speed) * Time.deltaTime, 0);
                runNext = true;
            }
            if (MovingItemScreenPos.y > 0.8f)
            {
                CameraIso.transform.Translate(0, (500 * Speed) * Time.deltaTime, 0);
                runNext = true;
            }
            // Only when the cell is inside the band on both axes can the target be released and
            // Speed reset, so the next edge-scroll starts slowly again.
            if (!runNext)
            {
                if (CTileToPointTo != CityInterface.instance.CityGrid?.DraggingCityItem?.GridSnap?.GridCell)
                {
                    CTileToPointTo = null;
                    Speed = 0;
                }
            }
        }


        // Panning is off while an item is dragged, and the inertia is zeroed so the camera does
        // not resume moving after the drop.
        if (!cityGrid.DraggingCityItem)
        {
            UpdateCameraMovement();
        }
        else
        {
            swipeSpeed = 0;
            SwipeVector = Vector2.zero;
        }

        Main.main.player.CameraZoom = zoomDistance;

        //retorna o slider

        Zoom01 = (zoomDistance - (distMin)) / (distMax - distMin);
        // Zoom01 maps the clamped size to 0..1; for example, 6 within 4..8 gives 0.5.
        ZoomScroll.value = Zoom01;

        //limites do mapa
        if (Min.x != 0)
            if (CameraIso.transform.position.x < Min.x)
                CameraIso.transform.position = new Vector3(Min.x, CameraIso.transform.position.y, CameraIso.transform.position.z);

        // Each axis of Min and Max is enforced only when non-zero, so a zero component leaves that
        // side unbounded; the clamps run last, so the frame ends inside the bounds.
        if (Min.y != 0)
            if (CameraIso.transform.position.y < Min.y)
                CameraIso.transform.position = new Vector3(CameraIso.transform.position.x, Min.y, CameraIso.transform.position.z);

        if (Min.z != 0)
            if (CameraIso.transform.position.z < Min.z)
                CameraIso.transform.position = new Vector3(CameraIso.transform.position.x, CameraIso.transform.position.y, Min.z);

        if (Max.x != 0)
            if (CameraIso.transform.position.x > Max.x)
                CameraIso.transform.position = new Vector3(Max.x, CameraIso.transform.position.y, CameraIso.transform.position.z);

        if (Max.y != 0)
            if (CameraIso.transform.position.y > Max.y)
                CameraIso.transform.position = new Vector3(CameraIso.transform.position.x, Max.y, CameraIso.transform.position.z);

        if (Max.z != 0)
            if (CameraIso.transform.position.z > Max.z)
                CameraIso.transform.position = new Vector3(CameraIso.transform.position.x, CameraIso.transform.position.y, Max.z);
    }

    /// <summary>
    /// Decays the swipe speed and moves the pan object; a pan faster than 0.1 also resets
    /// CityGrid's hold timer so a long press cannot fire mid-pan.
    /// </summary>
    public void UpdateCameraMovement()
    {
        if (swipeSpeed > 0)
        {
            swipeSpeed -= Time.deltaTime * 10;
        }
        else
        {
            swipeSpeed = 0;
        }

        if (Mathf.Abs(swipeSpeed) > 0.1f)
        {
            CityInterface.instance.CityGrid.MouseDownTickCount = 0;
        }
        // 60 / (1 / smoothDeltaTime) equals 60 × smoothDeltaTime, so at 60 fps the step is
        // swipeSpeed units; at 30 fps it doubles, keeping the speed per second the same.
        SpeedX = SwipeVector.x * swipeSpeed * (60 / (1 / Time.smoothDeltaTime));
        SpeedY = SwipeVector.y * swipeSpeed * (60 / (1 / Time.smoothDeltaTime));
        ISOCamObject.transform.Translate(SpeedX, SpeedY, 0);
        // The translated position is always passed through AdjustXZ, which also forces y to 0.
        ISOCamObject.transform.position = AdjustXZ(ISOCamObject.transform.position);
    }

    /// <summary>
    /// Folds y into x and z and zeroes y; for example, (10, 105, 20) becomes (138, 0, 148).
    /// </summary>
    public Vector3 AdjustXZ(Vector3 pos)
    {
        return new Vector3(pos.x + 128f * (pos.y / 105f), 0, pos.z + 128f * (pos.y / 105f));
    }

    //usado pelo apply tableU da pagina
    public void CameraZoomControl(float value)
    {
        // Maps a 0..1 slider value onto the range; 0.5 with 4..8 gives 6.
        zoomDistance = distMin + (distMax - distMin) * value;
    }

    //metodos do +/- botões
    public void ZoomPlus()
    {
        // Update clamps the result, so with the default 4..8 range a single press always ends at
        // distMin.
        zoomDistance -= 30;
    }

    public void ZoomMinus()
    {
        // Likewise, a single press ends at distMax after the next clamp.
        zoomDistance += 30;
    }
}
