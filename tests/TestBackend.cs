using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Runs the REST server stand-in (stubs/Backend) on a free port of this machine, with its seeded data
/// fresh, for one test; RequestHandler is pointed at it through its urlPrefix setting.
/// </summary>
public sealed class TestBackend : IDisposable
{
    readonly Process process;

    public string Url { get; }

    public TestBackend()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = "http://127.0.0.1:" + port;
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs", "Backend"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        string dll = Path.Combine(dir, "stubs", "Backend", "bin", "Debug", "net10.0", "Backend.dll");
        var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + port)
        {
            WorkingDirectory = Path.GetDirectoryName(dll),
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { };
        process.ErrorDataReceived += (s, e) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        for (int i = 0; i < 200; i++)
        {
            try
            {
                using (var client = new TcpClient()) { client.Connect(IPAddress.Loopback, port); return; }
            }
            catch (SocketException) { Thread.Sleep(50); }
        }
        throw new InvalidOperationException("The backend stand-in did not start on port " + port);
    }

    /// <summary>Points the game's RequestHandler at this server (after its Start picked the editor's default).</summary>
    public void Use()
    {
        RequestHandler.Instance.urlPrefix = Url;
    }

    public void Dispose()
    {
        try { process.Kill(true); } catch (InvalidOperationException) { }
        process.Dispose();
    }
}
