/*
 * Keeps at most one event center per exact runtime type, prepares the gameplay message pool and
 * registers the default center at Init. Lookups compare types exactly, so a subclass instance does
 * not satisfy a request for its base type, and a miss returns null.
 */
using System.Collections.Generic;
using UnityEngine;
using PluginsTemplate.Events;

namespace PluginsTemplate.Managers
{
	public class EventsManager : Manager<EventsManager>
	{
		private List<EventsCenter> _eventCenters = new List<EventsCenter>();

		public override void Init()
		{
			base.Init();
			
			GameplayMessagesPool.Init();
			AddEventCenter<DefaultEventsCenter>();
		}
		
		public void AddEventCenter<T>() where T : EventsCenter, new()
		{
			for (int i = 0; i < _eventCenters.Count; i++)
			{
				if (_eventCenters[i].GetType() == typeof(T))
				{
					return;
				}
			}
			
			_eventCenters.Add(new T());
		}
		
		public T GetEventCenter<T>() where T : EventsCenter
		{
			for (int i = 0; i < _eventCenters.Count; i++)
			{
				if (_eventCenters[i].GetType() == typeof(T))
				{
					return (T)_eventCenters[i];
				}
			}
			
			return null;
		}
	}
}
