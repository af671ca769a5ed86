namespace ZenviRen.Data
{
	using Melvezo;
	using IxmeZa;
	using Newtonsoft.Json;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using UnityEngine;

	/// <summary>
	/// 배틀라인 진행도에 따른 옵션
	/// </summary>
	public static class BattlelineAttackOptionData
    {
        /// <summary>
        /// Keys are table name, then row name, then column, then the cell value; every sheet in the
        /// bundle is kept here.
        /// </summary>
        public static Dictionary<string, Dictionary<string, Dictionary<string, string>>> RawTable;	//table name, row name, font pos, value

		public static Dictionary<string, Dictionary<string, string>> LevelData;
		private static readonly string dataPath;
		[MethodImpl(MethodImplOptions.NoInlining)]
		static BattlelineAttackOptionData()
		{
			dataPath = "Data/BattlelineAttackOptionData";
			RawTable = BundleResources.LoadEncodedJson<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>(dataPath, new JsonConverter[] {  });
			LevelData = RawTable["LevelData"];
		}

		/// <summary>
		/// 플레이어의 레벨에 맞는 모드테이블을 받아온다.
		/// </summary>
		/// <param name="playerLevel"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Dictionary<string, Dictionary<string, string>> GetModeTable(int playerLevel)
        {
            // If no level key is at or below playerLevel, sheetName stays empty and the RawTable
            // lookup below throws.
            string sheetName = string.Empty;
			//찍힌 플레이어 레벨보다 높거나, 낮을 수 있다.
            foreach (string levelKey in LevelData.Keys)
            {
                // The last key in enumeration order that is at or below the level wins, so with
                // keys 1, 10, 20 and level 15 the sheet of key 10 is used only when the keys come
                // in ascending order.
                if (levelKey.ToInt() <= playerLevel)
                {
                    sheetName = LevelData[levelKey]["SheetName"];
                }
            }

			return RawTable[sheetName];
		}
	}
}
