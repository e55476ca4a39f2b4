/*
 * Carries a pop-up's title, body text and icon as plain strings; each property reads or writes its
 * field with no checks, so null is kept as given.
 */
using UnityEngine;

/// <summary>
/// With no base class, this is not a Unity asset or component and is built with new.
/// </summary>
public class PopUpData
{
    private string title;
    public string Title
    {
        get
        {
            return title;
        }
        set
        {
            title = value;
        }
    }

    private string text;
    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            text = value;
        }
    }

    private string icon;
    public string Icon
    {
        get
        {
            return icon;
        }
        set
        {
            icon = value;
        }
    }
}
