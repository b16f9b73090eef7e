/*
 * Pool that keeps loaded UGUI atlases indexed by EAtlasType. PreloadUGUIAtlas asks the base pool
 * to load an atlas by its UI short path. When the load comes back, OnAssetLoadBack registers the
 * prefab's WAtlas under the enum value parsed from the asset name. GetAtlas and GetSprite then
 * read that map.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FenvaNix
{
    /// <summary>
    /// 游戏的图集池
    /// </summary>
    public class GameAtlasPool : WAtlasPool
    {
        /// <summary>
        /// 游戏中所有的图集键值索引
        /// </summary>
        private Dictionary<EAtlasType, WAtlas> _etype2Atlas = new Dictionary<EAtlasType, WAtlas>();

        protected override void OnAssetLoadBack(string shortPath, Object asset)
        {
            base.OnAssetLoadBack(shortPath, asset);
            if (asset is GameObject) 
            {
                WAtlas atlas = (asset as GameObject).GetComponent<WAtlas>();
                if (atlas != null) {
                    // Enum.Parse throws ArgumentException unless the asset name matches an
                    // EAtlasType member exactly, so prefab names must equal the enum names that
                    // PreloadUGUIAtlas passes as aType.ToString().
                    EAtlasType aType = (EAtlasType)System.Enum.Parse(typeof(EAtlasType), asset.name);
                    // A second atlas with the same name is not registered; the first one stays.
                    if (!_etype2Atlas.ContainsKey(aType)) {
                        _etype2Atlas.Add(aType, atlas);
                    }
                    else {
                        Debug.LogWarning("重名的UGUI图集?" + asset.name);
                    }
                }
                else {
                    Debug.LogError("图集 "+ shortPath+" 加载完成，但是没有图集UGUIAtlas组件!");
                }
            }
        }
        /// <summary>
        /// 缓存一个指定的UGUI的图集到内存里
        /// </summary>
        /// <param name="aType">图集的枚举类型</param>
        public void PreloadUGUIAtlas(EAtlasType aType) {
            base.Preload(WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath(aType.ToString(), UIAssetType.Atlas), 1);
        }

        public WAtlas GetAtlas(EAtlasType atlasType)
        {
            WAtlas atlas = null;
            // This returns null, with a warning, until the atlas has been loaded and registered.
            if (!_etype2Atlas.TryGetValue(atlasType, out atlas))
            {
                Debug.LogWarning("未加载或不存在图集:" + atlasType.ToString());
            }
            return atlas;
        }

        public Sprite GetSprite(EAtlasType atlasType, string spriteName) {
            WAtlas atlas = GetAtlas(atlasType);
            if (atlas != null) {
                return atlas.GetSpriteByName(spriteName);
            }
            return null;
        }
    }
}
