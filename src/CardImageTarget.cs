/*
 * Marks an image target as the current card when it is recognized: it hides the previous card's
 * object, then fetches and shows its own object and brings up the matching UI view, music and
 * camera reset. The static CurTargetBaseBehaviour, shared by all instances, holds the current
 * card. Losing tracking only logs, so the object stays until another card is found or HideCurObj
 * clears it.
 */
using EasyAR;
using System;
using UnityEngine;

public class CardImageTarget : ImageTargetBaseBehaviour
{
    public string BGM;
    public string ModelPath
    {
        get { return path; }
    }
    GameObject TargetObj;
    public static ImageTargetBaseBehaviour CurTargetBaseBehaviour;
    string path;
    public float volume = 1;
    protected override void Awake()
    {
        base.Awake();
        // The object path comes from the GameObject name.
        path = "Prefabs/" + name;
        TargetFound += OnTargetFound;
        TargetLost += OnTargetLost;
        TargetLoad += OnTargetLoad;
        TargetUnload += OnTargetUnload;
    }
    protected override void Start()
    {
        base.Start();
        // Children under the target are hidden at start; the root itself stays active.
        HideObjects(transform);
    }
    /// <summary>
    /// Depth-first: children are handled before their parent, and the root is skipped by comparing
    /// against this transform.
    /// </summary>
    void HideObjects(Transform trans)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            HideObjects(trans.GetChild(i));
        }
        if (transform != trans)
        {
            trans.gameObject.SetActive(false);
        }
    }
    void ShowObjects(Transform trans)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            ShowObjects(trans.GetChild(i));
        }
        if (transform != trans)
        {
            trans.gameObject.SetActive(true);
        }
    }
    public void ShowObjects(ImageTargetBaseBehaviour behaviour)
    {
        // Showing the already-current card again does nothing.
        if (CurTargetBaseBehaviour == behaviour)
        {
            return;
        }
        if (CurTargetBaseBehaviour != null) ((CardImageTarget)CurTargetBaseBehaviour).HideTartgetObj();
        CurTargetBaseBehaviour = behaviour;
        // The object is fetched once and cached for later shows.
        if (!TargetObj) TargetObj = ObjectManager.GetUniObj(path);
        TargetObj.SetActive(true);
        UIManager.Instance.ShowView(name);
        AudioManager.Instance.PlayMusic(BGM, volume);
        CameraCtrl.Instance.ResetCamera(name);
        CameraCtrl.Instance.SetCameraActive(!name.StartsWith("wd"));
    }
    void OnTargetFound(ImageTargetBaseBehaviour behaviour)
    {
        // && binds tighter than ||, so a card is shown when none is current, or when it differs
        // from the current one in both reference and name.
        if (CurTargetBaseBehaviour == null || CurTargetBaseBehaviour != behaviour && !CurTargetBaseBehaviour.name.Equals(behaviour.name))
        {
            ObjectManager.PushTarget(this);
            ShowObjects(behaviour);
        }
        Debug.Log("Found: " + Target.Id);
    }

    void OnTargetLost(ImageTargetBaseBehaviour behaviour)
    {
        Debug.Log("Lost: " + Target.Id);
    }

    void OnTargetLoad(ImageTargetBaseBehaviour behaviour, ImageTrackerBaseBehaviour tracker, bool status)
    {
        Debug.Log("Load target (" + status + "): " + Target.Id + " (" + Target.Name + ") "
            + " -> " + tracker);
    }

    void OnTargetUnload(ImageTargetBaseBehaviour behaviour, ImageTrackerBaseBehaviour tracker, bool status)
    {
        Debug.Log("Unload target (" + status + "): " + Target.Id + " (" + Target.Name + ") "
                           + " -> " + tracker);
    }
    /// <summary>
    /// Expects a current card to be set; clearing it lets the same card be shown again when next
    /// found.
    /// </summary>
    public static void HideCurObj()
    {
        ((CardImageTarget)CurTargetBaseBehaviour).HideTartgetObj();
        CurTargetBaseBehaviour = null;
    }
    public void HideTartgetObj()
    {
        if (TargetObj) TargetObj.SetActive(false);
    }
}
