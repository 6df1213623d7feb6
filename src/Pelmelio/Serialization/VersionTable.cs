/*
 * Holds the shared serialization base class and the plain JSON payload classes for boards.
 * SerializableObject stores an object's name, an id and a dictionary of extra parameters. With a
 * comparison object, that dictionary holds only the values that differ from it; without one, it
 * holds all parameters read from the object. The editor-property methods turn this state into
 * PropertyData lists and back, and subclasses claim their own properties through the base-property
 * hooks. The remaining classes are field containers with short JSON keys used by the board
 * serializers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Serialization
{
    [System.Serializable]
    public class SerializableObject : ISerializableObject, IEditorProperties
    {
        [Newtonsoft.Json.JsonProperty ("n")]
        public string name;
        [Newtonsoft.Json.JsonProperty ("i")]
        public string id;
        [Newtonsoft.Json.JsonProperty ("ep")]
        public Dictionary<string, object> extraParams;

        /// <summary>
        /// Looked up from the concrete subclass through Serializer; it decides which declaring
        /// types are left out of extraParams.
        /// </summary>
        protected System.Type serializedType;
        /// <summary>
        /// Object the extra parameters are diffed against; when it is null, the full parameter set
        /// is stored.
        /// </summary>
        protected object objectToCompare;

        public SerializableObject ()
        {
            serializedType = Serializer.GetSerializedTypeFromCustomSerializer (GetType ());
        }

        public SerializableObject (object objectToCompare) : this ()
        {
            this.objectToCompare = objectToCompare;
        }

        public virtual void Serialize (object obj)
        {
            name = SerializeName (obj);
            // With a comparison object, the id is that object's name. For example, an instance
            // named "Bomb (1)" compared with a prefab named "Bomb" gets id "Bomb".
            id = SerializeId (obj);
            SerializeExtraParams (obj);
        }

        public virtual void Deserialize (object obj)
        {
            // Only the name is written back, and only to MonoBehaviours; id is not applied to the
            // object.
            MonoBehaviour mono = obj as MonoBehaviour;
            if (mono != null)
            {
                mono.name = DeserializeName (obj);
            }

            DeserializeExtraParams (obj);
        }

        // These methods are virtual in order for the derived classes to add their own properties
        public virtual List<PropertyData> GetEditorProperties ()
        {
            List<PropertyData> props = GetBaseEditorProperties ();

            // Sanitize any extra params that are leftover from the comparing process in order to make the user see everything the object has
            Dictionary<string, object> dict = GameObjectMerger.SanitizeDictionary (extraParams);

            // Extra params
            List<PropertyData> extraProps = LevelGameObjectSerializer.GetPropertiesFromDictionaryOfParams (dict);
            if (extraProps != null && extraProps.Count > 0)
            {
                props.AddRange (extraProps);
            }

            return props;
        }

        public virtual void SetFromEditorProperties (List<PropertyData> properties)
        {
            // Properties that the subclass hook returns as base properties are excluded, and only
            // the rest become extra parameters.
            List<PropertyData> baseProperties = SetBasePropertiesFromEditorProperties (properties);

            List<PropertyData> extraProperties = new List<PropertyData> ();
            for (int i = 0; i < properties.Count; ++i)
            {
                if (!baseProperties.Contains (properties [i]))
                {
                    extraProperties.Add (properties [i]);
                }
            }

            Dictionary<string, object> dictionaryOfParams = LevelGameObjectSerializer.GetDictionaryOfParamsFromProperties (extraProperties, false);
            // With a comparison object, only values that differ from its current parameters are
            // kept, so editing a value back to the prefab's value drops it from extraParams.
            if (GetObjectToCompare () != null)
            {
                List<System.Type> declaredTypesToIgnore = GetDeclaringTypesToIgnoreForExtraParams ();
                Dictionary<string, object> dictionaryToCompare = GameObjectMerger.GetDictionaryOfParams (GetObjectToCompare (), declaredTypesToIgnore, null);
                extraParams = GameObjectMerger.GetDiffOfDictionaries (dictionaryToCompare, dictionaryOfParams);
            }
            else
            {
                extraParams = dictionaryOfParams;
            }

            // An empty dictionary is stored as null, the same as in SerializeExtraParams.
            if (extraParams != null && extraParams.Count == 0)
            {
                extraParams = null;
            }
        }

        protected virtual object GetObjectToCompare ()
        {
            return objectToCompare;
        }

        /// <summary>
        /// The result is null for a non-MonoBehaviour object unless a comparison object that is a
        /// MonoBehaviour exists.
        /// </summary>
        protected virtual string SerializeId (object obj)
        {
            string id = null;
            if (GetObjectToCompare () != null)
            {
                id = SerializeName (GetObjectToCompare ());
            }
            else
            {
                id = SerializeName (obj);
            }

            return id;
        }

        protected virtual string SerializeName (object obj)
        {
            string name = null;

            MonoBehaviour mono = obj as MonoBehaviour;
            if (mono != null)
            {
                name = mono.gameObject.name;
            }

            return name;
        }

        /// <summary>
        /// Returns the saved name unchanged; overrides can derive it from the object instead.
        /// </summary>
        protected virtual string DeserializeName (object obj)
        {
            return name;
        }

        /// <summary>
        /// Starts with serializedType and adds each class in its hierarchy that has its own custom
        /// serializer. GameObjectMerger receives this list as the declaring types whose members it
        /// leaves out.
        /// </summary>
        protected virtual List<System.Type> GetDeclaringTypesToIgnoreForExtraParams ()
        {
            List<System.Type> declaredTypesToIgnore = new List<System.Type> ();
            declaredTypesToIgnore.Add (serializedType);

            IEnumerable<System.Type> typeHierarchy = ReflectionUtils.GetClassHierarchy (serializedType);
            foreach (System.Type type in typeHierarchy)
            {
                if (Serializer.HasCustomSerializer (type))
                {
                    declaredTypesToIgnore.Add (type);
                }
            }

            return declaredTypesToIgnore;
        }

        /// <summary>
        /// Base hooks: no properties are contributed and none are claimed, so every edited property
        /// becomes an extra parameter unless a subclass overrides these.
        /// </summary>
        protected virtual List<PropertyData> GetBaseEditorProperties ()
        {
            return new List<PropertyData> ();
        }

        protected virtual List<PropertyData> SetBasePropertiesFromEditorProperties (List<PropertyData> properties)
        {
            return new List<PropertyData> ();
        }

        /// <summary>
        /// Without a comparison object, every parameter is saved; with one, only the diff from it.
        /// GetDiff takes the comparison object first, then the serialized object.
        /// </summary>
        void SerializeExtraParams (object obj)
        {
            List<System.Type> declaredTypesToIgnore = GetDeclaringTypesToIgnoreForExtraParams ();

            if (GetObjectToCompare () == null)
            {
                extraParams = GameObjectMerger.GetDictionaryOfParams (obj, declaredTypesToIgnore, null);
            }
            else
            {
                extraParams = GameObjectMerger.GetDiff (GetObjectToCompare (), obj, declaredTypesToIgnore);
            }

            if (extraParams != null && extraParams.Count == 0)
            {
                extraParams = null;
            }
        }

        /// <summary>
        /// The dictionary is sanitized before merging, and nothing is merged when it is null or
        /// empty.
        /// </summary>
        void DeserializeExtraParams (object obj)
        {
            if (extraParams != null && extraParams.Count > 0)
            {
                Dictionary<string, object> dictionaryOfParams = GameObjectMerger.SanitizeDictionary (extraParams);

                GameObjectMerger.MergeDiff (obj, dictionaryOfParams);
            }
        }
    }

    /// <summary>
    /// Uses the same JSON keys as BoardDataSO for the template, conditions and tiles. It applies
    /// only those fields and the name to an existing BoardData, leaving position, sets, layout and
    /// pieces as they are. TileSet and the condition sets must already be assigned on the board,
    /// because Deserialize reads them.
    /// </summary>
    [System.Serializable]
    public class BoardDataInfoSO
    {
        public string id;
        [Newtonsoft.Json.JsonProperty ("ti")]
        public string boardTemplateId;
        [Newtonsoft.Json.JsonProperty ("wc")]
        public AbstractWinConditionSO winCond;
        [Newtonsoft.Json.JsonProperty ("lc")]
        public AbstractLoseConditionSO loseCond;
        [Newtonsoft.Json.JsonProperty ("td")]
        public List<LevelTileInfo> tilesData;

        public BoardDataInfoSO ()
        {
        }

        public void Deserialize (object obj)
        {
            Pelmelio.Core.Data.BoardData boardData = obj as Pelmelio.Core.Data.BoardData;

            GameObject container = boardData.gameObject;
            container.name = this.id;
            // The template id is copied even when it is null, which clears any previous value.
            boardData.boardTemplateId = boardTemplateId;

            // Board data provider
            CreateBoardDataProvider (boardData);

            // Win and lose conditions
            if (winCond != null && boardData.WinConditionsSet != null)
            {
                // The condition is rebuilt from the board's set by the saved id, with the board as
                // parent. A missing set, a missing saved condition or a null result only logs a
                // warning.
                Pelmelio.Core.Data.Condition.AbstractWinCondition winCond = LevelGameObjectSerializer.DeserializeSetItemById<Pelmelio.Core.Data.Condition.AbstractWinCondition> (boardData.WinConditionsSet, this.winCond, 
                    this.winCond.id, boardData.transform);
                if (winCond == null)
                {
                    Debug.LogWarning ("[BoardDataSO] There is no Win Condition Set selected or it is empty.");
                }
            } else
            {
                Debug.LogWarning ("[BoardDataSO] There is no Win Condition Set selected or it is empty.");
            }

            if (loseCond != null && boardData.LoseConditionsSet != null)
            {
                Pelmelio.Core.Data.Condition.AbstractLoseCondition loseCond = LevelGameObjectSerializer.DeserializeSetItemById<Pelmelio.Core.Data.Condition.AbstractLoseCondition> (boardData.LoseConditionsSet, this.loseCond,
                    this.loseCond.id, boardData.transform);
                if (loseCond == null)
                {
                    Debug.LogWarning ("[BoardDataSO] There is no Lose Condition Set selected or it is empty.");
                }
            } else
            {
                Debug.LogWarning ("[BoardDataSO] There is no Lose Condition Set selected or it is empty.");
            }
        }

        /// <summary>
        /// Works the same way as BoardDataSO's tile rebuilding: unknown tile names are skipped, and
        /// a missing or empty saved list leaves the provider's list untouched.
        /// </summary>
        void CreateBoardDataProvider (Pelmelio.Core.Data.BoardData board)
        {
            GameObject container = board.gameObject;
            Pelmelio.Core.Data.BoardDataProvider boardDataProvider = container.GetComponent<Pelmelio.Core.Data.BoardDataProvider> ();
            if (tilesData != null && tilesData.Count > 0)
            {
                boardDataProvider.tilesData = new List<Pelmelio.Core.Data.LevelTilesData> ();

                for (int i = 0; i < tilesData.Count; ++i)
                {
                    LevelTileInfo info = tilesData[i];

                    Transform tilePrefab = board.TileSet.GetPrefab (info.name);
                    if(tilePrefab == null)
                    {
                        continue;
                    }

                    Pelmelio.Core.Data.LevelTilesData levelTileData = new Pelmelio.Core.Data.LevelTilesData ();
                    levelTileData.tile = tilePrefab.GetComponent<Pelmelio.Core.BoardElement.DefaultTile> ();
                    levelTileData.probability = info.probability;
                    levelTileData.numMaxInBoard = info.numMaxInBoard;
                    levelTileData.numMaxTotal = info.numMaxTotal;
                    boardDataProvider.tilesData.Add (levelTileData);
                }
            }
        }
    }

    /// <summary>
    /// Names of the config sets a board uses, resolved back through DataController.GetConfigSet.
    /// powerUpSet stays null when the board had no power-up set.
    /// </summary>
    [System.Serializable]
    public class DatabaseInfo
    {
        [Newtonsoft.Json.JsonProperty ("pu")]
        public string powerUpSet;
        [Newtonsoft.Json.JsonProperty ("bp")]
        public string boardPieceSet;
        [Newtonsoft.Json.JsonProperty ("b")]
        public string borderSet;
        [Newtonsoft.Json.JsonProperty ("t")]
        public string tileSet;
        [Newtonsoft.Json.JsonProperty ("wc")]
        public string winConditionsSet;
        [Newtonsoft.Json.JsonProperty ("lc")]
        public string loseConditionsSet;

        public DatabaseInfo()
        { }
    }

    /// <summary>
    /// Grid size and renderer spacing; CreateBoardPiece computes each piece's local position from
    /// the distances and offsets stored here.
    /// </summary>
    [System.Serializable]
    public class BoardSetupInfo
    {
        [Newtonsoft.Json.JsonProperty ("r")]
        public int rows;
        [Newtonsoft.Json.JsonProperty ("c")]
        public int columns;
        [Newtonsoft.Json.JsonProperty ("vr")]
        public int visibleRows;

        /// <summary>
        /// Initializers act as defaults, because Newtonsoft leaves a member at its initialized
        /// value when the JSON lacks its key; an absent "udc" therefore reads as true.
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("udc")]
        public bool useDefaultConfiguration = true;

        [Newtonsoft.Json.JsonProperty ("hd")]
        public float horizontalTileDistance;
        [Newtonsoft.Json.JsonProperty ("vd")]
        public float verticalTileDistance;
        [Newtonsoft.Json.JsonProperty ("vo")]
        public float verticalTileOffset;
        [Newtonsoft.Json.JsonProperty ("ho")]
        public float horizontalTileOffset;

        public BoardSetupInfo ()
        { }
    }

    /// <summary>
    /// Level flags copied to and from ConfigLevel; each defaults to true except side moves. On
    /// load, enableBorderManager also decides whether a BorderManager is added.
    /// </summary>
    [System.Serializable]
    public class ConfigLevelInfo
    {
        [Newtonsoft.Json.JsonProperty ("sm")]
        public bool enableSideMoves;
        [Newtonsoft.Json.JsonProperty ("c")]
        public bool enableCombos = true;
        [Newtonsoft.Json.JsonProperty ("r")]
        public bool enableReshuffle = true;
        [Newtonsoft.Json.JsonProperty ("s")]
        public bool enableSpawners = true;
        [Newtonsoft.Json.JsonProperty ("bm")]
        public bool enableBorderManager = true;
        [Newtonsoft.Json.JsonProperty ("fp")]
        public bool enableFinalParty = true;

        public ConfigLevelInfo ()
        {
        }
    }

    /// <summary>
    /// One entry of the board data provider's tile list: the name must match a prefab in the
    /// TileSet, and the other values are copied unchanged.
    /// </summary>
    [System.Serializable]
    public class LevelTileInfo
    {
        [Newtonsoft.Json.JsonProperty ("n")]
        public string name;
        [Newtonsoft.Json.JsonProperty ("p")]
        public float probability;
        [Newtonsoft.Json.JsonProperty ("mib")]
        public int numMaxInBoard;
        [Newtonsoft.Json.JsonProperty ("mit")]
        public int numMaxTotal;

        public LevelTileInfo ()
        {
        }
    }
}
