/*
 * Queues scene loads by priority and runs them one at a time in a single coroutine, reporting
 * start, progress, stand-by and completion through per-request callbacks and dispatched messages.
 * Requests from Load and from the LoadRequest handler both go through AddJob, which inserts them
 * into the priority-ordered job list and calls Execute on the chore. The chore always works on
 * jobs[0] and stops when the list is empty. Before the first qualifying load it can wait for asset
 * bundle initialization. A stand-by load holds activation until an ApplyCall message, which Apply
 * dispatches, arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Collections;
using Melvezo;
using ZenviRen.AssetBundle;

namespace ZenviRen
{
	public class MVSceneLoadModule : Module
	{
		public class LoadRequest : RequestBase
		{
			public string			SceneName;
			public int				Priority;
			public bool				StandBy;
			public bool				Additive;
			public Action			<string, bool, float>	OnCompleted;
			public Action			<string, float>			OnProgress;
			public Action			<string>				OnStandBy;

			[Reply]
			public bool					Success;

			/// <summary>
			/// Success and Elapsed are set by the loading chore just before Reply.
			/// </summary>
			[Reply]
			public float				Elapsed;
		}

		public class LoadStarted : MessageBase
		{
			public string			SceneName;
		}

		public class LoadCompleted : MessageBase
		{
			public string			SceneName;
			public bool				Success;
			public float			Elapsed;
		}

		public class LoadProgress : MessageBase
		{
			public string			SceneName;
			public float			Rate;
		}

		public class LoadStandBy : MessageBase
		{
			public string			SceneName;
		}

		public class ApplyCall : MessageBase
		{
		
		}

		// 현재 로딩중인 씬 이름
		public string CurrentLoadingScene	{ get; private set; }
		/// <summary>
		/// Checked only after a job finishes: while true and jobs remain, the chore waits frame by
		/// frame before starting the next one.
		/// </summary>
		public bool   Paused				{	get; set; } = false;

		private class Job
		{
			public LoadRequest			Request;
			public float				StartTime;
			public bool					Started;
			
			// Scene Async Operation
			public AsyncOperation		Op;
		}
		
		/// <summary>
		/// Kept in descending Priority order; jobs[0] is the job being loaded and is removed only
		/// after its completion is reported.
		/// </summary>
		private List<Job>				jobs = new List<Job>();


		private Chore					loadingChore;
		/// <summary>
		/// These message instances are reused for every dispatch, so their fields are overwritten
		/// by the next load.
		/// </summary>
		private LoadStarted				startedMsg = new LoadStarted();
		private LoadProgress			progressMsg = new LoadProgress();
		private LoadCompleted			completedMsg = new LoadCompleted();
		private LoadStandBy				standByMsg = new LoadStandBy();

		/// <summary>
		/// Set once the download wait has run, so later loads skip the whole check.
		/// </summary>
		private bool					progressiveDownloadSafeCheck = false; 

		public override void OnRegistered()
		{
			loadingChore = Chore.Create(LoadingChore);
		}

		public override void Update()
		{

		}

		public override void OnUnregistering()
		{

		}

		[RequestHandler]
		void Handler_LoadRequest(LoadRequest req)
		{
			AddJob(req);
		}

		/// <summary>
		/// Waits only when the asset bundle module exists, the lower-cased scene name contains no
		/// exception entry (for example "DuelResult_Win" matches "duelresult"), and the query shows
		/// a Normal campaign stage at or past LastStageOfTutorial.
		/// </summary>
		IEnumerator ShowDownloadScreenIfNeed(string toLoadSceneName)
		{
			if(!progressiveDownloadSafeCheck)
			{
				var bundleModule = GameSystem.FindModule<AssetBundleModule>();
				if(bundleModule != null)
				{
					// 이 리스트에 포함된 Scene은 다운로드 대기를 하지 않는다.
					var exceptionList = new List<string>
					{
						"reconnect",
						"duelresult"
					};
					var needDownload = true;
					foreach (var exception in exceptionList)
					{
						if (toLoadSceneName.ToLowerInvariant().Contains(exception))
						{
							//예외씬 (progressiveDownload가 진행되지 않는 Scene)
							needDownload = false;
						}
					}

					if (needDownload)
					{
						// 튜토리얼 이후 스테이지까지 진행한 플레이어만 다운로드 완료를 기다린다.
						var query = new StoryHistoryModule.GetMaxFinishedQuery(EvtaRel.Duel.DuelParameter.DuelType.CampaignStage, Data.StageDifficulty.Normal);
						needDownload = query.Query(null) && query.LastID >= ZenviRen.AssetBundle.AssetBundleModule.LastStageOfTutorial;
					}

					if (needDownload)
					{
						this.progressiveDownloadSafeCheck = true;

						var transition = GameSystem.FindModule<Presentation.SceneTransition>();
						// Input block is lifted during the wait and restored afterwards.
						transition.EnableInputBlock = false;
						yield return GameSystem.FindModule<AssetBundleModule>().WaitDoneInitialize();
						transition.EnableInputBlock = true;
					}
				}
			}


			yield break;
		}

		IEnumerator LoadingChore()
		{
			while (true)
			{
				if(jobs.Count <= 0)
				{
					break;
				}

				CurrentLoadingScene	= jobs[0].Request.SceneName;
				jobs[0].Started		= true;
				jobs[0].StartTime	= TimeEx.RealtimeSinceStartup;
				// Reset first so a load whose Op is null is reported as failed.
				jobs[0].Request.Success	= false;
				startedMsg.SceneName= jobs[0].Request.SceneName;
				startedMsg.Dispatch(startedMsg.SceneName);

				yield return ShowDownloadScreenIfNeed(jobs[0].Request.SceneName);

				// If Op is null, the loading steps are skipped and completion is reported with
				// Success still false.
				jobs[0].Op			= SceneManager.LoadSceneAsync(jobs[0].Request.SceneName, jobs[0].Request.Additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
				if(jobs[0].Op != null)
				{
					jobs[0].Op.allowSceneActivation	= !jobs[0].Request.StandBy;

					// 로딩
					while(jobs[0].Op.isDone == false)
					{
						// With activation disabled, progress stops at 0.9 and isDone stays false,
						// so a stand-by load leaves the loop here.
						if(jobs[0].Request.StandBy == true && jobs[0].Op.progress >= 0.9f)
						{
							break;
						}
						if(jobs[0].Request.OnProgress != null)
						{
							jobs[0].Request.OnProgress(jobs[0].Request.SceneName, jobs[0].Op.progress);
						}
						progressMsg.SceneName	= jobs[0].Request.SceneName;
						progressMsg.Rate		= jobs[0].Op.progress;
						progressMsg.Dispatch(progressMsg.SceneName);
						yield return null;
					}

					// 로딩 완료
					if(jobs[0].Request.StandBy == true)
					{
						// Stand By
						if(jobs[0].Request.OnStandBy != null)
						{
							jobs[0].Request.OnStandBy(jobs[0].Request.SceneName);
						}
						standByMsg.SceneName	= jobs[0].Request.SceneName;
						standByMsg.Dispatch(standByMsg.SceneName);
						// Resumes only when an ApplyCall message arrives, such as the one Apply
						// dispatches.
						yield return WaitFor.Message<ApplyCall>(null);

						// 로딩 진행
						while(jobs[0].Op.isDone == false)
						{
							jobs[0].Op.allowSceneActivation	= true;
							yield return null;
						}
					}

					jobs[0].Request.Success = true;
				}

				// 로딩 완료
				float resultValue = TimeEx.RealtimeSinceStartup - jobs[0].StartTime;
				if(jobs[0].Request.OnCompleted != null)
				{
					jobs[0].Request.OnCompleted(jobs[0].Request.SceneName, jobs[0].Request.Success, resultValue);
				}
				jobs[0].Request.Elapsed	= resultValue;
				jobs[0].Request.Reply();
				completedMsg.SceneName	= jobs[0].Request.SceneName;
				completedMsg.Success	= jobs[0].Request.Success;
				completedMsg.Elapsed	= jobs[0].Request.Elapsed;
				completedMsg.Dispatch(completedMsg.SceneName);
				// Removed only after completion so AddJob sees the running job at index 0.
				jobs.RemoveAt(0);
				while(jobs.Count > 0)
				{
					if(Paused == false)
					{
						break;
					}
					yield return null;
				}
			}
		}

		public void Load
		(
			string sceneName, int priority = 0, bool additive = false, bool standBy = false, 
			Action<string, bool, float> onCompleted		= null, 
			Action<string, float> onProgress			= null, 
			Action<string> onStandBy					= null
		)		
		{
			LoadRequest req		= new LoadRequest();
			req.SceneName		= sceneName;
			req.Priority		= priority;
			req.StandBy			= standBy;
			req.OnCompleted		= onCompleted;
			req.OnProgress		= onProgress;
			req.OnStandBy		= onStandBy;
			req.Additive		= additive;
			req.Filter			= this;
			AddJob(req);
		}

		public bool Apply()
		{
			ApplyCall call	= new ApplyCall();
			// Returns whatever Dispatch reports for the ApplyCall message.
			return call.Dispatch(null);
		}

		/// <summary>
		/// Finds the first job with a lower priority, skipping a started job at index 0, and
		/// inserts before it. With priorities [5 started, 3, 1], a new 2 gets i = 2 and a new 10
		/// gets i = 1. Equal priorities are skipped, so the new job lands after them.
		/// </summary>
		void AddJob(LoadRequest req)
		{
			Job job;
			// Stays -1 when no lower-priority job is found.
			int i = -1;
			for(int n = 0; n < jobs.Count; n++)
			{
				Job j = jobs[n];
				if(j.Request.Priority >= req.Priority)
				{
					continue;
				}
				if(n == 0)
				{
					if(j.Started == true)
					{
						continue;
					}
				}
				i = n;
				break;
			}

			job = new Job();
			job.Request = req;
			job.Started = false;

			jobs.InsertOrAdd(i, job);
			loadingChore.Execute();
		}
	}
}
