/*
 * Integration test for a storefront view model assigned in the inspector. It activates the view,
 * logs in, waits for the in-app purchase manager, shows the Gameboard storefront and checks its
 * title and listings. It then replaces that storefront's listings with hand-built ones to check
 * the MORE savings texts. A limited offer plus a normal listing then checks original prices and
 * how the offer gives way to its fallback after purchase events. A frame is yielded after each
 * change so entry view models are rebuilt before being read, and the store is popped at the end.
 */
using UnityEngine;
using System.Collections;
using TorneVik.Common;
using Dice.Client;
using System.Collections.Generic;
using TorneVik.Client.Services;

public class StorefrontTests : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector, since Start uses it without a null check.
    /// </summary>
    [SerializeField] private StorefrontViewModel _storefrontViewModel;

    private IEnumerator Start()
    {
        // Give the UI some time to process newly created views
        yield return null;

        _storefrontViewModel.gameObject.SetActive(true);

        // Give the UI some time to process newly created views
        yield return null;
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

        Debug.Log("Waiting for IAP manager to initialize...");
        var iapManager = CommonServiceFactory.GetService<InAppPurchaseManager>();
        // Show is not called until the IAP manager reports it is initialized.
        yield return new WaitWhile(() => !iapManager.IsInitialized);

        Debug.Log("Testing StorefrontViewModel...");
        _storefrontViewModel.Show("Gameboard");
        // Need to give time for storefront to be shown
        yield return null;
        // activeInHierarchy also requires every parent to be active, so this waits until the
        // storefront is actually visible in the hierarchy.
        yield return new WaitWhile(() => !_storefrontViewModel.gameObject.activeInHierarchy);
        IntegrationTest.Assert(_storefrontViewModel.Title != null, "Title should not be null");
        IntegrationTest.Assert(_storefrontViewModel.Listings.NullSafeCount() > 0, "Storefront viewmodel should have listings");
        IntegrationTest.Assert(_storefrontViewModel.gameObject.activeInHierarchy, "Storefront view should have become active");

        // Waits until IsTransitioning turns true before the listings are overridden.
        yield return new WaitWhile(() => !_storefrontViewModel.IsTransitioning);

        var testListings = new List<StoreListingSkuDto>();
        // Per the expected texts below, the savings text follows bonus rolls per cost penny
        // against a 1:1 ratio: B and E at 150 for 100 show 50%, C at 200 for 100 shows 100%, and A
        // and D at 1:1 show no text.
        testListings.Add(CreateListing(100,100, "A")); // 0% MORE!
        testListings.Add(CreateListing(150,100, "B")); // 50% MORE!
        testListings.Add(CreateListing(200,100, "C")); // 100% MORE!
        testListings.Add(CreateListing(200,200, "D")); // No MORE (1:1 ratio)
        testListings.Add(CreateListing(150,100, "E")); // 50% MORE!

        // Wait for any ongoing config refresh to finish
        yield return new WaitWhile(() => CommonServiceFactory.GetService<StorefrontsManager>().IsUpdatingStoreListings);

        // Hardcoding the listings so we can check specific values like MORE values and banner graphics
        CommonServiceFactory.GetService<StorefrontsManager>().OverrideListingsForStorefront("Gameboard", testListings);
        yield return null; // Give the UI time to render the new list
        // GetComponentsInChildren returns only active components in hierarchy order, so the index
        // checks assume entries are laid out in listing order.
        var entryModels = _storefrontViewModel.GetComponentsInChildren<StorefrontEntryViewModel>();
        IntegrationTest.Assert(entryModels.Length == 5, "Should now have 5 store listings but instead have " + entryModels.Length);
        IntegrationTest.Assert(entryModels[0].SavingsText == null,
            "First entry should have had null savings text but had "+ entryModels[0].SavingsText);
        IntegrationTest.Assert(entryModels[1].SavingsText == "<size=+5>50%</size>\nMORE!",
            "Second entry should have 50% More savings rich text but had " + entryModels[1].SavingsText);
        IntegrationTest.Assert(entryModels[2].SavingsText == "<size=+5>100%</size>\nMORE!",
            "Third entry should have 100% More savings rich text but had " + entryModels[2].SavingsText);
        IntegrationTest.Assert(entryModels[3].SavingsText == null,
            "Fourth entry should have had null savings text but had " + entryModels[3].SavingsText);
        IntegrationTest.Assert(entryModels[4].SavingsText == "<size=+5>50%</size>\nMORE!",
            "Fifth entry should have 50% More savings rich text but had " + entryModels[4].SavingsText);

        // Limited Offer API usage
        yield return StartCoroutine(CommonServiceFactory.GetService<StorefrontsManager>().PurgePurchaseCounts());
        
        // Purchase counts were purged just above, so A starts with none of its limit of 2 used; A
        // costs 50 pennies for the same 100 rolls that B sells for 100.
        var limitedOfferListing = CreateListing(100, 50, "A");
        var fallbackListing = CreateListing(100, 100, "B");
        var normalListing = CreateListing(200, 200, "C");
        limitedOfferListing.PurchaseLimitPerCustomer = 2;
        limitedOfferListing.FallbackListing = fallbackListing;
        limitedOfferListing.OriginalListing = fallbackListing;
        testListings = new List<StoreListingSkuDto>() { limitedOfferListing, normalListing };
        // Use one limited listing and one normal listing
        CommonServiceFactory.GetService<StorefrontsManager>().OverrideListingsForStorefront("Gameboard", testListings);

        yield return null; // Give the UI time to render the new list
        entryModels = _storefrontViewModel.GetComponentsInChildren<StorefrontEntryViewModel>();
        IntegrationTest.Assert(entryModels.Length == 2, "Should see 2 store listings but instead have " + entryModels.Length);
        IntegrationTest.Assert(entryModels[0].Listing.Name == "A", "First item should have been A but was " + entryModels[0].Listing.Name);
        // $1.00 matches the 100-penny cost of B, which is set as A's original listing.
        IntegrationTest.Assert(entryModels[0].OriginalPrice == "$1.00", "Sale item should show an original price of $1.00 but instead showed " + entryModels[0].OriginalPrice);
        IntegrationTest.Assert(entryModels[1].Listing.Name == "C", "First item should have been C but was " + entryModels[1].Listing.Name);
        // C has no original listing, so it shows no original price.
        IntegrationTest.Assert(entryModels[1].OriginalPrice == null, "Regular item should not show an original price");

        // Purchase A for the first time
        DomainEvents.Raise(new PurchaseCreditedEvent() { StoreSkuId = limitedOfferListing.Name});
        
        yield return null; // Give the UI time to render the new list
        entryModels = _storefrontViewModel.GetComponentsInChildren<StorefrontEntryViewModel>();
        // One purchase leaves one of A's two allowed purchases, so A is still shown.
        IntegrationTest.Assert(entryModels.Length == 2, "After purchase, should still see 2 store listings but instead have " + entryModels.Length);
        IntegrationTest.Assert(entryModels[0].Listing.Name == "A", "After purchase, first item should have been A but was " + entryModels[0].Listing.Name);
        IntegrationTest.Assert(entryModels[1].Listing.Name == "C", "After purchase, second item should have been C but was " + entryModels[1].Listing.Name);

        // Purchase A for the second time
        DomainEvents.Raise(new PurchaseCreditedEvent() { StoreSkuId = limitedOfferListing.Name });
        
        yield return null; // Give the UI time to render the new list
        entryModels = _storefrontViewModel.GetComponentsInChildren<StorefrontEntryViewModel>();
        IntegrationTest.Assert(entryModels.Length == 2, "After 2nd purchase, should still see 2 store listings but instead have " + entryModels.Length);
        // The second purchase reaches the limit of 2, so A is replaced in the same position by its
        // fallback B.
        IntegrationTest.Assert(entryModels[0].Listing.Name == "B", "After 2nd purchase, first item should have been B but was " + entryModels[0].Listing.Name);
        IntegrationTest.Assert(entryModels[1].Listing.Name == "C", "After 2nd purchase, second item should have been C but was " + entryModels[1].Listing.Name);

        // Purchase A for the third time
        DomainEvents.Raise(new PurchaseCreditedEvent() { StoreSkuId = limitedOfferListing.Name });

        yield return null; // Give the UI time to render the new list
        entryModels = _storefrontViewModel.GetComponentsInChildren<StorefrontEntryViewModel>();
        IntegrationTest.Assert(entryModels.Length == 2, "After 3rd purchase, should still see 2 store listings but instead have " + entryModels.Length);
        // A further purchase event for A leaves the fallback in place.
        IntegrationTest.Assert(entryModels[0].Listing.Name == "B", "After 3rd purchase, first item should have been B but was " + entryModels[0].Listing.Name);
        IntegrationTest.Assert(entryModels[1].Listing.Name == "C", "After 3rd purchase, second item should have been C but was " + entryModels[1].Listing.Name);

        // Close the store
        CommonServiceFactory.GetService<RootViewStack>().Pop(null);
        // Pop(null) closes the store, and the test passes once IsTransitioning turns true again.
        yield return new WaitWhile(() => !_storefrontViewModel.IsTransitioning);

        IntegrationTest.Pass();
    }

    /// <summary>
    /// Builds a listing that credits numBonusRolls BonusRoll plus one NoAds and debits costPennies
    /// of USP; name becomes both the listing name and the suffix of the IAP SKU.
    /// </summary>
    private StoreListingSkuDto CreateListing(int numBonusRolls, int costPennies, string name)
    {
        var listing = new StoreListingSkuDto
        {
            Credit = new InventoryAdjustmentDto
            {
                Adjustments = new List<LineItemAdjustmentDto>
                {
                    new LineItemAdjustmentDto() { CommodityKey = "BonusRoll", Quantity = numBonusRolls },
                    new LineItemAdjustmentDto() { CommodityKey = "NoAds", Quantity = 1 }
                }
            },
            Debit = new InventoryAdjustmentDto
            {
                Adjustments = new List<LineItemAdjustmentDto>
                {
                    new LineItemAdjustmentDto() { CommodityKey = "USP", Quantity = costPennies }
                }
            },
            DisplayDetails = new Dictionary<string, string> { { "Icon", "DumptruckOfRolls" } },
            IapSku = "com.google." + name,
            Name = name
        };

        return listing;
    }
}
