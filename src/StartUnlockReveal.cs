/*
 * Provides the show and hide logic shared by popups. Each popup registers in pops on Start.
 * OnMenu, OffMenu, HardOn and HardOff switch its CanvasGroup and report through
 * EventManager.MenuOn and MenuOff, and CallAnim routes a trigger name to one of them.
 * OpenMenuCount counts the registered popups whose group is interactable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Base for named popups; each registers in pops by GameObject name on Start, so popups sharing a
/// name leave only the first registered while it lasts; a destroyed one is replaced.
/// </summary>
public class PopupClass : MonoBehaviour {

    //statics
    public static Dictionary<string, PopupClass> pops = new Dictionary<string, PopupClass>();

    //refs
    public GenericUIDisplay display;
    public CanvasGroup popupGroup;
    public Animator anim;

    //data
    public bool startOn;
    public UnityEngine.UI.Button acceptButton;

    void Awake() {

    }

    public virtual void Start() {
        AddToManager();
        if (!startOn) HardOff();
    }

    void AddToManager() {
        // A destroyed Unity object compares equal to null, so its slot is taken over.
        if (!pops.ContainsKey(name) || pops[name] == null) pops[name] = this;
        // Popups with an Animator start active so it can run, and Start then turns them off unless
        // startOn is set.
        gameObject.SetActive(startOn || anim != null);
    }

    public void SetTxt(string setName, string newText) {
        display.SetText(newText, setName);
    }
    public void SetIcon(string setName, Sprite newIcon) {
        display.SetImg(newIcon, setName);
    }
    public void SetActive(string setName, bool active) {
        display.SetObj(active, setName);
    }

    public void CallMenuAnim(string trigger, bool active) {

        anim?.SetTrigger(trigger);
        popupGroup.interactable = active;
        popupGroup.blocksRaycasts = active;

        // Without an Animator, switching the object off and on restarts it even when it is already
        // shown. With one, visibility goes through alpha.
        if(anim == null) {
            gameObject.SetActive(false);
            gameObject.SetActive(active);
        }else popupGroup.alpha = active ? 1 : 0;

        if (active) EventManager.MenuOn();
    }

    public virtual void OnMenu() {
        // Switching off then on re-runs OnEnable on the popup and its children even when it is
        // already shown.
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        popupGroup.interactable = true;
        popupGroup.blocksRaycasts = true;

        if (anim) anim?.SetTrigger("Enter");
        EventManager.MenuOn();
    }
    public void OffMenu() {
        popupGroup.interactable = false;
        popupGroup.blocksRaycasts = false;

        // Exit fires only while the popup is visible, and the object itself stays active.
        if (anim) anim?.SetTrigger(popupGroup.alpha > 0 ? "Exit" : "");
        EventManager.MenuOff();
    }
    public void HardOn() {

        gameObject.SetActive(true);

        popupGroup.interactable = true;
        popupGroup.blocksRaycasts = true;
        popupGroup.alpha = 1;
        EventManager.MenuOn();
    }
    public void HardOff() {
        gameObject.SetActive(false);
        popupGroup.interactable = false;
        popupGroup.blocksRaycasts = false;
        popupGroup.alpha = 0;
    }

    public void CallAnim(string trigger) {
        if (trigger == "Enter") OnMenu();
        else if (trigger == "Exit") OffMenu();
        else CallMenuAnim(trigger, trigger.Contains("Enter"));
    }
    public static int OpenMenuCount() {
        int x = 0;
        foreach (var pop in pops) x += pop.Value.popupGroup.interactable ? 1 : 0;
        return x;
    }
}

[SerializeField]
public class TextDisplay {
    public string name;
    public string text;
}

[SerializeField]
public class ImgDisplay {
    public string name;
    public Sprite pic;
    public Color color;
}
