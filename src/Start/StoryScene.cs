using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The story's objects in the scenes. Map: the dialog UI, the two-answer choice on
    /// DialogOptionsUI, the mini-games' frame on MinigamesUI, the new tasks' cards, Laura's walker
    /// and speech bubble. Game: the tutorial's panel and highlight, and the level's tutorial.
    /// </summary>
    public static partial class Scenes
    {
        static void Story(Transform ui, UniqueIdManager ids, GameObject laura, GameObject dialogOptionsUI, GameObject minigamesUI)
        {
            // The UI camera sees the canvas one unit a pixel, as the mini-games' drags read it.
            var uiCamera = ui.Find("UICamera");
            uiCamera.GetComponent<Camera>().orthographicSize = Screen.height / 2f;
            uiCamera.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

            DialogUI(ui);
            DialogOptions(dialogOptionsUI);
            MiniGames(minigamesUI);

            var tasks = Build.Child(ui, "MapTasks").AddComponent<MapTasks>();
            tasks.tasksOrigin = Build.Child(tasks.transform, "Origin").transform;
            tasks.taskPivots = new[] { Build.Child(tasks.transform, "Pivot0"), Build.Child(tasks.transform, "Pivot1") };
            tasks.taskInfoPrefab = Resources.Load<GameObject>("Map/TaskInfo");

            laura.AddComponent<MeshWalker>();
            var bubble = Build.Child(ui, "LauraBubble");
            bubble.AddComponent<PositionTransfer>().pivot = laura.transform;
            var bubbleBG = Build.Child(bubble.transform, "BG");
            Build.Label(bubbleBG.transform, "Text", null);
            Build.Button(bubbleBG.transform, "SpeechBubble");
            bubble.AddComponent<SpeechBubble>().arrow = Build.Child(bubbleBG.transform, "Arrow");
            ids.ids = ids.ids.Concat(new[] { "Laura", "LauraBubble" }).ToArray();
            ids.objects = ids.objects.Concat(new[] { laura.transform, bubble.transform }).ToArray();
        }

        /// <summary>
        /// The bars, four portrait places (each holding one slot the portraits go in), each
        /// speaker's name box, the speech balloon and the tutorial balloon, the tap hint, the
        /// selector, skip, and the background that takes the taps.
        /// </summary>
        static void DialogUI(Transform ui)
        {
            var go = Build.Child(ui, "DialogUI", false);
            var dialog = go.AddComponent<DialogManager>();
            var bg = Build.Child(go.transform, "DialogBG");
            bg.AddComponent<Image>();
            dialog.bg = bg.AddComponent<DialogBG>();
            dialog.topBar = Build.Child(go.transform, "TopBar").transform;
            dialog.bottomBar = Build.Child(go.transform, "BottomBar").transform;
            dialog.characterPivots = new Transform[4];
            dialog.charactersInfo = new DialogManager.CharacterInfo[4];
            for (int i = 0; i < 4; i++)
            {
                dialog.characterPivots[i] = Build.Child(go.transform, "Place" + i).transform;
                Build.Child(dialog.characterPivots[i], "Slot");
                var speaker = Build.Child(go.transform, "Speaker" + i, false);
                var nameBox = Build.Child(speaker.transform, "NameBox");
                dialog.charactersInfo[i] = new DialogManager.CharacterInfo
                {
                    dialogComponents = speaker,
                    characterBoxName = Build.Child(nameBox.transform, "Box").AddComponent<Image>(),
                    characterTextName = Build.Label(nameBox.transform, "Name", null),
                };
            }
            dialog.balloons = new[] { Balloon(go.transform, "Balloon"), Balloon(go.transform, "TutorialBalloon") };
            dialog.tapToContinue = Build.Label(go.transform, "TapToContinue", null, "TAP_TO_CONTINUE").gameObject;
            dialog.tapToContinue.SetActive(false);
            var selector = Build.Child(go.transform, "Selector", false);
            selector.AddComponent<Image>();
            dialog.selector = selector.AddComponent<DialogManagerSelector>();
            dialog.selector.tutorialArrow = Build.Child(selector.transform, "Arrow");
            dialog.skipButton = Build.Child(go.transform, "SkipDialog", false).AddComponent<Button>();
            dialog.textSpeed = 20f;
            dialog.textStartDelay = 0.5f;
        }

        static DialogManager.BallonAndText Balloon(Transform dialog, string name)
        {
            var balloon = Build.Child(dialog, name, false);
            return new DialogManager.BallonAndText
            {
                balloon = Build.Clips(balloon, ("DialogIn", 0.3f)),
                text = Build.Label(balloon.transform, "Text", null),
            };
        }

        /// <summary>The question with its asker's name, and each answer: a button with the answerer's portrait and name.</summary>
        static void DialogOptions(GameObject go)
        {
            go.AddComponent<UIAnimations>();
            Build.Clips(go, ("Show", 0.3f), ("Hide", 0.3f));
            var options = go.AddComponent<DialogSelectOptionsPopup>();
            var question = Build.Child(go.transform, "Question");
            options.questionText = Build.Label(question.transform, "Text", null);
            options.questionBoxName = Build.Child(question.transform, "NameBox").AddComponent<Image>();
            options.questionName = Build.Label(options.questionBoxName.transform, "Name", null);
            options.answerNamesTexts = new Text[2];
            options.leftAnswerText = Answer(go.transform, "leftAnswer", out options.leftCharacterExpresion, out options.leftBoxName, out options.answerNamesTexts[0]);
            options.rightAnswerText = Answer(go.transform, "rightAnswer", out options.rightCharacterExpresion, out options.rightBoxName, out options.answerNamesTexts[1]);
        }

        static Text Answer(Transform options, string id, out Transform expression, out Image box, out Text name)
        {
            var button = Build.Button(options, id);
            button.GetComponent<UIButtonClick>().id = id;
            expression = Build.Child(button.transform, "Expression").transform;
            box = Build.Child(button.transform, "NameBox").AddComponent<Image>();
            name = Build.Label(box.transform, "Name", null);
            return Build.Label(button.transform, "Text", null);
        }

        /// <summary>Skip (first, as the automation looks for it), the frame the mini-game goes in (the middle of the screen),
        /// its balloon, and the background click area (the BoxCollider) over the screen.</summary>
        static void MiniGames(GameObject go)
        {
            go.AddComponent<UIAnimations>();
            Build.Clips(go, ("Show", 0.3f), ("Hide", 0.3f));
            var minigames = go.AddComponent<MiniGamesUI>();
            var clickArea = go.GetComponent<BoxCollider>();
            clickArea.center = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            clickArea.size = new Vector3(Screen.width, Screen.height, 0f);
            minigames.skipButton = Build.Button(go.transform, "BtnSkip").GetComponent<UIButtonClick>();
            Build.Label(minigames.skipButton.transform, "Label", null);
            minigames.minigamePivot = Build.Child(go.transform, "Minigame").transform;
            minigames.minigamePivot.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            minigames.balloonPivot = Build.Child(go.transform, "Balloon");
            SetField(minigames, "balloonText", Build.Label(minigames.balloonPivot.transform, "Text", null));
        }

        /// <summary>
        /// The Game scene's tutorial pieces: the highlight overlay holding the selector template
        /// (placed over its target, it takes the presses it forwards to it), the tutorial panel, the
        /// camera the arrows are placed by, the ids of the buttons a tutorial points at; and, for a
        /// level of normal progression that has one, its tutorial.
        /// </summary>
        static void Tutorial(GameObject camera, GameObject ui, GameObject gameUI, GameObject highlight)
        {
            ui.GetComponent<Canvas>().worldCamera = ui.transform.Find("UICamera").GetComponent<Camera>();
            var gameCamera = Build.Child(camera.transform, "GameCamera");
            gameCamera.tag = "GameCamera";
            var arrowsCamera = gameCamera.AddComponent<Camera>();
            arrowsCamera.orthographicSize = camera.GetComponent<Camera>().orthographicSize;
            arrowsCamera.cullingMask = 0;

            highlight.AddComponent<Image>();
            var selector = Build.Child(highlight.transform, "Selector", false);
            // Its LateUpdate places its rect over the target from the rect's bottom left corner.
            ((RectTransform)selector.transform).pivot = Vector2.zero;
            selector.AddComponent<Image>();
            selector.AddComponent<DialogManagerSelector>().tutorialArrow = Build.Child(selector.transform, "Arrow");
            Build.Label(selector.transform.Find("Arrow"), "Text", null, "TUTORIAL_ARROW");
            var panel = Build.Child(highlight.transform.parent, "TutorialPanel");
            Build.Clips(panel, ("TutorialPanel_ScaleUp", 0.3f), ("TutorialPanel_ScaleDown", 0.3f));
            var tutorialPanel = panel.AddComponent<ToscanaTutorialPanel>();
            tutorialPanel.messageText = Build.Label(panel.transform, "Message", null);
            tutorialPanel.continueText = Build.Label(panel.transform, "Continue", null);

            var buttons = gameUI.GetComponentsInChildren<GamePowerupButton>(true);
            var ids = Build.Root("UniqueIdManager").AddComponent<UniqueIdManager>();
            ids.ids = buttons.Select(b => "Btn" + b.powerupType).ToArray();
            ids.objects = buttons.Select(b => b.transform).ToArray();

            var savegame = ToscanaBlackboard.Instance.savegame;
            var tutorial = Resources.Load<GameObject>("Levels/Tutorials/Tutorial_Level_" + savegame.GetNextLevel(Savegame.GameContext.NormalProgression));
            if (tutorial != null && savegame.CurrentGameContext == Savegame.GameContext.NormalProgression)
            {
                Object.Instantiate(tutorial, Build.Root("Tutorial").transform);
            }
        }
    }
}
