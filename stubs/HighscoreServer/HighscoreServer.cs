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
			foreach(string _line in File.ReadAllLines(file)) {
				string[] _f = _line.Split('\t');
				if(_f.Length == 4) entries.Add(new Entry { section = _f[0], id = _f[1], name = _f[2], points = int.Parse(_f[3]) });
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
			HttpListenerContext _context;
			try { _context = listener.GetContext(); } catch(Exception) { return; }
			byte[] _body = Encoding.UTF8.GetBytes(Answer(_context.Request));
			if(_body.Length == 0) _context.Response.StatusCode = 400;
			_context.Response.OutputStream.Write(_body, 0, _body.Length);
			_context.Response.Close();
		}
	}

	private string Answer(HttpListenerRequest _request) {
		string _section = _request.QueryString["section"], _id = _request.QueryString["id"];
		if(_section == null || _id == null) return "";
		Entry _own = entries.Find(e => e.section == _section && e.id == _id);
		if(_request.Url.AbsolutePath.EndsWith("/sethighscore.php")) {
			int _points;
			if(_request.QueryString["name"] == null || !int.TryParse(_request.QueryString["points"], out _points)) return "";
			string _name = string.Join(" ", _request.QueryString["name"].Split('\t', '\r', '\n'));
			if(_own == null) entries.Add(_own = new Entry { section = _section, id = _id, points = _points });
			_own.name = _name;
			_own.points = Math.Max(_own.points, _points);
			File.WriteAllLines(file, entries.Select(e => e.section + "\t" + e.id + "\t" + e.name + "\t" + e.points));
			return "OK";
		}
		if(!_request.Url.AbsolutePath.EndsWith("/gethighscore.php")) return "";
		IEnumerable<string> _lines = entries.Where(e => e.section == _section).OrderByDescending(e => e.points).Take(100).Select(e => e.name + "\r" + e.points);
		return string.Join("\n", _lines.Append(_own == null ? "\r0" : _own.name + "\r" + _own.points));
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
