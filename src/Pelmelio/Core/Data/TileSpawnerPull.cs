/*
 * Singleton holding a list of DefaultTile for reuse. Awake caches the transform, creates a list
 * with capacity 12 when the serialized one is null, and then calls InitPull, whose body is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Utils;

namespace Pelmelio.Core.Data
{
    public class TileSpawnerPull : Singleton<TileSpawnerPull>
    {
        public List<DefaultTile> TilesPull;

        protected TileSpawnerPull() { }

        protected Transform cachedTransform;

        private void Awake()
        {
            cachedTransform = transform;

            if (TilesPull == null)
            {
                TilesPull = new List<DefaultTile>(12);
            }

            InitPull();
        }

        protected void InitPull()
        {
        }

    }
}
