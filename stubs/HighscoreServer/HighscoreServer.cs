// Stand-in of the game's highscore web server (gethighscore.php, sethighscore.php).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class HighscoreServer
{
	private class Entry { public string section, id, name; public int points; }

	private HttpListener listener = new HttpListener();
	private string file;
	private List<Entry> entries = new List<Entry>();

	public HighscoreServer(int _port, string _file) {
		file = _file;
		listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
	}

	public void Start() {
		if(File.Exists(file)) {
			foreach(string line in File.ReadAllLines(file)) {
				string[] f = line.Split('\t');
				if(f.Length == 4) entries.Add(new Entry { section = f[0], id = f[1], name = f[2], points = int.Parse(f[3]) });
			}
		}
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop() {
		listener.Close();
	}

	private void Serve() {
		while(true) {
			HttpListenerContext context;
			try { context = listener.GetContext(); } catch(Exception) { return; }
			byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request));
			if(body.Length == 0) context.Response.StatusCode = 400;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	private string Answer(HttpListenerRequest _request) {
		string section = _request.QueryString["section"], id = _request.QueryString["id"];
		if(section == null || id == null) return "";
		Entry own = entries.Find(e => e.section == section && e.id == id);
		if(_request.Url.AbsolutePath.EndsWith("/sethighscore.php")) {
			int points;
			if(_request.QueryString["name"] == null || !int.TryParse(_request.QueryString["points"], out points)) return "";
			string name = string.Join(" ", _request.QueryString["name"].Split('\t', '\r', '\n'));
			if(own == null) entries.Add(own = new Entry { section = section, id = id, points = int.MinValue });
			if(points > own.points) {
				own.name = name;
				own.points = points;
			}
			File.WriteAllLines(file, entries.Select(e => e.section + "\t" + e.id + "\t" + e.name + "\t" + e.points));
			return "OK";
		}
		if(!_request.Url.AbsolutePath.EndsWith("/gethighscore.php")) return "";
		IEnumerable<string> lines = entries.Where(e => e.section == section).OrderByDescending(e => e.points).Take(100).Select(e => e.name + "\r" + e.points);
		return string.Join("\n", lines.Append(own == null ? "\r0" : own.name + "\r" + own.points));
	}
}

static class Program
{
	static void Main(string[] _args) {
		new HighscoreServer(int.Parse(_args[0]), _args[1]).Start();
		Console.WriteLine("Highscore server on http://127.0.0.1:" + _args[0] + "/, scores in " + _args[1]);
		Thread.Sleep(Timeout.Infinite);
	}
}
