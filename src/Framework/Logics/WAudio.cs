/*
 * Plays one audio config row on its own AudioSource object, parented under WEntry and driven by a
 * small state machine in DoUpdate. AttachClip loads the clip asynchronously through WAudioPool,
 * and the load callback starts playback only if the unit is still waiting on that same config. The
 * states run from Ready or InsideSleeping, which count down a wait, to Playing, which fades in and
 * watches for the clip to end, to Stoping, which fades out, and back to Sleeping; Pausing can be
 * entered from Playing. Volume is recomputed from the manager's volumes every Playing frame.
 */
using UnityEngine;

/// <summary>
/// 一个音频单元：用一个 AudioSource 播放一行音频配置
/// 延时、淡入淡出、循环次数与间隔按配置，音量乘以管理器的全局与分类音量
/// </summary>
public class WAudio : WLogic
{
    private GameObject _gameObject;
    private AudioSource _source;
    private AudioRowData _config;
    private EAudioPlayState _state = EAudioPlayState.Sleeping;
    /// <summary>
    /// 开始播放前（延时或循环间隔）剩余的时间
    /// </summary>
    private float _waitTime;
    private float _fadeTime;
    private int _playedCount;

    public WAudio()
    {
        _gameObject = new GameObject("WAudio");
        _gameObject.transform.SetParent(WEntry.instance.transform);
        _source = _gameObject.AddComponent<AudioSource>();
    }

    public AudioRowData config
    {
        get { return _config; }
    }

    public EAudioPlayState state
    {
        get { return _state; }
    }

    /// <summary>
    /// 挂上配置对应的音频，加载完成后播放
    /// </summary>
    public void AttachClip(AudioRowData config)
    {
        _source.Stop();
        _config = config;
        _playedCount = 0;
        _state = EAudioPlayState.Loading;
        // The config is passed as the callback argument so the callback can check whether it still
        // matches.
        WEntry.instance.GetLogic<WAudioPool>().GetObjectNoSync(config.path, OnClipLoadBack, config);
    }

    private void OnClipLoadBack(string shortPath, Object asset, object[] args)
    {
        // Results from an earlier AttachClip, or ones arriving after Stop or DoClean, are dropped
        // because the state or config no longer matches.
        if (_state == EAudioPlayState.Loading && args[0] == _config)
        {
            _source.clip = asset as AudioClip;
            Play(false);
        }
    }

    /// <summary>
    /// 从头播放
    /// </summary>
    /// <param name="immediately">为 true 时忽略配置的延时</param>
    public void Play(bool immediately)
    {
        _source.Stop();
        // Ready counts _waitTime down in DoUpdate; a delay of zero or less starts the clip at
        // once.
        _waitTime = immediately ? 0 : _config.delayTime;
        _state = EAudioPlayState.Ready;
        if (_waitTime <= 0)
        {
            StartClip();
        }
    }

    public void Pause()
    {
        if (_state == EAudioPlayState.Playing)
        {
            _source.Pause();
            _state = EAudioPlayState.Pausing;
        }
    }

    public void Resume()
    {
        if (_state == EAudioPlayState.Pausing)
        {
            _source.UnPause();
            _state = EAudioPlayState.Playing;
        }
    }

    /// <summary>
    /// 停止，有淡出时间的先淡出
    /// </summary>
    public void Stop()
    {
        // Only a playing sound fades out. Calling Stop during a fade lets that fade finish, and
        // any other state stops at once.
        if (_state == EAudioPlayState.Playing && _config.fadeOutTime > 0)
        {
            _fadeTime = 0;
            _state = EAudioPlayState.Stoping;
        }
        else if (_state != EAudioPlayState.Stoping)
        {
            _source.Stop();
            _state = EAudioPlayState.Sleeping;
        }
    }

    private void StartClip()
    {
        _fadeTime = 0;
        _source.Play();
        _state = EAudioPlayState.Playing;
        // StartClip zeroes _fadeTime, so each loop fades in again from silence.
        UpdateVolume();
    }

    private void UpdateVolume()
    {
        WAudioManager manager = WEntry.instance.GetManager<WAudioManager>();
        // soundType 1 takes the music volume, and any other value takes the effect volume.
        float volume = _config.volume * manager.golbalVolume * (_config.soundType == 1 ? manager.music_volume : manager.effect_volume);
        if (_state == EAudioPlayState.Playing && _config.fadeInTime > 0)
        {
            // Example: with fadeInTime 2, half a second after the start the volume is scaled by
            // 0.25.
            volume *= Mathf.Clamp01(_fadeTime / _config.fadeInTime);
        }
        else if (_state == EAudioPlayState.Stoping)
        {
            // Scales from full down to zero; the divisor is non-zero because Stoping is entered
            // only when fadeOutTime is above 0.
            volume *= 1 - Mathf.Clamp01(_fadeTime / _config.fadeOutTime);
        }
        _source.volume = volume;
    }

    public override void DoUpdate()
    {
        switch (_state)
        {
            case EAudioPlayState.Ready:
            case EAudioPlayState.InsideSleeping:
                _waitTime -= Time.deltaTime;
                if (_waitTime <= 0)
                {
                    StartClip();
                }
                break;
            case EAudioPlayState.Playing:
                _fadeTime += Time.deltaTime;
                // A paused source sits in Pausing, so a pause is never taken for the end of the
                // clip here.
                if (!_source.isPlaying)
                {
                    //loopCount 为再循环的次数，小于0为无限循环
                    _playedCount++;
                    // Example: loopCount 2 plays three times. After the first and second plays
                    // _playedCount is 1 and 2, both at most 2, so the unit waits and replays;
                    // after the third it is 3 and the unit goes to Sleeping.
                    if (_config.loopCount < 0 || _playedCount <= _config.loopCount)
                    {
                        // With random set, the gap is drawn between 0 and interval; otherwise it
                        // is exactly interval.
                        _waitTime = _config.random != 0 ? Random.Range(0, _config.interval) : _config.interval;
                        _state = EAudioPlayState.InsideSleeping;
                    }
                    else
                    {
                        _state = EAudioPlayState.Sleeping;
                    }
                }
                UpdateVolume();
                break;
            case EAudioPlayState.Stoping:
                _fadeTime += Time.deltaTime;
                if (_fadeTime >= _config.fadeOutTime)
                {
                    _source.Stop();
                    _state = EAudioPlayState.Sleeping;
                }
                else
                {
                    UpdateVolume();
                }
                break;
        }
    }

    /// <summary>
    /// 回到空闲
    /// </summary>
    public override void DoClean()
    {
        // Keeps the AudioSource object so the unit can be attached again; only DoDestroy removes
        // it.
        _source.Stop();
        _source.clip = null;
        _config = null;
        _state = EAudioPlayState.Sleeping;
    }

    public override void DoDestroy()
    {
        Object.Destroy(_gameObject);
        base.DoDestroy();
    }
}
