// Stand-in for the game's two HTTP servers (bury-point collection and log report), not the real
// ones: listens on a loopback port, prints each request with its form fields and answers 200. The
// log-report switch request (?method=protocols.Report) is answered from logswitch.json.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class StubServer
{
    readonly HttpListener listener = new HttpListener();
    readonly string switchFile;

    /// <summary>
    /// Raised for each request with its path and query, and its form fields.
    /// </summary>
    public event Action<string, NameValueCollection> Received;

    public StubServer(int port, string switchFile)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        this.switchFile = switchFile;
    }

    public void Start()
    {
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop()
    {
        listener.Close();
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            HttpListenerRequest request = context.Request;
            string body = new StreamReader(request.InputStream).ReadToEnd();
            NameValueCollection form = HttpUtility.ParseQueryString(body);
            StringBuilder line = new StringBuilder(request.HttpMethod + " " + request.Url.PathAndQuery);
            foreach (string key in form.AllKeys)
                line.Append("\n  " + key + "=" + form[key]);
            Console.WriteLine(line);

            string reply = request.QueryString["method"] == "protocols.Report" ? File.ReadAllText(switchFile) : "ok";
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = 200;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            Received?.Invoke(request.Url.PathAndQuery, form);
        }
    }

    /// <summary>
    /// StubServer PORT [SWITCH_FILE]: serves on 127.0.0.1:PORT until stopped.
    /// </summary>
    public static void Main(string[] args)
    {
        string switchFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "logswitch.json");
        new StubServer(int.Parse(args[0]), switchFile).Start();
        Console.WriteLine("stub server on 127.0.0.1:" + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }
}
