/*
 * Keeps the device's local notifications in step with the app's pause state. They are all
 * cancelled when this object wakes and when the app resumes, and rebuilt each time the app pauses.
 * Rebuilding passes the attached ILocalNotificationPerGame's country code, JSON and config string
 * to ExternalDataParser. It schedules each parsed long-term notification under ids 0, 1, 2 and so
 * on, then the optional one-off notification under the next id. The one-off's app id, unique key
 * and id go to PlayerPrefs, so a later launch from it can open the store page and mark the key as
 * fired.
 */
using UnityEngine;
using System;
using SimpleJSON;
using CrimsonNotification.Internal;

//Schedules local notifications when the app is paused and cancels them on resume
namespace CrimsonNotification
{
    public class LocalNotificationAdapter : SingletonPerScene<LocalNotificationAdapter>
    {
        private ILocalNotificationPerGame gameInterface;

        /// <summary>
        /// PlayerPrefs keys written by UpdateNotification for the one-off notification and read
        /// back by TryToLaunchStore; the last-fired key holds the unique key of the one-off that
        /// has already launched the app.
        /// </summary>
        private const string NOTIF_APPID_PREFSKEY = "NOTIF_LAUNCH_APPID";
        private const string NOTIF_NOTIFICATIONID_PREFSKEY = "NOTIF_LAUNCH_NOTIFICATIONID";
        private const string NOTIF_UNIQUEID_PREFSKEY = "NOTIF_LAUNCH_UNIQUEID";
        private const string NOTIF_LAST_FIRED_UNIQUEID_PREFSKEY = "NOTIF_LAUNCH_FIREDUNIQUEID";

        private void Awake()
        {
            base.Awake(); 
            // Looks up the game-specific implementation on the same GameObject; every notification
            // build calls through it, so a missing one is logged repeatedly to stand out.
            gameInterface = GetComponent(typeof(ILocalNotificationPerGame)) as ILocalNotificationPerGame;
            if (gameInterface == null)
            {
                for (int i=0;i<10;i++)
                    Debug.LogError("ILocalNotificationPerGame Not Found");
            }
            // Clears whatever was still scheduled from earlier as soon as the object wakes.
            SA_Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
            InputManager.OnEscapePressed += delegate()
            {
            };
        }

        private void Start()
        {
            // The callback is subscribed before the load request below so it is in place whenever
            // the launch id is reported.
            SA_Singleton<AndroidNotificationManager>.Instance.OnNotificationIdLoaded += delegate(int notificationId)
            {
                TryToLaunchStore(notificationId);
            };
            SA_Singleton<AndroidNotificationManager>.Instance.LocadAppLaunchNotificationId();
        }

        private void TryToLaunchStore(int notificationId)
        {
            Debug.Log("App Launched by notification with id : " + notificationId);
            // Acts only when a one-off notification was stored and the launching id equals its
            // stored id; saving its unique key as fired makes UpdateNotification leave that
            // one-off out from then on.
            if (PlayerPrefs.HasKey(NOTIF_APPID_PREFSKEY) && 
                PlayerPrefs.HasKey(NOTIF_NOTIFICATIONID_PREFSKEY) && 
                PlayerPrefs.HasKey(NOTIF_UNIQUEID_PREFSKEY) &&
                notificationId == PlayerPrefs.GetInt(NOTIF_NOTIFICATIONID_PREFSKEY, -123))
            {
                //This means the app has been launched on notification
                PlayerPrefs.SetString(NOTIF_LAST_FIRED_UNIQUEID_PREFSKEY, PlayerPrefs.GetString(NOTIF_UNIQUEID_PREFSKEY));
                Application.OpenURL("market://details?id="+PlayerPrefs.GetString(NOTIF_APPID_PREFSKEY));
            }
        }

        public void Bridge_OnApplicationPause(bool pausing)
        {
            if (pausing) //Application going to pause, based on this, we need to regenerate our notifications
                UpdateNotification();
            else//Resuming back to the app, we need to cancel our local notifications
                SA_Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
        }

        private void UpdateNotification()
        {
            // Starts from an empty schedule so each pause replaces, rather than adds to, what was
            // scheduled before.
            SA_Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();

            // Nothing new is scheduled while the product named "Remove Ads" has a nonzero amount;
            // the cancel above still runs.
            if (ProductManager.instance.GetProductInfo("Remove Ads").amount != 0)
                return;

            ExternalDataParser parser = new ExternalDataParser(
                gameInterface.GetCountryCode(),
                gameInterface.GetJsonStringFromPlayfab(),
                gameInterface.GetDataFromGTM(),
                gameInterface);

            //Add Longterm
            var notifInfos = parser.GetNotificationList();
            // The lambda captures this local, so after the loop it equals the number of long-term
            // notifications and becomes the one-off's id: three parsed notifications get ids 0, 1
            // and 2 and the one-off gets 3.
            int idIterator = 0;
            notifInfos.ForEach((ExternalDataParser.NotificationInfo notification) =>
            {
                ScheduleNotification(idIterator, notification.title, notification.message, notification.time, notification.useSound);
                idIterator++;
            });

            ExternalDataParser.ScheduledNotification sched = parser.GetScheduledNotification();
            // Null means the parser found no complete one-off entry; a unique key equal to the
            // last fired one means it already launched the app, so it is not scheduled again.
            if (sched != null && !PlayerPrefs.GetString(NOTIF_LAST_FIRED_UNIQUEID_PREFSKEY).Equals(sched.uniqueKey))
            {
                //Set NotifDateTime
                int date = (int)DateTime.UtcNow
                    .Subtract(new DateTime(1970, 1, 1))
                    .TotalSeconds;

                // Seconds from now until the target Unix timestamp; a target already past is moved
                // to 60 seconds from now, e.g. a target 1000 s ahead gives 1000 and one 30 s
                // behind gives 60.
                int tmpDate = sched.timestamp - date;
                if (tmpDate < 0)
                {
                    tmpDate = 60;
                }

                //Set appId
                PlayerPrefs.SetString(NOTIF_APPID_PREFSKEY, sched.appId);
                PlayerPrefs.SetString(NOTIF_UNIQUEID_PREFSKEY, sched.uniqueKey);
                // Stored so TryToLaunchStore can tell this notification apart from the long-term
                // ones by its id.
                PlayerPrefs.SetInt(NOTIF_NOTIFICATIONID_PREFSKEY, idIterator);

                //Add Schedule
                ScheduleNotification(
                    idIterator,
                    sched.title,
                    sched.message,
                    tmpDate,
                    true);
            }
        }

        //time = in seconds from this instance
        private void ScheduleNotification(int index, string title, string message, int time, bool useSound)
        {
            if (Debug.isDebugBuild)
                Debug.LogWarning("ScheduledNotification " + index + " : " + message + " : " + time + " : " + useSound);
            // time is a delay in seconds and index the notification id; every notification is
            // shown even while the app is in the foreground and uses the same small and large icon
            // names.
            AndroidNotificationBuilder androidNotificationBuilder = new AndroidNotificationBuilder(index, title, message, time);
            androidNotificationBuilder.ShowIfAppIsForeground(true);
            androidNotificationBuilder.SetIconName("notif_small");
            androidNotificationBuilder.SetLargeIcon("notif_large");
            SA_Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(androidNotificationBuilder);
        }
    }
}
