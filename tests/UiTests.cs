using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Job 18: UI by name, the level background, popups, the hold button and the typewriter.
public class UiTests : GameTest
{
    [Fact]
    public void ADisplaySetsItsPartsByName()
    {
        var hud = Game.mainDisplay;
        hud.SetText("Hi", "AlertTxt");
        Assert.Equal("Hi", hud.GetText("AlertTxt"));
        Assert.Equal("", hud.GetText("Nothing"));
        var bar = hud.images[0];
        hud.SetFill("ExpBar", 0.3f);
        hud.SetColor(Color.red, "ExpBar");
        var icon = new Sprite();
        hud.SetImg(icon, "ExpBar");
        hud.SetMat("ExpBar", "_CutOut", 0.4f);
        Assert.Equal(0.3f, bar.fillAmount);
        Assert.Equal(Color.red, bar.color);
        Assert.Same(icon, bar.sprite);
        Assert.Equal(0.4f, bar.material.GetFloat("_CutOut"));
        hud.SetObj(false, "ScoreTxt");
        hud.SetObj(false, "ExpBar");
        Assert.False(GameObject.Find("ScoreTxt"));
        Assert.False(bar.gameObject.activeSelf);
        hud.OffGroup();
        Assert.Equal(0, hud.GetComponent<CanvasGroup>().alpha);
        hud.OnGroup();
        Assert.Equal(1, hud.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void TheLevelBackgroundTakesTheThemeColoursAndPatterns()
    {
        var bg = Game.bg.GetComponent<GenericUIDisplay>();
        LevelTheme theme = Game.gameLevel.data.theme;
        Assert.Equal(theme.gradientBg.Evaluate(0), bg.images[0].color);
        Assert.Equal(theme.gradientBg.Evaluate(0.75f), bg.images[2].color);
        Assert.Equal(theme.gradientBg.Evaluate(1), bg.images[3].color);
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
        hold.HoldUp();
        Assert.Equal(0, acted);
        hold.CountWait();
        Run(0.6f);
        Assert.Equal(1, acted);
        Assert.Equal(0, hold.fill.fillAmount);
    }

    [Fact]
    public void TheTypewriterClearsTheTextAfterItsDelay()
    {
        var label = Make<TMP_Text>("Alert");
        label.text = "Hello";
        label.gameObject.AddComponent<Febucci.UI.TypewriterByCharacter>();
        var writer = label.gameObject.AddComponent<TypewriterControl>();
        writer.timeDelay = 0.5f;
        Host.Step();
        writer.Disappear();
        Run(0.45f);
        Assert.Equal("Hello", label.text);
        Run(0.35f);
        Assert.Equal("", label.text);
    }
}
