/*
 * Wraps one MailUIData so it can be passed through the scroll list.
 */
namespace ZenviRen.UI
{
    public class MailBoxScrollData : IScrollItemData
    {
        public MailUIData MailUIData;
    }
}
