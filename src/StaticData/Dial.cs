/*
 * Dial rows: a type, a bonus amount and two integer odds fields.
 */
using UnityEngine;

[System.Serializable]
public class DialRowData : WRowData
{
    public int dialType;
    public int bonousNum;
    public int firstBonousOdds;
    public int secondBonousOdds;
}

public class DialSheetData : WSheetData<DialRowData>
{
}
