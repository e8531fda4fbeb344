// Stand-in for the host's native IX wrapper, which can't be had here.
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>
    /// The native IX wrapper; the host hands one in as IJavaScriptHost.IxWrapper.
    /// </summary>
    public class ELOIXWrapper
    {
    }
}
