/*
 * Passes a funnel info string on as one message at the shot's current duration, adding no time to
 * the shot.
 */
using Melvezo;
using ZenviRen;
using ZenviRen.DuelScene;
using EvtaRel;
using EvtaRel.Duel.Execution;
using ZenviRen.Presentation;
using EvtaRel.Duel;

/// <summary>
/// ファネル送信クラス
/// </summary>

namespace ZenviRen.DuelScene
{
    public class ReportFunnelShot : PresentationShotBase
    {
        /// <summary> 引数付きコンストラクタ </summary>
        public ReportFunnelShot(string funnelInfo) : base()
        {
            this.messages.Add(this.duration, new ReportFunnelMessage
            {
                FunnelInfo = funnelInfo
            });
        }
    }
}
