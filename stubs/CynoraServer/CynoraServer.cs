// Stand-in for the game's server (Cynora): an HttpListener on 127.0.0.1 that answers a POST of a
// JSON object with 200 and any other POST with 400, answers any GET with 200 and a Date header
// (the game's time source), and logs every request as one line on standard output.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public sealed class CynoraServer : IDisposable
{
    private readonly HttpListener listener;
    private readonly Task loop;

    private CynoraServer(HttpListener listener, int port)
    {
        this.listener = listener;
        this.Url = "http://127.0.0.1:" + port;
        this.loop = Task.Run(this.Serve);
    }

    /// <summary>
    /// Like "http://127.0.0.1:PORT", without a trailing slash.
    /// </summary>
    public string Url { get; private set; }

    /// <summary>
    /// Starts listening on the port; 0 picks a free loopback port.
    /// </summary>
    public static CynoraServer Start(int port)
    {
        for (int attempt = 0; ; attempt++)
        {
            int chosen = port != 0 ? port : FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + chosen + "/");
            try
            {
                listener.Start();
                return new CynoraServer(listener, chosen);
            }
            catch (HttpListenerException) when (port == 0 && attempt < 5)
            {
                // Another program took the free port in between: pick again.
                listener.Close();
            }
        }
    }

    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Dispose()
    {
        if (!this.listener.IsListening)
        {
            return;
        }
        this.listener.Stop();
        this.listener.Close();
        try
        {
            this.loop.Wait(TimeSpan.FromSeconds(5));
        }
        catch (AggregateException)
        {
        }
    }

    private async Task Serve()
    {
        while (this.listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await this.listener.GetContextAsync();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // Stopped.
                return;
            }
            _ = Task.Run(() => Handle(context));
        }
    }

    private static void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        try
        {
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            string line = "server: " + request.HttpMethod + " " + request.Url.PathAndQuery;
            if (body.Length > 0)
            {
                line += " " + body.Replace("\r", "").Replace("\n", " ");
            }
            Console.Out.WriteLine(line);

            int status;
            string answer;
            if (request.HttpMethod == "GET")
            {
                status = 200;
                answer = "{\"status\":\"ok\"}";
            }
            else if (request.HttpMethod == "POST" && IsJsonObject(body))
            {
                status = 200;
                answer = "{\"status\":\"ok\"}";
            }
            else
            {
                status = 400;
                answer = "{\"status\":\"error\",\"message\":\"expected a POST of a JSON object\"}";
            }

            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.Headers["Date"] = DateTime.UtcNow.ToString("ddd, dd MMM yyyy HH:mm:ss 'GMT'", System.Globalization.CultureInfo.InvariantCulture);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
        catch (Exception)
        {
            // The client went away or the server stopped.
            response.Abort();
        }
    }

    private static bool IsJsonObject(string body)
    {
        try
        {
            using (JsonDocument document = JsonDocument.Parse(body))
            {
                return document.RootElement.ValueKind == JsonValueKind.Object;
            }
        }
        catch (JsonException)
        {
            return false;
        }
    }

    /// <summary>
    /// --port N (default 0: a free port). Prints the URL and serves until standard input closes
    /// or Ctrl+C.
    /// </summary>
    static void Main(string[] args)
    {
        int port = 0;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length)
            {
                port = int.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        using (CynoraServer server = Start(port))
        {
            Console.Out.WriteLine(server.Url);

            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            Thread stdin = new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                stop.Set();
            });
            stdin.IsBackground = true;
            stdin.Start();

            stop.Wait();
        }
    }
}
