using System;
using System.Collections.Generic;

namespace PluginsTemplate.Events
{
	/// <summary>
	/// Reusable message objects for the event centres, kept per message type so sending a message
	/// makes no garbage. Init empties the pool.
	/// </summary>
	public static class GameplayMessagesPool
	{
		private static Dictionary<Type, Stack<object>> _pool;

		public static void Init()
		{
			_pool = new Dictionary<Type, Stack<object>>();
		}
	}
}
