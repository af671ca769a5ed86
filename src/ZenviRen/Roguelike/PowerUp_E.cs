using Melvezo;
using IxmeZa;


namespace ZenviRen.Roguelike
{
	/// <summary>
	/// PowerUp_0을 받아온 PowerUp 클래스에서 상속시키기 위해
	/// PowerUp_0를 PowerUpBase에서 바로 상속할 게 아니라,
	/// PowerUp_0을 PowerUp_0으로 한번 더 상속해줌
	/// ex) PowerUp_E는 PowerUp_0을 상속하므로, PowerUp_0 역할을 수행함. (해당 형식을 따를 것)
	/// </summary>
	public class PowerUp_E : PowerUp_0
	{
		/// <summary>
		/// Inherits PowerUp_0's condition and its AddHp power unchanged, reading values[0] from its
		/// own data.
		/// </summary>
		public PowerUp_E(ZenviRen.Data.PowerUpData data) : base(data) { }
	}
}
