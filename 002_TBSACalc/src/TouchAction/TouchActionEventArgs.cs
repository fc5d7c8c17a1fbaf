using Xamarin.Forms;

namespace TBSACalc.TouchAction
{
	public class TouchActionEventArgs : System.EventArgs
	{
		public TouchActionEventArgs(long id, TouchActionType type, Point location)
		{
			Id = id;
			Type = type;
			Location = location;
		}

		public long Id { get; }

		public TouchActionType Type { get; }

		// In units of the element that carries the TouchEffect.
		public Point Location { get; }
	}
}
