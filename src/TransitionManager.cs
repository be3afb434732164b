/*
 * Runs a two-phase screen wipe by setting shader properties on the material of this object's
 * Image. Wipe restarts WipeIn, which waits startDelay and then raises _AlphaCut by speed each
 * fixed step up to 1 at _WipePos. After delayTime it runs CallBack through WipeWait, sets _Flip to
 * 1 and animates _AlphaCut up again. WipeClose then resets the material. wiping is true from the
 * start of WipeIn until WipeClose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TransitionManager : MonoBehaviour
{
    public static TransitionManager main;

    /// <summary>
    /// Gives viewport (1,1) when posTarget is null; otherwise it projects the camera target's
    /// position, or wipePos as a world point when that target is null.
    /// </summary>
    Vector2 wipePosNow => posTarget != null ? (Vector2)Camera.main.WorldToViewportPoint(CameraControl.main.targetObj != null ? CameraControl.main.targetObj.position : (Vector3)wipePos) : Vector2.one;
    public Vector2 wipePos = Vector2.zero;
    public System.Action CallBack;
    public float startDelay;
    public float delayTime;
    public Transform posTarget;
    
    Image wipeImage;
    public float Wipevalue {get{return wipevalue;}}
    float wipevalue;
    

    /// <summary>
    /// The step added per fixed update; 0.05 needs 20 steps per phase, 0.4 s at the default 0.02 s
    /// fixed step.
    /// </summary>
    [Range(.01f, 1)]
    public float speed;

    IEnumerator currentRutine;
    public bool wiping;

    void Awake()
    {
        // The last instance to wake becomes main.
        main = this;
        wipeImage = GetComponent<Image>();
        // Resets the material and state before any wipe runs.
        WipeClose();
    }

    void Start()
    {
        wipeImage.material.SetInt("_Flip", 0);
        wipeImage.material.SetFloat("_AlphaCut", 0);
        wipeImage.material.SetVector("_WipePos", Vector2.zero);
    }

    public void WipeTarget(Transform newTarget)
    {
        posTarget = newTarget;
    }

    public void WipePos(Vector2 newpos)
    {
        wipePos = newpos;
    }

    public void WipeConfig(float newStartDelay, float newMidDelay, Transform target)
    {
        WipeTarget(target);
        // The Transform overload clears any callback, then starts the wipe at once.
        WipeConfig(null, newStartDelay, newMidDelay);
        Wipe();
    }

    public void WipeConfig(System.Action NewCallback, float newStartDelay, float newMidDelay)
    {
        CallBack = NewCallback;
        startDelay = newStartDelay;
        delayTime = newMidDelay;
    }

    public void Wipe()
    {
        // Starting again while a wipe runs stops the old one, so one coroutine writes the material.
        StopAllCoroutines();
        StartCoroutine(WipeIn());
    }

    public IEnumerator WipeIn()
    {
        wiping = true;
        wipevalue = 0;
        wipeImage.material.SetInt("_Flip", 0);
        wipeImage.material.SetFloat("_AlphaCut", 0);

        yield return new WaitForSeconds(startDelay);
        while(wipeImage.enabled)
        {
            wipevalue = Mathf.Clamp(wipevalue+speed, 0, 1);
            wipeImage.material.SetFloat("_AlphaCut", wipevalue);
            wipeImage.material.SetVector("_WipePos", wipePosNow);

            if(wipevalue >= 1)
            {
                    // Runs the callback once delayTime has passed, while the coroutine waits the
                    // same time; WipeWait clears CallBack, so the call at the end finds nothing.
                    Invoke("WipeWait", delayTime);
                yield return new WaitForSeconds(delayTime);
                break;
            }
            yield return new WaitForFixedUpdate();
        }

        wipevalue = 0;
        wipeImage.material.SetInt("_Flip", 1);
        wipeImage.material.SetFloat("_AlphaCut", 0);

        // Disabling the Image ends either loop early; a callback not yet run still runs, then
        // WipeClose.
        while(wipeImage.enabled)
        {
            wipevalue = Mathf.Clamp(wipevalue+speed, 0, 1);
            wipeImage.material.SetFloat("_AlphaCut", wipevalue);
            wipeImage.material.SetVector("_WipePos", wipePosNow);

            if(wipevalue >= 1)
            {
                break;
            }
            yield return new WaitForFixedUpdate();
        }
        WipeWait();
        WipeClose();
    }

    public void WipeWait()
    {
        // Calls the callback at most once, since it is cleared after the call.
        if(CallBack != null)
		{
        	CallBack();
			CallBack = null;
		}
    }

    public void WipeClose()
    {
        // Clears CallBack; WipeIn runs a pending one before it closes.
        CallBack = null;
        wiping = false;
        wipeImage.material.SetInt("_Flip", 0);
        wipeImage.material.SetFloat("_AlphaCut", 0);
        wipePos = Vector2.zero;
    }

    void OnDestroy()
    {

    }
}
