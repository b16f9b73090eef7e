/*
 * Holds the sprite list of an atlas prefab and finds a sprite by name with a linear scan,
 * returning the first match or null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 图集预设根节点上的组件，列出图集中的精灵
/// </summary>
public class WAtlas : MonoBehaviour
{
    public List<Sprite> sprites = new List<Sprite>();

    public Sprite GetSpriteByName(string spriteName)
    {
        for (int i = 0, imax = sprites.Count; i < imax; i++)
        {
            if (sprites[i].name == spriteName)
            {
                return sprites[i];
            }
        }
        return null;
    }
}
