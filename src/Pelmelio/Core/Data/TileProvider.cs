/*
 * Builds lookup tables of tile prefabs from the inspector list and hands out new tile instances by
 * type and colour. OnEnable sorts each prefab into a by-colour list and a by-type list. GetTile
 * then searches the by-type list for a matching colour and instantiates that prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Utils;
using System;
using Pelmelio.Core.Types;

namespace Pelmelio.Core.Data
{
    public class TileProvider : MonoBehaviour
    {
        [SerializeField]
        protected List<DefaultTile> tilesPrefabs = new List<DefaultTile> ();

        protected Dictionary<TileColorType, List<DefaultTile>> tilePrefabsByColor = new Dictionary<TileColorType, List<DefaultTile>> ();
        protected Dictionary<TileType, List<DefaultTile>> tilePrefabsByType = new Dictionary<TileType, List<DefaultTile>> ();

        /// <summary>
        /// Until this runs, the lookups are empty, and every GetTile call logs an error and returns
        /// null.
        /// </summary>
        protected virtual void OnEnable ()
        {
            for (int i = 0; i < tilesPrefabs.Count; i++)
            {
                if (!tilePrefabsByColor.ContainsKey (tilesPrefabs[i].TileColor))
                {
                    tilePrefabsByColor[tilesPrefabs[i].TileColor] = new List<DefaultTile> ();    
                }
                tilePrefabsByColor[tilesPrefabs[i].TileColor].Add (tilesPrefabs[i]);

                if (!tilePrefabsByType.ContainsKey (tilesPrefabs[i].TileType))
                {
                    tilePrefabsByType[tilesPrefabs[i].TileType] = new List<DefaultTile> ();    
                }
                tilePrefabsByType[tilesPrefabs[i].TileType].Add (tilesPrefabs[i]);
            }
        }

        public virtual DefaultTile GetTile (TileType tileType, TileColorType tileColor)
        {
            return GetTile<DefaultTile> (tileType, tileColor);
        }

        /// <summary>
        /// Returns a fresh clone of the first prefab, in inspector order, whose colour matches. A
        /// missing type, an empty list or no colour match all log an error and return null. The
        /// result is also null if the clone has no component of type T.
        /// </summary>
        public virtual T GetTile<T> (TileType tileType, TileColorType tileColor) where T: DefaultTile
        {
            List<DefaultTile> lista;
            if (!tilePrefabsByType.TryGetValue (tileType, out lista) || lista.Count == 0)
            {
                Debug.LogError ("tile type " + tileType + " and color " + tileColor + " not found");
                return null;
            }

            for (int i = 0; i < lista.Count; i++)
            {
                if (lista[i].TileColor == tileColor)
                {
                    var tile = UnityEngine.Object.Instantiate (lista[i]);
                    var result = tile.GetComponent<T> ();
                    if (result == null)
                    {
                        UnityEngine.Object.Destroy (tile.gameObject);
                    }
                    return result;
                }
            }
            Debug.LogError ("tile type " + tileType + " and color " + tileColor + " not found");

            return null;
        }
    }
}
