using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

/// <summary>
/// The example program run as a player runs it, a device of its own (a new persistent data folder
/// pointed at this machine's server), driven by typed lines.
/// </summary>
sealed class Client : IDisposable
{
    readonly Process _process;
    readonly BlockingCollection<string> _lines = new BlockingCollection<string>();

    public Client(params string[] prefs)
    {
        Folder = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        File.WriteAllLines(Path.Combine(Folder, "PlayerPrefs.txt"),
            new[] { "IsOnLineMode\tint\t1", "GateServerIp_Dev\tstring\t127.0.0.1" }.Concat(prefs));
        var start = new ProcessStartInfo("dotnet", "exec Example.dll --data " + Folder)
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
            UseShellExecute = false,
        };
        _process = Process.Start(start);
        _process.OutputDataReceived += (s, e) =>
        {
            if (e.Data == null)
                _lines.CompleteAdding();
            else
                _lines.Add(e.Data);
        };
        _process.ErrorDataReceived += (s, e) =>
        {
            if (e.Data != null)
                _lines.Add(e.Data);
        };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
        Output = ReadToPrompt();
    }

    public string Folder { get; private set; }

    /// <summary>
    /// The signed-in player's uid, once the hall has shown it.
    /// </summary>
    public int Uid { get; set; }

    /// <summary>
    /// What the last command printed.
    /// </summary>
    public string Output { get; private set; }

    /// <summary>
    /// All it printed so far.
    /// </summary>
    public StringBuilder Log { get; } = new StringBuilder();

    string ReadToPrompt()
    {
        var sb = new StringBuilder();
        string line;
        while (_lines.TryTake(out line, TimeSpan.FromSeconds(90)) && line != ">")
            sb.AppendLine(line);
        Log.Append(sb);
        return sb.ToString();
    }

    public string Run(string command)
    {
        _process.StandardInput.WriteLine(command);
        Output = ReadToPrompt();
        return Output;
    }

    /// <summary>
    /// Runs the loop until `show` holds the text; tells whether it did in time.
    /// </summary>
    public bool WaitFor(string text, double seconds = 10)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (true)
        {
            var show = Run("show");
            if (show.Contains(text))
                return true;
            if (DateTime.Now > end)
                return false;
            Run("wait 0.1");
            Output = show + Output;
        }
    }

    public string Pref(string key)
    {
        var line = File.ReadAllLines(Path.Combine(Folder, "PlayerPrefs.txt")).FirstOrDefault(l => l.StartsWith(key + "\t"));
        return line == null ? null : line.Split('\t')[2];
    }

    public void Dispose()
    {
        try
        {
            _process.StandardInput.WriteLine("quit");
        }
        catch (IOException)
        {
        }
        if (!_process.WaitForExit(5000))
            _process.Kill();
        _process.Dispose();
    }
}
