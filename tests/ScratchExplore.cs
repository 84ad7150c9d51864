using System.Text;
using UnityEngine;
using Xunit;
public class ScratchExplore
{
	[Fact]
	public void Walk()
	{
		Driver.ToMenu(); Game.StartSection(1, true); Driver.Run("frames 150");
		string[] marks = { "flame", "spikes", "spiketrap", "trapspikes", "ironmaiden", "guillotine", "pendulum", "knight", "hangman", "skeleton", "spider", "ghost", "flyer", "spawner", "bouncer", "ferry", "rotatingferry", "goal" };
		foreach(string m in marks) {
			Game.GetPumpkin().SetStartPosition(Game.GetLevelData().GetChild("at_" + m).transform);
			Driver.Run("key RightArrow down", "frames 40", "key RightArrow up", "frames 400");
		}
		System.IO.File.WriteAllText("/tmp/h/walk.txt", Driver.log.ToString());
	}
}
