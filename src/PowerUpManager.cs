/*
 * Tracks active power-ups and their remaining time, and stores each type's owned amount in
 * AntiHackInt prefs keyed by the enum name plus "Amount". GameManager's OnPowerUpStart adds an
 * entry and spends one unit. Update counts entries down during Gameplay and reports each expiry
 * through GameManager.PowerUpEnded, while a loss ends all active entries at once. TimeToEnd and
 * FixedPercentToEnd let other components time their endings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Serialization;

public class PowerUpManager : SingletonPerScene<PowerUpManager>
{
    public class PowerUpInfo
    {
        public PowerUp powerUp;
        public float timeToEnd;
    }

    [Serializable]
    public class PowerUpConfig
    {
        public PowerUpManager.PowerUp powerUp;
        public float duration;
    }

    public enum PowerUp
    {
        Fly,
        ObstacleDestroy,
        SlowMotion,
    }

    /// <summary>
    /// Using the same power-up twice adds a second entry, and the lookups return the first one
    /// found.
    /// </summary>
    List<PowerUpInfo> activedPowersUp;
    [SerializeField]
    PowerUpConfig[] powerUpsConfig;


    void Awake()
    {
        base.Awake();
        activedPowersUp = new List<PowerUpInfo>();
        foreach (PowerUp powerUp in Enum.GetValues(typeof(PowerUp)))
        {
            // Logs an error for each enum value without a config entry; the First calls below
            // would throw for such a value.
            if (powerUpsConfig.All(v => v.powerUp != powerUp)) Debug.LogError("Lack of configuration");
        }

        // Every Awake grants one of each power-up, capped at 3 by CollectPowerUp.
        foreach (PowerUp pu in Enum.GetValues(typeof(PowerUp)))
        {
            CollectPowerUp(pu);
        }
    }

    void OnEnable()
    {
        GameManager.OnPowerUpStart += UsePowerUp;
        GameManager.OnHasLost += DeactivePowerUpOnKill;
    }

    void OnDisable()
    {
        GameManager.OnPowerUpStart -= UsePowerUp;
        GameManager.OnHasLost -= DeactivePowerUpOnKill;
    }

    void Update()
    {
        // The countdown pauses outside Gameplay.
        if (SingletonPerScene<GameManager>.Instance.GameState != E_GameState.Gameplay) return;
        // Iterates backwards so RemoveAt does not shift entries that have not been visited yet.
        for (int i = activedPowersUp.Count - 1; i >= 0; --i)
        {
            activedPowersUp[i].timeToEnd -= Time.deltaTime;
            if (activedPowersUp[i].timeToEnd <= 0f)
            {
                SingletonPerScene<GameManager>.Instance.PowerUpEnded(activedPowersUp[i].powerUp,true);
                activedPowersUp.RemoveAt(i);
            }
        }
    }

    public bool IsAnyPowerUpActived()
    {
        return activedPowersUp.Count > 0;
    }

    public bool IsPowerUpActive(PowerUpManager.PowerUp powerUp)
    {
        return activedPowersUp.Any(v => v.powerUp == powerUp);
    }

    public float FixedPercentToEnd(PowerUpManager.PowerUp powerUp)
    {
        var info = activedPowersUp.FirstOrDefault(v => v.powerUp == powerUp);
        // For example, duration 10 and timeToEnd 5.25 give 4.75 / 9.5 = 0.5. The value reaches 0
        // half a second before expiry, and is -1 when the power-up is not active.
        return info != null ? (info.timeToEnd - 0.5f) / (powerUpsConfig.First(v => v.powerUp == powerUp).duration - 0.5f) : -1f;
    }

    public float TimeToEnd(PowerUpManager.PowerUp powerUp)
    {
        var info = activedPowersUp.FirstOrDefault(v => v.powerUp == powerUp);
        return info != null ? info.timeToEnd : -1f;
    }

    public int GetAvailableAmount(PowerUp powerUp)
    {
        var ahInt = new AntiHackInt(powerUp + "Amount");
        ahInt.LoadFromPrefs();
        return ahInt.p_value;
    }

    void CollectPowerUp(PowerUp powerUp)
    {
        var ahInt = new AntiHackInt(powerUp + "Amount");
        ahInt.LoadFromPrefs();
        // For example, 1 becomes 2, while 3 stays 3.
        ahInt.p_value = Mathf.Min(ahInt.p_value + 1, 3);
        ahInt.SaveToPrefs();
    }
    void UsePowerUp(PowerUp usedPowerUp)
    {
        var powerUp = new PowerUpInfo()
        {
            powerUp = usedPowerUp,
            timeToEnd = powerUpsConfig.First(v => v.powerUp == usedPowerUp).duration
        };

        GoogleAnalyticsV4.instance.LogEvent("PowerUpUsed", usedPowerUp.ToString(), string.Empty, 1);
        var ahInt = new AntiHackInt(usedPowerUp + "Amount");
        ahInt.LoadFromPrefs();
        ahInt.p_value -= 1;
        ahInt.SaveToPrefs();
        activedPowersUp.Add(powerUp);
    }

    /// <summary>
    /// Ends each entry with inGameplay false before clearing the list, so no entry is reported
    /// twice.
    /// </summary>
    void DeactivePowerUpOnKill()
    {
        activedPowersUp.ForEach(v => {SingletonPerScene<GameManager>.Instance.PowerUpEnded(v.powerUp, false); });
        activedPowersUp.Clear();
    }
}
