/*
 * Loads a tangram level. Enter stores the game type, difficulty and level from argument indexes 2
 * to 4 after the base Enter succeeds, and TangramGamingScene.Enter later copies them.
 * LoadOtherAssets preloads one colorfill panel item component and one texture per tangram texture
 * sheet row, after the base assets.
 */
using UnityEngine;
using DG.Tweening;
namespace FenvaNix
{
    public class TangramGamingSceneLoader : TangramSceneLoader
    {
        private int _curlevel;
        private int _curDifficulty;
        private EGameType _curGameType;
        public TangramGamingSceneLoader()
        {
        }

        public override bool Enter(params object[] args)
        {
            // Uses the same argument layout that TangramGamingScene.ChangeScene builds: EGameType
            // at index 2 and ints at 3 and 4. Missing or wrongly typed entries make the indexing
            // or casts throw.
            if (base.Enter(args))
            {
                CurGameType = (EGameType)args[2];
                CurDifficulty = (int)args[3];
                Curlevel = (int)args[4];
                return true;
            }
            return false;
        }

        protected override void LoadOtherAssets()
        {
            base.LoadOtherAssets();
            // The component is preloaded with count 1u, no callback and an empty extra-argument
            // array.
            WEntry.instance.GetLogic<WComponentPool>().Preload(WEntry.instance.GetManager<UIManager>().GetUIAssetShortPath("colorfill/cfpanel_item", UIAssetType.Component), 1u, null, new object[0]);
            // One texture preload per sheet row, by its resPath. Rows that share a path preload it
            // again.
            foreach (TangramTextureRowData sd in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<TangramTextureSheetData>(string.Empty).key2RowDataDict.Values)
            {
                WEntry.instance.GetLogic<WTexturePool>().Preload(sd.resPath, 1, null);
            }
        }

        public int Curlevel
        {
            get
            {
                return this._curlevel;
            }
            set
            {
                this._curlevel = value;
            }
        }
        public int CurDifficulty
        {
            get
            {
                return this._curDifficulty;
            }
            set
            {
                this._curDifficulty = value;
            }
        }
        public EGameType CurGameType
        {
            get
            {
                return this._curGameType;
            }
            set
            {
                this._curGameType = value;
            }
        }
    }
}
