/*
 * Component with no members; attaching it adds no behaviour.
 */
using UnityEngine;
using WPSDKPlugin;

public class WindowsAdMobManager:MonoBehaviour
{

}
