/*
 * Holds the buttons a forced guide must block and places the guide finger at the given anchored
 * position when constructed. The two methods turn the enabled flag of every listed button off or
 * on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ForceGuideBase
{
    private RectTransform _finger;
    private List<Button> _unWantedButtonList = new List<Button>();

    public ForceGuideBase(List<Button> list, RectTransform finger, Vector2 fingerPos)
    {
        _unWantedButtonList = list;
        _finger = finger;
        _finger.anchoredPosition = fingerPos;
    }

    public void DisableAllUnWantedButton()
    {
        foreach (Button button in _unWantedButtonList)
        {
            button.enabled = false;
        }
    }

    public void EnableAllUnWantedButton()
    {
        foreach (Button button in _unWantedButtonList)
        {
            button.enabled = true;
        }
    }
}
