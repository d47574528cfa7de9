/*
 * One-shot countdown advanced by external Update calls with frame time. Once the elapsed time
 * exceeds the set duration, it deactivates and raises OnWarn a single time.
 */
using System;
using LanreTec;

public class Alarm
{
    private float internTimer;
    private float alarmTime;

    public event EventHandler OnWarn;

    public bool IsActivated { get; private set;}
    public float ElapsedTime { get { return internTimer; } }
    
    public void Start(float alarmTime)
    {
        IsActivated = true;
        internTimer = 0.0f;
        this.alarmTime = alarmTime;
    }
    
    public void Pause()
    {
        IsActivated = false;
    }
    
    public void Resume()
    {
        // An alarm whose time has already passed stays off, so a fired alarm needs Start to run
        // again.
        IsActivated = internTimer <= alarmTime;
    }
    
    public void Stop()
    {
        IsActivated = false;
        internTimer = 0.0f;
    }
    
    public void Update(float deltaTime)
    {
        if(IsActivated == false)
            return;
        internTimer += deltaTime;
        if(internTimer > alarmTime)
        {
            IsActivated = false;
            Unity.RaiseEvent(this, OnWarn, null);
        }
    }
}
