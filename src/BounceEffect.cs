/*
 * Relaunches a colliding rigidbody along this object's up axis with its horizontal direction
 * reversed, or scales its velocity by bounce when objUp is false.
 */
using UnityEngine;

public class BounceEffect : MonoBehaviour
{
    static Rigidbody2D rigi;
    public float bounce;
    public bool objUp = true;
    void OnCollisionEnter2D(Collision2D collision)
    {
        rigi = collision.gameObject.GetComponent<Rigidbody2D>();
        if (rigi != null) rigi.velocity =  objUp ? transform.up * bounce + -rigi.velocity.normalized.x * bounce * Vector3.right : rigi.velocity * bounce;
    }
}
