/*
 * Colorfill rows extend BaseLevelData with level, colour and stripe indices, a Vector2 big-image
 * position, nested piece coordinates and piece colours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ColorfillRowData : BaseLevelData
{
    public int level_index;//关卡
    public int color_index;//底面颜色
    public int stripe_index;//面颜色数量
    public Vector2 correct_coordinates;//大图位置
    public List<BaseIntList> jigsaw_coordinates;//大图分解后坐标
    public List<int> render_information;//碎片颜色
}

public class ColorfillSheetData : WSheetData<ColorfillRowData>
{
}
