/*
 * Builds the Map scene in code: a dragable camera over the ground, the house with its areas and
 * customizable items, the characters, the MapUI canvas with its panels, and MapFSM, whose states
 * and UI fields are filled from the objects made before it. The area and item names here are the
 * same strings that the day graphs use as areas and items, and UniqueIdManager pairs each name
 * with its transform. SetField sets serialized fields by reflection for the asset builders.
 */
using System;
using System.Reflection;
using Match3Engine;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The Map scene: the house's areas with their items, the main character, the camera, MapUI
    /// (the hub's buttons, the edit panel, the new-day card, the curtain and the popups' layer) and
    /// MapFSM with its states and sequence players.
    /// </summary>
    public static partial class Scenes
    {
        static void Map()
        {
            var cameraGo = Build.Camera().gameObject;
            // Placed 12 up and 12 back, then tilted 45 degrees down, the camera looks at the
            // origin, between the two areas at x -5 and 5.
            cameraGo.transform.position = new Vector3(0f, 12f, -12f);
            cameraGo.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
            var limits = cameraGo.AddComponent<CameraLimits>();
            Build.EventSystem();

            var ground = Build.Root("MapGround");
            // The ground carries the DragableCamera tag and component, which moves the camera
            // inside the limits of the CameraLimits created above.
            ground.tag = "DragableCamera";
            var dragable = ground.AddComponent<DragableCamera>();
            dragable.cameraTransform = cameraGo.transform;
            dragable.cameraLimits = limits;
            cameraGo.AddComponent<MapCamera>().dragableCamera = dragable;

            var house = Build.Root("House").transform;
            var yard = Area(house, "Area_Yard", new Vector3(-5f, 0f, 0f));
            // Each item is given three costs, the first 0, so it gets three skin renderers named
            // 0, 1 and 2, the same count as the three option pivots in EditUI.
            var benches = Item(yard, "Yard_Benches", new Vector3(-1f, 0f, 1f), 0, 150, 300);
            var fountain = Item(yard, "Yard_Fountain", new Vector3(1f, 0f, -1f), 0, 200, 400);
            var garden = Area(house, "Area_Garden", new Vector3(5f, 0f, 0f));
            // The garden is active only from chapter 1, matching Day_0001, whose tasks are in
            // Area_Garden.
            garden.gameObject.AddComponent<ActivateOnChapter>().fromChapter = 1;
            var table = Item(garden, "Garden_Table", new Vector3(-1f, 0f, 0f), 0, 250, 500);
            var gate = Item(garden, "Garden_Gate", new Vector3(1f, 0f, 2f), 0, 100, 200);
            var ids = Build.Root("UniqueIdManager").AddComponent<UniqueIdManager>();
            // ids and objects are parallel arrays, the name at index i going with the transform at
            // the same index, so both must change together.
            ids.ids = new[] { "Area_Yard", "Area_Garden", "Yard_Benches", "Yard_Fountain", "Garden_Table", "Garden_Gate" };
            ids.objects = new[] { yard, garden, benches, fountain, table, gate };

            var characters = Build.Root("Characters");
            // The main character is cached by CharactersCache and passed to Story below.
            var laura = Build.Child(characters.transform, "Laura");
            laura.AddComponent<FreeWalk>();
            laura.AddComponent<FreeWill>();
            characters.AddComponent<CharactersCache>().mainCharacter = laura;

            var ui = Build.Canvas(null, "MapUI");
            var uiCamera = Build.Child(ui.transform, "UICamera").AddComponent<Camera>();
            var main = MainUI(ui.transform);
            // EditUI hands back its done and cancel buttons through out parameters, so the edit
            // state below can be given them.
            var edit = EditUI(ui.transform, out var btnDone, out var btnCancel);
            var newDay = Build.Child(ui.transform, "NewDayUI", false);
            var newDayUI = newDay.AddComponent<NewDayUI>();
            newDay.AddComponent<UIAnimations>();
            Build.Clips(newDay, ("Show", 1.5f), ("Hide", 0.5f));
            // The event has only a function name, so its time is 0 and it fires as soon as the
            // Hide clip starts.
            newDay.GetComponent<Animation>()["Hide"].clip.AddEvent(new AnimationEvent { functionName = "ExitFadeStarts" });
            newDayUI.picture = Build.Child(newDay.transform, "Picture").AddComponent<Image>();
            newDayUI.chapterIdxLabel = Build.Label(newDay.transform, "ChapterIdx", null);
            newDayUI.chapterNameText = Build.Label(newDay.transform, "ChapterName", null);
            var curtainUI = Build.Child(ui.transform, "CurtainUI");
            // The curtain is a child of CurtainUI, and it is CurtainUI that MapFSM is given.
            var curtain = Build.Child(curtainUI.transform, "Curtain", false);
            curtain.AddComponent<UICurtain>();
            curtain.AddComponent<UIAnimations>();
            Build.Clips(curtain, ("Show", 0.5f), ("Hide", 0.5f));
            Build.Label(curtain.transform, "Text", null);
            var dialogOptionsUI = Build.Child(ui.transform, "DialogOptionsUI");
            var minigamesUI = Build.Child(ui.transform, "MinigamesUI");
            // Story takes the id manager and main character built above, so it must run after
            // them.
            Story(ui.transform, ids, laura, dialogOptionsUI, minigamesUI);
            Popups(ui.transform);

            var mapGo = Build.Root("MapFSM");
            var map = mapGo.AddComponent<MapFSM>();
            map.uiCamera = uiCamera;
            map.stateEnter = new MapFSMStateEnter();
            map.stateDailyReward = new MapFSMStateDailyReward();
            // Passing true lets the search also find the cheats component on an inactive object.
            map.stateIdle = new MapFSMStateIdle { cheatsButton = main.GetComponentInChildren<UICheats>(true) };
            map.stateEdit = new MapFSMStateEdit { btnDone = btnDone, btnCancel = btnCancel };
            map.stateSequence = new MapFSMStateSequence();
            map.stateDayEnd = new MapFSMStateDayEnd();
            map.stateExit = new MapFSMStateExit();
            map.mainUI = main;
            // Find depends on MainUI naming a child BtnAlbum; with another name it returns null
            // and .gameObject throws NullReferenceException.
            map.mainUIBtnAlbum = main.transform.Find("BtnAlbum").gameObject;
            map.editUI = edit;
            map.newDayUI = newDay;
            map.curtainUI = curtainUI;
            map.dialogOptionsUI = dialogOptionsUI;
            map.minigamesUI = minigamesUI;
            // Both sequence players are children of MapFSM: one for the day's sequences, one for
            // animations.
            map.daySequencePlayer = Build.Child(mapGo.transform, "DaySequence").AddComponent<DaySequencePlayer>();
            map.animationsSequencePlayer = Build.Child(mapGo.transform, "Animations").AddComponent<SequencePlayer>();
            map.cameraInputLock = new LockCounter();
            // Called last, once every root and field of the scene has been built and wired.
            Build.ActivateRoots();
        }

        /// <summary>An area of the house: where the characters start and the items it holds.</summary>
        static Transform Area(Transform house, string name, Vector3 position)
        {
            // The area is placed relative to the house, e.g. the yard sits 5 to the left of it.
            var area = Build.Child(house, name).transform;
            area.localPosition = position;
            // One start point, Start_0, 2 units in front of the area's centre.
            var starts = Build.Child(area, Task.StartingPointsPivotName).transform;
            Build.Child(starts, "Start_0").transform.localPosition = new Vector3(0f, 0f, -2f);
            // Items are found under this pivot by name, so Item can only run on an area made here.
            Build.Child(area, Task.PointsOfInterestPivotName);
            return area;
        }

        /// <summary>A customizable item: one renderer per skin (named by its index), held to edit it.</summary>
        static Transform Item(Transform area, string name, Vector3 position, params int[] costs)
        {
            // The item goes under the area's points of interest pivot, placed relative to it.
            var go = Build.Child(area.Find(Task.PointsOfInterestPivotName), name);
            go.transform.localPosition = position;
            var item = go.AddComponent<CustomizableItem>();
            var renderer = Build.Child(go.transform, "Renderer");
            // The long press sits on the renderer, so holding the item is what opens it for
            // editing.
            renderer.AddComponent<UILongPress>();
            for (int i = 0; i < costs.Length; i++)
            {
                // One child per cost, named by its index, e.g. costs (0, 150, 300) give children
                // 0, 1 and 2.
                Build.Child(renderer.transform, i.ToString()).AddComponent<SpriteRenderer>();
            }
            item.rendererPivot = renderer.transform;
            item.costs = costs;
            return go.transform;
        }

        static GameObject MainUI(Transform ui)
        {
            var main = Build.Child(ui, "MainUI");
            main.AddComponent<UIAnimations>();
            Build.Clips(main, ("Show", 0.3f), ("Hide", 0.3f));

            var play = Build.Button(main.transform, "BtnPlay");
            // The play button's Level label is what MapLevelButton writes to.
            play.AddComponent<MapLevelButton>().label = Build.Label(play.transform, "Level", null);
            Build.Button(main.transform, "BtnPause");
            var tasks = Build.Button(main.transform, "BtnTasks", "MAP_TASKS");
            var badge = tasks.AddComponent<UITasksBadge>();
            badge.badge = Build.Child(tasks.transform, "Badge");
            badge.count = Build.Label(badge.badge.transform, "Count", null);
            var stars = Build.Button(main.transform, "BtnStars").AddComponent<UIStars>();
            stars.icon = Build.Child(stars.transform, "Icon");
            stars.text = Build.Label(stars.transform, "Stars", null);
            Build.Button(main.transform, "BtnLives", "MAP_LIVES");
            var coins = Build.Button(main.transform, "BtnCoins").AddComponent<UICoins>();
            coins.icon = Build.Child(coins.transform, "Icon");
            coins.text = Build.Label(coins.transform, "Coins", null);
            // The coins display is marked to update itself, unlike the stars display.
            coins.autoUpdates = true;
            Build.Button(main.transform, "BtnAlbum", "MAP_ALBUM");
            var cheats = Build.Child(main.transform, "Cheats").AddComponent<UICheats>();
            cheats.btnCheats = Build.Button(cheats.transform, "OpenCheats");
            return main;
        }

        /// <summary>The edit panel: a pivot per skin for its option button, the skin's notes, done and cancel.</summary>
        static GameObject EditUI(Transform ui, out GameObject btnDone, out GameObject btnCancel)
        {
            var edit = Build.Child(ui, "EditUI");
            edit.AddComponent<UIAnimations>();
            Build.Clips(edit, ("Show", 0.3f), ("Hide", 0.3f));
            var selector = Build.Child(edit.transform, "OptionSelector").AddComponent<MapOptionSelector>();
            for (int i = 0; i < 3; i++)
            {
                Build.Child(selector.transform, "Option" + i);
            }
            // Loads the prefab by the same path under which RegisterMap registers OptionButton.
            selector.buttonTemplatePrefab = Resources.Load<GameObject>("Map/OptionButton");
            selector.goNotes = Build.Child(edit.transform, "Notes");
            selector.notesItemImage = Build.Child(selector.goNotes.transform, "Image").AddComponent<Image>();
            selector.notesItemTitle = Build.Label(selector.goNotes.transform, "Title", null);
            selector.notesItemLongDescription = Build.Label(selector.goNotes.transform, "Description", null);
            selector.goNotesCost = Build.Child(selector.goNotes.transform, "Cost");
            selector.notesPrice = Build.Label(selector.goNotesCost.transform, "Price", null);
            // Both buttons are given to the caller through out parameters as well as to the
            // indicator below.
            btnDone = Build.Button(edit.transform, "BtnDone", "EDIT_DONE");
            btnCancel = Build.Button(edit.transform, "BtnCancel", "EDIT_CANCEL");
            var indicator = Build.Child(edit.transform, "Indicator").AddComponent<MapOptionSelectorIndicator>();
            indicator.pivot = Build.Child(indicator.transform, "Hint");
            Build.Label(indicator.pivot.transform, "Text", null, "EDIT_HINT");
            indicator.doneArrow = Build.Child(indicator.transform, "DoneArrow");
            indicator.btnDone = btnDone;
            return edit;
        }

        /// <summary>Sets a serialized field the way the inspector does, private ones of base classes too.</summary>
        public static void SetField(object target, string field, object value)
        {
            // Walks from the runtime type up through every base type, because GetField on a type
            // does not return private fields declared in its base classes.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    // The first match, the one in the most derived type, is set; base fields with
                    // the same name are left alone.
                    info.SetValue(target, value);
                    return;
                }
            }
            // Reached only when no type in the chain declares the field; the exception message is
            // the field name.
            throw new ArgumentException(field);
        }
    }
}
