/*
 * Waits for a delay measured in scaled Time.time from the moment of construction. Once the delay
 * has passed, it hands its callback and arguments to the WCallBackManager event queue and queues
 * its own id for removal.
 */
using UnityEngine;

public class WUnityCallBack
{
    uint _callbackID;

    float _startTime;
    float _lastTime;
    RegisterEvent _event;
    object[] _args;

    bool _isComplete;

    public WUnityCallBack(uint id, float time, RegisterEvent callback, params object[] args)
    {
        this._callbackID = id;
        // A delay of 0 or less is due on the first Update.
        this._lastTime = time;
        this._startTime = Time.time;
        this._event = callback;
        this._args = args;
        this._isComplete = false;
    }
    public void Update()
    {
        if (_isComplete)
        {
            return;
        }
        if (Time.time - _startTime >= _lastTime)
        {
            // Setting this first makes later Update calls return early before the manager removes
            // the entry. Each new WCallBackEvent is a separate object, so the manager's Contains
            // check would not stop a duplicate.
            _isComplete = true;
            //异步回调设置为 将回调方法存储到事件列表,方便下次Update循环进行调用,解决了异步调用本身的问题
            //以临时变量的形式进行存储回调函数,防止GC回收后导致Crash或未知错误
            WCallBackEvent eve = new WCallBackEvent();
            eve.eventFunc = this._event;
            eve.eventArgs = _args;
            // Uses the global WEntry instance, so a WCallBackManager must be registered there.
            WEntry.instance.GetManager<WCallBackManager>().AddEventList(eve);
            WEntry.instance.GetManager<WCallBackManager>().AddDestroyList(_callbackID);
        }
    }

}
