using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core.Data;
using Pelmelio.Core.PowerUps;
using Pelmelio.Core.Types;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The power-ups: the set the power-ups controller loads (one prefab per PowerupType, in its
    /// order: the hammer and the three pre-level boosters), the hammer's view with its hit clip, the
    /// purchase and unlock popups, the HUD's power-up button, LevelInfoPopup's booster slots, and
    /// the older family's set that the board's PowerUpProvider offers.
    /// </summary>
    public static partial class Assets
    {
        const string PowerUpViews = "PowerUps/";

        static void RegisterPowerUps()
        {
            Host.RegisterResource(Sets + "TC_PowerUpsSet", () => Set<PowerUpsSet>("TC_PowerUpsSet", Hammer(),
                Booster(PowerupType.ExtraRockets, (TileType.SPECIAL_ROW, 1), (TileType.SPECIAL_COLUMN, 1)),
                Booster(PowerupType.ExtraBombs, (TileType.SPECIAL_BOMB, 2)),
                Booster(PowerupType.ExtraColorBombs, (TileType.SPECIAL_BOMB_COLOR, 1))));
            Host.RegisterResource(PowerUpViews + "HammerView", HammerView);
            Host.RegisterResource("Popups/Game/PowerupPurchasePopup", PurchasePopup);
            Host.RegisterResource("Popups/Game/ItemUnlockedPopup", UnlockedPopup);
        }

        /// <summary>The hammer: its view is loaded by path when it is selected and stays hidden until a tile is hit.</summary>
        static Transform Hammer()
        {
            var hammer = new GameObject("Hammer").AddComponent<TC_PowerUp_Hammer>();
            hammer.id = PowerupType.Hammer.ToString();
            hammer.View = "Assets/Resources/" + PowerUpViews + "HammerView.prefab";
            return hammer.transform;
        }

        /// <summary>The hammer's swing: the clip's events hit the tile, destroy it and end the swing.</summary>
        static GameObject HammerView()
        {
            var go = new GameObject("HammerView", typeof(SpriteRenderer), typeof(PowerUpHammerAnimationEvents));
            var clip = Build.Clips(go, ("Hit", 0.8f)).clip;
            clip.AddEvent(new AnimationEvent { time = 0.3f, functionName = "EventHammerHitTarget" });
            clip.AddEvent(new AnimationEvent { time = 0.4f, functionName = "EventHammerDestroyHittedTile" });
            clip.AddEvent(new AnimationEvent { time = 0.8f, functionName = "EventHammerFinishHitAnimation" });
            go.GetComponent<Animation>().playAutomatically = true;
            return go;
        }

        /// <summary>A booster: thrown at the level's start, it puts its special tiles on the board.</summary>
        static Transform Booster(PowerupType type, params (TileType type, int amount)[] tiles)
        {
            var booster = new GameObject(type.ToString()).AddComponent<InstanceTilesPowerUp>();
            booster.id = type.ToString();
            booster.timeBetweenSpawns = 0.2f;
            booster.tilesConfig = tiles.Select(t => new PowerUpTileInfo { tileType = t.type, amount = t.amount }).ToList();
            return booster.transform;
        }

        static GameObject PurchasePopup()
        {
            var popup = Popup<PowerupPurchasePopup>("PowerupPurchasePopup", null, "purchase", "close");
            popup.titleLabel = Build.Label(popup.transform, "Title", null);
            popup.powerupIcon = Build.Child(popup.transform, "Icon").AddComponent<Image>();
            popup.amountLabel = Build.Label(popup.transform, "Amount", null);
            popup.costLabel = Build.Label(popup.transform, "Cost", null);
            return popup.gameObject;
        }

        static GameObject UnlockedPopup()
        {
            var popup = Popup<ItemUnlockedPopup>("ItemUnlockedPopup", null, "close");
            popup.powerupIcon = Build.Child(popup.transform, "Icon").AddComponent<Image>();
            popup.titleText = Build.Label(popup.transform, "Title", null);
            popup.descriptionText = Build.Label(popup.transform, "Description", null);
            return popup.gameObject;
        }

        /// <summary>The HUD's button of an in-level power-up: its icon and its stock.</summary>
        public static void PowerUpButton(Transform parent, PowerupType type)
        {
            var go = Build.Button(parent, "Btn" + type);
            // At the bottom of the screen, on the UI camera's layer, where a tutorial's selector finds it.
            go.layer = LayerMask.NameToLayer("UI");
            go.transform.position = new Vector3(Screen.width / 2f, 100f, 0f);
            ((RectTransform)go.transform).sizeDelta = new Vector2(120f, 120f);
            Build.Child(go.transform, "Icon").AddComponent<Image>();
            Build.Label(go.transform, "Amount", null);
            go.AddComponent<GamePowerupButton>().powerupType = type;
        }

        /// <summary>LevelInfoPopup's booster slots, Booster0.. in PowerupType order after the hammer.</summary>
        static BoostersDisplayer Boosters(Transform parent)
        {
            var displayer = Build.Child(parent, "Boosters").AddComponent<BoostersDisplayer>();
            var boosters = new List<AbstractPowerUp>();
            for (var type = PowerupType.ExtraRockets; type <= PowerupType.ExtraColorBombs; type++)
            {
                Build.Child(displayer.transform, "Booster" + boosters.Count);
                boosters.Add(PowerUpsSet.Instance.GetPrefabByPowerUpType(type));
            }
            displayer.boosters = boosters.ToArray();
            displayer.boosterDisplayerItemPrefab = BoosterItem();
            return displayer;
        }

        /// <summary>A slot's content: locked, held, none left, or chosen for the level; each unlocked state shows the icon and the stock.</summary>
        static BoostersDisplayerItem BoosterItem()
        {
            var go = new GameObject("BoosterItem", typeof(RectTransform), typeof(Image), typeof(Button), typeof(PopupButton));
            var item = go.AddComponent<BoostersDisplayerItem>();
            item.lockedContent = Build.Label(go.transform, "Locked", null, "BOOSTER_LOCKED").transform;
            Transform State(string name)
            {
                var state = Build.Child(go.transform, name).transform;
                Build.Child(state, "Booster_Icon").AddComponent<Image>();
                Build.Label(state, "Amount", null);
                return state;
            }
            item.unlockedContent = State("Unlocked");
            item.emptyContent = State("Empty");
            item.selectedContent = State("Selected");
            return item;
        }

        /// <summary>
        /// The older family, offered by every board's PowerUpProvider (the cheats panel spawns them):
        /// each plays its effect where it is used.
        /// </summary>
        static Transform[] LegacyPowerUps()
        {
            var effect = new GameObject("PowerUpEffect", typeof(ParticleSystem));
            T PowerUp<T>(string id) where T : BasicPowerUp
            {
                var powerUp = new GameObject(id).AddComponent<T>();
                powerUp.id = id;
                powerUp.effectPrefab = effect;
                return powerUp;
            }
            var colorChange = PowerUp<ChangeTileColorPowerUp>("ChangeTileColor");
            colorChange.ColorSelector = Build.Child(colorChange.transform, "ColorSelector", false).transform;
            colorChange.ColorSelector.gameObject.AddComponent<SelectColorOnGUI>();
            colorChange.HideSelectorOnColorSelected = true;
            var rowDestroy = PowerUp<LineDestroyPowerUp>("RowDestroy");
            rowDestroy.DestroyRow = true;
            return new[]
            {
                PowerUp<SingleTileDestroyPowerUp>("SingleTileDestroy").transform,
                PowerUp<SquareDestroyPowerUp>("SquareDestroy").transform,
                rowDestroy.transform,
                PowerUp<LineDestroyPowerUp>("ColumnDestroy").transform,
                PowerUp<DestroyTilesByColorPowerUp>("DestroyTilesByColor").transform,
                colorChange.transform,
            };
        }
    }
}
