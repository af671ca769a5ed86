using Melvezo;

namespace ZenviRen
{
    public class UnlockMessage
    {
        public class IsAvailableProgressQuery : QueryBase
        {
            /// <summary>
            /// Without arguments the notice is shown when the progress is locked; set IsShowMessage
            /// to false for a silent check.
            /// </summary>
            public IsAvailableProgressQuery(string progress = null, bool isShowMessage = true)
            {
                Progress = progress;
                IsShowMessage = isShowMessage;
            }

            public IsAvailableProgressQuery(MVStateModule.State state, bool isShowMessage = true)
                : this(state.ToString(), isShowMessage)
            {
            }

	        /// <summary>
	        /// Name of the progress step to check; the answer comes back in IsAvailable.
	        /// </summary>
	        public string Progress { get; set; }
            public bool IsShowMessage { get; set; }

            [QueryReply]
            public bool IsAvailable;
        }
        
        /// <summary>
        /// Asks for the unlock texts to show in the level-up popup; the reply list may be empty.
        /// </summary>
        public class GetLevelUpUnlockMessage : QueryBase
        {
            [QueryReply]
            public System.Collections.Generic.List<string> Message; 
        }

        /// <summary>
        /// 장차 개방될 무엇 
        /// </summary>
        public class IsWillAvailableProgressQuery : QueryBase
        {
	        /// <summary>
	        /// Takes the progress name up front, since the query has no other input.
	        /// </summary>
	        public IsWillAvailableProgressQuery(string progress_)
	        {
		        Progress = progress_;
	        }
            
	        public string Progress { get; set; }
            
            [QueryReply] 
            public bool IsAvailable;
        }

        /// <summary>
        /// 스테이지 클리어 후 볼 수 있는 언락 메세지를 띄우기 위한 메세지
        /// </summary>
        public class ClearStageCall : MessageBase
        {
            /// <summary>
            /// ID of the stage just cleared, used to pick the unlock message to show.
            /// </summary>
            public int StageID { get; set; }
        }

        /// <summary>
        /// Hide Feature 사용 시 FeatureKey로 언락 메시지를 띄우기 위한 메세지
        /// </summary>
        public class FeatureHideCall : MessageBase
        {
	        public string FeatureKey { get; set; }
	        /// <summary>
	        /// Scene object tied to the hidden feature, sent along with its key.
	        /// </summary>
	        public UnityEngine.GameObject FeatureObject { get; set; }
        }

        /// <summary>
        /// 유저 레벨 정보 갱신 시 날림
        /// </summary>
        public class UpdateUnlock : MessageBase
        {
        }

        public class InitCall : MessageBase
        {
        }
        
        /// <summary>
        /// 최초 로딩 이후 해금 정보에 변동 시 날림
        /// </summary>
        public class UnlockChangedCall : MessageBase
        {
        }
    }
}
