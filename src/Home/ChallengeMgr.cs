/*
 * Keeps the day's challenges as a queue of ChallengeBase entries saved in PlayerInfoData.
 * GetDailyChallengeData either builds a new queue from today's weekday row, when the refresh time
 * has passed, or rebuilds it from the saved string. It then drops the entries already completed.
 * ExcuteChallenge starts the head entry. The onOneChallengeCom callback dequeues that entry and
 * marks everything done once the completed count reaches the total. The bonus coin amount and the
 * completion flag live in PlayerInfoData, reached through properties.
 */
using FenvaNix;
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;
using GameAnalyticsSDK;

public class ChallengeMgr : MagicSingleton<ChallengeMgr>
{
    private Queue<ChallengeBase> _challengeQueue = new Queue<ChallengeBase>();
    public bool IsInChallenge = false;
    public Action onOneChallengeCom;

    /// <summary>
    /// Both properties read and write PlayerInfoData directly and keep no local state.
    /// </summary>
    public int Bonous { get => Singleton<PlayerInfoData>.Instance.DailyChallengeBonous; set => Singleton<PlayerInfoData>.Instance.DailyChallengeBonous = value; }
    public bool IsCompleteAll { get => Singleton<PlayerInfoData>.Instance.HasComletedChallengeToday; set => Singleton<PlayerInfoData>.Instance.HasComletedChallengeToday = value; }

    #region MonoBehaviour

    /// <summary>
    /// Subscribes OnComOneChallenge each time Awake runs. If a refresh is due, it clears
    /// HasEnterChallengeToday. The queue itself is only built later, in GetDailyChallengeData.
    /// </summary>
    void Awake()
    {
        IsInChallenge = false;
        onOneChallengeCom += OnComOneChallenge;
        if (NeedRefreshChallenge())
        {
            Singleton<PlayerInfoData>.Instance.HasEnterChallengeToday = false;
        }
    }

    #endregion

    #region private
    private void InitTodayChallengeData()
    {
        // Resets counters, the bonus and the completion flag, builds and saves today's queue, then
        // sets the next refresh to local midnight at the start of tomorrow.
        Singleton<PlayerInfoData>.Instance.HasGetDailyChallengeBonous = false;
        Singleton<PlayerInfoData>.Instance.CurComChallengeNum = 0;
        Singleton<PlayerInfoData>.Instance.AllChallengeNum = 0;
        IsCompleteAll = false;
        Bonous = 0;
        var challengeDic = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Daily_challengeSheetData>(string.Empty).key2RowDataDict;
        //去数据表里面读取当天挑战数据
        int week = (int)DateTime.Now.DayOfWeek;
        // The key is 1000 plus DayOfWeek, where Sunday is 0 and Saturday is 6. For example, a
        // Wednesday reads row 1003. A missing row throws KeyNotFoundException.
        var today_data = challengeDic[1000 + week];

        AnalyzeChallengeData(today_data); //为队列塞入挑战数据

        SaveChallengeData();//保存挑战数据

        //设定下次刷新挑战的时间
        Singleton<PlayerInfoData>.Instance.NextDailyChallengeRefreshTime = DateTime.Today.AddDays(1);

    }

    private void AnalyzeChallengeData(Daily_challengeRowData data)
    {

        // Clears the queue first. Pools 1 to 3 are always read, while pools 4 and 5 are read only
        // when their first element is not -1. The queue is shuffled only when the row's isRandom
        // is set.
        _challengeQueue.Clear();
        Bonous = data.bonousCoin;
        SetLevelPoolData(data.level_pool_1);
        SetLevelPoolData(data.level_pool_2);
        SetLevelPoolData(data.level_pool_3);
        if (data.level_pool_4[0] != -1)
        {
            SetLevelPoolData(data.level_pool_4);
        }
        if (data.level_pool_5[0] != -1)
        {
            SetLevelPoolData(data.level_pool_5);
        }
        if (data.isRandom)
        {
            SetRandomQueue();
        }


    }

    private void SetLevelPoolData(List<int> dailyChallengeData)
    {
        // Element 0 minus one is cast to EGameType, and element 1 is a key in the Line_big_level
        // sheet. Only the Line case enqueues anything, so the queue can be shorter than the number
        // of pools. Mode 1 draws from normal line levels and mode 2 from hex levels, keeping rows
        // whose difficulty equals the big-level row's index. The integer Random.Range(0, Count)
        // picks an index from 0 to Count-1. If no rows match, keys[0] throws
        // ArgumentOutOfRangeException.
        EGameType type = (EGameType)(dailyChallengeData[0] - 1);
        List<int> keys = new List<int>();
        switch (type)
        {
            case EGameType.Line:
                var rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Line_big_levelSheetData>(string.Empty).key2RowDataDict[dailyChallengeData[1]];
                switch (rowData.mode)
                {
                    case 1:
                        var normalRows = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Line_levelSheetData>(string.Empty).key2RowDataDict.Values;
                        foreach (var val in normalRows)
                        {
                            if (val.difficulty == rowData.index)
                            {
                                keys.Add(val.key);
                            }
                        }
                        _challengeQueue.Enqueue(new LineChallenge(keys[UnityEngine.Random.Range(0, keys.Count)], EGameType.Line, EGameMode.Normal));
                        keys.Clear();
                        break;
                    case 2:
                        var hexRows = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Line_level_hexesSheetData>(string.Empty).key2RowDataDict.Values;
                        foreach (var val in hexRows)
                        {
                            if (val.difficulty == rowData.index)
                            {
                                keys.Add(val.key);
                            }
                        }
                        _challengeQueue.Enqueue(new LineChallenge(keys[UnityEngine.Random.Range(0, keys.Count)], EGameType.Line, EGameMode.Hex));
                        keys.Clear();
                        break;
                }
                break;
            case EGameType.Pipe:
                break;
            default:
                break;
        }
    }
    private void SetRandomQueue()
    {
        List<ChallengeBase> list = new List<ChallengeBase>();
        // Each dequeued entry is inserted at a random position from 0 to count; the integer
        // Random.Range excludes its maximum, so the end is allowed. This gives a random order,
        // which is then enqueued back in list order.
        while (_challengeQueue.Count > 0)
        {
            int count = list.Count;
            list.Insert(UnityEngine.Random.Range(0, count + 1), _challengeQueue.Dequeue());
        }
        for (int i = 0; i < list.Count; i++)
        {
            _challengeQueue.Enqueue(list[i]);
        }
    }
    //存储挑战数据
    private void SaveChallengeData()
    {
        // The total is the queue length at save time. Each entry is written as "type_mode_row"
        // using the integer enum values, joined with '&', and the trailing '&' is trimmed. For
        // example, two entries give "a_b_c&d_e_f".
        Singleton<PlayerInfoData>.Instance.AllChallengeNum = _challengeQueue.Count;
        string saveInfo = String.Empty;
        foreach (ChallengeBase item in _challengeQueue)
        {
            saveInfo += (int)item.EGameType + "_" + (int)item.EGameMode + "_" + item.RowDataID + "&";

        }
        saveInfo = saveInfo.TrimEnd('&');
        Debug.LogError(saveInfo);
        Singleton<PlayerInfoData>.Instance.ChallengeLevelInfo = saveInfo;
    }

    //加载挑战数据
    private void LoadChallengeData()
    {
        // Reverses SaveChallengeData: splits on '&', then on '_', into type, mode and row id. Each
        // entry is rebuilt as a LineChallenge with its saved type and mode. Malformed text makes
        // int.Parse throw. An empty string only logs and leaves the queue empty.
        _challengeQueue.Clear();
        var savedInfo = Singleton<PlayerInfoData>.Instance.ChallengeLevelInfo;
        if (savedInfo != String.Empty)
        {
            var strArr = savedInfo.Split('&');
            foreach (var item in strArr)
            {
                var tempArr = item.Split('_');
                EGameType eGameType = (EGameType)int.Parse(tempArr[0]);
                EGameMode eGameMode = (EGameMode)int.Parse(tempArr[1]);
                int rowDataID = int.Parse(tempArr[2]);
                _challengeQueue.Enqueue(new LineChallenge(rowDataID, eGameType, eGameMode));
            }
        }
        else
        {
            Debug.LogError("saved level data is empty!");
        }

    }


    #endregion

    #region public
    //供difficulty panel 获取挑战信息
    public List<string> GetDailyChallengeData()
    {

        // The returned list covers every entry, completed ones included, each as name + '~' +
        // difficulty. The first CurComChallengeNum entries are then dequeued, so the head is the
        // next unfinished challenge. Because each call reloads the queue first, repeated calls do
        // not drop extra entries. If the count exceeds the queue length, Dequeue throws.
        if (NeedRefreshChallenge())
        {
            InitTodayChallengeData();
        }
        else
        {
            LoadChallengeData();
        }
        List<string> list = new List<string>();
        foreach (var item in _challengeQueue)
        {
            list.Add(item.ChallengeName + '~' + item.EDiff);
        }

        for (int i = Singleton<PlayerInfoData>.Instance.CurComChallengeNum; i > 0; i--)
        {
            _challengeQueue.Dequeue();
        }
        return list;
    }

    public void ExcuteChallenge()
    {
        // Peek throws InvalidOperationException on an empty queue, so GetDailyChallengeData must
        // have filled it and at least one entry must be left.
        IsInChallenge = true;
        Singleton<PlayerInfoData>.Instance.HasEnterChallengeToday = true;
        _challengeQueue.Peek().BeginChallenge();
    }

    private void OnComOneChallenge()
    {
        // Removes the finished head and adds one to the completed count. Only an exact match with
        // the total triggers CompleteAll.
        _challengeQueue.Dequeue();//出队
        Singleton<PlayerInfoData>.Instance.CurComChallengeNum++;
        if (Singleton<PlayerInfoData>.Instance.AllChallengeNum == Singleton<PlayerInfoData>.Instance.CurComChallengeNum)
        {
            CompleteAll();
        }
    }

    private void CompleteAll()
    {
        IsCompleteAll = true;

    }

    public bool NeedRefreshChallenge()
    {
        // Refresh is due once the stored time is at or before now. For example, with a stored time
        // of tomorrow at 00:00, any call after that midnight returns true.
        return DateTime.Compare(Singleton<PlayerInfoData>.Instance.NextDailyChallengeRefreshTime, DateTime.Now) <= 0;
    }
    #endregion
}
