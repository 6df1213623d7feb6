using System.Collections.Generic;
using Pelmelio.Core;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Utils;

/// <summary>
/// The possible moves of the tap-to-match board: every island of tiles that one of the finder's
/// rules would blast is a move, started by a tap on its first tile. The hints show them and the
/// shuffle runs when there is none.
/// </summary>
public class TC_PossibleMatchesController : PossibleMatchesController
{
    public override List<PossibleMatchData> FindPossibleMatches()
    {
        matchesData.Clear();
        AbstractMatchesFinder finder = Singleton<Match3BoardGameLogic>.Instance.MatchesFinder;
        if (finder.FindMatches())
        {
            foreach (MatchData match in finder.matchAdvancedData)
            {
                matchesData.Add(new PossibleMatchData { tile = match.tiles[0], matchesData = new List<MatchData> { match } });
            }
        }
        return matchesData;
    }
}
