/*
 * Declares a read-only BaseUrl string property for implementing classes to supply.
 */
namespace TBSACalc
{
    public interface IWebViewBaseUrl
    {
        string BaseUrl { get; }
    }
}
