/*
 * Shows a card notice over a battlefield slot. It has a half-transparent billboard of the card
 * that faces the camera, a counter text, and a pulsing glow on the slot's Back2 child. The Slot
 * property must be set before SetupNotice, because billboard placement reads it rather than the
 * slot parameter. The counter colour and glow colour depend on which player owns the notice.
 * UpdateCount(0) stops the glow tween, hides the glow and destroys the notice.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using EvtaRel.Duel;
using DG.Tweening;
using Melvezo;
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class Notice : MonoBehaviour
    {
        [SerializeField] private Image figureImage;
        [SerializeField] private RectTransform figureTransform;
        [SerializeField] private RectTransform billboardTransform;
        [SerializeField] private Text NoticeCount;
        [SerializeField] private Color playerColor = Color.cyan;
        [SerializeField] private Color etbColor = Color.green;
        [SerializeField] private Color enemyColor = Color.red;
        private Transform figureBottomTransform;
        private GameObject slotObject;
        private Camera gameCamera;
        private PlayerNo playerNo;

        public Slot Slot { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public CardDesc Card { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public RecruitOption Option { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeFigureImage(string cardName)
        {
            figureImage.SetActive(true);
            Sprite sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard");
            figureImage.sprite = sprite;
            Color color = figureImage.color;
            color.a = 0.5f;
            figureImage.color = color;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeBillboards()
        {
            Vector2 size = Slot.GetSize();
            Vector3[] corners = new Vector3[4];
            figureImage.rectTransform.GetWorldCorners(corners);
            // GetWorldCorners lists the corners clockwise from bottom-left, so corners[1] -
            // corners[0] is the left edge. Its length is the figure's world height.
            Vector3 leftEdge = corners[1] - corners[0];
            float figureHeight = leftEdge.magnitude;
            if (gameCamera == null)
            {
                gameCamera = GameObjectEx.Find<Camera>("Root/GameCamera");
            }
            // Looking along the camera's forward vector, rather than at the camera position, turns
            // the billboard parallel to the view plane.
            billboardTransform.transform.LookAt(billboardTransform.transform.position + gameCamera.transform.forward, gameCamera.transform.up);
            billboardTransform.transform.Translate(new Vector3(0f, figureHeight * 0.5f));
            // Moves in the billboard's local space by a fraction of the slot size. A slot of size
            // (10, 5) shifts it 1 unit along x and -2 along z.
            billboardTransform.transform.Translate(new Vector3(size.x / 10f, 0f, (0f - size.y) * 4f / 10f));
            // Creates an empty marker at the figure's bottom edge. It moves down by half the
            // figure height from the figure's centre and keeps the figure's rotation.
            figureBottomTransform = new GameObject("Figure Bottom Transform").transform;
            figureBottomTransform.SetParent(figureTransform.transform);
            figureBottomTransform.position = figureTransform.transform.position;
            figureBottomTransform.rotation = figureTransform.transform.rotation;
            figureBottomTransform.Translate(0f, (0f - figureHeight) * 0.5f, 0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetupNotice(PlayerNo playerNo_, CardDesc card, Slot slot, bool isEtb)
        {
            InitializeFigureImage(card.Name);
            InitializeBillboards();
            playerNo = playerNo_;
            slotObject = slot.gameObject.FindChildByName("Back2");
            slotObject.SetActive(true);
            Image img = slotObject.GetComponentInChildren<Image>();
            float fadeDuration = 0.5f;
            Card = card;
            // Non-ETB notices pulse more slowly, with a 1 s fade instead of 0.5 s.
            if (!isEtb)
            {
                fadeDuration = 1f;
            }
            NoticeCount.color = GetPlayerColor(isEtb);
            img.color = GetPlayerColor(isEtb);
            // Alpha starts at 0, so the looping fade pulses from invisible to full colour.
            img.color = new Color(img.color.r, img.color.g, img.color.b, 0f);
            Tweener tweener = img.DOFade(1f, fadeDuration);
            // A loop count of -1 repeats forever, and Yoyo fades back and forth. The tween keeps
            // running until it is killed by the hash key registered below.
            tweener.SetLoops(-1, LoopType.Yoyo);
            tweener.SetEase(Ease.InOutQuad);
            ActiveTweenPool.Instance.Add(GetHashCode(), tweener);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Color GetPlayerColor(bool isEtb)
        {
            // The colour depends on the local player. Their own notices use playerColor. The
            // opponent's notices use etbColor only for ETB, and enemyColor otherwise.
            PlayerNo key = GameSystem.FindModule<DuelModule>().Duel.MyPlayerNo;
            if (playerNo == key)
            {
                return playerColor;
            }
            if (playerNo == key.GetOppositePlayerNo() && isEtb)
            {
                return etbColor;
            }
            return enemyColor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCount(int count)
        {
            FontManager.CheckDefaultFont(NoticeCount).text = count.ToString();
            // Any count other than zero only updates the text. At zero the notice removes itself.
            if (count != 0)
            {
                return;
            }
            // Killed with the same GetHashCode key used in SetupNotice. This ends the infinite
            // glow loop before its object is hidden.
            ActiveTweenPool.Instance.Kill(GetHashCode(), false);
            slotObject.SetActive(false);
            Object.Destroy(base.gameObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCount()
        {
            // Clears only the text. Unlike UpdateCount(0), it leaves the glow and the notice in
            // place.
            FontManager.CheckDefaultFont(NoticeCount).text = string.Empty;
        }
    }
}
