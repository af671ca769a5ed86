namespace ZenviRen.Cutscene
{
    public enum ComicsPageState
    {
        None, 

        PreparePlaying,
        Playing,                    // 만화가 재생되는 상태
        PlayingEnd,
        /// <summary>
        /// Playback halted mid page waiting for a touch; a touch finishes the page through
        /// PlayingEnd.
        /// </summary>
        WaitingCut,
        Waiting,                    // 컷씬 도중에 완전 멈추고 사용자 터치 입력 대기 상태
        TouchBegin,                 // 전환 효과를 위해 터치를 시작함
        TouchTracking,              // 전환 효과를 위해 터치 추적 중
        TouchReleased,              // 전환 효과를 위한 터치 추적 도중 터치 뗌
        Transiting,                 // 전환 효과가 수행중인 상태
        MoveToNextPage,             // 다음 페이지로 이동하는 단계
    }
}
