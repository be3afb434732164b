/*
 * Turns pointer presses on this UI element into input events. OnPointerDown sets the static
 * pointerDown flag. While the flag is set, Update adds to time and measures the pointer's offset
 * from a center point. It sends the hold/swipe event when the scaled offset leaves a small dead
 * zone, and the hold event after one second otherwise. OnPointerUp with at most one touch sends
 * the up event with the elapsed time and resets.
 */
using Febucci.UI.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public static bool pointerDown { get; set; }

    public static float time;
   
    public Vector3 centerOffset = Vector2.zero;
    public Vector3 screenOffset = Vector2.one;

    public static Vector2 center;

    public static Vector3 directionRaw;
    public static Vector3 directionClamp;
    public static Vector2 screenSize;
    public static Vector2 screenEdit;

    float screendistance;
    void Start()
    {
        screenSize.Set(Screen.width, Screen.height);
        // screenOffset scales the usable area per axis, clamped to 1% to 100%; centerOffset shifts
        // the center in pixels.
        screenEdit.Set(screenSize.x*Mathf.Clamp(screenOffset.x, .01f, 1), screenSize.y*Mathf.Clamp(screenOffset.y, .01f, 1));
        center.Set(centerOffset.x+screenSize.x*.5f, centerOffset.y+screenSize.y*.5f);
        screendistance = screenEdit.x*.5f;
        directionRaw = center;
    }

    void Update()
    {
        if(!pointerDown) return;

        time += Time.deltaTime;

        // Exactly one touch uses that touch; any other count falls back to the mouse position.
        directionRaw = Input.touchCount <= 1 && Input.touchCount > 0 ? Input.touches[0].position-center : (Vector2)Input.mousePosition-center;
        // Scales by 35% of the usable area per axis: at width 1000 and offset 1 this is 350 px, so
        // 100 px right gives about 0.29, which is past 0.25 and counts as a swipe.
        directionClamp.Set(directionRaw.x/(screenEdit.x*.35f), directionRaw.y/(screenEdit.y*.35f), 0);
        // Past a quarter of the scaled range the pointer swipes and suppresses hold.
        bool swipe = directionClamp.magnitude > .25f;
        directionClamp = directionClamp.normalized;

        if(swipe)
        {
            EventManager.InputHoldSwipe();
            return;
        }

        if(time > 1)
        {
            EventManager.InputHold();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pointerDown = true;
        EventManager.InputDown();

        // A press with a second finger sends an immediate up event with zero time.
        if(Input.touchCount > 1)
        {
            EventManager.InputUp(0);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(Input.touchCount <= 1)
        {
            EventManager.InputUp(time);
            pointerDown = false;
            time = 0;
        }
    }

    void ResetTime()
    {
        time = 0;
    }
}
