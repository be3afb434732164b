/*
 * Polls the left mouse button each frame and publishes pointer state through static fields. These
 * fields hold the current position, its offset from the screen center scaled per axis, where the
 * press began, whether it began over UI, the hold time and a swipe direction. While the button is
 * held, Update refreshes the world point and direction and raises the hold/swipe event. On release
 * it raises a tap event for a short, nearly still press, then an up event with the hold time.
 * Mouse callbacks on this object's collider also set the swipe start and send down and up events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputControl : MonoBehaviour
{
    public static Vector3 mouseToWorld;
    public static float inputHold;
    
    public static Vector3 swipeStart { get; set; }
    public static Vector3 swipeNow { get; set; }
    public static Vector2 maindirection { get; set; }

    /// <summary>
    /// Computed once when the component is created, so later resolution changes are not followed;
    /// on 1920x1080 it is (960,540), and a mouse at (1440,540) gives normalizedPos (0.5, 0).
    /// </summary>
    Vector2 screenCenter = new Vector2(Screen.width/2f, Screen.height/2f);
    public static bool overUI;
    public static Vector2 normalizedPos;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        swipeNow = Input.mousePosition;
        normalizedPos = new Vector2((swipeNow.x-screenCenter.x)/screenCenter.x, (swipeNow.y-screenCenter.y)/screenCenter.y);

        if (Input.GetMouseButtonDown(0))
        {
            swipeStart = Input.mousePosition;
            // overUI is refreshed only here, on a left press, and keeps that value until the next
            // press.
            overUI = IsPointerOverUIObject();
        }

        if (Input.GetMouseButton(0))
        {
            mouseToWorld = Camera.main.ScreenToWorldPoint(swipeNow);
            SwipeTouch(swipeStart);
            inputHold += Time.deltaTime;
            EventManager.InputHoldSwipe();
        }

        if(Input.GetMouseButtonUp(0))
        {
            // A tap needs at most 0.12 seconds of hold, which includes the press frame, and under
            // 2 pixels of travel; the up event follows either way before the hold time is reset.
            if(inputHold <= .12f && Vector3.Distance(swipeStart, swipeNow) < 2)
            {
                EventManager.InputTap();
            }

            EventManager.InputUp(inputHold);
            inputHold = 0;
        }

        if(Input.GetMouseButtonDown(1))
        {
            EventManager.InputDown();
        }
    }

    /// <summary>
    /// Vertical travel wins only when it exceeds horizontal travel and the drag reaches a tenth of
    /// the screen width; otherwise a drag needs an eighth of the width. For example, on an 800 px
    /// wide screen a 90 px vertical drag gives up or down, while a 90 px horizontal drag stays
    /// under 100 and leaves maindirection at its previous value.
    /// </summary>
    void SwipeTouch(Vector3 startPos)
    {
        Vector3 mainpos = Input.mousePosition;
        Vector3 direc = startPos - mainpos;
        float maindis = Mathf.Abs(startPos.x - mainpos.x);

        if(Mathf.Abs(startPos.y-mainpos.y) > maindis && direc.magnitude >= Screen.width/10)
        {
            if(mainpos.y > startPos.y)
            {
                maindirection = Vector2.up;
            }
            if(mainpos.y < startPos.y)
            {
                maindirection = Vector2.down;
            }
        }
        else if(direc.magnitude >= Screen.width/8)
        {
            if(mainpos.x < startPos.x)
            {
                maindirection = Vector2.left;
            }
            if(mainpos.x > startPos.x)
            {
                maindirection = Vector2.right;
            }
        }

    }

    private void OnMouseDown()
    {
        swipeStart = Input.mousePosition;
        EventManager.InputDown();
    }

    private void OnMouseDrag()
    {

    }

    /// <summary>
    /// Leaving the collider ends the hold count and sends it as an up event.
    /// </summary>
    private void OnMouseExit()
    {
        EventManager.InputUp(inputHold);
        inputHold = 0;
    }

   /// <summary>
   /// Any raycast hit from the event system at the mouse position counts as over UI.
   /// </summary>
   private bool IsPointerOverUIObject()
   {
       PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
       eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
       List<RaycastResult> results = new List<RaycastResult>();
       EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

       return results.Count > 0;
   }
}
