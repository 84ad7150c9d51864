/*
 * Stores the finger data, then tells listeners about a tap, first through the event and then
 * through the message. RaiseTap itself does not read tapMode.
 */
using UnityEngine;

[AddComponentMenu("FingerGestures/Toolbox/Tap")]
public class TBTap : TBComponent
{
	public enum TapMode
	{
		SingleTap,
		DoubleTap,
	}

	public TapMode tapMode;
	public Message message = new Message( "OnTap" );

	public event EventHandler<TBTap> OnTap;

	public bool RaiseTap( int fingerIndex, Vector2 fingerPos )
	{
		FingerIndex = fingerIndex;
		FingerPos = fingerPos;

		if( OnTap != null )
			OnTap( this );

		Send( message );
	
		return true;
	}
}
