/*
 * Lazily created shared holder for one reused WaitForEndOfFrame instance and the index of the
 * BoardTile layer, so callers need not allocate or look these up each time.
 */
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Data
{

    public class Match3Globals 
    {
        public WaitForEndOfFrame waitEndFrame;

        public int layerBoardTile = -1;

        public Match3Globals()
        {
            waitEndFrame = new WaitForEndOfFrame();

            // NameToLayer gives -1 when no layer has this name.
            layerBoardTile = LayerMask.NameToLayer("BoardTile");
        }

        private static Match3Globals instance = null;
        public static Match3Globals Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Match3Globals();
                }

                return instance;
            }
        }
    }
}
