namespace IxmeZa
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	using Melvezo;

	/// <summary>
	/// 고르지 않은 확률을 쉽게 구할 수 있게 도와주는 인스턴스
	/// Constructor로 생성한 다음 Add로 테이블을 만들어 사용한다
	/// </summary>
	public class NonUniformDice<T>
	{
		/// <summary>
		/// Sum of all weights; a roll picks a number in [0, totalProb).
		/// </summary>
		private int totalProb;
		private List<KeyValuePair<int,T>> table;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NonUniformDice()
		{
			table = new List<KeyValuePair<int, T>>();
		}

		/// <summary>
		/// The list is kept rather than copied, so later Add calls also change the caller's list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NonUniformDice(List<KeyValuePair<int, T>> table_)
		{
			table = table_;
			if (table_ != null)
			{
				foreach (var elem in table_)
					totalProb += elem.Key;
			}
		}

		/// <summary>
		/// 총 확률이 몇인지는 자유다
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Add(int prob, T value)
		{
			table.Add(new KeyValuePair<int, T>(prob, value));
			totalProb += prob;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public T Roll()
		{
			// With weights 1, 3 and 6 the total is 10: rolls 0 go to the first, 1–3 the second,
			// 4–9 the third. A zero total gives roll 0, no entry matches, and the throw below is
			// reached.
			int roll = RandomEx.Random.Next(0, totalProb);
			int accum = 0;
			foreach (var elem in table)
			{
				accum += elem.Key;
				if (roll < accum)
					return elem.Value;
			}
			throw new InvalidOperationException();
		}
	}
}
