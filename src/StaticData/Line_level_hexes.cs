/*
 * Hex line level rows add a deleteIndex integer list to BaseLevelData.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class Line_level_hexesRowData : BaseLevelData {
    public List<int> deleteIndex;
}

public class Line_level_hexesSheetData : WSheetData<Line_level_hexesRowData> {

}
