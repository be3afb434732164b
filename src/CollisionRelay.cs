/*
 * Forwards this object's 2D collision and trigger callbacks to an ICollidable on relayObj. Each
 * event is labelled with key plus an event suffix, e.g. "Floor" gives "FloorTrigExit", so one
 * receiver can tell its sensors apart.
 */
using UnityEngine;

public class CollisionRelay : MonoBehaviour {
    ICollidable relay;
    public string key;
    public GameObject relayObj;
    // Start is called before the first frame update
    void Start() {
        // Looked up once; if relayObj has no ICollidable, every event is dropped.
        relay = relayObj.GetComponent<ICollidable>();
    }
    private void OnCollisionEnter2D(Collision2D collision) {
        // Collision events pass a null collider, and trigger events pass a null collision.
        if (relay != null) relay.Collision(null, collision, key + "CollEnter");
    }
    private void OnCollisionExit2D(Collision2D collision) {
        if (relay != null) relay.Collision(null, collision, key + "CollExit");
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        if (relay != null && collision.gameObject != null) relay.Collision(collision, null, key + "TrigEnter");
    }
    private void OnTriggerExit2D(Collider2D collision) {
        if (relay != null && collision.gameObject != null) relay.Collision(collision, null, key + "TrigExit");
    }
    private void OnTriggerStay2D(Collider2D collision) {
        if (relay != null && collision.gameObject != null) relay.Collision(collision, null, key + "TrigStay");
    }
}
