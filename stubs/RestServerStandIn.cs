// Stand-in for the platform's game server (REST API): an HTTP server on 127.0.0.1 (free port) that keeps every
// request (path and the form fields of its x-www-form-urlencoded body) and answers each path with the status and
// {"code": N, "data": ...} body set by Answer (default 200, code 0, data ""). Own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public sealed class RestServerStandIn : IDisposable
{
	/// <summary>One request the server got.</summary>
	public class Request
	{
		public string Path;
		public Dictionary<string, string> Form = new Dictionary<string, string>();
	}

	readonly HttpListener listener;
	readonly List<Request> requests = new List<Request>();
	readonly Dictionary<string, (int status, string body)> answers = new Dictionary<string, (int, string)>();

	/// <summary>"http://127.0.0.1:PORT/"</summary>
	public string Url { get; private set; }

	/// <summary>The requests so far, oldest first (a copy).</summary>
	public List<Request> Requests { get { lock (requests) return new List<Request>(requests); } }

	public RestServerStandIn()
	{
		for (int attempt = 0; ; attempt++)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			try
			{
				listener.Start();
				Url = "http://127.0.0.1:" + port + "/";
				break;
			}
			catch (HttpListenerException)
			{
				listener.Close();
				if (attempt == 9) throw;
			}
		}
		new Thread(Serve) { IsBackground = true }.Start();
	}

	/// <summary>Sets the answer for a path ("/addCredit" or "addCredit"). Data starting with { or [ goes in as
	/// raw JSON, anything else as a JSON string.</summary>
	public void Answer(string path, int status = 200, int code = 0, string data = "")
	{
		string trimmed = (data ?? "").TrimStart();
		string json = trimmed.StartsWith("{") || trimmed.StartsWith("[") ? data : JsonSerializer.Serialize(data ?? "");
		lock (answers) answers[path.StartsWith("/") ? path : "/" + path] = (status, "{\"code\": " + code + ", \"data\": " + json + "}");
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; } // stopped
			try { Handle(context); }
			catch (Exception) { } // the client went away
		}
	}

	void Handle(HttpListenerContext context)
	{
		HttpListenerRequest http = context.Request;
		Request request = new Request { Path = http.Url.AbsolutePath };
		if (http.HasEntityBody && (http.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
			using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8))
				ParseForm(reader.ReadToEnd(), request.Form);
		lock (requests) requests.Add(request);

		(int status, string body) answer;
		lock (answers)
			if (!answers.TryGetValue(request.Path, out answer)) answer = (200, "{\"code\": 0, \"data\": \"\"}");
		byte[] bytes = Encoding.UTF8.GetBytes(answer.body);
		context.Response.StatusCode = answer.status;
		context.Response.ContentType = "application/json";
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	static void ParseForm(string text, Dictionary<string, string> form)
	{
		foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
	}

	public void Dispose()
	{
		if (listener.IsListening) listener.Stop();
		listener.Close();
	}
}
