/*
 * Tracks how many tiles of each kind are on the board and how many have been attached in total,
 * turns those counts into spawn weights, and picks the next tile kind by a weighted roll.
 * InitComponent must run before anything else: it subscribes to the static tile attach and destroy
 * events and fills the index-keyed dictionaries that every other method reads. Each attach or
 * destroy updates the counters and, through the TileTotalCount setter, recomputes the weights
 * unless custom weights are active. The Get methods call SortList to rebuild probabilityList, roll
 * against colorProbability and check the provider's per-tile caps. When the roll fails they fall
 * back to the provider's random picks, and pending immediate spawn rules skip the roll entirely.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using Pelmelio.Core.BoardElement;

namespace Pelmelio.Core.Data
{
    public class ProbabilisticBoardController : MonoBehaviour
    {
        #region Fields serialized

        /// <summary>
        /// Tile kinds, in the provider's tilesData order; a position in this list is the integer
        /// key used by colorProbability and both counters.
        /// </summary>
        [HideInInspector, SerializeField]
        public List<LevelTilesData> tilesAvailables = new List<LevelTilesData>();

        /// <summary>
        /// Tiles of each kind currently on the board; it goes up on attach and down on destroy,
        /// clamped at zero.
        /// </summary>
        [SerializeField]
        protected Dictionary<int, int> tileColorCount;

        /// <summary>
        /// Attachments of each kind; nothing here decrements it, so it keeps growing as tiles are
        /// attached.
        /// </summary>
        [SerializeField]
        protected Dictionary<int, int> tileColorCountInSession;
        #endregion

        #region Public & protected fields
        /// <summary>
        /// Running total of tracked tiles; change it only through TileTotalCount so the weights get
        /// recomputed.
        /// </summary>
        protected float tileTotalCount;

        /// <summary>
        /// Current spawn weight per tile index, read by every roll.
        /// </summary>
        protected Dictionary<int, float> colorProbability;

        protected float colorProbabilitySum = 0;

        /// <summary>
        /// Candidates rebuilt by SortList; GetTile, GetTileProbability and GetTileProbabilityIndex
        /// read whatever the last SortList call left here.
        /// </summary>
        protected List<ColorProbabilityOrder> probabilityList = new List<ColorProbabilityOrder>();
        /// <summary>
        /// Pending forced spawns; while any remain, GetRandomTilePrefab returns from these instead
        /// of rolling.
        /// </summary>
        public List<TileSpawnRule> inmediateSpawnRuleList = new List<TileSpawnRule>();

        protected BoardDataProvider provider;

        protected bool initialized = false;
        #endregion

        #region Properties

        protected float TileTotalCount
        {
            get { return tileTotalCount; }
            // Every change to the total rescales each weight by how rare its kind is: weight = (1
            // - onBoard/total) * configured. For example, 3 of 12 tiles red with configured 0.5
            // gives (1 - 0.25) * 0.5 = 0.375. With a total of zero each weight is just its
            // configured probability.
            set
            {
                tileTotalCount = value;
                //Recompute colors probabilities
                if (!customColorProbability)
                {
                    for (var i = 0; i < tilesAvailables.Count; i++)
                    {
                        colorProbability[i] = 1 - (tileTotalCount == 0 ? 0 : (tileColorCount[i] / tileTotalCount));
                        colorProbability[i] *= tilesAvailables[i].probability;
                    }
                }
            }
        }

        public Dictionary<int, int> TileColorCount
        {
            get { return tileColorCount; }
        }
        #endregion

        #region Events
        #endregion

        #region Editor fields
        #endregion

        #region Private & native methods
        /// <summary>
        /// Runs once unless forceInit is set. It needs a BoardDataProvider on the same GameObject,
        /// and it appends the provider's tiles to tilesAvailables so that keys 0..n-1 line up
        /// across all dictionaries.
        /// </summary>
        public void InitComponent(bool forceInit = false)
        {
            if (!initialized || forceInit)
            {
                initialized = true;
                // Subscribes to static events, so OnDisable and OnDestroy must unsubscribe to keep
                // handlers from outliving this component.
                UnlinkEvents();
                LinkEvents();

                //we get the data provider
                provider = GetComponent<BoardDataProvider>();

                tileColorCount = new Dictionary<int, int>();
                tileColorCountInSession = new Dictionary<int, int>();
                colorProbability = new Dictionary<int, float>();
                tilesAvailables.Clear();

                //initialize values with 0 in all dicionaries for the count types
                for (var i = 0; i < provider.tilesData.Count; i++)
                {
                    LevelTilesData data = provider.tilesData[i];
                    tilesAvailables.Add(data);

                    //initial colorProbability is the configured probability of the tile
                    colorProbability.Add(i, tilesAvailables[i].probability);
                    tileColorCount.Add(i, 0);
                    tileColorCountInSession.Add(i, 0);
                }
            }
        }
        #endregion

        #region Public Methods 

        /// <summary>
        /// Typeless tiles (typeID -1) are ignored. Otherwise both counters go up, starting again
        /// from zero if they were negative, and the total goes up, which triggers the weight
        /// recompute.
        /// </summary>
        private void HandleOnAnyTileAttachedToBoard(DefaultTile tile)
        {
            if (tile.typeID == -1)
            {
                return;
            }
            if (tileColorCount.ContainsKey(tile.typeID))
            {
                if (tileColorCount[tile.typeID] < 0)
                {
                    tileColorCount[tile.typeID] = 0;
                }

                tileColorCount[tile.typeID]++;
            }
            if (tileColorCountInSession.ContainsKey(tile.typeID))
            {
                if (tileColorCountInSession[tile.typeID] < 0)
                {
                    tileColorCountInSession[tile.typeID] = 0;
                }

                tileColorCountInSession[tile.typeID]++;
            }
            // The total rises even when typeID is not a key in the counters.
            TileTotalCount++;
        }

        /// <summary>
        /// Only DefaultTile elements with a real typeID count. The on-board counter drops but never
        /// goes below zero, and the attachment counter is left unchanged.
        /// </summary>
        private void HandleOnAnyDestroyed(Match3BoardElement element)
        {
            DefaultTile tile = element as DefaultTile;
            if (tile == null)
            {
                return;
            }

            if (tile.typeID == -1)
            {
                return;
            }
            if (tileColorCount.ContainsKey(tile.typeID))
            {
                tileColorCount[tile.typeID]--;
                if (tileColorCount[tile.typeID] < 0)
                {
                    tileColorCount[tile.typeID] = 0;
                }
            }
            // The total drops without a matching clamp, so the recompute runs with whatever value
            // results.
            TileTotalCount--;
        }

        /// <summary>
        /// Replaces the provider taken from this GameObject with the one from the current board
        /// data, so all later cap and prefab lookups use that board.
        /// </summary>
        protected void OnBoardFinishedSetupEvent(Match3BoardRenderer sender)
        {
            provider = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider;
        }

        protected void OnDestroy()
        {
            UnlinkEvents();
        }

        protected void LinkEvents()
        {
            DefaultTile.OnAnyTileAttachedToBoard += HandleOnAnyTileAttachedToBoard;
            Match3BoardElement.OnAnyElementDestroyed += HandleOnAnyDestroyed;
            Match3BoardRenderer.OnBoardFinishedSetup += OnBoardFinishedSetupEvent;

        }

        protected void UnlinkEvents()
        {
            DefaultTile.OnAnyTileAttachedToBoard -= HandleOnAnyTileAttachedToBoard;
            Match3BoardElement.OnAnyElementDestroyed -= HandleOnAnyDestroyed;
            Match3BoardRenderer.OnBoardFinishedSetup -= OnBoardFinishedSetupEvent;
        }

        protected void OnEnable()
        {
            if (initialized)
            {
                UnlinkEvents();
                LinkEvents();
            }
        }

        protected void OnDisable()
        {
            UnlinkEvents();
        }

        /// <summary>
        /// Return the number of total tiles tiles in board of a given color (typeID)
        /// </summary>
        /// <param name="tile"></param>
        /// <returns></returns>
        public int NumTotalTilesOfColor(DefaultTile tile)
        {
            return tileColorCountInSession[tile.typeID];
        }
        /// <summary>
        /// Return the number of tiles of a given color (typeID) in the current board
        /// </summary>
        /// <param name="tile"></param>
        /// <returns></returns>
        public int NumTilesInBoardOfColor(DefaultTile tile)
        {
            int i = GetTile(tile.TileType, tile.TileColor);
            return tileColorCount[tile.typeID];
        }

        public int NumTilesInBoardOfColor(int tileID)
        {
            return tileColorCount[tileID];
        }

        /// <summary>
        /// Counts on-board tiles per typeID, skipping colourless kinds, and sorts the counts from
        /// most to least. With no win-condition colours it takes the first kind that has any tiles.
        /// With them, it takes the first key whose tile colour is not in that list, even
        /// if its count is zero.
        /// </summary>
        public TileColorType GetPredominantColorInBoard(bool includeWinCondColors = true)
        {
            int predominantIndex = -1; ;

            Dictionary<int, int> numberOfColors = new Dictionary<int, int>();

            foreach (LevelTilesData levelTileData in tilesAvailables)
            {
                if (levelTileData.tile.TileColor == TileColorType.None)
                {
                    continue;
                }
                // Add throws ArgumentException if two available tiles share a typeID.
                numberOfColors.Add(levelTileData.tile.typeID, NumTilesInBoardOfColor(levelTileData.tile));
            }

            List<KeyValuePair<int, int>> myList = numberOfColors.ToList();
            myList.Sort((pair1, pair2) => pair2.Value.CompareTo(pair1.Value));

            List<TileColorType> excluyentColors = Singleton<Match3BoardGameLogic>.Instance.CurrentWinCondition.GetWinConditionColors();

            int index;
            foreach (KeyValuePair<int, int> pair in myList)
            {
                index = pair.Key;
                if (excluyentColors == null)
                {
                    if (pair.Value > 0)
                    {
                        predominantIndex = index;
                        break;
                    }
                }
                else
                {
                    if (!excluyentColors.Contains(provider.GetTilePrebabForIndex<DefaultTile>(index).TileColor))
                    {
                        predominantIndex = index;
                        break;
                    }
                }
            }

            TileColorType predominantColor = TileColorType.None;
            // When nothing qualifies, it rolls a NORMAL tile excluding None and takes the colour of
            // the returned index, staying None if the roll finds nothing.
            if (predominantIndex < 0)
            {
                List<TileColorType> exceptions = new List<TileColorType>();
                exceptions.Add(TileColorType.None);
                int randomIndex = GetRandomTileColorForType(TileType.NORMAL, exceptions);
                if (randomIndex >= 0)
                {
                    predominantColor = provider.GetTilePrebabForIndex<DefaultTile>(randomIndex).TileColor;
                }
            }
            else
            {
                predominantColor = provider.GetTilePrebabForIndex<DefaultTile>(predominantIndex).TileColor;
            }

            return predominantColor;
        }

        #region GetTilePrefab API
        /// <summary>
        /// Draws random nonzero-probability prefabs and recurses until one is under both the
        /// on-board and total caps; when every such prefab is capped it returns the drawn one.
        /// </summary>
        public int GetRandomTilePrefabWithoutProb()
        {
            DefaultTile tile = provider.GetRandomTilePrefabWithNonZeroProbability<DefaultTile>(null);
            if ((tileColorCount[tile.typeID] < provider.GetMaxAppearancesOnBoardOfTile(tile)) &&
                     (tileColorCountInSession[tile.typeID] < provider.GetMaxAppearancesOfTile(tile)))
            {
                return tile.typeID;
            }
            else if (AnyTileUnderCaps())
            {
                return GetRandomTilePrefabWithoutProb();
            }
            else
            {
                return tile.typeID;
            }
        }

        private bool AnyTileUnderCaps()
        {
            for (var i = 0; i < tilesAvailables.Count; i++)
            {
                DefaultTile t = tilesAvailables[i].tile;
                if (t != null && provider.GetProbabilityForTile(t) > 0 &&
                    tileColorCount[i] < provider.GetMaxAppearancesOnBoardOfTile(t) &&
                    tileColorCountInSession[i] < provider.GetMaxAppearancesOfTile(t))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes one capped attempt at the requested colour. If that fails it returns any
        /// nonzero-probability prefab without checking caps.
        /// </summary>
        public int GetRandomTilePrefabWithoutProb(TileColorType color)
        {
            DefaultTile tile = provider.GetRandomTilePrefabOfColor<DefaultTile>(color);

            if ((tile != null) &&
               (tileColorCount[tile.typeID] < provider.GetMaxAppearancesOnBoardOfTile(tile)) &&
               (tileColorCountInSession[tile.typeID] < provider.GetMaxAppearancesOfTile(tile)))
            {
                {
                    return tile.typeID;
                }
            }
            return provider.GetRandomTilePrefabWithNonZeroProbability<DefaultTile>(null).typeID;
        }

        /// <summary>
        /// Same as the colour overload, with one capped attempt at the requested type before the
        /// uncapped fallback.
        /// </summary>
        public int GetRandomTilePrefabWithoutProb(TileType type)
        {
            DefaultTile tile = provider.GetRandomTilePrefabOfType<DefaultTile>(type);
            if ((tile != null) && (tileColorCount[tile.typeID] < provider.GetMaxAppearancesOnBoardOfTile(tile)) &&
                (tileColorCountInSession[tile.typeID] < provider.GetMaxAppearancesOfTile(tile)))
            {
                return tile.typeID;
            }
            return provider.GetRandomTilePrefabWithNonZeroProbability<DefaultTile>(null).typeID;
        }

        /// <summary>
        /// Despite its name, withProbability only turns on the cap check: false returns the exact
        /// type and colour if it exists, while true also needs it under both caps.
        /// </summary>
        public int GetTilePrefabWithoutProb(TileType type, TileColorType color, bool withProbability)
        {
            DefaultTile tile = provider.GetTilePrefab<DefaultTile>(type, color);
            if (tile != null)
            {
                if (withProbability)
                {
                    if ((tileColorCount[tile.typeID] < provider.GetMaxAppearancesOnBoardOfTile(tile)) &&
                       (tileColorCountInSession[tile.typeID] < provider.GetMaxAppearancesOfTile(tile)))
                    {
                        {
                            return tile.typeID;
                        }
                    }

                }
                else
                {
                    return tile.typeID;
                }
            }


            // The fallback excludes the requested colour, so a failed lookup yields a different
            // colour.
            List<TileColorType> exceptions = new List<TileColorType>();
            exceptions.Add(color);

            return provider.GetRandomTilePrefabWithNonZeroProbability<DefaultTile>(exceptions).typeID;
        }

        /// <summary>
        /// Gets a random choice for the next tile  in the board using the PROBABILITIES of being choosen
        /// </summary>
        /// <param name="excluyentColors">Excluded colors.</param>
        public int GetRandomTilePrefab(List<TileColorType> excluyentColors = null)
        {
            // Forced spawn rules take priority and also receive the exclusion list.
            if (inmediateSpawnRuleList.Count > 0)
            {
                return ConsumeInmediateSpawnRule(excluyentColors);
            }

            SortList(excluyentColors);

            colorProbabilitySum = 0;
            for (var j = 0; j < probabilityList.Count; j++)
            {
                int index = probabilityList[j].index;
                colorProbabilitySum += colorProbability[index];
            }

            // Roulette roll: with weights 0.5, 0.3 and 0.2 and a roll of 0.7, the first entry
            // fails (0.7 > 0.5), leaving 0.2, and the second is chosen (0.2 <= 0.3).
            var randomNumb = Random.value * colorProbabilitySum;

            for (var i = 0; i < probabilityList.Count; i++)
            {
                int index = probabilityList[i].index;
                DefaultTile tile = tilesAvailables[index].tile;
                if (provider.GetProbabilityForTile(tile) == 0)
                {
                    // Tiles the provider marks as zero probability are skipped without subtracting
                    // their weight, so the leftover roll can land on a later entry.
                    continue;
                }

                if (randomNumb <= colorProbability[index] &&
                    (tileColorCount[index] < provider.GetMaxAppearancesOnBoardOfTile(tile)) &&
                       (tileColorCountInSession[index] < provider.GetMaxAppearancesOfTile(tile)))
                {
                    if (excluyentColors != null)
                    {
                        if (excluyentColors.Contains(provider.GetTilePrebabForIndex<DefaultTile>(index).TileColor))
                        {
                            // The roll has already landed here, so without subtracting this weight
                            // the next capped entry wins.
                            continue; // We continue iterating
                        }
                    }
                    return index;
                }
                else
                {
                    randomNumb -= colorProbability[index];
                }
            }
            // With exclusions the method returns -1 on failure; without them it falls back to the
            // recursive uncapped-random draw.
            if (excluyentColors == null)
            {
                return GetRandomTilePrefabWithoutProb();
            }
            return -1;
        }

        /// <summary>
        /// Runs the same roulette over all candidates, but only tiles of the requested colour can
        /// be chosen. Other tiles still subtract their weight, so the colour wins only if the roll
        /// lands in its slot; otherwise it falls back.
        /// </summary>
        public int GetRandomTileTypeForColor(TileColorType color, List<TileColorType> excluyentColors = null)
        {
            SortList(excluyentColors);

            colorProbabilitySum = 0;
            for (var j = 0; j < probabilityList.Count; j++)
            {
                int index = probabilityList[j].index;
                colorProbabilitySum += colorProbability[index];
            }
            var randomNumb = Random.value * colorProbabilitySum;

            for (var i = 0; i < probabilityList.Count; i++)
            {
                int index = probabilityList[i].index;
                DefaultTile tile = tilesAvailables[index].tile;
                if (tile.TileColor == color &&
                    randomNumb <= colorProbability[index] &&
                    (tileColorCount[index] < provider.GetMaxAppearancesOnBoardOfTile(tile)) &&
                    (tileColorCountInSession[index] < provider.GetMaxAppearancesOfTile(tile)))
                {
                    if (excluyentColors != null)
                    {
                        if (excluyentColors.Contains(provider.GetTilePrebabForIndex<DefaultTile>(index).TileColor))
                        {
                            continue; // We continue iterating
                        }
                    }
                    return index;
                }
                else
                {
                    randomNumb -= colorProbability[index];
                }
            }

            if (excluyentColors == null)
            {
                return GetRandomTilePrefabWithoutProb(color);
            }
            return -1;
        }

        public int GetRandomTileColorForType(TileType type, List<TileColorType> excluyentColors = null)
        {
            // SortList here swaps in the provider's per-colour probability for entries of this
            // type, but the sum and roll below read colorProbability, so those values are not used
            // by the roll.
            SortList(excluyentColors, type, true);
            colorProbabilitySum = 0;
            for (var j = 0; j < probabilityList.Count; j++)
            {
                int index = probabilityList[j].index;
                colorProbabilitySum += colorProbability[index];
            }
            var randomNumb = Random.value * colorProbabilitySum;


            for (var i = 0; i < probabilityList.Count; i++)
            {
                int index = probabilityList[i].index;
                DefaultTile tile = tilesAvailables[index].tile;
                if (tile.TileType == type &&
                    randomNumb <= colorProbability[index] &&
                    (tileColorCount[index] < provider.GetMaxAppearancesOnBoardOfTile(tile)) &&
                    (tileColorCountInSession[index] < provider.GetMaxAppearancesOfTile(tile)))
                {
                    if (excluyentColors != null)
                    {
                        if (excluyentColors.Contains(provider.GetTilePrebabForIndex<DefaultTile>(index).TileColor))
                        {
                            continue; // We continue iterating
                        }
                    }
                    return index;
                }
                else
                {
                    randomNumb -= colorProbability[index];
                }
            }

            if (excluyentColors == null)
            {
                return GetRandomTilePrefabWithoutProb(type);
            }
            return -1;
        }

        /// <summary>
        /// Without withProbability it is a direct prefab lookup. With it, the sum covers all
        /// tilesAvailables while the roll walks the probabilityList from the last SortList call, so
        /// excluded or missing entries still add to the range.
        /// </summary>
        public int GetTile(TileType type, TileColorType color, List<TileColorType> excluyentColors = null, bool withProbability = false)
        {
            if (!withProbability)
            {
                return GetTilePrefabWithoutProb(type, color, false);
            }

            colorProbabilitySum = 0;
            for (var j = 0; j < tilesAvailables.Count; j++)
            {
                colorProbabilitySum += colorProbability[j];
            }

            var randomNumb = Random.value * colorProbabilitySum;
            for (var i = 0; i < probabilityList.Count; i++)
            {
                int index = probabilityList[i].index;
                DefaultTile tile = tilesAvailables[index].tile;
                if (tile.TileType == type && tile.TileColor == color &&
                    randomNumb <= colorProbability[index] &&
                    (tileColorCount[index] < provider.GetMaxAppearancesOnBoardOfTile(tile)) &&
                    (tileColorCountInSession[index] < provider.GetMaxAppearancesOfTile(tile)))
                {
                    if (excluyentColors != null)
                    {
                        if (excluyentColors.Contains(provider.GetTilePrebabForIndex<DefaultTile>(index).TileColor))
                        {
                            continue; // We continue iterating
                        }
                    }
                    return index;
                }
                else
                {
                    randomNumb -= colorProbability[index];
                }
            }

            if (excluyentColors == null)
            {
                // With withProbability the fallback is capped; if the exact tile is capped, a tile
                // of another colour is returned.
                return GetTilePrefabWithoutProb(type, color, true);
            }
            return -1;
        }

        /// <summary>
        /// Returns the current weight of the first matching tile kind that is under both caps, or
        /// -1. The search uses the last SortList result.
        /// </summary>
        public float GetTileProbability(TileType type, TileColorType color)
        {
            int id = -1;

            for (var i = 0; i < probabilityList.Count; i++)
            {
                int index = probabilityList[i].index;
                DefaultTile tile = tilesAvailables[index].tile;
                if (tile.TileType == type && tile.TileColor == color &&
                    (tileColorCount[index] < provider.GetMaxAppearancesOnBoardOfTile(tile)) &&
                        (tileColorCountInSession[index] < provider.GetMaxAppearancesOfTile(tile))
                    )
                {
                    id = index;
                    break;
                }
            }

            if (id >= 0)
            {
                return colorProbability[id];
            }
            return -1;
        }

        #endregion

        #region Probability Reorder / Randomness Logic
        /// <summary>
        /// When true, the TileTotalCount setter leaves colorProbability alone, so board counts no
        /// longer reshape the weights.
        /// </summary>
        private bool customColorProbability = false;

        /// <summary>
        /// Rebuilds probabilityList from colorProbability, dropping null tiles and excluded
        /// colours, then sorts it by ColorProbabilityOrder's own ordering. tileType defaults to
        /// Count, so the per-colour probability swap applies only when a real type is passed
        /// together with the flag.
        /// </summary>
        public void SortList(List<TileColorType> excluyentColors, TileType tileType = TileType.Count, bool useColorBoardProbabilistics = false)
        {
            probabilityList.Clear();

            foreach (KeyValuePair<int, float> entry in colorProbability)
            {
                LevelTilesData tileData = tilesAvailables[entry.Key];
                if (tileData.tile != null)
                {
                    if (excluyentColors != null && excluyentColors.Contains(tileData.tile.TileColor))
                        continue;
                    ColorProbabilityOrder color = new ColorProbabilityOrder();
                    color.index = entry.Key;
                    DefaultTile t = provider.GetTilePrebabForIndex<DefaultTile>(entry.Key);
                    if (t.TileType == tileType && useColorBoardProbabilistics)
                    {
                        TileColorType type = t.TileColor;
                        float probability = provider.GetProbabilityOfColor(type);
                        color.probability = probability;
                    }
                    else
                    {
                        color.probability = entry.Value;
                    }
                    probabilityList.Add(color);
                }
            }
            probabilityList.Sort();
        }

        #endregion
        #region Spawn Rules
        /// <summary>
        /// Returns null when tilesAvailables is null. Without exclusions it returns the same list
        /// instance rather than a copy, and if filtering removes everything it returns the full
        /// list.
        /// </summary>
        public List<LevelTilesData> FilterTilesAvailable(List<TileColorType> excluyentColors)
        {
            List<LevelTilesData> tilesAvailablesRetVal = null;
            if (tilesAvailables != null)
            {
                tilesAvailablesRetVal = new List<LevelTilesData>();
                if (excluyentColors != null)
                {
                    int i = 0;
                    for (int maxi = tilesAvailables.Count; i < maxi; ++i)
                    {
                        LevelTilesData tileData = tilesAvailables[i];
                        if ((tileData.tile != null) && (!excluyentColors.Contains(tileData.tile.TileColor)))
                        {
                            tilesAvailablesRetVal.Add(tileData);
                        }
                    }
                }
                else
                {
                    tilesAvailablesRetVal = tilesAvailables;
                }

                if (tilesAvailablesRetVal.Count <= 0)
                {
                    tilesAvailablesRetVal = tilesAvailables;
                }
            }

            return tilesAvailablesRetVal;
        }

        /// <summary>
        /// Checks the configured probability in tilesAvailables, not the current weight in
        /// colorProbability.
        /// </summary>
        public bool CanSpawnType(TileType tileType)
        {
            bool ret = false;
            foreach (LevelTilesData level in tilesAvailables)
            {
                if (level.tile.TileType == tileType && level.probability > 0)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }
        public void AddInmediateSpawnRule(TileSpawnRule spawnRule)
        {
            inmediateSpawnRuleList.Add(spawnRule);

        }

        /// <summary>
        /// Picks a random rule, then a random entry within it (Random.Range with ints excludes the
        /// upper bound), and removes the rule so each one is used once. Callers must check that the
        /// list is not empty, and the exclusion list is not consulted.
        /// </summary>
        public int ConsumeInmediateSpawnRule(List<TileColorType> excluyentColors = null)
        {
            TileSpawnRule tileSpawnRule = inmediateSpawnRuleList[Random.Range(0, inmediateSpawnRuleList.Count)];
            RuleEntry randomTarget = tileSpawnRule.ruleEntries[Random.Range(0, tileSpawnRule.ruleEntries.Count)];

            TileType tileType = randomTarget.RuleTileType;
            TileColorType tileColor = randomTarget.RuleTileColor;
            inmediateSpawnRuleList.Remove(tileSpawnRule);

            DefaultTile randomTile = randomTarget.GetRandomTile(false, false, false);
            return randomTile.typeID;
        }
        #endregion

        #region Custom Probabilities
        /// <summary>
        /// Resets every weight to 1 and turns off custom mode; board-based weighting comes back
        /// only on the next change to TileTotalCount.
        /// </summary>
        public void DisableCustomColorProbability()
        {
            EqualColorProbability();
            customColorProbability = false;
        }

        /// <summary>
        /// Overwrites only the keys given and leaves the rest unchanged; custom mode stays on until
        /// DisableCustomColorProbability is called.
        /// </summary>
        public void SetCustomColorProbability(Dictionary<int, float> probs)
        {
            customColorProbability = true;

            foreach (KeyValuePair<int, float> kvp in probs)
            {
                colorProbability[kvp.Key] = kvp.Value;
            }
        }

        /// <summary>
        /// Updates three places at once: the live weight, the stored LevelTilesData (replaced with
        /// a new one holding the new probability) and the provider. A lookup result of -1 leaves
        /// all of them untouched.
        /// </summary>
        public void SetTileProbability(TileType type, TileColorType color, float probability)
        {
            var index = GetTileProbabilityIndex(type, color);
            if (index >= 0)
            {
                var levelTile = tilesAvailables[index];
                colorProbability[index] = probability;
                tilesAvailables[index] = new LevelTilesData()
                {
                    tile = levelTile.tile,
                    numMaxInBoard = levelTile.numMaxInBoard,
                    numMaxTotal = levelTile.numMaxTotal,
                    probability = probability
                };
                provider.SetProbabilityForTile(tilesAvailables[index].tile, probability);
            }
        }

        /// <summary>
        /// Replaces the stored entry with the new on-board cap, keeps its total cap and
        /// probability, and pushes both caps to the provider.
        /// </summary>
        public void SetMaxInBoad(TileType type, TileColorType color, int maxInBoard)
        {
            var index= GetTileProbabilityIndex(type, color);

            if (index >= 0)
            {
                LevelTilesData levelTile = tilesAvailables[index];
                tilesAvailables[index] = new LevelTilesData()
                {
                    tile = levelTile.tile,
                    numMaxInBoard = maxInBoard,
                    numMaxTotal = levelTile.numMaxTotal,
                    probability = levelTile.probability
                };
                provider.SetMaxTilesInBoard(tilesAvailables[index].tile, maxInBoard, tilesAvailables[index].numMaxTotal);
            }
            
        }

        /// <summary>
        /// Searches probabilityList rather than tilesAvailables, so a tile filtered out by the last
        /// SortList is not found and -1 is returned.
        /// </summary>
        private int GetTileProbabilityIndex(TileType type, TileColorType color)
        {
            var index = -1;
            for (var i = 0; i < probabilityList.Count; i++)
            {
                int cIndex = probabilityList[i].index;
                DefaultTile tile = tilesAvailables[cIndex].tile;
                if (tile.TileType == type && tile.TileColor == color)
                {
                    index = cIndex;
                    break;
                }
            }
            return index;
        }

        private void EqualColorProbability()
        {
            for (var i = 0; i < tilesAvailables.Count; i++)
            {
                colorProbability[i] = 1f; //evenly distributed if custom probability is off
            }
        }
        #endregion
        #endregion
    }
}
