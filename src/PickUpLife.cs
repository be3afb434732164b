/*
 * A pickup that only runs the base pickup handling.
 */
using UnityEngine;

public class PickUpLife : PickupControl
{
    public override void Picked() {
        base.Picked();
    }
}
