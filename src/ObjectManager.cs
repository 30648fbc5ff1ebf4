/*
 * Loads prefabs from Resources, either as one cached instance per path or as a fresh copy each
 * call. Also keeps a history of card targets with a cursor, count, which PushTarget and PopTarget
 * move like back navigation.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectManager : MonoBehaviour
{
    static Dictionary<string, GameObject> mDic = new Dictionary<string, GameObject>();
    private static int count = -1;
    private static List<CardImageTarget> targetList = new List<CardImageTarget>();
    public static GameObject GetUniObj(string path)
    {
        GameObject go = null;
        // The first call for a path instantiates the object and places it at the origin with unit
        // scale. Later calls return that same instance untouched.
        if(!mDic.TryGetValue(path,out go))
        {
            go = Instantiate(Resources.Load(path)) as GameObject;
            go.transform.position = Vector3.zero;
            go.transform.localScale = Vector3.one;
            mDic.Add(path,go);
        }
        return go;
    }

    public static GameObject GetObj(string path)
    {
        var go = Instantiate(Resources.Load(path))as GameObject;
        return go;
    }

    public static void PushTarget(CardImageTarget card)
    {
        // Cards left by Back are dropped, so the new card goes right above the one shown; from the
        // empty view (count past the top) the whole list stays.
        if(count>=targetList.Count)
        {
            count = targetList.Count - 1;
        }
        // Example: with [A,B] and count 0 after one Back, pushing C removes B and then adds C,
        // giving [A,C] with count 1.
        targetList.RemoveRange(count + 1, targetList.Count - count - 1);
        // Only the top entry is compared, so the same card further down the list can still be
        // added again.
        if(targetList.Count>0&&targetList[targetList.Count - 1] == card)
        {
            return;
        }
        count++;
        targetList.Add(card);
    }

    public static void PopTarget()
    {
        count--;
        if(count<0)
        {
            // Backing out past the first card stops all audio, hides the current card object and
            // shows no view.
            AudioManager.Instance.StopMusic();
            AudioManager.Instance.StopSound(null);
            // Setting count one past the top means a further Back lands on the last card and shows
            // it again, while a push keeps the whole list.
            count = targetList.Count;
            CardImageTarget.HideCurObj();
            UIManager.Instance.ShowView(string.Empty);
        }
        else{
            targetList[count].ShowObjects(targetList[count]);
        }
    }
}
