/*
 * Keeps a 2D orthographic camera inside a rectangle: it follows a target Transform with smoothing,
 * tracks the mouse in drag mode, or stands still, while easing its orthographic size toward
 * zoomTarget. Start records the starting size, takes bounds from a background sprite, and then
 * SetOrthoSize works out the zoom limits and the framing offset. camSize holds the view's
 * half-width and half-height. It must be refreshed whenever the size changes, because ClampPoint
 * subtracts it from the bounds to keep the view edges inside. The public control methods change
 * state, target and zoom, and Update applies them each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraControl : MonoBehaviour{
    /// <summary>
    /// Set in Awake, so other scripts reach whichever instance woke last.
    /// </summary>
    public static CameraControl main;
    public enum CamStates { drag,follow,stop}
    public CamStates state;
    [Range(1f, 20f)] public float targetRange;
    [Range(.01f, 1f)] public float speedTime;
    public Transform prevObj, targetObj;
    public Vector3 TargetPos { get => (targetObj != null) ? targetObj.position : transform.position; }
    public Vector3 anchor {set; get; }
    private Vector3 speed = Vector3.zero;
    public Vector3 offset;
    public Bounds bounds;
    public Vector3 camSize;
    public float zoomStart = 0f, zoomTarget, zoomMax;
    public float zoomPrev;
    public bool drag, edit;
    private float maxRatio;
    public SpriteRenderer bgBounds;
    public UnityEngine.EventSystems.Physics2DRaycaster caster;
    [SerializeField]  private Vector4 boundsOffset;
    [SerializeField] List<Vector4> boundsList = new List<Vector4>();
    private void Awake() {
        main = this;
    }
    void Start() {
        zoomStart = Camera.main.orthographicSize;
        offset = Vector3.zero;
        SetBoundsToBg(bgBounds);
        SetOrthoSize();
    }
    private void OnDisable() {
    }

    [ContextMenu(itemName: "Set Orthosize")]
    public void SetOrthoSize() {
        camSize.Set(Camera.main.orthographicSize * Camera.main.aspect, Camera.main.orthographicSize, 0); //screen size
        // zoomMax is the largest orthographic size whose view still fits the bounds on both axes;
        // e.g. extents (20, 10) at aspect 16:9 give min(11.25, 10) = 10.
        zoomMax = Mathf.Min(bounds.extents.x / Camera.main.aspect, bounds.extents.y);
        // Landscape screens start at half the initial size and portrait screens at the full size,
        // then the value is kept between half the initial size and zoomMax.
        zoomTarget = Mathf.Clamp(camSize.x > camSize.y ? zoomStart * .5f : zoomStart, zoomStart * .5f, zoomMax);
        zoomPrev = zoomTarget;
        Camera.main.orthographicSize = zoomTarget;
        transform.position = TargetPos;
        camSize.Set(Camera.main.orthographicSize * Camera.main.aspect, Camera.main.orthographicSize, 0); //screen size
        // In landscape the target is framed a quarter of the view's half-height above centre; e.g.
        // size 4 gives an upward offset of 1.
        offset = camSize.y < camSize.x ? Vector3.up * (camSize.y * .25f) : Vector3.zero;
    }
    void Update() {
        switch (state) {
            case CamStates.drag:
                // Drag moves halfway toward the clamped point each frame; with no target,
                // TargetPos falls back to the camera's own position.
                transform.position = Vector2.Lerp(transform.position, ClampPoint(TargetPos - Camera.main.ScreenToWorldPoint(Input.mousePosition)), 0.5f);
                break;
            case CamStates.follow:
                // Both ends are clamped so the smoothed path stays inside the bounds, and speed
                // carries the damping velocity from frame to frame.
                transform.position = Vector3.SmoothDamp(ClampPoint(transform.position), ClampPoint(TargetPos + offset), ref speed, speedTime);
                ZoomToTarget();
                break;
            case CamStates.stop:
                return;
        }
    }
    public Vector2 ClampPoint(Vector3 vector) {
        // Each axis is limited so the view's half-size fits inside; e.g. bounds centre 0, extent
        // 10 and camSize.x 4 keep x within -6 to 6.
        vector.Set(Mathf.Clamp(vector.x, bounds.center.x - bounds.extents.x + camSize.x, bounds.center.x + bounds.extents.x - camSize.x), 
            Mathf.Clamp(vector.y, bounds.center.y - bounds.extents.y + camSize.y, bounds.center.y + bounds.extents.y - camSize.y), 0);
        return vector;
    }
    void ZoomToTarget() {
        // Each frame the size moves a Time.deltaTime fraction of the remaining gap, so it slows as
        // it nears the target, and camSize is refreshed so clamping follows the new size.
        if (Camera.main.orthographicSize != zoomTarget) {
            zoomTarget = zoomTarget > zoomMax ? zoomMax : zoomTarget;
            Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, zoomTarget, Time.deltaTime);
            camSize.Set(Camera.main.orthographicSize * Camera.main.aspect, Camera.main.orthographicSize, 0); //screen size
        }
    }

    [ContextMenu(itemName:"Set Bounds")] public void SetBoundsToBg() { SetBoundsToBg(bgBounds); }
    public void SetBoundsToBg(SpriteRenderer newBounds) {
        bgBounds = newBounds;
        if (bgBounds != null) {
            bounds = bgBounds.bounds;
        } else {
            // Without a sprite, the last two assignments leave a very large box centred on the
            // origin with extents 10000 by 10000.
            bounds.SetMinMax(new Vector2(-100000f, -100000f), new Vector2(100000f, 100000f));
            bounds.extents = new Vector3(10000f, 10000, 1f);
            bounds.center = Vector3.zero;
        }
    }
    //Controls
    public void SetFollow() {
        if (targetObj != null) {
            state = CamStates.follow;
        }
    }
    /// <summary>
    /// Drag is not entered while following.
    /// </summary>
    public void SetDrag() { state = state != CamStates.follow ? CamStates.drag : state; }
    public void StopDrag() { SetStop(); }
    public void SetStop() { state = CamStates.stop; }
    public void newOffset(float newX, float newY, float newZ) { offset.Set(newX, newY, newZ); }
    public void NewZoom(float newzoom) {
        // Either way zoomPrev ends equal to the target before this change, so PrevZoom can return
        // to it.
        zoomPrev = zoomTarget != zoomPrev ? zoomTarget : zoomPrev;
        // The factor multiplies the target, capped first at the starting size and then at zoomMax;
        // e.g. target 4 with factor 0.5 gives 2, and factor 3 with starting size 5 gives 5.
        zoomTarget = zoomTarget * newzoom > zoomStart ? zoomStart : zoomTarget * newzoom;
        zoomTarget = zoomTarget > zoomMax ? zoomMax : zoomTarget;
    }
    public void PrevZoom() { zoomTarget = zoomPrev; }
    public void ResetZoom() { NewZoom(Camera.main.orthographicSize); transform.position = TargetPos; }
    public void PrevTarget() { targetObj = prevObj; }
    public void SetTarget(Transform newObj) {
        // Setting the same target again keeps the older previous target instead of overwriting it
        // with itself.
        prevObj = newObj == targetObj ? prevObj : targetObj;
        targetObj = newObj;
    }
    public IEnumerator Shake(float shakeDuration, float shakeMagnitude) {
        // Each 0.05 s step adds a random offset of up to the current magnitude and lowers both
        // magnitude and duration by 0.05; e.g. duration 0.2 with magnitude 1 gives four steps.
        // Needs StartCoroutine to run.
        while (shakeDuration > 0 && shakeMagnitude > 0) {
            transform.localPosition += Random.insideUnitSphere * shakeMagnitude;
            shakeMagnitude -= .05f;
            shakeDuration -= .05f;
            yield return new WaitForSeconds(0.05f);
        }
    }
    //debugging
    private void OnDrawGizmos() {
        Gizmos.color = Color.red;
        if  (targetObj != null)
            Gizmos.DrawWireSphere(targetObj.transform.position, 1.5f);
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(bounds.center, bounds.size - camSize);
        Gizmos.color = Color.black;
        Gizmos.DrawWireCube(bounds.center, bounds.size);
    }
}
