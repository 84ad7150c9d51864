using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayTests
{
	static Pumpkin Play()
	{
		Driver.ToMenu();
		Driver.Click("styleButtonPlay");
		Driver.Click("styleButtonPlay");
		Assert.True(Until(() => Game.GetState() == Game.State.play));
		return Game.GetPumpkin();
	}

	static bool Until(Func<bool> _condition, int _frames = 600)
	{
		for(int i = 0; i < _frames && !_condition(); i++) {
			Driver.Run("frames 1");
		}
		return _condition();
	}

	static void Put(float _x, float _y)
	{
		GameObject spot = new GameObject("spot");
		spot.transform.position = new Vector3(_x, _y, 0.0f);
		Game.GetPumpkin().SetStartPosition(spot.transform);
	}

	static int Count(string _text)
	{
		return Regex.Matches(Driver.log.ToString(), Regex.Escape(_text)).Count;
	}

	[Fact]
	public void Explore()
	{
		Pumpkin pumpkin = Play();
		Console.WriteLine(Driver.Run("find AtmoPlayer", "status"));
		Put(19.0f, 2.0f);
		for(int i = 0; i < 40; i++) {
			Console.WriteLine(Driver.Run("frames 5", "status", "find AtmoPlayer", "find MainCamera"));
			if(i == 20) { Put(5.5f, 2.0f); }
		}
		Console.WriteLine(Driver.log.ToString());
	}
}
