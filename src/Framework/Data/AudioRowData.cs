using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One audio row, looked up by the inherited key; soundType codes are listed beside it.
/// </summary>
[System.Serializable]
public class AudioRowData : WRowData {
    public byte soundType;//声音类型 1背景音乐 2倒计时 3滑动 4结算 5胜利 6按钮 7匹配 8滑动相同 9敲击 10失败 11扣分 12飞金币
    public List<string> typeParams;//声音类型附加参数
    public float delayTime;//延时播放时间
    public float fadeInTime;//声音淡入时间
    public float fadeOutTime;//声音淡出时间
    public float volume;//音量
    public int loopCount;//循环播放次数
    public float interval;//随机播放的时间间隔
    public int random;//是否随机播放
    public string path;
}

/// <summary>
/// Keyed lookup comes from WSheetData; duplicate keys keep the first row.
/// </summary>
public class AudioSheetData : WSheetData<AudioRowData> {

}
