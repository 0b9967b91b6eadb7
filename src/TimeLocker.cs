using UnityEngine;
using System;
/// <summary>
/// Countdown measured on DateTime.Now; it runs from construction.
/// </summary>
public class TimeLocker
{
	public  TimeLocker(TimeSpan lockTime)
	{
        AutoReset = false;
        this.Reset(lockTime);
        IsRunning = true;
	}
    public TimeLocker(TimeSpan lockTime, bool autoReset)
    {
        AutoReset = autoReset;
        this.Reset(lockTime);
        IsRunning = true;
    }
    /// <summary>
    /// 计时初始化时的时间
    /// </summary>
    public DateTime StartTime { get; private set; }
    /// <summary>
    /// 锁定时间数
    /// </summary>
    public TimeSpan LockTime { get; private set; }

    private DateTime _expiredTime = DateTime.MinValue;// 锁定到期时间(不包括暂停的时间)
    /// <summary>
    /// 锁定到期时间(加上暂停时间的到期时间)
    /// </summary>
    public DateTime ExpiredTime
    {
        get
        {
            // Lock 10s and pause for 3s: expiry moves to 13s after start. A pause still in
            // progress counts up to now.
            return _expiredTime + _pausedTime + (IsRunning ? TimeSpan.Zero : DateTime.Now - _pauseTime);
        }
        private set
        {
            _expiredTime = value;
        }
    }
    /// <summary>
    /// 自动重置标识,设置为true将会在到期时重置计时流程.为false需要手工重置，开始新的计时.
    /// </summary>
    public bool AutoReset { get; set; }
    /// <summary>
    /// 重置计时流程(被暂停的时间不会有影响)
    /// </summary>
    public void Reset()
    {
        this.StartTime = DateTime.Now;
        this.ExpiredTime = StartTime.Add(LockTime);
        _pausedTime = TimeSpan.Zero;
        IsRunning = true;
    }
    /// <summary>
    /// 重置计时流程并使用新的时间(被暂停的时间不会有影响)
    /// </summary>
    public void Reset(TimeSpan lockTime)
    {
        this.LockTime = lockTime;
        this.StartTime = DateTime.Now;
        this.ExpiredTime = StartTime.Add(LockTime);
        // Clears earlier pauses and restarts running, so a pending pause is discarded.
        _pausedTime = TimeSpan.Zero;
        IsRunning = true;
    }
    /// <summary>
    /// 查询计时器是否完成
    /// </summary>
    public bool IsExpired
    {
        get
        {
            if (DateTime.Now >= ExpiredTime)
            {
                if (AutoReset)
                {
                    // With AutoReset, reading this property restarts the countdown, so the next
                    // read is false until LockTime passes again.
                    Reset();
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 时间锁是否在运行计时
    /// </summary>
    public bool IsRunning { get; private set; }

    /// <summary>
    /// 恢复计时
    /// </summary>
    public void Resume()
    {
        if (!IsRunning)
        {
            IsRunning = true;
            // Only reached after Pause, which sets _pauseTime.
            _pausedTime += DateTime.Now - _pauseTime;
        }
    }

    /// <summary>
    /// 暂停计时
    /// </summary>
    public void Pause()
    {
        if (IsRunning)
        {
            IsRunning = false;
            _pauseTime = DateTime.Now;
        }
    }

    private TimeSpan _pausedTime = TimeSpan.Zero;//记录暂停了多久
    private DateTime _pauseTime = DateTime.Now;//记录暂停开始时间
}
