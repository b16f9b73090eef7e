/*
 * Pipe big-level sheet; its rows add nothing to BaseBigLevelData.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Pipe_big_levelRowData : BaseBigLevelData
{
}

public class Pipe_big_levelSheetData : WSheetData<Pipe_big_levelRowData>
{
}
