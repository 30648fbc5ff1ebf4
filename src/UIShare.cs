/*
 * Drives a button overlay built on NGUI. Start finds child objects by name, wires their click
 * handlers and records which buttons belong to which view. From there, clicks toggle two tweened
 * drop-down panels, start a timed ShareREC recording, save a screenshot and toggle audio. The
 * recording flow shares state between RecorderVideo, the StartRecorder coroutine and Update
 * through bLockVideo, bStartRecorder and m_time, and uses the tip tween's finish callback to know
 * when to begin. Start must run before ShowView, ShowTip, CloseAll or RestoreAll are used, because
 * the fields they read are assigned there.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;

public class UIShare : MonoBehaviour
{
    private GameObject Tips;
    private GameObject Common;

    private UISprite AudioButton;
    private UILabel TipLabel;
    private UILabel VideoTime;

    private UITweener TipsTweener;
    private UITweener BianPaoTweener;
    private UITweener VideoTweener;

    private UIGrid Grid;
    /// <summary>
    /// Maps a view key to the objects shown for it. Start fills it with "GongJi" and "XiaoHai", and
    /// ShowView enables only the matching list.
    /// </summary>
    private Dictionary<string, List<GameObject>> uiDic;

    /// <summary>
    /// Seconds elapsed since recording began. StartRecorder resets it and Update advances it.
    /// </summary>
    private float m_time = 0;
    /// <summary>
    /// bLockVideo is set as soon as a recording is requested, while the tip is still playing.
    /// bStartRecorder is set only once capture has actually begun.
    /// </summary>
    private bool bLockVideo = false;
    private bool bStartRecorder = false;

    public static UIShare Instance;

    private bool bProgress;


    void Start()
    {
        Instance = this;
        uiDic = new Dictionary<string, List<GameObject>>();
        List<GameObject> gongjiObjs = new List<GameObject>();
        List<GameObject> xiaohaiObjs = new List<GameObject>();
        

        Transform LeftRoot = transform.FindChild("LeftRoot");

        Transform gridTran = LeftRoot.FindChild("LeftGrid");
        Grid = gridTran.GetComponent<UIGrid>();

        Tips = transform.FindChild("Tips").gameObject;
        TipLabel = Tips.transform.FindChild("Label").GetComponent<UILabel>();
        TipsTweener = Tips.GetComponent<UITweener>();
        // SetOnFinished replaces all finish callbacks with OnTipFinish. RecorderVideo later
        // appends to this list, and StartRecorder puts this single callback back.
        TipsTweener.SetOnFinished(OnTipFinish);

        Transform jidanButton = gridTran.FindChild("JidanButton");
        UIEventListener.Get(jidanButton.gameObject).onClick = OnClickJidanButton;

        Transform BianPao = LeftRoot.FindChild("BianPao");
        BianPaoTweener = BianPao.GetComponent<UITweener>();

        foreach (Transform item in BianPao)
        {
            UIEventListener.Get(item.gameObject).onClick = OnClickBianPaoItemButton;
        }

        Transform Video = LeftRoot.FindChild("Video");
        VideoTweener = Video.GetComponent<UITweener>();
        foreach (Transform item in Video)
        {
            UIEventListener.Get(item.gameObject).onClick = OnClickVideoBtn;
        }

        // YanHuaButton is a child of BianPao, so the loop above already gave it the item handler.
        // This later assignment replaces that handler, which only works while it runs after the
        // loop.
        Transform yanhuaButton = gridTran.parent.FindChild("BianPao").FindChild("YanHuaButton");
        Transform bianpaoButton = gridTran.FindChild("BianPaoButton");
        UIEventListener.Get(yanhuaButton.gameObject).onClick = OnClickYanHuaButton;
        UIEventListener.Get(bianpaoButton.gameObject).onClick = OnClickBianPaoButton;

        Transform screenButton = gridTran.transform.FindChild("ScreenButton");
        UIEventListener.Get(screenButton.gameObject).onClick = OnClickScreenButton;

        Transform changeButton = gridTran.transform.FindChild("ChangeButton");
        UIEventListener.Get(changeButton.gameObject).onClick = (go) =>
        {
            ChangeCamera.Instance.Change();
        };

        Transform audioButton = gridTran.FindChild("AudioButton");
        AudioButton = audioButton.GetComponent<UISprite>();
        UIEventListener.Get(audioButton.gameObject).onClick = OnClickAudioButton;
        // Sets the sprite to match the audio state that is current at startup.
        SetAudioSwitch(AudioManager.Instance.SwitchAll);


        Transform videobutton = gridTran.FindChild("VideoButton");
        UIEventListener.Get(videobutton.gameObject).onClick = OnClickVideoButton;
        VideoTime = transform.FindChild("VideoTime").GetComponent<UILabel>();

        Transform backbutton = gridTran.FindChild("BackButton");
        UIEventListener.Get(backbutton.gameObject).onClick = OnClickBackButton;

        gongjiObjs.Add(jidanButton.gameObject);
        uiDic.Add("GongJi", gongjiObjs);

        xiaohaiObjs.Add(yanhuaButton.gameObject);
        xiaohaiObjs.Add(bianpaoButton.gameObject);
        xiaohaiObjs.Add(BianPao.gameObject);
        uiDic.Add("XiaoHai", xiaohaiObjs);


    }

    void Update()
    {
        if (bStartRecorder)
        {
            m_time += Time.deltaTime;

            // The label only updates while m_time is below videoSec (11), whatever clip length was
            // chosen. The zero is padded by hand: 7.3 gives "00:00:07" and 10.5 gives "00:00:10".
            if (m_time < videoSec)
            {
                if (m_time < 10)
                {
                    VideoTime.text = string.Format("00:00:0{0}", (int)m_time);
                }
                else
                {
                    VideoTime.text = string.Format("00:00:{0}", (int)m_time);
                }
            }
        }
    }

    private void OnClickJidanButton(GameObject go)
    {
        Debug.Log("OnClickJidanButton");
        Ji.Instance.OnCreatEgg();
    }

    private bool BianPaoDown = false;

    private void OnClickYanHuaButton(GameObject go)
    {
        Children.Instance.PlayYanHua();
        // Playing fireworks also retracts the BianPao panel.
        SetBianPaoActive(false);
    }
    private void OnClickBianPaoButton(GameObject go)
    {
        SetBianPaoActive(!BianPaoDown);
    }
    private void SetBianPaoActive(bool active)
    {
        // Returning when the state already matches keeps the flag and the tween direction in step.
        // Calling it with false while the panel is up does nothing.
        if (active == BianPaoDown)
            return;

        // Past the guard, active differs from BianPaoDown, so flipping the flag sets it to active.
        BianPaoDown = !BianPaoDown;

        if (active)
        {
            this.BianPaoTweener.PlayForward();
        }
        else
        {
            this.BianPaoTweener.PlayReverse();
        }
    }

    private bool VideoDown = false;
    private void OnClickVideoButton(GameObject go)
    {
        SetVideoActive(!VideoDown);
    }
    private void SetVideoActive(bool active)
    {
        if (active == VideoDown)
            return;

        // Same guard-and-flip pattern as SetBianPaoActive, applied to the video panel.
        VideoDown = !VideoDown;

        if (active)
        {
            this.VideoTweener.PlayForward();
        }
        else
        {
            this.VideoTweener.PlayReverse();
        }
    }
    private void OnClickBianPaoItemButton(GameObject go)
    {
        // The clicked item's GameObject name is passed on unchanged.
        Children.Instance.PlayBianPao(go.name);
    }

    private void OnClickBackButton(GameObject go)
    {
        AudioManager.Instance.StopMusic();
        CardImageTarget.HideCurObj();
    }

    private float videoSec = 11;
    private void OnClickVideoBtn(GameObject InGo)
    {
        // The button name must parse as an integer, or Convert.ToInt32 throws FormatException. A
        // button named "10" records for 10 seconds.
        recorderVideoTime = Convert.ToInt32(InGo.name);
        RecorderVideo();
    }

    private float recorderVideoTime = 0;
    private void RecorderVideo()
    {
        // Ignores clicks while recording or while the start tip is still playing.
        if (bStartRecorder || bLockVideo)
        {
            return;
        }

        if (cn.sharerec.ShareREC.IsAvailable())
        {
            
            bLockVideo = true;

            // AddOnFinished appends, so OnTipFinish still hides the tip. Recording starts only
            // once that tip tween ends.
            this.TipsTweener.AddOnFinished(delegate {  
                StartCoroutine(StartRecorder());
            });

            ShowTip("录像即将开始\n" + recorderVideoTime + " 秒后自动结束");
            
        }
        else
        {
            ShowTip("当前设备不支持录像");
        }

        Debug.Log("OnClickStartButoon");
    }

    IEnumerator StartRecorder()
    {
        // Moves the overlay off-screen, then yields one frame so a frame without it is drawn
        // before capture starts.
        CloseAll();

        yield return 0;

        cn.sharerec.ShareREC.StartRecorder();

        m_time = 0;
        bStartRecorder = true;
        VideoTime.gameObject.SetActive(true);

        // The clip lasts the seconds that the pressed button's name carries, as the tip says.
        yield return new WaitForSeconds(recorderVideoTime);

        cn.sharerec.ShareREC.StopRecorder();
        RestoreAll();

        ShowTip("录像完成\n请去相册查看");


        // Removes the start-recording delegate. Otherwise the next tip to finish would start
        // another recording.
        TipsTweener.SetOnFinished(OnTipFinish);

        bLockVideo = false;
        bStartRecorder = false;
        VideoTime.gameObject.SetActive(false);
    }

    public void ShowTip(string content)
    {
        // Resetting before playing restarts the tween even if a tip is already showing.
        // OnTipFinish hides the tip when the tween ends.
        Tips.SetActive(true);
        this.TipsTweener.ResetToBeginning();
        this.TipsTweener.PlayForward();
        TipLabel.text = content;
    }
    void OnTipFinish()
    {
        Tips.SetActive(false);
    }


    private void OnClickScreenButton(GameObject go)
    {

        Camera cam = Camera.main;
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);

        // Create a render texture matching the main camera's current aspect ratio.
        RenderTexture renderTexture =
                   new RenderTexture((int)rect.width,
                        (int)rect.height, 1);

        // render the camera's view.
        cam.targetTexture = renderTexture;
        cam.Render();

        // ReadPixels copies from the active RenderTexture, so that texture must be set active
        // before reading.
        RenderTexture.active = renderTexture;
        Texture2D screenShotNew = new Texture2D((int)rect.width,
                (int)rect.height,
                TextureFormat.RGB24, false, true);

        // read the screen buffer into the new Texture2D
        screenShotNew.ReadPixels(rect, 0, 0);
        // Apply uploads the pixels that were read. This runs before the render target is released.
        screenShotNew.Apply();

        // clean up.
        cam.targetTexture = null;
        RenderTexture.active = null;
        UnityEngine.Object.Destroy(renderTexture);

        byte[] bytes = screenShotNew.EncodeToJPG();
        UnityEngine.Object.Destroy(screenShotNew);

        // ToFileTimeUtc counts 100-nanosecond ticks, so two shots give distinct names unless taken
        // within the same tick.
        string filename = DateTime.UtcNow.ToFileTimeUtc() + ".jpg";
        string filePath = Application.persistentDataPath + "/" + filename;
        string dirPath = "/mnt/sdcard/DCIM/Camera";
        // Creates the camera folder if it does not exist before writing the file.
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
        filePath = dirPath + "/" + filename;
        File.WriteAllBytes(filePath, bytes);

        Debug.Log(
                    string.Format(   
                    "截屏了一张照片: {0}", filePath));

        //刷新缓存
        using (AndroidJavaClass AC = new AndroidJavaClass("com.symebex.ruanzhandakengbi.Tortelix"))
        {
            // Calls the static Java method "save" with the file name and full path.
            AC.CallStatic("save", filename, filePath);
        }
        
        ShowTip("拍照完成\n请去相册查看");
    }

    private void OnClickAudioButton(GameObject go)
    {
        // Flips the global switch and then redraws the sprite from the new value.
        AudioManager.Instance.SwitchAll = !AudioManager.Instance.SwitchAll;
        SetAudioSwitch(AudioManager.Instance.SwitchAll);
    }
    private void SetAudioSwitch(bool adioSwitch)
    {
        this.AudioButton.spriteName = adioSwitch ? "shengyin_kai" : "shengyin_guan";
    }


    public void ShowView(string UIName)
    {
        // Retracts the BianPao panel first. Every list whose key differs from UIName is hidden, so
        // an unknown name hides them all.
        SetBianPaoActive(false);

        foreach (var item in uiDic)
        {
            if (item.Key.Equals(UIName))
            {
                foreach (var go in item.Value)
                {
                    go.SetActive(true);
                }
            }
            else
            {
                foreach (var go in item.Value)
                {
                    go.SetActive(false);
                }
            }
        }

        // Re-lays the grid so the visible buttons close up the gaps left by hidden ones.
        Grid.Reposition();
    }

    public void CloseAll()
    {
        // Hides the overlay by moving it far off-screen rather than deactivating it, so its
        // objects keep their active state. RestoreAll moves it back to the origin.
        transform.localPosition = new Vector3(100000, 0, 0);
    }

    public void RestoreAll()
    {
        transform.localPosition = Vector3.zero;
    }
    
}
