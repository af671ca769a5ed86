/*
 * Builds one chapter of event pages up front and then walks through them with a single cursor. The
 * constructor draws stage data from three shuffled duel pools and a non-duel pool, then fills the
 * pages in a fixed layout: a normal duel on page 0, the boss on page 7, a rest plus one non-duel
 * cut on page 6, and duels mixed with the leftover non-duel cuts on pages 1 to 5. SetupNextPage
 * must run before GetCurrentPage, because the cursor starts at -1.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using IxmeZa;

namespace ZenviRen.Roguelike
{
    /// <summary>
    /// 로그라이크 Chapter.
    /// </summary>
    public class EventChapter
    {
        List<EventPage> pageList = new List<EventPage>(RoguelikeModule.CHAPTER_LENGTH);
        int currentPageIndex = -1;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventChapter(bool isMainBoss, ShuffledDispensor<PowerUpBase> powerUpDispensor)
        {
            for (int i = 0; i < RoguelikeModule.CHAPTER_LENGTH; ++i)
            {
                pageList.Add(new EventPage(i + 1));
            }

            // 듀얼 & 줍기 디스패처 준비.
            var duelNormalDis = new ShuffledDispensor<ZenviRen.Data.RoguelikeStageData>(ZenviRen.Data.DB.RoguelikeDataRepository.GetStageDataList(RoguelikeEventType.DuelNormal));
            var duelMinorBossDis = new ShuffledDispensor<ZenviRen.Data.RoguelikeStageData>(ZenviRen.Data.DB.RoguelikeDataRepository.GetStageDataList(RoguelikeEventType.DuelMinorBoss));
            var duelMainBossDis = new ShuffledDispensor<ZenviRen.Data.RoguelikeStageData>(ZenviRen.Data.DB.RoguelikeDataRepository.GetStageDataList(RoguelikeEventType.DuelMainBoss));
            // The non-duel pool holds six cuts: one goes to page 6 and the other five are
            // scattered over pages 1 to 5.
            var normalDis = CreateNonDuelDispensor(powerUpDispensor);

            // 페이지 배분.
            pageList[0].Add(RoguelikeEventType.DuelNormal, duelNormalDis.Pop());    // 챕터 시작.
            pageList[7].Add(isMainBoss ? RoguelikeEventType.DuelMainBoss : RoguelikeEventType.DuelMinorBoss,    // 챕터 끝 보스.
                !isMainBoss ? duelMinorBossDis.Pop() : duelMainBossDis.Pop());

            pageList[6].Add(new RestEventCut());
            pageList[6].Add(normalDis.Pop());// 무쌍.

            for (int i = 1; i < 6; ++i) pageList[i].Add(RoguelikeEventType.DuelNormal, duelNormalDis.Pop());    // 채우기용.
            // Integer Random.Range excludes the upper bound, so one of pages 1 to 5 gets a second
            // duel here, drawn from the normal-duel pool.
            pageList[UnityEngine.Random.Range(1, 6)].Add(RoguelikeEventType.DuelAvoidable, duelNormalDis.Pop());   // 도망 가능 한방.

            // Pages 1 to 5 now hold six cuts, which leaves nine free slots for the five remaining
            // cuts, so re-rolling on a full page always finds room.
            while (normalDis.Count > 0)
            {
                int idx = UnityEngine.Random.Range(1, 6);
                if (pageList[idx].Count < RoguelikeModule.MAX_CUT_COUNT) pageList[idx].Add(normalDis.Pop());
            }

            // Tops each of pages 1 to 5 up to MAX_CUT_COUNT, which takes four more draws here and
            // eleven normal-duel draws per chapter in all.
            for (int i = 1; i < 6; ++i)
                while (pageList[i].Count < RoguelikeModule.MAX_CUT_COUNT) pageList[i].Add(RoguelikeEventType.DuelNormal, duelNormalDis.Pop());   // 한방컷 더미에서 뽑기.
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ShuffledDispensor<EventCut> CreateNonDuelDispensor(ShuffledDispensor<PowerUpBase> powerUpDispensor)
        {
            List<EventCut> pool = new List<EventCut>();
            // Each chapter pops three power-ups from the dispensor passed in, so every new chapter
            // takes more from that shared pool.
            var innerDispensor = new ShuffledDispensor<EventCut>(                // 가챠 리스트.
                new RestEventCut(),
                new PowerUpEventCut(powerUpDispensor.Pop()),
                new PowerUpEventCut(powerUpDispensor.Pop()),
                new PowerUpEventCut(powerUpDispensor.Pop()),
                new ReviseDeckEventCut());

            const int OUTER_LOOP = 4;                                           // 안에서 굴리는 가챠 횟수.
            // Only four of the five inner cuts are drawn, so each chapter leaves one random entry
            // out.
            for (int i = 0; i < OUTER_LOOP; ++i) pool.Add(new UnknownEventCut(innerDispensor.Pop()));                        // 가챠 꺼내서 unknown 으로 감싸기.

            pool.Add(new ReviseDeckEventCut());                                 // 덱 변경.
            pool.Add(new ReviseDeckEventCut());                                 // 덱 변경.

            return new ShuffledDispensor<EventCut>(pool);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetupNextPage()
        {
            /// 다음 무대로.
            ++currentPageIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventPage GetCurrentPage() { return pageList[currentPageIndex]; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventPage FindLastPage() { return currentPageIndex <= 0 ? null : pageList[currentPageIndex - 1]; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsCleared() { return currentPageIndex + 1 >= pageList.Count; }
    }
}
