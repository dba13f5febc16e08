using System;
using System.Collections.Generic;

namespace CrimsonNotification
{
    namespace Internal
    {
        //This class will be fed the external datas, and parse it out to fill in modifyableObject
        public class ExternalDataParser
        {
            private const int SECOND = 1;
            private const int MINUTE = 60;
            private const int HOUR = 3600;
            private const int DAY = 86400;

            //Concrete interface, triggered when push notif is built
            private ILocalNotificationPerGame gameConcreteInterface;

            //Output
            private List<NotificationInfo> notificationInfos;
            private ScheduledNotification scheduledNotification;

            //Notif Info Struct
            public class NotificationInfo
            {
                public int time;
                public string title;
                public string message;
                public bool useSound;
            }

            //Scheduled Notification Info
            public class ScheduledNotification
            {
                public String uniqueKey;
                public int timestamp;
                public string appId;
                public string title;
                public string message;
            }

            //In main constructor we will do parsing, then do another parsing based on configuration
            public ExternalDataParser(string countryCode,
                string jsonStrFromPlayfab,
                string dataFromGtm,
                ILocalNotificationPerGame gameInterface)
            {
                notificationInfos = new List<NotificationInfo>();
                gameConcreteInterface = gameInterface;

                if (string.IsNullOrEmpty(jsonStrFromPlayfab) ||
                    string.IsNullOrEmpty(dataFromGtm) ||
                    string.IsNullOrEmpty(countryCode))
                {
                    UnityEngine.Debug.LogWarning("Parse problem1 : " + string.IsNullOrEmpty(jsonStrFromPlayfab) + " : " + string.IsNullOrEmpty(dataFromGtm) + string.IsNullOrEmpty(countryCode));
                    return;
                }

                //gtm configuration by country
                SimpleJSON.JSONNode cachedPlayfabJson = SimpleJSON.JSON.Parse(jsonStrFromPlayfab);
                string[] cachedGtmConfigArr = dataFromGtm.Split(';');
                //loop the gtm configuration
                foreach(string paramPair in cachedGtmConfigArr)
                {
                    string[] pairArr = paramPair.Split('-');
                    //not a 2element, clearly a problem
                    if (pairArr.Length != 2)
                    {
                        UnityEngine.Debug.LogWarning("Parse problem2");
                        continue;
                    }

                    //Check for second value in pair, if found, we take
                    NotificationInfo result = CreateInfoForParams(countryCode, pairArr[0], pairArr[1], cachedPlayfabJson);
                    if (result != null)
                        notificationInfos.Add(result);
                }

                scheduledNotification = CreateScheduledNotification(countryCode, cachedPlayfabJson);
            }

            public List<NotificationInfo> GetNotificationList()
            {
                return notificationInfos;
            }

            public ScheduledNotification GetScheduledNotification()
            {
                return scheduledNotification;
            }

            private ScheduledNotification CreateScheduledNotification(string countryCode, SimpleJSON.JSONNode jsonNode)
            {
                //The platform
                string platform = string.Empty;
#if UNITY_ANDROID
                platform = "android";
#elif UNITY_IPHONE
            platform = "ios";
#endif
                SimpleJSON.JSONNode resultNode = null;
                if (jsonNode["scheduled_" + countryCode.ToUpper()] != null)
                    resultNode = jsonNode["scheduled_" + countryCode.ToUpper()];
                else if (jsonNode["scheduled"] != null)
                    resultNode = jsonNode["scheduled"];

                if (resultNode != null && 
                    resultNode["unique_key"] != null && 
                    resultNode["timestamp"] != null &&
                    resultNode["appid_" + platform] != null && 
                    resultNode["title_" + platform] != null &&
                    resultNode["message_" + platform] != null)
                {
                    return new ScheduledNotification()
                    {
                        uniqueKey = resultNode["unique_key"].Value,
                        timestamp = resultNode["timestamp"].AsInt,
                        appId = resultNode["appid_" + platform].Value,
                        title = resultNode["title_" + platform].Value,
                        message = resultNode["message_" + platform].Value
                    };
                }
                return null;
            }

            //This function will return a Notification, or null
            private NotificationInfo CreateInfoForParams(string countryCode, string notificationId, string timeModifierString, SimpleJSON.JSONNode cachedPlayfabJson)
            {
                //On condition the notificationId should exist
                string result = null;
                if (cachedPlayfabJson[notificationId + "_" + countryCode.ToUpper()] != null)
                    result = notificationId + "_" + countryCode.ToUpper();
                else if (cachedPlayfabJson[notificationId] != null)
                    result = notificationId;
                else
                    UnityEngine.Debug.LogWarning("Pair Not Found for " + notificationId + " result " + (string)cachedPlayfabJson[notificationId + "_" + countryCode.ToUpper()] + " : " + (string)cachedPlayfabJson["n1"] + " pure json " + cachedPlayfabJson.ToString());
                //This should be a second condition to prevent long term to appear on json damage
                if (result != null)
                {
                    NotificationInfo notificationInfo = jsonToInfo(cachedPlayfabJson[result], cachedPlayfabJson[notificationId + "_conditions"], timeModifierString);
                    if (notificationInfo != null)
                        return notificationInfo;
                }
                return null;
            }

            //give a formated node, which returns either a notification, or a "no notification" conclusion
            private NotificationInfo jsonToInfo(SimpleJSON.JSONNode jsonNode, SimpleJSON.JSONNode jsonConditions, string timeModifierString)
            {
                NotificationInfo outputInfo = new NotificationInfo();
                //Time modifier is a string, which is a float in the end
                float ret;
                if (!float.TryParse(timeModifierString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ret))
                {
                    UnityEngine.Debug.LogWarning("Cannot Parse float");
                    return null;
                }
                outputInfo.time = (int)(ret * DAY);
                outputInfo.useSound = jsonNode["sound_off"] == null ? true : !jsonNode["sound_off"].AsBool;
                if (gameConcreteInterface.IsNotificationAllowed(jsonConditions))
                {
                    outputInfo.message = jsonNode["message"] != null ? gameConcreteInterface.GetRealMessage(jsonNode["message"].Value) : string.Empty;
                    outputInfo.title = jsonNode["title"] != null ? jsonNode["title"].Value : string.Empty;
                }
                else
                {
                    if (jsonNode["message_else"] != null)
                    {
                        if (jsonNode["title_else"] != null)
                            outputInfo.title = jsonNode["title_else"].Value;
                        else
                            outputInfo.title = jsonNode["title"] != null ? jsonNode["title"].Value : string.Empty;

                        outputInfo.message = gameConcreteInterface.GetRealMessage(jsonNode["message_else"].Value);
                    }
                    else {
                        return null;
                    }
                }
                return outputInfo;
            }
        }
    }
}
