/*
 * Deserializes the GooglePlayReceipt.json fixture through
 * InAppPurchaseManager.DeserializeGoogleReceipt. It checks that the receipt, its Json and its
 * Signature are present and that the signature matches the expected literal exactly. It runs
 * synchronously in Start, with no login or frame wait.
 */
using Dice.Client;
using TorneVik.Common;
using UnityEngine;

public class GooglePlayReceiptTests : MonoBehaviour
{
	void Start()
	{
		var data = TestData.GetTestData("GooglePlayReceipt.json");
		var receipt = InAppPurchaseManager.DeserializeGoogleReceipt(data);
		
		IntegrationTest.Assert(receipt != null, "Failed to deserialize google receipt");
		IntegrationTest.Assert(receipt.Json != null, "Google receipt json was null");
		IntegrationTest.Assert(receipt.Signature != null, "Google receipt signature was null");
		IntegrationTest.Assert(receipt.Signature == "QnHlNc83UkO1prW4kjrzkuLLzcN8SLKD9M1nMJQeH5Ov5NbNS2EN5SoKjJimb+gNMdEkYxj1Vl87O2w1hxFKL+/7extzL8cVucAZbh9wX1Jc6lHOPxl/YMM5zSoFVcyfHQ3yRKjuyPUJSBeb2cNoWXYVTPNsvZpRngSxvHIg80djTJSkuNVisRV2kmX0dwVpev/9+WLQRTMlQfhyDlVovndcvrN7xOXlMgmwdfnyd213Hx6h1JYND3zU2icemDeuayQ67KSQBmk4rpM20ewIQyleCtdcF/CfRxY7Y4ILxEwHPMhaKOTuSp55xoVvXRFdH6Q/6WnQsfjPa/CRCuzGig==", "Google receipt signature didn't match");
		
		IntegrationTest.Pass();
	}
}
