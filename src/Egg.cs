/*
 * Settles an Egg once it nearly stops: X and Z rotation are frozen and eased back to the spawn
 * rotation. On the first such frame, Ji is sent to its position with ZhuoDan as the follow-up.
 * Between sound animations it loops random daiji clips.
 */
using System;
using UnityEngine;

public class Egg : MonoBehaviour
{
    private Rigidbody rd;
    private Quaternion mRotation;
    private Animator animator;

    private bool bSendMessage;

    private bool isSound;
    void Awake()
    {
        rd = GetComponent<Rigidbody>();
        mRotation = transform.rotation;
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        // A sqrMagnitude under 0.5 is a speed below about 0.71 units per second.
        if (rd.velocity.sqrMagnitude < 0.5f)
        {
            rd.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            transform.rotation = Quaternion.LerpUnclamped(transform.rotation, mRotation, Time.deltaTime * 5);
            if (!bSendMessage)
            {
                bSendMessage = true;
                MoveTo_MsgData msg = new MoveTo_MsgData
                {
                    targetPos = transform.position,
                    nextCmd = eCmd.ZhuoDan,
                };
                Ji.Instance.OnMsg_ZhuoDan(msg);
            }
        }

        AnimatorStateInfo after = animator.GetCurrentAnimatorStateInfo(0);
        if (!isSound)
        {
            if (after.IsName("poke") && after.normalizedTime > 0.95f)
            {
                // Integer Random.Range excludes 3, so this picks daiji0 to daiji2.
                animator.Play("daiji" + UnityEngine.Random.Range(0, 3));
            }
            if (after.IsTag("daiji") && after.normalizedTime > 0.95f)
            {
                animator.Play("daiji" + UnityEngine.Random.Range(0, 3));
            }
        }
    }

    public void EndXjSound()
    {
        isSound = false;
    }
    /// <summary>
    /// CancelInvoke runs first, so each call restarts the 15-second window in which daiji cycling
    /// is paused.
    /// </summary>
    public void PlayXJSoundAnim()
    {
        CancelInvoke("EndXjSound");
        animator.CrossFade("daiji0", 0.5f);
        isSound = true;
        float length = 15f;
        Invoke("EndXjSound", length);
    }
}
