/*
 * Pipe map rows: a level, a piece type string, a Vector2 position, two rotation integers and a
 * Vector3 colour.
 */
using System;
using UnityEngine;

[Serializable]
public class Pipe_mapRowData : WRowData
{
    public int level;
    public string type;
    public Vector2 pos;
    public int rotZ;
    public int rotTip;
    public Vector3 color;
}

public class Pipe_mapSheetData : WSheetData<Pipe_mapRowData>
{
}
