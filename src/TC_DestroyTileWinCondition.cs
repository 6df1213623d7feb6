/*
 * Destroy-tile condition that rescales MinTiles through GetTweaksDestroyNumber at init. It
 * describes the level as "Destroy" followed by the colour and the tile type. It offers tiles for
 * objective-destroyer effects only while the condition is incomplete.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;

public class TC_DestroyTileWinCondition : DestroyTileWinCondition
{
    public override void InitComponent()
    {
        base.InitComponent();
        ConfigureDestroyNumber();
    }

    public override void ConfigureDestroyNumber()
    {
        MinTiles = GetTweaksDestroyNumber(MinTiles);
    }

    public override string GetLevelType(AbstractLoseCondition _loseConditions)
    {
        string desc = "Destroy";

        // A colour of None is left out, so the text is just "Destroy" and the tile type name.
        if (TileColor != TileColorType.None)
            desc += string.Format(" {0}", TileColor.ToString());

        desc += string.Format(" {0}", TileType.ToString());

        return desc;
    }

    public override bool IsCandidateToSpawnObjectiveDestroyerEffect(DefaultTile _inBoardTile)
    {
        return !isCompleted && IsCorrectTile(_inBoardTile);
    }
}
