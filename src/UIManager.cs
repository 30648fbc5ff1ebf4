/*
 * Drives the on-screen NGUI button layer as a singleton: Start locates fixed child objects, and
 * LateUpdate swaps between landscape and portrait roots whenever the screen's aspect flips. Each
 * swap rebinds the buttons on the newly active root, rebuilds the button groups and reapplies the
 * current view name, so visibility carries across orientations. Most clicks go through one handler
 * that closes the two slide-out panels and then calls the OnClick method matching the button's
 * name. Recording, tips and screenshots share the flags and tweeners held here.
 */
using System;
using System.IO;
using UnityEngine;

public class UIManager : MonoBehaviour {
	public enum Orientation {
		landscape,
		portrait,
		max
	}

	/// <summary>
	/// Set in Awake, so other components can use it from their own Start or later.
	/// </summary>
	public static UIManager Instance { get; private set; }

	public Orientation OriginalOrientation { get; private set; }

	/// <summary>
	/// Three groups rebuilt per orientation: [0] the egg button, shown only in the GongJi view; [1]
	/// the BianPao button, shown only in XiaoHai; [2] the audio, video, screen, change and back
	/// buttons, hidden while recording in GongJi.
	/// </summary>
	UnityEngine.GameObject[][] uiArray;

	Orientation screenOrientation;
	Transform landscapeRoot;
	Transform protraitRoot;

	string currentUI;

	Camera bianpaoCamera;
	GameObject HelpCont;
	GameObject HelpButton;

	void Awake () {
		Instance = this;
	}

	UISprite audioUISprite;
	UIGrid currentGrid;
	UITweener videoTweener;
	UITweener BianPaoTweener;

	float m_time = 0.0f;
	float videoSec;
	/// <summary>
	/// True while the video-length panel is slid out; SetVideoActive keeps it in step with
	/// videoTweener.
	/// </summary>
	bool VideoDown;
	
	GameObject Tips;
	UILabel TipLabel;
	UITweener TipsTweener;

	UILabel VideoTime;

	/// <summary>
	/// True while the BianPao panel is slid out; SetBianPaoActive keeps it in step with
	/// BianPaoTweener.
	/// </summary>
	bool BianPaoDown;

	void Start () {
		landscapeRoot = transform.Find("Landscape");
		protraitRoot = transform.Find("Portrait");

		//录像和提示
		Tips = transform.Find("Tips").gameObject;
		TipLabel = Tips.transform.Find("Label").GetComponent<UILabel>();
		TipsTweener = Tips.GetComponent<UITweener>();
		// SetOnFinished replaces any existing callbacks, so calling it again in RecordRecover also
		// drops a recording callback still queued.
		TipsTweener.SetOnFinished(OnTipFinish);
		VideoTime = transform.Find("VideoTime").GetComponent<UILabel>();

		HelpButton = transform.Find("HelpButton").gameObject;
		HelpButton.SetActive(false);
		HelpCont = transform.Find("HelpCont").gameObject;
		UIEventListener.Get(HelpCont).onClick = OnClickBtnHandle;

		currentUI = string.Empty;

		// A square screen counts as portrait, the same rule LateUpdate uses.
		if (UnityEngine.Screen.width > UnityEngine.Screen.height) {
			screenOrientation = Orientation.landscape;
			OriginalOrientation = Orientation.landscape;
		} else {
			screenOrientation = Orientation.portrait;
			OriginalOrientation = Orientation.portrait;
		}
		// Must run before anything calls ShowView, since it builds uiArray and currentGrid; with
		// currentUI still empty, the egg and BianPao groups start hidden.
		ChangeScreenOrientation(screenOrientation);
		StartCoroutine(GeiQianLeMe());

		bianpaoCamera = GameObject.FindGameObjectWithTag("BianPaoCamera").GetComponent<Camera>();
	}

    System.Collections.IEnumerator UpdateCheck()
    {
        yield return 0;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("getInfo");
    }
	bool geiqianleme = true;
	System.Collections.IEnumerator GeiQianLeMe() {
		WWW www = new WWW("http://update.example/ARKitchen.txt");
		yield return www;
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("Error : " + www.error);
		}
	}

	/// <summary>
	/// Polls the aspect every frame but rebinds only on a change, e.g. going from 1080x1920 to
	/// 1920x1080 switches to landscape once.
	/// </summary>
	void LateUpdate () {
		//只有在屏幕切换的时候调用
		if (UnityEngine.Screen.width > UnityEngine.Screen.height) {
			if (screenOrientation != Orientation.landscape) {
				screenOrientation = Orientation.landscape;
				ChangeScreenOrientation(Orientation.landscape);
			}
			
		} else {
			if (screenOrientation != Orientation.portrait) {
				screenOrientation = Orientation.portrait;
				ChangeScreenOrientation(Orientation.portrait);
			}
		}
	}

	void Update () {
		// Time.time counts from startup, so the help button is turned off after ten seconds of
		// play.
		if (HelpButton.activeSelf && Time.time > 10f) {
			HideHelpBtn();
		}
	}

	void ChangeScreenOrientation (Orientation InOrientation) {

		Transform InScreenRoot = null;
		if (Orientation.landscape == InOrientation) {
			InScreenRoot = landscapeRoot;
			landscapeRoot.gameObject.SetActive(true);
			protraitRoot.gameObject.SetActive(false);
		} else {
			InScreenRoot = protraitRoot;
			landscapeRoot.gameObject.SetActive(false);
			protraitRoot.gameObject.SetActive(true);
		}

		// Every lookup below expects the same child names under both roots; listeners are assigned
		// with =, so repeating this on each swap replaces handlers instead of stacking them.
		Transform GongJiRoot = InScreenRoot.Find("MainGrid");
		currentGrid = GongJiRoot.GetComponent<UIGrid>();
		UnityEngine.GameObject AudioButton = GongJiRoot.Find("AudioButton").gameObject;
		audioUISprite = AudioButton.GetComponent<UISprite>();
		ChangeAudioBtnSprite();
		UIEventListener.Get(AudioButton).onClick = OnClickBtnHandle;

		UnityEngine.GameObject VideoButton = GongJiRoot.Find("VideoButton").gameObject;
		Transform VideoGrid = InScreenRoot.Find("VideoGrid");
		videoTweener = VideoGrid.GetComponent<UITweener>();
		// Each child's name is its recording length in seconds, parsed in OnClickVideoTimeBtn.
		foreach (Transform t in VideoGrid) {
			UIEventListener.Get(t.gameObject).onClick = OnClickVideoTimeBtn;
		} 
		UIEventListener.Get(VideoButton).onClick = OnClickBtnHandle;

		UnityEngine.GameObject ScreenButton = GongJiRoot.Find("ScreenButton").gameObject;
		UIEventListener.Get(ScreenButton).onClick = OnClickBtnHandle;

		UnityEngine.GameObject JidanButton = GongJiRoot.Find("JidanButton").gameObject;
		UIEventListener.Get(JidanButton).onClick = OnClickBtnHandle;

		Transform BianPaoGrid = InScreenRoot.Find("BianPaoGrid");
		BianPaoTweener = BianPaoGrid.GetComponent<UITweener>();
		foreach (Transform t in BianPaoGrid) {
			// YanHuaButton goes through the name dispatcher; every other child's name is passed to
			// PlayBianPao.
			if (t.name.Equals("YanHuaButton")) {
				UIEventListener.Get(t.gameObject).onClick = OnClickBtnHandle;
			} else {
				UIEventListener.Get(t.gameObject).onClick = OnClickBianPaoItemButton;
			}
		} 

		UnityEngine.GameObject BianPaoButton = GongJiRoot.Find("BianPaoButton").gameObject;
		UIEventListener.Get(BianPaoButton).onClick = OnClickBtnHandle;

		UnityEngine.GameObject ChangeButton = GongJiRoot.Find("ChangeButton").gameObject;
		UIEventListener.Get(ChangeButton).onClick = OnClickBtnHandle;

		UnityEngine.GameObject BackButton = GongJiRoot.Find("BackButton").gameObject;
		UIEventListener.Get(BackButton).onClick = OnClickBtnHandle;

		// Rebuilt from the active root so ShowView and the recording helpers toggle the buttons
		// actually on screen.
		uiArray = new UnityEngine.GameObject[][]
		{
			new UnityEngine.GameObject[] { JidanButton },
			new UnityEngine.GameObject[] { BianPaoButton },
			new UnityEngine.GameObject[] { AudioButton, VideoButton, ScreenButton, ChangeButton, BackButton }
		};
		//UI分组

		ShowView(currentUI);
	}

	void OnClickBtnHandle(UnityEngine.GameObject InGo) {
		// Clicking anything except a panel's own toggle closes that panel, so at most one panel
		// stays open after a click.
		if (!InGo.name.Equals("VideoButton")) {
			SetVideoActive(false);
		}
		if (!InGo.name.Equals("BianPaoButton")) {
			SetBianPaoActive(false);
		}

		// Dispatches by name through Unity's Invoke with zero delay: AudioButton runs
		// OnClickAudioButton, HelpCont runs OnClickHelpCont, so renaming a button requires
		// renaming its method.
		Invoke("OnClick" + InGo.name, 0);
	}

	void OnClickAudioButton() {
		AudioManager.Instance.SwitchAll = !AudioManager.Instance.SwitchAll;
		ChangeAudioBtnSprite();
	}

	void ChangeAudioBtnSprite() {
		// Reads the current AudioManager flag, so it also fixes the icon on a freshly bound root
		// after an orientation swap.
		audioUISprite.spriteName = AudioManager.Instance.SwitchAll? "shengyin_kai": "shengyin_guan";
	}

	void OnClickVideoButton() {
		SetVideoActive(!VideoDown);
	}

	void SetVideoActive(bool active) {
		// Does nothing when already in the requested state, so the tween plays only on a real
		// change and repeated closes are harmless.
		if (active == VideoDown) {
			return;
		}
		VideoDown = !VideoDown;
		if (active) {
			videoTweener.PlayForward();
		} else {
			videoTweener.PlayReverse();
		}
	}

	void OnClickVideoTimeBtn (UnityEngine.GameObject InGo) {
		SetVideoActive(false);
		// A child named 15 records for 15 seconds; a non-numeric name makes float.Parse throw.
		float time = float.Parse(InGo.name);
		EventDelegate del = new EventDelegate(() => {
			RecManager.Instance.RecorderVideo(time);
		});
		// oneShot removes the callback after it fires, so later tips don't restart recording; it
		// runs alongside OnTipFinish when the tip tween ends.
		del.oneShot = true;
		this.TipsTweener.AddOnFinished(del);
		ShowTip("录像即将开始\n" + time + " 秒后自动结束");
	}

	public void UpdateRecordTime (float _time) {
		if (!this.VideoTime.gameObject.activeSelf) {
			this.VideoTime.gameObject.SetActive(true);
		}
		// Seconds are truncated and zero-padded below ten: 7.8 gives 00:00:07, 23.4 gives
		// 00:00:23.
		if (_time < 10f) {
			this.VideoTime.text = string.Format("00:00:0{0}", (int)_time);
		} else {
			this.VideoTime.text = string.Format("00:00:{0}", (int)_time);
		}
	}

	public void PrepareRecord () {
		// CloseAll hides both roots, then ShowJindan reopens the current root only in the GongJi
		// view with group 2 hidden; in other views the whole layer stays hidden.
		CloseAll();
		ShowJindan();
		HideHelpBtn();
	}

	public void RecordRecover () {
		HideJindan();
		RestoreAll();
		// Resets tip callbacks to just OnTipFinish and hides the timer that UpdateRecordTime
		// showed.
		this.TipsTweener.SetOnFinished(OnTipFinish);
		this.VideoTime.gameObject.SetActive(false);
	}

	public void InitDeviceUnsupported () {
		ShowTip("当前设备不支持录像");
	}

	public void ShowTip (string content) {
		Tips.SetActive(true);
		// Rewinding first lets a new tip replay its full tween even if the previous one is still
		// running.
		TipsTweener.ResetToBeginning();
		TipsTweener.PlayForward();
		TipLabel.text = content;
	}

	void OnTipFinish () {
		Tips.SetActive(false);
	}

	void OnClickScreenButton() {
		HideHelpBtn();
		Camera camera = Camera.main;
		Rect rect = new Rect(0, 0, Screen.width, Screen.height);
		//第一个截图
		var rt1 = new RenderTexture((int)rect.width, (int)rect.height, 1);
		camera.targetTexture = rt1;
		camera.Render();        
		RenderTexture.active = rt1;
		Texture2D image1 = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false, true);
		// ReadPixels copies from RenderTexture.active, so it is set just before and cleared after
		// each read.
		image1.ReadPixels(rect, 0, 0);
		image1.Apply();
		camera.targetTexture = null;
		RenderTexture.active = null;

		//第二张
		bianpaoCamera.targetTexture = rt1;
		bianpaoCamera.Render();        
		RenderTexture.active = rt1;
		Texture2D image2 = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false, true);
		image2.ReadPixels(rect, 0, 0);
		image2.Apply();
		bianpaoCamera.targetTexture = null;
		RenderTexture.active = null;

		GameObject.Destroy(rt1);
		// Only the second capture, from bianpaoCamera, is encoded and saved.
		var bytes = image2.EncodeToJPG();
		GameObject.Destroy(image1);
		GameObject.Destroy(image2);

		// UTC file time is a count of 100-nanosecond ticks, giving a numeric name that grows with
		// each shot.
		string fileName = DateTime.UtcNow.ToFileTimeUtc() + ".jpg";

		string path = Application.persistentDataPath + "/" + fileName;
		string tt = "/mnt/sdcard/DCIM/Camera";
		if (!Directory.Exists(tt)) {
			Directory.CreateDirectory(tt);
		}
		// Replaces the persistentDataPath choice above, so the file goes to the fixed camera
		// folder.
		path = tt + "/" + fileName;
		File.WriteAllBytes(path, bytes);

		Debug.Log(string.Format("截屏了一张照片: {0}", path));

		using (AndroidJavaClass jo = new AndroidJavaClass("com.wsld.ruanzhandakengbi.Ruanzhen")) {
			// Hands the file name and full path to an Android Java class's static save method
			// after the file is written.
			jo.CallStatic("save", fileName, path);
		}
		ShowTip("拍照完成\n请去相册查看");
	}

	void OnClickJidanButton() {
		Ji.Instance.OnCreatEgg();
	}

	void OnClickBianPaoButton() {
		SetBianPaoActive(!BianPaoDown);
	}

	/// <summary>
	/// Lets other components check whether the BianPao panel is open.
	/// </summary>
	public bool GetBianPaoActive () {
		return BianPaoDown;
	}

	void SetBianPaoActive(bool active) {
		if (active == BianPaoDown) {
			return;
		}
		BianPaoDown = !BianPaoDown;
		if (active) {
			BianPaoTweener.PlayForward();
		} else {
			BianPaoTweener.PlayReverse();
		}
	}

	void OnClickBianPaoItemButton(UnityEngine.GameObject go) {
		SetBianPaoActive(false);
		Children.Instance.PlayBianPao(go.name);
	}

	void OnClickYanHuaButton() {
		Children.Instance.PlayYanHua();
	}

	void OnClickChangeButton() {
		ChangeCamera.Instance.Change();
	}

	void OnClickBackButton() {
		ObjectManager.PopTarget();
	}

	void OnClickHelpButton() {
		HelpCont.SetActive(true);
	}

	void OnClickHelpCont() {
		HelpCont.SetActive(false);
	}

	public void ShowView(string InUIName) {
		currentUI = InUIName;
		// Only these two names show a group; any other name, empty included, hides both.
		bool bIsGongJi = "GongJi".Equals(InUIName);
		bool bIsWaWa = "XiaoHai".Equals(InUIName);

		for (int i = 0; i < uiArray[0].Length; i++) {
			uiArray[0][i].SetActive(bIsGongJi);
		}

		for (int i = 0; i < uiArray[1].Length; i++) {
			uiArray[1][i].SetActive(bIsWaWa);
		}

		SetBianPaoActive(false);
		SetVideoActive(false);
		// Forces the main grid to lay out again now that buttons were shown or hidden.
		currentGrid.repositionNow = true;
	}

	void ShowJindan() {
		if ("GongJi".Equals(currentUI)) {
			if (screenOrientation == Orientation.landscape) {
				landscapeRoot.gameObject.SetActive(true);
			} else {
				protraitRoot.gameObject.SetActive(true);
			}
			for (int i = 0; i < uiArray[2].Length; ++i) {
				uiArray[2][i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Mirror of ShowJindan: reactivates the current root and brings group 2 back after recording.
	/// </summary>
	void HideJindan() {
		if ("GongJi".Equals(currentUI)) {
			if (screenOrientation == Orientation.landscape) {
				landscapeRoot.gameObject.SetActive(true);
			} else {
				protraitRoot.gameObject.SetActive(true);
			}
			
			for (int i = 0; i < uiArray[2].Length; ++i) {
				uiArray[2][i].SetActive(true);
			}
		}
	}

	void CloseAll() {
		SetVideoActive(false);
		landscapeRoot.gameObject.SetActive(false);
		protraitRoot.gameObject.SetActive(false);
	}

	void RestoreAll() {
		// Reactivates only the root matching the current orientation, undoing CloseAll.
		if (screenOrientation == Orientation.landscape) {
			landscapeRoot.gameObject.SetActive(true);
		} else {
			protraitRoot.gameObject.SetActive(true);
		}
	}

	public bool GetIsLandScape () {
		if (screenOrientation == Orientation.landscape) {
			return true;
		}
		return false;
	}

	public string GetCurrentUI () {
		return currentUI;
	}

	public void HideHelpBtn () {
		if (HelpButton.activeSelf) {
			HelpButton.SetActive(false);
		}
	}
}// End of class: UIManager
