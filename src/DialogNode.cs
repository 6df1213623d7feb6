using System;

/// <summary>
/// A step where characters talk: DialogManager brings in the speakers' portraits, shows each
/// phrase in turn (the player's tap goes on), hides, and the step completes.
/// </summary>
public class DialogNode : SequenceBaseNode
{
    [Serializable]
    public class Phrase
    {
        public string speakerId;
        public string textKey;
    }

    /// <summary>The four portrait places; null leaves a place empty.</summary>
    public Character[] speakers = new Character[4];
    public string[] expressions = new string[4];
    public Phrase[] phrases;

    protected override void PlayImp(Action _onComplete)
    {
        var dialog = DialogManager.Instance;
        int next = 0;
        Action showNext = null;
        showNext = () =>
        {
            if (next == phrases.Length)
            {
                dialog.Hide(_onComplete);
                return;
            }
            var phrase = phrases[next++];
            dialog.ShowPhrase(LocalizationManager.Instance.GetText(phrase.textKey), null, phrase.speakerId, false, _skipped => showNext());
        };
        dialog.Setup(speakers, expressions, phrases[0].speakerId, showNext);
    }
}
