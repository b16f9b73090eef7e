/*
 * Wraps an assignable Animator for UI. It plays states by name and checks the current state on
 * layer 0. While a controller is present and the animator is active, each DoUpdate reports that
 * layer's state hash and normalized time to subscribers.
 */
using UnityEngine;
using System;

public class WAnimator : WLogic
{
    //参数：状态名哈希，归一化播放时间
    public event Action<int, float> onNormalizedTimeUpdate;

    private Animator _animator;
    public Animator animator
    {
        get { return _animator; }
        set { _animator = value; }
    }

    //没有动画控制器时不播放动画，界面直接打开/关闭
    public bool enableAmination
    {
        get { return _animator != null && _animator.runtimeAnimatorController != null; }
    }

    public bool isInState(string stateName)
    {
        // Reads layer 0 only, and unlike enableAmination it does not check _animator for null.
        return _animator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
    }

    public void PlayAnimation(string stateName)
    {
        _animator.Play(stateName);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (enableAmination && _animator.isActiveAndEnabled && onNormalizedTimeUpdate != null)
        {
            AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
            onNormalizedTimeUpdate(stateInfo.shortNameHash, stateInfo.normalizedTime);
        }
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
        // Clearing the event drops every subscriber, so destroyed UI no longer keeps its handlers
        // reachable.
        onNormalizedTimeUpdate = null;
        _animator = null;
    }
}
