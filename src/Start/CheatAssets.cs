using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The debug build's assets: the blackboard singleton with the cheats system beside it, the
    /// cheats popup with its rows, and the node and language selectors its rows open.
    /// </summary>
    public static partial class Assets
    {
        static void RegisterCheats()
        {
            // CheatsSystem stays with the blackboard across scenes; in a release build it removes itself.
            Host.RegisterResource("Singletons/ToscanaBlackboard", () => new GameObject("ToscanaBlackboard", typeof(ToscanaBlackboard), typeof(CheatsSystem)));
            Host.RegisterResource("Popups/Map/UICheatsPopup", CheatsPopup);
            Host.RegisterResource("Popups/Map/UICheatsNodeSelectorPopup", NodeSelectorPopup);
            Host.RegisterResource("Popups/Map/UICheatsLanguageSelectorPopup", LanguageSelectorPopup);
            // The in-level cheat panel's icons for locked, unlocked and owned board pieces.
            foreach (var gizmo in new[] { "Lock", "Unlock", "Owner" })
            {
                Host.RegisterResource("GM3Framework/Gizmos/" + gizmo, () => new Texture2D(32, 32) { name = gizmo });
            }
        }

        /// <summary>The rows of the cheats popup, in order, and the languages of the texts table.</summary>
        static ActionsScriptableObject CheatActions()
        {
            var actions = ScriptableObject.CreateInstance<ActionsScriptableObject>();
            foreach (var (name, tag, type) in new[]
            {
                ("Coins", "coins", ActionCheat.CheatType.Number),
                ("Stars", "stars", ActionCheat.CheatType.Number),
                ("Lives", "lives", ActionCheat.CheatType.Number),
                ("Infinite lives (minutes)", "infiniteLivesTime", ActionCheat.CheatType.Number),
                ("Next level", "level", ActionCheat.CheatType.Number),
                ("Hammers", "powerups", ActionCheat.CheatType.Number),
                ("Day and nodes", "chooseNode", ActionCheat.CheatType.NodeSelector),
                ("Tutorials off (ON)", "noTutorials", ActionCheat.CheatType.Text),
                ("Language", "languageSelector", ActionCheat.CheatType.LanguageSelector),
                ("Time scale", "timeScale", ActionCheat.CheatType.Number),
            })
            {
                actions.actionCheat.Add(new ActionCheat { nameAction = name, tagAction = tag, cheatType = type });
            }
            actions.languages.Add(new Languages { language = SystemLanguage.English });
            actions.languages.Add(new Languages { language = SystemLanguage.Spanish });
            return actions;
        }

        static InputField Field(Transform parent, string name)
        {
            var input = Build.Child(parent, name).AddComponent<InputField>();
            input.textComponent = Build.Label(input.transform, "Value", null);
            return input;
        }

        /// <summary>A grid of rows cloned from the CheatItem template (its name, its field, a button for the selectors), execute and close.</summary>
        static GameObject CheatsPopup()
        {
            var popup = Popup<UICheatsPopup>("UICheatsPopup", "CHEATS_TITLE", "CheatsExecute", "close");
            popup.grid = Build.Child(popup.transform, "Grid").AddComponent<GridLayoutGroup>();
            var item = Build.Child(popup.grid.transform, "CheatItem").AddComponent<CheatItem>();
            item.itemName = Build.Label(item.transform, "Name", null);
            item.input = Field(item.transform, "Input");
            item.itemText = item.input.textComponent;
            item.selectorButton = Build.Button(item.transform, "Select", "CHEATS_SELECT").GetComponent<UIButtonClick>();
            popup.cheatItem = item.gameObject;
            popup.actionScriptableObj = CheatActions();
            return popup.gameObject;
        }

        static GameObject NodeSelectorPopup()
        {
            var popup = Popup<NodeSelectorPopup>("UICheatsNodeSelectorPopup", "CHEATS_DAY_NODES", "close");
            popup.items = new System.Collections.Generic.List<InputField> { Field(popup.transform, "Day"), Field(popup.transform, "Nodes") };
            return popup.gameObject;
        }

        /// <summary>A button per language, cloned from the template; each button's id is its language.</summary>
        static GameObject LanguageSelectorPopup()
        {
            var popup = Popup<LanguageSelectorPopup>("UICheatsLanguageSelectorPopup", "CHEATS_LANGUAGE", "close");
            popup.grid = Build.Child(popup.transform, "Grid").AddComponent<GridLayoutGroup>();
            var button = PopupButton(popup.grid.transform, "LanguageButton").AddComponent<LanguageButton>();
            button.flag = Build.Child(button.transform, "Flag").AddComponent<Image>();
            button.countryText = Build.Label(button.transform, "Country", null);
            popup.languageBtn = button;
            popup.actionScriptableObj = CheatActions();
            return popup.gameObject;
        }
    }
}
