/*
 * Checks power-ups in GameScene through HostTest's driver: how many a start grants, and what Fly,
 * ObstacleDestroy and SlowMotion do while active and when they run out. UsePowerUp pauses by
 * pressing and releasing the dot, waits for the buttons to come onto the screen and taps the one
 * for the given power-up. Play resumes only with the next PressDot. Counts and timers come from
 * PowerUpManager, the time scale from StatsManager and Time, and pitch from the sound manager's
 * music source.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Power-ups in play, through the host.</summary>
    public class PowerUpTests : HostTest
    {
        static int Owned(PowerUpManager.PowerUp p) => PowerUpManager.Instance.GetAvailableAmount(p);

        /// <summary>Pauses before the start, waits for the owned power-ups to fly in and taps one.</summary>
        void UsePowerUp(PowerUpManager.PowerUp powerUp)
        {
            // A press and immediate release pauses the game, and two seconds let the owned
            // power-ups' buttons fly in.
            PressDot();
            m_driver.Release(Input.mousePosition.x, Input.mousePosition.y);
            m_driver.Wait(2f);
            // Single fails the test unless exactly one button carries the given power-up.
            var button = Object.FindObjectsOfType<PowerUpButtons>().Single(b => b.powerUp == powerUp);
            Assert.True(button.GetComponentInParent<PowerButtonAnimator>().IsOnScreen());
            m_driver.Tap(button.name);
            m_driver.Wait(0.2f);
        }

        [Fact]
        public void EachStartGrantsOneOfEachUpToThree()
        {
            StartPlaying();
            Assert.Equal(1, Owned(PowerUpManager.PowerUp.Fly));
            // Each further start on the same PlayerPrefs adds one of each: 1 becomes 2, then 3,
            // then stays at 3.
            for (int i = 0; i < 3; i++) Restart();
            Assert.All(System.Enum.GetValues(typeof(PowerUpManager.PowerUp)).Cast<PowerUpManager.PowerUp>(), p => Assert.Equal(3, Owned(p)));
        }

        [Fact]
        public void FlyLetsTheDotLeaveTheLineUntilItEnds()
        {
            StartPlaying();
            UsePowerUp(PowerUpManager.PowerUp.Fly);
            Assert.Equal(0, Owned(PowerUpManager.PowerUp.Fly));
            Assert.True(PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUp.Fly));
            // The one animator reporting an active power-up is Fly's, kept to read its progress
            // later.
            var used = Object.FindObjectsOfType<PowerUsedAnimator>().Single(u => u.IsPowerUpActived());

            PressDot();
            DragBy(200, 0);
            // With Fly active, the sideways drag leaves the line without ending play.
            m_driver.Wait(2f);
            Assert.Equal(E_GameState.Gameplay, State);
            // After two of Fly's five seconds, the cutoff of the Progress sprite's material must
            // lie between 0.3 and 0.6.
            Assert.InRange(used.GetComponentsInChildren<SpriteRenderer>().Single(r => r.name == "Progress").material.GetFloat("_Cutoff"), 0.3f, 0.6f);

            DragBy(-200, 0);
            // Back on the line, 3.5 more seconds take Fly to 5.5 seconds in total, past its end.
            m_driver.Wait(3.5f);
            Assert.False(PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUp.Fly));
            Assert.False(used.IsPowerUpActived());
        }

        [Fact]
        public void ObstacleDestroyLetsAMovingObstacleCrossTheDot()
        {
            // The finally clears the debug setting so it cannot reach later starts.
            System.Environment.SetEnvironmentVariable("GAME_DEBUG", "m_sequenceObstacles");
            try { StartPlaying(); }
            finally { System.Environment.SetEnvironmentVariable("GAME_DEBUG", null); }
            UsePowerUp(PowerUpManager.PowerUp.ObstacleDestroy);
            var mover = GameObject.Find("Mover").transform;

            PressDot();
            DragBy(0, 500);
            // Climbs until the dot is within 0.05 below the Mover's height, for at most 600 frames
            // of a sixtieth of a second.
            for (int i = 0; i < 600 && CharacterDot.Instance.transform.position.y < mover.position.y - 0.05f; i++) m_driver.Wait(1f / 60);
            m_driver.Release(Input.mousePosition.x, Input.mousePosition.y);
            // Over 240 frames, four seconds, the closest dot-to-Mover distance is tracked, showing
            // the obstacle crossed the dot while the game stayed paused rather than lost.
            float closest = float.MaxValue;
            for (int i = 0; i < 240; i++)
            {
                m_driver.Wait(1f / 60);
                closest = Mathf.Min(closest, Vector2.Distance(mover.position, CharacterDot.Instance.transform.position));
            }
            Assert.True(closest < 0.3f);
            Assert.Equal(E_GameState.Pause, State);
        }

        [Fact]
        public void SlowMotionSlowsTimeAndMusicUntilItEnds()
        {
            StartPlaying();
            UsePowerUp(PowerUpManager.PowerUp.SlowMotion);
            PressDot();
            m_driver.Wait(2f);
            // SlowMotion sets the multiplier to 0.6, and the time scale falls below 0.7 with it.
            Assert.Equal(0.6f, StatsManager.Instance.TimeScaleMultipler, 2);
            Assert.True(Time.timeScale < 0.7f);
            Assert.True(SoundManager.Instance.m_mainSource.pitch < 1f);

            // Its five seconds pass in slowed time.
            m_driver.Wait(7f);
            Assert.False(PowerUpManager.Instance.IsAnyPowerUpActived());
            Assert.Equal(1f, StatsManager.Instance.TimeScaleMultipler);
            Assert.Equal(1f, SoundManager.Instance.m_mainSource.pitch);
        }

        [Fact]
        public void ALossEndsThePowerUps()
        {
            StartPlaying();
            UsePowerUp(PowerUpManager.PowerUp.SlowMotion);
            PressDot();
            DragBy(250, 0);
            m_driver.Wait(0.2f);
            // Losing the round ends the active power-up at once and restores the multiplier to 1.
            Assert.False(PowerUpManager.Instance.IsAnyPowerUpActived());
            Assert.Equal(1f, StatsManager.Instance.TimeScaleMultipler);
        }

        [Fact]
        public void PowerUpsCountDownOnlyInPlay()
        {
            StartPlaying();
            var powerUps = PowerUpManager.Instance;
            UsePowerUp(PowerUpManager.PowerUp.Fly);
            Assert.Equal(0, powerUps.GetAvailableAmount(PowerUpManager.PowerUp.Fly));
            // Activated while paused, Fly shows all five seconds left and 1 as its fraction, while
            // a power-up that is not active reports -1.
            Assert.Equal(5f, powerUps.TimeToEnd(PowerUpManager.PowerUp.Fly));
            Assert.Equal(1f, powerUps.FixedPercentToEnd(PowerUpManager.PowerUp.Fly));
            Assert.Equal(-1f, powerUps.TimeToEnd(PowerUpManager.PowerUp.SlowMotion));
            m_driver.Wait(1f);
            // A second of pause takes nothing off the timer.
            Assert.Equal(5f, powerUps.TimeToEnd(PowerUpManager.PowerUp.Fly));

            PressDot();
            m_driver.Wait(2.5f);
            // 2.5 seconds of play leave 2.5 of 5 seconds, about 0.5 of the whole.
            Assert.InRange(powerUps.FixedPercentToEnd(PowerUpManager.PowerUp.Fly), 0.4f, 0.5f);
            m_driver.Wait(3f);
            // Three more seconds bring play time to 5.5 seconds, past Fly's end.
            Assert.False(powerUps.IsPowerUpActive(PowerUpManager.PowerUp.Fly));
        }
    }
}
