// Stand-in for the game's file server: an HTTP endpoint on 127.0.0.1 (a free port) that keeps each uploaded file and answers with StatusCode.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class FileServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    /// <summary>Uploaded files by the file name of their multipart part.</summary>
    public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
    public int StatusCode = 200;
    public string Url { get; }

    public FileServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}/upload/";
        listener.Prefixes.Add(Url);
        listener.Start();
        listener.BeginGetContext(OnRequest, null);
    }

    void OnRequest(IAsyncResult result)
    {
        HttpListenerContext context;
        try { context = listener.EndGetContext(result); listener.BeginGetContext(OnRequest, null); }
        catch (Exception) { return; }
        var body = new MemoryStream();
        context.Request.InputStream.CopyTo(body);
        string reply = "ok";
        if (StatusCode == 200)
        {
            var boundary = context.Request.ContentType?.Split("boundary=").ElementAtOrDefault(1)?.Trim('"');
            var (name, data) = boundary == null ? ("", body.ToArray()) : ReadFilePart(body.ToArray(), boundary);
            Files[name] = data;
            reply = $"stored {name} ({data.Length} bytes)";
        }
        else reply = "upload refused";
        context.Response.StatusCode = StatusCode;
        var bytes = Encoding.UTF8.GetBytes(reply);
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    /// <summary>The first multipart part that carries a filename: its name and its bytes.</summary>
    static (string, byte[]) ReadFilePart(byte[] body, string boundary)
    {
        var latin = Encoding.Latin1.GetString(body);
        foreach (var part in latin.Split("--" + boundary).Skip(1))
        {
            int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (headerEnd < 0) continue;
            var headers = part.Substring(0, headerEnd);
            int at = headers.IndexOf("filename=", StringComparison.Ordinal);
            if (at < 0) continue;
            var name = headers.Substring(at + 9).Split(';', '\r')[0].Trim('"');
            var content = part.Substring(headerEnd + 4);
            if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
            return (name, Encoding.Latin1.GetBytes(content));
        }
        return ("", new byte[0]);
    }

    public void Dispose() => listener.Close();
}
