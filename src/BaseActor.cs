/*
 * Drives an actor through a table of enter, update and exit callbacks, with one set per eCmd
 * state. Init clears the table, so subclasses must call RegistState after Init. ChangeState then
 * runs the old state's exit callback and the new state's enter callback. Each frame, UpdateObj
 * calls the current state's update callback with the frame delta. The animation helpers use the
 * Animator fetched from the same object in Init, so they also need Init to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseActor : BaseObject{
    protected eCmd m_CurState;
    protected eCmd m_PrevState;
    protected BaseCtrl m_Ctrl;
    protected Vector3 m_Direction;
    protected Animator animator;
    protected float m_StateTimer;
    protected object[] m_Curparam;
    /// <summary>
    /// Holds one StateFunc per state. A state with no entry simply does nothing, because every
    /// lookup checks ContainsKey first.
    /// </summary>
    protected Dictionary<eCmd, StateFunc> m_StateFunc = new Dictionary<eCmd, StateFunc>();

    public override void Init(string objName)
    {
        base.Init(objName);

        m_StateFunc.Clear();
        m_CurState = eCmd.None;
        m_PrevState = eCmd.None;
        m_StateTimer = 0.0f;
        m_Curparam = null;
        animator = GetComponent<Animator>();
    }
    protected override void UpdateObj(float delta)
    {
        base.UpdateObj(delta);
        if (m_StateFunc.ContainsKey(m_CurState) && m_StateFunc[m_CurState].updateFunc != null)
        {
            m_StateFunc[m_CurState].updateFunc(delta);
        }
    }
  
    public void Turn(Vector3 targetPos, float duration = 0)
    {
        // The offset keeps its vertical part, so a target above or below the actor also tilts it.
        // For example, an actor at the origin with a target at (0,0,5) ends up facing +Z.
        var dir = targetPos - this.transform.position;
        Quaternion quaternion = Quaternion.LookRotation(dir);
        this.transform.rotation = quaternion;
        m_Direction = dir;
    }

    #region StateMachine
    protected void RegistState(eCmd state, StateFunc.EnterFunc enter, StateFunc.UpdateFunc update = null, StateFunc.ExitFunc exit = null)
    {
        StateFunc stateFunc = new StateFunc();
        stateFunc.enterFunc = enter;
        stateFunc.updateFunc = update;
        stateFunc.exitFunc = exit;

        // Registering a state a second time replaces its callbacks instead of throwing.
        if (m_StateFunc.ContainsKey(state))
            m_StateFunc[state] = stateFunc;
        else
            m_StateFunc.Add(state, stateFunc);
    }
    public void ChangeState(eCmd state, params object[] param)
    {
        m_Curparam    = param;
        eCmd cur_state  = m_CurState;   // for protect when call exitFunc
        m_PrevState     = cur_state;
        // The current state is switched before the exit callback runs, so exit code already sees
        // the new state in m_CurState.
        m_CurState      = state;
        if (m_StateFunc.ContainsKey(m_PrevState) && m_StateFunc[m_PrevState].exitFunc != null)
            m_StateFunc[cur_state].exitFunc();
        if (m_StateFunc.ContainsKey(m_CurState) && m_StateFunc[m_CurState].enterFunc != null)
        {
            Debug.Log("Enter " + state);
            // The enter callback receives the same params that stay in m_Curparam, where later
            // update callbacks can read them.
            m_StateFunc[m_CurState].enterFunc(param);
        }
        // The timer resets after the enter callback runs, so any value the enter callback writes
        // to m_StateTimer is overwritten.
        m_StateTimer = 0.0f;
    }
    #endregion

    #region Animation

    public void PlayFloatAnim(string condition, float value, float speed = 1.0f)
    {
        // Animator.speed applies to the whole animator, not just this parameter, and it stays set
        // for later clips.
        animator.speed = speed;
        animator.SetFloat(condition, value);
    }
    public void PlayIntAnim(string condition, int value, float speed = 1.0f)
    {
        animator.speed = speed;
        animator.SetInteger(condition, value);
    }
    public void PlayTriggerAnim(string condition, float speed = 1.0f)
    {
        animator.speed = speed;
        // Plays the named state on layer 0 from its start, restarting it if it is already playing.
        // No trigger parameter is set.
        animator.Play(condition, 0, 0.0f);
    }

    #endregion

    public bool IsActive
    {
        // activeSelf ignores parents, so this stays true even while an inactive parent hides the
        // object.
        get { return this.gameObject.activeSelf; }
    }
}
