using System;
using UnityEngine;

public class InputNameDlg : BaseUI
{
    // Game asks for a name until "HasName" is set, so closing the prompt sets it.
    public override void hide(Action action = null)
    {
        PlayerPrefs.SetInt("HasName", 1);
        base.hide(action);
    }
}
