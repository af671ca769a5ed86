/*
 * Declares a message type that adds nothing to Melvezo.SuccessMessageBase.
 */
namespace ZenviRen.UI.Modal
{
    public class WaitRPCResultMessage : Melvezo.SuccessMessageBase
    {
    }
}
