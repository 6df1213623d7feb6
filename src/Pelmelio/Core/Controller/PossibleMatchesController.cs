/*
 * Finds the moves the board currently offers and picks one of them. FindPossibleMatches runs the
 * game logic's MatchesFinderByTiles search. It then cuts each tile's non-empty matchesFromTile
 * list down to a single candidate, merges that candidate's match data into one tile set, and
 * gathers the candidates into matchesData. The nested ponderator classes order that list and
 * choose from it: the first entry, a random entry, or the entry whose GetBestMatch has the most
 * tiles. InitializeController must run before any other call, since it fetches the finder and
 * creates matchesData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Controller
{
    public class PossibleMatchesController : AbstractController
    {
        /// <summary>
        /// Null when the game logic's finder isn't a MatchesFinderByTiles, because the cast uses
        /// as; FindPossibleMatches then skips the search.
        /// </summary>
        protected Pelmelio.Core.Finder.MatchesFinderByTiles matchesFinder;
        /// <summary>
        /// FindPossibleMatches clears and refills this same list instance on each search and hands
        /// it to the ponderators, so BestMatchPonderator sorts it in place.
        /// </summary>
        public List<Pelmelio.Core.Finder.PossibleMatchData> matchesData;

        public PossibleMatchesController()
        {
        }

        public override void Clean()
        {
            // Throws if InitializeController hasn't run, because matchesData is only created
            // there.
            matchesData.Clear();
        }

        public override void InitializeController()
        {
            matchesFinder = Pelmelio.Core.Utils.Singleton<Match3BoardGameLogic>.Instance.MatchesFinder as Pelmelio.Core.Finder.MatchesFinderByTiles;
            matchesData = new List<Pelmelio.Core.Finder.PossibleMatchData>();
        }

        public virtual bool HasPossibleMatches()
        {
            // Runs a full search, so it rebuilds matchesData and rewrites the matchesFromTile list
            // of every tile that has matches.
            return this.FindPossibleMatches().Count > 0;
        }

        public virtual List<Pelmelio.Core.Finder.PossibleMatchData> FindPossibleMatches()
        {
            // Without a finder the list is returned as it stands, which may still hold the results
            // of an earlier search.
            if (matchesFinder != null)
            {
                matchesData.Clear();
                matchesFinder.FindPossibleMatches();
                // Must follow the finder's search. Afterwards each non-empty matchesFromTile holds
                // exactly one entry, so the loop below adds at most one candidate per tile; three
                // tiles with possible matches give three entries.
                FilterPossibleForTilesMatches();
                Pelmelio.Core.Utils.Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll(piece =>
                {
                    if (piece != null)
                    {
                        Pelmelio.Core.BoardElement.DefaultTile tile = piece.Tile;
                        if (tile != null && tile.matchesFromTile.Count > 0)
                            matchesData.AddRange(piece.Tile.matchesFromTile);
                    }
                }, true);
            }
            return matchesData;
        }

        /// <summary>
        /// For each tile with possible matches, merges every candidate's match data and keeps only
        /// the candidate with the most merged tiles. Because the test uses &gt;=, ties go to the
        /// later candidate: candidates merging to 3, 5 and 5 tiles keep the third.
        /// </summary>
        protected void FilterPossibleForTilesMatches()
        {
            Pelmelio.Core.Utils.Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll(piece =>
            {
                if (piece != null)
                {
                    Pelmelio.Core.BoardElement.DefaultTile tile = piece.Tile;
                    if ((tile != null ? (tile.matchesFromTile.Count > 0 ? 1 : 0) : 0) != 0)
                    {
                        List<Pelmelio.Core.Finder.PossibleMatchData> possibleMatchDataList = new List<Pelmelio.Core.Finder.PossibleMatchData>();
                        // The first loop pass filters this same object before comparing it with
                        // itself, so every comparison reads merged counts.
                        Pelmelio.Core.Finder.PossibleMatchData bestMatch = piece.Tile.matchesFromTile[0];
                        foreach (Pelmelio.Core.Finder.PossibleMatchData candidateMatch in piece.Tile.matchesFromTile)
                        {
                            this.FilterMatches(candidateMatch);
                            // Index 0 always exists here because FilterMatches leaves exactly one
                            // MatchData in each candidate.
                            if (candidateMatch.matchesData[0].tiles.Count >= bestMatch.matchesData[0].tiles.Count)
                                bestMatch = candidateMatch;
                        }
                        possibleMatchDataList.Add(bestMatch);
                        // The old list is emptied before it is replaced, so anything else holding
                        // that list instance sees it empty.
                        piece.Tile.matchesFromTile.Clear();
                        piece.Tile.matchesFromTile = possibleMatchDataList;
                    }
                }
            }, true);
        }

        /// <summary>
        /// Collapses all the MatchData of one possible match into a single MatchData. Its tiles are
        /// the distinct union in first-seen order, so tiles {A,B,C} and {C,D,E} become {A,B,C,D,E},
        /// five tiles.
        /// </summary>
        protected virtual void FilterMatches(Pelmelio.Core.Finder.PossibleMatchData possibleMatch)
        {
            List<Pelmelio.Core.BoardElement.DefaultTile> tiles = new List<Pelmelio.Core.BoardElement.DefaultTile>();
            // Computed before the merge because the separate match entries are cleared below.
            Pelmelio.Core.Finder.MatchRuleBase rule = matchesFinder.GetBestRuleOfMatches(possibleMatch.matchesData);
            foreach (Pelmelio.Core.Finder.MatchData matchData in possibleMatch.matchesData)
            {
                foreach (Pelmelio.Core.BoardElement.DefaultTile tile in matchData.tiles)
                {
                    if (!tiles.Contains(tile))
                        tiles.Add(tile);
                }
            }
            Pelmelio.Core.Finder.MatchData mergedMatchData = new Pelmelio.Core.Finder.MatchData();
            mergedMatchData.tiles = tiles;
            mergedMatchData.rule = rule;
            List<Pelmelio.Core.Finder.MatchData> matchDataList = new List<Pelmelio.Core.Finder.MatchData>();
            matchDataList.Add(mergedMatchData);
            possibleMatch.matchesData.Clear();
            possibleMatch.matchesData = matchDataList;
        }

        public virtual Pelmelio.Core.Finder.PossibleMatchData GetFirstPossibleMatch()
        {
            return this.GetPossibleMatchFromPonderator(new PossibleMatchesController.FirstMatchPonderator());
        }

        public virtual Pelmelio.Core.Finder.PossibleMatchData GetRandomPossibleMatch()
        {
            return this.GetPossibleMatchFromPonderator(new PossibleMatchesController.RandomMatchPonderator());
        }

        public virtual Pelmelio.Core.Finder.PossibleMatchData GetBestPossibleMatch()
        {
            return this.GetPossibleMatchFromPonderator(new PossibleMatchesController.BestMatchPonderator());
        }

        public virtual Pelmelio.Core.Finder.PossibleMatchData GetPossibleMatchFromPonderator(
          PossibleMatchesController.MatchDataPonderator ponderator)
        {
            // Runs a fresh search and hands its results to the ponderator.
            return this.GetPossibleMatchFromPonderator(ponderator, this.FindPossibleMatches());
        }

        public virtual Pelmelio.Core.Finder.PossibleMatchData GetPossibleMatchFromPonderator(
          PossibleMatchesController.MatchDataPonderator ponderator,
          List<Pelmelio.Core.Finder.PossibleMatchData> matches)
        {
            // A null ponderator falls back to GetFirstPossibleMatch, which runs its own search and
            // ignores the matches passed in. The result is null when there is no candidate.
            Pelmelio.Core.Finder.PossibleMatchData possibleMatchData = null;
            if (ponderator != null)
            {
                possibleMatchData = ponderator.GetBestMatch(matches);
            }
            else
            {
                possibleMatchData = this.GetFirstPossibleMatch();
            }
            return possibleMatchData;
        }

        /// <summary>
        /// Strategy for choosing a match: GetPonderatedMatches orders the list and GetBestMatch
        /// picks from what it returns.
        /// </summary>
        public abstract class MatchDataPonderator
        {
            public abstract List<Pelmelio.Core.Finder.PossibleMatchData> GetPonderatedMatches(
              List<Pelmelio.Core.Finder.PossibleMatchData> matches);

            public abstract Pelmelio.Core.Finder.PossibleMatchData GetBestMatch(
              List<Pelmelio.Core.Finder.PossibleMatchData> matches);
        }

        /// <summary>
        /// Takes the list in the order given and returns its first entry, or null for a null or
        /// empty list.
        /// </summary>
        public class FirstMatchPonderator : PossibleMatchesController.MatchDataPonderator
        {
            public override List<Pelmelio.Core.Finder.PossibleMatchData> GetPonderatedMatches(
              List<Pelmelio.Core.Finder.PossibleMatchData> matches)
            {
                return matches;
            }

            public override Pelmelio.Core.Finder.PossibleMatchData GetBestMatch(
              List<Pelmelio.Core.Finder.PossibleMatchData> matches)
            {
                Pelmelio.Core.Finder.PossibleMatchData possibleMatchData = null;
                List<Pelmelio.Core.Finder.PossibleMatchData> ponderatedMatches = this.GetPonderatedMatches(matches);
                if (ponderatedMatches != null && ponderatedMatches.Count > 0)
                    possibleMatchData = ponderatedMatches[0];
                return possibleMatchData;
            }
        }

        public class RandomMatchPonderator : PossibleMatchesController.MatchDataPonderator
        {
            public override List<Pelmelio.Core.Finder.PossibleMatchData> GetPonderatedMatches(
              List<Pelmelio.Core.Finder.PossibleMatchData> matches)
            {
                return matches;
            }

            public override Pelmelio.Core.Finder.PossibleMatchData GetBestMatch(
              List<Pelmelio.Core.Finder.PossibleMatchData> matches)
            {
                Pelmelio.Core.Finder.PossibleMatchData possibleMatchData = null;
                List<Pelmelio.Core.Finder.PossibleMatchData> ponderatedMatches = this.GetPonderatedMatches(matches);
                if (ponderatedMatches != null && ponderatedMatches.Count > 0)
                {
                    // Unity's integer Random.Range excludes the maximum, so with 4 matches the
                    // index runs from 0 to 3.
                    int index = UnityEngine.Random.Range(0, ponderatedMatches.Count);
                    possibleMatchData = ponderatedMatches[index];
                }
                return possibleMatchData;
            }
        }

        public class BestMatchPonderator : PossibleMatchesController.MatchDataPonderator
        {
            public override List<Pelmelio.Core.Finder.PossibleMatchData> GetPonderatedMatches(
              List<Pelmelio.Core.Finder.PossibleMatchData> matches)
            {
                // Sorts the caller's list in place, largest GetBestMatch tile count first;
                // List.Sort isn't stable, so equal counts may come out in any order. Example:
                // counts 3, 5, 4 become 5, 4, 3.
                matches.Sort((x, y) =>
                {
                    if (x.GetBestMatch().tiles.Count == y.GetBestMatch().tiles.Count)
                        return 0;
                    return x.GetBestMatch().tiles.Count < y.GetBestMatch().tiles.Count ? 1 : -1;
                });
                return matches;
            }

            public override Pelmelio.Core.Finder.PossibleMatchData GetBestMatch(
              List<Pelmelio.Core.Finder.PossibleMatchData> matches)
            {
                Pelmelio.Core.Finder.PossibleMatchData possibleMatchData = null;
                List<Pelmelio.Core.Finder.PossibleMatchData> ponderatedMatches = this.GetPonderatedMatches(matches);
                if (ponderatedMatches != null && ponderatedMatches.Count > 0)
                    possibleMatchData = ponderatedMatches[0];
                return possibleMatchData;
            }
        }
    }
}
