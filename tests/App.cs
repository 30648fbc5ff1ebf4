using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

// Runs the built example (the start) as its own process, with its own data folder, feeding it
// commands one a line; the scripts keep static state, so each run is a new process.
static class App
{
    public static string Run(string commands, string args = "", string dataPath = null)
    {
        dataPath = dataPath ?? NewDataPath();
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "example.dll") + "\" " + args)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        start.Environment["PERSISTENT_DATA_PATH"] = dataPath;
        using (Process process = Process.Start(start))
        {
            var output = process.StandardOutput.ReadToEndAsync();
            process.StandardInput.Write(commands.Replace(";", "\n") + "\n");
            process.StandardInput.Close();
            process.WaitForExit(120000);
            return output.Result;
        }
    }

    public static string NewDataPath()
    {
        return Path.Combine(Path.GetTempPath(), "arcards-test-" + Guid.NewGuid().ToString("N"));
    }

    // The output of the n-th `look` (0 first).
    public static string Look(string output, int n)
    {
        return output.Split("== look at")[n + 1].Split("\n> ")[0];
    }

    public static string Line(string look, string start)
    {
        return look.Split('\n').FirstOrDefault(l => l.TrimStart().StartsWith(start)) ?? "";
    }
}
