using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Game.Tests
{
    /// <summary>
    /// Runs the built game as a player would: the start's command line, commands on standard input,
    /// and what it prints. Each run has its own data folder unless one is given.
    /// </summary>
    public static class GameRun
    {
        static readonly string GameDll = Path.Combine(AppContext.BaseDirectory, "Assembly-CSharp.dll");

        public static string NewDataFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Play(string commands, string data = null, params string[] options) =>
            PlayWithLocale("en_US.UTF-8", commands, data, options);

        /// <summary>A run on a device whose language is the locale's (such as es_ES.UTF-8).</summary>
        public static string PlayWithLocale(string locale, string commands, string data = null, params string[] options)
        {
            using var process = Start(locale, data ?? NewDataFolder(), options);
            var stderr = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(commands.Replace(";", "\n") + "\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(120000)) { process.Kill(); throw new TimeoutException(output); }
            return output + stderr.Result;
        }

        /// <summary>The game started on the data folder, with its input, output and errors to be read.</summary>
        public static Process Start(string locale, string data, params string[] options)
        {
            var psi = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            psi.Environment["LC_ALL"] = locale;
            psi.ArgumentList.Add("exec");
            psi.ArgumentList.Add(GameDll);
            psi.ArgumentList.Add("--data");
            psi.ArgumentList.Add(data);
            foreach (var o in options) psi.ArgumentList.Add(o);
            return Process.Start(psi);
        }

        /// <summary>The lines that a `screen` command printed last, from "scene:" on.</summary>
        public static string LastScreen(string output)
        {
            int i = output.LastIndexOf("scene: ", StringComparison.Ordinal);
            return i < 0 ? string.Empty : output.Substring(i);
        }

        public static int Count(string output, string text) =>
            output.Split('\n').Count(l => l.Contains(text));
    }
}
