namespace TBSACalc.TouchAction
{
	// Actions supported by the touch lib.
	public enum TouchActionType
	{
		/// <summary>
		/// Numeric values are fixed explicitly so code that converts to and from int keeps working.
		/// </summary>
		Entered = 0,
		Pressed = 1,
		Moved = 2,
		Released = 3,
		Exited = 4,
		Cancelled = 5
	}

	public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
