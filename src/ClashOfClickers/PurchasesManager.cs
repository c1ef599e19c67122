using System;
using System.Collections.Generic;
using PluginsTemplate.Managers;
using UnityEngine;
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.UI;
using TaldeNor.Utils;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using ClashOfClickers.Tutorial;

namespace ClashOfClickers
{
	namespace Managers
	{
	/// <summary>
	/// This class is in charge of administrate the movements of money between the player and the game,
	/// buying things in game.
	/// </summary>
	public class PurchasesManager : Singleton<PurchasesManager>
	{
		
		public delegate void SpecialOfferGivenHandler(PurchasesManager purchaseManager, DocSpecialOffer offer);
		public event SpecialOfferGivenHandler OnSpecialOfferGiven;

		public delegate void SpecialOfferPurchaseStartedHandler(PurchasesManager purchaseManager, DocSpecialOffer offer);
		public event SpecialOfferGivenHandler OnSpecialOfferPurchaseStarted;

		#region Members

		/// <summary>
		/// The bought products last retrieved.
		/// </summary>
		List<string> _boughtProductIds;

		#endregion

		#region Methods
		
		/// <summary>
		/// Init this manager.
		/// </summary>
		public void Init()
		{
			// Each handler is removed before it is added, so calling Init more than once still
			// leaves one subscription. Without this, a single store event would grant goods
			// several times.
			InAppsManager.OnProductBought -= OnProductBoughtHandler;
			InAppsManager.OnProductBought += OnProductBoughtHandler;

			InAppsManager.OnProductRetrieved -= OnProductRetrievedHandler;
			InAppsManager.OnProductRetrieved += OnProductRetrievedHandler;

			InAppsManager.OnProductConsumed -= OnProductConsumedHandler;
			InAppsManager.OnProductConsumed += OnProductConsumedHandler;

			InAppsManager.OnTransactionStarted -= OnTransactionStarted;
			InAppsManager.OnTransactionStarted += OnTransactionStarted;

			InAppsManager.OnTransactionCompleted -= OnTransactionCompleted;
			InAppsManager.OnTransactionCompleted += OnTransactionCompleted;
		}

		/// <summary>
		/// Request the purchase of the selected product.
		/// </summary>
		/// <param name="productIndex">Product index in JSON IAP file.</param>
		public void TryPurchaseProduct(int productIndex)
		{
			InAppsManager.Instance.BuyProduct (InAppsManager.Instance.GetProductID (productIndex));
		}

		public void TryPurchaseOffer(DocSpecialOffer offer)
		{
			// Free offers skip the store and are granted at once. Paid offers are granted later,
			// when the store reports the product consumed and GiveProduct matches it.
			if (offer.IsFree)
			{
				this.GiveOffer(offer, restored: false);
			}
			else
			{
				TryPurchaseProduct(offer.ProductIndex);

				// Listeners hear of the start right after the buy request, before the transaction
				// completes or fails.
				NotifySpecialOfferPurchaseStarted(offer);
			}
		}

		private void OnTransactionStarted()
		{
            // Input is blocked only while the store is loaded, but OnTransactionCompleted always
            // unblocks it.
            if (AlleTro.Bridge.IsStoreLoaded)
            {
                PopupsScreenController.BlockInput();
            }
		}

		private void OnTransactionCompleted()
		{
			PopupsScreenController.UnblockInput();
		}


		private void OnProductBoughtHandler( string id )
		{
			// Only ids found in the product list are consumed. Consuming raises OnProductConsumed,
			// and that handler hands out the goods.
			for( int i = 0 ; i < InAppsManager.Instance.GetProductsCount() ; i++ )
			{
				if( id.Equals( InAppsManager.Instance.GetProductID( i ) ) )
				{
					AlleTro.Bridge.Consume( id );
				}
			}
		}

		/// <summary>
		/// Raises the product retrieved event.
		/// </summary>
		/// <param name="bought">Bought product identifiers.</param>
		/// <param name="notBought">Not bought product identifiers.</param>
		private void OnProductRetrievedHandler( List<string> bought, List<string> notBought )
		{
			// Restoring waits until loading ends. During the forced tutorial it waits until the
			// FINAL tutorial finishes instead.
			_boughtProductIds = bought;

			if( !CocTutorialManager.Instance.IsRunningForcedTutorial )
			{
				Loading.OnAllLoaded += OnAllLoadedHandler;
			}
			else
			{
				TutorialManager.Instance.OnTutorialFinished += OnTutorialFinishedHandler;
			}
		}

		/// <summary>
		/// Raises the all loaded event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		private void OnAllLoadedHandler( Loading sender, System.EventArgs e )
		{
			// This is a one-shot: the handler removes itself so that a later load does not restore
			// again.
			Loading.OnAllLoaded -= OnAllLoadedHandler;

			RestoreProducts();
		}

		/// <summary>
		/// Raises the tutorial finished event.
		/// </summary>
		/// <param name="tutorial">Tutorial.</param>
		private void OnTutorialFinishedHandler( TutorialTimeline tutorial )
		{
			// Other tutorials finishing are ignored, and the handler stays subscribed until FINAL
			// ends.
			if( tutorial.Name == User.TutorialState.FINAL.ToString() )
			{
				TutorialManager.Instance.OnTutorialFinished -= OnTutorialFinishedHandler;

				RestoreProducts();
			}
		}

		/// <summary>
		/// Restores the bought products.
		/// </summary>
		private void RestoreProducts()
		{
			// Each bought id that is known is consumed again, and every consume goes through
			// OnProductConsumedHandler to grant the goods.
			foreach( string productId in _boughtProductIds )
			{
				for( int i = 0 ; i < InAppsManager.Instance.GetProductsCount() ; i++ )
				{
					if( productId.Equals( InAppsManager.Instance.GetProductID( i ) ) )
					{
						AlleTro.Bridge.Consume( productId );
					}
				}
			}
		}

		/// <summary>
		/// Raises the product consumed event.
		/// </summary>
		/// <param name="productIdentifier">Product identifier.</param>
		private void OnProductConsumedHandler( string productIdentifier )
		{
			GiveProduct(productIdentifier);
		}


		/// <summary>
		/// Gives the correct product that the player request to buy.
		/// </summary>
		/// <param name="productIdentifier">Product identifier.</param>
		private void GiveProduct(string productIdentifier)
		{
			// Gems
			for( int i = 0 ; i < 6 ; i++ )
			{
				// Product indices 0 to 5 are treated as gem packs, and the same index i selects
				// the shop gems entry in GiveGems. An id that also matches a paid offer is granted
				// both.
				if( productIdentifier.Equals( InAppsManager.Instance.GetProductID(i)) )
				{
					this.GiveGems(i);
				}
			}

			// Special offers
			for (int i = 0; i < EconomyManager.Instance.GetSpecialOffersCount(); i++)
			{
				DocSpecialOffer offer = EconomyManager.Instance.GetSpecialOffer(i);

				// Free offers are already granted in TryPurchaseOffer, so only paid offers are
				// matched here.
				if (!offer.IsFree && productIdentifier.Equals(InAppsManager.Instance.GetProductID (offer.ProductIndex)))
				{
					this.GiveOffer(offer);
				}
			}
		}

		/// <summary>
		/// Gives the gems to the player for the first index product.
		/// </summary>
		/// <returns>The gems.</returns>
		/// <param name="k">The index of the first position.</param>
		private void GiveGems(int k)
		{
			CocDouble amount = EconomyManager.Instance.GetShopGems (k).Quantity;
			// The reason tag has the amount appended to "ShopGems".
			GameBuilderManager.Instance.ModifyResource3Hard(amount, "ShopGems"+amount, true);
			FXScreenController.ScreenController.StartFeedbackAnimation();

			if(CocScreenManager.Instance.IsScreenVisible<BuilderShopMainScreenController>())
			{
				BuilderShopMainScreenController.ScreenController.Refresh();
			}
		}

		/// <summary>
		/// Gives the offer to the player.
		/// </summary>
		/// <param name="offer">The offer to give.</param>
		private void GiveOffer(DocSpecialOffer offer, bool restored = false)
		{
			// An offer has three type/id slots, matched by type string. Slots with any other type
			// are skipped.
			string[] types = {offer.Item1Type, offer.Item2Type, offer.Item3Type};
			int[] ids = { offer.Item1Id, offer.Item2Id, offer.Item3Id};
			bool hasGacha = false;

			for(int i = 0; i < types.Length; i++)
			{
				if(types[i]== "Gacha")
				{
					var gacha = EconomyManager.Instance.GetGacha(ids[i]);
					// When restored is true, a gacha is given straight away. Otherwise it is
					// queued in PendingRewards and handed out once the gacha screen is shown.
					if (restored)
					{
						GachaManager.Instance.GiveGacha(gacha.GachaId);
					}
					else
					{
						hasGacha = true;
						UserManager.Instance.PendingRewards.Add(gacha.GachaId);
					}
						
				}
				else if (types[i]== "Gems")
				{
					var shopGems = EconomyManager.Instance.GetShopGems(ids[i]);
					GameBuilderManager.Instance.UpdateResource3Hard(shopGems.Quantity, "ShopSpecialOffer");
				}
				else if(types[i] == "Gold")
				{
					var shopGold = EconomyManager.Instance.GetShopGold(ids[i]);
					var rewardForMinute = EconomyManager.Instance.GetRewardForStage(UserManager.Instance.RecordStage);
					// Gold scales with the reward for the record stage. For example, a factor of
					// 10 with a reward of 50 gives 500.
					var amount = shopGold.QuantityFactor * rewardForMinute;
					GameBuilderManager.Instance.UpdateResource2(amount, true, true, "ShopSpecialOffer");
				}
				else if( types[i] == "Booster" )
				{
					BoosterManager.Instance.ActivateBooster(ids[i]); 
				}
			}

			// Listeners are notified only when restored is false.
			if (!restored)
			{
				NotifySpecialOfferGiven(offer);
			}

			if (hasGacha)
			{
				CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderGachaScreenController>(
					parameters:
					new ScreenManager.ShowParameters((int)CocScreenManager.ScreenOrder.DEFAULT, showMode: ScreenManager.ShowMode.Push),
					screenShownCallback: 
					() =>
					{
						// The screen is fetched only after it has been shown, so the pending
						// gachas are given while it is visible.
						BuilderGachaScreenController gachaScreen = CocScreenManager.Instance.GetScreen<BuilderGachaScreenController>();
						gachaScreen.GivePendingGachas();
					}
				);
			}
		}
			
		private void NotifySpecialOfferPurchaseStarted(DocSpecialOffer offerDoc)
		{
			if (this.OnSpecialOfferPurchaseStarted != null)
				this.OnSpecialOfferPurchaseStarted(this, offerDoc);
		}
			
		private void NotifySpecialOfferGiven(DocSpecialOffer offerDoc) 
		{
			if (this.OnSpecialOfferGiven != null)
				this.OnSpecialOfferGiven(this, offerDoc);
		}

		#endregion
	}
	}
}
