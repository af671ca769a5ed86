/*
 * A query type whose StageID field is marked as the reply value.
 */
using Melvezo;

namespace ZenviRen.UI
{
  public class GetStageIDFromStageStartPopup : QueryBase
  {
    [QueryReply]
    public int StageID;
  }
}
