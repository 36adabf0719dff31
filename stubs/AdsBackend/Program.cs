// Stands in for the game's ad server. PelneVia's four form posts get the file
// FOLDER/<last path segment>.json, any other GET (image downloads) the file at the URL's path under
// FOLDER. The game reaches it as its HTTP proxy, so requests arrive in proxy form
// ("POST http://host/path HTTP/1.1"): http_proxy=http://127.0.0.1:PORT.
// Usage: dotnet run --project stubs/AdsBackend -- FOLDER [PORT]   (PORT defaults to 8085)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class Program
{
	static readonly string[] requests = { "get_android_ad", "get_more_app", "get_vote_url", "get_free_coins" };
	static string folder;

	public static void Main(string[] args)
	{
		if (args.Length < 1)
		{
			Console.Error.WriteLine("usage: AdsBackend FOLDER [PORT]");
			Environment.Exit(2);
		}
		folder = Path.GetFullPath(args[0]);
		int port = args.Length > 1 ? int.Parse(args[1]) : 8085;
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("AdsBackend: serving " + folder + " on 127.0.0.1:" + port + " (http_proxy=http://127.0.0.1:" + port + ")");
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			Task.Run(() => Serve(client));
		}
	}

	/// <summary>One request a connection: request line, headers, Content-Length body, then the answer.</summary>
	static void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			string[] parts = ReadLine(stream).Split(' ');
			if (parts.Length < 3)
				return;
			int length = 0;
			string header;
			while ((header = ReadLine(stream)).Length > 0)
				if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
					length = int.Parse(header.Substring(15).Trim());
			byte[] body = new byte[length];
			stream.ReadExactly(body);

			// Proxy form carries the whole URL; a direct request only the path.
			string path = new Uri(parts[1].StartsWith("/") ? "http://localhost" + parts[1] : parts[1]).AbsolutePath;
			string segment = path.Substring(path.LastIndexOf('/') + 1);
			string file = Array.IndexOf(requests, segment) >= 0 ? Path.Combine(folder, segment + ".json")
				: parts[0] == "GET" ? Path.Combine(folder, Uri.UnescapeDataString(path.TrimStart('/'))) : null;
			bool found = file != null && File.Exists(file);
			byte[] content = found ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes("not found");
			string type = !found ? "text/plain" : file.EndsWith(".json") ? "application/json"
				: file.EndsWith(".png") ? "image/png" : "application/octet-stream";
			Console.WriteLine(parts[0] + " " + parts[1] + (length > 0 ? " [" + Encoding.UTF8.GetString(body) + "]" : "")
				+ " -> " + (found ? "200 " + Path.GetRelativePath(folder, file) : "404"));

			string head = "HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Type: " + type
				+ "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
			stream.Write(Encoding.ASCII.GetBytes(head));
			stream.Write(content);
		}
	}

	static string ReadLine(Stream stream)
	{
		StringBuilder line = new StringBuilder();
		int b;
		while ((b = stream.ReadByte()) >= 0 && b != '\n')
			if (b != '\r')
				line.Append((char)b);
		return line.ToString();
	}
}
