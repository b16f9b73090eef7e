using System.Collections.Generic;

[System.Serializable]
public class BaseBigLevelData : WRowData
{
    public int mode;//1 经典 2 六边形
    public int index;//难度
    public int titleTextId;
    /// <summary>
    /// Two ints: condition type, then the value it needs.
    /// </summary>
    public List<int> unlockCondition;//解锁条件 [类型, 数值]
}
