/*
 * Player level rows giving each level's required experience and its award.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlayerLevelRowData : WRowData {
    public int level;//等级
    public int reqExp;//所需经验
    public int award;//奖励
}

public class PlayerLevelSheetData : WSheetData<PlayerLevelRowData> {

}
