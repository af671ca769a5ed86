using System.Collections.Generic;
using Melvezo;

namespace ZenviRen.Data
{
	public class ReddotIndicatorData
    {
	    public EnumDictionary<IndicatorData, bool> ContentStatus { get; set; } // 컨텐츠별 상태 인디케이터
	    public HashSet<string> CardStatus { get; set; } // 가지고 있는 카드 상태 인디케이터, guid
	    public HashSet<string> CardEnhanceStatus { get; set; } // 카드 강화 가능 상태 인디케이터, guid
	    public List<string> LeaderStatus { get; set; } // 리더카드 선정 가능 상태 인디케이터, 리더카드 guid
	    
	    /// <summary>
	    /// Only new owned cards and leader candidates count toward the deck editor badge;
	    /// upgradable cards in CardEnhanceStatus do not.
	    /// </summary>
	    public bool HasDeckEditorIndicator()
	    {
		    // Throws if either collection was never assigned, since nothing here initializes them.
		    return CardStatus.Count > 0 || LeaderStatus.Count > 0;
	    }
    }
}
