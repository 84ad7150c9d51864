// Stand-in of the DyeCam tracking camera plug-in: a tracked marker.
public class DyeCamMarker
{
	public int id { get; private set; }
	public float size { get; private set; }

	public DyeCamMarker(int _a, float _b) {
		id = _a;
		size = _b;
	}
}
