using System.Collections.Generic;
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using Pelmelio.Serialization;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The developers' board controller, in the Resources folder where a level's controllers are
    /// looked up by name (DataController.GetController), so a level that holds it loads it back;
    /// and the Debug scene's blue tile.
    /// </summary>
    public static partial class Assets
    {
        static void RegisterDebug()
        {
            Host.RegisterResource("Controllers/TestBoardController", () => new GameObject("TestBoardController", typeof(TestBoardController)));
            // Its view, TestPieceView, logs and tints each hit but never ends a destroy, so no blast
            // takes its last layer: a blast only hits it.
            Host.RegisterResource("Debug/TileBlue", () =>
            {
                var blue = Element<DefaultTile, TestPieceView>("TileBlue", TileType.NORMAL, TileColorType.Blue);
                blue.Health = int.MaxValue;
                blue.GetComponentInChildren<TestPieceView>().HitColor = Color.red;
                return blue.gameObject;
            });
        }
    }

    /// <summary>
    /// The Debug scene: the Game scene with the debug components a developer adds to a level's scene
    /// (key Y replays TestIAMovement's move, key N sends testanim's tile to its pivot), its blue
    /// tiles TestPieceView's.
    /// </summary>
    public static partial class Scenes
    {
        static void GameWithDebugComponents()
        {
            Game();
            var debug = Build.Root("Debug");
            debug.AddComponent<HUD>();
            debug.AddComponent<GameObjectCounter>().parent = GameObject.Find("Match3BoardGameLogic");
            debug.AddComponent<TestComponent4>().moveDirection = TileMoveDirection.Right;
            var merger = debug.AddComponent<TestGameObjectMerger>();
            merger.monoEnum = merger;
            merger.testEnum = TestGameObjectMerger.TestEnum.ADIOS;
            var move = new IAMovementType { tileToMove = new Vector2(3, 3), direction = TileMoveDirection.Right };
            debug.AddComponent<TestIAMovement>().movementsToExecute = new List<IAMovementType> { move };
            var winConditions = DataController.GetConfigSet<WinConditionSet>("WinConditions");
            debug.AddComponent<TestFindCustomSerializer>().winCondition = winConditions.GetPrefab("TC_DestroyTileWinCondition").GetComponent<AbstractWinCondition>();
            var pivot = Build.Child(debug.transform, "Pivot");
            pivot.transform.position = new Vector3(3, 1, 0);
            var anim = Build.Child(pivot.transform, "Anim").AddComponent<testanim>();
            anim.moveTile = Build.Child(debug.transform, "Tile").AddComponent<DefaultTile>();
            anim.timeTravel = 0.5f;
            var tiles = DataController.GetConfigSet<TileSet>("Tiles").prefabs;
            tiles[System.Array.FindIndex(tiles, t => t.name == "TileBlue")] = Resources.Load<Transform>("Debug/TileBlue");
            Build.ActivateRoots();
        }
    }
}
