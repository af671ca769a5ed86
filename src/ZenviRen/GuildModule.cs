/*
 * GuildModule keeps a client-side cache of the player's guild: its account row, level and
 * experience, member list, join requests and member count. It also wraps the guild RPCs. Each
 * public method looks up RPCModule, starts an async call and passes err.msg to the fail callback
 * on error. Calls whose reply changes the guild pass the returned GuildResponse to
 * ApplyGuildResponse, which overwrites the cache before the caller's success callback runs. The
 * membership flags do not come from this cache; they read the account row held by
 * ServerDataModule. A request handler refreshes the guild, then the receipts, and builds a
 * per-donor summary of received card donations.
 */
using System.Collections.Generic;
using System.Linq;
using static ZenviRen.Protocol.SilvervineRPC;
using Melvezo;
using UnityEngine;
using UnityEngine.Networking;
using MVTCG.Network;
using EvtaRel;
using Sirenix.OdinInspector;

namespace ZenviRen
{
    /// <summary>
    /// 길드와 관련된 데이터를 갖고 있는 모듈입니다.
    /// </summary>
    public class GuildModule : Module
    {
        #region Message Class

        /// <summary>
        /// Request message answered by OnHandler, which fills both reply fields and replies true
        /// only when at least one donor summary was built.
        /// </summary>
        public class RequestUnreadRecievedDonationList : SuccessRequestBase
        {
            /// <summary>
            /// One entry per donor user id. It stays unassigned when no CARD_DONATED receipt yields
            /// a donor with a non-zero id and count.
            /// </summary>
            [Reply] public List<DonationUser> DonationUsers;

            /// <summary>
            /// Row ids of every CARD_DONATED receipt that was examined, including receipts whose
            /// donor got no entry. It is the kind of list RemoveReadDonationList accepts.
            /// </summary>
            [Reply] public List<long> ReceptsRowIds;
        }

        #endregion

        #region Private Field Data

        /// <summary>
        /// A null value means no guild data is cached. Sync reads guildMemberVersion from this row
        /// to choose the version it sends.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ZenviRen.Protocol.GuildAccountRow m_info;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ZenviRen.Protocol.GuildLevelAndExpRow m_levelExp;

        /// <summary>
        /// ApplyGuildResponse leaves this list as it was when a non-null response carries no users,
        /// so it can lag behind the other fields.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<ZenviRen.Protocol.GuildMemberRow> m_users;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<ZenviRen.Protocol.GuildJoinRequestRow> m_joinRequests;
        
        /// <summary>
        /// Copied from response.userCount rather than counted from Users, so the two can differ
        /// when a response omits users.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int m_userCount;
        #endregion

        #region Public Property Data
        /// <summary>
        /// 가입된 길드 정보
        /// </summary>
        public ZenviRen.Protocol.GuildAccountRow Info
        {
            get { return m_info; }
            private set { m_info = value; }
        }

        /// <summary>
        /// 길드 레벨과 경험치 정보
        /// </summary>
        public ZenviRen.Protocol.GuildLevelAndExpRow LevelExp
        {
            get { return m_levelExp; }
            private set { m_levelExp = value; }
        }

        /// <summary>
        /// 길드원들 정보입니다.
        /// </summary>
        public System.Collections.Generic.List<ZenviRen.Protocol.GuildMemberRow> Users
        {
            get { return m_users; }
            private set { m_users = value; }
        }

        /// <summary>
        /// 길드 가입 요청들
        /// </summary>
        public System.Collections.Generic.List<ZenviRen.Protocol.GuildJoinRequestRow> JoinRequests
        {
            get { return m_joinRequests; }
            private set { m_joinRequests = value; }
        }
        
        /// <summary>
        /// 길드원 수
        /// </summary>
        public int UserCount
        {
            get { return m_userCount; }
            private set { m_userCount = value; }
        }
        
        /// <summary>
        /// 길드에 가입한 상태인지를 나타냅니다.
        /// </summary>
        public bool IsInGuild
        {
            get
            {
                // Read fresh from ServerDataModule's account row on every access. It is
                // independent of Info, which is only refreshed by the RPC callbacks in this class.
                ServerDataModule serverData = Melvezo.GameSystem.FindModule<ServerDataModule>();
                return serverData.User.Account.TryRead().isInGuild;
            }
        }

        /// <summary>
        /// 가입을 신청한 길드 어카운트
        /// </summary>
        public string CurrentGuildAccount
        {
            get 
            {
                ServerDataModule serverData = Melvezo.GameSystem.FindModule<ServerDataModule>();
                return serverData.User.Account.TryRead().guildAccount;
            }
        }

        /// <summary>
        /// 가입 승인 대기 상태인지 여부
        /// </summary>
        public bool HasPendingJoinRequest
        {
            get
            {
                // Pending means the account is not in a guild yet still names a guild account.
                // Only null is checked, so an empty account string also counts as pending.
                return !IsInGuild && CurrentGuildAccount != null;
            }
        }

        #endregion

        #region Public Method
        /// <summary>
        /// 길드를 찾는 요청을 처리합니다.
        /// </summary>
        /// <param name="keyword">길드어카운트나 이름 키워드</param>
        /// <param name="success">ret : 길드 검색  결과 리스트 :(길드 정보 리스트, 유저 캐시 리스트)</param>
        public void Search(string keyword, System.Action<System.Collections.Generic.IEnumerable<ZenviRen.Protocol.GuildResponse>, System.Collections.Generic.Dictionary<long, ZenviRen.Protocol.UserCacheItem>> success, System.Action<string> fail)
        {
            // Search results and user caches go straight to the caller; the cached guild state is
            // not changed.
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.Guild.SearchAsync(keyword, ret =>
            {
                success(ret.response, ret.userCaches);
            }, err =>
            {
               fail(err.msg);
            });
        }
            
        /// <summary>
        /// 추천 길드 목록을 검색합니다.
        /// </summary>
        /// <param name="success">추천 길드들</param>
        /// <param name="fail">errorMsg</param>
        public void SearchRecommendedGuilds(System.Action<System.Collections.Generic.IEnumerable<ZenviRen.Protocol.GuildResponse>> success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // Recommended guilds are passed through as well, with no change to the cache.
            rpc.Guild.SearchRecommendedAsync((ret) =>
            {
                success(ret.response);
            }, (err) =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드를 생성합니다.
        /// </summary>
        /// <param name="account">편집이 불가능한 구단주 계정명</param>
        /// <param name="name">편집 가능한 길드 이름</param>
        public void Create(string account, string name, ZenviRen.UI.Guild.GuildOptionData option, System.Action<System.Collections.Generic.Dictionary<long, ZenviRen.Protocol.UserCacheItem>> success, System.Action<string> fail)
        {
            // Any OpenType other than Public is sent as a private guild.
            bool isPublic = option.OpenType == ZenviRen.UI.Guild.OpenType.Public;
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.Guild.CreateAsync(name, option.EmblemName, option.Location, isPublic, option.MinLimitLevel, option.MaxLimitLevel, ret =>
            {
                // The cache is updated before the reddot refresh and the success callback, so both
                // already see the new guild.
                ApplyGuildResponse(ret.response);
                new ReddotMessage.UpdateGuildReddotCall().Dispatch();
                success(ret.userCaches);
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드 가입을 신청합니다.
        /// </summary>
        /// <param name="account">길드의 계정명</param>
        /// <param name="comment">신청 코멘트</param>
        public void RequestJoin(string account, string comment, System.Action success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // Nothing is cached here. The pending state is later read from the server account
            // through HasPendingJoinRequest.
            rpc.Guild.RequestJoinAsync(account, comment, ret =>
            {
                success();
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드 가입 요청을 취소합니다
        /// </summary>
        public void CancelRequestJoin(System.Action success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.Guild.CancelRequestJoinAsync(ret =>
            {
                success();
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드 가입 신청을 받아들입니다.
        /// </summary>
        public void AcceptJoin(string targetUserName, System.Action<System.Collections.Generic.Dictionary<long, ZenviRen.Protocol.UserCacheItem>> success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.Guild.AcceptJoinAsync(targetUserName, ret =>
            {
                // The reply's request list drives the indicator. When it is null or empty, the
                // join-request indicator is switched off; otherwise it is left as it is.
                ApplyGuildResponse(ret.response);
                if (ret.response.requests == null || Melvezo.ListExtMethod.IsEmpty(ret.response.requests))
                {
                    new ReddotMessage.UpdateIndicatorMessage
                    {
                        Type = ZenviRen.Data.IndicatorData.GuildJoinRequest,
                        IsIndicate = false
                    }.Dispatch();
                }
                success(ret.userCaches);
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드 가입 신청을 거절합니다.
        /// </summary>
        public void RejectJoin(string targetUserName, System.Action success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.Guild.RejectJoinAsync(targetUserName, ret =>
            {
                ApplyGuildResponse(ret.response);
                // Same rule as AcceptJoin: the indicator is cleared only when no join requests
                // remain after the rejection.
                if (ret.response.requests == null || Melvezo.ListExtMethod.IsEmpty(ret.response.requests))
                {
                    new ReddotMessage.UpdateIndicatorMessage
                    {
                        Type = ZenviRen.Data.IndicatorData.GuildJoinRequest,
                        IsIndicate = false
                    }.Dispatch();
                }
                success();
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드원을 추방합니다 (길마, 부길마 전용)
        /// </summary>
        public void Kick(string targetUserName, System.Action<System.Collections.Generic.Dictionary<long, ZenviRen.Protocol.UserCacheItem>> success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // The refreshed guild replaces the cache before the caller receives the user caches
            // for the updated member list.
            rpc.Guild.KickAsync(targetUserName, ret =>
            {
                ApplyGuildResponse(ret.response);
                success(ret.userCaches);
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드원들의 현재 상태정보를 가져옵니다.
        /// </summary>
        public void GetMemberStatusListAsync(System.Action<System.Collections.Generic.List<ZenviRen.Protocol.MemberStatus>> success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // Member statuses are handed to the caller only and are never stored in this module.
            rpc.Guild.GetMemberStatusListAsync(ret =>
            {
                success(ret.membersStatus);
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드 내에서 개인의 권한을 변경합니다.
        /// </summary>
        public void SetRank(string targetUserName, GuildRank newRank, System.Action success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // The reply's guild data is cached so the changed rank shows up in Users, unless the
            // reply omits users.
            rpc.Guild.SetRankAsync(targetUserName, newRank, ret =>
            {
                ApplyGuildResponse(ret.response);
                success();
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길마 권한을 위임합니다.
        /// </summary>
        public void SetNewLearder(string newLeaderName, System.Action success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // The cache is replaced with the reply so that later reads of Info and Users reflect
            // the handoff.
            rpc.Guild.SetNewLeaderAsync(newLeaderName, ret =>
            {
                ApplyGuildResponse(ret.response);
                success();
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드에서 자진 탈퇴합니다.
        /// </summary>
        public void Quit(System.Action success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.Guild.QuitAsync(ret =>
            {
                // A null response clears every cached field and sets UserCount to 0, since the
                // player no longer belongs to a guild.
                ApplyGuildResponse(null);
                new ReddotMessage.UpdateGuildReddotCall().Dispatch();
                success();
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드를 해산합니다.
        /// </summary>
        public void Disband(System.Action success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.Guild.DisbandAsync(ret =>
            {
                // Disbanding clears the cache the same way as Quit and then asks for a reddot
                // refresh.
                ApplyGuildResponse(null);
                new ReddotMessage.UpdateGuildReddotCall().Dispatch();
                success();
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드 네이밍을 변경하는데 사용됩니다.
        /// </summary>
        public void Rename(string newName, System.Action success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // The renamed guild comes back in the reply and replaces Info.
            rpc.Guild.RenameAsync(newName, ret =>
            {
                ApplyGuildResponse(ret.response);
                success();
            }, err =>
            {
                fail(err.msg);
            });
        }
        /// <summary>
        /// 길드 관련 데이터를 동기화 합니다.
        /// </summary>
        public void Sync(System.Action<System.Collections.Generic.Dictionary<long, ZenviRen.Protocol.UserCacheItem>> success, System.Action<string> fail)
        {
            // The cached guildMemberVersion is cast to int and sent; without cached Info, 0 is
            // sent. For example, a cached version of 12 sends 12, while after Quit it sends 0,
            // which is the same request ForceSync makes.
            int syncVersion = this.Info == null ? 0 : (int) this.Info.guildMemberVersion;
            
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.Guild.SyncAsync(syncVersion, ret =>
            {
                ApplyGuildResponse(ret.response);
                success(ret.userCaches);
            }, err =>
            {
                fail(err.msg);
            });
        }
        
        /// <summary>
        /// 길드 관련 데이터를 강제로 갱신 합니다.
        /// </summary>
        public void ForceSync(System.Action<System.Collections.Generic.Dictionary<long, ZenviRen.Protocol.UserCacheItem>> success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // Always sends version 0, whatever is cached.
            rpc.Guild.SyncAsync(0, ret =>
            {
                ApplyGuildResponse(ret.response);
                success(ret.userCaches);
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// Testing - 길드 강제 참여
        /// </summary>
        public void ForceJoinForTesting(string account, System.Action<System.Collections.Generic.Dictionary<long, ZenviRen.Protocol.UserCacheItem>> success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // The testing call's own reply is discarded. A regular Sync then runs with the same
            // callbacks, so success receives the user caches from the sync.
            rpc.Testing.ForceJoinGuildAsync(account, _ =>
            {
                Sync(success, fail);
            }, err =>
            {
                fail(err.msg);
            });
        }

        /// <summary>
        /// 길드 옵션을 변경합니다.
        /// </summary>
        /// <param name="option">어카운트는 가진 카드에 따라 정해지며 변경 불가</param>
        public void SetGuildOption(ZenviRen.UI.Guild.GuildOptionData option, System.Action success, System.Action<string> fail)
        {
            // Uses the same public/private mapping as Create but also sends the guild notice.
            bool isPublic = option.OpenType == UI.Guild.OpenType.Public;
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.Guild.SetOptionAsync(option.EmblemName, option.Location, isPublic, option.MinLimitLevel, option.MaxLimitLevel, option.Notice, ret =>
            {
                ApplyGuildResponse(ret.response);
                success();
            }, err =>
            {
                fail(err.msg);
            });
        }
        
        /// <summary>
        /// guild account export 후의 리셋을 위해 호출합니다.
        /// </summary>
        public void SyncAccount(System.Action success, System.Action<string> fail)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // Only reports the outcome; the guild cache is not touched.
            rpc.Guild.SyncAccountAsync((ret) => 
            { 
                success(); 
            },
            (err) => 
            { 
                // A failure here is logged and reported through the fail callback.
                Melvezo.Trace.Error($"SyncAccountAsync is Failed:{err.msg}");
                fail(err.msg);
            });
        }
        #endregion

        #region Static DataField
        /// <summary>
        /// Static, so a single five-slot array is shared across all instances; every slot starts as
        /// false.
        /// </summary>
        public static bool[] Guild_State = new bool[5];
        #endregion
        
        #region Donation

        public void RemoveReadDonationList(List<long> removeIds)
        {
            // An empty list returns without a network call. A null list makes the LINQ Any call
            // throw.
            if (!removeIds.Any())
                return;
        
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // The request is fire-and-forget: success is ignored and a failure is only logged, so
            // the caller is never told the outcome.
            rpc.Receipt.RemoveAsync(removeIds,ret => { },err =>
            {
                Melvezo.Trace.Error($"GuildModule - Receipt.RemoveAsync is Failed:{err.msg}");
            });
        }
        #endregion
        
        /// <summary>
        /// A null response resets the whole cache. A non-null response replaces Info, JoinRequests,
        /// UserCount and LevelExp even when they are null, but Users is replaced only when the
        /// response carries a list.
        /// </summary>
        private void ApplyGuildResponse(ZenviRen.Protocol.GuildResponse response)
        {
            if (response == null)
            {
                this.Info = null;
                this.Users = null;
                this.JoinRequests = null;
                this.UserCount = 0;
                this.LevelExp = null;
            }
            else
            {
                this.Info = response.info;
                if (response.users != null)
                    this.Users = response.users;
                this.JoinRequests = response.requests;
                this.UserCount = response.userCount;
                this.LevelExp = response.levelAndExp;
            }


        }

        /// <summary>
        /// The steps run in order: force a guild sync, sync the receipts, then read the local
        /// receipt store. A failure at any step replies false.
        /// </summary>
        [RequestHandler]
        private void OnHandler(RequestUnreadRecievedDonationList msg)
        {
            // The ForceSync reply supplies the user caches used to attach names, levels and
            // profile images to the donors.
            ForceSync(userCaches =>
            {
                var rpc = GameSystem.FindModule<RPCModule>();
                rpc.Receipt.SyncAsync(ret =>
                {
                    var serverData = GameSystem.FindModule<ServerDataModule>();

                    // Only receipts that have a template message are kept, newest first by RowId.
                    // For each donor, the first row seen is the newest, and it fixes the card name
                    // and profile data.
                    var receiptRows = serverData.User.Receipt.ReadAll()
                        .Where(x => x.templateMsg != null)
                        .OrderByDescending(x => x.RowId);

                    // With no templated receipts, the handler replies false before ReceptsRowIds
                    // is created.
                    if (!receiptRows.Any())
                    {
                        msg.ReplyResult(false);
                        return;
                    }

                    var donationUsers = new Dictionary<long, DonationUser>();
                    msg.ReceptsRowIds = new List<long>();
                    foreach (var receipt in receiptRows)
                    {
                        var mailTemplateMsg = Newtonsoft.Json.JsonConvert.DeserializeObject<ZenviRen.Protocol.MailTemplateMsg>(receipt.templateMsg);

                        // Receipts with other template keys are skipped completely, and their row
                        // ids are not collected.
                        if (mailTemplateMsg.TemplateKey != "CARD_DONATED")
                            continue;

                        // The donor id is parsed from the argument's text; if the key is missing,
                        // it falls back to 0.
                        var donorUserId = mailTemplateMsg.TemplateArgs.ContainsKey("donorUserId")
                            ? long.Parse(mailTemplateMsg.TemplateArgs["donorUserId"].ToString())
                            : 0;

                        // A missing count falls back to 0, so the receipt still contributes its
                        // row id but no donation.
                        var addCount = mailTemplateMsg.TemplateArgs.ContainsKey("count")
                            ? int.Parse(mailTemplateMsg.TemplateArgs["count"].ToString())
                            : 0;

                        //Add Donation Data
                        if (donationUsers.ContainsKey(donorUserId))
                        {
                            // Counts add up per donor. For example, donor 7 with counts 2 and 3
                            // ends with DonationCount 5, keeping the card name from the newer row.
                            donationUsers[donorUserId].DonationCount += addCount;
                        }
                        else
                        {
                            var donation = new DonationUser
                            {
                                UserId = mailTemplateMsg.TemplateArgs.ContainsKey("donorUserId") ? long.Parse(mailTemplateMsg.TemplateArgs["donorUserId"].ToString()) : 0,
                                CardName = mailTemplateMsg.TemplateArgs.ContainsKey("cardName") ? mailTemplateMsg.TemplateArgs["cardName"].ToString() : string.Empty,
                                DonationCount = addCount,
                            };
                            

                            // Profile data comes from the synced user cache when the donor is
                            // found there. Otherwise the name stored in the receipt is used, with
                            // level 0 and no image.
                            if (userCaches != null && userCaches.Any())
                            {
                                var user = userCaches.ContainsKey(donation.UserId) ? userCaches[donation.UserId] : null;
                                if (user != null)
                                {
                                    donation.UserName = user.userName;
                                    donation.UserLevel = user.level;
                                    donation.ProfileImage = user.profileImage;
                                }
                                else
                                {
                                    donation.UserName = mailTemplateMsg.TemplateArgs.ContainsKey("donorUserName")
                                        ? mailTemplateMsg.TemplateArgs["donorUserName"].ToString()
                                        : string.Empty;
                                    donation.UserLevel = 0;
                                    donation.ProfileImage = null;
                                }
                            }
                            else
                            {
                                donation.UserName = mailTemplateMsg.TemplateArgs.ContainsKey("donorUserName")
                                    ? mailTemplateMsg.TemplateArgs["donorUserName"].ToString()
                                    : string.Empty;
                                donation.UserLevel = 0;
                                donation.ProfileImage = null;
                            }

                            // Donors with id 0 or count 0 are not stored. For example, if a
                            // donor's newest receipt has count 0, no entry is added, so the next
                            // receipt for that donor creates the entry fresh instead of adding to
                            // one.
                            if (donation.UserId != 0 && donation.DonationCount != 0)
                            {
                                donationUsers.Add(donation.UserId, donation);
                            
                            }
                        }

                        // The row id is recorded for each CARD_DONATED receipt, whether or not its
                        // donor got an entry.
                        msg.ReceptsRowIds.Add(receipt.RowId);
                    }

                    if (donationUsers.Any())
                    {
                        // Left unassigned when nothing was aggregated, so the reply check below
                        // sees null.
                        msg.DonationUsers = donationUsers.Values.ToList();
                    }

                    // Replies true only when at least one donor summary exists.
                    msg.ReplyResult(msg.DonationUsers != null && !msg.DonationUsers.IsEmpty());

                },err =>
                {
                    // A failed receipt sync replies false; the guild cache refreshed by ForceSync
                    // stays updated.
                    msg.ReplyResult(false);
                });
                
            }, err =>
            {
                // If the forced guild sync fails, the handler replies false without touching
                // receipts.
                msg.ReplyResult(false);
            });
        }
    }
}
