/*
 * Exposes tuning values for ads, scoring, rewards, unlock offers, fast-forward and notifications
 * as read-only properties. Each getter looks up a string key on the per-scene plugin singleton
 * every time it is read, so nothing is cached and a caller sees whatever the plugin holds at that
 * moment. Floats, ints and strings each come from a typed getter on the plugin. Several keys
 * differ from the property names, so renaming a key string changes which setting is read even when
 * the property keeps its name.
 */
using System;
using UnityEngine;

public class ParameterCustomizer
{
	public float p_timeNoAdsAfterGameInstall { 
		get{ return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("timeNoAdsAfterGameInstall"); } 
	}

	public float p_timeNoAdsBetweenAdsShown { 
		get{ return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("timeNoAdsBetweenAdsShown"); } 
	}
		
	public int p_minimumScoreThreshold { 
		get{ return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetInt("minimumScoreThreshold"); } 
	}

	public int p_minimumGamesCount { 
		get{ return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetInt("minimumGamesCount"); } 
	}

	public float p_highScoreMultRelative { 
		get{ return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("highScoreMultRelative"); } 
	}

	public float p_highScoreMultIndependent { 
		get{ return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("highScoreMultIndependent"); } 
	}
		
	public int p_victoryRewardType { 
		get{ return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetInt("victoryRewardType"); } 
	}

	public int p_doubleMultiplerSecLength { 
		get{ return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetInt("doubleMultiplerSecLength"); } 
	}		 
	public float p_unlockNowDownLevel{
		get { return  SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("unlockNowDownLevel"); }
	}
	
	public float p_unlockNowUpLevel{
		get { return  SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("unlockNowUpLevel"); }
	}
	
	
	
	public float p_unlockNowDownLevelx2{
		get { return  SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("unlockNowDownLevelx2"); }
	}
	
	public float p_unlockNowUpLevelx2{
		get { return  SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("unlockNowUpLevelx2"); }
	}	
		
	public float p_unlockNowProbability{
		get { return  SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("unlockNowProbability"); }
	}
	
	/// <summary>
	/// Unlike the other getters, this one catches any exception from the lookup and returns 0.5
	/// instead of passing the failure to the caller.
	/// </summary>
	public float p_crossPlatformAdsProbability{
		get { 
			try {
                // Reads the key "CrossPlatformAds", which does not match the property name.
                return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("CrossPlatformAds");
            } catch(Exception) {	
				return 0.5f;
			}
		}
	}
	
	public float p_fastForwardDownLevel{
		get { return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("fastForwardDownLevel"); }
	}
	
	public float p_fastForwardUpLevel{
		get { return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("fastForwardUpLevel"); }
	}
	
	public float p_fastForwardUnlockPercent{
		get { return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("fastForwardUnlockPercent"); }
	}
	
	public float p_fastForwardProbability{
		get { return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("fastForwardProbability"); }
	}
	
	/// <summary>
	/// The string values are passed back unparsed, so callers must interpret the country list and
	/// notification config themselves.
	/// </summary>
	public string p_interactiveAdCountries{
		get { return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetString("InteractiveAdCountries"); }
	}

	public string p_localNotificationConfig {
		get { return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetString("LocalNotificationConfig"); }
	}

	public float p_amazonAdsPropability{
		get { return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("AmazonAdsPropability"); }
	}
	
	/// <summary>
	/// Reads the key "SuperSonicHeyzapProb", not the property's spelling.
	/// </summary>
	public float p_superSonicHeyzapPropablitiy{
		get { return SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetFloat("SuperSonicHeyzapProb"); }
	}
}
