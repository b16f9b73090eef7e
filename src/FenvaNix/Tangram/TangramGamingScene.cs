/*
 * Runs a tangram level. Enter copies difficulty, level and game type from
 * TangramGamingSceneLoader, resolves the colorfill sheet row key for that pair, opens the main and
 * gaming panels, and starts the timer and SDK events. Panel actions for hint, undo, restart, back
 * and success call back into this class. Restart and next level both go through ChangeScene, which
 * closes the panels and re-enters the loading state with the tangram loader and this scene. A
 * lazily built static dictionary groups colorfill level rows by difficulty. A success flag stops a
 * level from being scored twice.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace FenvaNix
{
    public class TangramGamingScene : TangramScene
    {

        #region 字段

        /// <summary>
        /// Built on the first read that finds the dictionary empty: each colorfill level row is
        /// appended to the list for its difficulty, in the sheet dictionary's enumeration order.
        /// For example, rows with difficulties 1, 1 and 2 give {1: [r1, r2], 2: [r3]}. Once filled,
        /// it is never rebuilt here. If the sheet has no rows, the dictionary stays empty and the
        /// build is retried on every read.
        /// </summary>
        public static Dictionary<int, List<BaseLevelData>> diff2levelDataListDict
        {
            get
            {
                if (_diff2levelDataListDict.Count == 0)
                {
                    int diff = 1;
                    List<BaseLevelData> levelList;
                    foreach (KeyValuePair<int, Colorfill_levelRowData> item in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Colorfill_levelSheetData>(string.Empty).key2RowDataDict)
                    {
                        diff = item.Value.difficulty;
                        if (!_diff2levelDataListDict.TryGetValue(diff, out levelList))
                        {
                            levelList = new List<BaseLevelData>();
                            _diff2levelDataListDict.Add(diff, levelList);
                        }

                        levelList.Add(item.Value);
                    }
                }
                return _diff2levelDataListDict;
            }
        }

        #endregion
        #region 属性

        //当前关卡
        private Dictionary<int, Colorfill_levelRowData> _curLevelInfo;
        //当前难度

        private int _curDifficulty = 1;
        private int _curLevel = 1;
        private EGameType _curGameType;
        /// <summary>
        /// Key of the colorfill row for the current level. It is 10001 until Enter replaces it
        /// through GetModelLevel, which gives -1 when no row matches.
        /// </summary>
        private int _curModelLevel = 10001;

        /// <summary>
        /// Set once success is handled, so later OnGameSuccess calls do nothing. Enter and DoClean
        /// reset it.
        /// </summary>
        private bool bIsSuccess = false;

        //计时器
        private float _startTime;
        /// <summary>
        /// Seconds to wait after success before recording the time and showing the result.
        /// </summary>
        private const float _successDelayTime = 1f;
        #endregion
        #region 构造

        public TangramGamingScene() : base()
        {

        }
        #endregion
        #region 方法

        public bool BIsSuccess { get => bIsSuccess; set => bIsSuccess = value; }

        //是否是首个关卡
        public static bool IsFirstLevel(int ediff, int levelIndex)
        {
            List<BaseLevelData> levelDataList;
            if (diff2levelDataListDict.TryGetValue(ediff, out levelDataList))
            {
                // True only when the difficulty's list is non-empty and its first entry's index
                // equals levelIndex. "First" means first in sheet enumeration order, not lowest
                // index. An unknown difficulty gives false.
                return levelDataList.Count != 0 && levelDataList[0].index == levelIndex;
            }

            return false;
        }

        public override bool Enter(WSceneLoader loader)
        {
            if (base.Enter(loader))
            {
                // The loader must be a TangramGamingSceneLoader or this cast throws. The values it
                // holds come from the arguments that ChangeScene or another caller passed to its
                // Enter.
                var gameloader = (TangramGamingSceneLoader)loader;
                CurDifficulty = gameloader.CurDifficulty;
                CurLevel = gameloader.Curlevel;
                CurGameType = gameloader.CurGameType;
                //获取地图关卡

                WSheetDataPool sheetDataPool = WEntry.instance.GetLogic<WSheetDataPool>();

                // The row dictionary must be assigned before GetModelLevel, which scans it.
                _curLevelInfo = sheetDataPool.GetSheet<Colorfill_levelSheetData>(string.Empty).key2RowDataDict;
                _curModelLevel = GetModelLevel(CurDifficulty, CurLevel);
                // The guide is shown only for difficulty 1, level 1.
                bool isGuideScene = CurDifficulty == 1 && CurLevel == 1;
                // The world is created inside the panel-open callback, and the guide is started
                // from the same callback, so the guide always follows CreateWorld on that panel.
                WEntry.instance.GetManager<WUIManager>().OpenPanel<TangramMainPanel>(false, (WPanel panel) =>
                {
                    TangramMainPanel tangramMainPanel = (TangramMainPanel)panel;
                    tangramMainPanel.CreateWorld(_curModelLevel);

                    //新手引导
                    if (isGuideScene)
                    {
                        ShowGuideMode(tangramMainPanel);
                    }
                });

                WEntry.instance.GetManager<WUIManager>().OpenPanel<TangramGamingPanel>(false, (WPanel panel) =>
                {
                    TangramGamingPanel tangramGamingPanel = (TangramGamingPanel)panel;
                    tangramGamingPanel.OnSelectMap(CurDifficulty, CurLevel, isGuideScene);
                });
              
                // The flag and start time are reset on each entry. _startTime uses scaled
                // Time.time and is later subtracted from Time.time to get the play duration.
                BIsSuccess = false;
                _startTime = Time.time;
                WEntry.instance.GetManager<UIManager>().camera.orthographic = true;
                // Any SDK exception is logged and rethrown, so Enter does not return true. The
                // panels, flag, timer and camera set above stay as they are.
                try
                {
                    MagicSDKUtil.ShowBannerAD(Singleton<PlayerInfoData>.Instance.PlayTimeTrack, Singleton<PlayerInfoData>.Instance.HasRated, 0);
                    MagicSDKUtil.ShowInterstialAD(Singleton<PlayerInfoData>.Instance.PlayTimeTrack, Singleton<PlayerInfoData>.Instance.HasRated, 0);
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
                }
                catch (Exception ex)
                {
                    Debug.LogError("sdk error " + ex);
                    throw;
                }
                return true;
            }
            return false;
        }
        public void ShowGuideMode(TangramMainPanel tangramMainPanel)
        {
            //等待加载完后 开始引导
            DOVirtual.DelayedCall(0.5f, () =>
            {
                WEntry.instance.GetManager<WUIManager>().OpenPanel<TangramGuidePanel>(false, (WPanel guidePanel) =>
                {
                    ((TangramGuidePanel)guidePanel).BeginGuide(new object[] { tangramMainPanel.TangramComponentList });
                });
            });

        }
        public override void DoClean()
        {
            // Clears the timer and success flag before the base cleanup.
            _startTime = 0f;
            BIsSuccess = false;
            base.DoClean();
        }
        #region panel logic
        public void OnTip()
        {
            // Forwards the hint to the main panel, then reports a "use_hint" event with the
            // current level info. OnBackStep below does the same with "use_back".
            WEntry.instance.GetManager<WUIManager>().GetPanel<TangramMainPanel>().OnTip();

            MagicSingleton<MagicSdk>.Instance.onEvent("use_hint", MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));

        }
        public void OnBackStep()
        {
            WEntry.instance.GetManager<WUIManager>().GetPanel<TangramMainPanel>().OnBackStep();

            MagicSingleton<MagicSdk>.Instance.onEvent("use_back", MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));

        }
        #endregion
        #region handle
        public void CleanWorld()
        {

            // Undoes Enter's orthographic camera and closes the main, gaming and guide panels.
            // ChangeScene calls this before loading again.
            WEntry.instance.GetManager<UIManager>().camera.orthographic = false;
            WEntry.instance.GetManager<WUIManager>().ClosePanel<TangramMainPanel>(false);
            WEntry.instance.GetManager<WUIManager>().ClosePanel<TangramGamingPanel>(false);
            WEntry.instance.GetManager<WUIManager>().ClosePanel<TangramGuidePanel>(false);
        }
        public void OnRestartLevel()
        {
            // Reloads the same difficulty and level, then records a "use_restart" event and a Fail
            // progression for the level being left.
            ChangeScene(CurDifficulty, CurLevel);
            MagicSingleton<MagicSdk>.Instance.onEvent("use_restart", MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
        }

        public void OnBackSelectLevel()
        {
            // The Fail progression below is sent at once, without waiting for this callback. Only
            // when the callback receives true does it close the current panel and open
            // DifficultyPanel for Tangram at the current difficulty.
            MyTools.BackToMainScene(com =>
            {
                if (com)
                {
                    WEntry.instance.GetManager<UIManager>().ClosePanel();
                    WEntry.instance.GetManager<UIManager>().OpenPanel<DifficultyPanel>(false, null, EGameType.Tangram, CurDifficulty);
                }
            });
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
        }
        public void OnGameSuccess()
        {
            // Returns early if success was already handled.
            if (BIsSuccess)
                return;
            WEntry.instance.GetManager<UIManager>().camera.orthographic = false;
            BIsSuccess = true;
            // After a 1 s delay that ignores time scale, computes usedTime = Time.time -
            // _startTime. For example, a start of 12.0 and an end of 47.5 give 35.5 s. It stores
            // the time with the row's index, then passes the row's exp and UpdateLevelInfo's
            // result to the gaming panel. If _curModelLevel is -1 or missing from the rows, the
            // dictionary lookup throws.
            DOVirtual.DelayedCall(_successDelayTime, () =>
            {
                WEntry.instance.GetManager<UIManager>().camera.orthographic = false;
                WEntry.instance.GetManager<UIManager>().GetPanel<TangramMainPanel>().ShowAllTangramWithDepth(false);
                var endTime = Time.time;
                var usedTime = endTime - _startTime;
                var newRecord=Singleton<PlayerInfoData>.Instance.UpdateLevelInfo(EGameType.Tangram, MyDefine.CurGameMode, CurDifficulty, _curLevelInfo[_curModelLevel].index, usedTime);
                WEntry.instance.GetManager<UIManager>().GetPanel<TangramGamingPanel>().OnGameSuccess(_curLevelInfo[_curModelLevel].exp, newRecord);
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
            }, true);

        }

        #endregion


        private int GetModelLevel(int diff, int level)
        {
            // Linear scan that returns the key of the first row whose difficulty and index both
            // match, for example difficulty 2 and index 3. If no row matches, it logs and returns
            // -1.
            foreach (Colorfill_levelRowData item in _curLevelInfo.Values)
            {
                if (item.difficulty == diff && item.index == level)
                {
                    Debug.LogError("成功进入关卡!!" + diff + "level" + level);
                    return item.key;
                }
            }
            Debug.LogError("没找到 所选关卡!!" + diff + "level" + level);
            return -1;
        }


        public void OnSelectNextLevel()
        {
            int toEnterDifficulty = CurDifficulty;
            int toEnterLevel = CurLevel;
            // At the last level of the last difficulty, wraps to MinMode and MinLevel. At the last
            // level of a lower difficulty, moves to the next difficulty at MinLevel. Otherwise it
            // only adds one to the level. For example, level 4 of difficulty 2, below the maximum,
            // goes to level 5 of difficulty 2.
            if ((CurDifficulty == MyDefine.MaxTangramDifficulty && CurLevel.Equals(MyDefine.MaxTangramLevel)))
            {
                toEnterDifficulty = MyDefine.MinMode;
                toEnterLevel = MyDefine.MinLevel;
            }
            else if (CurLevel.Equals(MyDefine.MaxTangramLevel))
            {
                toEnterDifficulty++;
                toEnterLevel = MyDefine.MinLevel;
            }
            else
            {
                toEnterLevel++;
            }
            ChangeScene(toEnterDifficulty, toEnterLevel);
        }

        //是否需要跳出当前地图关卡难度
        public bool NeedJumpDifficulty()
        {
            // Returns true exactly when the current level equals MaxTangramLevel, whatever the
            // difficulty.
            if (_curDifficulty == MyDefine.MaxTangramDifficulty && _curLevel.Equals(MyDefine.MaxTangramLevel))
            {
                return true;
            }
            if (_curLevel.Equals(MyDefine.MaxTangramLevel))
            {
                return true;
            }
            return false;
        }

        private void ChangeScene(int toEnterDifficulty, int toEnterLevel)
        {
            // Closes panels and resets the camera before loading. The argument array puts game
            // type, difficulty and level at indexes 2 to 4, which is where
            // TangramGamingSceneLoader.Enter reads them. The state entered after loading is
            // GamingState.
            CleanWorld();
            LoadingStateArgs loadingStateArgs = new LoadingStateArgs(WEntry.instance.GetLogic<TangramGamingSceneLoader>(), new object[] { WEntry.instance.GetLogic<TangramGamingScene>(), WDefine.EmptySceneID, EGameType.Tangram, toEnterDifficulty, toEnterLevel }, typeof(GamingState));
            WEntry.instance.gameMachine.Enter<WLoadingState>(loadingStateArgs);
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
        public int CurLevel
        {
            get
            {
                return this._curLevel;
            }
            set
            {
                this._curLevel = value;
            }
        }
        #endregion

        public static Dictionary<int, List<BaseLevelData>> GetLevelDataInfoByMode(EGameMode gameMode)
        {

            // Only Normal mode returns the level dictionary. Every other mode returns null, which
            // callers must handle.
            if (gameMode.Equals(EGameMode.Normal))
            {
                return diff2levelDataListDict;
            }

            return null;
        }

  


        /// <summary>
        /// Static, so one cache is shared by every instance. It is filled through
        /// diff2levelDataListDict.
        /// </summary>
        private static Dictionary<int, List<BaseLevelData>> _diff2levelDataListDict = new Dictionary<int, List<BaseLevelData>>();

    }
}
