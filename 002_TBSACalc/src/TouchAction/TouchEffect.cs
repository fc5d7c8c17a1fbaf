using Xamarin.Forms;

namespace TBSACalc.TouchAction
{
	// Each platform reports the touches on the element that carries this effect through OnTouchAction.
	public class TouchEffect : RoutingEffect
	{
		public event TouchActionEventHandler TouchAction;

		public TouchEffect() : base("TBSACalc.TouchEffect")
		{
		}

		public bool Capture { set; get; }

		public void OnTouchAction(Element element, TouchActionEventArgs args)
		{
			TouchAction?.Invoke(element, args);
		}
	}
}
