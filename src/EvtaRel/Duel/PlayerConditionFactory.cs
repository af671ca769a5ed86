/*
 * Builds player conditions from string parameters and turns a built condition into the executions
 * that attach it. Create reads an optional Duration and a required Condition name.
 * CreateSetConditionExecution queues the attach step, followed by the condition's own add effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvtaRel.Duel.Execution;
using Object = System.Object;

namespace EvtaRel.Duel
{
  public static class PlayerConditionFactory
  {
    private static readonly System.Random RANDOM = new System.Random();

    public static PlayerCondition Create(Duel duel, int sourceId, int conditionId, TargetInfo target,
                                         Dictionary<string, string> parameters)
    {
      int? duration = null;
      if(parameters.ContainsKey("Duration"))
      {
        // int.Parse throws on text that is not an integer; "0" is stored as null, the same as
        // having no Duration key.
        duration = int.Parse(parameters["Duration"]);
        if(duration.Value == 0)
          duration = null;
      }



      // A missing Condition key throws KeyNotFoundException; an unrecognized name falls through
      // and returns null.
      switch(parameters["Condition"])
      {
        case "CanNotUseEventCard":
          return new CanNotUseEventCardCondition(sourceId, conditionId, duration);
        case "CantNotDiscard":
          return new CantNotDiscardCondition(sourceId, conditionId, duration);
        case "CanNotUseTargetCard":
          Player player = duel.GetPlayer(target.PlayerNo);
          Hand hand = player.GetHand();
          List<int> cardIdList = hand.CardIdList;
          // With an empty hand there is no card to block, so the caller gets null.
          if(cardIdList.Count == 0)
            return null;

          // The upper bound is exclusive: with 5 cards the index is 0 to 4. The parsed duration is
          // not used for this kind.
          int cardId = cardIdList[RANDOM.Next(0, cardIdList.Count)];
          return new CanNotUseTargetCardCondition(sourceId, conditionId, cardId);
      }

      return null;
    }

    public static List<IExecution> CreateSetConditionExecution(Duel duel, PlayerNo playerNo,
                                                               PlayerCondition condition)
    {
      List<IExecution> executions = new List<IExecution>();

      // The attach step comes first so the add effects run after it.
      executions.Add(new SetPlayerCondition(playerNo, condition));

      Player player = duel.GetPlayer(playerNo);
      executions.AddRange(condition.ProcessAddCondition(duel, player));

      return executions;
    }
  }
}
