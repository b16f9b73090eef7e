/*
 * Runs delayed callbacks from the update loop. AddCallBack stores a WUnityCallBack under a new,
 * increasing id. Each DoUpdate does three things in order. First it removes ids queued through
 * AddDestroyList. Then it updates every stored callback, and each callback that is due queues a
 * WCallBackEvent and its own id. Last it invokes the queued events. A callback found due is
 * therefore invoked in the same tick, and its entry is removed in the next tick.
 */
using System;
using System.Collections.Generic;

public class WCallBackManager:WLogicManager
{
    /// <summary>
    /// When set, the next DoUpdate only clears everything and resets the flag.
    /// </summary>
    bool _isClear;

    uint _currentIndex;

    Dictionary<uint, WUnityCallBack> _callbackDict = new Dictionary<uint, WUnityCallBack>();

    List<uint> _waitDestroyIDList = new List<uint>();

    List<WCallBackEvent> _waitCompleteEventList = new List<WCallBackEvent>();

    public uint AddCallBack(float time, RegisterEvent callback, params object[] args)
    {
        _currentIndex++;

        WUnityCallBack unityCallback = new WUnityCallBack(_currentIndex, time, callback, args);

        // If the id is already present, the new callback is not stored, but the id is still
        // returned.
        if (!this._callbackDict.ContainsKey(_currentIndex))
        {
            this._callbackDict.Add(_currentIndex, unityCallback);
        }

        return this._currentIndex;
    }

    public void RemoveCallBack(uint dwIndex)
    {
        if (this._callbackDict.ContainsKey(dwIndex))
        {
            this._callbackDict.Remove(dwIndex);
        }
    }

    public void AddDestroyList(uint id)
    {
        if (!_waitDestroyIDList.Contains(id))
        {
            _waitDestroyIDList.Add(id);
        }
    }

    public void AddEventList(WCallBackEvent eve)
    {
        if (!_waitCompleteEventList.Contains(eve))
        {
            _waitCompleteEventList.Add(eve);
        }
    }

    public override void DoUpdate()
    {
        if (this._isClear)
        {
            this.DoDestroy();

            this._isClear = false;

            return;
        }

        //移除UnityCallBack.废弃缓存设计
        int count = this._waitDestroyIDList.Count;

        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                this.RemoveCallBack(this._waitDestroyIDList[i]);
            }

            this._waitDestroyIDList.Clear();
        }

        if (this._callbackDict.Count > 0)
        {
            foreach (KeyValuePair<uint, WUnityCallBack> kv in _callbackDict)
            {
                kv.Value.Update();
            }
        }

        // Count is read after the dictionary pass, so events queued by callbacks that became due
        // just now are invoked in this same tick.
        count = this._waitCompleteEventList.Count;

        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                if (!this._waitCompleteEventList[i].isComplete)
                {
                    this._waitCompleteEventList[i].eventFunc(this._waitCompleteEventList[i].eventArgs);

                    this._waitCompleteEventList[i].isComplete = true;
                }
            }

            // Only the first count entries are removed, so events added while invoking handlers
            // survive until the next tick.
            this._waitCompleteEventList.RemoveRange(0, count);
        }
    }

    public override void DoClean(Type[] types, bool except = false)
    {
        base.DoClean(types,except);

        _callbackDict.Clear();

        _waitDestroyIDList.Clear();

        _waitCompleteEventList.Clear();
    }

    /// <summary>
    /// Empties the stored callbacks and both pending queues.
    /// </summary>
    public override void DoDestroy()
    {
        DoClean(null, false);
    }
}
