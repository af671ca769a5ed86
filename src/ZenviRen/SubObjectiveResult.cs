/*
 * Sub-objective result; NotDetermined is the zero value, followed by success and failure.
 */
namespace ZenviRen
{
	public enum SubObjectiveResult
	{
		NotDetermined,
		Success,
		Failure
	}
}
