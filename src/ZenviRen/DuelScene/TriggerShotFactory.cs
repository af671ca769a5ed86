/*
 * Maps each kind of trigger execution to a presentation shot that plays its effect on the duel
 * board. Each private method tagged with ShotAttribute receives the execution and reads
 * per-trigger members such as Trigger, From, Targets, LeaderTargets, Executions, Duel and the
 * board and HUD modules. It returns a new shot, or null when data it needs is absent. No tagged
 * method is called from inside the class, so, being private, they are reached by reflection
 * through the attribute, which lists the execution types each shot needs. Many methods first take
 * sub-executions out of execution.Executions, or reorder, trim or refill the shared Targets list,
 * so a call changes state the caller still holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Melvezo;

using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

using ZenviRen.DuelScene;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	/// <summary>
	/// Every factory method reads the current trigger's data (Trigger, From, Targets,
	/// LeaderTargets, Duel) from instance members rather than from its parameter, so those members
	/// must describe the same trigger as the execution passed in.
	/// </summary>
	public class TriggerShotFactory : TriggerShotFactoryBase
	{

		/// <summary>
		/// Builds the fallback shot from the current source slot and targets; nothing is read from
		/// the execution itself.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.None)]
		private TriggerShotBase LowQualityDefault( TriggerExecution execution )
		{
			return new LowQualityDefaultShot(From, Targets);
		}

		/// <summary>
		/// Yields no shot at all; null is also what the other methods return when the data they
		/// need is absent.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.None)]
		private TriggerShotBase None( TriggerExecution execution )
		{
			return null;
		}

		/// <summary>
		/// The battle-log shot takes no board data, so it does not depend on From or Targets being
		/// set.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.ShowBattleLog)]
		private TriggerShotBase ShowBattleLog( TriggerExecution execution )
		{
			return new ShowBattleLogTriggerShot();
		}

		/// <summary>
		/// The flag passed to the shot is true only for an exact, case-sensitive match of the
		/// source card name; any other source card gets false.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase IronManMissile(TriggerExecution execution)
		{
			bool isFirst = execution.SourceCardName == "IronManModel38TonyStark";
			return new IronManTriggerShot(Trigger, From, Targets, isFirst);
		}

		/// <summary>
		/// Forwards the source card's id and name so the slash shot knows which card fired it;
		/// ElektraTriggerShot below takes the same arguments in the same order.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase SimpleSlash(TriggerExecution execution)
		{
			int cardDescId = execution.SourceCardId;
			string triggerName = execution.SourceCardName;

			return new SimpleSlashTriggerShot(Trigger, From, Targets, triggerName, cardDescId);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase SimpleSlashElektra(TriggerExecution execution)
		{
			int cardDescId = execution.SourceCardId;
			string triggerName = execution.SourceCardName;

			return new ElektraTriggerShot(Trigger, From, Targets, triggerName, cardDescId);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase FireDragon(TriggerExecution execution)
		{
			// SortSlotList is called for its effect on Targets, putting the slots nearest From
			// first, before that same list is handed to the shot.
			SortSlotList(From, Targets, SlotSortType.NearFromOrigin);
			return new FireDragonTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase TyphoidMaryFireball(TriggerExecution execution)
		{
			return new TyphoidMaryTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase HawkeyeArrow(TriggerExecution execution)
		{
			// ■ 총을 쏜 카드의 카드 이름 알아내기
			string cardName = execution.SourceCardName;

			return new HawkeyeTriggerShot(Trigger, From, Targets, cardName);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase DiamondbackKnife(TriggerExecution execution)
		{
			// ■ 총을 쏜 카드의 카드 아디 알아내기
			int sourceCardId = execution.SourceCardId;

			// ■ 트리거 종류 알아내기
			TriggerType triggerType = execution.TriggerType;

			return new DiamondbackTriggerShot(Trigger, From, Targets, sourceCardId, triggerType);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase YellowjacketBeam(TriggerExecution execution)
		{
			// The team number passed is always the local player's number from Duel, not the number
			// of the player whose card fired.
			PlayerNo asgardTeamNo = Duel.MyPlayerNo;

			return new YellowjacketTriggerShot(Trigger, From, Targets, asgardTeamNo);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase HelicarrerStrike(TriggerExecution execution)
		{
			// The strike starts from the centre slot of the line holding the first target, so
			// Targets must hold at least one slot; an empty list makes Targets[0] throw
			// ArgumentOutOfRangeException.
			Slot fromSlot = GetCenterSlotOfLine(Targets[0]);
			return new HelicarrierStrikeTriggerShot(Targets, fromSlot, Trigger);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase ThrownCar(TriggerExecution execution)
		{
			return new ThrownCarTriggerShot(Targets, Trigger);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase BaronsStrike(TriggerExecution execution)
		{
			return new BaronsStrikeTriggerShot(Targets, Trigger);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase Frenzy(TriggerExecution execution)
		{
			return new DraxArtherTriggerShot(Trigger, From);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase FrenzyTargets(TriggerExecution execution)
		{
			return new FrenzyTargetsTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase UltronBuff(TriggerExecution execution)
		{
			// The resource-count execution is fetched from execution.Executions and given to the
			// shot whole; when none exists the method returns null and nothing plays.
			SetPlayerResourceCount setResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if(setResourceExecution == null)
				return null;

			return new UltronTriggerShot(Duel, Trigger, From, setResourceExecution);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.AgentAppear)]
		private TriggerShotBase SpidermanWeb(TriggerExecution execution)
		{
			return new SpidermanTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase SpiderGwenWeb(TriggerExecution execution)
		{
			// The resource values below are read from the fetched execution object, so they stay
			// available after it leaves the list.
			SetPlayerResourceCount setResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if(setResourceExecution == null)
				return null;

			int resultResourceCount = setResourceExecution.ResultResourceCount;
			bool isOnwer = setResourceExecution.PlayerNo == Duel.MyPlayerNo;
			bool isMute = setResourceExecution.IsMuteGetResourceVoice;
			int gainUpResourceCount = setResourceExecution.ChangeResourceCount;

			//날아가는 자원 구슬이 보이게 하기 때문에 아래 자원 증가 액션 SetPlayerResourceCount 를 제거한다.
			execution.Executions.Remove(setResourceExecution);

			BattlefieldBoard powerBoard;
			// The HUD follows the owner of the resource change, not the source card: a change for
			// the local player goes to MyPlayerHUD, any other to OpponentPlayerHUD.
			if( isOnwer )
				powerBoard = DuelSceneMainModule.MyPlayerHUD;
			else
				powerBoard = DuelSceneMainModule.OpponentPlayerHUD;

			// The whole execution is passed too, now without its resource-count entry.
			return new SpiderGwenTriggerShot(Trigger, From, Targets, powerBoard, resultResourceCount, gainUpResourceCount, isMute, Duel, execution);
		}

		/// <summary>
		/// Declared to return UnrolledShotBase rather than TriggerShotBase, as are
		/// OdinBorsonThunder, FearOfDeath, PublicEnemy, JessicaJonesGetResource, DoctorStrangeMagic
		/// and PhalanxVirus.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard, RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private UnrolledShotBase RocketRaccoonAntigravity(TriggerExecution execution)
		{
			List<IExecution> executionList = execution.Executions;
			return new RocketRaccoonShot(Duel, Trigger, From, Targets, executionList);
		}

		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState)]
		private TriggerShotBase LivingFlame(TriggerExecution execution)
		{
			return new LivingFlameShot();
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase OdinForce(TriggerExecution execution)
		{
			return new OdinForceShot();
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard, RequiredExecutionType.SendAreaToPresentation, RequiredExecutionType.AgentDamageOn3DBoard)]
		private UnrolledShotBase OdinBorsonThunder(TriggerExecution execution)
		{
			return new OdinTriggerShot(Trigger, From, Targets, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase HeimdallsClairvoyance(TriggerExecution execution)
		{
			return new HeimdallsClairvoyanceShot();
		}

		[ShotAttribute(RequiredExecutionType.AgentDisappear, RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase ShroudDisappear(TriggerExecution execution)
		{
			// Every RemoveCharacter execution is gathered; an empty result means nothing
			// disappears, so no shot is made. CloakDisppear and BlackoutDisappear follow the same
			// rule.
			List<RemoveCharacter> removeExecutions = PopExecutions<RemoveCharacter>(execution.Executions);
			if(removeExecutions.Count == 0)
				return null;

			return new ShroudTriggerShot(Trigger, From, Targets, removeExecutions);
		}

		[ShotAttribute(RequiredExecutionType.AgentDisappear, RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase CloakDisppear(TriggerExecution execution)
		{
			List<RemoveCharacter> removeExecutions = PopExecutions<RemoveCharacter>(execution.Executions);
			if(removeExecutions.Count == 0)
				return null;

			return new CloakTriggerShot(Trigger, From, Targets, removeExecutions);
		}

		[ShotAttribute(RequiredExecutionType.AgentHealOn3DBoard)]
		private TriggerShotBase FirstAidHeal(TriggerExecution execution)
		{
			return new FirstAidTriggerShot(Targets, Trigger, From, execution.TriggerType);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase CleaBuff(TriggerExecution execution)
		{
			return new CleaTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase SurturRegeneration(TriggerExecution execution)
		{
			return new SurturTriggerShot(Trigger, From);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase SonicScream(TriggerExecution execution)
		{
			// The attacker is the owner of the source card, looked up by card id through
			// Duel.GetCardOwner.
			PlayerNo attackerPlayerNo = Duel.GetCardOwner(execution.SourceCardId);

			SlotEnum targetSlotEnum;
			// The endpoint is the largest or smallest SlotEnum among Targets, chosen by who
			// attacks and by which end of the board is drawn higher, found by comparing the local
			// y of Slot3 and Slot12. When the local player attacks and Slot3 sits above Slot12,
			// the maximum is taken; the opponent's attack in that layout takes the minimum.
			if(attackerPlayerNo == Duel.MyPlayerNo)
			{
				// Max and Min over an empty Targets throw InvalidOperationException, so at least
				// one target is required.
				if(BattlefieldModule.GetSlot(SlotEnum.Slot3).transform.localPosition.y > BattlefieldModule.GetSlot(SlotEnum.Slot12).transform.localPosition.y)
					targetSlotEnum = Targets.Max(it => it.SlotEnum);
				else
					targetSlotEnum = Targets.Min(it => it.SlotEnum);
			}
			else
			{
				if(BattlefieldModule.GetSlot(SlotEnum.Slot3).transform.localPosition.y > BattlefieldModule.GetSlot(SlotEnum.Slot12).transform.localPosition.y)
					targetSlotEnum = Targets.Min(it => it.SlotEnum);
				else
					targetSlotEnum = Targets.Max(it => it.SlotEnum);
			}
			// The chosen enum is resolved again through BattlefieldModule to get the slot object
			// the shot aims at.
			Slot targetSlot = BattlefieldModule.GetSlot(targetSlotEnum);


			return new SonicScreamTriggerShot(targetSlot, Targets, Trigger);
		}

		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState, RequiredExecutionType.Multiple)]
		private UnrolledShotBase FearOfDeath(TriggerExecution execution)
		{
			string sourceName = execution.SourceCardName;
			List<IExecution> executionList = execution.Executions;
			return new FearOfDeathMessageShot(Duel, Trigger, sourceName, Targets, executionList);
		}

		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState)]
		private TriggerShotBase DarkElfSorcererMagic(TriggerExecution execution)
		{
			return new DarkElfSorcererTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase FrostGiantBerserkerSwing(TriggerExecution execution)
		{
			return new FrostGiantBerserkerTriggerShot(Trigger, From, Targets, execution.SourceCardId);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.AgentAppear)]
		private TriggerShotBase TacticalRetrieval(TriggerExecution execution)
		{
			// 트리거 페이로드

			// 1. 획득된 후의 자원 갯수
			// 2. 얼마나 자원을 획득했는 가?
			SetPlayerResourceCount getResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			// As in UltronBuff, a missing resource execution means no shot; the values read next
			// come from this one execution.
			if(getResourceExecution == null)
				return null;

			int resultResourceCount = getResourceExecution.ResultResourceCount;
			int gainResourceCount = getResourceExecution.ChangeResourceCount;

			bool isOnwer = getResourceExecution.PlayerNo == Duel.MyPlayerNo;
			bool isMute = getResourceExecution.IsMuteGetResourceVoice;

			BattlefieldBoard powerBoard;
			// Same HUD rule as in SpiderGwenWeb: the owner of the resource change picks the board.
			if( isOnwer )
				powerBoard = DuelSceneMainModule.MyPlayerHUD;
			else
				powerBoard = DuelSceneMainModule.OpponentPlayerHUD;

			// Only the first target is passed, so an empty Targets throws here, after the resource
			// execution has already been fetched.
			return new TacticalRetrievalTriggerShot(Trigger, Targets[0], resultResourceCount, gainResourceCount, isMute, powerBoard);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase ThorThunder(TriggerExecution execution)
		{
			return new ThorTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDisappear)]
		private TriggerShotBase FalconDisppear(TriggerExecution execution)
		{
			return new FalconTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase CaptainShieldThrow(TriggerExecution execution)
		{
			return new CaptainAmericaShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase NightmareMagic(TriggerExecution execution)
		{
			return new NightmareTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase NovaRichardRiderBeam(TriggerExecution execution)
		{
			//Nova 리더 스킬
			//	- 적진에 캐릭터가 하나라도 있으면 연출을 재생한다.
			if(Targets.All(slot => slot.Character == null))
				return null;
			else
				return new NovaRichardTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase ShockerHermanSchultzLightning(TriggerExecution execution)
		{
			return new ShockerTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase ElectroLightning(TriggerExecution execution)
		{
			return new ElectroTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase RhinoDash(TriggerExecution execution)
		{
			//가까운 거리로 데이터가 주어진다.
			SortSlotList(From, Targets, SlotSortType.NearFromOrigin);

			// After the sort, Find returns the nearest target in From's column, or null when no
			// target shares that column; the shot receives it as the dash's end slot.
			Slot lastSlot = Targets.Find(slot => slot.Column == From.Column);

			return new RhinoTriggerShot(Trigger, From, execution.SourceCardId, Targets, lastSlot);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard)]
		private TriggerShotBase BladeEricBrooksAbsorb(TriggerExecution execution)
		{
			return new BladeEricBrooksTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard)]
		private TriggerShotBase SkurgeSwipe(TriggerExecution execution)
		{
			// Targets is reordered clockwise around From before the shot is built; SifAttack and
			// BlackPantherManWithoutFear use the same ordering.
			SortSlotList(From, Targets, SlotSortType.ClockWiseAroundOrigin);

			return new SkurgeExecutionerTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState)]
		private TriggerShotBase LokiMagic(TriggerExecution execution)
		{
			return new LokiTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase SquirrelGirlBuff(TriggerExecution execution)
		{
			return new SquirrelGirlTriggerShot(Trigger, From);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private UnrolledShotBase PublicEnemy(TriggerExecution execution)
		{
			// A PincerAttack with at least one attack result is required; otherwise no shot.
			PincerAttack pincerAttackExecution = FindExecution<PincerAttack>(execution.Executions);

			if(pincerAttackExecution == null || pincerAttackExecution.AttackResults.Count == 0)
				return null;

			// The defender of the first attack result becomes the end slot, and only the first
			// target with that SlotEnum leaves Targets. Targets [Slot1, Slot2, Slot3] with
			// defender Slot2 becomes [Slot1, Slot3].
			SlotEnum lastSlotEnum = pincerAttackExecution.AttackResults[0].Defender.SlotEnum;
			for(int i = 0;i < Targets.Count;i++)
			{
				Slot target = Targets[i];
				if(target.SlotEnum == lastSlotEnum)
				{
					Targets.RemoveAt(i);
					// Breaking right after RemoveAt stops the index loop before it reads the
					// shifted elements.
					break;
				}
			}

			// The end slot is fetched from the board by enum, so it is found even when no target
			// matched.
			Slot lastSlot = BattlefieldModule.GetSlot(lastSlotEnum);

			return new PublicEnemyTriggerShot(Trigger, Targets, lastSlot, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase ShadowStrike(TriggerExecution execution)
		{
			return new SignOfWeaknessTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDebuffOn3DBoard)]
		private TriggerShotBase PurpleManDebuff(TriggerExecution execution)
		{
			return new PurpleManTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase MoonDragonBeam(TriggerExecution execution)
		{
			// The sort depends on From's column: in the first or last column (0 or Column - 1)
			// targets are ordered by row nearest the origin, elsewhere by row alone. With 5
			// columns, From in column 0 or 4 takes the first branch.
			if(From.Column == 0 || From.Column == EvtaRel.Duel.Battlefield.Column - 1)
				SortSlotList(From, Targets, SlotSortType.NearFromOriginRow);
			else
				SortSlotList(From, Targets, SlotSortType.Row);

			return new MoonDragonTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDebuffOn3DBoard)]
		private TriggerShotBase SandmanDebuff(TriggerExecution execution)
		{
			return new SandmanTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase BlackWidowSteal(TriggerExecution execution)
		{
			SetPlayerResourceCount setResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if(setResourceExecution == null)
				return null;

			int resultResource = setResourceExecution.ResultResourceCount;
			int changeResource = setResourceExecution.ChangeResourceCount;
			// isMyPlayer tells whether the resource change belongs to the local player and also
			// picks the HUD; Targets is not passed to this shot.
			bool isMyPlayer = setResourceExecution.PlayerNo == Duel.MyPlayerNo;
			bool isMute = setResourceExecution.IsMuteGetResourceVoice;

			BattlefieldBoard powerBoard;
			if( isMyPlayer )
				powerBoard = DuelSceneMainModule.MyPlayerHUD;
			else
				powerBoard = DuelSceneMainModule.OpponentPlayerHUD;

			return new BlackWidowTriggerShot(Trigger, From, isMyPlayer, powerBoard, resultResource, changeResource, isMute);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.Multiple)]
		private UnrolledShotBase JessicaJonesGetResource(TriggerExecution execution)
		{
			// 트리거 페이로드

			// 1. 획득된 후의 자원 갯수
			// 2. 얼마나 자원을 획득했는 가?
			SetPlayerResourceCount getResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if(getResourceExecution == null)
				return null;

			int resultResourceCount = getResourceExecution.ResultResourceCount;
			int gainResourceCount = getResourceExecution.ChangeResourceCount;

			bool isOnwer = getResourceExecution.PlayerNo == Duel.MyPlayerNo;
			bool isMute = getResourceExecution.IsMuteGetResourceVoice;

			// Same HUD rule as above; the shot gets both the ownership flag and the board it
			// selected, along with the whole execution.
			BattlefieldBoard powerBoard;
			if( isOnwer )
				powerBoard = DuelSceneMainModule.MyPlayerHUD;
			else
				powerBoard = DuelSceneMainModule.OpponentPlayerHUD;

			return new JessicaJonesTriggerShot(Trigger, From, Targets, isOnwer, powerBoard, resultResourceCount, gainResourceCount, isMute, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard, RequiredExecutionType.Multiple)]
		private TriggerShotBase ThanosMagic(TriggerExecution execution)
		{
			return new ThanosTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase YmirMagic(TriggerExecution execution)
		{
			return new YmirTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase AgamottoMagic(TriggerExecution execution)
		{
			// The resource execution is fetched before Targets is checked, so an empty Targets
			// returns null after the fetch has already happened; keep this order in mind if the
			// fetch changes the list.
			SetPlayerResourceCount setResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if(Targets.Count == 0)
				return null;

			if(setResourceExecution == null)
				return null;

			return new AgamottoTriggerShot(Trigger, From, Targets, setResourceExecution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase DoctorOctopusRobotArms(TriggerExecution execution)
		{
			// The incoming Targets is ignored; a new list is built from four positions around
			// From, each column offset -1 and 1 combined with each offset -1 and 1, tried in the
			// order (-1,-1), (-1,1), (1,-1), (1,1).
			List<Slot> targets = new List<Slot>();

			List<int> columns = new List<int>();
			columns.Add(-1);
			columns.Add(1);

			foreach(int column in columns)
			{
				Slot target;
				List<int> offsets = new List<int>();
				offsets.Add(-1);
				offsets.Add(1);

				foreach(int offset in offsets)
				{
					target = BattlefieldModule.GetRelativeSlot(From, column, offset);
					// A null result or a slot of From's own player is skipped, so the list can end
					// with anywhere from zero to four slots.
					if(target != null && target.PlayerNo != From.PlayerNo)
						targets.Add(target);
				}
			}

			return new DoctorOctopusTriggerShot(Trigger, From, targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDebuffOn3DBoard, RequiredExecutionType.ChangeTileMovableState, RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase VenomEdwardBrock(TriggerExecution execution)
		{
			int venomSource = execution.SourceCardId;
			return new VenomEdwardBrockTriggerShot(Trigger, From, Targets, execution, Duel, venomSource);
		}

		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState, RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase DormammuMagic(TriggerExecution execution)
		{
			// Targets is cleared and refilled, so the targets the trigger named are dropped: each
			// logic slot in Duel.Battlefield whose IsLocked() is true is mapped by SlotEnum to its
			// presentation slot.
			Targets.Clear();
			foreach(EvtaRel.Duel.Slot slot in Duel.Battlefield.GetSlots().Values)
			{
				if(slot.IsLocked())
				{
					Targets.Add(BattlefieldModule.GetSlot(slot.SlotEnum));
				}
			}

			// No locked slot means nothing to show, so null.
			if(Targets.Count == 0)
				return null;

			return new DormammuTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase PunisherFrankCastleShoot(TriggerExecution execution)
		{
			return new PunisherTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase KickedOut(TriggerExecution execution)
		{
			return new KickedOutTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private TriggerShotBase StormAndEradicate(TriggerExecution execution)
		{
			// The DropCosmicCube execution is fetched and its value discarded; only Trigger and
			// Targets reach the shot.
			PopExecution<DropCosmicCube>(execution.Executions);
			return new RaidandCaptureTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase SharpshootersArrow(TriggerExecution execution)
		{
			return new SharpshootersArrowTriggerShot(Trigger, Targets, execution.SourceCardName);
		}

		[ShotAttribute(RequiredExecutionType.AgentDebuffOn3DBoard)]
		private TriggerShotBase TargetLocked(TriggerExecution execution)
		{
			return new TargetLockedTriggerShot(Trigger, Targets, execution.SourceCardName);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase CombinedWillpower(TriggerExecution execution)
		{
			return new CombinedWillpowerTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard)]
		private TriggerShotBase CalamitousPortal(TriggerExecution execution)
		{
			return new CalamitousPortalTriggerShot(Trigger, Targets);
		}

		/// <summary>
		/// Splits execution.Executions into a first and a second list for the shot, keeping each
		/// entry's original order; the source list itself is not changed here.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.ChangeTileMovableState, RequiredExecutionType.Multiple)]
		private UnrolledShotBase DoctorStrangeMagic(TriggerExecution execution)
		{
			List<IExecution> firstExecData = new List<IExecution>();
			List<IExecution> secondExecData = new List<IExecution>();

			foreach(IExecution exec in execution.Executions)
			{
				// RemoveSlotCondition goes to the first list, SetSlotCondition to the second.
				if(exec is RemoveSlotCondition)
				{
					firstExecData.Add(exec);
					continue;
				}

				if( exec is SetSlotCondition )
				{
					secondExecData.Add(exec);
					continue;
				}

				// A DropCosmicCube is put in the first list only when its state is Moved; in any
				// other state the continue skips it, so it lands in neither list.
				DropCosmicCube dropCube = exec as DropCosmicCube;
				if(dropCube != null)
				{
					if(dropCube.State == DropCosmicCube.CubeState.Moved)
						firstExecData.Add(exec);
					continue;
				}

				// Everything else goes to the second list. For [SetSlotCondition,
				// RemoveSlotCondition, Moved cube, X] the first list is [RemoveSlotCondition,
				// cube] and the second [SetSlotCondition, X].
				secondExecData.Add(exec);
			}

			return new DoctorStrangeTriggerShot(Trigger, From, Targets, firstExecData, secondExecData, Duel);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase AsgardianHealingChalice(TriggerExecution execution)
		{
			return new AsgardianHerbsTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private UnrolledShotBase PhalanxVirus(TriggerExecution execution)
		{
			bool isKill = false;
			Slot attackedSlot = null;

			SetCharacterHp attackedExec = null;
			// Finds the first SetCharacterHp; attackedExec is reassigned on every pass and the
			// loop breaks on a match, so it ends null when the list holds none.
			foreach(IExecution exec in execution.Executions)
			{
				attackedExec = exec as SetCharacterHp;
				if( attackedExec == null )
					continue;

				attackedSlot = BattlefieldModule.GetSlot(attackedExec.CardId);
				// A result HP of 0 or less marks a kill: ResultHp 0 gives isKill true, 1 gives
				// false.
				isKill = attackedExec.ResultHp <= 0;
				break;
			}

			// The HP execution leaves the list and its slot leaves Targets, so the struck
			// character reaches the shot on its own while the list and Targets hold only the rest.
			if(attackedExec != null)
			{
				execution.Executions.Remove(attackedExec);
			}

			if(attackedSlot != null)
			{
				Targets.Remove(attackedSlot);
			}

			// attackedSlot and attackedExec may both be null here and are passed as they are.
			return new PhalanxVirusTriggerShot(Trigger, attackedSlot, Targets, isKill, attackedExec, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState)]
		private TriggerShotBase GammaRayWarning(TriggerExecution execution)
		{
			return new GammaRayWarningTriggerShot(Trigger, Targets, From);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase GuideToTheAfterlife(TriggerExecution execution)
		{
			return new GuideToTheAfterlifeTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear)]
		private TriggerShotBase StormSummoning(TriggerExecution execution)
		{
			return new StormSummoningTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase PumpkinBombDelivery(TriggerExecution execution)
		{
			return new PumpkinBombDeliveryTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState)]
		private TriggerShotBase LightningStorm(TriggerExecution execution)
		{
			// The world distance between Slot1 and Slot2 serves as the unit for grouping targets
			// by distance.
			float gap = (BattlefieldModule.GetSlot(SlotEnum.Slot1).transform.position - BattlefieldModule.GetSlot(SlotEnum.Slot2).transform.position).magnitude;
			Dictionary<int, List<Slot>> sortDict = new Dictionary<int, List<Slot>>();
			// The first target is the origin, so an empty Targets throws here.
			Slot origin = Targets[0];
			foreach(Slot curSlot in Targets)
			{
				Vector3 firstPos = origin.transform.position;
				Vector3 curPos = curSlot.transform.position;

				// Each target is keyed by its distance from the origin in units of gap, rounded to
				// the nearest whole number. The origin gets 0; a slot 1 gap away gets 1, one about
				// 1.41 gaps away also rounds to 1, and one 2 gaps away gets 2; the shot receives
				// the groups by key.
				int key = Mathf.RoundToInt((curPos - firstPos).magnitude / gap);
				if(!sortDict.ContainsKey(key))
					sortDict[key] = new List<Slot>();

				sortDict[key].Add(curSlot);
			}

			return new LightningStormTriggerShot(Trigger, Targets, sortDict);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase MeteorStrike(TriggerExecution execution)
		{
			return new MeteorStrikeTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase HydrasElectromagneticExplosive(TriggerExecution execution)
		{
			return new HydrasElectromagneticExplosiveTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase ChainLightning(TriggerExecution execution)
		{
			return new ChainLightningTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase RegenerativeSpore(TriggerExecution execution)
		{
			return new RegenerativeSporeTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase FiendishFire(TriggerExecution execution)
		{
			return new FlamesOfTheFaltineTriggerShot(Trigger, Targets, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase WaspAttack(TriggerExecution execution)
		{
			return new WaspTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase StickAttack(TriggerExecution execution)
		{
			int cardDescId = execution.SourceCardId;

			string triggerName = execution.SourceCardName;

			return new StickTriggerShot(Trigger, From, Targets, cardDescId, triggerName);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase SimpleMeleeAttack(TriggerExecution execution)
		{
			int cardDescId = execution.SourceCardId;
			string triggerName = execution.SourceCardName;	
			// SimpleMeleeAttack and SimpleClaw build the same shot class and differ only in weapon
			// type: Default here, Sword in SimpleClaw.
			MeleeAttackType weaponType = MeleeAttackType.Default;

			return new SimpleMeleeAttackTriggerShot(Trigger, From, Targets, cardDescId, triggerName, weaponType);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase SimpleFirearm(TriggerExecution execution)
		{
			TriggerType triggerType = execution.TriggerType;
			return new SimpleFireTriggerShot(Trigger, From, Targets, triggerType);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase SimpleClaw(TriggerExecution execution)
		{
			int cardDescId = execution.SourceCardId;
			string triggerName = execution.SourceCardName;

			MeleeAttackType weaponType = MeleeAttackType.Sword;

			return new SimpleMeleeAttackTriggerShot(Trigger, From, Targets, cardDescId, triggerName, weaponType);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private TriggerShotBase GwenPoolBoom(TriggerExecution execution)
		{
			// Only the resource execution's player is used, to choose the HUD; this method looks
			// it up with FindExecution rather than PopExecution.
			SetPlayerResourceCount setResourceExecution = FindExecution<SetPlayerResourceCount>(execution.Executions);
			if( setResourceExecution == null )
				return null;

			bool isMyPlayer = setResourceExecution.PlayerNo == Duel.MyPlayerNo;
			BattlefieldBoard powerBoard;
			if( isMyPlayer )
				powerBoard = DuelSceneMainModule.MyPlayerHUD;
			else
				powerBoard = DuelSceneMainModule.OpponentPlayerHUD;

			return new GwenPoolTriggerShot(Trigger, From, Targets, isMyPlayer, powerBoard);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase AbsorbingManBuff(TriggerExecution execution)
		{
			int cardDescId = execution.SourceCardId;
			string triggerName = execution.SourceCardName;
			return new AbsorbingManCarlCreelTriggerShot(Trigger, From, Targets, triggerName, cardDescId);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase DoctorVoodooJerichoDrumm(TriggerExecution execution)
		{
			return new DoctorVoodooJerichoDrummTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase GreenGoblinNormanOsborn(TriggerExecution execution)
		{
			return new GreenGoblinNormanOsbornTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase DevilDinosaurJump(TriggerExecution execution)
		{
			return new DevilDinosaurTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase BlackBoltAttack(TriggerExecution execution)
		{
			return new BlackBoltTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard)]
		private TriggerShotBase Umar(TriggerExecution execution)
		{
			return new UmarTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.Multiple)]
		private TriggerShotBase EnchantressAmoraDiscard(TriggerExecution execution)
		{
			// A DiscardCard execution is required; without one there is no shot.
			DiscardCard discardExecution = FindExecution<DiscardCard>(execution.Executions);
			if(discardExecution == null)
				return null;

			// isMyPlayer comes from the first DiscardCard met in the list, compared with the local
			// player, and only picks the HUD; the transform rule below uses
			// discardExecution.PlayerNo instead.
			bool isMyPlayer = false;
			foreach(IExecution exec in execution.Executions)
			{
				DiscardCard discardCardExec = exec as DiscardCard;
				if(discardCardExec != null)
				{
					isMyPlayer = discardCardExec.PlayerNo == Duel.MyPlayerNo;
					break;
				}
			}

			PlayerNo playerNo = discardExecution.PlayerNo;
			List<Transform> targetTransform = new List<Transform>();
			BattlefieldBoard powerBoard = isMyPlayer ? DuelSceneMainModule.MyPlayerHUD : DuelSceneMainModule.OpponentPlayerHUD;

			// Card transforms are gathered only when the discarding player is PlayerNo.Player1.
			// Otherwise the shot gets an empty list.
			if(playerNo == PlayerNo.Player1)
			{
				targetTransform = FindCardTransform(discardExecution.CardIdList);
			}

			return new EnchantressAmoraTriggerShot(Trigger, From, targetTransform, powerBoard);
		}
		
		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase FandralBuff(TriggerExecution execution)
		{
			return new FandralTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.ChangeTileMovableState)]
		private TriggerShotBase HeimdallGetResources(TriggerExecution execution)
		{
			// Same resource rule as UltronBuff; a missing resource execution returns null before
			// the cube drop is touched.
			SetPlayerResourceCount setResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if(setResourceExecution == null)
				return null;

			int resultResourceCount = setResourceExecution.ResultResourceCount;
			int changeResourceCount = setResourceExecution.ChangeResourceCount;

			bool isMyPlayer = setResourceExecution.PlayerNo == Duel.MyPlayerNo;
			bool isMute = setResourceExecution.IsMuteGetResourceVoice;

			// The cube drop execution is fetched as well and its value discarded; only the
			// resource values reach the shot.
			PopExecution<DropCosmicCube>(execution.Executions);
			BattlefieldBoard powerBoard;
			if(isMyPlayer)
				powerBoard = DuelSceneMainModule.MyPlayerHUD;
			else
				powerBoard = DuelSceneMainModule.OpponentPlayerHUD;

			return new HeimdallTriggerShot(Trigger, From, Targets, resultResourceCount, changeResourceCount, isMute, powerBoard);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase SifAttack(TriggerExecution execution)
		{
			SortSlotList(From, Targets, SlotSortType.ClockWiseAroundOrigin);
			return new SifTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase HellstormDaimonHellstrom(TriggerExecution execution)
		{
			return new HellstormTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase TheCollectorGetResource(TriggerExecution execution)
		{
			// 트리거 페이로드

			// 1. 획득된 후의 자원 갯수
			// 2. 얼마나 자원을 획득했는 가
			SetPlayerResourceCount triggerSetResourceCount = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if(triggerSetResourceCount == null)
				return null;

			int resultResourceCount = triggerSetResourceCount.ResultResourceCount;
			int changeResourceCount = triggerSetResourceCount.ChangeResourceCount;

			bool isMyPlayer = triggerSetResourceCount.PlayerNo == Duel.MyPlayerNo;
			BattlefieldBoard powerBoard;
			if(isMyPlayer)
				powerBoard = DuelSceneMainModule.MyPlayerHUD;
			else
				powerBoard = DuelSceneMainModule.OpponentPlayerHUD;

			// A change of zero counts as an increase because the test is >= 0: -2 gives false, 0
			// and 3 give true.
			bool isIncrease = triggerSetResourceCount.ChangeResourceCount >= 0;
			bool isMute = triggerSetResourceCount.IsMuteGetResourceVoice;

			return new TheCollectorTriggerShot(Trigger, From, isIncrease ,isMyPlayer, powerBoard, resultResourceCount, changeResourceCount, isMute);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase DestroyerBeam(TriggerExecution execution)
		{
			// The beam plays only if some SetCharacterHp is among the executions; Any over an
			// empty list is false, so no executions means no shot.
			if(!execution.Executions.Any(exec => exec is SetCharacterHp))
				return null;

			return new DestroyerTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase AncientOneYaoMagic(TriggerExecution execution)
		{
			return new AncientOneYaoTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase HeladCurseLeaders(TriggerExecution execution)
		{
			// Passes LeaderTargets instead of Targets, so the shot is aimed at leaders;
			// BaronMordoLeaderDamage and EnchantressLeaderHeal do the same.
			return new HelaTriggerShot(Trigger, From, LeaderTargets);
		}

		[ShotAttribute(RequiredExecutionType.AgentMoveOn3DBoard)]
		private TriggerShotBase GhostRiderAttack(TriggerExecution execution)
		{
			// The end slot index is 9 plus the first target's column, so a first target in column
			// 2 gives slot index 11; Targets must not be empty.
			int targetColumn = Targets[0].Column;
			int endIndex = 9 + targetColumn;

			List<Slot> allTargets = new List<Slot>();
			foreach(Slot target in Targets)
			{
				// Only targets that hold a character and lie on a side other than the triggering
				// player's are kept.
				if(target.Character != null && target.PlayerNo != execution.PlayerNo)
					allTargets.Add( target );
			}

			Slot lastSlot = BattlefieldModule.GetSlotBySlotIndex(endIndex);

			// The kept targets are ordered by nearness to the end slot, not to From.
			SortSlotList(lastSlot, allTargets, SlotSortType.NearFromOrigin);
			return new GhostRiderTriggerShot(Trigger, From, allTargets, lastSlot, false);
		}

		[ShotAttribute(RequiredExecutionType.AgentMoveOn3DBoard)]
		private TriggerShotBase AntManAttack(TriggerExecution execution)
		{
			return new AntManTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private TriggerShotBase HelaLeaderSkill(TriggerExecution execution)
		{
			// Hands the shot the whole execution list and Duel; neither Trigger nor Targets is
			// passed.
			return new HelaLeaderSkillShot(Duel, execution.Executions);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase SurturLeaderSkill(TriggerExecution execution)
		{
			return new SurturLeaderSkillShot(execution.PlayerNo, Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.Multiple)]
		private TriggerShotBase YmirLeaderSkill(TriggerExecution execution)
		{
			// Trigger data is looked up by TriggerType.LeaderSkill and the source card name, and
			// passed alongside the shared Trigger and Targets.
			var triggerData = GetTriggerData(TriggerType.LeaderSkill, execution.SourceCardName);
			return new YmirLeaderSkillShot(execution.PlayerNo, triggerData, Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.MoveCharacter)]
		private TriggerShotBase RhinoDash_Remake(TriggerExecution execution)
		{
			List<SetSlotCondition> slotConditionExecutions = FindExecutions<SetSlotCondition>(execution.Executions);
			// Only a null result is rejected; an empty list passes and gives the shot an empty
			// slot list.
			if(slotConditionExecutions == null)
				return null;

			List<Slot> afterSlotList = new List<Slot>();
            // Each SetSlotCondition's SlotEnum is mapped to its board slot in list order; Targets
            // is not used.
            foreach (SetSlotCondition condition in slotConditionExecutions)
            {
                afterSlotList.Add(BattlefieldModule.GetSlot(condition.SlotEnum));
            }

			return new RhinoTriggerShot_Remake(Trigger, From, afterSlotList);
		}

		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState, RequiredExecutionType.Multiple)]
		private TriggerShotBase CleaShield(TriggerExecution execution)
		{
			// All ConditionTriggerExecution entries are fetched for the shot; when there are none,
			// null is returned. DoctorStrangeShield and EbonyMawSlience follow the same rule.
			List<ConditionTriggerExecution> executions = PopExecutions<ConditionTriggerExecution>(execution.Executions);
			
			if( executions.Count == 0)
				return null;
			
			return new CleaShieldStartTriggerShot(Trigger, From, Targets, executions, Duel);
		}

		/// <summary>
		/// Takes a ConditionTriggerExecution rather than a TriggerExecution. A Remove status yields
		/// the generic PlayRemoveConditionActionShot; any other status plays the shield shot keyed
		/// by the condition id.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState, RequiredExecutionType.Multiple)]
		private TriggerShotBase CleaShieldRecover(ConditionTriggerExecution execution)
		{
			if (execution.ConditionStatus == ConditionStatus.Remove)
				return new PlayRemoveConditionActionShot(execution);

			return new CleaShieldShot(Trigger, From, Targets, execution.ConditionId);
		}
	
		[ShotAttribute(RequiredExecutionType.Multiple)]
		private TriggerShotBase ValkyrieActionCardTaunt(TriggerExecution execution)
		{		
			// Reads the factory's Executions member, not execution.Executions, to find the
			// UseActionCard; the shot targets only the slot the action card was used on, and a
			// card with no slot gives null.
			UseActionCard execUseActionCard = FindExecution<UseActionCard>(Executions);
			if (execUseActionCard == null)
				return null;

			if (!execUseActionCard.SlotEnum.HasValue)
				return null;

			Slot slotTarget = BattlefieldModule.GetSlot(execUseActionCard.SlotEnum.Value);

			return new ValkyrieTriggerShot(Trigger, From, new List<Slot>() { slotTarget });
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase BaronMordoLeaderDamage(TriggerExecution execution)
		{
			return new BaronMordoTriggerShot_Remake(Trigger, From, LeaderTargets);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard)]
		private TriggerShotBase SimpleWhiteBlink(TriggerExecution execution)
		{
			return new SimpleWhiteBlinkTriggerShot(From);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase SimpleSelfHeal(TriggerExecution execution)
		{
			return new SimpleHealTriggerShot(Trigger, From);
		}

		/// <summary>
		/// Passes the resource execution itself rather than its separate values, as
		/// MistyNightGatherResource and BlackCatGatherResource also do.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.Comment)]
		private TriggerShotBase FoggyNelsonGatherResource(TriggerExecution execution)
		{
			// 트리거 페이로드
			SetPlayerResourceCount getResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if(getResourceExecution == null)
				return null;

			return new FoggyNelsonGatherResourceTriggerShot(Trigger, From, getResourceExecution);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard, RequiredExecutionType.SendAreaToPresentation, RequiredExecutionType.ChangeTileMovableState)]
		private TriggerShotBase BaronZemoBreakSlots(TriggerExecution execution)
		{
			return new BaronZemoBreakSlotTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentHealOn3DBoard)]
		private TriggerShotBase NightNurseHealNearby(TriggerExecution execution)
		{
			return new NightNurseHealNearbyTriggerShot(Trigger, From, Targets);
		}

		/// <summary>
		/// Both Targets and LeaderTargets go to the shot, together with the source card's id and
		/// name.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase BlackPantherReflectAttack(TriggerExecution execution)
		{
			int cardDescId = execution.SourceCardId;
			string triggerName = execution.SourceCardName;
			return new BlackPantherReflectAttackTriggerShot(Trigger, From, Targets, LeaderTargets, cardDescId, triggerName);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase MariaHillBuffTargets(TriggerExecution execution)
		{
			return new BuffTargetsTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard, RequiredExecutionType.SendAreaToPresentation, RequiredExecutionType.ChangeTileMovableState, RequiredExecutionType.Multiple)]
		private TriggerShotBase DoctorStrangeShield(TriggerExecution execution)
		{
			List<ConditionTriggerExecution> executions = PopExecutions<ConditionTriggerExecution>(execution.Executions);

			if( executions.Count == 0)
				return null;

			return new DoctorStrangeShieldStartTriggerShot(Trigger, From, Targets, executions, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard, RequiredExecutionType.SendAreaToPresentation, RequiredExecutionType.Multiple)]
		private TriggerShotBase DoctorStrangeShieldRecover(ConditionTriggerExecution execution)
		{
			if (execution.ConditionStatus == ConditionStatus.Remove)
				return new PlayRemoveConditionActionShot(execution);

			return new DoctorStarngeShieldShot(Trigger, From, Targets, execution.ConditionId);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase RonanSelfBlueBuff(TriggerExecution execution)
		{
			// Ronan, Captain Gallenia, Luke Cage and NoxSelfNavyBuff share one self-buff shot
			// played on From alone.
			return new SelfBuffTriggerShot(Trigger, From);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase CaptainGalleniaSelfOrangeBuff(TriggerExecution execution)
		{
			return new SelfBuffTriggerShot(Trigger, From);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase LukeCageSelfOrangeBuff(TriggerExecution execution)
		{
			return new SelfBuffTriggerShot(Trigger, From);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase WhiteTigerAttackTwice(TriggerExecution execution)
		{
			return new WhiteTigerAttackTwiceTriggerShot(Trigger, From);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase NightmareDebuff(TriggerExecution execution)
		{
			return new NightmareDebuffTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentHealOn3DBoard)]
		private TriggerShotBase EnchantressLeaderHeal(TriggerExecution execution)
		{
			return new EnchantressLeaderHealTriggerShot(Trigger, From, LeaderTargets);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase RadioactiveWarningStart(TriggerExecution execution)
		{
			return new RadioactiveWarningStartTriggerShot(Trigger, Targets);		
		}

		/// <summary>
		/// Same Remove rule as CleaShieldRecover; any other status builds a damage shot labelled
		/// with a group name and ShotGroupType.PlayParallel. SilenceCharacter and
		/// YmirLeaderSkillConditionChanged set their own group names the same way.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.AgentMuitlTiming)]
		private TriggerShotBase RadioactiveWarningEachTurn(ConditionTriggerExecution execution)
		{
			if(execution.ConditionStatus == ConditionStatus.Remove)
				return new PlayRemoveConditionActionShot(execution);
			
			RadioactiveWarningEachTurnTriggerShot shot = new RadioactiveWarningEachTurnTriggerShot(Trigger, Targets);
			shot.ShotGroupName = "RadioactiveWarningDamage";
			shot.ShotGroupType = ShotGroupType.PlayParallel;
			
			return shot;		
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform)]
		private TriggerShotBase MistyNightGatherResource(TriggerExecution execution)
		{
			SetPlayerResourceCount getResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if(getResourceExecution == null)
				return null;

			return new MistyNightGatherResourceTriggerShot(Trigger, From, Targets, getResourceExecution);
		}
      
		[ShotAttribute(RequiredExecutionType.AgentDebuffOn3DBoard)]
		private TriggerShotBase SandManDebuff_Remake(TriggerExecution execution)
		{
			return new SandManDebuffTriggerShot(Trigger, From, Targets);
		}      

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase SmartMissile_Remake(TriggerExecution execution)
		{
			return new SmartMissileTriggerShot_Remake(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform)]
		private TriggerShotBase BlackCatGatherResource(TriggerExecution execution)
		{
			SetPlayerResourceCount getResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if(getResourceExecution == null)
				return null;
			
			return new BlackCatGatherResourceTriggerShot(Trigger, From, Targets, getResourceExecution);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard, RequiredExecutionType.Multiple)]
		private TriggerShotBase SupressiveFire_Remake(TriggerExecution execution)
		{
			// No count check here: the shot receives the condition list even when it is empty.
			List<ConditionTriggerExecution> conditionList = PopExecutions<ConditionTriggerExecution>(execution.Executions);

			return new SupressiveFireTriggerShot(Trigger, Targets, conditionList, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.AgentDamageOn3DBoard, RequiredExecutionType.Multiple)]
		private TriggerShotBase SupressiveFireConditionHandler(ConditionTriggerExecution execution)
		{
			if(execution.ConditionStatus == ConditionStatus.Remove)
				return new PlayRemoveConditionActionShot(execution);

			return new SupressiveFireConditionHandlerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase NoxSelfNavyBuff(TriggerExecution execution)
		{
			return new SelfBuffTriggerShot(Trigger, From);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private TriggerShotBase TonyStarkTransform(TriggerExecution execution)
		{
			// Neither result is checked, so the shot can receive a null transform and an empty
			// cube list.
			TransformCharacter transformExecution = PopExecution<TransformCharacter>(execution.Executions);

			List<DropCosmicCube> dropCubeExecution = PopExecutions<DropCosmicCube>(execution.Executions);
			return new TonyStarkTransformTriggerShot(Duel, Trigger, From, Targets, dropCubeExecution, transformExecution);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase WinterSoldierBoom_Remake(TriggerExecution execution)
		{
			return new WinterSoldierBoomTriggerShot_Remake(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase MeteorStrike_Remake(TriggerExecution execution)
		{
			return new MeteorStrikeTriggerShot_Remake(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private TriggerShotBase TacticalRetrieval_Remake(TriggerExecution execution)
		{
			// 트리거 페이로드
			SetPlayerResourceCount getResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if(getResourceExecution == null)
				return null;

			DropCosmicCube dropExecs = PopExecution<DropCosmicCube>(execution.Executions);
			if(dropExecs == null)
				return null;

			// The drop's SlotEnum is resolved to its board slot, which the shot receives together
			// with the drop execution itself.
			Slot dropSlot = BattlefieldModule.GetSlot(dropExecs.SlotEnum);

			return new TacticalRetrievalTriggerShot_Remake(Trigger, Targets, getResourceExecution, dropSlot, dropExecs, Duel);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.Multiple)]
		private TriggerShotBase BlackWidowDiscardCard(TriggerExecution execution)
		{
			DiscardCard discardExecution = FindExecution<DiscardCard>(execution.Executions);
			if(discardExecution == null)
				return null;

			PlayerNo playerNo = discardExecution.PlayerNo;
			// isOpponent compares with DuelSceneMainModule.MyPlayerNo, whereas most methods here
			// use Duel.MyPlayerNo.
			bool isOpponent = playerNo != DuelSceneMainModule.MyPlayerNo;

			List<Transform> targetTransform = new List<Transform>();

			// The comparison is against the enum's zero value; for any other player the shot gets
			// an empty transform list.
			if(playerNo == 0)
			{
				targetTransform = FindCardTransform(discardExecution.CardIdList);
			}

			return new BlackWidowDiscardTriggerShot(Trigger, From, targetTransform, isOpponent);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard, RequiredExecutionType.SendAreaToPresentation)]
		private TriggerShotBase SquirrelGirlBattleLineAttack(TriggerExecution execution)
		{
			// The target leader belongs to the side opposite the triggering player: when that
			// opposite player is the local one, MyLeader is used, otherwise OpponentLeader.
			PlayerNo otherPlayerNo = execution.PlayerNo.GetOppositePlayerNo();

			Leader targetLeader;
			if(otherPlayerNo == this.Duel.MyPlayerNo)
				targetLeader = this.BattlefieldModule.MyLeader;
			else
				targetLeader = this.BattlefieldModule.OpponentLeader;

			return new SquirrelGirlBattleLineAttackTriggerShot(Trigger, From, targetLeader, execution);
		}

		[ShotAttribute(RequiredExecutionType.AgentMuitlTiming)]
		private TriggerShotBase SilenceCharacter(ConditionTriggerExecution execution)
		{
			if(execution.ConditionStatus == ConditionStatus.Remove)
				return new PlayRemoveConditionActionShot(execution);

			SilenceCharacterTriggerShot shot = new SilenceCharacterTriggerShot(Trigger, Targets, execution.ConditionId);

			shot.ShotGroupName = "SilenceCharacter";
			shot.ShotGroupType = ShotGroupType.PlayParallel;

			return shot;
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase SpiderWomanShootThunder(TriggerExecution execution)
		{
			return new SpiderWomanTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase ScorpionPoison(TriggerExecution execution)
		{
			return new ScorpionPoisonTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private TriggerShotBase SpiderManWebShootToCard(TriggerExecution execution)
		{
			// The card to aim at comes from a HandCardCardAvailableUIExecution; its transform is
			// passed on as returned, which may be null.
			HandCardCardAvailableUIExecution targetExec = FindExecution<HandCardCardAvailableUIExecution>(execution.Executions);
			if(targetExec == null)
				return null;

			Transform target = FindCardTransform(targetExec.TargetCardId);

			return new SpiderManWebShootToCardTriggerShot(Trigger, From, target);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private TriggerShotBase SpiderManBindCard(HandCardUIExecution execution)
		{
			int sourceCardId;
			int targetCardId;

			// When IsAdd is false the removal is played at once through ConditionPresentation and
			// null is returned, so that call is the whole effect.
			if(execution.IsAdd == false)
			{
				targetCardId = execution.TargetCardId;
				sourceCardId = execution.SourceCardId;
				ConditionPresentation.PlayRemoveUiConditionAction(sourceCardId, targetCardId);
				return null;
			}

			targetCardId = execution.TargetCardId;
			sourceCardId = execution.SourceCardId;

			// On add, a card with no transform gives null.
			Transform target = FindCardTransform(execution.TargetCardId);
			if(target == null)
				return null;

			return new SpiderManBindCardTriggerShot(Trigger, target, sourceCardId, targetCardId);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase HulkMeleeAttack(TriggerExecution execution)
		{
			MeleeAttackType weaponType = MeleeAttackType.Sword;
			return new HulkMeleeAttackTriggerShot(Trigger, From, Targets, execution, weaponType);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private TriggerShotBase CalamitousPortal_Remake(TriggerExecution execution)
		{
			// Removals and recruits are both required; if removals exist but recruits do not, null
			// is returned after the removals were already fetched.
			List<RemoveCharacter> removeExecutions = PopExecutions<RemoveCharacter>(execution.Executions);
			if(removeExecutions.Count == 0)
				return null;

			List<RecruitCharacterScript> recruitExecutions = PopExecutions<RecruitCharacterScript>(execution.Executions);
			if(recruitExecutions.Count == 0)
				return null;

			// Each recruit's SlotEnum is mapped to its board slot, keyed by that enum for the
			// shot.
			EnumDictionary<SlotEnum, Slot> recruitSlots = new EnumDictionary<SlotEnum, Slot>();
			foreach( RecruitCharacterScript exec in recruitExecutions )
			{
				recruitSlots.Add(exec.SlotEnum, BattlefieldModule.GetSlot(exec.SlotEnum));
			}

			return new CalamitousPortalTriggerShot_Remake(Trigger, Targets, recruitExecutions, recruitSlots, Duel, removeExecutions);
		}

		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState, RequiredExecutionType.SendAreaToPresentation)]
		private TriggerShotBase ShadowStrike_Remake(TriggerExecution execution)
		{
			// The RemoveLibraryCard execution is required; its card id gives the CardDesc the shot
			// shows.
			RemoveLibraryCard removeExec = PopExecution<RemoveLibraryCard>(execution.Executions);
			if(removeExec == null)
				return null;

			CardDesc cardDesc = Duel.FindCardDesc(removeExec.CardId);

			List<Leader> targetLeaderList = new List<Leader>();
			// The list holds only the triggering player's own leader: the local leader when the
			// execution is the local player's, otherwise the opponent's.
			bool isMyPlayer = execution.PlayerNo == Duel.MyPlayerNo;
			targetLeaderList.Add(isMyPlayer ? this.BattlefieldModule.MyLeader : this.BattlefieldModule.OpponentLeader);

			return new ShadowStrikeTriggerShot(Trigger, removeExec.PlayerNo, cardDesc, targetLeaderList, isMyPlayer);
		}

		[ShotAttribute(RequiredExecutionType.AgentDebuffOn3DBoard, RequiredExecutionType.ChangeTileMovableState, RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase PhalanxVirus_Remake(TriggerExecution execution)
		{
			return new PhalanxVirusTriggerShot_Remake(Trigger, Targets, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard, RequiredExecutionType.Multiple)]
		private TriggerShotBase YmirLeaderSkillConditionChanged(ConditionTriggerExecution execution)
		{
			if(execution.ConditionStatus == ConditionStatus.Remove)
				return new PlayRemoveConditionActionShot(execution);

			int conditionId = execution.ConditionId;

			YmirLeaderSkillConditionChangedShot shot = new YmirLeaderSkillConditionChangedShot(Trigger, Targets, conditionId);
			shot.ShotGroupName = "YmirLeaderSkill";
			shot.ShotGroupType = ShotGroupType.PlayParallel;

			return shot;
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase ShouLaoFireRow(TriggerExecution execution)
		{
			SortSlotList(From, Targets, SlotSortType.Row);
			return new ShouLaoTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard, RequiredExecutionType.Multiple, RequiredExecutionType.PlayResourceIconChangeTransform)]
		private TriggerShotBase BruceBannerTransform(TriggerExecution execution)
		{
			// The resource comes first, then the transform; a missing transform returns null after
			// the resource has already been fetched.
			SetPlayerResourceCount setResourceExecution = PopExecution<SetPlayerResourceCount>(execution.Executions);
			if (setResourceExecution == null)
				return null;

			TransformCharacter transformExecution = PopExecution<TransformCharacter>(execution.Executions);
			if (transformExecution == null)
				return null;

			return new BruceBannerTransformTriggerShot(Trigger, From, setResourceExecution, Duel, transformExecution);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard, RequiredExecutionType.ChangeTileMovableState)]
		private TriggerShotBase FlamesOfTheFaltin(TriggerExecution execution)
		{
			return new FlamesOfTheFaltineTriggerShot_Remake(this.Trigger, Targets, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase ManApeMeleeAttack(TriggerExecution execution)
		{
			MeleeAttackType weaponType = MeleeAttackType.Sword;
			return new ManApeMeleeAttackTriggerShot(Trigger, From, Targets, execution, weaponType);
		}

		/// <summary>
		/// The attribute here also sets Order = 1, the only method in the class to do so; a
		/// SwapCharacter execution is required.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.SendAreaToPresentation, Order = 1)]
		private TriggerShotBase NovaBreakBattleLine(TriggerExecution execution)
		{
			SwapCharacter swapexecution = PopExecution<SwapCharacter>(execution.Executions);
			if(swapexecution == null)
				return null;

			return new NovaBreakBattleLineTriggershot(Trigger, From, Targets, swapexecution, execution);
		}

		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState, RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase DormammuSilenceTargets(TriggerExecution execution)
		{
			return new DormammuSilenceTargetsTriggerShot(Trigger, From, Targets, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear, RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.Multiple)]
		private TriggerShotBase UltronSummonBotOnHit(TriggerExecution execution)
		{
			// RecruitCharacterScript and RegisterTokenCard executions are collected first and
			// removed in a second loop, because removing from a List while a foreach walks it
			// throws InvalidOperationException.
			List<IExecution> executlions = new List<IExecution>();
			foreach( IExecution exec in execution.Executions )
			{
				if( exec is RecruitCharacterScript || exec is RegisterTokenCard )
				{
					executlions.Add( exec );
				}
			}

			foreach( IExecution exec in executlions )
			{
				execution.Executions.Remove( exec );
			}

			// The shot gets the collected executions in their original order; all other entries
			// stay in the list.
			return new UltronSummonBotOnHitTriggerShot(Trigger, From, Targets, executlions, Duel);
		}

		[ShotAttribute(RequiredExecutionType.ChangeTileMovableState, RequiredExecutionType.Multiple)]
		private TriggerShotBase OdinBattleLineTaunt(TriggerExecution execution)
		{
			// At least one leader target is required, and only the first is used.
			if(LeaderTargets.Count == 0)
				return null;

			return new OdinBattleLineTauntTriggerShot(Trigger, From, LeaderTargets[0]);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard, RequiredExecutionType.ChangeTileMovableState)]
		private TriggerShotBase OdinBattleLineTauntResolve(TriggerExecution execution)
		{
			// When LeaderTargets is empty, one leader is added to it: the opponent's leader if the
			// execution belongs to the other player, else the local leader. The addition stays in
			// the shared list for later readers.
			if(LeaderTargets.Count == 0)
				LeaderTargets.Add(execution.PlayerNo != BattlefieldModule.MyPlayerNo ? BattlefieldModule.OpponentLeader : BattlefieldModule.MyLeader);

			return new OdinBattleLineTauntResolveTriggerShot(Trigger, From, LeaderTargets[0], execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear, RequiredExecutionType.Multiple)]
		private TriggerShotBase AgamottoSummonToken(TriggerExecution execution)
		{
			// Target slots come from every RecruitCharacterScript found, mapped by SlotEnum.
			List<RecruitCharacterScript> tokenCharacters = FindExecutions<RecruitCharacterScript>(execution.Executions);
			if(tokenCharacters.Count == 0)
				return null;

			List<Slot> targetSlots = new List<Slot>();
			foreach( RecruitCharacterScript charScript in tokenCharacters )
			{
				targetSlots.Add(BattlefieldModule.GetSlot(charScript.SlotEnum));
			}

			List<IExecution>removeExeces = new List<IExecution>();
			List<IExecution>execs = execution.Executions;
			// Then every execution from the start of the list up to and including the first
			// RecruitCharacterScript is collected: for [A, B, Recruit1, C, Recruit2] that is A, B
			// and Recruit1, while C and Recruit2 stay.
			foreach( IExecution exec in execs )
			{
				removeExeces.Add(exec);
				if( exec is RecruitCharacterScript )
				{
					break;
				}				
			}

			// Removal runs in its own loop for the same reason as in UltronSummonBotOnHit.
			foreach( IExecution exec in removeExeces )
			{
				execution.Executions.Remove(exec);
			}

			return new AgamottoSummonTokenTriggerShot(Trigger, From, targetSlots, removeExeces, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentDisappear, RequiredExecutionType.PlayResourceIconChangeTransform)]
		private TriggerShotBase AgamottoCloneCombine(TriggerExecution execution)
		{
			RemoveCharacter removeExecution = PopExecution<RemoveCharacter>(execution.Executions);
			if(removeExecution == null)
				return null;

			return new AgamottoCloneCombineTriggerShot(Trigger, From, Targets, removeExecution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard, RequiredExecutionType.Multiple)]
		private TriggerShotBase ShuriBeamFirstHit(TriggerExecution execution)
		{
			// ShuriBeamFirstHit and ShuriBeamSecondHit differ only in the isFirst flag given to
			// ShuriBeamInner.
			return ShuriBeamInner(execution, true);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard, RequiredExecutionType.Multiple)]
		private TriggerShotBase ShuriBeamSecondHit(TriggerExecution execution)
		{
			return ShuriBeamInner(execution, false);
		}

		/// <summary>
		/// Shared body of both beam methods and carries no ShotAttribute itself. The beam origin
		/// comes from the original card id and the execution's LastPosition rather than From;
		/// without a SendTriggerEventCardOriginalId execution it returns null.
		/// </summary>
		private TriggerShotBase ShuriBeamInner(TriggerExecution execution, bool isFirst)
		{
			SendTriggerEventCardOriginalId getOriginalIdExecution = PopExecution<SendTriggerEventCardOriginalId>(execution.Executions);
			if(getOriginalIdExecution == null)
				return null;

			Slot beamSlot = GetFromSlot(getOriginalIdExecution.OriginalId, execution.LastPosition);

			return new ShuriBeamTriggerShot(Trigger, beamSlot, Targets, isFirst, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentHealOn3DBoard)]
		private TriggerShotBase CarnageDrainHps(TriggerExecution execution)
		{
			return new CarnageDrainHpsTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard, RequiredExecutionType.Multiple)]
		private TriggerShotBase MsGalleniaAttackSide(TriggerExecution execution)
		{
			return new MsGalleniaAttackSideTriggerShot(Trigger, From, Targets, execution, MeleeAttackType.Sword);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear)]
		private TriggerShotBase DailyStageDroneSuicideBombing(TriggerExecution execution)
		{
			return new DailyStageDroneSuicideBombingShot(Trigger, From, LeaderTargets);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase CaptainGalleniaLeaderSkill(TriggerExecution execution)
		{
			// The leader-skill methods from here on resolve the triggering player's leader through
			// GetLeader and pass it with Targets.
			Leader targetLeader = GetLeader(execution.PlayerNo);
			return new CaptainGalleniaLeaderSkillTriggerShot(Trigger, Targets, targetLeader);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase ThorLeaderSkill(TriggerExecution execution)
		{
			Leader targetLeader = GetLeader(execution.PlayerNo);
			return new ThorLeaderSkillTriggerShot(Trigger, Targets, targetLeader);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase ThanosLeaderSkill(TriggerExecution execution)
		{
			Leader targetLeader = GetLeader(execution.PlayerNo);
			return new ThanosLeaderSkillTriggerShot(Trigger, Targets, targetLeader);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear)]
		private TriggerShotBase WaspLeaderSkill(TriggerExecution execution)
		{
			Leader targetLeader = GetLeader(execution.PlayerNo);
			return new WaspLeaderSkillTriggerShot(Trigger, targetLeader);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private TriggerShotBase IronManLeaderSkill(TriggerExecution execution)
		{
			Leader targetLeader = GetLeader(execution.PlayerNo);
			return new IronManLeaderSkillShot(Trigger, targetLeader, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard, RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase VenomLeaderSkill(TriggerExecution execution)
		{
			Leader targetLeader = GetLeader(execution.PlayerNo);
			return new VenomLeaderSkillTriggerShot(Trigger, targetLeader, Targets);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform, RequiredExecutionType.AgentAppear, RequiredExecutionType.Multiple)]
		private TriggerShotBase SpiderManLeaderSkill(TriggerExecution execution)
		{
			// All resource executions are fetched; one is matched to the triggering player and one
			// to the opposite player. Find returns null when a side has none, so either value may
			// reach the shot as null.
			List<SetPlayerResourceCount> setResourceExecutions = PopExecutions<SetPlayerResourceCount>(execution.Executions);
			if(setResourceExecutions.Count == 0)
				return null;

			SetPlayerResourceCount myresourceExecution = setResourceExecutions.Find(t => t.PlayerNo == execution.PlayerNo);
			SetPlayerResourceCount oppositeRresourceExecution = setResourceExecutions.Find(t => t.PlayerNo == execution.PlayerNo.GetOppositePlayerNo());
			Leader targetLeader = GetLeader(execution.PlayerNo);

			return new SpiderManLeaderSkillTriggerShot(Trigger, targetLeader, myresourceExecution, oppositeRresourceExecution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase BlackPantherLeaderSkill(TriggerExecution execution)
		{
			Leader targetLeader = GetLeader(execution.PlayerNo);
			return new BlackPantherLeaderSkillTriggerShot(Trigger, targetLeader, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Multiple)]
		private TriggerShotBase ThunderBallBreakSlot(TriggerExecution execution)
		{
			return new ThunderBallTriggerShot(Trigger, From, Targets, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentDebuffOn3DBoard, RequiredExecutionType.Multiple)]
		private TriggerShotBase EbonyMawSlience(TriggerExecution execution)
		{
			List<ConditionTriggerExecution> conditionList = PopExecutions<ConditionTriggerExecution>(execution.Executions);

			if(conditionList.Count == 0)
				return null;

			return new EbonyMawSlienceTriggerShot(From, Targets, Trigger, conditionList, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentDebuffOn3DBoard)]
		private TriggerShotBase CorvusSwipeTargets(TriggerExecution execution)
		{
			return new CorvusTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.AgentCustomAnimatinoOn3DBoard, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase LeiKungFireProjectile(TriggerExecution execution)
		{
			return new LeiKungTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase BlackDwarfSelfHeal(TriggerExecution execution)
		{
			return new BlackDwarfTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDebuffOn3DBoard)]
		private TriggerShotBase BlackMambaDebuff(TriggerExecution execution)
		{
			return new BlackMambaTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear, RequiredExecutionType.AgentDisappear)]
		private TriggerShotBase BlackoutDisappear(TriggerExecution execution)
		{
			List<RemoveCharacter> removeExecutions = PopExecutions<RemoveCharacter>(execution.Executions);
			if(removeExecutions.Count == 0)
				return null;

			return new BlackoutTriggerShot(Trigger, From, Targets, removeExecutions);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase ProximaSpearAttack(TriggerExecution exectution)
		{
			return new ProximaTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase LeaderCombatToCharacter(TriggerExecution execution)
		{
			return new LeaderCombatToCharacterTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase UlyssesKlawLeaderCombatToCharacter(TriggerExecution execution)
		{
			return new UlyssesKlawTriggerShot(From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase OutsideTheBox(TriggerExecution execution)
		{
			// isOpponent is true when the triggering player is not the local one; the shown name
			// comes from the CardDesc of the source card id.
			bool isOpponent = DuelSceneMainModule.MyPlayerNo != execution.PlayerNo;
			int cardDescId = execution.SourceCardId;
			string tiggerName = Duel.FindCardDesc(cardDescId).Name;

			return new OutsideTheBoxTriggerShot(Trigger, tiggerName, isOpponent);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear, RequiredExecutionType.Comment)]
		private TriggerShotBase OutsideTheBoxTriggerCard(TriggerExecution execution)
		{
			// Plays only for the local player, since the hand card object comes from
			// MyPlayerHandModule; a missing RecruitCharacter or another player's trigger gives
			// null.
			RecruitCharacter recruitExecution = FindExecution<RecruitCharacter>(execution.Executions);
			if(recruitExecution == null)
				return null;

			if(execution.PlayerNo != DuelSceneMainModule.MyPlayerNo)
				return null;

			GameObject handCard = MyPlayerHandModule.GetCardObject(recruitExecution.CardId);
			return new OutsideTheBoxTriggerCardShot(Trigger, handCard, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase UltronStyleDistributedProcessing(TriggerExecution execution)
		{
			return new UltronStyleDistributedProcessingTriggerShot(Trigger, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard, RequiredExecutionType.Comment)]
		private TriggerShotBase BoxofScraps(TriggerExecution execution)
		{
			// The cube drop may be null and is passed as it is, with the triggering player's
			// number and whether that player is the local one.
			DropCosmicCube dropCubeExection = PopExecution<DropCosmicCube>(execution.Executions);
			bool isMyPlayer = execution.PlayerNo == BattlefieldModule.MyPlayerNo;
			return new BoxofScrapsTriggerShot(Trigger, Targets, dropCubeExection, isMyPlayer, execution.PlayerNo);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear, RequiredExecutionType.AgentDisappear, RequiredExecutionType.Comment)]
		private TriggerShotBase ThunderGodsDescent(TriggerExecution execution)
		{
			// Picks the shot by ActionType: TokenRecruit gets an argument-less recruit shot,
			// DisapearCharacter a shot on the first target; any other action type yields null.
			switch( execution.ActionType )
			{
				case ActionType.TokenRecruit:
					return new ThunderGodsDescentRecruitTriggerShot();
				case ActionType.DisapearCharacter:
					return new ThunderGodsDescentTriggerShot(Trigger, Targets[0], execution, Duel);
			}
			return null;
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase SpiderManPunkBlockAttack(ConditionTriggerExecution execution)
		{
			if(execution.ConditionStatus == ConditionStatus.Remove)
				return new PlayRemoveConditionActionShot(execution);

			return new SpiderManPunkBlockAttackTriggerShot(Trigger, From);
		}

		[ShotAttribute(RequiredExecutionType.SendAreaToPresentation, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase MentalSubjugation(TriggerExecution execution)
		{
			// Two action types map to two shot classes on the same Targets; every other action
			// type returns null.
			if(execution.ActionType == ActionType.SendAreaToPresentation)
				return new MentalSubjugationChangeAttackHpTriggerShot(Trigger, Targets);
			else if(execution.ActionType == ActionType.Damage)
				return new MentalSubjugationDamageTriggerShot(Trigger, Targets);
			return null;
		}

		[ShotAttribute(RequiredExecutionType.PlayingDirectionOfArrowAsBackward)]
		private TriggerShotBase RewindTime(TriggerExecution execution)
		{
			return new RewindTimeTriggerShot(Trigger, Targets, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform)]
		private TriggerShotBase BackInCryostasis(TriggerExecution execution)
		{
			List<SetPlayerResourceCount> setResourceExecutions = PopExecutions<SetPlayerResourceCount>(execution.Executions);

			return new BackInCryostasisTriggerShot(Trigger, Targets, setResourceExecutions, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentDebuffOn3DBoard)]
		private TriggerShotBase StunningVisualEffects(TriggerExecution execution)
		{
			return new StunningVisualEffectsTriggerShot(Trigger, Targets, execution, Duel);
		}

		[ShotAttribute(RequiredExecutionType.PlayResourceIconChangeTransform)]
		private TriggerShotBase StunningVisualEffectsSlotBomb(ConditionTriggerExecution execution)
		{
			// Every status other than Add, not only Remove, plays the removal shot, timed by the
			// BombRemoveDuration entry of Trigger.TriggerTiming; a missing key makes the
			// Dictionary indexer throw KeyNotFoundException.
			if(execution.ConditionStatus != ConditionStatus.Add)
			{
				Dictionary<string, float> triggerTiming = Trigger.TriggerTiming;
				return new PlayRemoveConditionActionShot(execution, triggerTiming["BombRemoveDuration"]);
			}

			int? sourceCardId = execution.SourceCardId;
			if(sourceCardId == null)
				return null;

			// The local-side test uses the source card's controller from Duel.GetController; a
			// null SourceCardId gives no shot.
			PlayerNo playerno = Duel.GetController(sourceCardId.Value);

			bool isMyPlayer = playerno == Duel.MyPlayerNo;
			return new StunningVisualEffectsSlotBombShot(Trigger, Targets, isMyPlayer, execution);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear, RequiredExecutionType.AgentDisappear)]
		private TriggerShotBase LostPowerSource(TriggerExecution execution)
		{
			// Three ActionTypes pick three shots; the RemoveCharacterTrigger and Condition
			// branches both fetch every ConditionTriggerExecution, but only the first passes them
			// on.
			switch( execution.ActionType )
			{
				//연출 표시
				case ActionType.SendAreaToPresentation:
					return new LostPowerSourceTriggerShot_Start(Trigger, Targets);
				//연출 종료
				case ActionType.RemoveCharacterTrigger:
					List<ConditionTriggerExecution> removeExecutions = PopExecutions<ConditionTriggerExecution>(execution.Executions);
					return new LostPowerSourceTriggerShot_RemoveTrigger(Trigger, Targets, removeExecutions, Duel);
				case ActionType.Condition:
					//Buff 또는 Debuff 연출
					PopExecutions<ConditionTriggerExecution>(execution.Executions);
					return new LostPowerSourceTriggerShot_Buff(Trigger, Targets);
			}

			return null;
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.AgentDamageOn3DBoard, RequiredExecutionType.Multiple)]
		private TriggerShotBase QuakeDebuff(TriggerExecution execution)
		{
			List<ConditionTriggerExecution> conditionList = PopExecutions<ConditionTriggerExecution>(execution.Executions);
			return new QuakeTriggerShot(Trigger, From, Targets, conditionList, Duel);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase AbominationBuffAndAttack(TriggerExecution execution)
		{
			switch( execution.ActionType )
			{
				case ActionType.AbominationAttackEnhance:
					return new AbominationBuffTriggerShot(Trigger, From);
				case ActionType.AbominationAction:
					return new AbominationAttackTriggerShot(Trigger, From, LeaderTargets);
			}
			return null;
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard, RequiredExecutionType.ChangeTileMovableState)]
		private TriggerShotBase IronManBlackGoldConditionChange(ConditionTriggerExecution exec)
		{
			// Only the Activate status plays; Add and Remove return null with no removal shot, and
			// BuckyBarnesImmortalWhileCharge follows the same rule.
			if (exec.ConditionStatus == ConditionStatus.Activate)
				return new IronManBlackGoldTriggerShot(Trigger, From, Targets);

			return null;
		}

		[ShotAttribute(RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase HulkMaestroAttackAround(TriggerExecution exec)
		{
			return new HulkMaestroAttackAroundTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear, RequiredExecutionType.AgentCustomAnimatinoOn3DBoard)]
		private TriggerShotBase CallHulkbusterArmor(TriggerExecution exec)
		{
			// Without a transform execution a plain buff shot plays on Targets with a null origin
			// slot.
			TransformCharacter transformCharacter = PopExecution<TransformCharacter>(exec.Executions);
			if (transformCharacter == null)
				return new BuffTargetsTriggerShot(Trigger, null, Targets);

			// The target info matching the transform's target character is searched; the HasValue
			// test keeps entries without a character id from matching. No match, or a match
			// without a slot, gives null.
			TargetInfo target = 
				exec.Targets.Find(t => 
				t.CharacterId == transformCharacter.TargetCharacterId && t.CharacterId.HasValue);

			if (target == null || !target.SlotEnum.HasValue)
				return null;

			Slot fromSlot = BattlefieldModule.GetSlot(target.SlotEnum.Value);
			return new CallHulkbusterArmorTriggerShot(
				Duel, 
				Trigger, 
				fromSlot,
				transformCharacter
				);
		}

		
		/// <summary>
		/// Both handled action types build one DeathTriggerTargetInfo per distinct character id in
		/// exec.Targets, file under it the executions aimed at that character, and pull those
		/// executions out of exec.Executions before building the shot.
		/// </summary>
		[ShotAttribute(RequiredExecutionType.AgentMuitlTiming)]
		private TriggerShotBase DeathExhaustCharacter(TriggerExecution exec)
		{
			if(exec.ActionType == ActionType.ChargeCharacter)
			{
				// Targets without a character id are skipped and repeated ids kept once, so ids 5,
				// 5 and 7 give two entries.
				Dictionary<int, DeathTriggerTargetInfo> cardDict = new Dictionary<int, DeathTriggerTargetInfo>();
				foreach( TargetInfo ti in exec.Targets )
				{
					int? cardId = ti.CharacterId;
					if( cardId == null )
						continue;

					int cardIdAsInt = cardId.Value;
					if( cardDict.ContainsKey(cardIdAsInt) )
						continue;

					cardDict[cardIdAsInt] = new DeathTriggerTargetInfo(null, new List<IExecution>());
				}

				// Plain and parallel gradient executions are filed under their CardID; an id not
				// among the targets makes the Dictionary indexer throw KeyNotFoundException.
				foreach( IExecution ex in exec.Executions )
				{
					SetCharacterGradient setGradients = ex as SetCharacterGradient;
					if( setGradients != null )
					{
						cardDict[setGradients.CardID].Executions.Add(ex);
					}

					SetCharacterGradientParallel setParallelGradients = ex as SetCharacterGradientParallel;
					if( setParallelGradients != null )
					{
						cardDict[setParallelGradients.CardID].Executions.Add(ex);
					}
				}

				//캐릭터 위치에 대한 연출과 그에 따른 표현을 실행 연출에서 제거한다.
				foreach( int cardId in cardDict.Keys )
				{
					DeathTriggerTargetInfo info = cardDict[cardId];
					// Each entry's slot is found by card id on the board, then its executions are
					// removed from exec.Executions, a different collection from the dictionary
					// keys being enumerated.
					info.Slot = BattlefieldModule.GetSlot(cardId);
					foreach (var e in info.Executions)
						exec.Executions.Remove(e);
				}

				// The charge shot receives Duel; the removal shot built in the DeathAction branch
				// does not.
				List<DeathTriggerTargetInfo> infoList = cardDict.Values.ToList();
				return new DeathChargeTriggerShot(Trigger, From, Targets, infoList, Duel);
			}
			else if(exec.ActionType == ActionType.DeathAction)
			{
				Dictionary<int, DeathTriggerTargetInfo> cardDict = new Dictionary<int, DeathTriggerTargetInfo>();
				foreach( TargetInfo ti in exec.Targets )
				{
					if( ti.CharacterId == null )
						continue;

					int cardId = ti.CharacterId.Value;
					if(cardDict.ContainsKey(cardId) == true)
						continue;

					cardDict[cardId] = new DeathTriggerTargetInfo(null, new List<IExecution>());
				}

				foreach(IExecution ex in exec.Executions)
				{
					SetCharacterGradient setGradients = ex as SetCharacterGradient;
					if( setGradients != null )
					{
						cardDict[setGradients.CardID].Executions.Add(ex);
					}

					SetCharacterGradientParallel setParallelGradients = ex as SetCharacterGradientParallel;
					if( setParallelGradients != null )
					{
						cardDict[setParallelGradients.CardID].Executions.Add(ex);
					}

					// The DeathAction branch also files RemoveCharacter executions under their
					// CardId, so each character's removal moves into its info along with its
					// gradients.
					RemoveCharacter removeCharacter = ex as RemoveCharacter;
					if( removeCharacter != null )
					{
						cardDict[removeCharacter.CardId].Executions.Add(ex);
					}
				}

				foreach( int cardId in cardDict.Keys )
				{
					DeathTriggerTargetInfo info = cardDict[cardId];
					info.Slot = BattlefieldModule.GetSlot(cardId);
					foreach( IExecution e in info.Executions )
					{
						exec.Executions.Remove(e);
					}
				}

				List<DeathTriggerTargetInfo> infoList = cardDict.Values.ToList();
				return new DeathRemoveTriggerShot(Trigger, From, Targets, infoList);
			}
			// Any other action type gives no shot.
			return null;
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase CharacterCombatToCharacter(TriggerExecution exec)
		{
			return new CharacterCombatToCharacterTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentDisappear, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase YourFriendlyNeighbor(TriggerExecution exec)
		{
			ActionType actionType = exec.ActionType;
			// Only DisapearCharacter yields a shot; every other action type returns null.
			switch( actionType )
			{
				case ActionType.DisapearCharacter:
					return new YourFriendlyNeighborTriggerShot(Trigger, Targets, exec, Duel);
			}

			return null;
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.AgentAppear)]
		private TriggerShotBase InfinityThanosTransform(TriggerExecution execution)
		{
			// Without a transform execution the combined-willpower shot is played instead.
			// Otherwise the logic slot holding the transform card is found in Duel.Battlefield and
			// mapped by SlotEnum to the board slot, so FindSlot must locate the card.
			TransformCharacter getExecution = PopExecution<TransformCharacter>(execution.Executions);
			if (getExecution == null)
				return new CombinedWillpowerTriggerShot(Trigger, Targets);

			EvtaRel.Duel.Slot dimentionSlot = Duel.Battlefield.FindSlot(getExecution.TransformCardId);
			Slot slot = BattlefieldModule.GetSlot(dimentionSlot.SlotEnum);
			return new InfinityGauntletTransformTriggerShot(Trigger, slot, Duel, getExecution);
		}

		[ShotAttribute(RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.Multiple)]
		private TriggerShotBase ThanosWithInfinityGauntlet(TriggerExecution exec)
		{
			ActionType actionType = exec.ActionType;
			// DisapearCharacter plays the gauntlet shot, while SetCharacterHpByRatio plays the
			// same ThanosTriggerShot as ThanosMagic; other action types return null.
			switch( actionType )
			{
				case ActionType.DisapearCharacter:
					return new ThanosWithInfinityGauntletTriggerShot(Trigger, From, Targets, exec, Duel);
				case ActionType.SetCharacterHpByRatio:
					return new ThanosTriggerShot(Trigger, From, Targets);
			}

			return null;
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard)]
		private TriggerShotBase BuckyBarnesImmortalWhileCharge(ConditionTriggerExecution exec)
		{
			if (exec.ConditionStatus == ConditionStatus.Activate)
				return new SelfBuffTriggerShot(Trigger, From);

			return null;
		}

		[ShotAttribute(RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase BlackPantherManWithoutFear(TriggerExecution exec)
		{
			SortSlotList(From, Targets, SlotSortType.ClockWiseAroundOrigin);
			return new BlackPantherManWithoutFearTriggerShot(Trigger, From, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear, RequiredExecutionType.AgentOn3DBoard)]
		private TriggerShotBase BlackPantherModern(TriggerExecution exec)
		{
			// The first target is passed both as the end slot and inside the full Targets list, so
			// Targets must not be empty.
			Slot lastSlot = Targets[0];
			return new BlackPantherModernTriggerShot(Trigger, From, lastSlot, Targets);
		}

		[ShotAttribute(RequiredExecutionType.AgentBuffOn3DBoard, RequiredExecutionType.PlayResourceIconChangeTransform)]
		private TriggerShotBase KineticEnergy(TriggerExecution exec)
		{			
			// Like ValkyrieActionCardTaunt, reads the factory's Executions; the shot gets the
			// action card's slot and the slots BattlefieldModule reports as near it.
			UseActionCard execUseActionCard = FindExecution<UseActionCard>(Executions);
			if (execUseActionCard == null)			
				return null;

			if (!execUseActionCard.SlotEnum.HasValue)
				return null;

			Slot slot = BattlefieldModule.GetSlot(execUseActionCard.SlotEnum.Value);
			List<Slot> nearbySlots = BattlefieldModule.GetNearSlots(slot);

			return new KineticEnergyTriggerShot(Trigger, slot, nearbySlots);
		}

		[ShotAttribute(RequiredExecutionType.AgentAppear, RequiredExecutionType.AgentOn3DBoard, RequiredExecutionType.AgentDamageOn3DBoard)]
		private TriggerShotBase BlackPantherMWFLeaderSkill(TriggerExecution exec)
		{
			Leader targetLeader = GetLeader(exec.PlayerNo);
			return new BlackPantherMWFLeaderSkillTriggerShot(Trigger, targetLeader, Targets);
		}

		[ShotAttribute(RequiredExecutionType.Comment)]
		private TriggerShotBase SystemConditionPresentation(ConditionTriggerExecution execution)
		{
			// Dispatches on the condition's source card name; only LeaderDamageWhenCharacterLeave
			// is handled, and any other name gives null.
			string conditionName = execution.SourceCardName;
			switch( conditionName ) 
			{
				case "LeaderDamageWhenCharacterLeave":
					return LeaderDamageWhenCharacterLeave(execution);
			}

			return null;
		}

		/// <summary>
		/// Loads presentation data under one fixed key whatever the condition. Add plays the start
		/// shot; Activate plays damage from the first target's slot to that target player's leader;
		/// any other status returns null. On Activate the execution's Targets must be non-empty
		/// with its first SlotEnum set, or indexing and .Value throw.
		/// </summary>
		private TriggerShotBase LeaderDamageWhenCharacterLeave(ConditionTriggerExecution exec)
		{
			TriggerPresentationData conditionData;
			conditionData = CardDataRepository.GetTriggerPresentationData("SaturdayBaronMordoStage");

			if (exec.ConditionStatus == ConditionStatus.Add)
			{
				return new LeaderDamageWhenCharacterLeaveShot_Start(conditionData);
			}
			else if (exec.ConditionStatus == ConditionStatus.Activate)
			{
				TargetInfo tData = exec.Targets[0];
				Leader pLeader = BattlefieldModule.GetLeader(tData.PlayerNo);
				Slot pSlot = BattlefieldModule.GetSlot(tData.SlotEnum.Value);
				return new LeaderDamageWhenCharacterLeaveShot_OnDamage(conditionData, pSlot, pLeader);
			}

			return null;
		}
	}
}
