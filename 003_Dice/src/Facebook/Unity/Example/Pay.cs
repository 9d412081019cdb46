/*
 * Draws a product text field and a button that starts a Facebook Canvas payment for the entered
 * product, with the result handed to HandleResult.
 */
using UnityEngine;

namespace Facebook.Unity.Example
{
    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;

        protected override void GetGui()
        {
            LabelAndTextField("Product: ", ref payProduct);

            if (Button("Call Pay"))
            {
                this.CallFBPay();
            }

            GUILayout.Space(10);

        }

        private void CallFBPay()
        {
            FacebookDelegate<IPayResult> callback = this.HandleResult;

            // Requests quantity 1 under the "purchaseitem" action and leaves the five optional
            // arguments null.
            FB.Canvas.Pay(
                this.payProduct, 
                "purchaseitem",  
                1,
                null, 
                null, 
                null,
                null,
                null,
                callback);

        }
    }
}
