using UnityEngine;

/// <summary>
/// Based on Time.time, so it follows Time.timeScale and stands still while the scale is 0.
/// </summary>
public class WTimer
{
    private float _intervalTime;

    private bool _isStart;

    private float _expireTime;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="time">设置存活时间 - 秒</param>
    public WTimer(float time = -1)
    {
        //生命周期
        _intervalTime = 0;

        //是否开启计时器
        _isStart = false;

        //超时时间
        _expireTime = 0;

        // -1 means not started. Any other value, including 0, starts the timer now.
        if (time != -1)
        {
            SetTimer(time);
        }
    }
    /// <summary>
    /// 当前到期时间-秒
    /// </summary>
    public float intervalTime
    {
        get
        {
            return _intervalTime;
        }
    }

    /// <summary>
    /// 获得还剩下多长时间
    /// </summary>
    public float remaindTime
    {
        get
        {
            if (_isStart)
            {
                // Returns 0 until SetTimer has run.
                return Mathf.Max(_expireTime - Time.time, 0);
            }

            return 0;
        }
    }

    /// <summary>
    /// 获得已经流逝了多少时间
    /// </summary>
    public float lastTime
    {
        get
        {
            // With an interval of 5 and 2 remaining, 3 seconds have elapsed.
            return this._intervalTime - this.remaindTime;
        }
    }

    /// <summary>
    /// 设置计时器时间
    /// </summary>
    /// <param name="second">计时器时间 - 秒</param>
    public void SetTimer(float second)
    {
        _intervalTime = second;

        _isStart = true;

        _expireTime = Time.time + _intervalTime;
    }

    /// <summary>
    /// 增加计时器时间
    /// </summary>
    /// <param name="time">增加计时器时间 单位 - 秒</param>
    public void AddTimer(float time)
    {
        // Extends both the interval and the expiry. On an unstarted timer IsExpired still stays
        // false.
        _intervalTime += time;

        _expireTime += time;
    }

    /// <summary>
    /// 是否超时
    /// </summary>
    /// <param name="reStart">是否重置</param>
    /// <returns></returns>
    public bool IsExpired(bool reStart = false)
    {
        //如果开始计时 并且当前时间大于超时时间
        if (_isStart && Time.time >= _expireTime)
        {
            if (reStart)
            {
                // Restarts from the current time, not the old expiry, so a late check pushes later
                // expiries back.
                _expireTime = Time.time + _intervalTime;
            }

            return true;
        }

        return false;
    }
}
