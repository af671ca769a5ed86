using System.Collections.Generic;
using UnityEngine;
using Melvezo;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The comics book's scene objects and its pages.
    /// </summary>
    public partial class ComicsBookModule
    {
        [SceneObject("Root/ComicsCanvas/ComicsBook")]
        GameObject comicsBookGameObject;

        [SceneObject("UICanvas/TouchArea")]
        GameObject touchAreaButton;

        [SceneObject("UICanvas/BottomButtons/SkipComicsButton")]
        GameObject skipComicsButton;

        [SceneObject("UICanvas/BottomButtons/ChangeViewButton")]
        GameObject changeViewButton;

        /// <summary>
        /// Every ComicsPage under the book, in hierarchy order, filled by InitializePages.
        /// </summary>
        readonly List<ComicsPage> pages = new List<ComicsPage>();
    }
}
