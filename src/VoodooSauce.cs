/*
 * Static API whose every method does nothing or returns a fixed value, and whose shorter overloads
 * forward to the fullest one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class VoodooSauce
{
	public const string VERSION = "2.9";
	public static string GetPlayerCohort()
	{
		// Gives every player the same empty cohort.
		return String.Empty;
	}
	public static void OnGameStarted()
	{
		// do nothing
	}
	
	public static void OnGameFinished(float score)
	{
		// Forwards as a completed level with no event properties.
		OnGameFinished(true, score, null);
	}

	public static void OnGameFinished(bool levelComplete, float score)
	{
		// Forwards the given completion flag with null event properties.
		OnGameFinished(levelComplete, score, null);
	}

	public static void OnGameFinished(bool levelComplete, float score, Dictionary<string, object> eventProperties)
	{
		// do nothing
	}

	public static void TrackCustomEvent(string eventName, Dictionary<string, object> eventProperties)
	{
		// do nothing
	}
	
	public static void TrackCustomEvent(string eventName)
	{
		// Forwards with null properties, which the full overload also ignores.
		TrackCustomEvent(eventName, null);
	}

	public static void TrackTenjinCustomEvent(string eventName)
	{
		// do nothing
	}
	
	public static void Purchase(string productId)
	{
		// do nothing
	}
	
	public static void RestorePurchases()
	{
		// do nothing
	}
	
	public static void ShowBanner(Action onBannerDisplayed)
	{
		// do nothing
	}

	public static void HideBanner()
	{
		// do nothing
	}
	
	public static void ShowInterstitial(Action onComplete)
	{
		// do nothing
	}
	
	public static bool IsRewardedVideoAvailable()
	{
		// Always false, so callers that check availability before showing ads never show a
		// rewarded video.
		return false;
	}
	
	public static bool IsInterstitialAvailable()
	{
		// Always false, so interstitials gated on this check never show.
		return false;
	}

	public static void ShowRewardedVideo(Action<bool> onComplete)
	{
		// do nothing
	}

	public static void SetInterstitialAdsDisplayConditions(int delayInSecondsBeforeFirstInterstitialAd, int delayInSecondsBetweenInterstitialAds, int maxGamesBetweenInterstitialAds)
	{
		// do nothing
	}

	public static void EnablePremium()
	{
		// do nothing
	}

	public static bool IsPremium()
	{
		// Always false whether or not EnablePremium was called, since that method stores nothing.
		return false;
	}

	public static void ShowCrossPromo(Action<AssetModel> onSuccess = null, Action onFailure = null)
	{
		// do nothing
	}

	public static void HideCrossPromo()
	{
		// do nothing
	}
	
	public static string GetLocalizedProductPrice(string productId)
	{
		// Ignores productId and returns the same price text for every product.
		return "1 TL";
	}
}
