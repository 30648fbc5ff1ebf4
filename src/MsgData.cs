/*
 * Message payloads that share the IBaseMsgData contract. Each names the next eCmd and the
 * receiver, plus its own fields: a target position and rotation, an audio name with a start time,
 * or a time.
 */
using UnityEngine;

/// <summary>
/// As a struct, this is copied on assignment and boxed when passed around as IBaseMsgData.
/// </summary>
public struct MoveTo_MsgData : IBaseMsgData
{
    public eCmd nextCmd;
    public string sender;
    public string receiver;
    public Vector3 targetPos;
    public Quaternion targetRot;

    public eCmd GetNextCmd()
    {
        return (nextCmd);
    }
    public string GetReceiver()
    {
        return (receiver);
    }
}

public struct JuGong_MsgData : IBaseMsgData
{
    public eCmd nextCmd;
    public string audioName;
    public float startTime;
    public string receiver;

    public eCmd GetNextCmd()
    {
        return (nextCmd);
    }
    public string GetReceiver()
    {
        return (receiver);
    }
}

public struct BianPao_MsgData : IBaseMsgData
{
    public eCmd nextCmd;
    public float time;
    public string receiver;

    public eCmd GetNextCmd()
    {
        return (nextCmd);
    }
    public string GetReceiver()
    {
        return (receiver);
    }
}
