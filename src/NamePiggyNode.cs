using System;

/// <summary>
/// A step where the player names the piggy; the name is the character's from then on.
/// </summary>
public class NamePiggyNode : SequenceBaseNode
{
    public string characterId = "Piggy";

    protected override void PlayImp(Action _onComplete)
    {
        NamePiggyPopup.Show(_name =>
        {
            Character.SetName(characterId, _name);
            _onComplete();
        });
    }
}
