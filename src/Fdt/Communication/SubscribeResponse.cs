namespace Fdt.Communication
{
    /// <summary>
    /// The answer to a subscribe request. The protocol specific class derives from it.
    /// </summary>
    public abstract class SubscribeResponse
    {
    }
}
