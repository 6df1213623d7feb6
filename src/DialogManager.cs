/*
 * Runs a dialog overlay that types phrases out letter by letter, in one of two modes: a character
 * scene with top and bottom bars and four portrait slots, or a tutorial balloon whose selector
 * frames a world object. Setup picks the mode and animates the layout in. Each ShowPhrase then
 * stores the text and a result callback, and Update reveals the text over time until
 * OnTextFinished fires. A background tap, a selector click or an outside caller then calls Finish,
 * which hands the callback its result at most once per phrase. Hide animates everything out,
 * deactivates the object and calls back.
 */
using System;
using System.Collections;
using DG.Tweening;
using Tornerix.Audio;
using UnityEngine;
using UnityEngine.UI;

public class DialogManager : MonoBehaviour {
    /// <summary>
    /// Raised when a phrase becomes fully visible, either because typing reached the end or because
    /// a tap skipped the typing.
    /// </summary>
    public event Action OnPhraseTextEnded;

    /// <summary>
    /// Raised by Finish only when a pending phrase callback existed, so repeated Finish calls on
    /// the same phrase raise it once.
    /// </summary>
    public event Action OnPhraseDisplayed;

    /// <summary>
    /// Looks the manager up in the scene on first access and caches it; OnDestroy clears the cache
    /// so the next access searches again.
    /// </summary>
    public static DialogManager Instance {
        get {
            if (instance == null) {
                instance = TornerixTools.FindObjectsOfTypeInScene<DialogManager>()[0];
                if (instance == null) Debug.LogError("DialogManager not found in scene");
            }

            return instance;
        }
    }

    private void OnDestroy() { instance = null; }

    /// <summary>
    /// Runs when a phrase's text is fully shown. The tap-to-continue hint is only for phrases
    /// without a skip button. The delayed check repeats both conditions because ShowPhrase may have
    /// started a new phrase, resetting currentChar, before the delay ends.
    /// </summary>
    private void OnTextFinished() {
        OnPhraseTextEnded.SafeInvoke();

        if (!skipButton.gameObject.activeSelf) {
            this.DoAfterSeconds(tapToContinueDelay, () => {
                                    if (DoneWriting() && !skipButton.gameObject.activeSelf) {
                                        tapToContinue.gameObject.SetActive(true);
                                    }
                                });
        }
    }

    /// <summary>
    /// The background tap acts only when a phrase exists and no selector target is set, so a phrase
    /// that has a target can only be ended through the selector.
    /// </summary>
    private void Awake() {
        selector.onClick += OnSelectorClicked;
        selector.OnSelectorAdjusted += Selector_OnSelectorAdjusted;
        bg.onPointerDown += () => {
                                if (str != null) {
                                    if (selector.Target == null) {
                                        if (DoneWriting()) {
                                            Finish(false);
                                        }
                                        else {
                                            // A tap during typing jumps to the end. With
                                            // currentChar at str.Length DoneWriting is already
                                            // true, so Update will not raise OnTextFinished a
                                            // second time.
                                            currentChar = str.Length;
                                            text.text = str;
                                            OnTextFinished();
                                        }
                                    }
                                }
                            };
        // The canvas camera is used later to tell which half of the viewport the selector sits in.
        cam = GetComponentInParent<Canvas>().worldCamera;
    }

    [Header("Bars")]
    public AnimationCurve barsCurve;

    /// <summary>
    /// Index 0 is the character-dialog balloon and index 1 the tutorial balloon; Setup chooses
    /// between them and SetTutorialPosition moves index 1.
    /// </summary>
    [Header("Text")]
    public BallonAndText[] balloons;

    /// <summary>
    /// Balloon and text of the current mode, bound when Setup's intro finishes.
    /// </summary>
    Animation balloon;

    Text text;

    public GameObject tapToContinue;

    /// <summary>
    /// Four portrait slots; SwapCharacters moves their first children between slots.
    /// </summary>
    public Transform[] characterPivots;

    [Header("Characters")]
    public AnimationCurve charInOutCurve;

    [Serializable]
    public class BallonAndText {
        public Animation balloon;
        public Text text;
    }

    /// <summary>
    /// Called after the selector resizes. When the selector is below the vertical middle of the
    /// viewport (y &lt; 0.5), the arrow goes half the selector's width across and its full height
    /// up, with no rotation. Otherwise it stays at the selector's base, turned 180 degrees. Offsets
    /// multiply sizeDelta by the arrow's lossy scale to turn local size into world units.
    /// </summary>
    void Selector_OnSelectorAdjusted() {
        if (selector.gameObject.activeInHierarchy) {
            RectTransform selector_rt = selector.GetComponent<RectTransform>();

            Vector3 scale = selector.tutorialArrow.transform.lossyScale;

            bool isTopHalfOfScreen =
                cam.WorldToViewportPoint(selector.transform.position).y < 0.5f;
            if (isTopHalfOfScreen) {
                selector.tutorialArrow.transform.position = selector_rt.position +
                                                            new Vector3(selector_rt.sizeDelta.x * scale.x * 0.5f,
                                                                        selector_rt.sizeDelta.y * scale.y, 0);
                selector.tutorialArrow.transform.rotation =
                    Quaternion.AngleAxis(0, Vector3.forward);
            }
            else {
                selector.tutorialArrow.transform.position = selector_rt.position +
                                                            new Vector3(selector_rt.sizeDelta.x * scale.x * 0.5f,
                                                                        0, 0);
                selector.tutorialArrow.transform.rotation =
                    Quaternion.AngleAxis(180, Vector3.forward);
            }
        }
    }

    /// <summary>
    /// Ignored until the phrase is fully typed. The pointer-up is forwarded into the target's
    /// hierarchy before the selector hides, and then the phrase is finished as not skipped.
    /// </summary>
    void OnSelectorClicked(UnityEngine.EventSystems.PointerEventData _eventData) {
        if (DoneWriting()) {
            SendOnPointerUpFirstChild(selector.Target.transform, _eventData);

            selector.gameObject.SetActive(false);

            Finish(false);
        }
    }

    /// <summary>
    /// Depth-first search from _t for the first transform holding an IPointerUpHandler. Only that
    /// object receives OnPointerUp through SendMessage, and the true result tells each level of the
    /// recursion to stop.
    /// </summary>
    bool SendOnPointerUpFirstChild(Transform _t, UnityEngine.EventSystems.PointerEventData _eventData) {
        if (_t.GetComponent<UnityEngine.EventSystems.IPointerUpHandler>() != null) {
            _t.SendMessage("OnPointerUp", _eventData, SendMessageOptions.DontRequireReceiver);
            return true;
        }
        else {
            foreach (Transform child in _t) {
                if (SendOnPointerUpFirstChild(child, _eventData)) return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Typewriter loop. While currentChar is below zero it counts seconds of delay upward; from
    /// zero it grows by textSpeed characters per second. The text is rebuilt only when the whole
    /// part changes.
    /// </summary>
    void Update() {
        if (!DoneWriting()) {
            if (currentChar >= 0) {
                int a = (int)currentChar;
                currentChar += Time.deltaTime * textSpeed;
                if (a != (int)currentChar) {
                    string s = str;
                    a = Mathf.Clamp((int)currentChar, 0, s.Length);
                    // The unrevealed tail is wrapped in a fully transparent color tag so the line
                    // already has its final layout. For str "Hello" and currentChar 2.4 the text
                    // becomes He<color=#FFFFFF00>llo</color>.
                    s = s.Insert(a, "<color=#FFFFFF00>");
                    s += "</color>";
                    text.text = s;
                }
            }
            else {
                currentChar += Time.deltaTime;
            }

            // Checked again after advancing so OnTextFinished fires on the frame typing completes;
            // the guard at the top keeps it from firing on later frames.
            if (DoneWriting()) {
                OnTextFinished();
            }
        }
    }

    /// <summary>
    /// Takes the pending callback and clears it before invoking it, so a later call, such as a tap
    /// after the autoplayer has already finished the phrase, has nothing left to report.
    /// </summary>
    public void Finish(bool _skipped) {
        Action<bool> del = onDone;
        this.onDone = null;
        if (del != null) {
            OnPhraseDisplayed.SafeInvoke();
        }

        del.SafeInvoke(_skipped);
    }

    /// <summary>
    /// True once currentChar reaches the phrase length; str must already be set by ShowPhrase.
    /// </summary>
    bool DoneWriting() { return currentChar >= str.Length; }

    /// <summary>
    /// Moves only the tutorial balloon and keeps its depth.
    /// </summary>
    public void SetTutorialPosition(Vector2 pos) {
        balloons[1].balloon.transform.localPosition = new Vector3(pos.x, pos.y,
                                                                  balloons[1].balloon.transform.localPosition.z);
    }

    /// <summary>
    /// Any non-null speaker selects character mode (balloon 0); an all-null or empty array selects
    /// tutorial mode (balloon 1). The component stays disabled, so Update does not run, until the
    /// intro finishes.
    /// </summary>
    public void Setup(Character[] _speakers, string[] _expressions, string _firstSpeaker, Action _onComplete) {
        // Clearing the last speaker makes the first ShowPhrase treat its speaker as new and pass
        // the balloon's DialogIn clip on.
        currentSpeaker = string.Empty;
        speakers = _speakers;
        this.gameObject.SetActive(true);
        this.enabled = false;

        int balloonIdx = 1;
        foreach (Character c in _speakers) {
            if (c != null) {
                balloonIdx = 0;
                break;
            }
        }

        for (int i = 0; i < balloons.Length; ++i) {
            balloons[i].balloon.gameObject.SetActive(false);
        }

        // Runs when the intro ends: re-enables Update, shows and binds the chosen balloon and its
        // text, then calls _onComplete.
        Action onBarsAnimDone = () => {
                                    this.enabled = true;
                                    balloons[balloonIdx].balloon.gameObject.SetActive(true);
                                    balloon = balloons[balloonIdx].balloon;
                                    text = balloons[balloonIdx].text;
                                    _onComplete();
                                };

        if (balloonIdx == 0) {
            selector.gameObject.SetActive(false);
            topBar.gameObject.SetActive(true);
            bottomBar.gameObject.SetActive(true);

            bottomBar.transform.localPosition = topBar.transform.localPosition = Vector3.zero;

            // The bars are first set to zero, and From() makes each tween start 50 units out and
            // end there, so they slide in.
            topBar.transform.DOLocalMove(Vector3.up * 50, barsTime).SetEase(barsCurve).From();
            bottomBar.transform.DOLocalMove(-Vector3.up * 50, barsTime).SetEase(barsCurve).From()
                     .OnComplete(() => {
                                     // The slot count is fixed at four, so _speakers,
                                     // _expressions, charactersInfo and characterPivots each need
                                     // four entries. Each slot's first child is cached, parked 350
                                     // units left and slid in: the first speaker moves at once and
                                     // the rest wait charAppearingDelay.
                                     for (int i = 0; i < 4; ++i) {
                                         charactersInfo[i].cachedPivot = characterPivots[i].GetChild(0);
                                         charactersInfo[i].cachedPivot.localPosition = Vector3.left * 350f;
                                         charactersInfo[i].cachedPivot.DOLocalMove(Vector3.zero, charInOutTime)
                                                          .SetDelay(_speakers[i] != null && _speakers[i].name == _firstSpeaker ? 0.0f : charAppearingDelay)
                                                          .SetEase(charInOutCurve);

                                         // Empty slots still slide in but get no portrait or name.
                                         if (_speakers[i] != null) {
                                             GameObject expressionSprite =
                                                 Character.GetExpressionSprite(_speakers[i].name, _expressions[i]);
                                             expressionSprite.transform.PositionOnParent(charactersInfo[i].cachedPivot, true);

                                             string txt = Character.GetName(_speakers[i].name);
                                             // A speaker with an empty display name has its name
                                             // box hidden.
                                             if (txt == null || txt.Length == 0) {
                                                 charactersInfo[i].characterBoxName.transform.parent.gameObject.SetActive(false);
                                             }
                                             else {
                                                 charactersInfo[i].cachedPivot.gameObject.SetActive(true);
                                                 charactersInfo[i].characterTextName.text = txt;
                                                 charactersInfo[i].characterBoxName.transform.parent.gameObject.SetActive(true);
                                                 charactersInfo[i].characterBoxName.color = _speakers[i].bubbleColor;
                                             }
                                         }

                                         // Dialog components stay hidden until ShowPhrase names
                                         // the speaker.
                                         charactersInfo[i].dialogComponents.SetActive(false);
                                     }

                                     onBarsAnimDone();
                                 });
        }
        else {
            // Tutorial mode has no bars; the selector is shown and the intro callback is deferred
            // by one frame.
            selector.gameObject.SetActive(true);
            topBar.gameObject.SetActive(false);
            bottomBar.gameObject.SetActive(false);

            this.DoOnNextFrame(() => {
                                   onBarsAnimDone();
                               });
        }
    }

    /// <summary>
    /// The current expression is read from the name of the pivot's first child, so an equal
    /// expression is skipped only when expression objects are named after their expression. An
    /// unknown speaker id falls back to slot 0.
    /// </summary>
    public void ChangeExpression(string _speakerId, string _expression) {
        float fadeTime = 0.3f;

        int idx = GetCharacterIdx(_speakerId);
        string currentExpression = charactersInfo[idx].cachedPivot.GetChild(0).name;
        if (_expression != currentExpression) {
            GameObject newSprite = Character.GetExpressionSprite(_speakerId, _expression);
            newSprite.transform.PositionOnParent(charactersInfo[idx].cachedPivot, true);

            Image otherSprite = charactersInfo[idx].cachedPivot.GetComponentInChildren<Image>();

            // The old image fades over fadeTime and is destroyed when the fade ends. Reparenting
            // it under the new sprite takes it out of the pivot's direct children.
            otherSprite.DOFade(0, fadeTime);
            Destroy(charactersInfo[idx].cachedPivot.GetChild(0).gameObject, fadeTime);
            charactersInfo[idx].cachedPivot.GetChild(0).SetParent(newSprite.transform);
        }
    }

    /// <summary>
    /// _key is stored and typed as given. A target activates the selector on it, and background
    /// taps are then ignored. Only the speaker's slot shows its dialog components.
    /// </summary>
    public void ShowPhrase(string _key, Transform _target, string _speakerId, bool skippable,
                           Action<bool> _onDone) {
        this.str = _key;
        this.onDone = _onDone;
        currentChar = float.MinValue;
        text.text = "";

        selector.Target = _target != null ? _target.gameObject : null;

        skipButton.gameObject.SetActive(skippable);

        tapToContinue.gameObject.SetActive(false);

        for (int i = 0; i < 4; ++i) {
            charactersInfo[i].dialogComponents.SetActive(speakers[i] != null && speakers[i].name == _speakerId);
        }

        // A continuing speaker waits only textStartDelay. For a new speaker the balloon's DialogIn
        // clip goes to DoAfterAnimation, and typing also waits the clip's length. With
        // textStartDelay 1 and a 0.5 s clip, currentChar starts at -1.5, so the first letter
        // appears 1.5 s later.
        if (!string.IsNullOrEmpty(currentSpeaker) && currentSpeaker.Equals(_speakerId)) {
            currentChar = -textStartDelay;
        }
        else {
            this.DoAfterAnimation(balloon, "DialogIn", 1.0f, () => { });
            currentChar = -textStartDelay - balloon["DialogIn"].length;
        }

        currentSpeaker = _speakerId;
        // The sound event name is SoundEvents.UI_CHARACTER_FOREGROUND_ formatted with the speaker
        // id.
        string speakerAudio = string.Format(SoundEvents.UI_CHARACTER_FOREGROUND_, currentSpeaker);
        SoundManager.Instance.PlaySound(speakerAudio);


        // Deferred by one frame. Slots 0 and 3 are the front places. A speaker in slot 1 swaps
        // with slot 0, and a speaker in any other back slot triggers a swap of slots 2 and 3. The
        // slot is read from the cached pivot's current parent, because earlier swaps may have
        // moved it.
        this.DoOnNextFrame(() => {
                               //handle character swapping
                               for (int i = 0; i < 4; ++i) {
                                   if (speakers[i] != null &&
                                       speakers[i].name == _speakerId) // if not a speaker, ignore
                                   {
                                       Transform currParent = charactersInfo[i].cachedPivot.parent;

                                       if (currParent == characterPivots[0] ||
                                           currParent == characterPivots[3]) //if already on the correct place, ignore
                                           continue;
                                       else {
                                           if (currParent == characterPivots[1])
                                               SwapCharacters(0, 1);
                                           else
                                               SwapCharacters(2, 3);
                                       }
                                   }
                               }

                               // The speaker is tinted white and scaled to speakerScale; every
                               // other present character turns gray and scales to listenerScale.
                               for (int i = 0; i < 4; ++i) {
                                   if (speakers[i] != null) {
                                       bool isSpeaker = speakers[i].name == _speakerId;
                                       charactersInfo[i].cachedPivot.GetComponentInChildren<Image>().color =
                                           isSpeaker ? UnityEngine.Color.white : UnityEngine.Color.gray;
                                       charactersInfo[i].cachedPivot.DOScale(isSpeaker ? speakerScale : listenerScale,
                                                                             charInOutTime)
                                                        .SetEase(charInOutCurve);
                                   }
                               }
                           });
    }

    /// <summary>
    /// Exchanges the first children of two slots. SetParent keeps world position, so after any
    /// running tween is killed, each child slides from where it was to its new slot's origin over
    /// one second.
    /// </summary>
    void SwapCharacters(int _char0, int _char1) {
        Transform currentPivot = characterPivots[_char0];

        Transform currentChar = characterPivots[_char0].GetChild(0);
        Transform otherChar = characterPivots[_char1].GetChild(0);

        currentChar.SetParent(characterPivots[_char1]);
        otherChar.SetParent(currentPivot);

        currentChar.DOKill();
        currentChar.DOLocalMove(Vector3.zero, 1.0f);

        otherChar.DOKill();
        otherChar.DOLocalMove(Vector3.zero, 1.0f);
    }

    /// <summary>
    /// In character mode the portraits slide out left and lose their dialog components at once.
    /// After 0.2 s the DialogIn clip goes to DoAfterAnimation with -1 instead of ShowPhrase's 1.0,
    /// and then the bars tween back out to plus and minus 50.
    /// </summary>
    public void Hide(Action _onDone) {
        if (balloon == balloons[0].balloon) {
            for (int i = 0; i < 4; ++i) {
                charactersInfo[i].cachedPivot.DOKill();
                charactersInfo[i].cachedPivot.DOLocalMove(Vector3.left * 350f, charInOutTime);
                charactersInfo[i].dialogComponents.SetActive(false);
            }
        }

        this.DoAfterSeconds(0.2f, () => {
                                      this.DoAfterAnimation(balloon, "DialogIn", -1.0f,
                                                            () => {
                                                                topBar.transform
                                                                      .DOLocalMove(Vector3.up * 50, barsTime)
                                                                      .SetEase(barsCurve);
                                                                bottomBar.transform
                                                                         .DOLocalMove(-Vector3.up * 50, barsTime)
                                                                         .SetEase(barsCurve).OnComplete(() => {
                                                                                                            // When the bottom bar arrives, character mode
                                                                                                            // destroys each slot's expression sprite so the next
                                                                                                            // Setup adds fresh ones. The childCount check skips
                                                                                                            // empty slots.
                                                                                                            if (balloon ==
                                                                                                                balloons[0].balloon) {
                                                                                                                for (int i =
                                                                                                                    0;
                                                                                                                    i <
                                                                                                                    4;
                                                                                                                    ++i) {
                                                                                                                    if (charactersInfo[i]
                                                                                                                           .cachedPivot
                                                                                                                           .childCount >
                                                                                                                        0)
                                                                                                                        Destroy(charactersInfo[i]
                                                                                                                                   .cachedPivot
                                                                                                                                   .GetChild(0)
                                                                                                                                   .gameObject);
                                                                                                                }
                                                                                                            }

                                                                                                            this.gameObject
                                                                                                                .SetActive(false);
                                                                                                            _onDone
                                                                                                               .SafeInvoke();
                                                                                                        });
                                                            });
                                  });
    }
    
    /// <summary>
    /// Yields each frame while DOTween reports a tween on t, then calls _onDone.
    /// </summary>
    IEnumerator DoAfterTweening(Transform t, Action _onDone) {
        while (DOTween.IsTweening(t)) {
            yield return null;
        }

        _onDone();
    }
    
    /// <summary>
    /// Four slots as passed to Setup; null entries are empty slots.
    /// </summary>
    private Character[] speakers;
    
    /// <summary>
    /// Id of the last speaker; empty after Setup.
    /// </summary>
    string currentSpeaker;
    /// <summary>
    /// Linear search over the four slots; an unknown id logs a warning and returns slot 0.
    /// </summary>
    int GetCharacterIdx(string _speakerId) {
        for (int i = 0; i < 4; ++i) {
            if (speakers[i] != null && speakers[i].name == _speakerId) return i;
        }
        Debug.LogWarning($"Speaker {_speakerId} not found");

        return 0;
    }

    /// <summary>
    /// Paired with characterPivots by index; cachedPivot is filled in by Setup at runtime.
    /// </summary>
    public CharacterInfo[] charactersInfo;
    
    [Serializable]
    public class CharacterInfo {
        [HideInInspector]
        public Transform cachedPivot;
        public GameObject dialogComponents;
        public Text characterTextName;
        public Image characterBoxName;
    }

    public float switchCharacterTime = 0.2f;

    public UnityEngine.Transform topBar;

    public UnityEngine.Transform bottomBar;

    public float barsTime = 0.5f;

    /// <summary>
    /// Seconds before typing starts, counted through a negative currentChar.
    /// </summary>
    public float textStartDelay = 1f;

    /// <summary>
    /// Characters revealed per second.
    /// </summary>
    public float textSpeed = 1f;

    /// <summary>
    /// Seconds after the text ends before the tap-to-continue hint may appear.
    /// </summary>
    public float tapToContinueDelay = 0.5f;

    public float charAppearingDelay = 0.2f;

    public float charInOutTime = 1f;

    public DialogManagerSelector selector;

    public DialogBG bg;

    public UnityEngine.UI.Button skipButton;

    Camera cam;

    /// <summary>
    /// Text of the current phrase; null until the first ShowPhrase, which the background tap
    /// checks.
    /// </summary>
    string str;

    /// <summary>
    /// Pending result callback; Finish clears it before calling it.
    /// </summary>
    Action<bool> onDone;

    /// <summary>
    /// When negative, the seconds left before typing starts; from zero, the number of characters
    /// revealed, with the fraction carried between frames.
    /// </summary>
    float currentChar;

    /// <summary>
    /// Portrait scale for the current speaker; listenerScale below applies to the others.
    /// </summary>
    public float speakerScale = 1f;

    public float listenerScale = 0.9f;

    public float secondPlaneCharacterScale = 0.8f;

    static DialogManager instance;
    static Action acp;

}
