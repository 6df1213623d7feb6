/*
 * Builds the Map's popups, the skin option button and the story's day graphs as factories
 * registered by resource path, so each object is made only when its path is asked for. Day turns a
 * list of task tuples into a DayGraph of task nodes, each followed by a sequence node whose inner
 * graph lets the player pick the repaired item's skin. Popup and PopupButton are shared by every
 * popup factory here and in the other Assets parts. Node guids, field names and child names are
 * the links that other code looks up by string, so they must stay as written.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The Map's assets: its popups under Popups/Map, the skin option button, and the days of the
    /// story (Day_0000, Day_0001), each a graph of tasks that cost stars and of the sequences a
    /// completed task starts.
    /// </summary>
    public static partial class Assets
    {
        static void RegisterMap()
        {
            Host.RegisterResource("Map/OptionButton", OptionButton);
            // In day 0, fountain names yard as the task it follows, so it opens only after yard's
            // done sequence; yard follows none and is open from the start.
            Host.RegisterResource("Day_0000", () => Day(0,
                ("yard", "Area_Yard", 0, "Yard_Benches", null),
                ("fountain", "Area_Yard", 1, "Yard_Fountain", "yard")));
            // In day 1 both tasks follow none, so both are open from the start; their area is
            // Area_Garden, which the Map scene shows only from chapter 1.
            Host.RegisterResource("Day_0001", () => Day(1,
                ("table", "Area_Garden", 2, "Garden_Table", null),
                ("gate", "Area_Garden", 1, "Garden_Gate", null)));

            Host.RegisterResource("Popups/Map/LevelInfoPopup", LevelInfoPopup);
            Host.RegisterResource("Popups/Map/TasksPopup", TasksPopup);
            // The params strings after the text key become the popup's buttons, each with that id
            // and a label key of BUTTON_ plus the id in upper case, e.g. playLevel gives
            // BUTTON_PLAYLEVEL.
            Host.RegisterResource("Popups/Map/NoMoreTasksPopup", () => Popup<NoMoreTasksPopup>("NoMoreTasksPopup", "NO_MORE_TASKS", "close").gameObject);
            Host.RegisterResource("Popups/Map/NoMoreLevelsPopup", () => Popup<NoMoreLevelsPopup>("NoMoreLevelsPopup", "NO_MORE_LEVELS", "play", "close").gameObject);
            Host.RegisterResource("Popups/Map/GameLoopPopup", () => Popup<GameLoopPopup>("GameLoopPopup", "GAME_LOOP", "playLevel", "close").gameObject);
            Host.RegisterResource("Popups/Map/StorePopup", () => Popup<StorePopup>("StorePopup", "STORE", "close").gameObject);
            Host.RegisterResource("Popups/Map/AlbumPopup", AlbumPopup);
            Host.RegisterResource("Popups/Map/LivesPopup", LivesPopup);
            Host.RegisterResource("Popups/Map/PausePopup", MapPause);
            Host.RegisterResource("Popups/Map/DailyRewardPopup", () => RewardPopup("DailyRewardPopup", "DAILY_REWARD"));
            Host.RegisterResource("Popups/Map/RewardPopup", () => RewardPopup("RewardPopup", "REWARD"));
            Host.RegisterResource("Popups/Map/EndContentChallengePopup", EndContentChallengePopup);
        }

        /// <summary>
        /// A day: per task (id, area, stars, item, the task it follows) a task node and, after it, a
        /// sequence where the player chooses the repaired item's skin. Tasks that follow none are
        /// open from the start of the day.
        /// </summary>
        static DayGraph Day(int day, params (string id, string area, int stars, string item, string after)[] tasks)
        {
            // Each task adds two nodes in list order, a task node and then its done sequence, so
            // the graph's node order, and with it the hash below, depends on the order of the
            // tuples.
            var graph = ScriptableObject.CreateInstance<DayGraph>();
            foreach (var (id, area, stars, item, after) in tasks)
            {
                var taskNode = graph.AddNode<TaskNode>();
                // Guids follow day{day}_{id}, e.g. day0_yard; the done node below adds _done,
                // which is the pattern the lookup for a following task rebuilds.
                Scenes.SetField(taskNode, "nodeGuid", $"day{day}_{id}");
                taskNode.task = new Task { id = id, areaRef = area, todoRes = "Tasks/" + id };
                // The cost is written by reflection, which also reaches a non-public field; a
                // wrong name throws ArgumentException.
                Scenes.SetField(taskNode.task, "cost", stars);
                var sequenceNode = graph.AddNode<SequenceLoaderNode>();
                Scenes.SetField(sequenceNode, "nodeGuid", $"day{day}_{id}_done");
                sequenceNode.sequenceGraph = ScriptableObject.CreateInstance<SequenceGraph>();
                var customize = sequenceNode.sequenceGraph.AddNode<CustomizeItemNode>();
                // The customize node's guid is the item name itself, e.g. Yard_Benches, the same
                // string as its itemRef and the item's id in the Map scene.
                Scenes.SetField(customize, "nodeGuid", item);
                customize.itemRef = item;
                // A task's exit leads into its own done sequence, so finishing the task starts the
                // skin choice.
                taskNode.GetOutputPort("exit").Connect(sequenceNode.GetInputPort("enter"));
                if (after != null)
                {
                    // The task named in after must come earlier in the same call: First throws
                    // InvalidOperationException if no node day{day}_{after}_done exists yet, e.g.
                    // fountain finds day0_yard_done only because yard is listed before it.
                    var previous = graph.nodes.OfType<SequenceLoaderNode>().First(n => n.NodeGuid == $"day{day}_{after}_done");
                    previous.GetOutputPort("exit").Connect(taskNode.GetInputPort("enter"));
                }
            }
            // Story nodes are added after all the task nodes, so they come last in the node order
            // and in the hash.
            AddStory(day, graph);
            // The cast needs every node, story ones included, to be a SequenceBaseNode, otherwise
            // it throws InvalidCastException.
            var guids = string.Join(",", graph.nodes.Select(n => ((SequenceBaseNode)n).NodeGuid));
            // fileMd5 is the lower-case hex MD5 of the comma-joined guids in node order, so
            // adding, renaming or reordering nodes changes it, while the same tuples always give
            // the same value.
            graph.fileMd5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(guids))).ToLowerInvariant();
            return graph;
        }

        static T Popup<T>(string name, string textKey, params string[] buttons) where T : Popup
        {
            // The popup is built on a new root with a RectTransform, so the labels and buttons
            // made under it have UI transforms to sit in.
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            var popup = go.AddComponent<T>();
            // Both animations are empty clips of 0.3 seconds each, giving the popup's show and
            // hide a fixed duration.
            popup.showAnimation = new AnimationClip { length = 0.3f };
            popup.hideAnimation = new AnimationClip { length = 0.3f };
            // A null key leaves out the Text label; LevelInfoPopup uses this and makes its own
            // title label instead.
            if (textKey != null)
            {
                Build.Label(go.transform, "Text", null, textKey);
            }
            // A popup's own buttons carry their ids, as in its prefab, so its Start can tell them apart before theirs run.
            foreach (var id in buttons)
            {
                // The child GameObject is named by the id and its PopupButton gets the same id.
                PopupButton(go.transform, id, "BUTTON_" + id.ToUpperInvariant()).GetComponent<PopupButton>().id = id;
            }
            return popup;
        }

        static GameObject PopupButton(Transform parent, string id, string labelKey = null)
        {
            // The id here names only the child GameObject; the PopupButton's id is set by the
            // caller where a popup needs it.
            var go = Build.Child(parent, id);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<PopupButton>();
            // A null label key gives a bare button, used where a Cost label or other content is
            // added under it instead.
            if (labelKey != null)
            {
                Build.Label(go.transform, "Label", null, labelKey);
            }
            return go;
        }

        static GameObject OptionButton()
        {
            // OptionButton is the template that EditUI in the Map scene loads from
            // Map/OptionButton for the skin selector's buttons.
            var go = new GameObject("OptionButton");
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            var button = go.AddComponent<MapCustomizableItemButton>();
            button.icon = Build.Child(go.transform, "Icon").AddComponent<Image>();
            button.nameLabel = Build.Label(go.transform, "Name", null);
            button.selectedMark = Build.Child(go.transform, "Selected");
            // The price label sits under the Cost pivot, so hiding the pivot hides the price with
            // it.
            button.costPivot = Build.Child(go.transform, "Cost");
            button.costLabel = Build.Label(button.costPivot.transform, "Price", null);
            return go;
        }

        /// <summary>A card per open task: its text, and a button showing its cost or, at no cost, a free one.</summary>
        static GameObject TasksPopup()
        {
            // The card under Tasks is a template in a vertical layout, so cards copied from it
            // stack one under another.
            var popup = Popup<TasksPopup>("TasksPopup", "TASKS_TITLE", "close");
            var list = Build.Child(popup.transform, "Tasks");
            list.AddComponent<VerticalLayoutGroup>();
            var view = Build.Child(list.transform, "TaskTemplate").AddComponent<TaskView>();
            view.taskDescription = Build.Label(view.transform, "Description", null);
            view.taskImage = Build.Child(view.transform, "Image").AddComponent<Image>();
            // Of the two buttons, the one with cost has no label key and gets its Cost label under
            // it; the free one is labelled TASK_FREE.
            view.btnWithCost = PopupButton(view.transform, "BtnWithCost");
            view.taskCost = Build.Label(view.btnWithCost.transform, "Cost", null);
            view.btnWithOutCost = PopupButton(view.transform, "BtnWithOutCost", "TASK_FREE");
            popup.taskViewTemplate = view;
            return popup.gameObject;
        }

        /// <summary>The level's title (the popup's first text), its goals, play and close.</summary>
        static GameObject LevelInfoPopup()
        {
            // Passing null gives no Text label and no buttons from Popup; the title, play and
            // close are added below instead.
            var popup = Popup<LevelInfoPopup>("LevelInfoPopup", null);
            popup.titleLabel = Build.Label(popup.transform, "Title", null);
            // Objectives and Boosters add the goal display and the booster slots under the popup.
            Objectives(popup.transform, false);
            popup.boostersDisplayer = Boosters(popup.transform);
            // The play button is named ButtonPlay but its PopupButton id is set to play.
            PopupButton(popup.transform, "ButtonPlay", "BUTTON_PLAY").GetComponent<PopupButton>().id = "play";
            PopupButton(popup.transform, "close", "BUTTON_CLOSE");
            return popup.gameObject;
        }

        static GameObject AlbumPopup()
        {
            // Both state labels are built, one for an album not active yet and one for an active
            // album.
            var popup = Popup<AlbumPopup>("AlbumPopup", null, "close");
            popup.albumNotActiveYet = Build.Label(popup.transform, "NotActiveYet", null, "ALBUM_NOT_YET");
            popup.albumActive = Build.Label(popup.transform, "Active", null, "ALBUM_ACTIVE");
            return popup.gameObject;
        }

        /// <summary>Full: the lives and OK; recharging: the lives, the next life's timer and the refill for coins.</summary>
        static GameObject LivesPopup()
        {
            var popup = Popup<LivesPopup>("LivesPopup", null, "close");
            popup.livesPivot = Build.Child(popup.transform, "Lives");
            popup.infiniteLivesPivots = Build.Child(popup.transform, "InfiniteLives");
            Build.Label(popup.infiniteLivesPivots.transform, "Text", null, "INFINITE_LIVES");
            // Full and Recharging sit under the Lives pivot, so hiding that pivot hides both, as
            // with infinite lives.
            popup.fullUI = (RectTransform)Build.Child(popup.livesPivot.transform, "Full").transform;
            Build.Label(popup.fullUI, "Lives", null);
            popup.rechargingUI = (RectTransform)Build.Child(popup.livesPivot.transform, "Recharging").transform;
            // The recharging state's lives label sits under its own Counter child, apart from the
            // Full state's label.
            Build.Label(Build.Child(popup.rechargingUI, "Counter").transform, "Lives", null);
            Build.Label(popup.rechargingUI, "NextLifeIn", null, "NEXT_LIFE_IN");
            popup.nextLifeCounter = Build.Label(popup.rechargingUI, "NextLife", null);
            var ok = PopupButton(popup.transform, "BtnOk", "BUTTON_OK");
            // The OK button is named BtnOk but carries the id close.
            ok.GetComponent<PopupButton>().id = "close";
            popup.buttonOk = (RectTransform)ok.transform;
            // The refill button has no label key; its Cost label is added under it.
            popup.buttonRefill = (RectTransform)PopupButton(popup.transform, "refill").transform;
            Build.Label(popup.buttonRefill, "Cost", null);
            return popup.gameObject;
        }

        static GameObject MapPause()
        {
            // Exit and close come from Popup; the two sound toggles are added afterwards with
            // their own children.
            var popup = Popup<MapPausePopup>("PausePopup", "PAUSE", "exit", "close");
            popup.sfxButton = PopupButton(popup.transform, "toggleFX", "BUTTON_SFX").GetComponent<PopupButton>();
            // Each toggle's Check child holds a SOUND_OFF text.
            Build.Label(Build.Child(popup.sfxButton.transform, "Check").transform, "Text", null, "SOUND_OFF");
            popup.musicButton = PopupButton(popup.transform, "toggleMusic", "BUTTON_MUSIC").GetComponent<PopupButton>();
            Build.Label(Build.Child(popup.musicButton.transform, "Check").transform, "Text", null, "SOUND_OFF");
            return popup.gameObject;
        }

        static GameObject RewardItem(Transform parent)
        {
            var item = Build.Child(parent, "RewardItem").AddComponent<RewardItem>();
            item.nameLabel = Build.Label(item.transform, "Name", null);
            item.amountLabel = Build.Label(item.transform, "Amount", null);
            return item.gameObject;
        }

        static GameObject RewardPopup(string name, string titleKey)
        {
            var popup = Popup<RewardPopup>(name, titleKey, "collect");
            // An empty array, so the popup gets no layout groups from this field; the reward row
            // has its own horizontal layout.
            popup.layoutGroups = new LayoutGroup[0];
            var row = Build.Child(popup.transform, "Rewards");
            row.AddComponent<HorizontalLayoutGroup>();
            // The one reward item is built inside the row, so items made from it line up in the
            // same horizontal layout.
            popup.rewardItemPrefab = RewardItem(row.transform);
            return popup.gameObject;
        }

        /// <summary>
        /// Three chests, each with its level count and its button, and the play button; the key
        /// animation on the active pivot; the cooldown countdown.
        /// </summary>
        static GameObject EndContentChallengePopup()
        {
            // The close button comes from Popup and stays outside both the active and cooldown
            // pivots.
            var popup = Popup<EndContentChallengePopup>("EndContentChallengePopup", "CHALLENGE", "close");
            popup.activePivot = Build.Child(popup.transform, "Active");
            // Play goes with the run, so it hides with it during the cooldown.
            PopupButton(popup.activePivot.transform, "play", "BUTTON_PLAY");
            var animator = popup.activePivot.AddComponent<Animator>();
            // The controller holds one clip, Active_Key, 1 second long, on the active pivot.
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Active_Key", length = 1f } } };
            popup.progressionText = Build.Label(popup.activePivot.transform, "Progression", null);
            var chests = Build.Child(popup.activePivot.transform, "Chests");
            // Range(1, 3) yields 1, 2 and 3, giving Chest1 to Chest3 with buttons reward_selected1
            // to reward_selected3; the array keeps that order.
            popup.rewardViews = Enumerable.Range(1, 3).Select(i =>
            {
                var chest = Build.Child(chests.transform, "Chest" + i);
                var button = PopupButton(chest.transform, "reward_selected" + i);
                return new EndContentChallengePopup.RewardView
                {
                    canvas = chest.AddComponent<CanvasGroup>(),
                    requiredLevelsLabel = Build.Label(chest.transform, "Levels", null),
                    button = button.GetComponent<PopupButton>(),
                    indicator = Build.Child(chest.transform, "Selected"),
                };
            }).ToArray();
            var rewards = Build.Child(popup.activePivot.transform, "Rewards");
            rewards.AddComponent<HorizontalLayoutGroup>();
            popup.rewardItemPrefab = RewardItem(rewards.transform);
            // The cooldown pivot is a sibling of the active one, so one can be shown while the
            // other is hidden.
            popup.cooldownPivot = Build.Child(popup.transform, "Cooldown");
            Build.Label(popup.cooldownPivot.transform, "Text", null, "CHALLENGE_COOLDOWN");
            popup.countdown = Build.Child(popup.cooldownPivot.transform, "Countdown").AddComponent<UICountdownText>();
            // The reward panel is a plain child of the popup, outside both pivots.
            popup.rewardPanelPopup = Build.Child(popup.transform, "RewardPanel");
            return popup.gameObject;
        }
    }
}
