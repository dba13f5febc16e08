/*
 * Checks game rules without a scene: AntiHackInt storage, ExternalDataParser's notification list
 * and scheduled entry, and how SaveLoadManager.ConflictResolver merges two saves. Each test builds
 * its objects directly on the fresh engine that TestEngine provides.
 */
using System.Globalization;
using System.Linq;
using CrimsonNotification.Internal;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Rules of the game that need no scene.</summary>
    public class RulesTests : TestEngine
    {
        [Fact]
        public void AntiHackIntIsKeptInPlayerPrefsAndAHandEditReadsAsZero()
        {
            var saved = new AntiHackInt("__HighscoresPlay") { p_value = 1234 };
            // The value is stored under its key and read back after a save, DeleteAll and an
            // engine reset.
            saved.SaveToPrefs();
            PlayerPrefs.Save();
            PlayerPrefs.DeleteAll();
            Engine.Reset();

            var loaded = new AntiHackInt("__HighscoresPlay");
            loaded.LoadFromPrefs();
            Assert.Equal(1234, loaded.p_value);

            // A plain number written by hand does not pass the stored form's check, so loading
            // yields 0, not 9999.
            PlayerPrefs.SetString("__HighscoresPlay", "9999");
            loaded.LoadFromPrefs();
            Assert.Equal(0, loaded.p_value);
        }

        /// <summary>
        /// Notification texts keyed by id, with a language variant of n1, a sound_off flag on n2,
        /// and a scheduled entry.
        /// </summary>
        const string NotificationJson = @"{
            ""n1"": { ""title"": ""T1"", ""message"": ""Best [score]"" },
            ""n1_FR"": { ""title"": ""T1 fr"", ""message"": ""Meilleur"" },
            ""n2"": { ""title"": ""T2"", ""message"": ""M2"", ""sound_off"": ""true"" },
            ""scheduled"": { ""unique_key"": ""promo"", ""timestamp"": ""1700000000"", ""appid_android"": ""com.example.game"",
                ""title_android"": ""New game"", ""message_android"": ""Try it"", ""appid_ios"": ""123"" }
        }";

        [Fact]
        public void ExternalDataParserTakesTheCountryEntryFirstAndDropsBadPairs()
        {
            var game = new GameObject("notifications").AddComponent<LocalNotificationFTL2>();
            // On a device whose decimal separator is a comma.
            var culture = CultureInfo.CurrentCulture;
            // Under fr-FR a comma is the decimal separator, so 0.5 still reading as half a day
            // shows the parser does not follow the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            // Pairs are id-days: n1-1 gives 86400 s and n2-0.5 gives 43200 s; n3 has no text, n2-x
            // has no number and broken has no dash, so those three are dropped, leaving two.
            var parser = new ExternalDataParser("fr", NotificationJson, "n1-1;n2-0.5;n3-2;n2-x;broken", game);

            var list = parser.GetNotificationList();
            // Restored before the asserts, so a failing check does not leave fr-FR in place for
            // later tests.
            CultureInfo.CurrentCulture = culture;
            Assert.Equal(2, list.Count);
            // The n1_FR variant wins over n1, and sound stays on without sound_off.
            Assert.Equal(("T1 fr", "Meilleur", 86400, true), (list[0].title, list[0].message, list[0].time, list[0].useSound));
            Assert.Equal(("T2", 43200, false), (list[1].title, list[1].time, list[1].useSound));

            var scheduled = parser.GetScheduledNotification();
            Assert.Equal(("promo", 1700000000, "com.example.game", "New game", "Try it"),
                (scheduled.uniqueKey, scheduled.timestamp, scheduled.appId, scheduled.title, scheduled.message));
        }

        [Fact]
        public void ConflictResolverKeepsTheHigherValueOfEachKeyAndRejectsAnUncheckedSide()
        {
            var manager = new GameObject("managers").AddComponent<SaveLoadManager>();
            // Both sides carry the same __CORRECTNESS value, so both are accepted.
            string a = @"{""__CORRECTNESS"":""123"",""Hit" + "Segment1" + @""":""4"",""SpawnedSegment1"":""10"",""__is_unlockedSegment2"":""1""}";
            string b = @"{""__CORRECTNESS"":""123"",""HitSegment1"":""7"",""SpawnedSegment1"":""3""}";

            // Per key the larger number wins: 4 against 7 gives 7, 10 against 3 gives 10, and a
            // key on one side only is kept.
            var merged = JSON.Parse(manager.ConflictResolver(a, b));
            Assert.Equal(7, merged["HitSegment1"].AsInt);
            Assert.Equal(10, merged["SpawnedSegment1"].AsInt);
            Assert.Equal(1, merged["__is_unlockedSegment2"].AsInt);

            // A side without __CORRECTNESS is ignored, so its 99 loses to the other side's 7, or
            // to 4 when it is the right-hand side.
            Assert.Equal(7, JSON.Parse(manager.ConflictResolver(@"{""HitSegment1"":""99""}", b))["HitSegment1"].AsInt);
            Assert.Equal(4, JSON.Parse(manager.ConflictResolver(a, @"{""HitSegment1"":""99""}"))["HitSegment1"].AsInt);
        }
    }
}
