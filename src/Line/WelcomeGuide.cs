/*
 * Runs a forced guide over a list of finger positions, blocking chosen buttons and scroll rects
 * while it is on. BeginGuide takes the finger's three RectTransforms, the buttons to disable and
 * the positions, plus the scroll rects only when exactly six arguments are passed. Each
 * DoNextGuide shows the next position until the list runs out. EndGuide then hides the finger,
 * re-enables everything and sets IsGuideEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WelcomeGuide : IForceGuide
{
    private GuideFinger _guideFinger;
    private List<Button> _unWantedButtonList;
    private List<Vector2> _fingerPosList = new List<Vector2>();
    private List<ScrollRect> _scrollRectList = new List<ScrollRect>();
    private bool _isGuideEnd = false;
    private int curStep = -1;

    public void BeginGuide(params object[] guideInfo)
    {
        IsGuideEnd = false;
        _guideFinger = new GuideFinger(guideInfo[0] as RectTransform,guideInfo[1] as RectTransform,guideInfo[2] as RectTransform);
        _unWantedButtonList = guideInfo[3] as List<Button>;
        _fingerPosList = (List<Vector2>) guideInfo[4];
        if (guideInfo.Length == 6)
        {
            _scrollRectList = guideInfo[5] as List<ScrollRect>;
        }
        DoNextGuide();
    }

    public void DoNextGuide()
    {
        curStep++;

        _guideFinger.RectTransform.gameObject.SetActive(true);
        if (_guideFinger != null)
        {
            _guideFinger.PlayFingerAnimation();
        }

        // Example: with three positions, steps 0 to 2 move the finger and step 3 ends the guide.
        if (_fingerPosList.Count > curStep)
        {
            _guideFinger.RectTransform.anchoredPosition = _fingerPosList[curStep];
            SetUnWantedButtonState(false);
            SetScrollRectState(false);
        }
        else
        {
            EndGuide();
        }
    }

    public void JumpGuide(int step)
    {
        // DoNextGuide increments first, so JumpGuide(n) shows position n + 1 and JumpGuide(-1)
        // restarts at position 0.
        curStep = step;
        DoNextGuide();
    }

    public bool IsGuideEnd
    {
        get
        {
            return _isGuideEnd;
        }
        set
        {
            _isGuideEnd = value;
        }
    }

    public void EndGuide(params object[] endInfo)
    {
        _guideFinger.RectTransform.gameObject.SetActive(false);
        _guideFinger.StopFingerAnimation();
        _guideFinger.RectTransform.gameObject.SetActive(false);
        SetUnWantedButtonState(true);
        SetScrollRectState(true);
        IsGuideEnd = true;
    }

    private void SetUnWantedButtonState(bool isEnable)
    {
        foreach (Button button in _unWantedButtonList)
        {
            button.enabled = isEnable;
        }
    }

    private void SetScrollRectState(bool isEnable)
    {
        foreach (ScrollRect scrollRect in _scrollRectList)
        {
            scrollRect.enabled = isEnable;
        }
    }
}
