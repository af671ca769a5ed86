/*
 * Holds the key that picks a random box's card-pack image.
 */
namespace ZenviRen.UI.Shop
{
    public class RandomBoxCardPackData
    {
        public string RandomBoxKey;
    }
}
