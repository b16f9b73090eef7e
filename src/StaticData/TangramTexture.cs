/*
 * Tangram texture rows mapping texId to a resource path.
 */
using System;
using UnityEngine;

[Serializable]
public class TangramTextureRowData : WRowData
{
    public int texId;
    public string resPath;
}

public class TangramTextureSheetData : WSheetData<TangramTextureRowData>
{
}
