/*
 * Supplies a board's pieces and tiles from prefab data. It turns the serialized tilesData entries
 * and the BoardData component's piece set into lookup tables, then hands out prefabs or fresh
 * instances, random picks, colour lists and appearance limits. InitComponent must run first: it
 * builds the tables, collects the entries with positive probability and caches the probabilistic
 * controller that GetAvailableColors(true) reads. Instantiating getters build the tables on demand
 * if they are missing. A tilesData entry's position acts as its tile's id: InitDictionaries and
 * the random prefab getters write it into typeID, and the per-tile limit getters index tilesData
 * with it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core.BoardElement;
using System;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Types;

namespace Pelmelio.Core.Data {
	[Serializable]
	public class BoardDataProvider : MonoBehaviour {

		[SerializeField, HideInInspector] public List<Pelmelio.Core.BoardElement.Match3BoardPiece> boardPiecesPrefabs = new List<Pelmelio.Core.BoardElement.Match3BoardPiece>();
		/// <summary>
		/// Keyed by piece type. When two prefabs share a type, only the first one is kept, and this
		/// dictionary is never cleared when the tables are rebuilt.
		/// </summary>
		protected Dictionary<BoardPieceType, Pelmelio.Core.BoardElement.Match3BoardPiece> boardPiecesPrefabsDictionary = new Dictionary<BoardPieceType, Pelmelio.Core.BoardElement.Match3BoardPiece>();

		[SerializeField, HideInInspector] public List<LevelTilesData> tilesData = new List<LevelTilesData>();

		protected Dictionary<TileColorType, List<DefaultTile>> tilePrefabsByColor = new Dictionary<TileColorType, List<DefaultTile>>();
		protected Dictionary<TileType, List<DefaultTile>> tilePrefabsByType = new Dictionary<TileType, List<DefaultTile>>();

		[HideInInspector] public List<DefaultTile> tilesAvailables = new List<DefaultTile>();
		[HideInInspector] public List<DefaultTile> coloredTilesAvailables = new List<DefaultTile>();

		/// <summary>
		/// Snapshot of the tilesData entries whose probability is above zero. It is refreshed only
		/// by GetTilesWithNonZeroProbability, so probability changes made with
		/// SetProbabilityForTile do not show up here until that method runs again.
		/// </summary>
		[HideInInspector] public List<LevelTilesData> tilesAvailablesWithNonProbabilityZero = new List<LevelTilesData>();

		protected bool infoInitialized = false;

		protected ProbabilisticBoardController probabilisticBoardController;

		/// <summary>
		/// Maps a group id to a colour; GetColorsForGroups reads it.
		/// </summary>
		public Dictionary<int, TileColorType> tileGroups = new Dictionary<int, TileColorType>();

		public static Dictionary<int, Color> gizmoColorCubes = new Dictionary<int, Color>();
		

		/// <summary>
		/// The order matters. The tables come first, then the non-zero probability list, and then
		/// the controller that GetAvailableColors needs when onlyInBoard is true.
		/// </summary>
		public void InitComponent () {
			InitDictionaries ();
			GetTilesWithNonZeroProbability ();
			LoadCache ();
			probabilisticBoardController = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ProbabilisticBoardController;
		}

		/// <summary>
		/// Rebuilds the prefab list from the sibling BoardData's piece set and skips empty slots. A
		/// prefab without a Match3BoardPiece component adds a null entry, which InitDictionaries
		/// then skips.
		/// </summary>
		private void InitBoardPieceDatabase () {
			BoardData d = GetComponent<BoardData> ();
			boardPiecesPrefabs = new List<Pelmelio.Core.BoardElement.Match3BoardPiece> ();
			for (int i = 0; i < d.BoardPieceSet.prefabs.Length; i++) {
				if (d.BoardPieceSet.prefabs [i] != null) {
					boardPiecesPrefabs.Add (d.BoardPieceSet.prefabs [i].GetComponent<Pelmelio.Core.BoardElement.Match3BoardPiece> ());
				}
			}
		}

		private void InitDictionaries () {
			InitBoardPieceDatabase ();
			if (boardPiecesPrefabsDictionary == null) {
				boardPiecesPrefabsDictionary = new Dictionary<BoardPieceType, Pelmelio.Core.BoardElement.Match3BoardPiece> ();
			}
			for (int i = 0; i < boardPiecesPrefabs.Count; i++) {
				if (boardPiecesPrefabs [i] != null) {
					if (!boardPiecesPrefabsDictionary.ContainsKey (boardPiecesPrefabs [i].boardPieceType)) {
						boardPiecesPrefabsDictionary.Add (boardPiecesPrefabs [i].boardPieceType, boardPiecesPrefabs [i]);
					}
				}
			}

			// The tile tables are cleared before being refilled, so re-running this does not
			// duplicate entries. tilesAvailables and coloredTilesAvailables end up with the same
			// contents, in tilesData order.
			tilePrefabsByColor.Clear ();
			tilePrefabsByType.Clear ();
			tilesAvailables.Clear ();
			coloredTilesAvailables.Clear ();

			foreach (LevelTilesData d in tilesData) {
				if (!tilePrefabsByColor.ContainsKey (d.tile.TileColor)) {
					tilePrefabsByColor [d.tile.TileColor] = new List<DefaultTile> ();
				}
				tilePrefabsByColor [d.tile.TileColor].Add (d.tile);

				if (!tilePrefabsByType.ContainsKey (d.tile.TileType)) {
					tilePrefabsByType [d.tile.TileType] = new List<DefaultTile> ();
				}
				tilePrefabsByType [d.tile.TileType].Add (d.tile);

				tilesAvailables.Add (d.tile);
				coloredTilesAvailables.Add (d.tile);
			}

			//Make data fixing (fix initial boards who have fields to -1 as if the were Max Int)
			for (int i = 0; i < tilesData.Count; i++) {
				LevelTilesData d = tilesData [i];
				int totalMax = d.numMaxTotal;
				int inBoardMax = d.numMaxInBoard;
				// A board limit of -1 with a non-negative total limit takes on the total. For
				// example, numMaxInBoard -1 with numMaxTotal 5 becomes 5. When both are -1, the
				// entry is left as it is.
				if (inBoardMax == -1 && totalMax >= 0) {
					d.numMaxInBoard = totalMax;
				}
				// The adjusted entry is written back into the list. The entry's index is then
				// stamped on its tile as typeID.
				tilesData [i] = d;
				tilesData [i].tile.typeID = i;
			}

			infoInitialized = true;
		}

		public List<TileColorType> GetColorsWithProbabilityInBoard () {
			List<TileColorType> colors = new List<TileColorType> ();
			// Refreshes the non-zero list first, so the result reflects the current probabilities.
			// A colour appears once for each positive-probability entry, so it can be repeated.
			GetTilesWithNonZeroProbability ();
			foreach (LevelTilesData d in tilesAvailablesWithNonProbabilityZero) {
				colors.Add (d.tile.TileColor);
			}
			return colors;
		}

		public virtual Pelmelio.Core.BoardElement.Match3BoardPiece GetBoardPiece (BoardPieceType boardPieceType) {
			return GetBoardPiece<Pelmelio.Core.BoardElement.Match3BoardPiece> (boardPieceType);
		}

		public virtual T GetBoardPiece<T> (BoardPieceType boardPieceType) where T : Pelmelio.Core.BoardElement.Match3BoardPiece {
			if (!infoInitialized) {
				InitDictionaries ();
			}
			// If no prefab of this type was registered, the dictionary lookup throws
			// KeyNotFoundException.
			return GameObject.Instantiate (boardPiecesPrefabsDictionary [boardPieceType]) as T;
		}

		public virtual bool HasBoardPieceOfType (BoardPieceType boardPieceType) {
			// This does not build the tables, so it reports false for every type until
			// InitComponent or a GetBoardPiece call has filled the dictionary.
			return boardPiecesPrefabsDictionary.ContainsKey (boardPieceType);
		}

		public virtual T GetFirstTile<T> () where T : DefaultTile {
			// Finds the first available prefab that carries a T component. It then instantiates
			// through GetTile by that prefab's type and colour, which picks the first prefab
			// matching both.
			DefaultTile t = tilesAvailables.FirstOrDefault (delegate (DefaultTile tile) {
				return tile.GetComponent<T> () != null;
			});
			if (t == null) {
				return null;
			} else {
				return GetTile<T> (t.TileType, t.TileColor);
			}
		}

		public virtual T GetTile<T> (TileType tileType, TileColorType tileColor) where T : DefaultTile {
			if (!infoInitialized) {
				InitDictionaries ();
			}

			if (!tilePrefabsByType.ContainsKey (tileType)) {
				return null;
			}

			List<DefaultTile> tiles = tilePrefabsByType [tileType];

			if (tiles.Count == 0) {
				return null;
			} else {
				// Only the first prefab of the type with the requested colour is used. If that
				// prefab is not a T, the cast yields null and the method returns null.
				T tileInstance = null;
				for (int i = 0; i < tiles.Count; i++) {
					if (tiles [i].TileColor == tileColor) {
						tileInstance = InstantiateTile (tiles [i] as T);
						break;
					}
				}
				if (tileInstance != null) {
					// Each new instance is placed at local position (1000, 1000, 1000).
					tileInstance.transform.localPosition = Vector3.zero + new Vector3 (1000, 1000, 1000);
					return tileInstance;
				}
			}
			return null;
		}

		protected virtual T InstantiateTile<T> (T tile) where T : DefaultTile {
			T instantiatedTile = null;
			if (tile != null) {
				instantiatedTile = GameObject.Instantiate (tile);
			}
			return instantiatedTile;
		}

		public virtual DefaultTile GetRandomTile () {
			// The pick is uniform over tilesAvailables, so there must be at least one tile to
			// index.
			int index = UnityEngine.Random.Range (0, tilesAvailables.Count);
            return InstantiateTile<DefaultTile> (tilesAvailables [index]);
		}

		public virtual T GetRandomTile<T> () where T : DefaultTile {
			// Only the first N tilesData entries can be drawn, where N is the number of distinct
			// available colours. For example, with 6 entries and 4 colours the index falls in
			// 0..3.
			int index = UnityEngine.Random.Range (0, Mathf.Min (tilesData.Count, this.numMaxColors));
			return InstantiateTile (tilesData [index].tile as T);
		}

		public virtual Pelmelio.Core.BoardElement.Effect.AbstractDestroyElementEffect GetDestroyEffect (GameObject destroyElementEffectPrefab) {
			Pelmelio.Core.BoardElement.Effect.AbstractDestroyElementEffect d = null;
			// A null prefab yields null without instantiating anything. A prefab lacking the
			// component is still instantiated but also yields null.
			if (destroyElementEffectPrefab != null) {
				GameObject g = GameObject.Instantiate (destroyElementEffectPrefab);
				d = g.GetComponent<Pelmelio.Core.BoardElement.Effect.AbstractDestroyElementEffect> ();
			}
			return d;
		}

		public virtual Pelmelio.Core.BoardElement.Effect.TargetTravellerElementEffect GetTravellerEffect (GameObject prefab, UnityEngine.Vector3 position) {
			Pelmelio.Core.BoardElement.Effect.TargetTravellerElementEffect d = null;
			if (prefab != null) {
				GameObject g = GameObject.Instantiate (prefab, position, UnityEngine.Quaternion.identity);
				d = g.GetComponent<Pelmelio.Core.BoardElement.Effect.TargetTravellerElementEffect> ();
			}
			return d;
		}

		/// <summary>
		/// Gets a random tile prefab based on the set probabilities.
		/// </summary>
		/// <returns>The random tile prefab.</returns>

		public virtual T GetRandomTilePrefab<T> () where T : DefaultTile {
			// Asks the probabilistic controller through the singleton rather than the cached
			// field. The id it returns is used directly as a tilesData index, and the prefab
			// itself is returned, not an instance.
			int tilePrefabID = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ProbabilisticBoardController.GetRandomTilePrefab (null);
			return tilesData [tilePrefabID].tile as T;
		}

		public Dictionary<TileType, List<DefaultTile>> TilePrefabsByType {
			get {
				return tilePrefabsByType;
			}
		}

		public List<TileColorType> GetAvailableColors (bool onlyInBoard = false) {
			List<TileColorType> colors = new List<TileColorType> ();
			foreach (DefaultTile t in tilesAvailables) {
				// Colours are deduplicated and kept in tilesAvailables order. That order is the
				// index space used by GetColorForIndex and GetIndexForColor.
				if (!colors.Contains (t.TileColor) && t.TileColor != TileColorType.NoColor && t.TileColor != TileColorType.None) { //NEVER ADD NOCOLOR OR NONE (THE SPECIALS')
					if (onlyInBoard) {
						// probabilisticBoardController is assigned in InitComponent, so this
						// branch needs that call first.
						if (probabilisticBoardController.NumTilesInBoardOfColor (t) > 0) {
							colors.Add (t.TileColor);
						}
					} else {
						colors.Add (t.TileColor);
					}
				}
			}
			return colors;
		}

		public List<DefaultTile> GetAvailableCombos () {
			List<DefaultTile> combos = new List<DefaultTile> ();
			foreach (DefaultTile t in tilesAvailables) {
				if (!combos.Contains (t) && t is ComboTileBase) {
					combos.Add (t);
				}
			}
			return combos;
		}

		public bool IsColorAvailable (TileColorType color) {
			return GetAvailableColors ().Contains (color);
		}

		public float GetProbabilityForTile (DefaultTile tile) {
			foreach (LevelTilesData d in tilesData) {
				if (d.tile == tile) {
					// Returns the probability of the first entry holding this exact prefab, or 0
					// if there is none.
					return d.probability;
				}
			}
			return 0;
		}

		public void SetProbabilityForTile (DefaultTile tile, float probability) {
			for (int i = 0; i < tilesData.Count; i++) {
				LevelTilesData p = tilesData [i];
				if (p.tile == tile) {
					// Only the first matching entry is replaced, by a new entry that copies the
					// tile and both limits with the new probability. If no entry holds the prefab,
					// nothing changes.
					LevelTilesData d = new LevelTilesData ();
					d.tile = p.tile;
					d.numMaxInBoard = p.numMaxInBoard;
					d.numMaxTotal = p.numMaxTotal;
					d.probability = probability;
					tilesData [i] = d;
					break;
				}
			}
		}

		public void SetMaxTilesInBoard (DefaultTile tile, int maxInBoard, int maxInTotal) {
			for (int i = 0; i < tilesData.Count; i++) {
				LevelTilesData p = tilesData [i];
				if (p.tile == tile) {
					// Same pattern as SetProbabilityForTile: both limits are replaced and the
					// probability is kept.
					LevelTilesData d = new LevelTilesData ();
					d.tile = p.tile;
					d.numMaxInBoard = maxInBoard;
					d.numMaxTotal = maxInTotal;
					d.probability = p.probability;
					tilesData [i] = d;
					break;
				}
			}
		}


		public float GetProbabilityOfColor (TileColorType color) {
			foreach (LevelTilesData t in tilesData) {
				// Entries with a total limit of 0 are skipped, so a colour that may never appear
				// reports 0. A limit of -1 still counts.
				if (t.tile.TileColor == color && t.numMaxTotal != 0) {
					return t.probability;
				}
			}
			return 0;
		}

		public TileColorType GetPredominantColor () {
			// Returns Count when no colour qualifies. Because the test uses <=, ties go to the
			// later colour; for example, limits of 4 and 4 pick the second colour.
			TileColorType candidateColor = TileColorType.Count;
			int appeareances = 0;
			foreach (TileColorType color in GetAvailableColors ()) {
				if (color != TileColorType.NoColor) {
					int colorAppareances = GetMaxAppearancesOfColor (color);
					if (appeareances <= colorAppareances) {
						appeareances = colorAppareances;
						candidateColor = color;
					}
				}
			}
			return candidateColor;
		}

		public int GetMaxAppearancesOfColor (TileColorType color) {
			foreach (LevelTilesData t in tilesData) {
				// The first entry of the colour with a non-negative total limit gives the smaller
				// of its two limits. For example, a board limit of 3 and a total of 8 gives 3.
				// With no such entry, the colour is treated as unlimited (int.MaxValue).
				if (t.tile.TileColor == color && t.numMaxTotal >= 0) {
					return Mathf.Min (t.numMaxInBoard, t.numMaxTotal);
				}
			}
			return int.MaxValue;
		}

		public int GetMaxAppearancesOnBoardOfColor (TileColorType color) {
			foreach (LevelTilesData t in tilesData) {
				// A negative board limit counts as unlimited, so the method moves on to later
				// entries of the colour and finally returns int.MaxValue.
				if (t.tile.TileColor == color && t.numMaxInBoard >= 0) {
					return t.numMaxInBoard;
				}
			}
			return int.MaxValue;
		}

		public virtual T GetTilePrefabOfColor<T> (TileColorType color) where T : DefaultTile {
			foreach (LevelTilesData t in tilesData) {
				if (t.tile.TileColor == color) {
					return t.tile as T;
				}
			}
			return null;
		}

		public virtual T GetTilePrefab<T> (TileType type, TileColorType color) where T : DefaultTile {
			foreach (LevelTilesData t in tilesData) {
				if (t.tile.TileColor == color && t.tile.TileType == type) {
					return t.tile as T;
				}
			}
			return null;
		}

		public TileColorType GetRandomColor () {
			List<TileColorType> colors = GetAvailableColors ();
			// Uniform pick among the distinct available colours, excluding NoColor and None.
			return colors [UnityEngine.Random.Range (0, colors.Count)];
		}

		public TileColorType GetColorForIndex (int index) {
			List<TileColorType> colors = GetAvailableColors ();
			// index is a position in GetAvailableColors, not in tilesData; an out-of-range value
			// throws.
			return colors [index];
		}

		public int GetIndexForColor (TileColorType color) {
			List<TileColorType> colors = GetAvailableColors ();
			// Returns -1 when the colour is not available.
			return colors.IndexOf (color);
		}

		public float GetProbabilityOfColorIndex (int index) {
			// Reads tilesData by position.
			return tilesData [index].probability;
		}

		public virtual T GetRandomTilePrefabWithNonZeroProbability<T> (List<TileColorType> excluyentColors = null) where T : DefaultTile {
			int index = UnityEngine.Random.Range (0, tilesAvailablesWithNonProbabilityZero.Count);
			DefaultTile tile = tilesAvailablesWithNonProbabilityZero [index].tile as T;
			// Draws again while the colour is excluded, as long as some entry has a colour that is
			// not excluded.
			if (excluyentColors != null && excluyentColors.Contains (tile.TileColor) && tilesAvailablesWithNonProbabilityZero.Count >= 2
				&& tilesAvailablesWithNonProbabilityZero.Exists (e => !excluyentColors.Contains (e.tile.TileColor))) {
				return GetRandomTilePrefabWithNonZeroProbability<T> (excluyentColors);
			}
			// The returned prefab is stamped with its tilesData index, so later calls such as
			// GetMaxAppearancesOfTile can look it up.
			tile.typeID = GetIndexForTile (tile.TileType, tile.TileColor);
			return tile as T;
		}

		public virtual T GetRandomTilePrefabOfColor<T> (TileColorType color) where T : DefaultTile {
			if (!tilePrefabsByColor.ContainsKey (color)) {
				return null;
			}
			List<DefaultTile> tilesOfColor = tilePrefabsByColor [color];
			// Uniform pick among the prefabs of that colour; the chosen prefab gets its tilesData
			// index as typeID.
			int index = UnityEngine.Random.Range (0, tilesOfColor.Count);
			DefaultTile tile = tilesOfColor [index] as T;
			tile.typeID = GetIndexForTile (tile.TileType, tile.TileColor);
			return tile as T;
		}

		public virtual T GetRandomTilePrefabOfType<T> (TileType type) where T : DefaultTile {
			if (!TilePrefabsByType.ContainsKey (type)) {
				return null;
			}
			List<DefaultTile> tilesOfColor = TilePrefabsByType [type];
			// Uniform pick among the prefabs of that type, stamped with its tilesData index like
			// the colour variant.
			int index = UnityEngine.Random.Range (0, tilesOfColor.Count);
			DefaultTile tile = tilesOfColor [index] as T;
			tile.typeID = GetIndexForTile (tile.TileType, tile.TileColor);
			return tile as T;
		}

		public virtual T GetTilePrebabForIndex<T> (int index) where T : DefaultTile {
			if (tilesData [index].tile.name == "TileWinCondition") {
				Debug.LogError ("error");
			}
			return tilesData [index].tile as T;
		}

		public int GetMaxAppearancesOfTile (DefaultTile tile) {
			// Needs typeID to be a valid tilesData index, as set by InitDictionaries or the random
			// prefab getters. When the total limit is non-negative, the larger of the two limits
			// is returned; for example, 3 and 8 give 8. Otherwise the result is int.MaxValue.
			LevelTilesData d = tilesData [tile.typeID];
			if (d.numMaxTotal >= 0) {
				return Mathf.Max (d.numMaxInBoard, d.numMaxTotal);
			}
			return int.MaxValue;
		}

		public int GetMaxAppearancesOnBoardOfTile(DefaultTile tile){
			LevelTilesData d = tilesData[tile.typeID];
			// A negative board limit means unlimited, so the method returns int.MaxValue.
			if (d.numMaxInBoard >= 0) {
				return d.numMaxInBoard;
			}
			return int.MaxValue;
		}

		public int GetIndexForTile (TileType type, TileColorType color) {
			// Returns the first entry matching both type and colour, or -1 if there is none.
			for (int i = 0; i < tilesData.Count; i++) {
				DefaultTile t = tilesData [i].tile;
				if (t.TileType == type && t.TileColor == color) {
					return i;
				}
			}
			return -1;
		}

		public void GetTilesWithNonZeroProbability () {
			tilesAvailablesWithNonProbabilityZero.Clear ();
			foreach (LevelTilesData t in tilesData) {
				if (t.probability > 0) {
					tilesAvailablesWithNonProbabilityZero.Add (t);
				}
			}
		}

		public List<TileColorType> GetColorsForGroups (int[] groups) {
			// A null or empty groups array returns null, while groups that match nothing return an
			// empty list. Unknown group ids are skipped.
			if (groups != null && groups.Length > 0) {
				List<TileColorType> tileGroupsColors = new List<TileColorType> ();
				for (int i = 0; i < groups.Length; i++) {
					if (tileGroups.ContainsKey (groups [i])) {
						tileGroupsColors.Add (tileGroups [groups [i]]);
					}
				}

				return tileGroupsColors;
			}

			return null;
		}

		public List<TileColorType> GetColorsForType (TileType type) {
			List<TileColorType> colors = new List<TileColorType> ();
			for (int i = 0; i < tilesData.Count; i++) {
				DefaultTile t = tilesData [i].tile;
				// Colours are listed in tilesData order, one per entry of the type, so duplicates
				// can occur.
				if (t.TileType == type) {
					colors.Add (t.TileColor);

				}
			}
			return colors;
		}

		public int numMaxColors {
			get {
				// Recomputed from GetAvailableColors on every read.
				return GetAvailableColors ().Count;
			}
		}

		#region cache

		/// <summary>
		/// Has to be called at (or overriden) the editor
		/// </summary>
		public virtual void LoadCache () {

		}

		private void RegisterTile (DefaultTile tile) {
			if (tile == null) { return; }
		}

		#endregion


	}
}
