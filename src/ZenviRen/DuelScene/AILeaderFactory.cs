/*
 * Chooses and builds the AI opponent's leader. In a tutorial the fixed training-humanoid name is
 * used. Otherwise a random name is picked from the leaders the user owns, read from the server
 * data module, after removing the player's own leader and six player-avatar names. The training
 * name is the fallback when there is no user document or no candidate is left. The chosen name's
 * DefaultHp from LeaderDataRepository is passed to CreateLogicLeader, and IsSHIELDHumanoid
 * recognises the training leader by name alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Protocol;
using EvtaRel.Duel;
using Melvezo;
using Random = System.Random;
using LeaderData = ZenviRen.Data.LeaderData;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public static class AILeaderFactory
    {
        private static readonly string SHIELDHumanoid = "SHIELDTrainingHumanoid";
        private static readonly List<string> LeaderNameList;

        static AILeaderFactory()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<string> AIPracticeList()
        {
            List<string> aiPracticeList = new List<string>();

            // Keeps only the names whose repository entry has AIPracticeLeader set, in the order
            // of LeaderNameList.
            foreach (string leaderName in LeaderNameList)
            {
                LeaderData leaderData = LeaderDataRepository.Find(leaderName);

                if (leaderData.AIPracticeLeader)
                {
                    aiPracticeList.Add(leaderName);
                }
            }

            return aiPracticeList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EvtaRel.Duel.Leader CreateAILeader(string myLeaderName, bool isTutorial)
        {
            var aiLeaderName = (isTutorial == false) ? GetAILeaderName(myLeaderName) : SHIELDHumanoid;

            var defaultHp = LeaderDataRepository.Find(aiLeaderName).DefaultHp;
            // The third argument is true only outside tutorials.
            return LeaderDataRepository.CreateLogicLeader(aiLeaderName, defaultHp, (isTutorial == false));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetAILeaderName(string myLeaderName)
        {
            var serverDataModule = GameSystem.FindModule<MVTCG.Network.ServerDataModule>();
            var userDocument = serverDataModule.User;
            if (userDocument == null) return SHIELDHumanoid;

            var leaders = userDocument.Leader.ReadAll();
            var leaderIdList = leaders.Select(leader => leader.leaderName.RawValue).ToList();

            // List.Remove removes only the first match, so a name that appears twice would stay in
            // the list once.
            leaderIdList.Remove(myLeaderName);

            leaderIdList.Remove("PlayerMale01");
            leaderIdList.Remove("PlayerMale02");
            leaderIdList.Remove("PlayerMale03");
            leaderIdList.Remove("PlayerFemale01");
            leaderIdList.Remove("PlayerFemale02");
            leaderIdList.Remove("PlayerFemale03");
            if (leaderIdList.Count == 0)
                return SHIELDHumanoid;

            // Next's upper bound is exclusive, so with 3 candidates the index is 0, 1 or 2. A new
            // Random is created on each call.
            return leaderIdList[new Random().Next(0, leaderIdList.Count)];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSHIELDHumanoid(EvtaRel.Duel.Leader leader)
        {
            return leader.Name == SHIELDHumanoid;
        }
    }
}
