/*
 * Spawns pooled UI notifications and limits how many of one type can be shown at once. Init seeds
 * a zero counter for each entry in notificationsTypes. SpawnNotification raises that counter and
 * ReleaseNotification lowers it. ReleaseAll only raises OnReleaseAllNotifications for listeners
 * and does not clear _currentSpawns.
 */
using System.Collections.Generic;
using ClashOfClickers.Pooling;
using UnityEngine;

namespace ClashOfClickers.Managers
{
  public class NotificationSpawnManager : SpawnManager
  {
    public delegate void ReleaseAllNotificationsEventHandler();
    public event ReleaseAllNotificationsEventHandler OnReleaseAllNotifications;

    public PoolObjType[] notificationsTypes;
    public Dictionary<PoolObjType, int> concurrentNotifications;
    
    public NotificationSpawnManager()
    {
    }
    
    public override void Init()
    {
      concurrentNotifications = new Dictionary<PoolObjType, int>();
      for(int i = 0; i < notificationsTypes.Length; i++)
      {
        // A repeated entry in notificationsTypes makes Add throw.
        concurrentNotifications.Add(notificationsTypes[i], 0);
      }
    }
    
    private void NotifyReleaseAllNotifications()
    {
      if (OnReleaseAllNotifications != null)
      {
        OnReleaseAllNotifications();
      }
    }

    public override void AddListeners()
    {
    }

    public override void RemoveListeners()
    {
    }

    public void SpawnNotification(PoolObjType type, Transform UIParent, Vector3 spawnPos, string notificationText = "", Sprite notificationSprite = null, int collRarity = -1)
    {
      // The object is taken from the pool before the cap is checked, so an over-cap notification
      // is spawned and then returned at once.
      var poolOj = Spawn(type, spawnPos, Quaternion.identity);
      var notificationElement = poolOj.Obj.GetComponent<NotificationElement>();
      // Types that are not listed, or whose element has a maximum of zero or less, are never
      // capped. Example: with a maximum of 2 and a count of 2, the third notification goes to
      // ReleaseNotificationBeforeExist.
      if (concurrentNotifications.ContainsKey(type) && notificationElement.maxNumberOfConcurrentNotifications > 0)
      {
        if (notificationElement.maxNumberOfConcurrentNotifications > concurrentNotifications[type])
        {
          concurrentNotifications[type] = concurrentNotifications[type] + 1;
          notificationElement.ConstructElementWithParameters(this, poolOj, UIParent, spawnPos, notificationText, notificationSprite, collRarity);
        }
        else
        {
          ReleaseNotificationBeforeExist(poolOj);
        }
      }
      else
      {
        notificationElement.ConstructElementWithParameters(this, poolOj, UIParent, spawnPos, notificationText, notificationSprite, collRarity);
      }
    }

    public void ReleaseNotification(PoolObj obj)
    {
      if (concurrentNotifications.ContainsKey(obj.Type))
      {
        concurrentNotifications[obj.Type] = concurrentNotifications[obj.Type] - 1;
      }
      Release(obj.Type, obj.Obj.transform);
    }

    /// <summary>
    /// Returns an object that was never counted, so it leaves the counter alone.
    /// </summary>
    public void ReleaseNotificationBeforeExist(PoolObj obj)
    {
      Release(obj.Type, obj.Obj.transform);
    }

    public override void ReleaseAll()
    {
      NotifyReleaseAllNotifications();
    }
  }
}
