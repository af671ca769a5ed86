/*
 * Scheduler contract: queue shots, bracket interrupts with begin and end, advance by elapsed
 * seconds, and clear.
 */
namespace ZenviRen.Presentation
{
	public interface IScheduler
	{
		void AddShot(IPresentationShot shot);
		void BeginInterrupt();
		void EndInterrupt();
		void Update(float deltaSeconds);
		void Clear();
	}
}
