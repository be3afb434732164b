/*
 * Feeds simulated mouse and touch input to InputControl and TouchManager and counts the
 * EventManager input events they raise: tap, down, hold, hold-swipe and release with held time.
 * The pointer tests measure directions from the screen centre at (960, 540).
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Taps, holds, swipes and the right button; touch pointer directions.
public class InputTests : GameTest
{
    int taps, downs, swipes, holds;
    float held = -1;

    /// <summary>
    /// Each test gets a fresh instance, so the counters start at zero.
    /// </summary>
    public InputTests()
    {
        EventManager.onInputTap += () => taps++;
        EventManager.onInputDown += () => downs++;
        EventManager.onInputHoldSwipe += () => swipes++;
        EventManager.onInputHold += () => holds++;
        EventManager.onInputUp += time => held = time;
    }

    static void Mouse(int button, bool down)
    {
        Input.SetMouseButton(button, down);
        Host.Step();
    }

    [Fact]
    public void AQuickClickTapsAHoldSwipesAndTheRightButtonPresses()
    {
        // A press and release one frame apart must count as a tap, with a held time under 0.12
        // seconds.
        Input.mousePosition = new Vector3(960, 540);
        Mouse(0, true);
        Mouse(0, false);
        Assert.Equal(1, taps);
        Assert.InRange(held, 0, 0.12f);

        Mouse(0, true);
        // 300 pixels right of centre gives direction right and a normalized x of 300 / 960 =
        // 0.3125. At (1000, 800) the vertical offset of 260 outweighs 40, so the direction becomes
        // up.
        Input.mousePosition = new Vector3(1260, 560);
        Host.Step(30);
        Assert.Equal(Vector2.right, InputControl.maindirection);
        Assert.Equal(0.3125f, InputControl.normalizedPos.x, 3);
        Input.mousePosition = new Vector3(1000, 800);
        Host.Step();
        Assert.Equal(Vector2.up, InputControl.maindirection);
        Mouse(0, false);
        Assert.Equal(1, taps);
        // The long hold must not tap. It reports about 0.55 seconds and raises a swipe on each of
        // roughly 32 frames.
        Assert.InRange(held, 0.5f, 0.6f);
        Assert.InRange(swipes, 32, 33);

        // A right-button press must raise one down event.
        Mouse(1, true);
        Assert.Equal(1, downs);
    }

    [Fact]
    public void ATouchPointerSwipesFromTheCentreOrHolds()
    {
        var touch = Make<TouchManager>();
        Host.Step();
        touch.OnPointerDown(new PointerEventData(EventSystem.current));
        Assert.True(TouchManager.pointerDown);
        Assert.Equal(1, downs);
        // 500 pixels right of centre clamps to right and raises one swipe.
        Input.mousePosition = new Vector3(1460, 540);
        Host.Step();
        Assert.Equal(Vector3.right, TouchManager.directionClamp);
        Assert.Equal(1, swipes);
        // Resting near the centre, inside the dead zone, holds.
        Input.mousePosition = new Vector3(965, 540);
        Run(1.2f);
        Assert.True(holds > 0);
        Assert.Equal(1, swipes);
        touch.OnPointerUp(new PointerEventData(EventSystem.current));
        Assert.False(TouchManager.pointerDown);
        Assert.InRange(held, 1.2f, 1.3f);
    }
}
