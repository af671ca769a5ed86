/*
 * Data record for a cosmic cube at one slot: its shard count, a CubeState, and whether to create
 * it immediately, which defaults to false. It has no Execute override, so running it does nothing.
 */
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
	    public DropCosmicCube(SlotEnum slotEnum, int shardCount, CubeState state, bool createImmediately = false) { this.SlotEnum = slotEnum; this.ShardCount = shardCount; this.State = state; this.CreateImmediately = createImmediately; }

		public enum CubeState
		{
			Dropped,
			Consumed,
			Destroyed,
			Moved,
		}
	}
}
