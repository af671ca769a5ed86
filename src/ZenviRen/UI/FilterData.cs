namespace ZenviRen.UI
{
	/// <summary>
	/// 필터를 파라메터 정보를 가진 class 형식 입니다.
	/// </summary>
    public class FilterData
    {
	    #region Private
	    /// <summary>
	    /// 필터 유무
	    /// </summary>
		private bool	    useFilter;

	    /// <summary>
	    /// 카드명
	    /// </summary>
	    private string		cardName;

	    /// <summary>
	    /// 가격
	    /// </summary>
	    private int			cost;

	    /// <summary>
	    /// 희귀도
	    /// </summary>
	    private int			rarity;

	    /// <summary>
	    /// 금세지
	    /// </summary>
	    private int			star;

	    /// <summary>
	    /// 레벨
	    /// </summary>
	    private int			level;

	    /// <summary>
	    /// 카드유형
	    /// </summary>
	    private int			cardType;

	    /// <summary>
	    /// 시너지
	    /// </summary>
	    private int			synergy;

	    /// <summary>
	    /// 능력
	    /// </summary>
	    private int			ability;

	    /// <summary>
	    /// 시즌
	    /// </summary>
	    private int			season;
	    #endregion


		//********************************************************************************
		// Property
		//********************************************************************************
		#region Property
		/// <summary>
		/// 필터 유무
		/// </summary>
		public bool		UseFilter
        {
            get
            {
                // Whether the other values apply is up to the caller; this class does not check
                // it.
                return useFilter;
            }
            set
            {
                useFilter = value;
            }
        }

		/// <summary>
		/// 카드명
		/// </summary>
		public string	CardName
		{
			get
			{
				// May be null when no name filter is set; this class does no checks.
				return cardName;
			}
			set
			{
				cardName = value;
			}
		}

        /// <summary>
        /// 가격
        /// </summary>
        public int	    Cost
        {
            get
            {
                return cost;
            }
            set
            {
                cost = value;
            }
        }

        /// <summary>
        /// 희귀도
        /// </summary>
        public int	    Rarity
        {
            get
            {
                return rarity;
            }
            set
            {
                rarity = value;
            }
        }

        /// <summary>
        /// 금세지
        /// </summary>
        public int	    Star
        {
            get
            {
                return star;
            }
            set
            {
                star = value;
            }
        }

        /// <summary>
        /// 레벨
        /// </summary>
        public int	    Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

        /// <summary>
        /// 카드유형
        /// </summary>
        public int	    CardType
        {
            get
            {
                // Holds a mask like the one CardFilterCardTypeGroup.GetFilter builds, where 1, 2
                // and 4 are separate type bits.
                return cardType;
            }
            set
            {
                cardType = value;
            }
        }

        /// <summary>
        /// 시너지
        /// </summary>
        public int	    Synergy
        {
            get
            {
                return synergy;
            }
            set
            {
                synergy = value;
            }
        }

        /// <summary>
        /// 능력
        /// </summary>
        public int	    Ability
        {
            get
            {
                // Holds a bit mask in which bit i matches the i-th AbilityTag value in declaration
                // order, as built by CardFilterAbility.GetFilter; 0 means no ability selected.
                return ability;
            }
            set
            {
                ability = value;
            }
        }

        /// <summary>
        /// 시즌
        /// </summary>
        public int	    Season
        {
            get
            {
                // Stored as given; no range is checked here.
                return season;
            }
            set
            {
                season = value;
            }
        }
        #endregion
    }
}
