/*
 * Text rows holding Chinese and English strings for one key.
 */
using System;
using UnityEngine;

[Serializable]
public class TextRowData : WRowData
{
    public string chinese;
    public string english;
}

public class TextSheetData : WSheetData<TextRowData>
{
}
