/*
 * Adds only a Vector2 coords array and testInt, defaulting to 7, to AbstractBoardController.
 */
using UnityEngine;


namespace Pelmelio.Core.Controller
{
    public class TestBoardController : AbstractBoardController
    {

        //====Test Vars======
        public Vector2[] coords;
        public int testInt = 7;
        
    }
}
