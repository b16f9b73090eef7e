/*
 * Loads a pipe level. Enter records the game type, difficulty and level from its arguments, and
 * these are kept in plain fields exposed through properties. LoadOtherAssets preloads one pooled
 * component per pipe map row type, a shared pipe item component and the pipe atlas, after the base
 * assets.
 */
using UnityEngine;
using System.Collections.Generic;
namespace FenvaNix
{
    public class PipeGamingSceneLoader : PipeSceneLoader
    {
        private int _curlevel;
        private int _curDifficulty;
        private EGameType _curGameType;
        public PipeGamingSceneLoader() : base()
        {
        }

        public override bool Enter(params object[] args)
        {
 
            // The fields are set only after base.Enter succeeds. args must hold at least five
            // entries, with an EGameType at index 2 and boxed ints at indexes 3 and 4, or the
            // indexing and casts throw. For example, {x, y, EGameType.Pipe, 2, 7} gives difficulty
            // 2 and level 7.
            if (base.Enter(args))
            {
                CurGameType = (EGameType)args[2];
                CurDifficulty = (int)args[3];
                Curlevel = (int)args[4];
                return true;
            }
            return false;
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
        protected override void LoadOtherAssets()
        {
            base.LoadOtherAssets();
            // For every row of the pipe map sheet, preloads the component named "pipe_" followed
            // by that row's type, with count 50. Rows that share a type request the same path
            // again.
            Dictionary<int, Pipe_mapRowData> map_data = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Pipe_mapSheetData>(string.Empty).key2RowDataDict;
            foreach (Pipe_mapRowData rowData in map_data.Values)
            {
                WEntry.instance.GetLogic<WComponentPool>().Preload(WEntry.instance.GetManager<UIManager>().GetUIAssetShortPath("pipe_"+rowData.type, UIAssetType.Component),50);
            }
            WEntry.instance.GetLogic<WComponentPool>().Preload(WEntry.instance.GetManager<UIManager>().GetUIAssetShortPath("pipe_item", UIAssetType.Component), 100);
            WEntry.instance.GetLogic<GameAtlasPool>().PreloadUGUIAtlas(EAtlasType.pipe);
        }
    }
}
