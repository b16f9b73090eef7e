/*
 * Keeps a full-screen mask opacity in _alpha: FadeIn and FadeOut start a tween from 1 to 0 or from
 * 0 to 1, and Update moves it along every frame.
 */
using UnityEngine;

/// <summary>
/// 相机全屏淡入淡出，alpha 为遮罩的不透明度
/// </summary>
public class WCameraFader : MonoBehaviour
{
    private float _alpha;
    private float _from;
    private float _to;
    private float _duration;
    private float _time;

    public void FadeIn(float duration, bool rePlay)
    {
        Fade(1, 0, duration, rePlay);
    }

    public void FadeOut(float duration, bool rePlay)
    {
        Fade(0, 1, duration, rePlay);
    }

    //rePlay 为 false 时从当前的遮罩值继续
    private void Fade(float from, float to, float duration, bool rePlay)
    {
        _from = rePlay ? from : _alpha;
        _to = to;
        _duration = duration;
        _time = 0;
        _alpha = _from;
    }

    private void Update()
    {
        _time += Time.deltaTime;
        // Lerp clamps its factor, so alpha holds at _to once the duration has passed, and a
        // duration of zero or less jumps straight there.
        _alpha = Mathf.Lerp(_from, _to, _duration > 0 ? _time / _duration : 1);
    }
}
