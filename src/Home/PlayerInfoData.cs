/*
 * Keeps player progress in PlayerPrefs behind a lazily created singleton. Most properties read and
 * write one key directly, with a default when the key is missing, and store bools as 1 or 0.
 * Level, experience and coins are cached in fields and raise events when they change. Setting
 * experience turns surplus points into level-ups and coin awards. Best level times live in one
 * JSON string, which is indexed on first use by game type and mode, then difficulty;
 * UpdateLevelInfo adds or improves a record, saves the JSON and raises onLevelInfoChange.
 */
using System;
using System.Collections.Generic;
using FenvaNix;
using UnityEngine;

/// <summary>
/// JsonUtility cannot take a bare list as its root, so the records are wrapped in this object.
/// </summary>
[Serializable]
public class AllLevelInfoData
{
    public List<LevelInfoData> allList = new List<LevelInfoData>();
}

/// <summary>
/// One saved best-time record. JsonUtility writes the fields under their own names, so renaming a
/// field stops earlier saves from loading into it.
/// </summary>
[Serializable]
public class LevelInfoData
{
    public int eGameType;
    public EGameMode EGameMode;

    /// <summary>
    /// EDifficulty
    /// </summary>
    public int eDifficulty;

    /// <summary>
    /// 表格里的正直标签0-29
    /// </summary>
    public int levelIndex;

    /// <summary>
    /// Lower is better: UpdateLevelInfo only ever replaces this with a smaller time.
    /// </summary>
    public float passTimes = 100;

    public LevelInfoData(EGameType eGameType, EGameMode eGameMode, int eDiff, int levelIndex, float passTimes)
    {
        this.eGameType = (int) eGameType;
        this.EGameMode = eGameMode;
        this.eDifficulty = eDiff;
        this.levelIndex = levelIndex;
        this.passTimes = passTimes;
    }
}

public class PlayerInfoData : Singleton<PlayerInfoData>
{

    public int PlayTimeTrack
    {
        // A default of -1 tells apart "never written" from a stored 0.
        get { return PlayerPrefs.GetInt("PlayTimeTrack", -1); }
        set { PlayerPrefs.SetInt("PlayTimeTrack", value); }
    }

    public int NormalPlayTime
    {
        get { return PlayerPrefs.GetInt("NormalPlayTime", 0); }
        set { PlayerPrefs.SetInt("NormalPlayTime", value); }
    }

    public int HexPlayTime
    {
        get { return PlayerPrefs.GetInt("HexPlayTime", 0); }
        set { PlayerPrefs.SetInt("HexPlayTime", value); }
    }

    public bool HasRated
    {
        get { return PlayerPrefs.GetInt("HasRated", 0) == 1; }
        set { PlayerPrefs.SetInt("HasRated", value == true ? 1 : 0); }
    }

    public bool EnableShowDailyChallenge
    {
        get { return PlayerPrefs.GetInt("EnableShowDailyChallenge", 0) == 1; }
        set { PlayerPrefs.SetInt("EnableShowDailyChallenge", value == true ? 1 : 0); }
    }

    public bool IsFirstPlay
    {
        // Until the key is written, this reads true only when the current game type is Line.
        get { return PlayerPrefs.GetInt("IsFirstPlay", MyDefine.CurGameType == EGameType.Line ? 1 : 0) == 1; }
        set { PlayerPrefs.SetInt("IsFirstPlay", value == true ? 1 : 0); }
    }

    public int LastShopAdDay
    {
        // The default wraps the day of the year into 0 to 364. For example, day 365 becomes 0 and
        // day 366 becomes 1.
        get { return PlayerPrefs.GetInt("LastShopAdDay", (DateTime.Now.DayOfYear) % 365); }
        set { PlayerPrefs.SetInt("LastShopAdDay", value); }
    }

    public int NextRefreshShopAdDay
    {
        // The default is the day after LastShopAdDay, wrapping 364 to 0.
        get { return PlayerPrefs.GetInt("NextRefreshShopAdDay", (LastShopAdDay + 1) % 365); }
        set { PlayerPrefs.SetInt("NextRefreshShopAdDay", value); }
    }

    public int NextRefreshShopAdYear
    {
        get { return PlayerPrefs.GetInt("NextRefreshShopAdYear", DateTime.Now.Year); }
        set { PlayerPrefs.SetInt("NextRefreshShopAdYear", value); }
    }

    public event Action<int> onLevelChange;

    /// <summary>
    /// Starts at -1 so the first read falls through to PlayerPrefs.
    /// </summary>
    private int _level = -1;

    public int level
    {
        get
        {
            // Any cached value of zero or less reloads the stored level, which defaults to 1 for a
            // new player.
            if (_level <= 0)
                _level = PlayerPrefs.GetInt(MyPlayerPrefsKey.level.ToString(), 1);
            return _level;
        }
        set
        {
            // Only a value above the cached _level is saved and announced; an equal or lower value
            // is dropped without saving or raising the event.
            if (value > _level)
            {
                _level = value;
                PlayerPrefs.SetInt(MyPlayerPrefsKey.level.ToString(), _level);
                if (onLevelChange != null)
                    onLevelChange(_level);
            }
        }
    }

    public event Action<int> onExpChange;

    private float _exp = 0;

    public float exp
    {
        get
        {
            // A cached zero or less rereads the key. Because it is stored as an int, any
            // fractional experience is lost once the game restarts.
            if (_exp <= 0)
                _exp = PlayerPrefs.GetInt(MyPlayerPrefsKey.exp.ToString(), 0);
            return _exp;
        }
        set
        {
            // Negative values are ignored entirely.
            if (value >= 0)
            {
                _exp = value;
                // Keeps levelling up while the experience covers the next level's requirement. For
                // example, at level 3, setting 250 where level 4 needs 100 (award 10) and level 5
                // needs 200 gives level 4, exp 150 and coin +10, then stops with progress 150 /
                // 200 = 0.75.
                PlayerLevelRowData rowData = MyTools.GetLevelRowData(level + 1);
                while (rowData != null && _exp >= rowData.reqExp)
                {
                    Debug.LogError("level up +++++++" + level);
                    // This goes through the level setter, so each step saves and raises
                    // onLevelChange.
                    level++;
                    _exp -= rowData.reqExp;
                    coin += rowData.award;
                    rowData = MyTools.GetLevelRowData(level + 1);
                }

                // When there is no row for the next level, progress is fixed at 1.
                _expProgress = rowData != null ? _exp / rowData.reqExp : 1;
                // Saved truncated to an int, matching how the getter reads it back.
                PlayerPrefs.SetInt(MyPlayerPrefsKey.exp.ToString(), (int) _exp);
                PlayerPrefs.SetFloat(MyPlayerPrefsKey.exp_progress.ToString(), _expProgress);
                if (onExpProgressChange != null)
                    onExpProgressChange(_expProgress);
                if (onExpChange != null)
                    onExpChange((int) _exp);

                //播放声音
                WEntry.instance.GetManager<WAudioManager>().Play(10007);

            }
        }
    }

    public event Action<float> onExpProgressChange;
    private float _expProgress = 0;

    public float expProgress
    {
        get
        {
            // Read-only here; it is only written by the exp setter. A cached zero makes every read
            // go back to PlayerPrefs.
            if (_expProgress <= 0)
                _expProgress = PlayerPrefs.GetFloat(MyPlayerPrefsKey.exp_progress.ToString(), 0);
            return _expProgress;
        }
    }

    public event Action<int> onCoinChange;
    private int _coin = 0;

    public int coin
    {
        get
        {
            // A new player starts with 50 coins. A cached 0 is not trusted and causes a reread on
            // each access.
            if (_coin <= 0)
                _coin = PlayerPrefs.GetInt(MyPlayerPrefsKey.coin.ToString(), 50);
            return _coin;
        }
        set
        {
            // Setting the current value again neither saves nor notifies.
            if (_coin != value)
            {
                _coin = value;
                PlayerPrefs.SetInt(MyPlayerPrefsKey.coin.ToString(), _coin);
                if (onCoinChange != null)
                    onCoinChange(value);
            }
        }
    }

    public int WatchVideoCount
    {
        get { return PlayerPrefs.GetInt("WatchVideoCount", MyDefine.WATCH_VIDEO_COUNT); }
        set { PlayerPrefs.SetInt("WatchVideoCount", value); }
    }

    private AllLevelInfoData _allLevelInfoData;

    private Dictionary<GameTypeMode, Dictionary<int, List<LevelInfoData>>> _game2diff2levelListDict;

    /// <summary>
    /// On first access, this parses the saved JSON into _allLevelInfoData and groups the records by
    /// game type and mode, then by difficulty. Later accesses return the cached dictionary.
    /// </summary>
    private Dictionary<GameTypeMode, Dictionary<int, List<LevelInfoData>>> game2diff2levelListDict
    {
        get
        {
            if (_game2diff2levelListDict == null)
            {
                _game2diff2levelListDict = new Dictionary<GameTypeMode, Dictionary<int, List<LevelInfoData>>>();
                string data = PlayerPrefs.GetString(MyPlayerPrefsKey.game_level_info.ToString(), string.Empty);
                // With no saved data, _allLevelInfoData stays null, and UpdateLevelInfo creates it
                // when the first record arrives.
                if (!string.IsNullOrEmpty(data))
                {
#pragma warning disable 618
                    _allLevelInfoData = JsonUtility.FromJson<AllLevelInfoData>(data);
#pragma warning restore 618
                    // The grouped lists hold the same objects as allList. A time changed through
                    // the dictionary is therefore what SaveLevelData writes.
                    foreach (var levelInfoData in _allLevelInfoData.allList)
                    {
                        GameTypeMode gameTypeMode =
                            new GameTypeMode((EGameType) levelInfoData.eGameType, levelInfoData.EGameMode);
                        int diff = levelInfoData.eDifficulty;
                        if (!_game2diff2levelListDict.ContainsKey(gameTypeMode))
                        {
                            _game2diff2levelListDict.Add(gameTypeMode,
                                new Dictionary<int, List<LevelInfoData>>());
                        }

                        if (!_game2diff2levelListDict[gameTypeMode].ContainsKey(diff))
                        {
                            _game2diff2levelListDict[gameTypeMode].Add(diff, new List<LevelInfoData>());
                        }

                        List<LevelInfoData> levelInfoDataList = _game2diff2levelListDict[gameTypeMode][diff];
                        levelInfoDataList.Add(levelInfoData);
                    }
                }

            }

            return _game2diff2levelListDict;
        }
    }

    /// <summary>
    /// 下次能领取转盘的时间，是第二天0点
    /// </summary>
    public DateTime NextEnableSpinTime
    {
        // Stored with DateTime.ToString and read back with DateTime.Parse, both using the current
        // culture. When the key is missing, the default is today at midnight.
        get { return DateTime.Parse(PlayerPrefs.GetString("NextEnableSpinTime", DateTime.Today.ToString())); }
        set { PlayerPrefs.SetString("NextEnableSpinTime", value.ToString()); }
    }

    public DateTime NextDailyChallengeRefreshTime
    {
        get
        {
            // Same format and default as NextEnableSpinTime: the current culture, with today at
            // midnight when missing.
            return DateTime.Parse(PlayerPrefs.GetString("NextDailyChallengeRefreshTime", DateTime.Today.ToString()));
        }
        set { PlayerPrefs.SetString("NextDailyChallengeRefreshTime", value.ToString()); }
    }

    public int CurComChallengeNum
    {
        get { return PlayerPrefs.GetInt("CurComChallengeNum", 0); }
        set { PlayerPrefs.SetInt("CurComChallengeNum", value); }
    }

    public bool HasEnterChallengeToday
    {
        get { return PlayerPrefs.GetInt("HasEnterChallengeToday", 0) == 1; }
        set { PlayerPrefs.SetInt("HasEnterChallengeToday", value == true ? 1 : 0); }
    }

    public bool HasComletedChallengeToday
    {
        get { return PlayerPrefs.GetInt("HasComletedChallengeToday", 0) == 1; }
        set { PlayerPrefs.SetInt("HasComletedChallengeToday", value == true ? 1 : 0); }
    }

    public bool HasGetDailyChallengeBonous
    {
        get { return PlayerPrefs.GetInt("HasGetDailyChallengeBonous", 0) == 1; }
        set { PlayerPrefs.SetInt("HasGetDailyChallengeBonous", value == true ? 1 : 0); }
    }

    public int AllChallengeNum
    {
        get { return PlayerPrefs.GetInt("AllChallengeNum", 0); }
        set { PlayerPrefs.SetInt("AllChallengeNum", value); }
    }

    public int DailyChallengeBonous
    {
        get { return PlayerPrefs.GetInt("DailyChallengeBonous", 0); }
        set { PlayerPrefs.SetInt("DailyChallengeBonous", value); }
    }

    public string ChallengeLevelInfo
    {
        get { return PlayerPrefs.GetString("ChallengeLevelInfo", string.Empty); }
        set { PlayerPrefs.SetString("ChallengeLevelInfo", value); }
    }

    public bool HasEverEnterLevelOne
    {
        get { return PlayerPrefs.GetInt("HasEverEnterLevelOne", 0) == 1; }
        set { PlayerPrefs.SetInt("HasEverEnterLevelOne", value == true ? 1 : 0); }
    }

    public bool HasEverCompleteLevelOne
    {
        get { return PlayerPrefs.GetInt("HasEverCompleteLevelOne", 0) == 1; }
        set { PlayerPrefs.SetInt("HasEverCompleteLevelOne", value == true ? 1 : 0); }
    }

    public bool HasEnterOtherModelLevel
    {
        get { return PlayerPrefs.GetInt("HasEnterOtherModelLevel", 0) == 1; }
        set { PlayerPrefs.SetInt("HasEnterOtherModelLevel", value == true ? 1 : 0); }
    }

    public event Action<GameTypeMode, int, int, float> onLevelInfoChange;

    /// <summary>
    /// 更新游戏玩法的最佳记录，  eDiff是通关的难度， levelIndex【0， 30） 
    /// </summary>
    /// <param name="gameType"></param>
    /// <param name="eDiff"></param>
    /// <param name="levelIndex"></param>
    /// <param name="passTimes"></param>
    /// <returns>passed==true是首次通过</returns>
    public bool UpdateLevelInfo(EGameType gameType, EGameMode gameMode, int eDiff, int levelIndex, float passTimes)
    {
        // Becomes false further down when a record for this level already exists.
        bool passed = true;
        GameTypeMode gameTypeMode = new GameTypeMode(gameType, gameMode);
        // Looking the record up first triggers the lazy load. This ensures _allLevelInfoData is
        // filled from saved data before the null check below, so it is not replaced by an empty
        // wrapper.
        LevelInfoData levelInfo = GetLevelInfo(gameType, gameMode, eDiff, levelIndex);
        if (levelInfo == null)
        {
            levelInfo = new LevelInfoData(gameTypeMode.GameType, gameMode, eDiff, levelIndex, passTimes);
            if (_allLevelInfoData == null)
            {
                _allLevelInfoData = new AllLevelInfoData();
            }

            // The new record goes into both allList, which is what gets saved, and the grouped
            // dictionary, which is what lookups use.
            _allLevelInfoData.allList.Add(levelInfo);
            if (!game2diff2levelListDict.ContainsKey(gameTypeMode))
            {
                game2diff2levelListDict.Add(gameTypeMode, new Dictionary<int, List<LevelInfoData>>());
            }

            if (!game2diff2levelListDict[gameTypeMode].ContainsKey(eDiff))
            {
                game2diff2levelListDict[gameTypeMode].Add(eDiff, new List<LevelInfoData>());
            }

            game2diff2levelListDict[gameTypeMode][eDiff].Add(levelInfo);
            Debug.Log("新增通关信息 " + gameTypeMode + " diff " + eDiff + " index " + levelIndex + " time " + passTimes);
            passed = true;
        }
        else
        {
            passed = false;
            // For example, with 42.5 stored, a time of 40 replaces it, while 50 leaves it
            // unchanged.
            if (levelInfo.passTimes > passTimes)
            {
                levelInfo.passTimes = passTimes;
                Debug.Log("更新通关信息 " + gameTypeMode + " diff " + eDiff + " key " + levelIndex + " time " + passTimes);
            }
        }

        // Saves and raises the event even when nothing changed. The event passes the time just
        // played, which may not be the stored best.
        SaveLevelData();
        if (onLevelInfoChange != null)
            onLevelInfoChange(gameTypeMode, eDiff, levelIndex, passTimes);

        return passed;
    }

    public List<LevelInfoData> GetLevelInfoList(EGameType gametype, EGameMode gameMode, int eDiff)
    {
        GameTypeMode gameTypeMode = new GameTypeMode(gametype, gameMode);
        if (game2diff2levelListDict.ContainsKey(gameTypeMode) && game2diff2levelListDict[gameTypeMode].ContainsKey(eDiff))
        {
            // Returns the live internal list, so adding to or changing it alters what is saved
            // next.
            return game2diff2levelListDict[gameTypeMode][eDiff];
        }

        // An empty list that is not registered anywhere; adding to it has no effect on saved data.
        return new List<LevelInfoData>();
    }

    /// <summary>
    /// 获取某个游戏的,一局对战游戏结束时游戏的通关历史记录(这局历史最高分可能是未通关状态)
    /// </summary>
    /// <returns></returns>
    public LevelInfoData GetLevelInfo(EGameType eGameType, EGameMode eGameMode, int eDiff, int levelIndex)
    {
        GameTypeMode gameTypeMode = new GameTypeMode(eGameType, eGameMode);
        if (game2diff2levelListDict != null && game2diff2levelListDict.ContainsKey(gameTypeMode))
        {
            if (game2diff2levelListDict[gameTypeMode].ContainsKey(eDiff))
            {
                List<LevelInfoData> levelInfoData = game2diff2levelListDict[gameTypeMode][eDiff];
                // Linear scan that returns the first record with a matching levelIndex.
                foreach (var infoData in game2diff2levelListDict[gameTypeMode][eDiff])
                {
                    if (infoData.levelIndex == levelIndex)
                    {
                        return infoData;
                    }

                }
            }
        }

        return null;
    }

    private void SaveLevelData()
    {
        // Does nothing until records have been loaded or added. PlayerPrefs.Save writes to disk
        // straight away rather than waiting for Unity's own save.
        if (_allLevelInfoData != null)
        {
            string data = JsonUtility.ToJson(_allLevelInfoData);
            Debug.Log("保存关卡:" + data);
            PlayerPrefs.SetString(MyPlayerPrefsKey.game_level_info.ToString(), data);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// 每天领取一次流程引导按钮左侧的福利
    /// </summary>
    public int HasClickFlowGuideBtn
    {
        // Kept as a plain int rather than a 1/0 bool like the other flags.
        get { return PlayerPrefs.GetInt("HasClickFlowGuideBtn", 0); }
        set { PlayerPrefs.SetInt("HasClickFlowGuideBtn", value); }
    }

    public string IconVerion
    {
        // The persisted key is spelled IconVersion, which differs from the property name.
        get { return PlayerPrefs.GetString("IconVersion", string.Empty); }
        set { PlayerPrefs.SetString("IconVersion", value); }
    }

    /// <summary>
    /// 上次过关后显示的流程引导图片数量
    /// </summary>
    public int ShowFlowGuideNumber
    {
        get { return PlayerPrefs.GetInt("ShowFlowGuideNumber", 0); }
        set { PlayerPrefs.SetInt("ShowFlowGuideNumber", value); }
    }

    public int ClickFlowGuideNumber
    {
        get { return PlayerPrefs.GetInt("ClickFlowGuideNumber", 0); }
        set { PlayerPrefs.SetInt("ClickFlowGuideNumber", value); }
    }
}
