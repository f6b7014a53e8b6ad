namespace Fdt.Communication
{
    /// <summary>
    /// The answer to an unsubscribe request. The protocol specific class derives from it.
    /// </summary>
    public abstract class UnsubscribeResponse
    {
    }
}
