// Stand-in for the game's server, which can't be had here: on this machine's loopback it answers
// the center's "?act=initParam" request with its own address as urlResource, and serves the files
// of its folder (Version.txt, Dll/DownLoad.bytes). It logs each request with its query.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public sealed class GameServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly string root;

	// address: scheme, host and port, such as http://127.0.0.1:8765; root: the folder served.
	public GameServer(string address, string root)
	{
		Address = address.TrimEnd('/');
		this.root = root;
		listener.Prefixes.Add(Address + "/");
		listener.Start();
		Task.Run(Serve);
	}

	public string Address { get; }

	// Each request's path and query, in order.
	public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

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
			Answer(context);
		}
	}

	void Answer(HttpListenerContext context)
	{
		string request = context.Request.Url.AbsolutePath + context.Request.Url.Query;
		Requests.Enqueue(request);
		Console.WriteLine("[server] GET " + request);
		byte[] body;
		if (context.Request.QueryString["act"] == "initParam")
		{
			string json = JsonSerializer.Serialize(new { param = new { retCode = 0, urlResource = Address } });
			body = Encoding.UTF8.GetBytes(json);
		}
		else
		{
			string file = Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
			body = File.Exists(file) ? File.ReadAllBytes(file) : null;
		}
		if (body == null)
			context.Response.StatusCode = 404;
		else
			context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	public void Dispose()
	{
		listener.Close();
	}

	// Arguments: the game's Config.txt, whose CenterUrl names the address, and the folder to serve
	// (by default www beside the program). Runs until it is stopped.
	static void Main(string[] args)
	{
		string config = File.ReadAllText(args[0]);
		string centerUrl = JsonDocument.Parse(config).RootElement.GetProperty("CenterUrl").GetString();
		string address = new Uri(centerUrl).GetLeftPart(UriPartial.Authority);
		string folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "www");
		using (new GameServer(address, folder))
		{
			Console.WriteLine("[server] listening on " + address + ", serving " + folder);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
