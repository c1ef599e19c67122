/*
 * A MonoBehaviour template that shows delegates, an event, nested types, a serialized field,
 * properties and lifecycle methods. Awake caches the Rigidbody on the same GameObject, and Start
 * uses it to move the object to the origin. Unity runs Start after Awake, so the cached reference
 * is set by then. PrivateMethod raises OnClick only when a handler is subscribed.
 */
using UnityEngine;
using System.Collections.Generic;
using TaldeNor.Debug;

namespace TaldeNor.CodeTemplates
{
	public class ClassSample : MonoBehaviour
	{
		#region Public Delegates

		public delegate void ClickEventHandler(int x, int y);

		public delegate void LoadingFinishedCallback();
		
		#endregion //Public Delegates
		
		#region Public Events

		public event ClickEventHandler OnClick;
		
		#endregion //Public Events

		#region Protected Structures

		protected enum ProtectedEnum
		{
			Value1 = 0,
			Value2
		}

		#endregion //Protected Structures

		#region Private Structures

		private struct HttpResultData
		{
			public int ResultCode { get; set; }
		}
		
		#endregion //Private Structures

		#region Private Attributes

		/// <summary>
		/// Unity serializes this private field and shows it in the Inspector.
		/// </summary>
		[SerializeField]
		private int _varVisibleInEditor;

		private int _myVar;
		private Rigidbody _rigidBody;

		#endregion //Private Attributes
		
		#region Public Properties
		
		public int MyProperty
		{
			get { return _myVar; }
			set { _myVar = value; }
		}

		public int MyOtherProperty { get; set; }
		
		#endregion //Public Properties

		#region Script LifeCycle
		
		private void Awake()
		{
			// GetComponent returns null when there is no Rigidbody, so this GameObject needs one
			// for Start to work.
			_rigidBody = GetComponent<Rigidbody>();
		}

		private void Start()
		{
			_rigidBody.transform.position = Vector3.zero;
		}
		
		#endregion //Script LifeCycle

		#region Public Methods

		public int MyPublicMethod(int param1, string path)
		{
			for (int i=0; i < 100; i++)
			{
				
			}
			
			List<int> listNumbers = new List<int>();
			foreach (var number in listNumbers)
			{
				int x = number + 3;
			}

			return 0;
		}
		
		#endregion //Public Methods
		
		#region Private Methods

		private void OnObjectLoaded()
		{
				
		}
		
		private void OnWeaponLoadedCallback()
		{
				
		}

		protected int ProtectedMethod(int param1, int param2)
		{
			return 0;
		}
		
		private void PrivateMethod()
		{
			// Raising an event that has no subscribers throws a NullReferenceException, so the
			// event is checked first.
			if (OnClick != null)
			{
				OnClick(0, 0);
			}
		}

		#endregion //Private Methods
	}
	
	/// <summary>
	/// A plain C# class rather than a component, so it is created with new and not attached to a
	/// GameObject.
	/// </summary>
	public class TemplateClass
	{
		public TemplateClass()
		{
			
		}
	}
}
