/*
 * Entry state: starts loading the map sound bank asynchronously, plays the splash music and moves
 * straight on to the idle state.
 */
using System;

[Serializable]
public class HomeFSMStateEnter : FSM.State
{
    public override void Enter()
    {
        base.Enter();

        var wwiseManager = SoundManager.Instance as WWiseSoundManager;
        wwiseManager.LoadBankAsync(SoundEvents.BANK_MAP);
        SoundManager.Instance.PlaySound(SoundEvents.MUSIC_SCENE_SPLASH);

        fsm.ChangeState(HomeFSM.Instance.stateIdle);
    }
}
