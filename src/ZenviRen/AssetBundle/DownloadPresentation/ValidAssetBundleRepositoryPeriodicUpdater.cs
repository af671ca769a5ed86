using System.Runtime.CompilerServices;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
	class ValidAssetBundleRepositoryPeriodicUpdater
	{
		Melvezo.TimeTracker validCardAssetBundleUpdateTimer;
		float interval = 1.5f;

		/// <summary>
		/// The first update comes after the given period; later ones every 1.5 seconds.
		/// </summary>
		public ValidAssetBundleRepositoryPeriodicUpdater(float period)
		{
			SetPeriod(period);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Poll(ref ValidAssetBundleRepository repository)
		{
			PeriodicUpdateValidCardAssetBundleRepository(ref repository);
		}

		/// <summary>
		/// Updates the repository at most once per timer interval, then rearms the timer with the
		/// fixed 1.5 second interval.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void PeriodicUpdateValidCardAssetBundleRepository(ref ValidAssetBundleRepository repository)
		{
			if(validCardAssetBundleUpdateTimer.IsIntervalOver)
			{
				/// 이 함수가 다운로드 캔슬의 패치안된 CardAssetBundle의 Udpate를 늦게 불려 다운로드 캔슬이 덜 되는 문제를 해결하기 위함. 
				repository.Update();

				// Rearming always uses the field interval, so a period passed to SetPeriod applies
				// only to the first wait.
				validCardAssetBundleUpdateTimer.Reset(interval);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPeriod(float period)
		{
			// Sets only the delay before the next update; later waits go back to the 1.5 second
			// interval.
			validCardAssetBundleUpdateTimer.Reset(period);   
		}
	}
}
