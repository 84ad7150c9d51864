/*
 * Stores the finger data, then tells listeners about a long press, first through the C# event and
 * then through the message.
 */
using UnityEngine;

[AddComponentMenu("FingerGestures/Toolbox/LongPress")]
public class TBLongPress : TBComponent
{
	public Message message = new Message( "OnLongPress" );

	public event EventHandler<TBLongPress> OnLongPress;

	public bool RaiseLongPress( int fingerIndex, Vector2 fingerPos )
	{
		FingerIndex = fingerIndex;
		FingerPos = fingerPos;

		if( OnLongPress != null )
			OnLongPress( this );

		Send( message );
	
		return true;
	}
}
