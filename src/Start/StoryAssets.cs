using System.Linq;
using Pelmelio.Core.Types;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The story's assets: the piggy's naming popup, the card of a new task, the mini-games with
    /// their hint effect, the story's steps of day 1 (after the table: Laura mutters, walks there
    /// and says a word, talks with the piggy, asks it a question, the player names it, it answers,
    /// and the gate's card shows; after the gate: the four mini-games), and the tutorial levels'
    /// tutorials with their highlight effect and move indicator.
    /// </summary>
    public static partial class Assets
    {
        /// <summary>The levels that teach their moves and the hammer, the next levels of the progression after the plain ones.</summary>
        public const int TutorialLevel = 11, HammerTutorialLevel = 12;

        static void RegisterStory()
        {
            Host.RegisterResource("Popups/Map/NamePiggyPopup", NamePiggyPopup);
            Host.RegisterResource("Map/TaskInfo", TaskInfo);
            Host.RegisterResource("Particles/MinigameHighlightInteractionParticles", () =>
            {
                var go = new GameObject("MinigameHighlightInteractionParticles", typeof(RectTransform), typeof(ParticleSystem));
                Build.Label(go.transform, "Text", null, "MINIGAME_HINT");
                return go;
            });
            Host.RegisterResource("Levels/Tutorials/Tutorial_Level_" + TutorialLevel, Tutorial);
            Host.RegisterResource("Levels/Tutorials/Tutorial_Level_" + HammerTutorialLevel, HammerTutorial);
            Host.RegisterResource("Levels/Tutorials/Effect_Tutorial_MarkObjective", () => new GameObject("Effect_Tutorial_MarkObjective", typeof(ParticleSystem)));
            Host.RegisterResource("Game/Tutorials/Movetile_Indicator", MovetileIndicator);
        }

        /// <summary>Adds the story's steps to the day's graph of tasks.</summary>
        static void AddStory(int day, DayGraph graph)
        {
            if (day != 1)
            {
                return;
            }
            var laura = NewCharacter("Laura", new Color(0.9f, 0.5f, 0.6f));
            var piggy = NewCharacter("Piggy", new Color(1f, 0.75f, 0.8f));

            var mutter = Node<SpeechBubbleNode>(graph, "day1_mutter", After(graph, "day1_table_done"));
            mutter.bubbleRef = "LauraBubble";
            mutter.duration = 0f;
            var walk = Node<WalkNode>(graph, "day1_walk", mutter);
            walk.walkerRef = "Laura";
            walk.targetRef = "Garden_Table";
            var say = Node<SpeechBubbleNode>(graph, "day1_say", walk);
            say.bubbleRef = "LauraBubble";
            say.textKey = "STORY_TABLE_SAY";
            var dialog = Dialog(graph, "day1_dialog", say, laura, piggy, ("Laura", "STORY_DIALOG_1"), ("Piggy", "STORY_DIALOG_2"), ("Laura", "STORY_DIALOG_3"));
            var choice = Node<DialogOptionsNode>(graph, "day1_choice", dialog);
            choice.questionCharacter = laura;
            choice.answerCharacter = piggy;
            choice.questionKey = "STORY_QUESTION";
            choice.answerKeys = new[] { "STORY_ANSWER_LEFT", "STORY_ANSWER_RIGHT" };
            choice.answerExpressions = new[] { "happy", "shy" };
            var naming = Node<NamePiggyNode>(graph, "day1_name", choice);
            var named = Dialog(graph, "day1_named", naming, laura, piggy, ("Piggy", "STORY_NAMED"));
            Node<ShowTaskNode>(graph, "day1_card", named).taskNode = graph.nodes.OfType<TaskNode>().First(n => n.task.id == "gate");

            var clean = MiniGame(graph, "day1_clean", After(graph, "day1_gate_done"), CleanTheWindow(),
                Dialog(null, "clean_outro", null, laura, null, ("Laura", "STORY_CLEAN_DONE")));
            var fountain = MiniGame(graph, "day1_fountain", clean, FixTheFountain(), null);
            var gift = MiniGame(graph, "day1_gift", fountain, Gift(), null);
            MiniGame(graph, "day1_newspapers", gift, NewspaperStack(), null);
        }

        static Character NewCharacter(string id, Color color)
        {
            var character = ScriptableObject.CreateInstance<Character>();
            character.name = id;
            character.bubbleColor = color;
            return character;
        }

        static SequenceBaseNode After(DayGraph graph, string guid)
        {
            return graph.nodes.OfType<SequenceBaseNode>().First(n => n.NodeGuid == guid);
        }

        /// <summary>A step of the graph that plays after the previous one (when there is one).</summary>
        static T Node<T>(SequenceBaseGraph graph, string guid, SequenceBaseNode previous) where T : SequenceBaseNode
        {
            var node = graph.AddNode<T>();
            Scenes.SetField(node, "nodeGuid", guid);
            if (previous != null)
            {
                previous.GetOutputPort("exit").Connect(node.GetInputPort("enter"));
            }
            return node;
        }

        /// <summary>
        /// A dialog of Laura (the left place) and the piggy (the right place); with no graph given,
        /// a sequence of its own that holds only the dialog.
        /// </summary>
        static SequenceBaseNode Dialog(SequenceBaseGraph graph, string guid, SequenceBaseNode previous, Character left, Character right,
            params (string speaker, string key)[] phrases)
        {
            var node = Node<DialogNode>(graph ?? ScriptableObject.CreateInstance<SequenceGraph>(), guid, previous);
            node.speakers = new[] { left, null, null, right };
            node.expressions = new[] { "default", null, null, "default" };
            node.phrases = phrases.Select(p => new DialogNode.Phrase { speakerId = p.speaker, textKey = p.key }).ToArray();
            return node;
        }

        static SequenceBaseNode MiniGame(DayGraph graph, string guid, SequenceBaseNode previous, MiniGameActivity minigame, SequenceBaseNode outro)
        {
            var node = Node<MiniGameNode>(graph, guid, previous);
            node.minigame = minigame;
            node.intro = ScriptableObject.CreateInstance<SequenceGraph>();
            node.outro = outro != null ? (SequenceGraph)outro.graph : ScriptableObject.CreateInstance<SequenceGraph>();
            return node;
        }

        /// <summary>A mini-game's prefab: its frame with show and hide clips, at the middle of the frame.</summary>
        static T MiniGame<T>(string name, string balloonKey) where T : MiniGameActivity
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.AddComponent<UIAnimations>();
            Build.Clips(go, ("Show", 0.3f), ("Hide", 0.3f));
            var minigame = go.AddComponent<T>();
            minigame.initialBaloonTextId = balloonKey;
            return minigame;
        }

        /// <summary>The window to rub clean (300 by 200 pixels), the pencil that rubs and its camera.</summary>
        static MiniGameActivity CleanTheWindow()
        {
            var minigame = MiniGame<CleanTheWindowMinigame>("CleanTheWindow", "MINIGAME_CLEAN");
            var window = Build.Child(minigame.transform, "CleanImage");
            window.AddComponent<Image>();
            ((RectTransform)window.transform).sizeDelta = new Vector2(300f, 200f);
            minigame.cleanImage = window.AddComponent<CleanImage>();
            minigame.cleanCamera = Build.Child(minigame.transform, "CleanCamera").AddComponent<Camera>();
            minigame.cleanPencil = Build.Child(window.transform, "Pencil").transform;
            return minigame;
        }

        /// <summary>Three leaks to press, each fixed or broken.</summary>
        static MiniGameActivity FixTheFountain()
        {
            var minigame = MiniGame<FixTheFountainMinigame>("FixTheFountain", "MINIGAME_FOUNTAIN");
            minigame.leaksParent = Build.Child(minigame.transform, "Leaks");
            for (int i = 1; i <= 3; i++)
            {
                var leak = Build.Button(minigame.leaksParent.transform, "Leak" + i);
                leak.GetComponent<UIButtonClick>().id = leak.name;
                Build.Child(leak.transform, "Fixed");
                Build.Label(leak.transform, "Broken", null, "MINIGAME_LEAK");
            }
            return minigame;
        }

        /// <summary>A box wrapped in three papers to drag away; it opens by its "Open" clip.</summary>
        static MiniGameActivity Gift()
        {
            var minigame = MiniGame<GiftMiniGame>("Gift", "MINIGAME_GIFT");
            minigame.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Open", length = 1f } } };
            Build.Label(minigame.transform, "Box", null, "MINIGAME_BOX");
            for (int i = 1; i <= 3; i++)
            {
                var paper = Build.Child(minigame.transform, "Paper" + i);
                paper.AddComponent<UIDraggableImage>();
                Build.Label(paper.transform, "Text", null, "MINIGAME_PAPER");
            }
            minigame.openBoxButton = Build.Button(minigame.transform, "ClickToOpenBox");
            return minigame;
        }

        /// <summary>A picture under a stack of three newspapers, dragged away from the top one.</summary>
        static MiniGameActivity NewspaperStack()
        {
            var minigame = MiniGame<NewspaperStackMinigame>("NewspaperStack", "MINIGAME_NEWSPAPERS");
            minigame.picture = Build.Child(minigame.transform, "Picture").AddComponent<Image>();
            minigame.newspaperStack = Build.Child(minigame.transform, "Newspapers");
            for (int i = 1; i <= 3; i++)
            {
                var newspaper = Build.Child(minigame.newspaperStack.transform, "Newspaper" + i);
                newspaper.AddComponent<UIDraggableImage>();
                Build.Label(newspaper.transform, "Text", null, "MINIGAME_NEWSPAPER");
            }
            return minigame;
        }

        /// <summary>The name field over the piggy's portrait, and OK; the content moves up while the keyboard is.</summary>
        static GameObject NamePiggyPopup()
        {
            var popup = Popup<NamePiggyPopup>("NamePiggyPopup", "NAME_PIGGY");
            popup.topPivot = (RectTransform)Build.Child(popup.transform, "Top").transform;
            popup.centerPivot = (RectTransform)Build.Child(popup.transform, "Center").transform;
            popup.content = (RectTransform)Build.Child(popup.centerPivot, "Content").transform;
            Build.Child(popup.content, "Portrait").AddComponent<SkinExpressionImage>().characterId = "Piggy";
            var field = Build.Child(popup.content, "NameInput");
            field.AddComponent<Image>();
            popup.inputField = field.AddComponent<InputField>();
            popup.inputField.textComponent = Build.Label(field.transform, "Text", null);
            popup.inputField.placeholder = Build.Label(field.transform, "Placeholder", null);
            popup.okButtonGroup = PopupButton(popup.content, "ok", "BUTTON_OK").AddComponent<CanvasGroup>();
            return popup.gameObject;
        }

        /// <summary>
        /// A tap anywhere; the tile at row 3, column 4 swiped left into its colour's group; the row
        /// blaster at row 5, column 2 set off by two taps; the objective
        /// destroyer at row 4, column 4 aimed at row 0, column 0.
        /// </summary>
        static GameObject Tutorial()
        {
            var go = new GameObject("Tutorial_Level_" + TutorialLevel);
            go.AddComponent<ToscanaTutorialManager>();
            TutorialStep<ToscanaTutorialJustTap>(go, "TUTORIAL_TAP");
            var move = TutorialStep<ToscanaTutorialMovePiece>(go, "TUTORIAL_MOVE");
            move.pieceToMove = Piece(3, 4);
            move.swipeDirection = ToscanaTutorialMovePiece.SwipeDirection.Left;
            TutorialStep<ToscanaTutorialDobleTap>(go, "TUTORIAL_DOUBLE_TAP").pieceToDobleTap = Piece(5, 2);
            var objective = TutorialStep<ToscanaTutorialSetButterflyObjective>(go, null);
            objective.tileTypeToGo = TileType.NORMAL;
            return go;
        }

        /// <summary>The hammer's button, then the hammer on the tile at row 3, column 3.</summary>
        static GameObject HammerTutorial()
        {
            var go = new GameObject("Tutorial_Level_" + HammerTutorialLevel);
            go.AddComponent<ToscanaTutorialManager>();
            TutorialStep<ToscanaTutorialTapButton>(go, "TUTORIAL_HAMMER_BUTTON").button = "BtnHammer";
            TutorialStep<ToscanaTutorialUseHammerPowerUp>(go, "TUTORIAL_HAMMER_USE").highlightObjects = new[]
            {
                new ToscanaTutorialBase.HighlightItem { type = ToscanaTutorialBase.HighlightItemType.Component, boardPiece = Piece(3, 3) },
            };
            return go;
        }

        static T TutorialStep<T>(GameObject tutorial, string messageKey) where T : ToscanaTutorialBase
        {
            var step = tutorial.AddComponent<T>();
            step.messageKey = messageKey;
            step.messagePosition = new Vector3(0f, 400f, 0f);
            step.highlightObjects = new ToscanaTutorialBase.HighlightItem[0];
            return step;
        }

        static ToscanaTutorialBase.BoardPieceRef Piece(int row, int col)
        {
            return new ToscanaTutorialBase.BoardPieceRef { pos = new Vector2(col, row) };
        }

        /// <summary>The arrow over a board piece, kept on screen by its PositionTransfer, with its three clips.</summary>
        static GameObject MovetileIndicator()
        {
            var go = new GameObject("Movetile_Indicator");
            var arrow = Build.Child(go.transform, "Arrow");
            arrow.AddComponent<PositionTransfer>().pivot = go.transform;
            Build.Clips(arrow, ("MovetileIndicator", 1f), ("MovetileIndicatorDoubleTap", 1f), ("MovetileIndicatorTap", 1f));
            Build.Child(arrow.transform, "Pivot");
            Build.Label(arrow.transform, "Text", null, "TUTORIAL_ARROW");
            return go;
        }

        static GameObject TaskInfo()
        {
            var go = new GameObject("TaskInfo");
            go.AddComponent<RectTransform>();
            var view = go.AddComponent<TaskView>();
            view.taskDescription = Build.Label(go.transform, "Description", null);
            view.taskImage = Build.Child(go.transform, "Image").AddComponent<Image>();
            go.AddComponent<TaskAnimationInfo>();
            return go;
        }
    }
}
