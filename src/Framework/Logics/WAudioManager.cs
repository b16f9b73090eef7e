/*
 * Plays audio rows looked up by ID in the audio sheet, either as pooled sound effects or on a
 * single music channel. Effects (soundType 1) are grouped per row, with an instance cap from the
 * row's first type parameter; new instances are drawn from an idle pool. DoUpdate returns sleeping
 * instances to that pool and drops groups that empty. Pause, Resume and Stop act on one ID or,
 * with except, on everything but that ID, and Clean stops and then recycles whole groups. Volumes
 * are clamped to 0..1 and saved in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class WAudioManager : WLogicManager
{
    private float _globalVolume = 1;
    private float _music_volume = 1;
    private float _effect_volume = 1;
    /// <summary>
    /// 空闲中的 audio unit
    /// </summary>
    private List<WAudio> _idleAudioUnitList = new List<WAudio>();
    /// <summary>
    /// 正在播放的 Audio
    /// </summary>
    private Dictionary<AudioRowData, List<WAudio>> _playingSoundEffectDict = new Dictionary<AudioRowData, List<WAudio>>();
    /// <summary>
    /// Mirrors the dictionary's keys so DoUpdate can walk groups by index while removing them; it
    /// must be kept in step with _playingSoundEffectDict.
    /// </summary>
    private List<AudioRowData> _playingSoundEffectConfigList = new List<AudioRowData>();
    /// <summary>
    /// 全局音频处理器
    /// </summary>
    private AudioListener _globalListener;
    /// <summary>
    /// 最多只有一个音频在播放 如 背景音乐
    /// </summary>
    private WAudio _single_music;

    /// <summary>
    /// DoUpdate()相关变量
    /// </summary>
    private int _i, _leni, _j, _lenj;
    /// <summary>
    /// Scratch fields for DoUpdate; _i is also used by Clean.
    /// </summary>
    private WAudio _audio;

    /// <summary>
    /// 全局音量
    /// </summary>
    public float golbalVolume
    {
        get { return _globalVolume; }
        // Compares the raw value before clamping, so setting 1.5 when the volume is 1 still saves
        // the clamped 1.
        set
        {
            if (_globalVolume != value)
            {
                _globalVolume = Mathf.Clamp01(value);
                PlayerPrefs.SetFloat(WPlayerPrefsKey.Global_volume.ToString(), _globalVolume);
            }
        }
    }
    /// <summary>
    /// 背景音乐音量
    /// </summary>
    public float music_volume
    {
        get { return _music_volume; }
        set
        {
            if (_music_volume != value)
            {
                _music_volume = Mathf.Clamp01(value);
                PlayerPrefs.SetFloat(WPlayerPrefsKey.Music_volume.ToString(), _music_volume);
            }
        }
    }
    /// <summary>
    /// 音效音量
    /// </summary>
    public float effect_volume
    {
        get { return _effect_volume; }
        set
        {
            if (_effect_volume != value)
            {
                _effect_volume = Mathf.Clamp01(value);
                PlayerPrefs.SetFloat(WPlayerPrefsKey.Effect_volume.ToString(), _effect_volume);
            }
        }
    }



    /// <summary>
    /// Needs WEntry.instance to exist; it reuses or adds one AudioListener on its GameObject, and
    /// each volume defaults to 1 when not saved.
    /// </summary>
    public WAudioManager()
    {
        _globalListener = WEntry.instance.gameObject.GetComponent<AudioListener>();
        if (_globalListener == null)
        {
            _globalListener = WEntry.instance.gameObject.AddComponent<AudioListener>();
        }
        _globalVolume = PlayerPrefs.GetFloat(WPlayerPrefsKey.Global_volume.ToString(), 1);
        _music_volume = PlayerPrefs.GetFloat(WPlayerPrefsKey.Music_volume.ToString(), 1);
        _effect_volume = PlayerPrefs.GetFloat(WPlayerPrefsKey.Effect_volume.ToString(), 1);
    }
    #region PLay
    public void Play(int configID)
    {
        // Unknown IDs are ignored. A group entry is registered before the sound type is checked,
        // so music rows also get an empty group.
        AudioRowData config = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>(string.Empty).GetRowData(configID);
        if (config == null)
        {
            return;
        }
        List<WAudio> list;
        if (_playingSoundEffectDict.TryGetValue(config, out list))
        {
            if (list == null)
            {
                list = new List<WAudio>();
                _playingSoundEffectDict[config] = list;
            }
        }
        else
        {
            list = new List<WAudio>();
            _playingSoundEffectDict.Add(config, list);
            _playingSoundEffectConfigList.Add(config);
        }
        if (config.soundType == 1)
        {
            int count = 1;
            if (config.typeParams.Count != 0)
            {
                // A failed parse sets count to 0, which Max then raises to 1. Example: "3" allows
                // three concurrent instances.
                int.TryParse(config.typeParams[0], out count);
            }
            count = Mathf.Max(1, count);
            //可以代开新的实例
            if (list.Count < count)
            {
                WAudio unit = null;
                // The first idle instance is reused before a new WAudio is created.
                if (_idleAudioUnitList.Count > 0)
                {
                    unit = _idleAudioUnitList[0];
                    _idleAudioUnitList.RemoveAt(0);
                }
                else
                {
                    unit = new WAudio();
                }
                _playingSoundEffectDict[config].Add(unit);
                unit.AttachClip(config);
            }
            else//继续播放实例中 暂停的或者未开始的
            {
                // At the cap, the first paused instance resumes or the first ready one starts. If
                // all are playing, the request is dropped.
                for (int i = 0, count_ = list.Count; i < count_; i++)
                {
                    if (list[i].state == EAudioPlayState.Pausing)
                    {
                        list[i].Resume();
                        return;
                    }
                    else if (list[i].state == EAudioPlayState.Ready)
                    {
                        list[i].Play(true);
                        return;
                    }
                }
            }
        }
        else
        {
            // One WAudio is created lazily and reused, so a new music row replaces the current
            // clip.
            if (_single_music == null)
            {
                _single_music = new WAudio();
            }
            _single_music.AttachClip(config);
        }
    }

    #endregion
    #region Pause
    /// <summary>
    /// 暂停音频
    /// </summary>
    /// <param name="configID">音频资源ID</param>
    /// <param name="except">是否通过配置ID进行暂停， 如果为true 则 configID 传入的 是排除之外的 需要暂停的音频Id</param>
    public void Pause(int configID, bool except = false)
    {
        // A matching music key returns early, so an effect group with the same key is left
        // untouched.
        if (!except && _single_music != null && _single_music.config != null && _single_music.config.key == configID)
        {
            _single_music.Pause();
            return;
        }
        if (except)
        {
            if (_single_music != null && _single_music.config != null && _single_music.config.key != configID)
            {
                _single_music.Pause();
            }
            foreach (var data in _playingSoundEffectDict)
            {
                if (data.Key.key != configID)
                {
                    foreach (var unit in data.Value)
                    {
                        unit.Pause();
                    }
                }
            }
        }
        else
        {
            // The dictionary is keyed by row objects, so the lookup matches the fetched row by its
            // equality.
            AudioRowData config = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>(string.Empty).GetRowData(configID);
            if (config != null && _playingSoundEffectDict.ContainsKey(config))
            {
                foreach (var unit in _playingSoundEffectDict[config])
                {
                    unit.Pause();
                }
            }
        }
    }
    #endregion
    #region Resume
    /// <summary>
    /// 恢复音频
    /// </summary>
    /// <param name="configID">音频资源ID</param>
    /// <param name="except">是否通过配置ID进行恢复， 如果为true 则 configID 传入的 是排除之外的 需要恢复的音频Id</param>
    public void Resume(int configID, bool except = false)
    {
        // Same selection rules as Pause, applied with Resume.
        if (!except && _single_music != null && _single_music.config != null && _single_music.config.key == configID)
        {
            _single_music.Resume();
            return;
        }
        if (except)
        {
            if (_single_music != null && _single_music.config != null && _single_music.config.key != configID)
            {
                _single_music.Resume();
            }
            foreach (var data in _playingSoundEffectDict)
            {
                if (data.Key.key != configID)
                {
                    foreach (var unit in data.Value)
                    {
                        unit.Resume();
                    }
                }
            }
        }
        else
        {
            AudioRowData config = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>(string.Empty).GetRowData(configID);
            if (config != null && _playingSoundEffectDict.ContainsKey(config))
            {
                foreach (var unit in _playingSoundEffectDict[config])
                {
                    unit.Resume();
                }
            }
        }
    }
    #endregion
    #region Stop
    /// <summary>
    /// 停止播放
    /// </summary>
    public void Stop(int configID, bool except = false)
    {
        // Same selection rules as Pause. Stopped instances are only recycled by a later DoUpdate
        // or Clean.
        if (!except && _single_music != null && _single_music.config != null && _single_music.config.key == configID)
        {
            _single_music.Stop();
            return;
        }
        if (except)
        {
            if (_single_music != null && _single_music.config != null && _single_music.config.key != configID)
            {
                _single_music.Stop();
            }
            foreach (var data in _playingSoundEffectDict)
            {
                if (data.Key.key != configID)
                {
                    foreach (var unit in data.Value)
                    {
                        unit.Stop();
                    }
                }
            }
        }
        else
        {
            AudioRowData config = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>(string.Empty).GetRowData(configID);
            if (config != null && _playingSoundEffectDict.ContainsKey(config))
            {
                foreach (var unit in _playingSoundEffectDict[config])
                {
                    unit.Stop();
                }
            }
        }
    }
    #endregion

    #region  DoUpdate DoDestroy
    public override void DoUpdate()
    {
        // Trace: a group with one sleeping instance sets _j to -1 and _lenj to 0, and the empty
        // group is removed with _i--. The inner loop then ends, and the outer ++ lands on the next
        // group at the same index.
        for (_i = 0, _leni = _playingSoundEffectConfigList.Count; _i < _leni; _i++)
        {
            for (_j = 0, _lenj = _playingSoundEffectDict[_playingSoundEffectConfigList[_i]].Count; _j < _lenj; _j++)
            {
                _audio = _playingSoundEffectDict[_playingSoundEffectConfigList[_i]][_j];
                if (_audio.state == EAudioPlayState.Sleeping)
                {
                    _playingSoundEffectDict[_playingSoundEffectConfigList[_i]].RemoveAt(_j); _j--; _lenj--;
                    _audio.DoClean();
                    _idleAudioUnitList.Add(_audio);
                    if (_playingSoundEffectDict[_playingSoundEffectConfigList[_i]].Count == 0)
                    {
                        _playingSoundEffectDict.Remove(_playingSoundEffectConfigList[_i]);
                        _playingSoundEffectConfigList.RemoveAt(_i);
                        _i--;
                        _leni--;
                    }
                }
                else
                {
                    _audio.DoUpdate();
                }
            }
        }

        // Music is updated separately and never goes back to the idle pool.
        if (_single_music != null)
        {
            _single_music.DoUpdate();
        }
    }
    public override void DoDestroy()
    {
        // Clean(0, true) stops and recycles everything except key 0; the later loops destroy the
        // idle pool, any remaining key 0 group and the music.
        Clean(0, true);
        for (int i = 0, count = _idleAudioUnitList.Count; i < count; i++)
        {
            _idleAudioUnitList[i].DoDestroy();
        }
        _idleAudioUnitList.Clear();
        foreach (var unitList in _playingSoundEffectDict.Values)
        {
            for (int i = 0, count = unitList.Count; i < count; i++)
            {
                unitList[i].DoDestroy();
            }
        }
        _playingSoundEffectDict.Clear();
        _playingSoundEffectConfigList.Clear();
        if (_single_music != null)
        {
            _single_music.DoDestroy();
        }
        _single_music = null;
        base.DoDestroy();
    }
    #endregion
    #region  Clean
    /// <summary>
    /// 清空播放数据
    /// </summary>
    /// <param name="configID">播放数据对应的 config ID</param>
    /// <param name="except">是否跳过指定ID对应数据，如果为true 则 跳过指定ID对应数据， 否则清空指定ID对应数据</param>
    public virtual void Clean(int configID, bool except = false)
    {
        // Stops first, then recycles. The except branch walks backwards because CleanOneAudio
        // removes entries from the list.
        Stop(configID, except);
        if (except)
        {
            for (_i = _playingSoundEffectConfigList.Count - 1; _i >= 0; _i--)
            {
                AudioRowData config = _playingSoundEffectConfigList[_i];
                if (config.key != configID)
                {
                    CleanOneAudio(config);
                }
            }
        }
        else
        {
            CleanOneAudio(WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>(string.Empty).GetRowData(configID));
        }
    }

    /// <summary>
    /// A null or unregistered row is a no-op. Each instance is cleaned and pooled, and the row is
    /// removed from both the dictionary and the list; the music instance is not touched.
    /// </summary>
    private void CleanOneAudio(AudioRowData config)
    {
        List<WAudio> audioList = null;
        if (config != null && _playingSoundEffectDict.TryGetValue(config, out audioList))
        {
            if (audioList != null)
            {
                foreach (WAudio audio in audioList)
                {
                    audio.DoClean();
                    _idleAudioUnitList.Add(audio);
                }
            }
            _playingSoundEffectDict.Remove(config);
            _playingSoundEffectConfigList.Remove(config);
        }
    }
    #endregion
}
