/*
 * Level rows adding point lists, each point an integer list.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class Colorfill_levelRowData : BaseLevelData {
    public List<BaseIntList> points;
}

public class Colorfill_levelSheetData : WSheetData<Colorfill_levelRowData>
{
}
