/*
 * Declares an internal class with only an empty constructor.
 */
namespace TBSACalc.CustomImpletations
{
    class BurntAreaViewModel
    {
        public BurntAreaViewModel()
        {

        }
    }
}
