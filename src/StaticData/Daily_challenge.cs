/*
 * Daily challenge rows: five integer level pools, a random-pick flag and a coin reward, looked up
 * by key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Daily_challengeRowData : WRowData {
    public List<int> level_pool_1;//1关卡池
    public List<int> level_pool_2;//2关卡池
    public List<int> level_pool_3;//3关卡池
    public List<int> level_pool_4;//4关卡池
    public List<int> level_pool_5;//5关卡池
    public bool isRandom;//是否随机
    public int bonousCoin;//奖励
}

public class Daily_challengeSheetData : WSheetData<Daily_challengeRowData>
{
}
