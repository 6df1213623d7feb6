using System;

/// <summary>
/// A step where the player plays a mini-game on the map's mini-games UI, between its intro and
/// outro sequences; it completes when the mini-game is done or skipped.
/// </summary>
public class MiniGameNode : SequenceBaseNode
{
    public MiniGameActivity minigame;
    public SequenceGraph intro;
    public SequenceGraph outro;

    protected override void PlayImp(Action _onComplete)
    {
        var minigamesUI = SceneSingleton<MapFSM>.Instance.minigamesUI.GetComponent<MiniGamesUI>();
        minigamesUI.Show(minigame, intro, outro, _skipped => _onComplete());
    }
}
