/*
 * Two-choice dialog panel. Show fills in a question spoken by one character and two answers spoken
 * by another, swaps in expression sprites, stores one callback per answer and plays the show
 * animation. While the object is enabled it listens to the global button click event. A
 * "leftAnswer" or "rightAnswer" click plays the hide animation, deactivates the panel and only
 * then runs the matching callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogSelectOptionsPopup : MonoBehaviour
{
    /// <summary>
    /// Both callbacks are replaced on each Show call, and a null callback makes its button do
    /// nothing.
    /// </summary>
    System.Action rightAnswer;
    System.Action leftAnswer;

    [Header("- Question -")]
    public Text questionText;
    public Text questionName;
    public Image questionBoxName;

    [Header("- Right Answer -")]
    public Transform rightCharacterExpresion;
    public Text rightAnswerText;
    public Image rightBoxName;

    [Header("- Left Answer -")]
    public Transform leftCharacterExpresion;
    public Text leftAnswerText;
    public Image leftBoxName;

    [Header("- Common -")]
    public Text[] answerNamesTexts;

    void OnEnable()
    {
        SubscribeToButtons(true);
    }

    void OnDisable()
    {
        SubscribeToButtons(false);
    }

    void SubscribeToButtons(bool subscribe)
    {
        // Subscription follows OnEnable and OnDisable, so clicks are handled only while the panel
        // is active, and deactivating it after the hide animation also unsubscribes it.
        if(subscribe)
		{
            UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;
        }
		else
		{
            UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;
        }
    }

    void UIButtonClick_onAnyButtonClick(string _buttonTag, UIButtonClick arg2)
    {
		System.Action callback = null;

		if(_buttonTag == "leftAnswer")
		{
			callback = leftAnswer;
		}
        else if(_buttonTag == "rightAnswer")
        {
            callback = rightAnswer;
        }

        // Any other tag, or an answer without a callback, leaves callback null, so the panel does
        // not hide.
        if(callback != null)
        {
            GetComponent<UIAnimations>().PlayHideAnimation(() =>
            {
                this.gameObject.SetActive(false);
                callback.SafeInvoke();
            });
        }
    }

    public void Show(Character _questionCharacter, Character _answerCharacter, string[] _answerExpresions, string _question, string[] _answers, System.Action _leftAnswer = null, System.Action _rightAnswer = null)
    {
        questionText.text = _question;
        questionName.text = _questionCharacter.Name;
        questionBoxName.color = _questionCharacter.bubbleColor;

        // Every name label shows the answering character, because both answers belong to that
        // character.
        foreach (var item in answerNamesTexts)
        {
            item.text = _answerCharacter.Name;
        }

        // _answers and _answerExpresions each need at least two entries: index 0 is the left
        // option and index 1 is the right.
        leftAnswerText.text = _answers[0];
        leftBoxName.color = _answerCharacter.bubbleColor;

        rightAnswerText.text = _answers[1];
        rightBoxName.color = _answerCharacter.bubbleColor;

        // Only the first child is destroyed, which removes the expression from the previous Show
        // before a new one is placed under the same parent.
        if (leftCharacterExpresion.transform.childCount > 0)
        {
            Destroy(leftCharacterExpresion.transform.GetChild(0).gameObject);
        }

        if (rightCharacterExpresion.transform.childCount > 0)
        {
            Destroy(rightCharacterExpresion.transform.GetChild(0).gameObject);
        }

        var leftExpresion = Character.GetExpressionSprite(_answerCharacter.Identifier, _answerExpresions[0]);
        leftExpresion.InstantiateOnParent(leftCharacterExpresion);

        var rightExpresion = Character.GetExpressionSprite(_answerCharacter.Identifier, _answerExpresions[1]);
        rightExpresion.InstantiateOnParent(rightCharacterExpresion);

        leftAnswer = _leftAnswer;
        rightAnswer = _rightAnswer;

        gameObject.SetActive(true);

        GetComponent<UIAnimations>().PlayShowAnimation(null);
    }

}
