using System;
using System.Collections;
using UnityEngine;

public class GameUtils
{
    /// <summary>
    /// Runs the action after the delay as a coroutine of owner, so owner's StopAllCoroutines
    /// cancels it.
    /// </summary>
    public static void Delay(MonoBehaviour owner, float seconds, Action action)
    {
        owner.StartCoroutine(DoAction(action, seconds));
    }

    static IEnumerator DoAction(Action InAction, float InTime)
    {
        yield return new WaitForSeconds(InTime);
        InAction();
    }
}
