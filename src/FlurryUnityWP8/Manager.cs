/*
 * Offers static entry points for sessions, event logging, error logging, page views and user
 * settings; every method body is empty, so each call returns at once and its arguments, including
 * any EventParameters list, are neither read nor kept.
 */
using System;
using System.Collections.Generic;

namespace FlurryUnityWP8
{
    /// <summary>
    /// No state is held and all members are static, so calls need no set order.
    /// </summary>
    public class Manager
    {
        public static void StartSession(string apiKey)
        {
        }
        public static void EndSession()
        {
        }
        public static void LogEvent(string eventName)
        {
        }
        public static void LogEvent(string eventName, bool timed)
        {
        }
        public static void LogEvent(string eventName, List<EventParameters> parameters)
        {
        }
        public static void LogEvent(string eventName, List<EventParameters> parameters, bool timed)
        {
        }
        public static void LogError(string message, Exception ex)
        {
        }
        public static void LogPageView()
        {
        }
        public static void SetSessionContinueSeconds(int seconds)
        {
        }
        public static void SetVersion(string version)
        {
        }
        public static void SetUserId(string userID)
        {
        }
        public static void SetAge(int age)
        {
        }
        public static void SetGrender(string gender)
        {
        }
    }
}
