// Runs the start as a player would: play.exe MODE DATA_DIR under Mono, with typed commands on its input.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "play.exe");

    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "cwplay-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Run(string mode, string commands, string dataDir = null)
    {
        var info = new ProcessStartInfo("mono", $"\"{Exe}\" {mode} \"{dataDir ?? NewDataDir()}\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
        };
        using (var p = Process.Start(info))
        {
            // Both streams are drained asynchronously before any input is written, so a child that
            // fills an output pipe cannot stall while the commands are still being sent.
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            // Carriage returns are stripped so each command reaches the program ending in a plain
            // "\n".
            byte[] input = System.Text.Encoding.UTF8.GetBytes(commands.Replace("\r", ""));
            p.StandardInput.BaseStream.Write(input, 0, input.Length);
            // Closing the input gives the program end of file after the last command.
            p.StandardInput.Close();
            // After 120 seconds the process is killed and its output so far becomes the exception
            // message.
            if (!p.WaitForExit(120000)) { p.Kill(); throw new TimeoutException(output.Result); }
            // Error output comes after all standard output, not interleaved with it.
            return output.Result + err.Result;
        }
    }
}
