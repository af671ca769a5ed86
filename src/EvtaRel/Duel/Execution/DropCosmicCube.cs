using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
	public class DropCosmicCube : ExecutionBase
	{
		[JsonProperty]
		public readonly SlotEnum SlotEnum;

		[JsonProperty]
		public readonly int ShardCount;

		[JsonProperty]
		public readonly CubeState State;

		[JsonProperty]
		public readonly bool CreateImmediately;

		/// <summary>
		/// Stored by underlying number, since there is no string converter here; reordering the
		/// members changes the meaning of saved values.
		/// </summary>
		public enum CubeState
		{
			Dropped,
			Consumed,
			Destroyed,
			Moved,
		}
	}
}
