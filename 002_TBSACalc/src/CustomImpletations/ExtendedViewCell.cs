/*
 * Subclasses the Xamarin.Forms ViewCell without adding any members or behavior.
 */
using Xamarin.Forms;

namespace TBSACalc.CustomImpletations
{
	public class ExtendedViewCell : ViewCell
	{
		public ExtendedViewCell()
		{
		}
	}
}
