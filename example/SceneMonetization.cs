// The host's part: the analytics test panel under the canvas, with its seven input fields and its three buttons.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public partial class Scene
    {
        /// <summary>
        /// Set by BuildMonetization to the analytics test panel under the canvas.
        /// </summary>
        public InfoHold InfoHold;

        static partial void BuildMonetization(Scene scene)
        {
            scene.InfoHold = Add<InfoHold>(scene.Canvas.transform, "AnalyticsTestPanel");
            // InfoHold's seven field objects must already exist once it is added, since each one
            // gets an InputField here and a null one would throw.
            foreach (var field in new[]
                     {
                         scene.InfoHold.SendEventPanelText, scene.InfoHold.ValuePanelName, scene.InfoHold.ValuePanelValue,
                         scene.InfoHold.TransactionProduct, scene.InfoHold.TransactionCurrency, scene.InfoHold.TransactionPrice,
                         scene.InfoHold.TransactionQuantity
                     })
            {
                field.AddComponent<InputField>();
            }
            // Each button is parented to the panel, and its click is a persistent listener on the
            // matching InfoHold method.
            NewButton(scene.InfoHold.transform, "SendEventButton", scene.InfoHold.SendEvent);
            NewButton(scene.InfoHold.transform, "SendEventWithValueButton", scene.InfoHold.SendEventWithValue);
            NewButton(scene.InfoHold.transform, "TransactionButton", scene.InfoHold.Transaction);
        }
    }
}
