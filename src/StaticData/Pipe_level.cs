/*
 * Pipe level rows adding map length, map width, mode and level integers.
 */
using UnityEngine;
[System.Serializable]
public class Pipe_levelRowData : BaseLevelData {
    public int mapLength;
    public int mapWidth;
    public int mode;
    public int level;
}

public class Pipe_levelSheetData : WSheetData<Pipe_levelRowData> {

}
