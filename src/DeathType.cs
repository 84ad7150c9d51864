/// <summary>
/// Causes of death; undef is listed first, so it is the enum's default value.
/// </summary>
public enum DeathType {
	undef,
	flame,
	enemy,
	weapon,
	spikes,
	ironmaiden
}
