/*
 * Positions parallax layers around a main background sprite, in play mode and in edit mode. Each
 * frame the target's position is clamped into mainBounds. Every layer then sits between
 * mainBounds' position and that point by its own per-axis factor in clamp, and is limited in local
 * space to its guide sprite's extents.
 */
using UnityEngine;
[ExecuteInEditMode]
public class ParallaxControl : MonoBehaviour
{
    [SerializeField] public ParalelObj [] paralels = new ParalelObj[0];
    public bool active;
    public SpriteRenderer mainBounds;
    public Transform target;
    public Vector3 targetPos;
    public Vector3 targetPosRef { get => (target != null) ? target.position : transform.position; }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (paralels.Length >= 1 && target != null && active)
            targetPos = Clamp(targetPosRef, mainBounds.bounds.min, mainBounds.bounds.max);
        for (int i = 0; i < paralels.Length; i++) {
            // A layer without boundsRef ends the update for itself and for all later layers.
            if ( paralels[i].boundsRef == null) return;
                // Factor 0 pins a layer to mainBounds and 1 moves it with the target, while
                // LerpUnclamped lets larger values overshoot; e.g. factor 0.5, mainBounds at x 0
                // and target at x 10 give x 5.
                paralels[i].obj.position = Vector3.LerpUnclamped(mainBounds.transform.position.y * Vector3.up, targetPos.y*Vector3.up, paralels[i].clamp.y);
                paralels[i].obj.position += Vector3.LerpUnclamped(mainBounds.transform.position.x * Vector3.right, targetPos.x*Vector3.right, paralels[i].clamp.x);

                paralels[i].obj.localPosition = Clamp(paralels[i].obj.localPosition, -paralels[i].boundsRef.bounds.extents, paralels[i].boundsRef.bounds.extents);
        }
    }
    public void SetTarget(Transform newTarget) { target = newTarget; }
    Vector3 Clamp(Vector3 pos, Vector3 min, Vector3 max) { 
        pos.Set( Mathf.Clamp(pos.x, min.x, max.x), Mathf.Clamp(pos.y, min.y, max.y), Mathf.Clamp(pos.z, min.z, max.z));
        return pos;
    }
    [ContextMenu("SetUp")]
    void SetUp() {
        for (int i = 0; i < paralels.Length; i++) {
            paralels[i].boundsRef.enabled = true;
            // Guide size is the main size times the factor plus 0.5, e.g. factor 0.5 matches the
            // main sprite.
            paralels[i].boundsRef.size  = mainBounds.size * ( paralels[i].clamp + Vector2.one * 0.5f);
            if (paralels[i].boundsRef.GetComponent<UnityEngine.Rendering.SortingGroup>()) {
            paralels[i].boundsRef.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = paralels[i].boundsRef.transform.GetSiblingIndex();
            }
        }
    }
    [ContextMenu("OffGuides")]
    void Guides() { foreach(ParalelObj p in paralels) { p.boundsRef.enabled=!p.boundsRef.enabled; } }
}
[System.Serializable]
public class ParalelObj { 
    public SpriteRenderer boundsRef;
    public Transform obj { get => boundsRef?.transform; }
    public Vector2 clamp;
}
