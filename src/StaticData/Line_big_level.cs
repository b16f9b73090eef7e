/*
 * Line big-level sheet; its rows add nothing to BaseBigLevelData.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Line_big_levelRowData : BaseBigLevelData
{
}

public class Line_big_levelSheetData : WSheetData<Line_big_levelRowData>
{
}
