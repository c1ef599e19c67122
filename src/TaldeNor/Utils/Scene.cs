using System.Collections.Generic;
using UnityEngine;

namespace TaldeNor.Utils
{
	/// <summary>
	/// Hierarchy searches that, unlike GetComponentsInChildren, always walk inactive objects too, so
	/// a screen that is loaded hidden still finds all its parts.
	/// </summary>
	public static class Scene
	{
		/// <summary>
		/// Depth first, the root first; null when no object of the hierarchy has a T.
		/// </summary>
		public static T SearchForFirstComponentInHierarchy<T>(GameObject root) where T : Component
		{
			T component = root.GetComponent<T>();

			if (component != null)
			{
				return component;
			}

			Transform rootTransform = root.transform;

			for (int i = 0; i < rootTransform.childCount; ++i)
			{
				component = SearchForFirstComponentInHierarchy<T>(rootTransform.GetChild(i).gameObject);

				if (component != null)
				{
					return component;
				}
			}

			return null;
		}

		/// <summary>
		/// Adds every T of the hierarchy to the list, depth first, keeping what the list already
		/// holds.
		/// </summary>
		public static void SearchForAllComponentsInHierarchy<T>(GameObject root, ref List<T> components) where T : Component
		{
			components.AddRange(root.GetComponents<T>());

			Transform rootTransform = root.transform;

			for (int i = 0; i < rootTransform.childCount; ++i)
			{
				SearchForAllComponentsInHierarchy(rootTransform.GetChild(i).gameObject, ref components);
			}
		}
	}
}
