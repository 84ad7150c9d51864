/*
 * Holds each section's saved progress and a save's player settings in plain public fields, with a
 * reset for one section's progress.
 */
using System.Collections.Generic;

public class SectionState
{
  public bool available;
  public bool finished;
  public int lastLevel = -1;
  public string lastStartPoint = string.Empty;
  public int diamonds;
  public int keys;
  public int numDeath;
  public double playTime;
  public List<string> items = new();
  public List<string> triggers = new();
  public List<HighscoreEntry> highscore = new();

  /// <summary>
  /// Keeps available, finished and highscore, and resets the rest; the lists are replaced rather
  /// than emptied, so anything holding the old lists keeps their contents.
  /// </summary>
  public void Clear()
  {
    lastLevel = -1;
    lastStartPoint = string.Empty;
    diamonds = 0;
    keys = 0;
    numDeath = 0;
    playTime = 0;
    items = new();
    triggers = new();
  }
}

public class SavegameInfo
{
  public string guid;
  public string lastPlayerName;
  public int steering;
  public int steeringLeft;
  public SectionState[] sections;
}
