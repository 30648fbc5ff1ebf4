/*
 * Base controller that, once awake, runs UpdateCtrl every frame with Time.deltaTime. Init renames
 * the GameObject and leaves the controller asleep until SetAwake(true) is called.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IBaseMsgData
{
    eCmd GetNextCmd();
    string GetReceiver();
}

public class BaseCtrl : MonoBehaviour
{
    public delegate void OnStateFunc(float delta);

    protected bool m_bAwake;
    protected string m_Name;
    protected Dictionary<int, OnStateFunc> m_StateFuncs = new Dictionary<int, OnStateFunc>();

    public virtual void Init(string targetName)
    {
        m_bAwake = false;
        m_Name = targetName;

        gameObject.name = m_Name;
    }
    protected void RegistStateHandler(int state, OnStateFunc func)
    {
        // Dictionary.Add throws if the same state number is registered twice.
        m_StateFuncs.Add(state, func);
    }

    protected void Update()
    {
        if (m_bAwake)
        {
            UpdateCtrl(Time.deltaTime);
        }
    }
    protected virtual void UpdateCtrl(float delta)
    { }
    protected virtual void OnWake()
    { }
    protected virtual void OnSleep()
    { }

    public void SetAwake(bool flag)
    {
        m_bAwake = flag;
        // The wake or sleep hook fires on every call, even when the flag does not change.
        if (m_bAwake) OnWake();
        else OnSleep();
    }
}
