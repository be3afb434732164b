/*
 * Exercises UI behaviour on the shared game set up by GameTest: the level background's gradient
 * and pattern images, popup open state and text lookup, the hold-to-act button, and the
 * typewriter's delayed clearing. Each test advances simulated time with Run, then checks component
 * state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// UI by name, the level background, popups, the hold button and the typewriter.
public class UiTests : GameTest
{
    [Fact]
    public void TheLevelBackgroundTakesTheThemeColoursAndPatterns()
    {
        var bg = Game.bg.GetComponent<GenericUIDisplay>();
        LevelTheme theme = Game.gameLevel.data.theme;
        // Gradient samples at 0, 0.75 and 1 map to images 0, 2 and 3.
        Assert.Equal(theme.gradientBg.Evaluate(0), bg.images[0].color);
        Assert.Equal(theme.gradientBg.Evaluate(0.75f), bg.images[2].color);
        Assert.Equal(theme.gradientBg.Evaluate(1), bg.images[3].color);
        // The pattern sprites are replaced and SetBGTheme is called again, so Assert.Same shows
        // the background reapplies the theme's own sprite objects.
        theme.pattSprites = new[] { new Sprite(), new Sprite() };
        Game.gameLevel.SetBGTheme();
        Assert.Same(theme.pattSprites[0], bg.images[4].sprite);
        Assert.Same(theme.pattSprites[1], bg.images[5].sprite);
    }

    [Fact]
    public void PopupsTurnOnAndOff()
    {
        PopupClass popup = PowerUpOption.main;
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(0, PopupClass.OpenMenuCount());
        popup.HardOn();
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(1, PopupClass.OpenMenuCount());
        // Exit alone brings the open-menu count back to zero.
        popup.CallAnim("Exit");
        Assert.Equal(0, PopupClass.OpenMenuCount());
        popup.CallAnim("Enter");
        Assert.True(popup.popupGroup.interactable);
        popup.CallAnim("FadeOut");
        Assert.False(popup.gameObject.activeSelf);
        popup.HardOff();
        Assert.Equal(0, popup.popupGroup.alpha);
        popup.SetTxt("ComboTxt", "X2");
        Assert.Equal("X2", popup.display.GetText("ComboTxt"));
        // A key with no matching text gives an empty string.
        Assert.Equal("", popup.display.GetText("Nothing"));
    }

    [Fact]
    public void AHoldButtonActsOnceItsBarFills()
    {
        var hold = Make<ButtonHoldAction>();
        hold.fill = Make<Image>("Fill");
        hold.fillTime = 2;
        int acted = 0;
        hold.holdAction.AddListener(() => acted++);
        Host.Step();
        hold.CountWait();
        Run(0.3f);
        Assert.Equal(0.6f, hold.fill.fillAmount, 1);
        // Releasing before the bar fills must not fire holdAction.
        hold.HoldUp();
        Assert.Equal(0, acted);
        hold.CountWait();
        Run(0.6f);
        Assert.Equal(1, acted);
        // After acting, the fill bar is back at zero.
        Assert.Equal(0, hold.fill.fillAmount);
    }

    [Fact]
    public void TheTypewriterStartsClearingTheTextAfterItsDelay()
    {
        var label = Make<TMP_Text>("Alert");
        label.text = "Hello";
        label.gameObject.AddComponent<Febucci.UI.TypewriterByCharacter>();
        var writer = label.gameObject.AddComponent<TypewriterControl>();
        writer.timeDelay = 0.5f;
        Host.Step();
        writer.Disappear();
        // 0.45 s is just under the 0.5 s delay, so the text is unchanged; the next 0.1 s crosses
        // it.
        Run(0.45f);
        Assert.Equal("Hello", label.text);
        Run(0.1f);
        Assert.NotEqual("Hello", label.text);
    }
}
