/*
 * Steps a weak guide finger through three fixed anchored positions. BeginGuide builds a
 * GuideFinger from its first three arguments as RectTransforms and moves to step 0. Next and
 * previous move the finger one step and end the guide once the index leaves 0 to 2. EndGuide hides
 * the finger, stops its animation and resets the step to -1.
 */
using UnityEngine;

public class HexModeGuide : IWeakGuide
{
    private GuideFinger _guideFinger;
    private Vector2 [] _fingerGuidePosArray =
    {
        new Vector2(-63f,-295f),
        new Vector2(-460f,-465f),
        new Vector2(-500,-630)
    };
    /// <summary>
    /// A value of -1 means not started, so the first DoNextGuide lands on index 0.
    /// </summary>
    private int _curGuideStep = -1;

    public void BeginGuide(params object[] guideInfo)
    {
        _guideFinger = new GuideFinger(guideInfo[0] as RectTransform, guideInfo[1] as RectTransform, guideInfo[2] as RectTransform);
        DoNextGuide();
    }


    public void DoNextGuide()
    {
        _curGuideStep++;
        if (_guideFinger != null)
        {
            // Step 3 is past the last of the three positions, so the guide ends instead.
            if (_curGuideStep + 1 > _fingerGuidePosArray.Length)
            {
                EndGuide();
                return;
            }
            else
            {
                _guideFinger.RectTransform.anchoredPosition = _fingerGuidePosArray[_curGuideStep];
            }
        }
        else
        {
            Debug.LogError("finger is null!");
            return;
        }
        _guideFinger.PlayFingerAnimation();

    }

    public void EndGuide(params object[] endInfo)
    {
        if (_guideFinger != null)
        {
            _curGuideStep = -1;
            _guideFinger.RectTransform.gameObject.SetActive(false);
            _guideFinger.StopFingerAnimation();
            _guideFinger = null;
           
        }
    }

    public void DoPreviousGuide()
    {
        // Unlike DoNextGuide, this does not restart the finger animation.
        _curGuideStep--;
        if (_guideFinger != null)
        {
            if (_curGuideStep < 0 || _curGuideStep + 1 > _fingerGuidePosArray.Length)
            {
                EndGuide();
            }
            else
            {
                _guideFinger.RectTransform.anchoredPosition = _fingerGuidePosArray[_curGuideStep];
            }
            
        }
        else
        {
            Debug.LogError("finger is null!");
            
        }
    }

    public void JumpGuide(int guideStep)
    {
        // Needs BeginGuide to have created the finger. An out-of-range step is still stored before
        // returning.
        _curGuideStep = guideStep;
        if (guideStep +1 > _fingerGuidePosArray.Length)
        {
            Debug.Log("out of step range!  "+guideStep);
            return;
        }
        _guideFinger.RectTransform.anchoredPosition = _fingerGuidePosArray[guideStep];
        _guideFinger.PlayFingerAnimation();
    }
}
