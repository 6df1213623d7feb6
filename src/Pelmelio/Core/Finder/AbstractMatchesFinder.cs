/*
 * Defines the record of a found match, the record of a tile move that would produce matches, and a
 * base component for match finders. Subclasses implement the search methods and store each hit in
 * matchAdvancedData through CollectNewFoundMatch. DestroyAllMatches then hands every stored match
 * to its rule and empties the list. The board data is taken from the game logic singleton whenever
 * a board renderer starts setup, and a static event lets any listener hear when a finder reports
 * matches.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Finder
{    
    [Serializable]
    public class MatchData
    {
        public List<DefaultTile> tiles;
        public MatchRuleBase rule;

        /// <summary>
        /// Two matches are equal when they share the same rule object and the same tiles in any
        /// order, so a match over [a,b,c] equals one over [c,b,a].
        /// </summary>
        public override bool Equals(object matchData)
        {             
            MatchData other = matchData as MatchData;

            if (other != null && other.rule == rule && TilesAreSame(tiles, other.tiles))
            {
                return true;
            }

            return false;            
        }

        private bool TilesAreSame(List<DefaultTile> tilesA, List<DefaultTile> tilesB)
        {
            bool ret = true;
            if (tilesA.Count == tilesB.Count)
            {
                for (int i = 0; i < tilesA.Count; i++)
                {
                    ret &= tilesB.Contains(tilesA[i]);
                }
            }
            else
            {
                ret = false;
            }

            return ret;
        }
    }

    [Serializable]
    public class PossibleMatchData
    {
        public DefaultTile tile;
        public TileMoveDirection tileMovement;
        public List<MatchData> matchesData;

        /// <summary>
        /// Picks the match with the most tiles; ties go to the later entry because of &gt;=, so
        /// counts 3, 4, 4 pick the third. Returns null for a null or empty list.
        /// </summary>
        public MatchData GetBestMatch()
        {
            MatchData ret = null;
            if (matchesData != null)
            {
                foreach (MatchData data in matchesData)
                {
                    if (ret == null || data.tiles.Count >= ret.tiles.Count)
                    {
                        ret = data;
                    }
                }
            }

            return ret;
        }
    }

    public abstract class AbstractMatchesFinder : MonoBehaviour
    {
        [SerializeField]
        protected MatchRuleSet matchRulesSet;
        [HideInInspector]
        [SerializeField]
        public List<MatchRuleBase> rules = new List<MatchRuleBase>();

        [HideInInspector]
        public List<MatchData> matchAdvancedData = new List<MatchData>();

        /// <summary>
        /// Default minimum match length; Awake replaces it with the value from a MatchRulePoints
        /// child when one exists.
        /// </summary>
        protected int minTiles=3;

        protected BoardData boardData;
              
        public static event Action<AbstractMatchesFinder> OnBoardMatchesFound;

        public BoardData Board { get => boardData; set => boardData = value; }

        public MatchRuleSet MatchRulesSet { get => matchRulesSet; set => matchRulesSet = value; }
        public int MinTiles => minTiles;

        public AbstractMatchesFinder()
        {
        }

        public AbstractMatchesFinder(BoardData _boardData)
        {
            Board = _boardData;
        }

        protected virtual void Awake()
        {
            // Subscribing in Awake means the board reference is refreshed at every later board
            // setup, not only the first.
            Match3BoardRenderer.OnBoardStartedSetup += HandleOnBoardStartedSetup;

            MatchRulePoints matchPointsRule = GetComponentInChildren<MatchRulePoints>();
            if (matchPointsRule != null)
            {
                minTiles = matchPointsRule.MinTiles;
            }
        }

        protected virtual void OnDestroy()
        {
            Match3BoardRenderer.OnBoardStartedSetup -= HandleOnBoardStartedSetup;
        }

        private void HandleOnBoardStartedSetup(Match3BoardRenderer obj)
        {
            boardData = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData;
        }

        /// <summary>
        /// UpdateMatchCount runs before the match is stored; the tile list is copied so the caller
        /// can reuse or clear its own list.
        /// </summary>
        protected virtual MatchData CollectNewFoundMatch(List<DefaultTile> matchedTiles, MatchRuleBase rule)
        {
            UpdateMatchCount(matchedTiles);
            MatchData matchData = new MatchData();
            matchData.rule = rule;
            matchData.tiles = new List<DefaultTile>(matchedTiles);
            matchAdvancedData.Add(matchData);
            return matchData;
        }

        // Public methods
        public virtual bool MatchesFound()
        {
            return matchAdvancedData != null && matchAdvancedData.Count > 0;
        }

        public virtual void DestroyAllMatches(bool avoidSpecials= false)
        {
            if( matchAdvancedData!=null)
            {
                for (int i = 0; i < matchAdvancedData.Count; ++i)
                {
                    MatchData matchData = matchAdvancedData[i];

                    // Entries with no rule or no tiles are skipped, but the Clear below still
                    // discards them.
                    if (matchData.rule != null && matchData.tiles != null && matchData.tiles.Count > 0)
                    {
                        matchData.rule.RaiseMatchActions(matchData.tiles,avoidSpecials,true);
                    }
                }

                matchAdvancedData.Clear();
            }
        }

        public virtual void InitWith(AbstractMatchesFinder other)
        {
            if (other != null)
            {
                boardData = other.Board;
                // The lists are assigned by reference, so afterwards both finders share the same
                // match and rule lists.
                matchAdvancedData = other.matchAdvancedData;
                matchRulesSet = other.MatchRulesSet;

                rules = other.rules;

                // Copy with Map
                for (int i = this.transform.childCount - 1; i >= 0; --i)
                {
                    DestroyImmediate(this.transform.GetChild(i).gameObject);
                }
                for (int i = 0, c = other.transform.childCount; i < c; ++i)
                {
                    var originRule = other.transform.GetChild(i);
                    // Instantiating a Transform clones its whole game object; the clone keeps the
                    // source name instead of Unity's clone suffix and is moved to this finder's
                    // position.
                    var newRuleTransform = Instantiate(other.transform.GetChild(i));
                    newRuleTransform.parent = this.transform;
                    newRuleTransform.name = originRule.name;
                    newRuleTransform.position = this.transform.position;
                }
            }
        }

        /// <summary>
        /// The event is static, so subscribers hear from every finder and receive the sender as the
        /// argument.
        /// </summary>
        protected virtual void RaiseOnBoardMatchesFound()
        {
            if(OnBoardMatchesFound!=null)
            {
                OnBoardMatchesFound(this);
            }
        }

        // Abstract methods
        public abstract bool FindMatches();

        public abstract List<MatchData> FindMatchesFromTile(DefaultTile piece);

        public abstract List<MatchData> FindMatchesFromTiles(List<DefaultTile> pieces, bool enableSpecials=true);

        public abstract bool CheckMatch(DefaultTile tileA, DefaultTile tileB);

        public abstract void UpdateMatchCount(List<DefaultTile> newMatches);
    }
}
