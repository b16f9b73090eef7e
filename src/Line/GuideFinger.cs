/*
 * Animates a guide finger as a pair of looping tweens: a relative slide of the outer rect and a
 * scale-up of the circle, started and stopped together.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GuideFinger
{
    private RectTransform _rectTransform;
    private RectTransform _finger;
    private RectTransform _fingerCircle;

    private Tweener _fingerMoveTweener;
    private Tweener _circleExplandTweener;

    public RectTransform RectTransform
    {
        set
        {
            _rectTransform = value;
        }
        get
        {
            return _rectTransform;
        }
    }

    public GuideFinger(RectTransform rectTransform,RectTransform finger, RectTransform fingerCircle)
    {
        RectTransform = rectTransform;
        _finger = finger;
        _fingerCircle = fingerCircle;
    }

    public void PlayFingerAnimation()
    {
        // Stops any running tweens first so repeated calls do not stack slides on the same rect.
        StopFingerAnimation();
        // With the default restart loop, the rect moves 30 left and 30 up over 0.75 seconds, then
        // jumps back to its start.
        _fingerMoveTweener = RectTransform.DOAnchorPos(new Vector2(-30f, 30f), 0.75f).SetLoops(-1).SetRelative(true).SetEase(Ease.Linear);

        _fingerCircle.localScale = Vector3.one;
        _circleExplandTweener = _fingerCircle.DOScale(Vector3.one * 1.5f, 0.75f).SetLoops(-1).SetEase(Ease.Linear);
        
    }

    public void StopFingerAnimation()
    {
        _fingerMoveTweener.Kill(false);
        _circleExplandTweener.Kill(false);
        RectTransform.DOKill(false);
    }
}
