/*
 * Holds the Gold, Exp and GuildExp integers for a guild card donation.
 */
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class GuildCardDonationRewardRates
    {
        public int Gold;
        public int Exp;
        public int GuildExp;
    }
}
