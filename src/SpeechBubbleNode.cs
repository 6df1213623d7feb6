using System;

/// <summary>
/// A step where a character's speech bubble says a text for a while, or mutters when there is no
/// text; the step completes after that while.
/// </summary>
public class SpeechBubbleNode : SequenceBaseNode
{
    [SceneComponentRef(typeof(SpeechBubble))]
    public string bubbleRef;
    public string textKey;
    public float duration = 2f;

    protected override void PlayImp(Action _onComplete)
    {
        var bubble = UniqueIdManager.Instance[bubbleRef].GetComponent<SpeechBubble>();
        if (string.IsNullOrEmpty(textKey))
        {
            bubble.Mutter();
        }
        else
        {
            bubble.Say(LocalizationManager.Instance.GetText(textKey), duration);
        }
        SceneSingleton<MapFSM>.Instance.DoAfterSeconds(duration, _onComplete);
    }
}
