/*
 * Keyed rows that each name a block resource path.
 */
using UnityEngine;
[System.Serializable]
public class BlockRowData : WRowData {
    public string resPath;
}

public class BlockSheetData : WSheetData<BlockRowData>
{
}
