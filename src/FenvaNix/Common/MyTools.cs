/*
 * Static helpers shared by the three puzzle games: input polling, color conversion and lookup,
 * tagging, analytics level strings, level-row lookup, time formatting, shuffling, click feedback,
 * UI fly tweens and scene transitions. Two caches are built lazily and never rebuilt: the
 * cell-type color table on the first GetColorByCellType call, and the level-to-row map from the
 * sheet pool on the first GetLevelRowData call. The color getters read MyDefine's tables through
 * MyDefine.CurGameType. BackToMainScene and EnterLevel both hand a LoadingStateArgs to
 * WEntry.instance.gameMachine to enter WLoadingState.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using UnityEngine;

namespace FenvaNix
{
    public static class MyTools 
    {
        private static Dictionary<CellType,Color> _cellType2ColorDict = new Dictionary<CellType, Color>();

        private static Dictionary<int, PlayerLevelRowData> _level2RowDataDict = null;

        /// <summary>
        /// 手机平台下的触碰 or PC鼠标的单击拖拽
        /// </summary>
        public static bool TouchIsDown()
        {
            // On mobile any active touch counts; on other platforms only a held left mouse button
            // does. GetMouseButton stays true on every frame while the button is held, not just on
            // the press.
            return (Application.isMobilePlatform && Input.touchCount > 0) || (!Application.isMobilePlatform && Input.GetMouseButton(0));
        }

        public static Color GetColorByCellType(CellType cType ,float alpha =1f)
        {
            // The table is filled once, on the first call, while it is empty. Its keys run from
            // Skin_None to Skin_Fifteen, and any other CellType makes the indexer below throw
            // KeyNotFoundException.
            if (_cellType2ColorDict.Count == 0)
            {
                _cellType2ColorDict.Add(CellType.Skin_None,HexToColor("#ffffffff"));
                _cellType2ColorDict.Add(CellType.Skin_One,HexToColor("#ab5f44ff"));
                _cellType2ColorDict.Add(CellType.Skin_Two,HexToColor("#f66060ff"));
                _cellType2ColorDict.Add(CellType.Skin_Three,HexToColor("#ff8213ff"));
                _cellType2ColorDict.Add(CellType.Skin_Four,HexToColor("#ffb400ff"));
                _cellType2ColorDict.Add(CellType.Skin_Five,HexToColor("#8cc600ff"));
                _cellType2ColorDict.Add(CellType.Skin_Six,HexToColor("#12bc9aff"));
                _cellType2ColorDict.Add(CellType.Skin_Seven,HexToColor("#3994e8ff"));
                _cellType2ColorDict.Add(CellType.Skin_Eight,HexToColor("#3c4fdfff")); 
                _cellType2ColorDict.Add(CellType.Skin_Nine,HexToColor("#aa58feff"));
                _cellType2ColorDict.Add(CellType.Skin_Ten,HexToColor("#ff81e9ff"));
                _cellType2ColorDict.Add(CellType.Skin_Eleven,HexToColor("#119a14ff"));
                _cellType2ColorDict.Add(CellType.Skin_Twelve,HexToColor("#d234ffff"));
                _cellType2ColorDict.Add(CellType.Skin_Thirteen,HexToColor("#28c6edff"));     
                _cellType2ColorDict.Add(CellType.Skin_Fourteen,HexToColor("#ce2a54ff")); 
                _cellType2ColorDict.Add(CellType.Skin_Fifteen,HexToColor("#573330ff"));
            }
            // The stored alpha is discarded: RGB comes from the table and alpha from the
            // parameter. For example, GetColorByCellType(Skin_None, 0.5f) yields the table's RGB
            // at half opacity.
            return new Color(_cellType2ColorDict[cType].r,_cellType2ColorDict[cType].g,_cellType2ColorDict[cType].b,alpha);
        }
        /// <summary>
        /// This extension on Color reads a config color as a code. Color.Equals compares all four
        /// components exactly, and new Color(r,g,b) has alpha 1, so only exact matches at full
        /// alpha map to a colored type. Anything else, including near misses from float rounding,
        /// yields White. The codes are channel patterns: for example, (0,1,0) gives Yellow and
        /// (1,1,0) gives Orange. GetTrueColorByPipeColorType then supplies the shade that is
        /// displayed.
        /// </summary>
        public static PipeColorType GetPipeColorTypeByConfigColor(this Color configColor)
        {
            if (configColor.Equals(new Color(1.0f,0.0f,0.0f)))
            {
                return PipeColorType.Red;
            }
            else if (configColor.Equals(new Color(0.0f,1.0f,0.0f)))
            {
                return PipeColorType.Yellow;
            }
            else if (configColor.Equals(new Color(0.0f,0.0f,1.0f)))
            {
                return  PipeColorType.Blue;
            }
            else if (configColor.Equals(new Color(1.0f,1.0f,0.0f)))
            {
                return PipeColorType.Orange;
            }
            else if (configColor.Equals(new Color(1.0f,0.0f,1.0f)))
            {
                return  PipeColorType.Purple;
            }
            else if (configColor.Equals(new Color(0.0f,1.0f,1.0f)))
            {
                return PipeColorType.Green;
            }
            else
            {
                return PipeColorType.White;
            }
        }

        /// <summary>
        /// Turns a PipeColorType into the displayed color. White, and any value without a case,
        /// return Color.white.
        /// </summary>
        public static Color GetTrueColorByPipeColorType(this PipeColorType pipeColorType)
        {
            switch (pipeColorType)
            {
                case PipeColorType.Red:
                    return new Color(0.88f, 0.02f, 0.12f);
                case PipeColorType.Yellow:
                    return new Color(1.0f, 1.0f, 0.0f);
                case PipeColorType.Blue:
                    return new Color(0.0f, 0.63f, 1.0f);
                case PipeColorType.Orange:
                    return new Color(0.95f, 0.42f, 0.0f);
                case PipeColorType.Purple:
                    return new Color(0.59f, 0.13f, 1.0f);
                case PipeColorType.Green:
                    return new Color(0.0f, 0.87f, 0.16f);
                default:
                    return Color.white;
            }
        }

        /// <summary>
        /// 设置节点上所有对象的标签 
        /// </summary>
        /// <param name="o">设置的对象</param>
        /// <param name="tag">标签内容</param>
        public static void SetTag(GameObject o, string tag,bool recurrence =true)
        {
            if (o != null)
            {
                o.tag = tag;
                // GetComponentsInChildren(true) includes inactive children and o's own Transform,
                // so o is tagged again inside the loop. With recurrence false, only o changes.
                if (recurrence)
                {
                    Transform[] childArray = o.GetComponentsInChildren<Transform>(true);
                    foreach (var child in childArray)
                    {
                        child.gameObject.tag = tag;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an analytics level string: a prefix chosen by the mode, then difficulty and level
        /// padded to two digits. For example, difficulty 3, level 7 and Hex give "Hexes_03_07", and
        /// Normal gives "Level_03_07". A mode without a case leaves the prefix empty, and PadLeft
        /// never truncates values of three or more digits.
        /// </summary>
        public static string GetSDKLevelInfo(int difficulty, int level, EGameMode gameMode = EGameMode.Normal)
        {
            string prefixStr = string.Empty;
            switch (gameMode)
            {
                case EGameMode.Normal:
                    prefixStr = "Level_";
                    break;
                case EGameMode.Hex:
                    prefixStr = "Hexes_";
                    break;
                default:
                    break;
            }
            return prefixStr + difficulty.ToString().PadLeft(2,'0') + "_" + level.ToString().PadLeft(2,'0');
        }

        public static PlayerLevelRowData GetLevelRowData(int level)
        {
            // The map is built once from the sheet's rows and keyed by each row's level field
            // rather than the sheet key. Two rows with the same level make Dictionary.Add throw
            // ArgumentException. Rows added to the sheet after the first call are never picked up.
            if (_level2RowDataDict == null)
            {
                _level2RowDataDict = new Dictionary<int, PlayerLevelRowData>();
                foreach (var item in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<PlayerLevelSheetData>().key2RowDataDict)
                {
                    _level2RowDataDict.Add(item.Value.level,item.Value); 
                }
            }
            PlayerLevelRowData playerLevelRowData = null;
            // A missing level logs an error and returns null, so callers must check the result.
            if(!_level2RowDataDict.TryGetValue(level, out playerLevelRowData))
            {
                Debug.LogError("缺少等级 " + level + " 的配置信息!");
            }
            return playerLevelRowData;
        }

		///根据游戏类型返回主色
		public static UnityEngine.Color32 GetMainColorByGameType(){
            // This getter and the ones after it index MyDefine's tables by the CurGameType current
            // at call time. A type missing from a table throws KeyNotFoundException.
            return MyDefine.ColorStyleDict[MyDefine.CurGameType];
		}

        ///根据游戏类型返回Timer/ReadyGo颜色
		public static UnityEngine.Color32 GetFunColorByGameType(){
            return MyDefine.TextFunColorDict[MyDefine.CurGameType];
		}

		public static UnityEngine.Color32 GetSubColorByGameType(){
            return MyDefine.ColorSubStyleDict[MyDefine.CurGameType];
		}

        public static UnityEngine.Color32 GetTextColorByGameType()
        {
            return MyDefine.TextColorDict[MyDefine.CurGameType];
        }

        public static UnityEngine.Color32 GetDifficultyTopColor()
        {
            return MyDefine.DifficultyPanelTopColorDict[MyDefine.CurGameType];
        }

        public static UnityEngine.Color32 GetTitleImgColor()
        {
            return MyDefine.ImgTitleColorDict[MyDefine.CurGameType];
        }

        ///根据游戏类型返回提示界面颜色
        public static UnityEngine.Color32 GetHintColor(){
            return MyDefine.HintColorDict[MyDefine.CurGameType];
		}

        ///根据游戏类型返回提示界面颜色 disable
        public static UnityEngine.Color32 GetHintDisableColor(){
            return MyDefine.HintDisableColorDict[MyDefine.CurGameType];
		}

        public static string FormationTimes(float second){
            // The input is rounded up to whole seconds before it is split. For example, 125.2
            // becomes 126 and returns "2:06", and 59.5 becomes 60 and returns "1:00". Minutes are
            // not padded. The seconds value stays a float, and it prints without decimals because
            // it is always whole.
            second = Mathf.CeilToInt(second);
            int min = Mathf.FloorToInt(second/60);
            second %= 60;
            if(second <10){
                return min+":0"+second;
            }else{
                return min+":"+second;
            }
        }

        /// <summary>
        /// Returns a lowercase name per game type; an unlisted value gives an empty string.
        /// </summary>
        public static string GetGameTypeName(EGameType gameType){
            switch (gameType)
            {
                case EGameType.Line:
                return "line";
                case EGameType.Pipe:
                return "pipe";
                case EGameType.Tangram:
                return "tangram";
                default:
                return string.Empty;
            }
        }

        /// <summary>
        /// Follows the same pattern for modes: "normal" or "hex", and an empty string otherwise.
        /// </summary>
        public static string GetGameModeName(EGameMode gameMode){
            switch (gameMode)
            {
                case EGameMode.Normal:
                return "normal";
                case EGameMode.Hex:
                return "hex";
                default:
                    return string.Empty;
            }
        }

        public static void BackToMainScene(Action<bool> callback = null){
            // Enters WLoadingState with MainSceneLoader, an argument array of MainScene and
            // WDefine.EmptySceneID, and typeof(GamingState). The optional callback is passed to
            // LoadingStateArgs unchanged.
            WEntry.instance.gameMachine.Enter<WLoadingState>(new LoadingStateArgs(WEntry.instance.GetLogic<MainSceneLoader>(),new object[]{WEntry.instance.GetLogic<MainScene>(),WDefine.EmptySceneID},typeof(GamingState),null, callback));
        }

        /// <summary>
        /// 刷新广告按钮状态
        /// </summary>
        public static void RefreshShopAdBtnState()
        {
            // A refresh happens when today's day of year has reached the stored next day, or when
            // the year has moved on by at least one. For example, a refresh on day 100 stores 101,
            // so the count resets on day 101. A refresh on day 365 of a non-leap year stores 366,
            // which that year never reaches, so the year check triggers the reset in January.
            if (DateTime.Now.DayOfYear >= Singleton<PlayerInfoData>.Instance.NextRefreshShopAdDay || (DateTime.Now.Year - Singleton<PlayerInfoData>.Instance.NextRefreshShopAdYear >= 1))
            {
                Singleton<PlayerInfoData>.Instance.WatchVideoCount = MyDefine.WATCH_VIDEO_COUNT;
                Singleton<PlayerInfoData>.Instance.NextRefreshShopAdDay = (DateTime.Now.DayOfYear + 1);
                Singleton<PlayerInfoData>.Instance.NextRefreshShopAdYear = DateTime.Now.Year;
            }
        }

		///随机生成数组
		public static List<T> RandomSortList<T>(List<T> ListT) 
		{ 
			// The generator is seeded from UnityEngine.Random with an int from 0 to 999, because
			// the int overload of Range excludes its maximum. The shuffle therefore follows
			// Unity's random state.
			System.Random random = new System.Random(UnityEngine.Random.Range(0,1000)); 
			List<T> newList = new List<T>(); 
			foreach (T item in ListT) 
			{ 
				// Each item is inserted at a random index from 0 to the current count, producing a
				// shuffled copy. The input list is left unchanged, and an empty input returns an
				// empty list.
				newList.Insert(random.Next(newList.Count + 1), item); 
			} 
			return newList; 
		}
        /// <summary>
        /// 如果Component存在则获取，不存在则自动添加
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="go"></param>
        /// <returns></returns>
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();

            if (null == component)
            {
                component = go.AddComponent<T>();
            }

            return component;
        }

        /// <summary>
        /// color转16进制
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static string ColorToHex(Color color)
        {
            // Each channel is scaled to 0–255, rounded and written as two uppercase hex digits in
            // RGBA order, with no leading '#'. For example, Color(1,0,0,1) gives "FF0000FF".
            int r = Mathf.RoundToInt(color.r * 255.0f);
            int g = Mathf.RoundToInt(color.g * 255.0f);
            int b = Mathf.RoundToInt(color.b * 255.0f);
            int a = Mathf.RoundToInt(color.a * 255.0f);

            string hex = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", r, g, b, a);

            return hex;
        }

        public static Color HexToColor(string hex)
        {
            // Every '#' is removed, and then the first eight characters are read as RRGGBBAA
            // pairs. A six-digit string makes the alpha Substring throw
            // ArgumentOutOfRangeException, and non-hex characters make byte.Parse throw
            // FormatException. For example, "#ff000080" gives r 1, g 0, b 0 and a 128/255 ≈ 0.502.
            hex = hex.Replace("#", string.Empty);

            byte br = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte bg = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte bb = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            byte ba = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);

            float r = br / 255f;
            float g = bg / 255f;
            float b = bb / 255f;
            float a = ba / 255f;

            return new Color(r, g, b, a);
        }

        public static void DoClickScale(this GameObject go, Action cb = null,bool playDefaultEffect =true) 
        {  
            if (playDefaultEffect)
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.MainButtonClick);
            }
            // Two 0.1-second tweens run back to back: the object shrinks to 0.9 scale, then
            // returns to Vector3.one. The callback fires after about 0.2 seconds, and the object
            // ends at unit scale whatever scale it started with.
            Sequence sequence = DOTween.Sequence();
            Tweener tween0 = go.transform.DOScale(Vector3.one*0.9f, 0.1f);
            Tweener tween1 = go.transform.DOScale(Vector3.one,0.1f);
            sequence.Append(tween0).Append(tween1).SetEase(Ease.Linear).OnComplete(delegate()
                                                                         {
                if (cb != null)
                {
                    cb();
                }
            });
        }

        public static void GetRandomList(System.Collections.IList inputList, System.Collections.IList outputList)
        {
            for (int i = 0; i < inputList.Count; i++)
            {
                // Each item is inserted into outputList at a random index from 0 to its current
                // count. Items already in outputList stay and are mixed with the new ones, and
                // inputList is not modified.
                outputList.Insert(UnityEngine.Random.Range(0, outputList.Count + 1), inputList[i]);
            }
        }

        public static void ItemFlyToTargetPos(RectTransform item, Vector2 from, Vector2 to, float time, System.Action callback = null)
        {
            // The start position is set before the tween, so the item always starts from 'from'.
            // Snapping is off, and the callback runs when the tween completes.
            item.anchoredPosition = from;
            item.DOAnchorPos(to, time,false).OnComplete(delegate ()
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        public static void EnterLevel(BaseLevelData levelRowData,EGameType eGameType,EGameMode eGameMode)
        {
            // The panel is closed and CurGameMode is set before the switch. Both happen even for a
            // game type with no case, in which case nothing is loaded.
            WEntry.instance.GetManager<UIManager>().ClosePanel();
            MyDefine.CurGameMode = eGameMode;
            switch (eGameType)
            {
                case EGameType.Line:
                // Line levels pass the row key to the loader. The scene builds the pass from
                // difficulty and index only after the loading callback reports true.
                LoadingStateArgs args = new LoadingStateArgs(WEntry.instance.GetLogic<LineGamingSceneLoader>(),new object[]{WEntry.instance.GetLogic<LineGamingScene>(),WDefine.EmptySceneID,levelRowData.key},typeof(GamingState),null,delegate(bool obj)
                {
                    if (obj)
                    {
                       WEntry.instance.GetLogic<LineGamingScene>().CreatePass(levelRowData.difficulty,levelRowData.index); 
                    }
                });
                WEntry.instance.gameMachine.Enter<WLoadingState>(args);
                break;
                case EGameType.Pipe:
                // args is declared in the Line case, but its scope is the whole switch block, so
                // these cases reuse it. The 'as' cast yields null for a row of another type, and
                // reading .level then throws NullReferenceException. The Tangram case does the
                // same with Colorfill_levelRowData.index.
                args = new LoadingStateArgs(WEntry.instance.GetLogic<PipeGamingSceneLoader>(),new object[]{WEntry.instance.GetLogic<PipeGamingScene>(),WDefine.EmptySceneID,EGameType.Pipe,levelRowData.difficulty,(levelRowData as Pipe_levelRowData).level},typeof(GamingState));
                WEntry.instance.gameMachine.Enter<WLoadingState>(args);
                break;
                case EGameType.Tangram:
                args = new LoadingStateArgs(WEntry.instance.GetLogic<TangramGamingSceneLoader>(),new object[]{WEntry.instance.GetLogic<TangramGamingScene>(),WDefine.EmptySceneID,EGameType.Tangram,levelRowData.difficulty,(levelRowData as Colorfill_levelRowData).index},typeof(GamingState));
                WEntry.instance.gameMachine.Enter<WLoadingState>(args);
                break;
            }
        }

    }
}
