using System.Collections;
using UnityEngine;

/// <summary>
/// Records the screen for the chosen seconds through ShareREC, with UIManager hiding the interface
/// and counting the time meanwhile.
/// </summary>
public class RecManager : MonoBehaviour
{
    public static RecManager Instance;

    private bool bStartRecorder = false;

    void Awake()
    {
        Instance = this;
    }

    public void RecorderVideo(float seconds)
    {
        // A recording already running blocks a new start.
        if (bStartRecorder)
        {
            return;
        }

        if (cn.sharerec.ShareREC.IsAvailable())
        {
            StartCoroutine(StartRecorder(seconds));
        }
        else
        {
            UIManager.Instance.InitDeviceUnsupported();
        }
    }

    IEnumerator StartRecorder(float seconds)
    {
        bStartRecorder = true;
        UIManager.Instance.PrepareRecord();

        // Waiting one frame lets the hidden controls leave the screen before the first recorded
        // frame.
        yield return 0;

        cn.sharerec.ShareREC.StartRecorder();

        float time = 0;
        while (time < seconds)
        {
            yield return null;
            time += Time.deltaTime;
            UIManager.Instance.UpdateRecordTime(time);
        }

        cn.sharerec.ShareREC.StopRecorder();
        UIManager.Instance.RecordRecover();
        UIManager.Instance.ShowTip("录像完成\n请去相册查看");
        bStartRecorder = false;
    }
}
