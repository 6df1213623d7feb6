/*
 * The match-3 core's enums. Level JSON stores them as numbers, so each value is fixed.
 * The plain tile is named several ways across the code (NORMAL, Normal, Default, DefaultTile,
 * NONE, None): they are one value, as are the plain piece names (Default, PIECE, ColoredPiece).
 */
namespace Pelmelio.Core.Types
{
    public enum TileType
    {
        NORMAL = 0,
        Normal = NORMAL,
        Default = NORMAL,
        DefaultTile = NORMAL,
        NONE = NORMAL,
        None = NORMAL,
        SPECIAL_ROW = 1,
        SPECIAL_COLUMN = 2,
        SPECIAL_BOMB = 3,
        SPECIAL_BOMB_COLOR = 4,
        SPECIAL_AIRPLANE = 5,
        RESCUE_1 = 6,
        HONEY = 7,
        WINE_BOX = 8,
        WINE_BOTTLE = 9,
        NORMAL_TILE_BLOCKER = 10,
        COLOR_ACCUMULATOR = 11,
        EMPTY = 12,
        NotAssigned = 13,
        /// <summary>No type: "random" in spawn previews, "none selected" in the cheats.</summary>
        Count = 14
    }

    public enum TileColorType
    {
        None = 0,
        Red = 1,
        Blue = 2,
        Green = 3,
        Yellow = 4,
        Purple = 5,
        Orange = 6,
        White = 7,
        /// <summary>Never counted as a board colour, nor is None, the colour the special tiles carry.</summary>
        NoColor = 8,
        Count = 9
    }

    public enum BoardPieceType
    {
        Default = 0,
        PIECE = Default,
        ColoredPiece = Default,
        HONEY = 1,
        EMPTY = 2
    }

    /// <summary>Indexes Match3BoardGameLogic.tilesMoveDirections: keep this order.</summary>
    public enum TileMoveDirection
    {
        Left = 0,
        Top = 1,
        Right = 2,
        Bottom = 3,
        Count = 4
    }

    public enum TileCornerDirection
    {
        None = 0,
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft
    }

    public enum DirectionalDiection
    {
        None = 0,
        Horizontal,
        Vertical
    }

    /// <summary>Indexes DefaultTile.matchCount: Up/Down and Left/Right are the opposite pairs {0,2} and {1,3}.</summary>
    public enum MatchConnectType
    {
        Up = 0,
        Left = 1,
        Down = 2,
        Right = 3
    }

    /// <summary>Cast from the quadrant loop index 0..3.</summary>
    public enum BorderQuadrant
    {
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 2,
        BottomRight = 3,
        Type_0 = TopLeft
    }

    public enum BorderType
    {
        None_Filled = 0,
        None_Empty,
        Outter_TopLeft,
        Outter_TopRight,
        Outter_BottomLeft,
        Outter_BottomRight,
        Inner_Left,
        Inner_Right,
        Inner_Top,
        Inner_Bottom,
        Inner_TopLeft,
        Inner_TopRight,
        Inner_BottomLeft,
        Inner_BottomRight
    }

    /// <summary>Converted to TileType by name, so every name here is a TileType name.</summary>
    public enum SpecialSpawnType
    {
        SPECIAL_AIRPLANE = 0,
        SPECIAL_BOMB,
        SPECIAL_ROW,
        SPECIAL_COLUMN,
        SPECIAL_BOMB_COLOR
    }

    public enum ShuffleMode
    {
        Random = 0,
        RemovingMatches
    }

    public enum GameStatus
    {
        NONE = 0,
        WIN,
        LOSE
    }
}
