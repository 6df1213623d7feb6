/*
 * Base match rule attached to a Unity object. Two tiles match when both are active for matching,
 * both can be matched and they share a colour, and a group completes the rule once it holds at
 * least MinTiles tiles. RaiseMatchActions plays the match sound, raises the static
 * OnMatchRuleRaised event and destroys the group's tiles. CheckRuleEnabled is the hook subclasses
 * override to turn the rule off; here it always allows it.
 */
using System;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using Pelmelio.Sounds;
using UnityEngine;

namespace Pelmelio.Core.Finder
{
    public class MatchRuleBase : MonoBehaviour    
    {
        public int MinTiles = 3;
        [SerializeField]
        protected MatchRuleSet matchRulesSet;
        public string matchSound;

        /// <summary>
        /// Makes Init run once: Start calls it, and later calls are ignored unless forceInit is
        /// set.
        /// </summary>
        protected bool initialized;

        /// <summary>
        /// Static, so subscribers receive the matches of every rule instance.
        /// </summary>
        public static event Action<MatchRuleBase, List<DefaultTile>> OnMatchRuleRaised;

        public MatchRuleSet MatchRulesSet
        {
            get
            {
                return matchRulesSet;
            }
            set
            {
                matchRulesSet = value;
            }
        }

        void Start()
        {
            Init();
        }

        public virtual void Init(bool forceInit = false)
        {
            if (this.initialized && !forceInit)
            {
                return;
            }

            this.initialized = true;
        }

        protected virtual bool CheckRuleEnabled()
        {
            bool value = true;
            return value;
        }

        public virtual bool IsMatchWith(DefaultTile TileA, DefaultTile TileB)
        {
            bool value = false;
            if (TileA.activeForMatch && TileB.activeForMatch)
            {
                bool rule = CheckRuleEnabled();
                value = rule
                  && TileA.canBeMatched &&
                  TileB.canBeMatched &&
                  TileA.TileColor == TileB.TileColor;
            }
            return value;
        }

        public virtual bool RuleCompleted(ref List<DefaultTile> tilesList)
        {
            bool value = CheckRuleEnabled();
            // Example: with MinTiles 3, two tiles fail and three or more pass.
            return value
                && !(tilesList.Count < MinTiles);
        }

        public virtual void RaiseMatchActions(List<DefaultTile> tileList, bool avoidSpecials = false, bool destroyTileList = true)
        {
            if (tileList != null)
            {
                PlayMatchSound(tileList);
                RaiseMatchRuleEvent(tileList);
                if (destroyTileList)
                {
                    foreach (DefaultTile tile in tileList)
                    {
                        // Tiles already being destroyed are skipped, so none is destroyed twice.
                        if (!tile.IsDestroying)
                        {
                            tile.Destroy(this, false, true, null);
                        }
                    }
                }
            }
        }

        protected virtual void RaiseMatchRuleEvent(List<DefaultTile> tileList)
        {
            if (OnMatchRuleRaised != null)
            {
                OnMatchRuleRaised(this, tileList);
            }
        }

        public virtual void InitWith(MatchRuleBase other)
        {
            if (other != null)
            {
                this.MatchRulesSet = other.MatchRulesSet;

                this.MinTiles = other.MinTiles;

                // Removes the existing children from the last index down; DestroyImmediate
                // detaches each one at once, so counting down keeps the remaining indexes valid.
                for (int i = transform.childCount - 1; i >= 0; i--)
                {
                    DestroyImmediate(transform.GetChild(i).gameObject);
                }

                // Clones each child of the other rule, keeps its name and moves it to this rule's
                // position.
                for (int i = 0, count = other.transform.childCount; i < count; i++)
                {
                    var child = other.transform.GetChild(i);
                    var newChild = Instantiate(other.transform.GetChild(i));
                    newChild.parent = this.transform;
                    newChild.name = child.name;
                    newChild.position = this.transform.position;
                }
            }
        }

        protected virtual void PlayMatchSound(List<DefaultTile> tileList)
        {
            // Posts only when a sound name is set; tileList is checked but otherwise unused.
            if (tileList != null && matchSound != null)
            {
                Singleton<SoundEventDispatcher>.Instance.PostEvent(matchSound);
            }
        }

        /// <summary>
        /// False as soon as any tile is a ComboTileBase; an empty list gives true.
        /// </summary>
        protected bool AreNormalTiles(List<DefaultTile> tilesList)
        {
            foreach (DefaultTile tile in  tilesList)
            {
                if(tile is ComboTileBase)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
