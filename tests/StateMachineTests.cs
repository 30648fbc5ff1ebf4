using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StateMachineTests
{
    class Actor : BaseActor
    {
        public readonly List<string> calls = new List<string>();

        public void Setup()
        {
            Init("actor");
            RegistState(eCmd.Idle, p => calls.Add("enter Idle"), d => calls.Add("update Idle"), () => calls.Add("exit Idle, now " + m_CurState));
            RegistState(eCmd.MoveTo, p => calls.Add("enter MoveTo " + p[0]));
            RegisterMsgHandler(eCmd.Idle, msg => ChangeState(eCmd.Idle));
        }

        public float Timer
        {
            get { return m_StateTimer; }
            set { m_StateTimer = value; }
        }
    }

    // BaseActor's rules: the old state's exit sees the new state, enter gets the parameters, the
    // timer resets, registering again replaces, and every frame runs the current state's update.
    [Fact]
    public void ChangeStateRunsExitThenEnterAndResetsTheTimer()
    {
        Actor actor = new GameObject("actor").AddComponent<Actor>();
        Animator animator = actor.gameObject.AddComponent<Animator>();
        actor.Setup();
        actor.Setup();
        actor.ChangeState(eCmd.Idle);
        Player.Frame();
        actor.Timer = 5;
        actor.ChangeState(eCmd.MoveTo, eCmd.ZhuoDan);
        Assert.Equal(new[] { "enter Idle", "update Idle", "exit Idle, now MoveTo", "enter MoveTo ZhuoDan" }, actor.calls);
        Assert.Equal(0, actor.Timer);

        actor.calls.Clear();
        actor.ChangeState(eCmd.Idle);
        Player.Frame();
        Assert.Equal(new[] { "enter Idle", "update Idle" }, actor.calls);

        // Each animation call sets the animator's speed.
        actor.PlayFloatAnim("speed", 1, 2);
        actor.PlayTriggerAnim("daiji", 0.5f);
        Assert.Equal(0.5f, animator.speed);
    }
}
