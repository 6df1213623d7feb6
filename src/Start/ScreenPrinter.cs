/*
 * Writes a text snapshot of the screen to the writer. It shows the scene name, screen size and
 * main camera position, popup names, visible texts with their paths, the board, GUI labels and
 * button names.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// What the player would see: the active scene, the open popups, every active text and the buttons
    /// on screen.
    /// </summary>
    public static class ScreenPrinter
    {
        public static void Print(TextWriter output)
        {
            // Rendering runs before any query, so every line below reads the state after it.
            Host.Render();
            output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            // With no main camera this part is empty. The cast to Vector2 drops the z of the
            // position.
            var camera = Camera.main != null ? ", camera at " + (Vector2)Camera.main.transform.position : string.Empty;
            output.WriteLine("screen: " + Screen.width + "x" + Screen.height + camera);
            var popups = Object.FindObjectsOfType<Popup>().Select(p => p.name);
            output.WriteLine("popups: " + string.Join(", ", popups));
            output.WriteLine("texts:");
            // Disabled or empty texts are skipped, and newlines become " / " so each text stays on
            // one line.
            foreach (var text in Object.FindObjectsOfType<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
            {
                output.WriteLine("  " + Host.PathOf(text.transform) + ": " + text.text.Replace("\n", " / "));
            }
            Scenes.PrintBoard(output);
            // Distinct keeps one entry per name, even when the same name comes from both
            // components or from several objects.
            var buttons = Object.FindObjectsOfType<UIButtonClick>().Select(b => b.name)
                .Concat(Object.FindObjectsOfType<PopupButton>().Select(b => b.name)).Distinct();
            // The gui line is written only when at least one label was drawn.
            if (Host.GUILabelsDrawn.Count > 0) output.WriteLine("gui: " + string.Join(" | ", Host.GUILabelsDrawn.Select(l => l.Trim().Replace("\n", " / "))));
            output.WriteLine("buttons: " + string.Join(", ", buttons));
        }
    }
}
