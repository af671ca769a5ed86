/*
 * Runs a scenario duel that carries roguelike run state. StartDuel sets the local leader's HP from
 * the stored status, starts the duel, then applies power-ups. Finish writes the remaining HP back
 * into the status, applies power-ups again, and always calls success.
 */
using ZenviRen.Roguelike;

namespace ZenviRen
{
    using System;
    using Melvezo;
    using EvtaRel.Duel;
    using Protocol;
    using EvtaRel;
    using EvtaRel.Duel.Action;
    using UnityEngine;
	using System.Runtime.CompilerServices;

    class RoguelikeDuelModule : ScenarioDuelModule
    {
        [Injection]
        RoguelikeModule roguelikeModule;

        
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RoguelikeDuelModule()
		{
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void StartDuel()
		{
			RoguelikeUserStatus status = roguelikeModule.UserStatus;
			// Passes current HP and the missing amount, so Hp 15 with MaxHp 20 gives 15 and 5;
			// this runs before the start action.
			AddDuelAction(new SetLeaderHpScript(base.Duel.MyPlayerNo, status.Hp, status.MaxHp - status.Hp));
			AddDuelAction(new DuelActionStartDuel(base.Duel.MyPlayerNo));
			status.ProcessPowerUp(this);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Finish(PVPResult result, Action success, Action failed)
		{
			RoguelikeUserStatus status = roguelikeModule.UserStatus;
			status.SetHp(Duel.UserPlayer.HP);
			status.ProcessPowerUp(this);
			success();
		}
	}
}
