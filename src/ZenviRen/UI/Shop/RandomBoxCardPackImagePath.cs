using ZenviRen.Data.DB;
using Melvezo;

namespace ZenviRen.UI.Shop
{
    public class RandomBoxCardPackImagePath
    {
        public string ImagePath { get; private set; }

        private RandomBoxCardPackData randomBoxData;

        private readonly string defaultCardPackImagePath;

        /// <summary>
        /// Falls back to defaultCardPackImagePath when the box is unknown or its image path is null
        /// or empty, so ImagePath is never left unset.
        /// </summary>
        private void LoadImagePath()
        {
            var box = RandomBoxDataRepository.GetRandomBoxData(randomBoxData.RandomBoxKey);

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
