/*
 * Holds one fixed, read-only string shared as a protocol-wide constant.
 */
namespace ZenviRen.Protocol
{
    public static class RPCHash
    {
        public static readonly string Value = "B82A08F5";
    }
}
