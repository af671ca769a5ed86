using System.Collections.Generic;
using Melvezo;

namespace ZenviRen.Data
{
	public class ReddotIndicatorData
    {
	    public EnumDictionary<IndicatorData, bool> ContentStatus { get; set; } = new EnumDictionary<IndicatorData, bool>(); // 컨텐츠별 상태 인디케이터
	    public HashSet<string> CardStatus { get; set; } = new HashSet<string>(); // 가지고 있는 카드 상태 인디케이터, guid
	    public HashSet<string> CardEnhanceStatus { get; set; } = new HashSet<string>(); // 카드 강화 가능 상태 인디케이터, guid
	    public List<string> LeaderStatus { get; set; } = new List<string>(); // 리더카드 선정 가능 상태 인디케이터, 리더카드 guid
	    
	    /// <summary>
	    /// Only new owned cards and leader candidates count toward the deck editor badge;
	    /// upgradable cards in CardEnhanceStatus do not.
	    /// </summary>
	    public bool HasDeckEditorIndicator()
	    {
		    return CardStatus.Count > 0 || LeaderStatus.Count > 0;
	    }
    }
}
