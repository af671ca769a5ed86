/*
 * Shared base type that marks a query as a presentation query.
 */
using Melvezo;
using EvtaRel;

namespace ZenviRen.Presentation
{
	public class PresentationQueryBase : QueryBase
	{

	}
}
