/*
 * Tangram colour rows mapping colorId to a Vector3 colour value.
 */
using System;
using UnityEngine;

[Serializable]
public class TangramColorRowData : WRowData
{
    public int colorId;
    public Vector3 colorValue;
}

public class TangramColorSheetData : WSheetData<TangramColorRowData>
{
}
