/*
 * Fills a reward progress panel from an Initialize message. It shows the clear count out of the
 * total, picks the star icon by the difficulty's name, and then sets up the gauges that Awake
 * collected. Every gauge except the last stands for one repeat period, and the last stands for the
 * completion reward. A shared currentSelected flag lets at most one gauge, across both passes,
 * become Current.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
  using static ZenviRen.Data.DB;
  public class SubMissionRewardUI : MVUIPartBehaviour
  {
    public class Initialize : MessageBase
    {
      public string Key { get; set; }

      public int ChapterIndex { get; set; }

      public StageDifficulty StageDifficulty { get; set; }

      public int ClearCount { get; set; }
      public int TotalCount { get; set; }
      public ProgressRewardData Rewards { get; set; }
      public ProgressRewardRow CollectionRow { get; set; }
      public string RewardImage { get; set; }
    }

    [SceneObject("./StarIcon")]
    StatusSelector subMissionSelector;

    [SceneObject("./Text_NumberOfCards")]
    Text subMissionCountText;

    /// <summary>
    /// Filled once in Awake. The last entry is kept for the completion reward.
    /// </summary>
    List<SpecialMissionCollectionGauge> starCollectionGaugeList;

    protected override void Awake()
    {
      base.Awake();
      starCollectionGaugeList = new List<SpecialMissionCollectionGauge>(GetComponentsInChildren<SpecialMissionCollectionGauge>());
    }

    [Handler]
    void OnHandler(Initialize msg)
    {
      int count = msg.ClearCount;
      subMissionCountText.CheckDefaultFont().text = string.Format("{0} / {1}", count, msg.TotalCount);
      subMissionSelector.Set(msg.StageDifficulty.ToString());

      bool currentSelected = false;

      int repeatIndex = 0;

      for (int i = 0; i < starCollectionGaugeList.Count - 1; i++)
      {
        // Period width is the period if one is set, otherwise max. Example: period 5 and count 12
        // give targets 2.4, 1.4 and 0.4 for gauges 0 to 2. The target is not capped at 1.
        int divider = msg.Rewards.period ?? msg.Rewards.max;
        int CollectTotal = (repeatIndex + 1) * divider;

        // The Max call keeps gauges beyond the current count at 0 instead of a negative value.
        int nonRepeatedCount = Mathf.Max(count - (repeatIndex * divider), 0);

        float nonRepeatedTarget = (float)nonRepeatedCount / divider;

        SpecialMissionCollectionGauge.RewardState state = SpecialMissionCollectionGauge.RewardState.Locked;

        if (msg.CollectionRow != null)
        {
          // A gauge counts as Received when its CollectTotal is below lastReward plus the period.
          // With lastReward 5 and period 5, gauge 0 (total 5) is Received and gauge 1 (total 10)
          // is not.
          int rewardedCount = msg.CollectionRow.lastReward + divider;

          if (CollectTotal < rewardedCount)
          {
            state = SpecialMissionCollectionGauge.RewardState.Received;
          }
          else if (CollectTotal >= rewardedCount)
          {
            // Among gauges that are not yet received, only the first full one becomes Current.
            // Later full gauges stay Locked.
            if (nonRepeatedTarget >= 1f)
            {
              if (!currentSelected)
              {
                state = SpecialMissionCollectionGauge.RewardState.Current;
                currentSelected = true;
              }
            }
          }
        }
        else
        {
          // With no collection row, only the first gauge can become Current.
          if (repeatIndex == 0)
          {
            if (nonRepeatedTarget >= 1f)
            {
              if (!currentSelected)
              {
                state = SpecialMissionCollectionGauge.RewardState.Current;
                currentSelected = true;
              }
            }
          }
        }

        // Every repeat gauge gets the same "_Repeat" reward data.
        var data = RewardDataRepository.GetRewardData($"{msg.Key}_Repeat");
        starCollectionGaugeList[i].SetData(msg.Key, msg.ChapterIndex, nonRepeatedTarget, data, state, msg.RewardImage);

        repeatIndex++;
      }

      // 수집 요소 보상
      {
        var repeatPeriod = msg.Rewards.period ?? msg.Rewards.max;

        // The completion gauge measures only what lies beyond the repeat gauges. With 4 gauges,
        // period 5, max 20 and count 18, the repeat gauges cover 15, so the target is 3 / 5 = 0.6.
        int CollectionTotal = ((starCollectionGaugeList.Count - 1) * repeatPeriod);
        int CollectionCount = Mathf.Max(count - CollectionTotal, 0);
        float CollectionTarget = CollectionCount / ((float)msg.Rewards.max - (CollectionTotal));

        SpecialMissionCollectionGauge.RewardState CState = SpecialMissionCollectionGauge.RewardState.Locked;

        var mgr = GameSystem.FindModule<CollectionModule>();
        if (msg.CollectionRow != null)
        {
          bool maxed = msg.CollectionRow.lastReward >= msg.Rewards.max;

          // Received requires lastReward to have reached max and the module to report nothing
          // acquirable for this count.
          if (maxed && !mgr.IsAcquirable(msg.CollectionRow, msg.Rewards, count))
          {
            CState = SpecialMissionCollectionGauge.RewardState.Received;
          }
          else if (msg.TotalCount == msg.Rewards.max)
          {
            if (CollectionTarget >= 1f)
            {
              if (!currentSelected)
              {
                CState = SpecialMissionCollectionGauge.RewardState.Current;
                currentSelected = true;
              }
            }
          }
        }

        // With no collection row, the completion gauge stays Locked.
        var completeData = RewardDataRepository.GetRewardData($"{msg.Key}_Complete");
        starCollectionGaugeList[starCollectionGaugeList.Count - 1].SetData(msg.Key, msg.ChapterIndex, CollectionTarget, completeData, CState, msg.RewardImage);
      }
    }
  }
}
