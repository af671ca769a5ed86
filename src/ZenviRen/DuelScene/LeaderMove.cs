/*
 * Plays the local leader's attack-start timeline. It finds "MyLeader", spawns back and front
 * particle effects from the pool under its "Billboard" child, and binds the "Figure" child and
 * both particles to tracks 0 to 2. The particles go back to the pool when the timeline completes.
 * Play relies on Awake having already set up the helper.
 */
using ZenviRen.Presentation;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
    public partial class LeaderMove : MonoBehaviour
    {
        private ZenviRen.Presentation.PlayableDirectorHelper helper;

        void Awake()
        {
            helper = this.GetOrAddComponent<PlayableDirectorHelper>();
        }

        void Play()
        {
            GameObject leader = GameObject.Find("MyLeader");
            Transform move = leader.transform.FindChildByName("Billboard");
            Transform piecesAroundFigure = move.FindChildByName("Figure");
            GameObject backParticle = EffectPrefabPool.Spawn("Prefabs/FX/Fx_DuelLeader_MyLeader_AttackStart_Back", move);
            backParticle.transform.localPosition = new Vector2(-0.397f, -0.323f);
            // The back effect becomes the billboard's first child and the front effect its last,
            // so they sit on either side of the figure in child order.
            backParticle.transform.SetAsFirstSibling();
            GameObject frontParticle = EffectPrefabPool.Spawn("Prefabs/FX/Fx_DuelLeader_MyLeader_AttackStart_Front", move);
            frontParticle.transform.localPosition = new Vector2(-0.412f, -0.717f);
            frontParticle.transform.SetAsLastSibling();

            helper.SetGenericBinding(0, piecesAroundFigure.gameObject);
            helper.SetGenericBinding(1, backParticle);
            helper.SetGenericBinding(2, frontParticle);
            // Despawning is deferred to the completion callback, so each Play spawns a fresh pair
            // that lives only as long as the timeline.
            helper.SetOnComplete(() =>
            {
                EffectPrefabPool.Despawn(backParticle, true);
                EffectPrefabPool.Despawn(frontParticle, true);
            });
            helper.Reset();
            helper.Play();
        }

        [Button(ButtonSizes.Medium)]
        [DisableInEditorMode]
        void PlayDebug()
        {
            Play();
        }
    }
}
