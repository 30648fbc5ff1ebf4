// Stand-in for NGUI: event listeners on buttons, the UI camera's selection, tweens with finish
// callbacks, a vertical grid, and the label, sprite and texture widgets. The host sets
// UICamera.selectedObject and isOverUI and calls onClick as a tap on a button would.
using System.Collections.Generic;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UICamera : MonoBehaviour
{
    public static GameObject selectedObject;
    public static bool isOverUI;
}

public class EventDelegate
{
    public delegate void Callback();

    public bool oneShot;
    readonly Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public void Execute()
    {
        callback();
    }
}

public class UITweener : MonoBehaviour
{
    public float duration = 1;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public float tweenFactor;
    int direction;

    public void PlayForward()
    {
        direction = 1;
    }

    public void PlayReverse()
    {
        direction = -1;
    }

    public void ResetToBeginning()
    {
        tweenFactor = 0;
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        onFinished.Clear();
        AddOnFinished(del);
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        AddOnFinished(new EventDelegate(del));
    }

    public void AddOnFinished(EventDelegate del)
    {
        onFinished.Add(del);
    }

    // A forward play that reaches its end runs the finish delegates; one-shot ones are removed.
    void Update()
    {
        if (direction == 0) return;
        tweenFactor = Mathf.Clamp(tweenFactor + direction * Time.deltaTime / duration, 0, 1);
        if (tweenFactor > 0 && tweenFactor < 1) return;
        bool forward = direction > 0;
        direction = 0;
        if (!forward) return;
        foreach (EventDelegate del in onFinished.ToArray())
        {
            if (del.oneShot) onFinished.Remove(del);
            del.Execute();
        }
    }
}

public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();

    public OnReposition onReposition;
    public bool repositionNow;
    public float cellHeight = 200;

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    // Stacks the active children one cell apart; onReposition follows a reposition that moved one.
    public void Reposition()
    {
        bool moved = false;
        int i = 0;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeSelf) continue;
            var pos = new Vector3(0, -cellHeight * i++, 0);
            if (t.localPosition == pos) continue;
            t.localPosition = pos;
            moved = true;
        }
        if (moved && onReposition != null) onReposition();
    }
}

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UISprite : MonoBehaviour
{
    public string spriteName;
}

public class UITexture : MonoBehaviour
{
    public int width, height;
}
