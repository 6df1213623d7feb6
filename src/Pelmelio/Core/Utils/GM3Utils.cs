/*
 * Stateless board helpers for match-3 logic, built in three layers. The BoardPieces methods follow
 * a Match3BoardPiece's neighbour links, the Tiles methods map those pieces to the tiles on them,
 * and the Colors methods reduce tiles to TileColorType values, with or without repeats.
 * GetMatchingBoardPieces combines the layers to find cells where a tile's colour would complete a
 * line of three or a 2x2 block. The remaining helpers log pieces and tiles, inspect collection
 * types through reflection, count any enumerable, and convert an object to another type with a
 * FileController serialize-then-deserialize round trip.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using DG.Tweening;
using Pelmelio.Serialization;
using System;

namespace Pelmelio.Core.Utils {
    public static class GM3Utils {

        /// <summary>
        /// Accepts only objects whose runtime type is exactly T; a subclass is rejected. Entries
        /// are keyed by asset name, and when two assets share a name the first one added stays
        /// while later ones are dropped silently.
        /// </summary>
        public static void AddToDictionary<T> (Dictionary<string, ScriptableObject> dict, ScriptableObject obj) where T : ScriptableObject {
            if (obj.GetType () == typeof (T) && !dict.ContainsKey (obj.name)) {
                dict.Add (obj.name, obj);
            }
        }

        /// <summary>
        /// Picks the index-th value in the dictionary's enumeration order. An empty dictionary
        /// gives null, an index outside 0..Count-1 throws from ElementAt, and a value that is not a
        /// T comes back null.
        /// </summary>
        public static T GetSelectedSet<T> (int index, Dictionary<string, ScriptableObject> dict) where T : ScriptableObject {
            if (dict.Count == 0) {
                return null;
            } else {
                return dict.Values.ElementAt (index) as T;
            }
        }

        /// <summary>
        /// Pieces without a tile are skipped, so the result can be shorter than the input and its
        /// positions need not line up with the input's.
        /// </summary>
        public static List<DefaultTile> GetTilesFromBoardPieces (List<Match3BoardPiece> boardPieces) {
            var tilesFound = new List<DefaultTile> ();
            for(int i = 0; i < boardPieces.Count; i++){
                if(boardPieces[i].Tile != null){
                    tilesFound.Add(boardPieces[i].Tile);
                }
            }
            return tilesFound;
        }

        /// <summary>
        /// Tiles not placed on a board piece are skipped, so the result can be shorter than the
        /// input.
        /// </summary>
        public static List<Match3BoardPiece> GetBoardPiecesFromTiles (List<DefaultTile> tiles) {
            var boardPiecesFound = new List<Match3BoardPiece> ();
            for(int i = 0; i < tiles.Count; i++){
                if(tiles[i].BoardPiece != null){
                    boardPiecesFound.Add(tiles[i].BoardPiece);
                }
            }
            return boardPiecesFound;
        }

        /// <summary>
        /// By default the first occurrence of each colour is kept, in input order: Red, Blue, Red
        /// gives Red, Blue. With allowRepeated the same input gives Red, Blue, Red. The line checks
        /// in GetMatchingBoardPieces pass true so that two equal colours still count as two
        /// entries.
        /// </summary>
        public static List<TileColorType> GetTilesColorsFromTiles (List<DefaultTile> tiles, bool allowRepeated = false) {
            var tilesFound = new List<TileColorType> ();
            for(int i = 0; i < tiles.Count; i++){
                if(allowRepeated || !tilesFound.Contains(tiles[i].TileColor)){
                    tilesFound.Add(tiles[i].TileColor);
                }
            }
            return tilesFound;
        }

        /// <summary>
        /// Returns the other three cells of the 2x2 block in which boardPiece sits at the given
        /// corner; for example, TopLeft gives Left, TopLeft, Top. Cells off the board are left out,
        /// so an edge piece yields fewer than three, and None yields an empty list.
        /// </summary>
        public static List<Match3BoardPiece> Get2x2SquareNeighborsBoardPieces(Match3BoardPiece boardPiece, TileCornerDirection cornerDirection){
            var boardPiecesFound = new List<Match3BoardPiece> ();
            switch(cornerDirection){
                case TileCornerDirection.TopLeft:
                    if (boardPiece.Left != null) {
                        boardPiecesFound.Add (boardPiece.Left);
                    }

                    if (boardPiece.TopLeft != null) {
                        boardPiecesFound.Add (boardPiece.TopLeft);
                    }

                    if (boardPiece.Top != null) {
                        boardPiecesFound.Add (boardPiece.Top);
                    }
                    break;
                case TileCornerDirection.TopRight:
                    if (boardPiece.Top != null) {
                        boardPiecesFound.Add (boardPiece.Top);
                    }

                    if (boardPiece.TopRight != null) {
                        boardPiecesFound.Add (boardPiece.TopRight);
                    }

                    if (boardPiece.Right != null) {
                        boardPiecesFound.Add (boardPiece.Right);
                    }
                    break;
                case TileCornerDirection.BottomRight:
                    if (boardPiece.Right != null) {
                        boardPiecesFound.Add (boardPiece.Right);
                    }
                    if (boardPiece.BottomRight != null) {
                        boardPiecesFound.Add (boardPiece.BottomRight);
                    }

                    if (boardPiece.Bottom != null) {
                        boardPiecesFound.Add (boardPiece.Bottom);
                    }
                    break;
                case TileCornerDirection.BottomLeft:
                    if (boardPiece.Bottom != null) {
                        boardPiecesFound.Add (boardPiece.Bottom);
                    }

                    if (boardPiece.BottomLeft != null) {
                        boardPiecesFound.Add (boardPiece.BottomLeft);
                    }

                    if (boardPiece.Left != null) {
                        boardPiecesFound.Add (boardPiece.Left);
                    }
                    break;
                default:
                    break;
            }
            return boardPiecesFound;
        }

        public static List<DefaultTile> Get2x2SquareNeighborsTiles(DefaultTile tile, TileCornerDirection cornerDirection){
            List<Match3BoardPiece> boardPieces = Get2x2SquareNeighborsBoardPieces(tile.BoardPiece, cornerDirection);
            if(boardPieces==null){
                return null;
            }
            return GetTilesFromBoardPieces(boardPieces);
        }

        /// <summary>
        /// Repeated colours are dropped here, so a single colour in the result does not show that
        /// all three cells share it. GetMatchingBoardPieces goes through the tile layer and keeps
        /// repeats instead.
        /// </summary>
        public static List<TileColorType> Get2x2SquareNeighborsColors(DefaultTile tile, TileCornerDirection cornerDirection){
            List<DefaultTile> tiles = Get2x2SquareNeighborsTiles(tile, cornerDirection);
            if(tiles==null){
                return null;
            }
            return GetTilesColorsFromTiles(tiles);
        }

        /// <summary>
        /// Like the square version but without the diagonal cell: TopLeft gives Left and Top, so
        /// the result holds at most two pieces.
        /// </summary>
        public static List<Match3BoardPiece> Get2x2DirectionalNeighborsBoardPieces(Match3BoardPiece boardPiece, TileCornerDirection cornerDirection){
            var boardPiecesFound = new List<Match3BoardPiece> ();
            switch(cornerDirection){
                case TileCornerDirection.TopLeft:
                    if (boardPiece.Left != null) {
                        boardPiecesFound.Add (boardPiece.Left);
                    }

                    if (boardPiece.Top != null) {
                        boardPiecesFound.Add (boardPiece.Top);
                    }
                    break;
                case TileCornerDirection.TopRight:
                    if (boardPiece.Top != null) {
                        boardPiecesFound.Add (boardPiece.Top);
                    }

                    if (boardPiece.Right != null) {
                        boardPiecesFound.Add (boardPiece.Right);
                    }
                    break;
                case TileCornerDirection.BottomRight:
                    if (boardPiece.Right != null) {
                        boardPiecesFound.Add (boardPiece.Right);
                    }
                    if (boardPiece.Bottom != null) {
                        boardPiecesFound.Add (boardPiece.Bottom);
                    }
                    break;
                case TileCornerDirection.BottomLeft:
                    if (boardPiece.Bottom != null) {
                        boardPiecesFound.Add (boardPiece.Bottom);
                    }
                    if (boardPiece.Left != null) {
                        boardPiecesFound.Add (boardPiece.Left);
                    }
                    break;
                default:
                    break;
            }
            return boardPiecesFound;
        }

        public static List<DefaultTile> Get2x2DirectionalNeighborsTiles(DefaultTile tile, TileCornerDirection cornerDirection){
            List<Match3BoardPiece> boardPieces = Get2x2DirectionalNeighborsBoardPieces(tile.BoardPiece, cornerDirection);
             if(boardPieces==null){
                return null;
            }
            return GetTilesFromBoardPieces(boardPieces);
        }

        public static List<TileColorType> Get2x2DirectionalNeighborsColors(DefaultTile tile, TileCornerDirection cornerDirection){
            List<DefaultTile> tiles = Get2x2DirectionalNeighborsTiles(tile, cornerDirection);
            if(tiles==null){
                return null;
            }
            return GetTilesColorsFromTiles(tiles);
        }

        /// <summary>
        /// Walks boardPiecesNumber steps from boardPiece, leaving out boardPiece itself, and stops
        /// at the first missing link. For example, asking for 2 to the Right when only one piece
        /// lies to the right returns that one piece. A zero or negative count returns an empty
        /// list.
        /// </summary>
        public static List<Match3BoardPiece> GetNextBoardPiecesInDirection(Match3BoardPiece boardPiece, TileMoveDirection direction, int boardPiecesNumber){
            var boardPiecesFound = new List<Match3BoardPiece> ();
            if(boardPiecesNumber==0)return boardPiecesFound;
            Match3BoardPiece nextPiece = boardPiece;
            for(int i = 0; i < boardPiecesNumber; i++){
                switch (direction) {
                    case TileMoveDirection.Left:
                        nextPiece = nextPiece.Left;
                        break;
                    case TileMoveDirection.Top:
                        nextPiece = nextPiece.Top;
                        break;
                    case TileMoveDirection.Right:
                        nextPiece = nextPiece.Right;
                        break;
                    case TileMoveDirection.Bottom:
                        nextPiece = nextPiece.Bottom;
                        break;
                    default:
                        break;
                }
                if(nextPiece == null){
                        break;
                }
                boardPiecesFound.Add (nextPiece);
            }
            return boardPiecesFound;
        }

        public static List<DefaultTile> GetNextTilesInDirection(DefaultTile tile, TileMoveDirection direction, int boardPiecesNumber){
            List<Match3BoardPiece> boardPieces = GetNextBoardPiecesInDirection(tile.BoardPiece, direction, boardPiecesNumber);
             if(boardPieces==null){
                return null;
            }
            return GetTilesFromBoardPieces(boardPieces);
        }

        /// <summary>
        /// Keeps repeats, so two cells of the same colour yield two entries; the line checks in
        /// GetMatchingBoardPieces rely on this. Cells without tiles are absent, so an empty cell
        /// shortens the list.
        /// </summary>
        public static List<TileColorType> GetNextColorsInDirection(DefaultTile tile, TileMoveDirection direction, int boardPiecesNumber){
            List<DefaultTile> tiles = GetNextTilesInDirection(tile, direction, boardPiecesNumber);
            if(tiles==null){
                return null;
            }
            return GetTilesColorsFromTiles(tiles, true);
        }

        /// <summary>
        /// Reads the colour set from the board's BoardDataProvider and drops TileColorType.None so
        /// that only tile colours remain. List.Remove drops only the first None entry.
        /// </summary>
        public static List<TileColorType> GetAllColors () {
            BoardDataProvider provider = Match3BoardGameLogic.Instance.MatchesFinder.Board.Provider;
            var colorList = provider.GetAvailableColors(false);
            colorList.Remove(TileColorType.None);

            return colorList;
        }

        /// <summary>
        /// Returns up to eight surrounding pieces in the order Left, TopLeft, Top, TopRight, Right,
        /// BottomRight, Bottom, BottomLeft, leaving out cells off the board.
        /// </summary>
        public static List<Match3BoardPiece> Get3x3SquareNeighborsBoardPieces (Match3BoardPiece boardPiece) {
            var boardPiecesFound = new List<Match3BoardPiece> ();

            if (boardPiece.Left != null) {
                boardPiecesFound.Add (boardPiece.Left);
            }

            if (boardPiece.TopLeft != null) {
                boardPiecesFound.Add (boardPiece.TopLeft);
            }

            if (boardPiece.Top != null) {
                boardPiecesFound.Add (boardPiece.Top);
            }

            if (boardPiece.TopRight != null) {
                boardPiecesFound.Add (boardPiece.TopRight);
            }

            if (boardPiece.Right != null) {
                boardPiecesFound.Add (boardPiece.Right);
            }

            if (boardPiece.BottomRight != null) {
                boardPiecesFound.Add (boardPiece.BottomRight);
            }

            if (boardPiece.Bottom != null) {
                boardPiecesFound.Add (boardPiece.Bottom);
            }

            if (boardPiece.BottomLeft != null) {
                boardPiecesFound.Add (boardPiece.BottomLeft);
            }

            return boardPiecesFound;
        }

        public static List<DefaultTile> Get3x3SquareNeighborsTiles (DefaultTile tile) {
            List<Match3BoardPiece> boardPieces = Get3x3SquareNeighborsBoardPieces(tile.BoardPiece);
            if(boardPieces==null){
                return null;
            }
            return GetTilesFromBoardPieces(boardPieces);
        }

        public static List<TileColorType> Get3x3SquareNeighborsColors (DefaultTile tile) {
            List<DefaultTile> tiles = Get3x3SquareNeighborsTiles(tile);
            if(tiles==null){
                return null;
            }
            return GetTilesColorsFromTiles(tiles);
        }

        /// <summary>
        /// Returns only orthogonal neighbours: None gives Left, Top, Right, Bottom; Horizontal
        /// gives Left and Right; Vertical gives Top and Bottom.
        /// </summary>
        public static List<Match3BoardPiece> Get3x3DirectionalNeighborsBoardPieces (Match3BoardPiece boardPiece, DirectionalDiection direction = DirectionalDiection.None) {
            var boardPiecesFound = new List<Match3BoardPiece> ();

            if (boardPiece.Left != null) {
                if (direction == DirectionalDiection.None || direction == DirectionalDiection.Horizontal) {
                    boardPiecesFound.Add (boardPiece.Left);
                }
            }

            if (boardPiece.Top != null) {
                if (direction == DirectionalDiection.None || direction == DirectionalDiection.Vertical) {
                    boardPiecesFound.Add (boardPiece.Top);
                }
            }

            if (boardPiece.Right != null) {
                if (direction == DirectionalDiection.None || direction == DirectionalDiection.Horizontal) {
                   boardPiecesFound.Add (boardPiece.Right);
                }
            }

            if (boardPiece.Bottom != null) {
                if(direction == DirectionalDiection.None || direction == DirectionalDiection.Vertical) {
                    boardPiecesFound.Add (boardPiece.Bottom);
                }
            }

            return boardPiecesFound;
        }

        public static List<DefaultTile> Get3x3DirectionalNeighborsTiles (DefaultTile tile, DirectionalDiection direction = DirectionalDiection.None) {
            List<Match3BoardPiece> boardPieces = Get3x3DirectionalNeighborsBoardPieces(tile.BoardPiece, direction);
            if(boardPieces==null){
                return null;
            }
            return GetTilesFromBoardPieces(boardPieces);
        }

        public static List<TileColorType> Get3x3DirectionalNeighborsColors (DefaultTile tile, DirectionalDiection direction = DirectionalDiection.None, bool allowRepeated = false) {
            List<DefaultTile> tiles = Get3x3DirectionalNeighborsTiles(tile, direction);
            if(tiles==null){
                return null;
            }
            return GetTilesColorsFromTiles(tiles, allowRepeated);
        }



        /// <summary>
        /// For each candidate piece, tests whether a tile of tile's colour placed there would
        /// complete a pattern with the candidate's current neighbours; the candidate's own colour
        /// is not read. Three patterns pass: two same-coloured cells in a row in one direction, the
        /// same colour on both sides horizontally or vertically, and three same-coloured cells
        /// completing a 2x2 block. A piece is added once per pattern that passes, so it can appear
        /// several times in the result.
        /// </summary>
        public static List<Match3BoardPiece> GetMatchingBoardPieces(DefaultTile tile, List<Match3BoardPiece> boardPieces){
            var boardPiecesMatching = new List<Match3BoardPiece> ();
            TileColorType tileColor = tile.TileColor;
            for(int i = 0; i < boardPieces.Count; i++){
                DefaultTile neighborTile = boardPieces[i].Tile;
                // Every TileMoveDirection value except the Count entry is walked, two cells deep.
                List<TileMoveDirection> directions = Enum.GetValues(typeof(TileMoveDirection)).Cast<TileMoveDirection>().ToList();
                directions.Remove(TileMoveDirection.Count);
                for(int j = 0; j < directions.Count; j++){
                    var colors = GetNextColorsInDirection(neighborTile, directions[j], 2);
                     // Example with tile Red: if the next two cells to the Right are Red, Red, the
                     // list has two entries, one distinct colour, and contains Red, so the
                     // candidate is added. Red, Blue or a single Red cell does not pass.
                     if(colors.Count == 2 && colors.Distinct().Count() == 1 && colors.Contains(tileColor)){
                        boardPiecesMatching.Add(neighborTile.BoardPiece);
                    }
                }
               
                // Here the candidate sits between its Left and Right neighbours, or its Top and
                // Bottom; both must exist, hold tiles and share tile's colour.
                var colorsHorizontalDirection = Get3x3DirectionalNeighborsColors(neighborTile, DirectionalDiection.Horizontal, true);
                if(colorsHorizontalDirection.Count == 2 && colorsHorizontalDirection.Distinct().Count() == 1 && colorsHorizontalDirection.Contains(tileColor)){
                    boardPiecesMatching.Add(neighborTile.BoardPiece);
                }
                var colorsVerticalDirection = Get3x3DirectionalNeighborsColors(neighborTile, DirectionalDiection.Vertical, true);
                if(colorsVerticalDirection.Count == 2 && colorsVerticalDirection.Distinct().Count() == 1 && colorsVerticalDirection.Contains(tileColor)){
                    boardPiecesMatching.Add(neighborTile.BoardPiece);
                }

                // Each corner except None is tried as a 2x2 block with the candidate at that
                // corner.
                List<TileCornerDirection> cornerDirections = Enum.GetValues(typeof(TileCornerDirection)).Cast<TileCornerDirection>().ToList();
                cornerDirections.Remove(TileCornerDirection.None);
                for(int j = 0; j < cornerDirections.Count; j++){
                    var cornerColorsColors = GetTilesColorsFromTiles(Get2x2SquareNeighborsTiles(neighborTile, cornerDirections[j]), true);
                    // Requires all three cells to be present; repeats are kept here, so a single
                    // distinct colour means all three are the same.
                    if(cornerColorsColors.Count!=3)continue;
                    if(cornerColorsColors.Distinct().Count() == 1 && cornerColorsColors.Contains(tileColor)){
                        boardPiecesMatching.Add(neighborTile.BoardPiece);
                    }
                }
            }
            return boardPiecesMatching;
        }

        public static void LogBoardPieces(string title, List<Match3BoardPiece> boardPieces){
            Debug.Log(title);
            for(int i = 0; i < boardPieces.Count; i++){
                Debug.Log("Board piece = "+boardPieces[i].name);
            }
        }

        public static void LogTiles(string title, List<DefaultTile> tiles){
            Debug.Log(title);
            for(int i = 0; i < tiles.Count; i++){
                Debug.Log("Tile Color = "+tiles[i].TileColor + ". In Board piece = "+tiles[i].BoardPiece.name);
            }
        }

        /// <summary>
        /// True for arrays and for types that implement an interface whose name is ICollection.
        /// GetInterface matches by that name, so the generic ICollection&lt;T&gt;, named
        /// ICollection`1, does not count by itself.
        /// </summary>
        public static bool IsCollection (this Type objectType) {
            return objectType.IsArray || objectType.GetInterface ("ICollection") != null;
        }

        /// <summary>
        /// Also requires the element type, taken from the array or from the single generic
        /// argument, to be T or to derive from T. IsSubclassOf is false when the types are equal,
        /// hence the separate equality check. Collections with several type arguments, such as
        /// Dictionary&lt;TKey,TValue&gt;, give false.
        /// </summary>
        public static bool IsCollection<T> (this Type objectType) {

            bool isCollection = IsCollection (objectType);
            if (!isCollection)
                return false;
            bool isCollectionOfT = false;
            if (objectType.IsArray) {
                isCollectionOfT = objectType.GetElementType () == typeof (T) || objectType.GetElementType ().IsSubclassOf (typeof (T));
            } else {
                isCollectionOfT = objectType.IsGenericType && objectType.GetGenericArguments ().Length == 1 && (objectType.GetGenericArguments () [0] == typeof (T) || objectType.GetGenericArguments () [0].IsSubclassOf (typeof (T)));
            }

            return isCollectionOfT;
        }

        /// <summary>
        /// Counts by enumerating the whole sequence, so it works for any IEnumerable but costs a
        /// full pass. Null gives -1, which keeps it apart from an empty sequence's 0.
        /// </summary>
        public static int GetCollectionCount (System.Collections.IEnumerable collection) {
            if (collection == null) {
                return -1;
            }
            int index = 0;
            foreach (var item in collection) {
                index++;
            }
            return index;
        }

        /// <summary>
        /// Arrays give their element type and single-argument generic collections give that
        /// argument. A non-generic collection such as ArrayList, a multi-argument one, or a
        /// non-collection gives null.
        /// </summary>
        public static Type GetCollectionType (this Type objectType) {
            bool isCollection = IsCollection (objectType);
            if (!isCollection)
                return null;
            Type collectionType = null;
            if (objectType.IsArray) {
                collectionType = objectType.GetElementType ();
            } else if (objectType.IsGenericType && objectType.GetGenericArguments ().Length == 1) {
                collectionType = objectType.GetGenericArguments () [0];
            }

            return collectionType;
        }

        /// <summary>
        /// Converts by serializing obj with FileController and deserializing that string as T, so
        /// obj and T need no type relation. The result is a new instance holding whatever part of
        /// obj's serialized data maps onto T.
        /// </summary>
        public static T Cast<T> (object obj) {
            string objSerialized = FileController.Serialize<object> (obj);
            return FileController.Deserialize<T> (objSerialized);
        }

    }
}
