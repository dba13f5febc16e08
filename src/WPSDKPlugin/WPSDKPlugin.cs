/*
 * Declares static entry points grouped by feature: store pages, sharing, message boxes, web,
 * device info, media, game invites and maps. Every void method returns at once without using its
 * arguments, and every DeviceInfo query returns an empty string. Dispatcher only stores two
 * delegates that each take an Action; nothing here reads them, so whoever assigns them decides how
 * a passed Action runs. The classes share no state and need no call order.
 */
using System;

namespace WPSDKPlugin
{
	public static class Dispatcher
	{  
	    // Action for UI dispatch that is set via Unity Engine
		public static System.Action< System.Action > InvokeOnAppThread{ get; set; }
		public static System.Action< System.Action > InvokeOnUIThread{ get; set; }

    }

    // MarketPlace

    public class Marketplace
    {
        public static void Reviews()
		{
		}

		public static void Search(string keyword)
		{
		}

		public static void Launch()
		{
		}

		public static void OpenAppDetail(string contentIdentifier)
		{
		}
    }

    // End MarketPlace
    // Sharer

    public class Sharer
    {
        /// <summary>
        /// Each overload adds one more recipient field, first cc and then bcc.
        /// </summary>
        public static void Email(string subject, string body, string toAddress)
        {
        }

        public static void Email(string subject, string body, string toAddress, string ccAddress)
        {
        }

        public static void Email(string subject, string body, string toAddress, string ccAddress, string bccAddress)
        {
        }

        public static void SMS(string toPhoneNumber, string bodyMessage)
        {
        }

        public static void ShareLink(string title, string url)
        {
        }

        public static void ShareLink(string title, string url, string message)
        {
        }

        public static void ShareStatus(string message)
        {
        }

    }
    // End Sharer
    // MessageBox

    public class MessageBox
    {
        public static void Show(string text)
        {
        }

        public static void Show(string text, string caption)
        {
        }

        public static void Show(string text, string caption, bool showOkCancel)
        {
        }
    }

    // End Message Box
    // Web

    public class Web
    {
        public static void LaunchUrl(string url)
        {
        }

        public static void SearchQuery(string keyword)
        {
        }
    }

    // End Web
    // Trial
    internal class Trial
    {
        /// <summary>
        /// Being internal, only code in this assembly can create one, and the constructor sets no
        /// state.
        /// </summary>
        public Trial()
        {
        }

    }
    // End Trial

    // Device Info
    public class DeviceInfo
    {
        public static string DeviceManufacturer()
        {
            // Returns string.Empty rather than null, as every DeviceInfo method does, so callers
            // can compare or concatenate the result without a null check.
            return string.Empty;
        }

        public static string DeviceFirmwareVersion()
        {
            return string.Empty;
        }

        public static string DeviceHardwareVersion()
        {
            return string.Empty;
        }

        public static string DeviceName()
        {
            return string.Empty;
        }

        public static string DeviceTotalMemory()
        {
            return string.Empty;
        }

        public static string PowerSource()
        {
            return string.Empty;
        }

    }
    // End Device Info

    // Media Player

    public class MediaPlayer
    {
        public static void PlayRemoteVideo(string url)
        {
        }

        public static void PlayLocalVideo(string videoName)
        {
        }
    }

    // End Media Player

    // Game
    public class Game
    {
        public static void Invite()
        {
        }
    }
    // End Game

    // Map
    public class Map
    {
        /// <summary>
        /// zoomLevel is 2 when omitted, and no range is enforced on it.
        /// </summary>
        public static void Open(string searchTerm, int zoomLevel = 2)
        {
        }

        public static void GetDirections(string searchTerm)
        {
        }
    }
    // End Map
}
