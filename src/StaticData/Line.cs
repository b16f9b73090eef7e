/*
 * Keyed rows that each name a line resource path.
 */
using UnityEngine;
[System.Serializable]
public class LineRowData : WRowData {
    public string resPath;
}

public class LineSheetData : WSheetData<LineRowData>
{
}
