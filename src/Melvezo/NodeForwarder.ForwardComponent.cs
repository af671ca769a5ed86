/*
 * Keeps the NodeForwardComponent reference this forwarder works with.
 */
namespace Melvezo
{
    public partial class NodeForwarder
    {
        private NodeForwardComponent forwardCompo;
    }
}
