/*
 * Keeps a persistent record of cross-promotions and a local copy of each one's video. The record
 * is stored as JSON in ObscuredPrefs and the videos as files in the PanCrossPromo cache folder.
 * Initialize must run first: it empties the Recycle folder and loads the record that
 * GetCachedPromo and CacheCrossPromotion read. CacheCrossPromotion downloads a video only for a
 * new promotion, a changed video URL or a missing local path. The record is saved only after a
 * video has been written.
 */
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using Dranolio.Plugins.PanCache;
using Dranolio.Plugins.PanGameMaster.CrossPromotion.Models;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.Utility;
using UnityEngine;
using UnityEngine.Networking;

namespace Dranolio.Plugins.PanGameMaster.CrossPromotion
{
    public static class CrossPromoCacheManager
    {
        //###########################################
        //################# CONST ###################
        //###########################################
        private static readonly PanLog.PanLog Log = new PanLog.PanLog(typeof(CrossPromoCacheManager).Name, DebugLevels.Warning);
        
        //###########################################
        //################ MEMBERS ##################
        //###########################################
        private static readonly string InfoKey = "CachedCrossPromotions";
        private static readonly string CacheFolderName = "PanCrossPromo";
        /// <summary>
        /// Holds replaced videos under random names until the next Initialize deletes the folder.
        /// </summary>
        private static readonly string RecycleFolderName = "Recycle";
        /// <summary>
        /// Null until Initialize loads it.
        /// </summary>
        private static CrossPromotionCacheInfo _cachedCrossPromotionsInfo;
        //###########################################
        //################## UTILS ##################
        //###########################################
        public static void Initialize()
        {
            Singleton<PanCache.PanCache>.Instance.DeleteDirectory(RecycleFolderName);
            
            Log.Info("Cleared unused cross promotion cache directory", nameof(CrossPromoCacheManager));

            _cachedCrossPromotionsInfo = GetInfo();
            
            Log.Info("Cross Promotion Cache Manager initialized!", nameof(CrossPromoCacheManager));
        }

        /// <summary>
        /// Always calls onComplete with the stored record rather than the object passed in, so its
        /// CachedVideoLocalPath comes along. A failed download still calls it, with an empty path
        /// for a new promotion or the previous path for a known one.
        /// </summary>
        public static IEnumerator CacheCrossPromotion(CrossPromotionData crossPromo,
            Action<CrossPromotionData> onComplete)
        {
            var cachedPromotion = GetCachedPromo(crossPromo.Id);
            if (cachedPromotion == null)
            {
                // A new promotion joins the in-memory record before its download, so it stays
                // listed even if the download fails; the prefs change only when a download
                // succeeds.
                _cachedCrossPromotionsInfo.Promotions.Add(crossPromo);
                cachedPromotion = crossPromo;
                yield return DownloadAndCacheCrossPromoVideo(cachedPromotion);
            }
            else if (cachedPromotion.VideoUrl != crossPromo.VideoUrl || string.IsNullOrEmpty(cachedPromotion.CachedVideoLocalPath)) //there is a new video for cached promotion, or its video never downloaded
            {   
                cachedPromotion.VideoUrl = crossPromo.VideoUrl;
                yield return DownloadAndCacheCrossPromoVideo(cachedPromotion);
            }

            onComplete?.Invoke(cachedPromotion);
        }

        public static CrossPromotionData GetCachedPromo(string promotionId)
        {
            foreach (var cachedPromo in _cachedCrossPromotionsInfo.Promotions)
            {
                if (cachedPromo.Id == promotionId)
                {
                    return cachedPromo;
                }
            }

            return null;
        }

        private static IEnumerator DownloadAndCacheCrossPromoVideo(CrossPromotionData data)
        {
            using var www = UnityWebRequest.Get(data.VideoUrl);
            yield return www.SendWebRequest();
            
            // Any status but 200 ends here without writing a file or saving the record.
            if (www.responseCode != 200)
            {
                Log.Warning($"Status: {www.responseCode} - {www.error}", string.Empty);
                yield break;
            }
            
            Singleton<PanCache.PanCache>.Instance.CreateCacheIfNotExist(CacheFolderName);
            
            var extension = System.IO.Path.GetExtension(data.VideoUrl);
            // Id "a1" with a URL ending in ".mp4" gives the file name "a1.mp4".
            var fileName = data.Id + extension; 
            
            // An existing file is moved to Recycle under a new GUID instead of being overwritten,
            // and Initialize deletes it on the next start.
            if (Singleton<PanCache.PanCache>.Instance.DoesFileExist(CacheFolderName,fileName))
            {
                Singleton<PanCache.PanCache>.Instance.MoveFile(CacheFolderName, fileName, RecycleFolderName,
                    Guid.NewGuid().ToString());
            }
            
            // The path returned by WriteFile is stored on the record and then persisted by
            // SaveInfo.
            data.CachedVideoLocalPath = Singleton<PanCache.PanCache>.Instance.WriteFile(CacheFolderName, fileName,
                www.downloadHandler.data);
            
            SaveInfo();
        }

        private static CrossPromotionCacheInfo GetInfo()
        {
            var infoText = ObscuredPrefs.GetString(InfoKey, string.Empty);
            // When nothing has been saved yet, an empty record is returned.
            if (string.IsNullOrEmpty(infoText))
            {
                return new CrossPromotionCacheInfo();
            }

            return JsonUtility.FromJson<CrossPromotionCacheInfo>(infoText);
        }

        private static void SaveInfo()
        {
            var info = JsonUtility.ToJson(_cachedCrossPromotionsInfo);
            ObscuredPrefs.SetString(InfoKey, info);
        }
    }
}
