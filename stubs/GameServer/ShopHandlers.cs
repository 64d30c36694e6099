// Stand-in for the game's server (part of the game server stand-in): store receipts and special offers.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        /// <summary>
        /// Billing: no payment ever reaches this server, so no receipt is accepted and the client's
        /// failure flow runs.
        /// </summary>
        public ValidateInGamePurchaseReceiptMessage.ResponseData OnValidateInGamePurchaseReceipt(UserData user,
            ValidateInGamePurchaseReceiptMessage.RequestData request)
        {
            Print(string.Format("Receipt of user {0} for {1} (transaction {2}) not accepted: unpaid", user.UserId,
                request.ProductIdentifier, request.TransactionIdentifier));
            return new ValidateInGamePurchaseReceiptMessage.ResponseData
            {
                Result = false,
                ErrorMessage = "Payment not received"
            };
        }

        /// <summary>
        /// Takes the offer's price from the user's diamonds or gold, grants its reward, removes the
        /// offer, and answers the reward, the totals after paying (the client grants the reward
        /// itself on top) and the offers left. Too little money: the error the offer panels show.
        /// </summary>
        public UseSpecialOfferMessage.ResponseData OnUseSpecialOffer(UserData user,
            UseSpecialOfferMessage.RequestData request)
        {
            var offer = user.UserSpecialOffers.FirstOrDefault(o => o.Id == request.OfferId);
            if (offer == null)
            {
                throw new InvalidOperationException("No special offer " + request.OfferId);
            }

            var reward = CreateOfferReward(user, offer);
            if (offer.RequiredPriceType == UserSpecialOfferData.PriceType.Diamond)
            {
                if (user.InventoryData.Diamond < offer.Price)
                {
                    throw new InvalidOperationException("You don't have enough diamond.");
                }
                user.InventoryData.Diamond -= offer.Price;
            }
            else
            {
                if (user.InventoryData.Gold < offer.Price)
                {
                    throw new InvalidOperationException("You don't have enough gold.");
                }
                user.InventoryData.Gold -= offer.Price;
            }

            var response = new UseSpecialOfferMessage.ResponseData
            {
                Rewards = new List<ClientRewardBase> { reward },
                UserGold = user.InventoryData.Gold,
                UserDiamond = user.InventoryData.Diamond
            };
            reward.Reward(user, GlobalCommon.SourceAndSinks.Source_PurchaseWithDiamonds);
            user.UserSpecialOffers.Remove(offer);
            response.RefreshedSpecialOfferData = user.UserSpecialOffers.ToList();
            Print(string.Format("User {0} bought special offer {1}: {2} for {3} {4}", user.UserId, offer.Id, reward,
                offer.Price, offer.RequiredPriceType));
            return response;
        }

        private static ClientRewardBase CreateOfferReward(UserData user, UserSpecialOfferData offer)
        {
            if (offer.RewardType != ClientRewardBase.RewardType.HeroCard)
            {
                return ResourceReward(offer.RewardType, offer.RewardQuantity)
                    ?? throw new InvalidOperationException("Special offer " + offer.Id + " has no reward of type " + offer.RewardType);
            }

            // A hero the user lacks comes as a new level-1 Common card.
            var owned = user.InventoryHeroes.Any(h => h.OccupationName == offer.RewardTypeExtra);
            return new ClientRewardHeroCard
            {
                Quantity = offer.RewardQuantity,
                IsNew = !owned,
                HeroData = new UserHeroData
                {
                    OccupationName = offer.RewardTypeExtra,
                    HeroLevel = 1,
                    Tier = HeroTier.Common,
                    AbilityLevels = new List<int> { 1, 1, 1, 1 },
                    CardCount = offer.RewardQuantity
                }
            };
        }
    }
}
