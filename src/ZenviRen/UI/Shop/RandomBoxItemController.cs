/*
 * Drives one item in a ring of random-box items: a shard effect chosen by the card's rarity, and a
 * card view kept hidden until the item is opened. Initialize must run before anything else,
 * because it stores the presentation data and spawns the Shard and Card objects that positioning,
 * floating and emission all use. Items sit on a curved path computed by CalculatePosition, and
 * Rotate tweens them to new slots. Tweens go into tweenKeeper so KillTweens can stop them, and
 * spawned effects go into despawnList so Clear can remove them.
 */
using System;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using ZenviRen.Protocol;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using CardData = EvtaRel.Data.CardData;
using CardRarity = EvtaRel.Data.CardRarity;

namespace ZenviRen.UI.Shop
{
    public partial class RandomBoxItemController : MonoBehaviour
    {
        public Canvas Canvas;
        [SerializeField] private Image BlackImage;
        private MeshRenderer[] cachedMeshRenderers;
        [SerializeField] private GameObject CardContainer;
        /// <summary>
        /// Angle in radians along the ring path, where 0 is the front slot. Rotate updates it only
        /// when its tween completes.
        /// </summary>
        private float currentAngle;
        [SerializeField] private System.Collections.Generic.List<GameObject> despawnList = new System.Collections.Generic.List<GameObject>();
        public PlayableDirectorHelper Helper;
        private HolderableAnimator[] holderableAnimators;
        private bool isRegistered;
        [SerializeField] private RandomBoxMainPresentation mainPresentation;
        private Material meshMaterial;
        /// <summary>
        /// Slot offset from the front item, in units of unitAngle. Rotate shifts it and
        /// InitializePosition sets it.
        /// </summary>
        private int position;
        private RandomBoxPresentationData presData;
        [SerializeField] private Transform ShardContainer;
        [SerializeField] private Transform ShardRoot;
        [SerializeField] private System.Collections.Generic.List<Tween> tweenKeeper = new System.Collections.Generic.List<Tween>();
        /// <summary>
        /// Angle between neighbouring slots, 2π divided by the item count.
        /// </summary>
        private float unitAngle;
        private void OnDestroy()
        {
            if (isRegistered && GameSystem.IsInitialized) GameSystem.UnregisterObject(this);
        }

        public bool IsOpen { get; set; }
        public CardData CardData { get; private set; }
        public GameObject Shard { get; private set; }
        public GameObject Card { get; private set; }
        public float CurrentAngle
        {
            get => currentAngle;
            set
            {
                // Writes the world position computed for the new angle, then stores the angle.
                transform.position = CalculatePosition(value);
                currentAngle = value;
            }
        }

        public void Initialize(CardData cardData, RandomBoxPresentationData data, string shardType, RandomBoxMainPresentation mainPresentation)
        {
            // Registers with GameSystem only once, even if the item is initialized again;
            // OnDestroy checks the same flag before unregistering.
            if (isRegistered == false)
            {
                GameSystem.RegisterObject(this);
                isRegistered = true;
            }

            // Drops the references to earlier tweens but does not kill those tweens.
            tweenKeeper.Clear();
            BlackImage.color = BlackImage.color.OverrideAlpha(0);

            CardData = cardData;
            IsOpen = false;
            presData = data;
            this.mainPresentation = mainPresentation;

            Helper.Initialize();
            Helper.Reset();

            // The card stays invisible until SetCardVisible(true) is called.
            SetCardVisible(false);
            // SpawnShard must come before InitializeMeshMaterial, which reads renderers from
            // Shard. SpawnCard must come before SetFloatingTween, which floats Card.transform.
            SpawnShard(shardType);
            SpawnCard();
            SetFloatingTween();
            InitializeMeshMaterial();
            holderableAnimators = Shard.transform.GetComponentsInChildren<HolderableAnimator>();

            var animators = holderableAnimators;
            for (int i = 0; i < animators.Length; i++)
            {
                var animator = animators[i];
                animator.Initialize();
            }

            ShardRoot.localPosition = Vector3.zero;
        }

        public void PlayOpenSequence()
        {
            Helper.Play();
            // Counts one copy of this card as revealed in the main presentation's per-name tally.
            mainPresentation.CardCounts[CardData.name] -= 1;
        }

        public void Clear()
        {
            // Needs meshMaterial to exist already, so Initialize must have run with a shard that
            // has at least one MeshRenderer.
            SetMeshEmission(0f);

            // Empties the list from the end. Null entries are skipped: these include destroyed
            // objects and the placeholders PlayAura adds for rarities without auras. Effects that
            // will destroy themselves, or are already inactive, are left alone.
            while (despawnList.Count > 0)
            {
                var item = despawnList.RemoveLast();

                if (item != null)
                {
                    var effect = item.GetComponent<EffectController>();

                    if (effect == null) continue;
                    if (effect.SelfDestroyAfterComplete && effect.IsComplete() || item.activeInHierarchy == false) continue;

                    // Detaches the completion callback and turns off self-destroy before
                    // destroying the effect explicitly.
                    effect.OnComplete = null;
                    effect.SelfDestroyAfterComplete = false;

                    EffectTool.Destroy(item);
                }
            }
        }

        public Vector3 InitializePosition(int myIndex, int currentFront, int totalCount)
        {
            // Example: myIndex 5, currentFront 3 and totalCount 8 give position 2, unitAngle π/4
            // and angle π/2. This only computes and returns the position; it does not move the
            // transform.
            position = myIndex - currentFront;
            unitAngle = 2f * Mathf.PI / totalCount;
            currentAngle = unitAngle * position;

            return CalculatePosition(currentAngle);
        }

        /// <summary>
        /// Traces a loop that starts at the origin for angle 0: x = r·sinθ and z = r·(1−cosθ). At θ
        /// = π the item is at x 0 and z 2r. Height is h·|sin(θ/2)|, which rises from 0 at the front
        /// to h at the back.
        /// </summary>
        public Vector3 CalculatePosition(float angle, bool yCorrection = false)
        {
            var a = presData.CardMoveRadius;
            var b = presData.CardMoveHeight;
            var x = a * Mathf.Sin(angle);
            var y = b * Mathf.Abs(Mathf.Sin(angle / 2));
            var z = a * (1 - Mathf.Cos(angle));

            // With correction, any height below h·0.7071 (sin 45°) is flattened to 0. Example: θ =
            // π/3 gives 0.5h, so the height becomes 0. Items within a quarter turn of the front
            // therefore stay at ground level.
            if (yCorrection && y < 0.7071f * presData.CardMoveHeight)
                y = 0f;

            return new Vector3(x, y, z);
        }

        public void Rotate(int move, float duration, Ease ease, bool yCorrection = true,
            float? overrideYStartPosition = null, bool skipPresentaiton = false)
        {
            // A positive move lowers the slot offset, so move 1 brings an item one slot closer to
            // the front.
            position -= move;
            float newAngle = unitAngle * position;

            // The tween runs s from 0 to 1 and interpolates between the old and new angles, so the
            // item follows the curved path rather than a straight line. skipPresentaiton makes the
            // duration zero.
            var tweener = DOTweenEx.ToFloat(0, 1, skipPresentaiton ? 0 : duration, s =>
            {
                float t = Mathf.Lerp(currentAngle, newAngle, s);
                var pos = CalculatePosition(t, yCorrection);

                // Blends height from the given start value toward the path height as s goes to 1,
                // for example from a raised starting pose.
                if (overrideYStartPosition.HasValue)
                {
                    var y = Mathf.Lerp(overrideYStartPosition.Value, pos.y, s);
                    pos = pos.OverrideY(y);
                }

                transform.localPosition = pos;
            }).SetEase(ease);
            tweener.OnComplete(() =>
            {
                // currentAngle changes only here. A tween stopped by KillTweens, which does not
                // complete it, leaves the old angle in place.
                currentAngle = newAngle;
                transform.localPosition = CalculatePosition(currentAngle, yCorrection);
            });

            tweenKeeper.Add(tweener);
        }

        public void Rotate(int move, bool yCorrection = true, float? overrideYStartPosition = null,
            bool skipPresentaiton = false)
        {
            // Uses the duration and easing from the presentation data.
            Rotate(move, presData.CardMoveDuration, presData.CardMoveEase, yCorrection, overrideYStartPosition,
                skipPresentaiton);
        }

        public void SetPushed(bool active)
        {
            // Replaces only the z of the ring position: 75 when pushed, otherwise 0.
            transform.localPosition = transform.localPosition.OverrideZ(!active ? 0 : 75);
        }

        public void SetCardVisible(bool active)
        {
            CardContainer.GetComponent<CanvasGroup>().alpha = !active ? 0 : 1;
        }

        public void ChangeCard(CardData cardData, int level)
        {
            // Updates only the displayed card; the CardData property stays the same.
            CardView cardView = Card.GetComponent<CardView>();
            cardView.Set(cardData, level, 0);
        }

        private void SpawnShard(string shardType)
        {
            string prefabName = "Prefabs/Cutscene/RandomBox/";
            CardRarity rarity = CardData.rarity;
            switch (rarity)
            {
                case CardRarity.Common:     
                    prefabName += "Fx_RandomBox_Shard_R01";
                    break;
                case CardRarity.Uncommon:
                    prefabName += "Fx_RandomBox_Shard_R02";
                    break;
                case CardRarity.Rare:
                    prefabName += "Fx_RandomBox_Shard_R03";
                    break;
                case CardRarity.Epic:
                // Epic and Legendary use the same shard prefab. An unknown rarity throws.
                case CardRarity.Legendary:
                    prefabName += "Fx_RandomBox_Shard_R04";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(string.Empty, CardData.rarity, null);
            }

            // Adds a leading underscore if missing, so "Gold" and "_Gold" both produce the same
            // suffix.
            if(shardType.StartsWith("_") == false)
                shardType = "_" + shardType;

            prefabName += shardType;
            if(Shard != null)
            {
                var tag = Shard.GetComponent<PrefabTag>();
                if(tag != null)
                {
                    // If the current shard was spawned from the same prefab, it is reused, and its
                    // cached renderers and material are kept.
                    if(tag.PrefabName == prefabName) return;
                }
                // The caches belong to the old shard, so they are reset and InitializeMeshMaterial
                // rebuilds them from the new one.
                cachedMeshRenderers = null;
                meshMaterial = null;

                EffectPrefabPool.Despawn(Shard);
            }
            Shard = EffectPrefabPool.Spawn(prefabName, ShardContainer);
            Shard.SetActive(true);
            Shard.transform.localPosition = Vector3.zero;

        }

        private void SpawnCard()
        {
            var cardModule = GameSystem.FindModule<CardModule>();
            CardRow card = cardModule.GetCard(CardData.name);
            // Uses level 1 when the card module has no row for this card.
            var level = card == null ? 1 : card.level;

            // The card view object is spawned once and reused across Initialize calls; only its
            // data is refreshed.
            if(Card == null)
            {
                Card = EffectPrefabPool.Spawn("Prefabs/UI/Card/CARD_Detail", CardContainer.transform);
                Card.SetActive(true);
                Card.transform.localPosition = Vector3.zero;
            }

            var cardView = Card.GetComponent<CardView>();
            cardView.Set(CardData, level, 0);
        }

        private void SetFloating(Transform container, float duration, float xDistance, float yDistance, Ease easing)
        {
            void tween()
            {
                container.DOLocalMoveY(
                    container.localPosition.y - yDistance, duration).SetEase(easing).SetLoops(-1, LoopType.Yoyo);
                container.DOLocalMoveX(
                        container.localPosition.x - xDistance, duration * 2f).SetEase(easing)
                    .SetLoops(-1, LoopType.Yoyo).SetDelay(duration / 2);
            }

            // A container that is already tweening keeps its current float. On re-initialize, a
            // reused Card or ShardContainer is not restarted.
            if (container.DOIsTweening())
                return;

            // Starts at half the offset, so the yoyo moves between +d/2 and −d/2 around the rest
            // point.
            container.transform.localPosition = new Vector3(xDistance / 2, yDistance / 2, 0);

            // A random start delay of up to twice the period keeps items from bobbing in step.
            // Only this delayed call is stored in tweenKeeper; the looping moves it later starts
            // are not.
            float randomDelay = UnityEngine.Random.Range(0f, duration * 2f);
            var sequence = DOVirtualEx.DelayedCallFix(randomDelay, () => tween(), false);
            tweenKeeper.Add(sequence);
        }

        public void PlayAura()
        {
            var card = transform.FindChildByName("Card");

            string back = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_BackAura";
            string front = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_FrontAura";
            var rarity = CardData.rarity;
            GameObject backLens = null;
            GameObject frontLens = null;
            // Common and Legendary spawn no aura here, so null is added to despawnList below.
            // Uncommon gets only the back aura. Rare and Epic get a blue or purple lens flare plus
            // both auras.
            switch (rarity)
            {
                case CardRarity.Common:
                    break;
                case CardRarity.Uncommon:
                    backLens = EffectTool.PlayLoop(back, card.transform);
                    backLens.transform.SetAsFirstSibling();
                    break;
                case CardRarity.Rare:
                case CardRarity.Epic:
                    string frontPath = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_BackLensflare_" + (rarity ==  CardRarity.Rare ? "Blue" : "Purple");
                    var g_frontLens = EffectTool.PlayLoop(frontPath, card.transform);
                    // The back aura is set as first sibling after this flare, so it ends up before
                    // the flare. The front aura goes last among the card's children.
                    g_frontLens.transform.SetAsFirstSibling();
                        despawnList.Add(g_frontLens);

                    backLens = EffectTool.PlayLoop(back, card.transform);
                    backLens.transform.SetAsFirstSibling();

                    frontLens = EffectTool.PlayLoop(front, card.transform);
                    frontLens.transform.SetAsLastSibling();
                    break;
                case CardRarity.Legendary:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            ColorSelector.Set(backLens, rarity.ToString());
            ColorSelector.Set(frontLens, rarity.ToString());

            despawnList.Add(backLens);
            despawnList.Add(frontLens);
        }

        public void AddDespawnList(GameObject obj)
        {
            despawnList.Add(obj);
        }


        public void SetMeshEmission(float start, float end, float duration)
        {
            // Creates the shared material on first use, so the tween below can drive it.
            InitializeMeshMaterial();
            Tweener tween = DOTweenEx.ToFloat(start, end, duration, ((t) =>
            {
                // Every shard renderer shares this one material, so a single float changes the
                // emission of the whole shard.
                meshMaterial.SetFloat("_EmissionInt", t);
            })).SetEase(Ease.Linear);
            tweenKeeper.Add(tween);
        }

        public void SetMeshEmission(float value)
        {
            // Unlike the tweened overload, this does not initialize the material first.
            meshMaterial.SetFloat("_EmissionInt", value);
        }

        private void InitializeMeshMaterial()
        {
            if (cachedMeshRenderers == null)
                cachedMeshRenderers = Shard.GetComponentsInChildren<MeshRenderer>(true);

            // Copies the first renderer's material into a new instance and assigns it to every
            // renderer. With no renderers, meshMaterial stays null.
            if (meshMaterial == null && cachedMeshRenderers.Length > 0)
            {
                meshMaterial = new Material(cachedMeshRenderers[0].material);
                foreach (MeshRenderer mesh in cachedMeshRenderers)
                    mesh.material = meshMaterial;
            }
        }

        public void SetFloatingTween()
        {
            SetFloating(ShardContainer, presData.ShardFloatingPeriod, presData.ShardFloatingX, presData.ShardFloatingY, presData.ShardFloatingEase);
            SetFloating(Card.transform, presData.CardFloatingPeriod, presData.CardFloatingX, presData.CardFloatingY, presData.CardFloatingEase);
        }

        public void KillTweens()
        {
            using (var enumerator = tweenKeeper.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var tween = enumerator.Current;
                    // Kill(false) does not complete a tween, so OnComplete callbacks such as the
                    // angle update in Rotate do not run.
                    tween.Kill(false);
                }
            }

            tweenKeeper.Clear();
        }

        public void UpdateLevel()
        {
            // Does nothing before a Card has been spawned. Otherwise it reads the current level
            // again and refreshes the view.
            if (Card == null)
                return;

            var cardModule = GameSystem.FindModule<CardModule>();
            CardRow card = cardModule.GetCard(CardData.name);
            var cardView = Card.GetComponent<CardView>();
            cardView.Set(CardData, card.level, 0);
        }
    }
}
