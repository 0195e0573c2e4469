/*
 * Declares an empty iOSLocalNotification class with no members.
 */
using UnityEngine;

public class iOSLocalNotification
{
}
