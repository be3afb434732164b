/*
 * Runs the base pickup handling, then reports value as experience.
 */
using UnityEngine;

public class PickUpExp : PickupControl
{
    public override void Picked()
    {
        base.Picked();
        EventManager.Exp(value);
    }
}
