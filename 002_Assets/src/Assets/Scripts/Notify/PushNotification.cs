/*
 * Keeps a static queue of pending notification entries, sorted by time, plus per-instance lists of
 * pet break-end and pet alert entries gathered for suspension. AddToQueue and
 * RemoveDailyBonusNotification both end in RebuildNotificationList, which drops entries whose
 * PushTime has passed and sorts the rest earliest first. RebuildNotificationListFromSuspend
 * replaces the queue with delivering-floor rows from the database. It then appends both pet lists
 * and one entry at the time the cop warning level fills, and rebuilds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameTables;
using System.Linq;

public class PushNotification : MonoBehaviour {

    /// <summary>
    /// Type codes stored in PushNotificationData.NotificationType; RemoveDailyBonusNotification
    /// filters on the daily bonus code.
    /// </summary>
    public const int NotificationTypeDelivering = 0;
    public const int NotificationTypeSelling = 1;
    public const int NotificationTypeConstruction = 3;
    public const int NotificationTypeDailyBonus = 4;
    public const int NotificationTypePetAlert = 5;
    public const int NotificationTypePetFinishBreak = 6;
    public const int NotificationTypeNoPatrol = 7;
    public static PushNotification Instance = null;
    /// <summary>
    /// Shared by all instances. RebuildNotificationList assigns a new list to it rather than
    /// sorting in place, so a reference taken earlier stops tracking the queue.
    /// </summary>
    public static List<PushNotificationData> PushNotificationDataList = new List<PushNotificationData>();

    public List<PushNotificationData> PetBreakEndData = new List<PushNotificationData>();
    public List<PushNotificationData> PetAlertData = new List<PushNotificationData>();

    public static bool IsDeliverNofityEnabled = true;
    public static bool IsSaleNofityEnabled = true;
    public static bool IsDailyBonusNotifyEnabled = true;
    public static bool IsPetAlertNotifyEnabled = true;
    public static bool IsPetHungryNotifyEnabled = true;
    public static bool IsCopWarnNotifyEnabled = true;

    void Awake()
    {
    }

    /// <summary>
    /// Rebuilds the notification list.
    /// </summary>
    private static void RebuildNotificationList()
    {
        if (PushNotificationDataList.Count < 1)
        {
            return;
        }

        // After a removal, i is stepped back so the next element, now shifted into slot i, is not
        // skipped. Example: [past, past, future] loses both past entries and keeps the future one.
        for (int i = 0; i < PushNotificationDataList.Count; i++)
        {
            TimeSpan totalTime = PushNotificationDataList[i].PushTime - DateTime.Now;

            if (totalTime.CompareTo(TimeSpan.Zero) < 0)
            {
                PushNotificationDataList.Remove(PushNotificationDataList[i]);
                i--;
            }
        }
         
        // OrderBy sorts ascending and keeps ties in their order, so the earliest PushTime ends up
        // first.
        var descending = PushNotificationDataList.OrderBy(element => element.PushTime);
        PushNotificationDataList = descending.ToList();
    }

    public static void AddToQueue(PushNotificationData pnItem)
    {
        PushNotificationDataList.Add(pnItem);
        RebuildNotificationList();
    }

    /// <summary>
    /// Rebuilds the notification list from pushnotificationdatabase.
    /// </summary>
    private void RebuildNotificationListFromSuspend()
    {
        // The queue is replaced, not extended, so entries queued earlier through AddToQueue are
        // discarded here.
        PushNotificationDataList = CrazyTowerDatabaseHelper.Instance.SelectDeliveringFloor();

        for (int i = 0; i < PetBreakEndData.Count; i++)
        {
            PushNotificationDataList.Add(PetBreakEndData[i]);
        }

        for (int i = 0; i < PetAlertData.Count; i++)
        {
            PushNotificationDataList.Add(PetAlertData[i]);
        }

        // This entry is always added; if the full-up time has already passed, the rebuild below
        // removes it.
        DateTime copWarningTime = CrazyTowerDatabaseHelper.Instance.SelectCopWaringLevelFullUpTime();
        PushNotificationData copWarningFullData = new PushNotificationData();
        copWarningFullData.PushTime = copWarningTime;
        copWarningFullData.NotificationType = NotificationTypeNoPatrol;
        PushNotificationDataList.Add(copWarningFullData);

        RebuildNotificationList();
    }

    /// <summary>
    /// Pushes the notify service.
    /// </summary>
    public void PushNotifyService()
    {
    }

    /* For DailyBonus */
    public void RemoveDailyBonusNotification()
    {
        for(int i = 0; i < PushNotificationDataList.Count; i++)
        {
            if(PushNotificationDataList[i].NotificationType == NotificationTypeDailyBonus)
            {
                PushNotificationDataList.Remove(PushNotificationDataList[i]);
                i--;
            }
        }
        RebuildNotificationList();
    }

    public void AddDailyBonusNotification()
    {
    }

    public void ResetNotifyService()
    {
    }

    /// <summary>
    /// Empty names are ignored. The entry goes straight into the queue, so a pushTime already past
    /// is dropped by the rebuild at once.
    /// </summary>
    public void PushPetBreakTime(string petName, DateTime pushTime)
    {
        if (string.IsNullOrEmpty(petName))
        {
            return;
        }

        AddToQueue(new PushNotificationData()
        {
            NotificationType = NotificationTypePetFinishBreak,
                    PushTime = pushTime,
                    FloorName = petName
        });
    }

    /// <summary>
    /// Only collected in PetBreakEndData; it reaches the queue through
    /// RebuildNotificationListFromSuspend.
    /// </summary>
    public void PushPetBreakTimeFromSuspend(string petName, DateTime pushTime)
    {
        if (string.IsNullOrEmpty(petName))
        {
            return;
        }

        PushNotificationData petFinishBreak = new PushNotificationData();
        petFinishBreak.NotificationType = NotificationTypePetFinishBreak;
        petFinishBreak.PushTime = pushTime;
        petFinishBreak.FloorName = petName;

        PetBreakEndData.Add(petFinishBreak);
    }

    public void PushPetAlertTime(string petName, DateTime pushTime, bool isLocked)
    {
        if (string.IsNullOrEmpty(petName))
        {
            return;
        }

        AddToQueue(new PushNotificationData()
        {
            NotificationType = NotificationTypePetAlert,
                    PushTime = pushTime,
                    FloorName = petName
        });
    }

    /// <summary>
    /// Only collected in PetAlertData; it joins the queue when RebuildNotificationListFromSuspend
    /// runs.
    /// </summary>
    public void PushPetAlertTimeFromSuspend(string petName, DateTime pushTime)
    {
        if (string.IsNullOrEmpty(petName))
        {
            return;
        }

        PushNotificationData passOutData = new PushNotificationData();

        passOutData.NotificationType = NotificationTypePetAlert;
        passOutData.PushTime = pushTime;
        passOutData.FloorName = petName;

        PetAlertData.Add(passOutData);
    }

    private void ReserveNotifyEntry(PushNotificationData pnData)
    {
        if (pnData == null)
        {
            return;
        }
    }
}
