/*
 * Line level sheet; its rows add nothing to BaseLevelData.
 */
using UnityEngine;
[System.Serializable]
public class Line_levelRowData : BaseLevelData {
}

public class Line_levelSheetData : WSheetData<Line_levelRowData> {

}
