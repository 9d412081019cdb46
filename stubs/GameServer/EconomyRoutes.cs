// Stand-in for the game's server: commodities, inventory (adjust and credit), the store (real-money purchases
// are never paid here), rewards inbox, vanity items, awards, prize boxes, scratchers, content and config.
using System;
using System.Collections.Generic;
using System.Linq;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;
using TorneVik.Dice.Common;

namespace GameServer
{
    public static class EconomyRoutes
    {
        public static void Register(Router r, State s)
        {
            r.Add("GET", "config", c => Response.Success(new SettingGetResponse { Settings = s.Cat<Dictionary<string, string>>("settings") ?? new Dictionary<string, string>() }));
            r.Add("GET", "heartbeat/object", c => Response.Success(new HeartbeatResponse { Time = DateTime.UtcNow, MachineName = "localdev", Version = "stand-in" }));
            r.Add("GET", "ftue-lessons", c => Response.Success(new FtueLessonsResponse { Lessons = s.CatList<FtueLessonModel>("ftueLessons") }));
            r.Add("GET", "content/{formFactor}/{fidelity}", c =>
            {
                var content = s.Cat<GetContentResponse>("content") ?? new GetContentResponse();
                content.Content = content.Content ?? new List<ContentItem>();
                // The client asks again only when the version differs; the same version means nothing new.
                if (c.Q("version") != null && c.Q("version") == content.Version) content.Content = new List<ContentItem>();
                return Response.Success(content);
            });

            r.Add("GET", "commodities", c => Response.Success(Manifest(s)));
            r.Add("GET", "me/inventory", c => Response.Success(Inventory(c.Me)));
            r.Add("GET", "inventory/me/inventory", c => Response.Success(Inventory(c.Me)));
            r.Add("POST", "me/inventory", c =>
            {
                var req = c.Read<CommodityCreditRequest>() ?? new CommodityCreditRequest();
                if (req.CommodityKey == null || !Manifest(s).AllCommodities.ContainsKey(req.CommodityKey)) throw new Fail(Errors.General.EntityNotFound);
                s.Adjust(c.Me, req.CommodityKey, req.Quantity);
                return Response.Success(Inventory(c.Me));
            });
            r.Add("GET", "inventory", c =>
            {
                var category = c.Q("commodityCategoryKey");
                var manifest = Manifest(s).AllCommodities;
                return Response.Success(new InventoryGetResponse
                {
                    Gifts = new List<InventoryInfo>(),
                    Items = c.Me.Inventory.Where(kv => kv.Value > 0 && manifest.ContainsKey(kv.Key) && (category == null || manifest[kv.Key].CategoryKey == category))
                        .Select(kv => new InventoryInfo(IdOf(manifest, kv.Key), manifest[kv.Key].Name, kv.Value) { CommodityKey = kv.Key, ModifiedDate = c.Me.Modified.ContainsKey(kv.Key) ? c.Me.Modified[kv.Key] : (DateTime?)null }).ToList()
                });
            });

            r.Add("GET", "store", c => Response.Success(Store(s, c.Me)));
            r.Add("POST", "iap/all", c => Response.Success(new CommodityListAllResponse
            {
                PriceCategories = new Dictionary<int, List<CommodityInfoDto>>(),
                UserPurchaseCounts = new Dictionary<int, int>()
            }));
            // Real-money purchases need the store's receipt check, which nothing here can pass: nothing is credited.
            r.Add("POST", "store/purchase", c => { throw new Fail(new Error(Errors.General.EntityNotFound.ErrorCode, "The receipt could not be verified; nothing was credited.")); });
            r.Add("POST", "store/internal/purchase", c =>
            {
                var req = c.Read<PurchaseRequest>() ?? new PurchaseRequest();
                var listing = Listings(s, c.Me).FirstOrDefault(l => l.Name == req.StoreListingName);
                if (listing == null) throw new Fail(Errors.General.EntityNotFound);
                var adjustments = Pay(s, c.Me, listing.Debit, listing.Credit);
                c.Me.Purchases[listing.Name] = Bought(c.Me, listing.Name) + 1;
                return Response.Success(new PurchaseResponse { PurchasedStoreListing = listing, TransactionResponse = new InventoryTransactionResponse { Inventory = Inventory(c.Me), Adjustments = adjustments } });
            });

            r.Add("GET", "reward-inbox", c => Response.Success(new UnclaimedRewardsResponse { UnclaimedRewards = Rewards(s, c.Me), Version = c.Me.ClaimedRewards.Count.ToString() }));
            r.Add("POST", "reward-inbox/{id}/claim", c =>
            {
                var reward = Rewards(s, c.Me).FirstOrDefault(e => e.RewardId == c["id"]);
                if (reward == null) throw new Fail(Errors.General.EntityNotFound);
                var items = reward.Rewards ?? new List<RewardModel>();
                foreach (var item in items) s.Adjust(c.Me, item.CommodityKey, item.Quantity);
                c.Me.ClaimedRewards.Add(reward.RewardId);
                return Response.Success(new ClaimRewardResponse { RewardsReceived = items.Select(i => new CommodityAndQuantityModel { CommodityKey = i.CommodityKey, CategoryKey = i.CategoryKey, Quantity = i.Quantity }).ToList() });
            });

            r.Add("GET", "me/vanity-items", c => Response.Success(UserRoutes.Vanity(c.Me)));
            r.Add("PUT", "me/vanity-items/{domain}", c =>
            {
                var req = c.Read<DiceEquipVanityItemRequest>() ?? new DiceEquipVanityItemRequest();
                if (req.CommodityKey == null || c.Me.Count(req.CommodityKey) <= 0) throw new Fail(Errors.Economy.InsufficientFunds);
                c.Me.Equipped[c["domain"]] = req.CommodityKey;
                return Response.Success();
            });
            r.Add("DELETE", "me/vanity-items/{domain}", c => { c.Me.Equipped.Remove(c["domain"]); return Response.Success(); });

            r.Add("GET", "achievements", c => Response.Success(new AchievementManifestResponse { Achievements = s.CatList<Achievement>("achievements") }));
            r.Add("GET", "me/achievements", c => Response.Success(Awards(s, c.Me)));
            r.Add("POST", "me/achievements/complete", c =>
            {
                var req = c.Read<AchievementCompleteRequest>() ?? new AchievementCompleteRequest();
                foreach (var award in AwardList(s, c.Me).Where(a => req.Ids != null && req.Ids.Contains(a.Id) && a.Status != AchievementStatus.Incomplete && !c.Me.CompletedAwards.Contains(a.Id)))
                {
                    c.Me.CompletedAwards.Add(award.Id);
                    foreach (var reward in award.AchievementRewards ?? new List<AchievementReward>()) s.Adjust(c.Me, reward.CommodityKey, reward.Quantity ?? 0);
                }
                return Response.Success(Awards(s, c.Me));
            });

            r.Add("GET", "me/prize-boxes", c => Response.Success(new PrizeBoxesResponse { PrizeBoxes = c.Me.PrizeBoxes }));
            r.Add("GET", "prize-box-types", c => Response.Success(new PrizeBoxTypesResponse { PrizeBoxTypes = s.CatList<PrizeBoxTypeDto>("prizeBoxTypes") }));
            r.Add("GET", "prize-box-types/{id}", c =>
            {
                var type = s.CatList<PrizeBoxTypeDto>("prizeBoxTypes").FirstOrDefault(t => t.Id == c["id"]);
                if (type == null) throw new Fail(Errors.General.EntityNotFound);
                return Response.Success(new PrizeBoxTypeResponse { PrizeBoxType = type });
            });
            r.Add("GET", "scratchers/manifest", c => Response.Success(new ScratcherManifestResponse { ScratcherInventoryAdjustments = Scratchers(s) }));
            r.Add("POST", "scratchers/redeem/{key}", c =>
            {
                // A scratcher is used up and pays one of the prizes its manifest lists, drawn at random.
                InventoryAdjustmentDto prizes;
                if (!Scratchers(s).TryGetValue(c["key"], out prizes)) throw new Fail(Errors.General.EntityNotFound);
                s.Adjust(c.Me, c["key"], -1);
                var list = prizes.Adjustments ?? new List<LineItemAdjustmentDto>();
                var prize = list.Count == 0 ? null : list[s.Random.Next(list.Count)];
                if (prize != null) s.Adjust(c.Me, prize.CommodityKey, prize.Quantity);
                return Response.Success(new RedeemScratcherResponse());
            });
            r.Add("POST", "debug-menu/test-gifting-game", c => { c.Me.ToString(); return Response.Success(); });
        }

        public static CommodityManifestResponse<DiceCommodityDto> Manifest(State s)
        {
            return new CommodityManifestResponse<DiceCommodityDto>
            {
                AllCommodities = s.Cat<Dictionary<string, DiceCommodityDto>>("commodities") ?? new Dictionary<string, DiceCommodityDto>(),
                Version = "1"
            };
        }

        internal static Dictionary<string, InventoryAdjustmentDto> Scratchers(State s)
        {
            return s.Cat<Dictionary<string, InventoryAdjustmentDto>>("scratchers") ?? new Dictionary<string, InventoryAdjustmentDto>();
        }

        internal static int IdOf(Dictionary<string, DiceCommodityDto> manifest, string key)
        {
            return manifest.Keys.ToList().IndexOf(key) + 1;
        }

        public static InventoryResponse Inventory(User u)
        {
            return new InventoryResponse
            {
                OwnedItems = u.Inventory.ToDictionary(kv => kv.Key, kv => new UserInventoryLineItemDto { Count = kv.Value, Modified = u.Modified.ContainsKey(kv.Key) ? u.Modified[kv.Key] : u.Created })
            };
        }

        /// <summary>Takes the debit (all or nothing) and gives the credit.</summary>
        public static InventoryAdjustmentDto Pay(State s, User u, InventoryAdjustmentDto debit, InventoryAdjustmentDto credit)
        {
            var costs = debit?.Adjustments ?? new List<LineItemAdjustmentDto>();
            if (costs.Any(d => u.Count(d.CommodityKey) < Math.Abs(d.Quantity))) throw new Fail(Errors.Economy.InsufficientFunds);
            var result = new InventoryAdjustmentDto { Adjustments = new List<LineItemAdjustmentDto>() };
            foreach (var d in costs)
            {
                s.Adjust(u, d.CommodityKey, -Math.Abs(d.Quantity));
                result.Adjustments.Add(new LineItemAdjustmentDto { CommodityKey = d.CommodityKey, Quantity = -Math.Abs(d.Quantity) });
            }
            foreach (var item in credit?.Adjustments ?? new List<LineItemAdjustmentDto>())
            {
                s.Adjust(u, item.CommodityKey, item.Quantity);
                result.Adjustments.Add(item);
            }
            return result;
        }

        internal static int Bought(User u, string listing) { int n; return u.Purchases.TryGetValue(listing, out n) ? n : 0; }

        /// <summary>The store's listings, a listing past its purchase limit replaced by its fallback.</summary>
        internal static List<StoreListingSkuDto> Listings(State s, User u)
        {
            return Fronts(s.Cat<StoreDto>("store")).SelectMany(f => f.Listings ?? new List<StoreFrontStoreListingDto>()).Select(l => Effective(u, l.StoreListing)).Where(l => l != null).ToList();
        }

        internal static StoreListingSkuDto Effective(User u, StoreListingSkuDto listing)
        {
            while (listing != null && listing.PurchaseLimitPerCustomer != null && Bought(u, listing.Name) >= listing.PurchaseLimitPerCustomer)
            {
                if (listing.FallbackListing == null) return listing;
                listing.FallbackListing.OriginalListing = listing;
                listing = listing.FallbackListing;
            }
            return listing;
        }

        internal static IEnumerable<StoreFrontDto> Fronts(StoreDto store)
        {
            return (store?.StoreFronts ?? new Dictionary<string, StoreFrontMappingDto>()).Values.Where(m => m.StoreFront != null).Select(m => m.StoreFront);
        }

        internal static StoreResponseDto Store(State s, User u)
        {
            var store = s.Cat<StoreDto>("store") ?? new StoreDto();
            foreach (var l in Fronts(store).SelectMany(f => f.Listings ?? new List<StoreFrontStoreListingDto>())) l.StoreListing = Effective(u, l.StoreListing);
            return new StoreResponseDto { Store = store, PurchaseCounts = new PurchaseCountsDto { UserStoreListingPurchaseCounts = new Dictionary<string, int>(u.Purchases) } };
        }

        internal static List<RewardInboxEntryModel> Rewards(State s, User u)
        {
            return s.CatList<RewardInboxEntryModel>("rewardInbox").Where(e => !u.ClaimedRewards.Contains(e.RewardId)).ToList();
        }

        /// <summary>Awards with progress computed from the user's finished games, xp and inventory; the user's stars:
        /// those earned by the completed awards, and those in the inventory.</summary>
        internal static AchievementGetResponse Awards(State s, User u)
        {
            var list = AwardList(s, u);
            int earned = list.Where(a => u.CompletedAwards.Contains(a.Id)).SelectMany(a => a.AchievementRewards ?? new List<AchievementReward>())
                .Where(r => r.CommodityKey == "Stars").Sum(r => r.Quantity ?? 0);
            return new AchievementGetResponse
            {
                Achievements = list.GroupBy(a => a.Scope).ToDictionary(g => g.Key, g => g.GroupBy(a => a.Type).ToDictionary(t => t.Key, t => t.ToList())),
                UserAchievements = new UserAchievementsV4Dto { Stars = earned, StarsInInventory = u.Count("Stars"), TotalStarsEarned = earned }
            };
        }

        internal static List<AchievementWithProgress> AwardList(State s, User u)
        {
            var finished = UserRoutes.Finished(s, u).ToList();
            var list = s.CatList<AchievementWithProgress>("achievements");
            foreach (var a in list)
            {
                var progress = a.Metric == "wins" ? finished.Count(g => g.WinningPlayerId == u.Id)
                    : a.Metric == "highscore" ? finished.Select(g => g.GetPlayer(u.Id).Score).DefaultIfEmpty(0).Max()
                    : a.Metric == "xp" ? u.Xp : finished.Count;
                a.MetricProgress = Math.Min(progress, a.MetricQuantity);
                // A level reached is Complete at once (the game announces it, then completes it); a completed level
                // reads as claimed (15), which still counts as reached but is not announced again.
                bool level = a.Type == AchievementType.Level;
                a.Status = u.CompletedAwards.Contains(a.Id) ? (level ? AchievementStatus.ClientMarkedReadyForCompletion : AchievementStatus.Complete)
                    : progress >= a.MetricQuantity ? (level ? AchievementStatus.Complete : AchievementStatus.ReadyForCompletion) : AchievementStatus.Incomplete;
            }
            return list;
        }
    }
}
