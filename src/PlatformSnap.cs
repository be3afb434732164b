/*
 * Carries objects that touch this one by making them its children on contact, then releases them
 * to the scene root with unit scale when contact ends.
 */
using UnityEngine;

public class PlatformSnap : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        collision.gameObject.transform.parent = transform;
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        collision.gameObject.transform.parent = null;
        collision.gameObject.transform.localScale = Vector2.one;
    }
}
