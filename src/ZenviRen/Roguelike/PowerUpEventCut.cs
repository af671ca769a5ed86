/*
 * An event cut that, when processed, grants its power-up to the user status instead of applying
 * effects directly.
 */
using Melvezo;
using IxmeZa;

namespace ZenviRen.Roguelike
{
	public class PowerUpEventCut : EventCut
	{
		public PowerUpBase PowerUp { get; private set; }



		public PowerUpEventCut(PowerUpBase powerUp) : base(RoguelikeEventType.PowerUp)
		{
			PowerUp = powerUp;
		}


		public override void Process(RoguelikeModule roguelikeModule)
		{
			roguelikeModule.UserStatus.AddPowerUp(PowerUp);
		}
	}
}
