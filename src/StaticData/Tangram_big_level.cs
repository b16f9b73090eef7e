/*
 * Tangram big-level sheet; its rows add nothing to BaseBigLevelData.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Tangram_big_levelRowData : BaseBigLevelData
{
}

public class Tangram_big_levelSheetData : WSheetData<Tangram_big_levelRowData>
{
}
