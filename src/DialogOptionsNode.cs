using System;

/// <summary>
/// A step where a character asks and the player picks one of two answers on the map's dialog
/// options UI; the step completes with the answer.
/// </summary>
public class DialogOptionsNode : SequenceBaseNode
{
    public Character questionCharacter;
    public Character answerCharacter;
    public string questionKey;
    public string[] answerKeys = new string[2];
    public string[] answerExpressions = new string[2];

    protected override void PlayImp(Action _onComplete)
    {
        var texts = LocalizationManager.Instance;
        var options = SceneSingleton<MapFSM>.Instance.dialogOptionsUI.GetComponent<DialogSelectOptionsPopup>();
        options.Show(questionCharacter, answerCharacter, answerExpressions, texts.GetText(questionKey),
            new[] { texts.GetText(answerKeys[0]), texts.GetText(answerKeys[1]) }, _onComplete, _onComplete);
    }
}
