namespace Fdt.Communication
{
    /// <summary>
    /// Ends a subscription. The protocol specific class derives from it.
    /// </summary>
    public abstract class UnsubscribeRequest
    {
    }
}
