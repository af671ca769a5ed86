using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using UnityEngine;
using ZenviRen.UI;
using ZenviRen.Data;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    public class UpdateNoticeShot : PresentationShotBase
    {
    }
}
