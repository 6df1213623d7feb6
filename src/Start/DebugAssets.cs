using Pelmelio.Core.Controller;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The developers' board controller, in the Resources folder where a level's controllers are
    /// looked up by name (DataController.GetController), so a level that holds it loads it back.
    /// </summary>
    public static partial class Assets
    {
        static void RegisterDebug()
        {
            Host.RegisterResource("Controllers/TestBoardController", () => new GameObject("TestBoardController", typeof(TestBoardController)));
        }
    }
}
