/*
 * Bundles the four level-screen colors of a skin into one value. The constructor takes the
 * background color before the locked color, which is a different order from the fields.
 */
using UnityEngine;

public struct SkinColor
{
    public Color32 LevelTextColor;                //关卡文字颜色
    public Color32 UnlockBlockColor;              //解锁块颜色
    public Color32 LevelLockedColor;              //关卡未解锁颜色
    public Color32 LevelBGColor;                  //关卡底色
    public SkinColor(Color32 levelTextColor, Color32 unlockBlockColor, Color32 levelBgColor, Color32 levelLockedColor)
    {
        LevelTextColor = levelTextColor;
        UnlockBlockColor = unlockBlockColor;
        LevelBGColor = levelBgColor;
        LevelLockedColor = levelLockedColor;
    }
}
