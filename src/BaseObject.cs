using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the actors: a name, message handlers keyed by command, and UpdateObj run every frame.
/// </summary>
public class BaseObject : MonoBehaviour
{
    public delegate void MsgHandler(IBaseMsgData msg);

    protected string m_Name;
    protected Dictionary<eCmd, MsgHandler> m_MsgHandlers = new Dictionary<eCmd, MsgHandler>();

    public virtual void Init(string objName)
    {
        m_Name = objName;
    }

    protected void Update()
    {
        UpdateObj(Time.deltaTime);
    }

    protected virtual void UpdateObj(float delta)
    { }

    protected void RegisterMsgHandler(eCmd cmd, MsgHandler handler)
    {
        // Init runs on every OnEnable, so registering a command again replaces its handler.
        m_MsgHandlers[cmd] = handler;
    }
}
