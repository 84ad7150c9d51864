/*
 * Tests the online highscore flow end to end. Each test gets a free loopback port and points the
 * game's highscore URLs at it. It then steps the game frame by frame through Driver while a
 * HighscoreServer, or a hand-built HttpListener, answers. Scores fills the temp file that Serve
 * hands to the server, and Dispose stops the server and deletes that file. Rows are told apart by
 * comparing the rect.y of GUI controls, so two texts with the same y sit on the same line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class HighscoreTests : IDisposable
{
	static readonly HttpClient http = new HttpClient();
	readonly int port;
	readonly string file = Path.GetTempFileName();
	HighscoreServer server;

	public HighscoreTests()
	{
		// Binding port 0 lets the system pick a free port, and stopping the probe at once leaves
		// that port for Serve to bind later.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
	}

	public void Dispose()
	{
		server?.Stop();
		File.Delete(file);
	}

	string Url => "http://127.0.0.1:" + port + "/";

	void Serve()
	{
		// Stops any earlier server first so that calling Serve twice never leaves two listeners on
		// one port.
		server?.Stop();
		server = new HighscoreServer(port, file);
		server.Start();
	}

	HttpResponseMessage Send(string _query)
	{
		return http.Send(new HttpRequestMessage(HttpMethod.Get, Url + _query));
	}

	string Get(string _query)
	{
		return new StreamReader(Send(_query).Content.ReadAsStream()).ReadToEnd();
	}

	void Menu()
	{
		Driver.ToMenu();
		// The URLs are set before Play is pressed, so every request the menu makes goes to this
		// test's port.
		Game.urlGetHighscore = Url + "gethighscore.php";
		Game.urlSetHighscore = Url + "sethighscore.php";
		Driver.Click("styleButtonPlay");
		Assert.Equal(Game.State.mainMenu, Game.GetState());
	}

	static void Scores(string _file, int _count, int _step, params string[] _extra)
	{
		// Example: _count 3 and _step 100 give rows for P1, P2 and P3 with points 100, 200 and
		// 300. _extra rows are appended after them unchanged.
		IEnumerable<string> lines = Enumerable.Range(1, _count).Select(i => "0\tp" + i + "\tP" + i + "\t" + i * _step);
		File.WriteAllLines(_file, lines.Concat(_extra));
	}

	static bool Until(Func<bool> _condition, int _frames = 900)
	{
		// The condition is checked before each frame, for at most _frames frames. The final check
		// is returned so the caller can assert it.
		for(int i = 0; i < _frames && !_condition(); i++) {
			Driver.Run("frames 1");
		}
		return _condition();
	}

	static float Y(string _text)
	{
		return Driver.Control(_text).rect.y;
	}

	[Fact]
	public void OnlineListRetriesUntilServerAnswersHighlightsOwnRowAndScrolls()
	{
		Menu();
		string connecting = LocaManager.GetString("CONNECT_TO_SERVER");
		HashSet<string> seen = new HashSet<string>();
		// No server is running yet, so requests keep failing. Over 250 frames the connecting label
		// must cycle through exactly the four dot variants.
		for(int i = 0; i < 250; i++) {
			Driver.Run("frames 1");
			seen.Add(Host.gui.Find(r => r.text.StartsWith(connecting)).text);
		}
		Assert.Equal(new[] { "", ".", "..", "..." }.Select(s => connecting + s).OrderBy(s => s), seen.OrderBy(s => s));
		// A split length above 3 means the URL was logged at least three times, so the request was
		// retried.
		Assert.True(Driver.log.ToString().Split("Highscore url: " + Url).Length > 3);

		// The 30 rows score 100 to 3000, so 1550 ranks just below P16's 1600, at rank 16. The row
		// starting with 1 must not appear in this list.
		Scores(file, 30, 100, "0\t" + Game.GetGUID() + "\tMe\t1550", "1\tx\tOther\t9999");
		Serve();
		Driver.Run("frames 2");
		Assert.Null(Host.gui.Find(r => r.text.StartsWith(connecting)));
		Assert.Null(Driver.Control("Other"));
		Assert.Equal("16.", Host.gui.Find(r => r.text.EndsWith(".") && r.rect.y == Y("Me")).text);
		Assert.Equal(Y("Me"), Y("styleHighscoreHighlight"));
		Assert.Null(Driver.Control("P30"));

		float before = Y("P20");
		// This drags the list down by 100 pixels over three frames, then gives it 60 frames to
		// settle.
		Driver.Run("touch 1 down 500 300", "frames 1", "touch 1 move 500 250", "frames 1", "touch 1 move 500 200", "frames 1", "touch 1 up 500 200", "frames 60");
		Assert.True(Y("P20") > before);
		Assert.Equal(Y("1."), Y("P30"));
		// P20 is rank 11 and the own row is rank 16, so the highlight lies five row heights (P20
		// minus P21) below P20.
		Assert.Equal(Y("P20") + (Y("P20") - Y("P21")) * 5, Y("styleHighscoreHighlight"));
	}

	[Fact]
	public void OwnEntryOutsideTheListIsShownAfterIt()
	{
		Menu();
		// With 100 rows scoring 100 to 10000, 50 ranks 101st. It must appear after the separator
		// rather than with a "101." label.
		Scores(file, 100, 100, "0\t" + Game.GetGUID() + "\tMe\t50");
		Serve();
		Driver.Run("frames 2");
		Assert.Equal(Y("Me"), Y("-----"));
		Assert.Equal(Y("Me"), Y("styleHighscoreHighlight"));
		Assert.True(Y("Me") > Y("100."));
		Assert.Null(Driver.Control("101."));
	}

	[Fact]
	public void OwnLineWithoutPointsStillShowsTheList()
	{
		Menu();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(Url);
		listener.Start();
		Task.Run(() => {
			try {
				while(listener.IsListening) {
					HttpListenerContext context = listener.GetContext();
					// Entries are name\rpoints joined by \n, and the final line is the player's
					// own entry, here without points.
					context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("Ann\r300\nMe\r"));
					context.Response.Close();
				}
			} catch(Exception) {
			}
		});
		Assert.True(Until(() => Driver.Control("Ann") != null, 100));
		Assert.Null(Driver.Control("styleHighscoreHighlight"));
		listener.Stop();
	}

	void ReachGoal()
	{
		Serve();
		Menu();
		Driver.Click("styleButtonPlay");
		// ReachGoal needs the server up before the menu. Holding RightArrow moves play on until
		// the section statistics screen.
		Assert.True(Until(() => Game.GetState() == Game.State.play));
		Driver.Run("key RightArrow down");
		Assert.True(Until(() => Game.GetState() == Game.State.sectionStatistics));
		Driver.Run("key RightArrow up", "frames 1");
	}

	[Fact]
	public void GoalShowsStatisticsAndSubmitsNamedScore()
	{
		ReachGoal();
		string[] ids = { "STAT_COMPLETE", "STAT_NODEATH", "STAT_DIAMONDS", "STAT_TIME", "STAT_ITEMS", "STAT_TOTAL" };
		// Each value is read from the text after ": " on the label whose prefix is that
		// statistic's localized name.
		int[] points = ids.Select(id => int.Parse(Host.gui.Find(r => r.kind == "label" && r.text.StartsWith(LocaManager.GetString(id) + ": ")).text.Split(": ")[1])).ToArray();
		Assert.Equal(points.Take(5).Sum(), points[5]);
		Assert.True(points[5] > 0);

		string submit = LocaManager.GetString("BTN_SUBMIT");
		// With no name typed yet, submitting must leave the statistics screen open.
		Driver.Click(submit);
		Driver.Run("frames 30");
		Assert.Equal(Game.State.sectionStatistics, Game.GetState());

		Driver.Run("type Zed Bee", "frames 1");
		Driver.Click(submit);
		Assert.True(Until(() => Game.GetState() == Game.State.mainMenu && Driver.Control("Zed Bee") != null));
		Assert.Equal(Y("1."), Y("Zed Bee"));
		Assert.Equal(Y("1."), Y(points[5].ToString()));
		Assert.Equal(Y("Zed Bee"), Y("styleHighscoreHighlight"));
		HighscoreEntry offline = Assert.Single(Game.GetSectionHighscore(0));
		Assert.Equal("Zed Bee", offline.name);
		Assert.Equal(points[5], offline.points);
		Assert.Equal("Zed Bee", Game.GetLastUsedName());
		// The offline table shows the same top row but no highlight.
		Driver.Click("styleBtnGoOffline");
		Assert.Equal(Y("1."), Y("Zed Bee"));
		Assert.Null(Driver.Control("styleHighscoreHighlight"));
		Assert.EndsWith("Zed Bee\r" + points[5], Get("gethighscore.php?section=0&id=" + Game.GetGUID()));
	}

	[Fact]
	public void EscapeSkipsWithoutRecording()
	{
		ReachGoal();
		// Escape skips submission: the game does not quit and no offline score is kept, yet the
		// section counts as finished. The server's own line stays "\r0".
		Driver.Run("key Escape down", "frames 1", "key Escape up");
		Assert.True(Until(() => Game.GetState() == Game.State.mainMenu && Driver.Control("styleButtonPlay") != null));
		Assert.False(Host.quit);
		Assert.Empty(Game.GetSectionHighscore(0));
		Assert.True(Game.IsSectionFinished(0));
		Assert.Equal("\r0", Get("gethighscore.php?section=0&id=" + Game.GetGUID()));
	}
}
