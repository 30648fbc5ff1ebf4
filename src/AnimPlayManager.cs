/*
 * Replays one Animator state on a timer. Start schedules PlayAnim, which resumes playback and
 * shows q. Update freezes the animator and hides q when the named state nears the end of a cycle.
 */
using UnityEngine;

public class AnimPlayManager : MonoBehaviour {
	[SerializeField]
	public float animPlaySpaceTime;

	/// <summary>
	/// 初始播放的间隔时间
	/// </summary>
	[SerializeField]
	public float animPlayStartTime;

	[SerializeField]
	public string animName;
	/// <summary>
	/// 传入3D Model进行控制
	/// </summary>
	public GameObject q;

	private Animator anim;//默认动画机为Base Layer，只有一层

	private bool isPause = false;

	void Start () {
		anim = transform.GetComponent<Animator>();
		if (anim != null )
		{
			// With a start time of 2 and a spacing of 5, PlayAnim runs at 2, 7 and 12 seconds;
			// nothing is scheduled when no Animator is found.
			InvokeRepeating ("PlayAnim",animPlayStartTime, animPlaySpaceTime);
		}
		
	}

	void Update () {
		if (anim != null) {
		AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo (0);
		if (!isPause && state.IsName(animName) && (state.normalizedTime % 1) > 0.99f) {
			anim.speed = 0;
			isPause = true;
			q.SetActive(false);
		}
		// Clearing isPause once the cycle fraction wraps below 0.01 allows the next pause.
		if (state.IsName(animName) && (state.normalizedTime % 1) < 0.01f && isPause) {
			isPause = false;
		}
		}
	}

	private void PlayAnim(){
		anim.speed = 1;
		q.SetActive (true);
	}
}
