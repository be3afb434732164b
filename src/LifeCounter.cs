/*
 * Extends the event receiver with a private running total that Count adds each given value to.
 */
using UnityEngine;

public class LifeCounter : SimpleEventReceiver
{
    private bool isInt;
    private float lifeCount;

    private void Start()
    {
    }

    void GetLifeObj()
    {

    }

    void Count(float value)
    {
        lifeCount += value;

    }

}
