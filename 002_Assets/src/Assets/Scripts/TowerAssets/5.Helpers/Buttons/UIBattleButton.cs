/*
 * Wraps the UISpriteGroupButton on the same object. Awake points its click at this component's
 * TapButton, and SetupButton(script, method) lets a caller redirect the click to any method. If
 * the component is missing, every call does nothing.
 */
using UnityEngine;

public class UIBattleButton : Layout2D
{
    UISpriteGroupButton group = null;

    protected override void Awake()
    {
        base.Awake();
        group = this.GetComponent<UISpriteGroupButton>();
        SetupButton();
    }

    void TapButton()
    {

    }

    public void SetupButton()
    {
        if (group != null)
        {
            group.button.scriptWithMethodToInvoke = this;
            group.button.methodToInvoke = "TapButton";
        }
    }

    /// <summary>
    /// Overrides the Awake wiring. The method is invoked by name on script.
    /// </summary>
    public void SetupButton(MonoBehaviour script, string method)
    {
        if (group != null)
        {
            group.button.scriptWithMethodToInvoke = script;
            group.button.methodToInvoke = method;
        }
    }

    public void Hide(bool isHidden)
    {
        if (group != null)
        {
            group.Hide(isHidden);
        }
    }
}
