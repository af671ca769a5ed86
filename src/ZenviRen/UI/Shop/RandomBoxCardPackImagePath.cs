/*
 * Works out which pack image a random box uses, once, in the constructor.
 */
using static ZenviRen.Data.DB;
using Melvezo;

namespace ZenviRen.UI.Shop
{
    public class RandomBoxCardPackImagePath
    {
        public string ImagePath { get; private set; }

        private RandomBoxCardPackData randomBoxData;

        private readonly string defaultCardPackImagePath;

        public RandomBoxCardPackImagePath(RandomBoxCardPackData randomBoxData)
        {
            this.randomBoxData = randomBoxData;
            // The image shown for a box without its own pack image.
            defaultCardPackImagePath = "Images/RandomBox/CardPack_Default";
            LoadImagePath();
        }

        private void LoadImagePath()
        {
            var box = RandomBoxDataRepository.GetRandomBoxData(randomBoxData.RandomBoxKey);

            // A key with no box data, or a box whose image path is null or empty, falls back to
            // the default image, so ImagePath is never left unset.
            if (box == null)
            {
                ImagePath = defaultCardPackImagePath;
            }
            else
            {
                ImagePath = box.RandomBoxImagePath.IsNullOrEmpty() ? defaultCardPackImagePath : box.RandomBoxImagePath;
            }
        }
    }
}
