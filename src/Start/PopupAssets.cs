/*
 * Registers the factories for the popups that their own code opens, the game's under Popups/Game
 * and the Booster and DayEnd popups under Popups/Map, each built on Popup with any extra buttons
 * and labels added by hand.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The popups that open from their own Show (WinPopup, LosePopup, LoseOfferPopup, LiveLostPopup,
    /// ObjectivePopup under Popups/Game; BoosterPopup, DayEndPopup under Popups/Map), with the
    /// buttons their code handles.
    /// </summary>
    public static partial class Assets
    {
        static void RegisterPopups()
        {
            Host.RegisterResource("Popups/Game/WinPopup", () => Popup<WinPopup>("WinPopup", "GAME_WELL_DONE", "close").gameObject);
            Host.RegisterResource("Popups/Game/LosePopup", () =>
            {
                // Retry comes from Popup with its id; quit and btnClose are added through
                // PopupButton, which only names them.
                var popup = Popup<LosePopup>("LosePopup", "GAME_OUT_OF_MOVES", "retry");
                PopupButton(popup.transform, "quit", "BUTTON_EXIT");
                PopupButton(popup.transform, "btnClose", "BUTTON_CLOSE");
                return popup.gameObject;
            });
            Host.RegisterResource("Popups/Game/LoseOfferPopup", () =>
            {
                // No params buttons: continue and close are added below, after the cost label and
                // the objectives.
                var popup = Popup<LoseOfferPopup>("LoseOfferPopup", "GAME_MORE_MOVES");
                popup.continueCostLabel = Build.Label(popup.transform, "Cost", null);
                Objectives(popup.transform, false);
                PopupButton(popup.transform, "accept", "BUTTON_CONTINUE");
                PopupButton(popup.transform, "btnClose", "BUTTON_CLOSE");
                return popup.gameObject;
            });
            Host.RegisterResource("Popups/Game/LiveLostPopup", () => Popup<LiveLostPopup>("LiveLostPopup", "GAME_LIFE_LOST").gameObject);
            Host.RegisterResource("Popups/Game/ObjectivePopup", () => Popup<ObjectivePopup>("ObjectivePopup", null).gameObject);
            Host.RegisterResource("Popups/Map/BoosterPopup", () =>
            {
                var popup = Popup<BoosterPopup>("BoosterPopup", null, "close");
                // The three icons are created with names only and no texture, in the order
                // rockets, bombs, color bombs.
                popup.boostersIcons = new[] { new Sprite { name = "booster_rockets" }, new Sprite { name = "booster_bombs" }, new Sprite { name = "booster_colorbombs" } };
                popup.icon = Build.Child(popup.transform, "Icon").AddComponent<Image>();
                popup.title = Build.Label(popup.transform, "Title", null);
                popup.description = Build.Label(popup.transform, "Description", null);
                popup.unlocksAt = Build.Label(popup.transform, "UnlocksAt", null);
                return popup.gameObject;
            });
            Host.RegisterResource("Popups/Map/DayEndPopup", () =>
            {
                var popup = Popup<DayEndPopup>("DayEndPopup", null, "close");
                // The link button has no label key, so it carries no text.
                PopupButton(popup.transform, "link");
                return popup.gameObject;
            });
        }
    }
}
