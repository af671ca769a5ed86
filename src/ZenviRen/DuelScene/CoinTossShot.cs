/*
 * Posts the coin-toss message naming the player who goes first, at the shot's start, without
 * adding any time.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// コイントス演出
    /// </summary>
    public class CoinTossShot : PresentationShotBase
    {
        public CoinTossShot(PlayerNo firstPlayerNo)
        {
            messages.Add(duration, new ShowCoinTossMessage { FirstPlayerNo = firstPlayerNo });
        }
    }
}
