using UnityEngine;

//Interface to override when there is notification parsing in the newgame
public interface ILocalNotificationPerGame
{
    /// <summary>
    /// Returning false makes the parser use the else texts or drop the notification.
    /// </summary>
    bool IsNotificationAllowed(SimpleJSON.JSONNode conditionsNode);
    
    string GetRealMessage(string msg);

    string GetCountryCode();

    string GetJsonStringFromPlayfab();

    string GetDataFromGTM();
}
