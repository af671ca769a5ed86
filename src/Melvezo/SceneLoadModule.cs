using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melvezo
{
    /// <summary>
    /// 씬을 비동기 로드/언로드 하는 모듈
    /// <para>
    /// <see cref="RegisterOnLoadAttribute"/>를 사용해 모듈 등록을 제어할 수 있음
    /// </para>
    /// </summary>
    public class SceneLoadModule : Module
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _CurrentLoadingScene;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        bool _Paused = false;

        /// <summary>
        /// 로딩 중인 씬 이름
        /// </summary>
        public string CurrentLoadingScene
        {
            get => _CurrentLoadingScene;
            private set => _CurrentLoadingScene = value;
        }
        /// <summary>
        /// 현재 잠깐 로딩 중지된 상태인지 여부
        /// </summary>
        public bool Paused
        {
            get => _Paused;
            set => _Paused = value;
        }

        /// <summary>
        /// 로딩 요청 정보
        /// </summary>
        public class LoadRequest : RequestBase
        {
            /// <summary>
            /// 로드할 씬 이름
            /// </summary>
            public string SceneName;
            /// <summary>
            /// 로딩 우선순위. 값이 높을수록 먼저 실행한다.
            /// </summary>
            public int Priority;
            /// <summary>
            /// 지연 로딩 여부. 로딩 완료 이후에 <see cref="Apply"/> 함수를 호출해야만 활성화가 진행된다.
            /// </summary>
            public bool StandBy;
            /// <summary>
            /// 추가로드 방식 여부
            /// </summary>
            public bool Additive;
            /// <summary>
            /// 로딩 완료 후 불릴 콜백 함수
            /// </summary>
            public System.Action<string /*sceneName*/
                               , bool /*success*/
                               , float /*timeElapsed*/> OnCompleted;
            /// <summary>
            /// 로딩 진행도 체크 시 불릴 콜백 함수
            /// </summary>
            public System.Action<string /*sceneName*/
                               , float /*progress*/> OnProgress;
            /// <summary>
            /// <see cref="StandBy"/>가 true인 경우만 불리며, 이후 <see cref="Apply"/> 처리를 해 주어야 로딩 작업이 마무리된다.
            /// </summary>
            public System.Action<string /*sceneName*/> OnStandBy;

            /// <summary>
            /// (응답) 요청 처리 결과
            /// </summary>
            [Reply] public bool Success;
            /// <summary>
            /// (응답) 로딩 요청 이후 소요된 시간
            /// </summary>
            [Reply] public float Elapsed;
        }

        /// <summary>
        /// `SceneLoadModule.Load()`가 처리되고 나서 발행됨
        /// </summary>
        public class LoadStarted : MessageBase
        { public string SceneName; }
        /// <summary>
        /// 로딩 요청 작업이 끝났을 때 발행됨
        /// </summary>
        public class LoadCompleted : MessageBase
        {
            /// <summary>
            /// 로딩 완료된 씬 이름
            /// </summary>
            public string SceneName;
            /// <summary>
            /// 로딩 성공 여부
            /// </summary>
            public bool Success;
            /// <summary>
            /// 로딩 처리에 걸린 시간(초)
            /// </summary>
            public float Elapsed;
        }
        /// <summary>
        /// 로딩 작업이 진행되는 동안 매 프레임마다 발행됨
        /// </summary>
        public class LoadProgress : MessageBase
        {
            /// <summary>
            /// 로딩 중인 씬 이름
            /// </summary>
            public string SceneName;
            /// <summary>
            /// 로딩 진행도
            /// </summary>
            public float Rate;
        }
        /// <summary>
        /// <see cref="LoadRequest.StandBy"/> 요청일 때 로딩이 완료됐다면, 이 메시지가 발행된다.
        /// <para>
        /// 이 메시지가 들어온 이후에 <see cref="SceneLoadModule.Apply"/> 함수를 호출해 주어야 실제로 적용돼 로딩 작업이 마무리 된다.
        /// </para>
        /// </summary>
        public class LoadStandBy : MessageBase
        { public string SceneName; }
        /// <summary>
        /// <see cref="SceneLoadModule.Apply"/> 함수 호출 시 발행된다.
        /// <para>
        /// <see cref="LoadRequest.StandBy"/> 요청으로 대기 중인 로딩 작업은 이 메시지를 받아야 마무리 된다.
        /// </para>
        /// </summary>
        public class ApplyCall : MessageBase
        { }
        
        /// <summary>
        /// One queued load; Started guards the head job from being displaced by a higher-priority
        /// insert while its async operation is running.
        /// </summary>
        private class Job
        {
            public LoadRequest Request;
            public float StartTime;
            public bool Started = false;
            public AsyncOperation Op;
        }
        /// <summary>
        /// Index 0 is always the job being or about to be processed; the chore removes it only
        /// after completion messages are sent.
        /// </summary>
        List<Job> jobs = new List<Job>();
        Chore loadingChore;
        LoadStarted startedMsg = new LoadStarted();
        LoadProgress progressMsg = new LoadProgress();
        LoadCompleted completedMsg = new LoadCompleted();
        LoadStandBy standByMsg = new LoadStandBy();

        public override void OnRegistered()
        {
            // The chore is created once here and restarted by AddJob, because LoadingChore exits
            // whenever the queue empties.
            loadingChore = Chore.Create(this.LoadingChore);
        }

        public override void Update()
        {
        }

        /// <summary>
        /// 언로드
        /// </summary>
        public override void OnUnregistering()
        {
        }

        [RequestHandler]
        void Handler_LoadRequest(LoadRequest req)
        {
            this.AddJob(req);
        }

        /// <summary>
        /// Processes jobs strictly one at a time from the head of the list; breaking out on an
        /// empty queue ends the coroutine until the next AddJob.
        /// </summary>
        System.Collections.IEnumerator LoadingChore()
        {
            while (true)
            {
                if (0 >= this.jobs.Count) break;        // 남은 로딩 작업이 없으면 루프 종료

                // Pause is checked only between jobs, so a scene already loading keeps going while
                // Paused is set.
                while (true == this.Paused)
                    yield return null;

                var job = this.jobs[0];
                var req = job.Request;

                this.CurrentLoadingScene = req.SceneName;

                job.Started = true;
                job.StartTime = TimeEx.RealtimeSinceStartup;
                // Reset so a job whose LoadSceneAsync returns null reports failure but still runs
                // the completion path below.
                req.Success = false;

                // Started 메시지 처리
                startedMsg.SceneName = req.SceneName;
                // The started, progress, completed and stand-by messages are reused instances, so
                // handlers must copy fields rather than keep the object.
                startedMsg.Dispatch(startedMsg.SceneName);

                // Single mode replaces loaded scenes; Additive keeps them.
                job.Op = SceneManager.LoadSceneAsync(req.SceneName, req.Additive ? LoadSceneMode.Additive : LoadSceneMode.Single);

                if (null != job.Op)
                {
                    // With activation held back, Unity stops progress at 0.9 and isDone never
                    // becomes true, hence the stand-by break below.
                    job.Op.allowSceneActivation = !req.StandBy;
                    // Skips one frame so the first progress report reflects the operation after it
                    // has started.
                    yield return null;

                    while (false == job.Op.isDone)
                    {
                        // 대기 로딩은 활성화 직전 상태에 도달하면 진행 체크를 멈춘다.
                        if (req.StandBy && job.Op.progress >= 0.9f) break;

                        // Progress callbacks run once per frame and never report the final 1.0,
                        // since the loop exits when isDone turns true.
                        if (null != req.OnProgress) req.OnProgress(req.SceneName, job.Op.progress);

                        // 진행 중 Progress 메시지 처리
                        progressMsg.SceneName = req.SceneName;
                        progressMsg.Rate = job.Op.progress;
                        progressMsg.Dispatch(progressMsg.SceneName);

                        yield return null;
                    }

                    if (req.StandBy)
                    {
                        if (null != req.OnStandBy) req.OnStandBy(req.SceneName);

                        // StandBy 메시지 처리
                        standByMsg.SceneName = req.SceneName;
                        standByMsg.Dispatch(standByMsg.SceneName);

                        // Blocks the whole queue until any ApplyCall is dispatched; later jobs
                        // cannot start while a stand-by job waits.
                        yield return WaitFor.Message<ApplyCall>(null);

                        job.Op.allowSceneActivation = true;
                        // One frame lets activation proceed before success is reported; activation
                        // may still not be finished then.
                        yield return null;
                    }

                    // Success only means the operation was created and not a null result; load
                    // failures inside the operation are not detected here.
                    req.Success = true;
                }

                // Real time is used so elapsed ignores time scale; e.g. start 10.0 s, end 12.5 s
                // gives 2.5.
                float elapsed = TimeEx.RealtimeSinceStartup - job.StartTime;

                // The callback runs before Reply and the Completed message, so it sees Success but
                // Elapsed is not yet set on the request.
                if (null != req.OnCompleted) req.OnCompleted(req.SceneName, req.Success, elapsed);
                req.Elapsed = elapsed;
                req.Reply();

                // Completed 메시지 처리
                completedMsg.SceneName = req.SceneName;
                completedMsg.Success = req.Success;
                completedMsg.Elapsed = elapsed;
                completedMsg.Dispatch(completedMsg.SceneName);

                // Removed last, so AddJob calls made from the callbacks above still see this job
                // at index 0 as Started.
                this.jobs.RemoveAt(0);
            }
        }

        /// <summary>
        /// 로딩 요청
        /// </summary>
        /// <param name="sceneName">로딩할 씬 이름</param>
        /// <param name="priority">우선순위</param>
        /// <param name="additive">추가로딩 여부</param>
        /// <param name="standBy">true일 경우, 로딩 후 대기 상태에 들어가며 <see cref="Apply"/>() 함수를 호출해 주어야 한다.</param>
        /// <param name="onCompleted">로딩 이후 호출할 콜백</param>
        /// <param name="onStandBy">로딩 스탠바이 상태 도달 시 호출할 콜백(standBy == true인 경우만 호출됨)</param>
        public void Load(string sceneName
                            , int priority = 0
                            , bool additive = false
                            , bool standBy = false
                            , System.Action<string, bool, float> onCompleted = null
                            , System.Action<string, float> onProgress = null
                            , System.Action<string> onStandBy = null)
        {
            var req = new LoadRequest();

            req.SceneName = sceneName;
            req.Priority = priority;
            req.StandBy = standBy;
            req.OnCompleted = onCompleted;
            req.OnProgress = onProgress;
            req.OnStandBy = onStandBy;
            req.Additive = additive;
            // Setting Filter to this module marks the request as sent by the loader itself.
            req.Filter = this;

            this.AddJob(req);
        }

        /// <summary>
        /// 로딩을 마무리 짓는 함수.
        /// <para>
        /// <see cref="Load"/> 함수 호출 시 <c>standBy</c> 매개변수가 true인 경우만 이 함수를 호출한다.<br/>
        /// <see cref="Load"/> 함수를 호출하기만 하고 이 함수를 호출하지 않으면 로딩이 마무리되지 않는다!
        /// </para>
        /// </summary>
        public bool Apply()
        {
            var call = new ApplyCall();
            // Returns whether any receiver handled the message; calling it with no stand-by job
            // waiting has no queued effect.
            return call.Dispatch();
        }

        /// <summary>
        /// Inserts before the first job of strictly lower priority, so equal priorities keep FIFO
        /// order; e.g. priorities [5,3] plus 3 gives [5,3,3].
        /// </summary>
        void AddJob(LoadRequest req)
        {
            var job = new Job();
            job.Request = req;
            job.Started = false;

            int index = -1;

            for (int i = 0 ; i < jobs.Count ; i++)
            {
                var curJob = jobs[i];

                if (curJob.Request.Priority >= req.Priority) continue;

                // A running head job is never displaced, even by a higher priority; the new job
                // goes to index 1 at the earliest.
                if (0 == i && true == curJob.Started) continue;     // 0번 째 작업이 이미 시작된 상태라면 다음 인덱스를 지정하도록 한다.

                index = i;
                break;
            }

            jobs.InsertOrAdd(index, job);       // index = -1 인 경우 jobs 리스트 맨 끝에 추가된다.

            // Execute restarts the coroutine if the queue had drained; with jobs pending the chore
            // is assumed to keep running.
            this.loadingChore.Execute();        // loadingChore가 혹시 exit 됐을 수도 있으니 Execute 시켜준다.
        }
    }
}
