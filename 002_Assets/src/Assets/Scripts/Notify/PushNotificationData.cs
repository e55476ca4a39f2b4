/*
 * Holds one local notification: when it fires, its kind, and a floor name.
 */
using System;

// ローカル通知1件 (NotificationType は PushNotification.NotificationType*)
public class PushNotificationData
{
	public DateTime PushTime { get; set; }
	public int NotificationType { get; set; }
	public string FloorName { get; set; }
}
