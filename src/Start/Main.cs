/*
 * Runs the game as a console program. It parses the options, boots the host with the data folder,
 * seed, debug flag and first scene, then feeds standard input to Run one line at a time. This
 * continues until input ends or a command quits. Run dispatches each command to the host, echoes
 * it with any error, and advances one frame. Board taps and swipes turn cell coordinates into
 * screen points.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The start: what Unity's player and the game's scenes and assets would do. It registers the
    /// scene builders and assets, boots the first scene, and reads a player's input from standard
    /// input, one command a line (see README).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The defaults are seed 0, a data folder under the working directory, and the Launch
            // scene.
            int seed = 0;
            bool debug = false;
            string data = Path.Combine(Environment.CurrentDirectory, "data");
            string scene = "Launch";
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    // Options that take a value read the next argument and skip past it with ++i.
                    case "--seed": seed = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--data": data = args[++i]; break;
                    case "--debug": debug = true; break;
                    case "--scene": scene = args[++i]; break;
                    // An unknown option stops with exit code 2 before anything boots.
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            Boot(data, seed, debug, scene);
            string line;
            // Reading stops at the end of input or when Run returns false; Host.Quit runs in both
            // cases and the exit code is 0.
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!Run(line)) break;
            }
            Host.Quit();
            return 0;
        }

        public static void Boot(string data, int seed, bool debug, string scene)
        {
            // The host is configured first, and scenes and assets are registered before the first
            // scene boots, so its builders and resources are known; one frame then runs.
            Host.Configure(data, seed, debug);
            Host.SetResourcesFolder(Path.Combine(AppContext.BaseDirectory, "Resources"));
            Scenes.Register();
            Assets.Register();
            Host.Boot(scene);
            Host.Frame();
        }

        /// <summary>Runs one command; false when the player quits.</summary>
        public static bool Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped with no echo and no frame.
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            Console.Out.WriteLine("> " + line.Trim());
            string error = null;
            // Rest(1) rejoins the words from index 1 with single spaces, so repeated spaces
            // collapse.
            string Rest(int from) => string.Join(" ", words, from, words.Length - from);
            float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "wait": Host.Wait(F(1)); return !Host.QuitRequested;
                    // A click is tried through Host.Click, then through ClickGUI; the error from
                    // Click is reported only when ClickGUI fails as well.
                    case "click": error = Host.Click(Rest(1)); if (error != null && Host.ClickGUI(Rest(1)) == null) error = null; break;
                    case "longpress": error = Host.LongPress(words[1]); break;
                    // Five or more words make a board swipe: "drag 2 3 0 -80" swipes from cell 2,3
                    // by 0,-80 pixels. Otherwise words[1] is a drag target followed by two
                    // numbers.
                    case "drag": error = words.Length > 4 ? Swipe(int.Parse(words[1]), int.Parse(words[2]), F(3), F(4)) : Host.Drag(words[1], F(2), F(3)); break;
                    case "tap": error = Tap(int.Parse(words[1]), int.Parse(words[2])); break;
                    case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
                    case "resize": Host.Resize(int.Parse(words[1]), int.Parse(words[2])); break;
                    // "type Name field hello" first calls Type("Name", "field hello") and, if that
                    // fails, TypeGUI("Name field", "hello"), with the last word as the text.
                    case "type": error = Host.Type(words[1], words.Length > 2 ? Rest(2) : string.Empty); if (error != null && words.Length > 2 && Host.TypeGUI(string.Join(" ", words, 1, words.Length - 2), words[words.Length - 1]) == null) error = null; break;
                    case "option": Console.Out.WriteLine(SRDebug.Option(words[1], words.Length > 2 ? Rest(2) : null)); break;
                    case "screen": ScreenPrinter.Print(Console.Out); break;
                    default: error = "unknown command " + words[0]; break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                error = "bad command: " + e.Message;
            }
            if (error != null) Console.Out.WriteLine("! " + error);
            // Every command that reaches this point advances one frame, failed or not; quit and
            // wait return earlier without it.
            Host.Frame();
            return !Host.QuitRequested;
        }

        /// <summary>A tap on the board cell at row, col: at the cell's place on the screen, through the gesture recognizers.</summary>
        static string Tap(int row, int col)
        {
            var error = CellPoint(row, col, out var point);
            if (error != null) return error;
            // The same point goes to the gesture recognizers and to Host.ClickGUIAt.
            FingerGestures.SimulateTap(point);
            Host.ClickGUIAt(point);
            return null;
        }

        /// <summary>A finger drag on the board from the cell at row, col by dx, dy screen pixels, through the gesture recognizers.</summary>
        static string Swipe(int row, int col, float dx, float dy)
        {
            var error = CellPoint(row, col, out var point);
            if (error == null) FingerGestures.SimulateDrag(point, point + new Vector2(dx, dy));
            return error;
        }

        static string CellPoint(int row, int col, out Vector2 point)
        {
            point = Vector2.zero;
            var board = Pelmelio.Core.Match3BoardGameLogic.IsInstanceValid ? Pelmelio.Core.Match3BoardGameLogic.Instance.CurrentBoardData : null;
            if (board == null) return "no board on screen";
            // Row and column are zero-based and checked against the board's size; a null cell
            // counts as missing.
            if (row < 0 || col < 0 || row >= board.NumRows || col >= board.NumColumns || board[row, col] == null) return $"no cell {row} {col}";
            // The cell's world position is turned into screen pixels through Camera.main.
            point = Camera.main.WorldToScreenPoint(board[row, col].transform.position);
            return null;
        }
    }
}
