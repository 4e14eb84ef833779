using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Rendania.Tests
{
    /// <summary>A start of host/ on a data folder, with the player's lines typed to it, as the README runs it.</summary>
    public static class HostRun
    {
        public static (int code, string output) Start(string folder, params IEnumerable<string> lines)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Rendania.Host.dll"));
            info.ArgumentList.Add(folder);
            using var process = Process.Start(info);
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEndAsync();
            foreach (var line in lines) process.StandardInput.WriteLine(line);
            process.StandardInput.Close();
            process.WaitForExit();
            return (process.ExitCode, output.Result + error.Result);
        }
    }
}
