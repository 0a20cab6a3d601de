/*
 * Builds and sends the web requests of the cross-promotion feature: a POST for the next promotion,
 * and GETs for impression, click and adjust tracking. Each Create method starts sending at once
 * and returns the pending operation. AsyncWebRequest waits for that operation in a coroutine,
 * passes it to the handler, then disposes the request and its download handler. The handler must
 * therefore read the response before it returns.
 */
using System.Collections;
using Game.Scripts.Models;
using Dranolio.Models;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanGameMaster.CrossPromotion.Models;
using UnityEngine;
using UnityEngine.Networking;

namespace Dranolio.Plugins.PanGameMaster.CrossPromotion
{
    public static class CrossPromotionWebHandler
    {
        //###########################################
        //################# CONST ###################
        //###########################################
        public static string PanGmCrossPromotionUrl =  $"{PanGameConfig.PanReportingServerUrl}/crossPromotion";
        //###########################################
        //################ CREATORS #################
        //###########################################
        public static UnityWebRequestAsyncOperation CreatePanGetCrossPromotionRequest(string lastPromotionId,
            string shownPromotions)
        {
            var form = new WWWForm();
            // The cast selects WWWForm.AddField's int overload.
            form.AddField("playerId", (int) PanGm.PlayerId);
            form.AddField("gameId", GameConfig.Instance.GameId);
            form.AddField("shownPromotions", shownPromotions);
            form.AddField("platform", PanGameConfig.PlatformId);
            // lastPromotionId is sent only when it is non-empty.
            if (!string.IsNullOrEmpty(lastPromotionId))
            {
                form.AddField("lastPromotionId", lastPromotionId);
            }
            
            var www = UnityWebRequest.Post($"{PanGmCrossPromotionUrl}/getPromotion", form);
            return www.SendWebRequest();
        }
        
        public static UnityWebRequestAsyncOperation CreateImpressionTrackRequest(CrossPromotionData data)
        {
            var www = UnityWebRequest.Get(data.ImpressionUrl);
            return www.SendWebRequest();
        }
        
        public static UnityWebRequestAsyncOperation CreatePanAdClickRequest(CrossPromotionData data)
        {
            var clickUrl =
                $"{PanGameConfig.PanReportingServerUrl}/crossPromotion/click?playerId={PanGm.PlayerId}&gameId={GameConfig.Instance.GameId}&promotionId={data.Id}&platform={PanGameConfig.PlatformId}";
            var www = UnityWebRequest.Get(clickUrl);
            return www.SendWebRequest();
        }
        
        public static UnityWebRequestAsyncOperation CreateAdjustTrackRequest(CrossPromotionData data)
        {
            var www = UnityWebRequest.Get(data.AdjustUrl); 
            return www.SendWebRequest();
        }
        //###########################################
        //################## UTILS ##################
        //###########################################
        public static void AsyncWebRequest(UnityWebRequestAsyncOperation op, ResponseHandler onResponse = null)
        {
            // Each coroutine is keyed by the operation's hash code as a string.
            EnumeratorExtensions.StartCoroutine(
                AsyncRequestHandlerRoutine(op, onResponse), $"{op.GetHashCode()}");
        }

        private static IEnumerator AsyncRequestHandlerRoutine(UnityWebRequestAsyncOperation op,
            ResponseHandler responseHandler = null)
        {
            yield return op;
            responseHandler?.Invoke(op);
            // Setting this makes Dispose release the download handler as well, so the response
            // data is gone once the handler has returned.
            op.webRequest.disposeDownloadHandlerOnDispose = true;
            op.webRequest.Dispose();
        }
    }
}
