/*
 * Shows a popup telling the player they lack some quantity of a commodity, optionally with a way
 * to buy more. The instance registers itself on the Views service in OnLoaded. The static Show and
 * ShowWithoutBuy methods find it there, fill its fields, raise all property changes and push it
 * onto RootViewStack; they do nothing if no instance is registered. Show sends the DiamondDice key
 * to ShowWithoutBuy, and otherwise also starts a coroutine that broadcasts the storefront name to
 * child components. Segue callbacks switch TransitionComplete off while a segue runs.
 */
using System.Collections;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client
{
	public class InsufficientInventoryViewModel : ViewModel
	{
		private int _quantityLacking;

		private string _commodityKeyLacking;

		private string _actionText;

		private string _storefront;

		private bool _withBuy;

		private bool _segueInProgress;

		private void OnLoaded()
		{
			// Show and ShowWithoutBuy depend on this registration having happened first.
			CommonServiceFactory.GetService<Views>().InsufficientInventoryViewModel = this;
		}

		public static void Show(int quantityLacking, string commodityKeyLacking, string actionText, string storefront = "BonusRollStore")
		{
			// DiamondDice never gets the buy option or the embedded storefront, only the diamond
			// prompt.
			if (commodityKeyLacking == "DiamondDice")
			{
				ShowWithoutBuy(quantityLacking, commodityKeyLacking, actionText, storefront);
				return;
			}
			InsufficientInventoryViewModel insufficientInventoryViewModel = CommonServiceFactory.GetService<Views>().InsufficientInventoryViewModel;
			if (insufficientInventoryViewModel != null)
			{
				insufficientInventoryViewModel._withBuy = true;
				insufficientInventoryViewModel._quantityLacking = quantityLacking;
				insufficientInventoryViewModel._commodityKeyLacking = commodityKeyLacking;
				insufficientInventoryViewModel._actionText = actionText;
				insufficientInventoryViewModel._storefront = storefront;
				// Properties are refreshed before the push, so the view shows the new values.
				insufficientInventoryViewModel.RaiseAllPropertiesChanged();
				CommonServiceFactory.GetService<RootViewStack>().Push(insufficientInventoryViewModel);
				// The coroutine runs on the application instance rather than on this component.
				MojoApplication.Instance.StartCoroutine(insufficientInventoryViewModel.PopulateEmbeddedStorefront());
			}
		}

		public static void ShowWithoutBuy(int quantityLacking, string commodityKeyLacking, string actionText, string storefront = "BonusRollStore")
		{
			InsufficientInventoryViewModel insufficientInventoryViewModel = CommonServiceFactory.GetService<Views>().InsufficientInventoryViewModel;
			if (insufficientInventoryViewModel != null)
			{
				insufficientInventoryViewModel._withBuy = false;
				insufficientInventoryViewModel._quantityLacking = quantityLacking;
				insufficientInventoryViewModel._commodityKeyLacking = commodityKeyLacking;
				insufficientInventoryViewModel._actionText = actionText;
				insufficientInventoryViewModel._storefront = storefront;
				insufficientInventoryViewModel.RaiseAllPropertiesChanged();
				CommonServiceFactory.GetService<RootViewStack>().Push(insufficientInventoryViewModel);
			}
		}

		/// <summary>
		/// This is a callback for RentaFen segue delegate implementations. 
		/// It is called when the segue that launched this view 
		/// begins.
		/// </summary>
		public override void HandleSegueBegin()
		{
			base.HandleSegueBegin();
			_segueInProgress = true;
			RaisePropertyChanged("TransitionComplete", TransitionComplete);
		}

		/// <summary>
		/// This is a callback for RentaFen segue delegate implementations. 
		/// It is called when the segue that launched this view 
		/// completes.
		/// </summary>
		public override void HandleSegueComplete()
		{
			base.HandleSegueComplete();
			_segueInProgress = false;
			RaisePropertyChanged("TransitionComplete", TransitionComplete);
		}

		private IEnumerator PopulateEmbeddedStorefront()
		{
			// Waiting one frame delays the broadcast until after Show has pushed the view;
			// DontRequireReceiver means nothing fails when no child handles PopulateStorefront.
			yield return null;
			BroadcastMessage("PopulateStorefront", _storefront, SendMessageOptions.DontRequireReceiver);
		}

		public void Dismiss()
		{
			CommonServiceFactory.GetService<RootViewStack>().Pop();
		}

		public bool ShowBuy => _withBuy;

		public bool ShowDiamondPrompt => _commodityKeyLacking == "DiamondDice";

		/// <summary>
		/// Buy pops this popup and opens the stored storefront; it does nothing if no storefront
		/// view is registered.
		/// </summary>
		public void Buy()
		{
			StorefrontViewModel storefrontView = CommonServiceFactory.GetService<Views>().StorefrontView;
			if (storefrontView != null)
			{
				CommonServiceFactory.GetService<RootViewStack>().Pop();
				storefrontView.Show(_storefront);
			}
		}

		public string YourNeedsText
		{
			get
			{
				// For example, 1500 diamonds reads "an additional 1,500" followed by the diamond
				// sprite, with no action text.
				if (_commodityKeyLacking == "DiamondDice")
				{
					return string.Format(LocalizationManager.GetString("YouNeedAdditionalDiamonds", "You need an additional {0:n0} {1}", "Shown in a popup that shows that the player needs more diamonds to purchase/enter."), _quantityLacking, CommodityStringHelper.GetSprite(_commodityKeyLacking));
				}
				return string.Format(LocalizationManager.GetString("YouNeedAdditionalv2", "You need an additional {0:n0} {1} to {2}. Get some now!", "Shown in a popup that allows the user to buy more inventory items in order to complete an action such as entering a tournament, event, or other feature that has entry costs"), _quantityLacking, CommodityStringHelper.GetSprite(_commodityKeyLacking), _actionText);
			}
		}

		public string BuyMoreText => string.Format(LocalizationManager.GetString("BuyMoreItemInStore", "Buy more {0} in the store", "Shown as the call to action on a popup that allows the user to buy more inventory to enter a feature with costs"), CommodityStringHelper.GetSprite(_commodityKeyLacking));

		public string Storefront => _storefront;

		/// <summary>
		/// False from segue begin until segue complete, and true otherwise.
		/// </summary>
		public bool TransitionComplete => !_segueInProgress;
	}
}
