/*
 * Effect rows: a resource path plus float delay, lifetime and origin times.
 */
using UnityEngine;
[System.Serializable]
public class EffectRowData : WRowData {
    public string resPath;
    public float delayTime;//延时播放时间
    public float lastTime;//特效生命周期
    public float originTime;//特效生命周期
}

public class EffectSheetData : WSheetData<EffectRowData>
{
}
