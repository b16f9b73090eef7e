/*
 * Loading panel that eases a displayed progress value toward the progress of either the active
 * WAssetsCacheState or the scene loader manager's current loader, showing it on a slider and as
 * percentage text. Open resets the value and start time. Each DoUpdate then raises the value until
 * it reaches exactly 1, after which isComplete is true and updates stop changing it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class WBaseLoadingPanel : WPanel
{
    /// <summary>
    /// Displayed progress in the range 0 to 1; between resets it never decreases.
    /// </summary>
    protected float _currentRate = 0;//当前资源下载速率
    /// <summary>
    /// Latest source progress; it keeps its last value while neither source is available.
    /// </summary>
    protected float _targetRate = 0;
    protected Slider _progress_bar;//进度 百分比进度显示
    protected Text _progress_text;

    protected DateTime _startDT;
    /// <summary>
    /// Passes 1000 as the fixed depth of the underlying WPanel.
    /// </summary>
    public WBaseLoadingPanel(string prefabName)
        : base(prefabName, 1000)
    {

    }

    public virtual bool isComplete
    {
        get
        {
            return _currentRate == 1;
        }
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        ResetProgress();
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_currentRate != 1)
        {
            if (WEntry.instance.gameMachine.currentTrunkState is WAssetsCacheState)
            {
                _targetRate = (WEntry.instance.gameMachine.currentTrunkState as WAssetsCacheState).progress;
            }
            else if(WEntry.instance.GetManager<WSceneLoaderManager>().currentLoader != null)
            {
                _targetRate = WEntry.instance.GetManager<WSceneLoaderManager>().currentLoader.progress;
            }
            // Mathf.Lerp clamps t to 1, so the inner Lerp ramps the reachable target from 0 to
            // _targetRate over the first 500 ms after a reset. For example, at 250 ms with target
            // 0.8 it gives 0.4. The outer Lerp with t = 1 returns that value unchanged, and Max
            // keeps the bar from moving backward.
            _currentRate = Mathf.Max(
                _currentRate,
                Mathf.Lerp(
                    _currentRate,
                    Mathf.Lerp(0, _targetRate, (((float)((DateTime.Now - _startDT).TotalMilliseconds)) / 500.0f)),
                    1)
                );

            // Snaps values just below 1 to exactly 1 so that isComplete, which compares with ==,
            // can become true.
            if (_currentRate > 0.999f)
            {
                _currentRate = 1;
            }

            // Rounds to two decimals, e.g. 0.456 becomes 46 and then 0.46, which the text shows as
            // 46 percent.
            float value = Mathf.RoundToInt(_currentRate * 100) / 100f;
            if (_progress_bar != null)
            {
                _progress_bar.value = value;
            }
            if (_progress_text != null)
            {
                _progress_text.text = (value * 100) + "%";
            }
        }
    }

    public void ResetProgress()
    {
        _startDT = DateTime.Now;
        _currentRate = 0;
        _targetRate = 0;
        if (_progress_bar != null)
        {
            _progress_bar.value = 0;
        }
        if (_progress_text != null)
        {
            _progress_text.text = "00%";
        }
    }
}
