using System;
using UnityEngine;

/// <summary>
/// Base of every popup screen. PopupManager hands it the actions of its Open call.
/// </summary>
public class Popup : MonoBehaviour
{
    private Action actionOK;
    private Action actionClose;

    public void SetAction(Action ok, Action close)
    {
        actionOK = ok;
        actionClose = close;
    }

    public void OnEventOK()
    {
        if (actionOK != null)
            actionOK();
    }

    public virtual void OnEventClose()
    {
        Destroy(gameObject);

        if (actionClose != null)
            actionClose();
    }
}
