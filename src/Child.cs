/*
 * Drives a child character through a state machine. Init registers enter, update and exit
 * callbacks for each eCmd state, plus message handlers that store message values in fields before
 * calling ChangeState. The state callbacks then read those fields. Timed states add each frame's
 * delta to m_StateTimer and return to Idle once their limit passes. MoveTo pushes the Rigidbody
 * toward m_MoveToPos and then switches to the command that was passed as its state parameter.
 * Marker objects in E_jiantouList are shown on entry and hidden on exit, chosen by
 * m_currentdianji.
 */
using UnityEngine;
using System.Collections.Generic;
public class Child:BaseActor
{
	private AudioSource m_audio;

	private bool isplayed;

	private bool m_canbreakMove;

	private Vector3 m_MoveToPos;

	private float m_MoveSpeed=1;

	private float m_zouSpeed=1;

	private float m_paoSpeed=2;

	private List<GameObject> E_jiantouList;

	private int m_currentdianji;

	private GameObject YanHua;

	private Quaternion PlayRot;

	private GameObject ChunLian;

	private Vector3 m_ClickPos;

	private string BianPanName;

	private float bianpaoTime;

	private float chunlianTime;

	private float jugongTime;

	private float jgStartTime;

	public bool IsWaiting
	{
		get{ return this.m_CurState == eCmd.Waiting;}
	}
	
	
	/// <summary>
	/// True only while the couplet state runs.
	/// </summary>
	public bool IsLock
	{
		get{ return this.m_CurState == eCmd.ChunLian;}
	}
	
	public override void Init(string objName)
	{
		base.Init (objName);
		
		RegistState (eCmd.Idle, Idle_Enter, null, null);
		RegistState (eCmd.MoveTo, MoveTo_Enter, MoveTo_Update, MoveTo_Exit);
		RegistState (eCmd.YanHua, YanHua_Enter, YanHua_Update, YanHua_Exit);
		RegistState (eCmd.BianPao, BianPao_Enter, BianPao_Update, BianPao_Exit);
		RegistState (eCmd.ChunLian, ChunLian_Enter, ChunLian_Update, ChunLian_Exit);
		RegistState (eCmd.JuGong, JuGong_Enter, JuGong_Update, JuGong_Exit);
		RegistState (eCmd.Waiting, Waiting_Enter, null, Waiting_Exit);
		RegistState (eCmd.ClickYH, ClickYH_Enter, ClickYH_Update, ClickYH_Exit);
		RegisterMsgHandler (eCmd.Idle, OnMsg_Idle);
		RegisterMsgHandler (eCmd.MoveTo, OnMsg_MoveTo);
		RegisterMsgHandler (eCmd.BianPao, OnMsg_BianPao);
		RegisterMsgHandler (eCmd.ChunLian, OnMsg_ChunLian);
		RegisterMsgHandler (eCmd.JuGong, OnMsg_JuGong);
		RegisterMsgHandler (eCmd.ClickYH, OnMsg_ClickYH);
		
		Children.Instance.InitChildSounds ();
	}

	
	/// <summary>
	/// Init runs every time the object is enabled, and the transform is reset to the parent's
	/// origin.
	/// </summary>
	void OnEnable()
	{
		Init("xiaohai");
		m_canbreakMove=false;
		this.transform.localPosition=Vector3.zero;
		this.transform.localRotation=Quaternion.identity;
	}
	
	void OnDisable()
	{
		// Unity's bool conversion is false both when YanHua was never assigned and when its object
		// was destroyed.
		if((bool)YanHua)
			YanHua.SetActive (false);
		// m_currentdianji still holds the index of the marker used most recently, so this hides
		// whichever marker the last state showed.
		if(E_jiantouList[m_currentdianji])
		           E_jiantouList[m_currentdianji].SetActive(false);
			this.gameObject.GetComponent<Rigidbody> ().velocity = Vector3.zero;
		AudioSource ce=GetComponent<AudioSource>();
		if(ce!=null)
			 GameObject.Destroy(ce);
	}

	private void Awake(){

		m_audio=this.GetComponent<AudioSource>();

		ChunLian=this.transform.Find("chunlian").gameObject;

		E_jiantouList=new List<GameObject>();
		// Index 0 is the move-target arrow. Indices 1 to 4 load "Prefabs/E_dianji01" through
		// "Prefabs/E_dianji04", the click effects that ClickYH picks from.
		for(int i=0;i<5;i++)
		{
			if(i==0)
			  {
				E_jiantouList.Add(ObjectManager.GetUniObj("Effects/E_jiantou"));
			}else{
				E_jiantouList.Add(ObjectManager.GetUniObj("Prefabs/E_dianji0"+i.ToString()));
			}
		}
	}

	private void Idle_Enter(object[] param)
	{
		PlayTriggerAnim ("daiji", 1);
		
		ChunLian.SetActive(false);
		
		this.gameObject.GetComponent<Rigidbody> ().velocity = Vector3.zero;
	}




	

	private void MoveTo_Enter(object[] param)
	{
		// Targets under 2.2 units away are walked to at m_zouSpeed (1); anything farther is run to
		// at m_paoSpeed (2). For example, a target 3 units away plays "pao" at speed 2.
		if (Vector3.Distance (this.transform.position, m_MoveToPos) <2.2f) {
			PlayTriggerAnim ("zou", 1);
			m_MoveSpeed = m_zouSpeed;
		} else {
			PlayTriggerAnim ("pao", 1);
			m_MoveSpeed=m_paoSpeed;
		}
		
		m_currentdianji=0;
		
		E_jiantouList [m_currentdianji].SetActive (true);
		
		E_jiantouList [m_currentdianji].transform.position = m_MoveToPos;
	}
	
	private int Get_Random_Dianji(int start,int end)
	{
		return Random.Range (start, end);
	}

	private void MoveTo_Update(float delta)
	{
		// Arrival means within 0.02 units. m_Curparam[0] is the follow-up command that
		// OnMsg_MoveTo passed to ChangeState. The facing snaps to PlayRot unless that command is
		// Idle.
		if (Vector3.Distance (this.transform.position, m_MoveToPos) <= 0.02f) {
			eCmd toNextCmd = (eCmd)m_Curparam [0];
			if(toNextCmd!=eCmd.Idle)
			   this.transform.rotation=PlayRot;
			this.ChangeState(toNextCmd);

		} else {
			// The direction is normalized and recomputed every update, so speed stays constant
			// whatever the distance.
			Vector3 tPos = m_MoveToPos - this.transform.position;
			
			tPos.Normalize ();
			this.gameObject.GetComponent<Rigidbody> ().velocity = tPos * m_MoveSpeed;
		}
	}
	
	private void MoveTo_Exit()
	{
		E_jiantouList[m_currentdianji].SetActive(false);

		this.gameObject.GetComponent<Rigidbody> ().velocity = Vector3.zero;
	}
	




	private void YanHua_Enter(object[] param)
	{
		PlayTriggerAnim ("kanyanhua", 1);
		YanHua=ObjectManager.GetUniObj("Prefabs/E_yanhua");

		// The fireworks object sits at the local origin of Children.Instance.PlayPos, at unit
		// scale. Entering this state also clears and unlocks the firecrackers.
		YanHua.transform.parent=Children.Instance.PlayPos;
		YanHua.transform.localScale=Vector3.one;
		YanHua.transform.localPosition=Vector3.zero;
		
		YanHua.SetActive (true);

		Children.Instance.DestroyBianPao();
		Children.Instance.SetBianPaoUnLock();
		
		AudioManager.Instance.PlaySound("lihua",YanHua,true);
	}
	
	private void YanHua_Update(float delta)
	{
		m_StateTimer += delta;

		// Both checks run on the same frame. From 12 s the actor is held at a 40-degree local yaw,
		// and after 50 s it returns to Idle.
		if (m_StateTimer > 50f)
			this.ChangeState (eCmd.Idle);

		if(m_StateTimer>12f)
		{
			this.transform.localEulerAngles=new Vector3(0,40,0);
		}
	}

	private void YanHua_Exit()
	{
		YanHua.SetActive (false);
	}

	
	
	
	
	
	
	
	
	
	
	private void BianPao_Enter(object[] param)
	{
		PlayTriggerAnim ("kanyanhua", 1);
	}
	
	private void BianPao_Update(float delta)
	{

		m_StateTimer += delta;
		
		// bianpaoTime comes from the BianPao message and is set before this state is entered.
		if (m_StateTimer > bianpaoTime)
			this.ChangeState (eCmd.Idle);
	}
	
	private void BianPao_Exit()
	{
		Children.Instance.DestroyBianPao ();
	}
	



	
	private void Waiting_Enter(object[] param)
	{
		PlayTriggerAnim ("daiji", 1);
		
	}
	
	private void Waiting_Exit()
	{

	}


	



	private void ChunLian_Enter(object[] param)
	{
		m_canbreakMove=false;

		ChunLian.SetActive (true);
		PlayTriggerAnim ("chunlian", 1);

		// The state lasts exactly the clip length returned by PlaySound. Music is paused for that
		// time and resumed in ChunLian_Exit.
		chunlianTime=AudioManager.Instance.PlaySound("Click0").length;

		AudioManager.Instance.PauseMusic();
	}
	
	private void ChunLian_Update(float delta)
	{
		m_StateTimer += delta;
		
		if (m_StateTimer > chunlianTime)
			this.ChangeState (eCmd.Idle);
	}
	
	private void ChunLian_Exit()
	{
		ChunLian.SetActive (false);

		AudioManager.Instance.StopSound ();
		AudioManager.Instance.UnPauseMusic ();
		
	}
	













	private void JuGong_Enter(object[] param)
	{
		m_canbreakMove=false;
		ChunLian.SetActive (false);
		PlayTriggerAnim ("daiji", 1);

		this.transform.rotation = this.transform.parent.rotation;
		
		// The clip is named by param[0], the audioName from OnMsg_JuGong. The state ends after the
		// clip length plus jgStartTime: a 3 s clip with startTime 1.5 ends at 4.5 s.
		float t=AudioManager.Instance.PlaySound(param[0].ToString(),this.gameObject,false,jgStartTime).length;

		jugongTime=t+jgStartTime;

		AudioManager.Instance.PauseMusic ();
	}
	
	private void JuGong_Update(float delta)
	{
		
		m_StateTimer += delta;

		// Once the timer passes jgStartTime the bow animation is triggered. jgStartTime is then
		// pushed to jugongTime + 1000 (for example 1004.5), so the bow is not triggered again
		// before the state ends.
		if (m_StateTimer > jgStartTime) {
			
			PlayTriggerAnim("jugong",1);

			jgStartTime=jugongTime+1000f;
		}
		
		if (m_StateTimer > jugongTime)
			this.ChangeState (eCmd.Idle);


	}
	
	private void JuGong_Exit()
	{
		AudioManager.Instance.StopSound (this.gameObject);
		AudioManager.Instance.UnPauseMusic ();

	}
	
	
	
	
	
	
	
	
	
	
	private void ClickYH_Enter(object[] param)
	{
		
		PlayTriggerAnim ("kanyanhua", 1);

		// Random.Range with ints excludes the upper bound, so the result is 1 to 4 and never the
		// move arrow at index 0.
		m_currentdianji = Get_Random_Dianji (1, 5);

		E_jiantouList [m_currentdianji].SetActive (true);
		E_jiantouList [m_currentdianji].transform.position = m_ClickPos;
	}
	
	private void ClickYH_Update(float delta)
	{
		
		m_StateTimer += delta;
		
		if (m_StateTimer > 2f)
			this.ChangeState (eCmd.Idle);
	}
	
	private void ClickYH_Exit()
	{
		E_jiantouList [m_currentdianji].SetActive (false);
	}





	
	
	public void OnMsg_Idle(IBaseMsgData bmd)
	{
		ChangeState (eCmd.Idle);
	}
	
	public void OnMsg_MoveTo(IBaseMsgData bmd)
	{		
		// Move messages are ignored while layer 0's current animator state is tagged "lock",
		// unless the previous move allowed breaking.
		if(animator.GetCurrentAnimatorStateInfo (0).IsTag("lock") && !m_canbreakMove)
		   return;

		MoveTo_MsgData mmd = (MoveTo_MsgData)bmd;

		BianPanName = mmd.sender;

		Turn (mmd.targetPos, 0.2f);

		m_MoveToPos = mmd.targetPos;

		PlayRot = mmd.targetRot;

		// A move is breakable only when its follow-up is Idle. ChunLian_Enter and JuGong_Enter
		// clear this again.
		m_canbreakMove = bmd.GetNextCmd()==eCmd.Idle?true:false;
		
		ChangeState (eCmd.MoveTo, bmd.GetNextCmd ());

	}
	
	public void OnMsg_ChunLian(IBaseMsgData bmd)
	{
		ChangeState (eCmd.ChunLian);
	}
	
	public void OnMsg_JuGong(IBaseMsgData bmd)
	{
		JuGong_MsgData d = (JuGong_MsgData)bmd;

		// This must be set before ChangeState, because JuGong_Enter reads jgStartTime to compute
		// jugongTime.
		jgStartTime = d.startTime;

		ChangeState (eCmd.JuGong, d.audioName);
	}

	
	public void OnMsg_BianPao(IBaseMsgData bmd)
	{
		bianpaoTime = ((BianPao_MsgData)bmd).time;
		ChangeState (eCmd.BianPao);
	}

	public void OnMsg_ClickYH(IBaseMsgData bmd)
	{
		// The click reuses MoveTo_MsgData but only uses targetPos: the actor turns toward the
		// click without moving.
		MoveTo_MsgData mmd = (MoveTo_MsgData)bmd;
		m_ClickPos=mmd.targetPos;
		Turn (mmd.targetPos, 0.2f);
		ChangeState (eCmd.ClickYH);
	}
}
