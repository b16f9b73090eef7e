/*
 * Runs one pipe-puzzle session. Enter reads difficulty, level and game type from the
 * PipeGamingSceneLoader, and InitMgr loads the level sheet, creates a PipeCellMgr and opens
 * PipeGamingPanel. Half a second later, OnSelectLevel and CreateWorld build the map. Each frame,
 * and again on cleanup, the scene calls every manager in _mgrList. The next level is reached
 * either by rebuilding the map in place behind a background animation or by reloading the whole
 * scene through a loading state. A static dictionary, filled on first use, groups level rows by
 * difficulty.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

namespace FenvaNix
{
    public class PipeGamingScene : PipeScene
    {
        /// <summary>
        /// Managers driven by DoUpdate and DoClean; InitMgr adds the PipeCellMgr and DoClean
        /// empties the list.
        /// </summary>
        private List<ManagerBase> _mgrList = new List<ManagerBase>();
        private PipeGamingCamera _gamingCamera;
        private bool _bIsInGuideMode = false;
        private PipeCellMgr _pipeCellMgr;
        private UIManager _uiMgr;

        private int _curLevel = 1;
        /// <summary>
        /// Row key into _curLevelInfo for the map being played, resolved from difficulty and level
        /// by GetModelLevel.
        /// </summary>
        private int _curModelLevel = 10001;
        private Dictionary<int, Pipe_levelRowData> _curLevelInfo;
        private int _curDifficulty;

        private EGameType _curGameType;
        /// <summary>
        /// Time.time when the current map was built; OnGameSuccess subtracts it to get the play
        /// time.
        /// </summary>
        private float _startTime;
        /// <summary>
        /// Latch that stops OnGameSuccess from recording a completion twice; only DoClean clears
        /// it.
        /// </summary>
        private bool _bIsGameSuccess = false; 
        public PipeGamingScene()
        {

        }
        public PipeGamingCamera gamingCamera 
        { 
            get
            {
                return _gamingCamera;
            }
        }
        public bool BIsInGuideMode
        {
            get
            {
                return _bIsInGuideMode;
            }
            set
            {
                _bIsInGuideMode = value;
            }
        }

        /// <summary>
        /// True only when the difficulty has a non-empty list and levelIndex equals its first row's
        /// index. For example, if difficulty 2 starts with index 31, then (2, 31) gives true and
        /// (2, 32) gives false.
        /// </summary>
        public static bool IsFirstLevel(int ediff, int levelIndex)
        {
            List<BaseLevelData> list;
            if (!PipeGamingScene.diff2levelDataListDict.TryGetValue(ediff, out list)) return false;
            if (list == null || list.Count == 0) return false;
            return levelIndex.Equals(list[0].index);
        }
        public override bool Enter(WSceneLoader loader)
        {
            if (false == base.Enter(loader))
            {
                return false;
            }
            Input.multiTouchEnabled = false;

            // The cast requires entry through a PipeGamingSceneLoader; any other loader type
            // throws InvalidCastException.
            PipeGamingSceneLoader sceneLoader = (PipeGamingSceneLoader)loader;
            _curDifficulty = sceneLoader.CurDifficulty;
            _curLevel = sceneLoader.Curlevel;
            _curGameType = sceneLoader.CurGameType;

            // InitMgr must run before the delayed call, because CreateWorld reads _curLevelInfo,
            // _uiMgr and _pipeCellMgr.
            InitMgr();
            DOVirtual.DelayedCall(0.5f, () =>
            {
                OnSelectLevel(_curDifficulty, _curLevel);
            });            
            // SDK errors are logged and then rethrown, so Enter does not return true after one.
            try
            {
                MagicSDKUtil.ShowBannerAD(PlayerInfoData.Instance.PlayTimeTrack, PlayerInfoData.Instance.HasRated, 0);
                MagicSDKUtil.ShowInterstialAD(PlayerInfoData.Instance.PlayTimeTrack, PlayerInfoData.Instance.HasRated, 0);
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
            }
            catch (System.Exception ex)
            {
                Debug.LogError("sdk error " + ex);
                throw;
            }

            return true;
        }

        public void OnSelectLevel(int difficulty, int level)
        {
            _curDifficulty = difficulty;
            _curLevel = level;
            CreateWorld(_curDifficulty, CurLevel);
        }

        /// <summary>
        /// Returns to the main scene, and once that load reports completion it closes all panels
        /// and reopens DifficultyPanel on the difficulty just played. The failure event is sent
        /// right away, without waiting for the load.
        /// </summary>
        public void OnBackSelectLevel()
        {
            MyTools.BackToMainScene((com) =>
            {
                if(com)
                {
                    WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
                    WEntry.instance.GetManager<UIManager>().OpenPanel<DifficultyPanel>(false, null, EGameType.Pipe, _curDifficulty);
                }
            });
            
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
        }

        /// <summary>
        /// Completes in stages: the leave animation plays, then the map is cleared, the level
        /// advanced and the next map built in this same scene, and the enter animation starts 0.1 s
        /// later. For example, if MaxPipeLevel were 30, difficulty 2 level 30 becomes difficulty 3
        /// level 1, and past MaxPipeDifficulty the difficulty wraps back to 1.
        /// </summary>
        public void SelectNextLevelWithAnimation()
        {
            _uiMgr.GetPanel<PipeGamingPanel>().ShowBGLeaveAnimation()
                .OnComplete(() =>
                {
                    _uiMgr.GetPanel<PipeGamingPanel>().SetBGEnterPos();
                    _pipeCellMgr.ClearMap();

                    _curLevel = _curLevel + 1;
                    if (_curLevel > MyDefine.MaxPipeLevel)
                    {
                        Debug.Log("该难度没有下一关 进入下一难度");
                        _curLevel = 1;
                        _curDifficulty = _curDifficulty + 1;
                        if (_curDifficulty > MyDefine.MaxPipeDifficulty)
                        {
                            Debug.Log("已经全部通关,没有下一关了返回第一关");
                            _curDifficulty = 1;
                        }
                    }
                    CreateWorld(_curDifficulty, CurLevel);

                    DOVirtual.DelayedCall(0.1f, () =>
                    {
                        _uiMgr.GetPanel<PipeGamingPanel>().ShowBGEnterAnimation();
                    });
                });            
        }

        /// <summary>
        /// Guide mode is on exactly when the resolved row key equals MyDefine.GuideLevel.
        /// PipeGuidePanel is opened or closed to match, the grid is sized from the row's mapWidth
        /// and mapLength, and the play timer restarts.
        /// </summary>
        private void CreateWorld(int difficulty, int level)
        {
            _curModelLevel = GetModelLevel(difficulty, level);
            BIsInGuideMode = _curModelLevel.Equals(MyDefine.GuideLevel);

            _uiMgr.GetPanel<PipeGamingPanel>().OnSelectMap(CurDifficulty, level, BIsInGuideMode);

            if (BIsInGuideMode)
            {
                _uiMgr.OpenPanel<PipeGuidePanel>(false, (panel) =>
                {
                });
            }
            else
            {
                _uiMgr.GetPanel<PipeGuidePanel>().Close(false);
            }

            _pipeCellMgr.CreateMap(_curModelLevel, _curLevelInfo[_curModelLevel].mapWidth, _curLevelInfo[_curModelLevel].mapLength, _uiMgr.GetPanel<PipeGamingPanel>(), false, BIsInGuideMode);
            _startTime = Time.time;
        }

        /// <summary>
        /// Linear scan for the first row whose difficulty and level both match; returns that row's
        /// key, or -1 when no row matches.
        /// </summary>
        private int GetModelLevel(int difficulty, int level)
        {
            foreach (var levelInfo in _curLevelInfo.Values)
            {
                if (levelInfo.difficulty == difficulty && levelInfo.level == level)
                {
                    Debug.LogError("成功进入关卡!!" + difficulty + "level" + level);
                    return levelInfo.key;
                }
            }
            Debug.LogError("没找到 所选关卡!!" + difficulty + "level" + level);
            return -1;
        }

        /// <summary>
        /// Takes both sheets from the shared sheet pool and opens the gaming panel, which
        /// CreateWorld later fetches with GetPanel.
        /// </summary>
        private void InitMgr()
        {
            WSheetDataPool clsSheetDataPool = WEntry.instance.GetLogic<WSheetDataPool>();
            _curLevelInfo = clsSheetDataPool.GetSheet<Pipe_levelSheetData>(string.Empty).key2RowDataDict;
            _pipeCellMgr = new PipeCellMgr(this, clsSheetDataPool.GetSheet<Pipe_mapSheetData>(string.Empty));
            _uiMgr = WEntry.instance.GetManager<UIManager>();
            _mgrList.Add(_pipeCellMgr);

            _uiMgr.OpenPanel<PipeGamingPanel>(false);
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
            foreach (ManagerBase mgr in _mgrList)
            {
                mgr.DoUpdate();
            }
        }

        /// <summary>
        /// Resets the success latch and the start time, cleans and drops every manager, then runs
        /// the base cleanup.
        /// </summary>
        public override void DoClean()
        {
            _bIsGameSuccess = false;
            foreach (ManagerBase mgr in _mgrList)
            {
                mgr.DoClean();
            }
            _mgrList.Clear();
            _startTime = 0;
            base.DoClean();
        }

        /// <summary>
        /// Stores the row's index rather than the per-difficulty level. UpdateLevelInfo reports
        /// whether this is a first pass, and the panel receives that flag together with the row's
        /// exp. RatePanel opens only when ShowRateBoard allows it, and the out flag is passed on to
        /// that panel.
        /// </summary>
        public void OnGameSuccess()
        {
            if(BIsGameSuccess == true)
            {
                return;
            }
            BIsGameSuccess = true;
            float gameTime = Time.time - _startTime;
            bool isFirstPass = PlayerInfoData.Instance.UpdateLevelInfo(EGameType.Pipe, MyDefine.CurGameMode, CurDifficulty, _curLevelInfo[_curModelLevel].index, gameTime);
            WEntry.instance.GetManager<UIManager>().GetPanel<PipeGamingPanel>().OnGameSuccess(_curLevelInfo[_curModelLevel].exp, isFirstPass);
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
            Debug.LogError("PlayerInfoData.Instance.PlayTimeTrack  " + PlayerInfoData.Instance.PlayTimeTrack);
            bool canShowSpecialRating = false;
            bool canShowRateBoard = MagicSDKUtil.ShowRateBoard(PlayerInfoData.Instance.PlayTimeTrack, PlayerInfoData.Instance.HasRated, out canShowSpecialRating);
            if (canShowRateBoard)
            {
                WEntry.instance.GetManager<UIManager>().OpenPanel<RatePanel>(false, null, false, canShowSpecialRating);
            }
        }

        /// <summary>
        /// Undoes one step in the cell manager and sends the use_back SDK event.
        /// </summary>
        public void OnBackStep()
        {
            _pipeCellMgr.OnBackStep(true, true);
			MagicSingleton<MagicSdk>.Instance.onEvent("use_back", MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
        }

        public void OnTip()
        {
            _pipeCellMgr.OnTip();
			MagicSingleton<MagicSdk>.Instance.onEvent("use_hint", MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
		}

        /// <summary>
        /// Reloads this scene with the same difficulty and level, then enters GamingState; the
        /// abandoned attempt is reported as failed. The argument array lists the scene, the empty
        /// scene ID, the game type, the difficulty and the level, in that order.
        /// </summary>
        public void OnRestartLevel()
        {
            LoadingStateArgs stateArgs = new LoadingStateArgs(
            WEntry.instance.GetLogic<PipeGamingSceneLoader>(),
            new object[] { WEntry.instance.GetLogic<PipeGamingScene>(), WDefine.EmptySceneID, EGameType.Pipe,
            _curDifficulty, _curLevel},
            typeof(GamingState)
            );
            WEntry.instance.gameMachine.Enter<WLoadingState>(stateArgs);
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
			MagicSingleton<MagicSdk>.Instance.onEvent("use_restart", MyTools.GetSDKLevelInfo(CurDifficulty, CurLevel, EGameMode.Normal));
        }

		/// <summary>
		/// Reloads the scene with the next selection. The last level of the last difficulty wraps
		/// to 1/1, the last level of any other difficulty moves to the next difficulty at level 1,
		/// and otherwise the level goes up by one.
		/// </summary>
		public void OnSelectNextLevel()
        {
            int selectDifficulty = _curDifficulty;
            int selectLevel = _curLevel;

            if (CurDifficulty == MyDefine.MaxPipeDifficulty && _curLevel.Equals(MyDefine.MaxPipeLevel)) 
            {
                //返回第一关
                selectDifficulty = 1;
                selectLevel = 1;
            }
            else if (_curLevel.Equals(MyDefine.MaxPipeLevel))
            {
                selectDifficulty = selectDifficulty + 1;
                selectLevel = 1;
            }
            else
            {
                selectLevel = selectLevel + 1;
            }

            LoadingStateArgs stateArgs = new LoadingStateArgs(
            WEntry.instance.GetLogic<PipeGamingSceneLoader>(),
            new object[] { WEntry.instance.GetLogic<PipeGamingScene>(), WDefine.EmptySceneID, EGameType.Pipe,
            selectDifficulty, selectLevel},
            typeof(GamingState)
            );
            WEntry.instance.gameMachine.Enter<WLoadingState>(stateArgs);
        }

        /// <summary>
        /// True whenever the current level equals MaxPipeLevel, whatever the difficulty, since both
        /// branches test that.
        /// </summary>
        public bool NeedJumpDifficulty()
        {
            if(_curDifficulty == MyDefine.MaxPipeDifficulty && _curLevel.Equals(MyDefine.MaxPipeLevel))
            {
                return true;
            }
            else if (_curLevel.Equals(MyDefine.MaxPipeLevel))
            {
                return true;
            }
            return false;
        }
        private static Dictionary<int, List<BaseLevelData>> _diff2levelDataListDict = new Dictionary<int, List<BaseLevelData>>();
        /// <summary>
        /// Filled on first read: each sheet row is appended to its difficulty's list, and the list
        /// is created when that difficulty first appears. The data is static, so it is shared
        /// across scene entries, and an empty sheet is rescanned on every read.
        /// </summary>
        public static Dictionary<int, List<BaseLevelData>> diff2levelDataListDict
        {
            get
            {
                if(_diff2levelDataListDict.Count == 0)
                {
                    int diff = 1;
                    List<BaseLevelData> levelList;
                    foreach (var info in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Pipe_levelSheetData>(string.Empty).key2RowDataDict)
                    {
                        diff = info.Value.difficulty;
                        if(!_diff2levelDataListDict.TryGetValue(diff, out levelList))
                        {
                            levelList = new List<BaseLevelData>();
                            _diff2levelDataListDict.Add(diff, levelList);
                        }
                        levelList.Add(info.Value);
                    }
                }
                return _diff2levelDataListDict;
            }
        }
        public int CurDifficulty
        {
            get
            {
                return _curDifficulty;
            }
            set
            {
                _curDifficulty = value;
            }
        }
        public EGameType CurGameType
        {
            get
            {
                return _curGameType;
            }
            set
            {
                _curGameType = value;
            }
        }
        public int CurLevel
        {
            get
            {
                return _curLevel;
            }
            set
            {
                _curLevel = value;
            }
        }
        public bool BIsGameSuccess
        {
            get
            {
                return _bIsGameSuccess;
            }
            set
            {
                _bIsGameSuccess = value;
            }
        }

        /// <summary>
        /// Only EGameMode.Normal has level data; any other mode returns null.
        /// </summary>
        public static Dictionary<int, List<BaseLevelData>> GetLevelDataInfoByMode(EGameMode gameMode)
        {
            if (gameMode.Equals(EGameMode.Normal))
            {
                return diff2levelDataListDict;
            }
            
            return null;
        }
    }
}
