/*
 * Serializable level row holding difficulty, index within that difficulty, grid rows and columns,
 * cell size, per-line cell lists and exp.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BaseLevelData : WRowData {
    public int difficulty;
    public int index;//难度内关卡序号
    public Vector2 row2column;//行数, 列数
    public Vector2 width2height;//格子宽高
    public List<BaseIntList> lines;//每条线的格子序号
    public float exp;
}
