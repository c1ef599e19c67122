/*
 * Wraps one of three sources behind one interface: a single asset already loaded, an array of
 * assets, or a pending AssetBundleRequest, plus a caller parameter. The owner must call Update
 * repeatedly. Update raises OnDone once and sets Finished, right away for the first two sources or
 * once the request reports isDone. GetAsset and GetAllAssets answer according to which source was
 * given.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TaldeNor.Instancing
{
	public class AssetBundleAsync
	{
		#region Delegates

		public delegate void DoneDelegate(AssetBundleAsync obj, object param);

		#endregion //Delegates

		#region Events

		public event DoneDelegate OnDone;

		#endregion //Events

		#region Private Attributes

		private bool _finished;

		private Object _singleFinal;

		private Object[] _arrayFinal;

		private AssetBundleRequest _request;

		private object _param;

		#endregion //Private Attributes

		#region Lifecycle

		public AssetBundleAsync(Object asset, object param)
		{
			_param = param;
			_finished = false;
			_singleFinal = asset;
		}

		public AssetBundleAsync(Object[] array, object param)
		{
			_param = param;
			_finished = false;
			_arrayFinal = array;
		}

		public AssetBundleAsync(AssetBundleRequest request, object param)
		{
			_param = param;
			_finished = false;
			_request = request;
		}
		
		#endregion //Lifecycle
		
		#region Public Properties
		
		public bool Finished
		{
			get { return _finished; }
		}
		
		#endregion //Public Properties

		#region Public Methods
		
		/// <summary>
		/// A single asset is returned cast to T, which gives null on a type mismatch. An array
		/// holder gives null, and a request gives null until it is done.
		/// </summary>
		public T GetAsset<T>() where T : Object
		{
			if (_singleFinal != null)
			{
				return _singleFinal as T;
			}

			if (_arrayFinal != null)
			{
				return null;
			}

			if (_request != null)
			{
				if (_request.isDone)
				{
					return _request.asset as T;
				}
			}

			return null;
		}
		
		public T[] GetAllAssets<T>() where T : Object
		{
			// A single-asset holder has no array to return, so it gives null.
			if (_singleFinal != null)
			{
				return null;
			}

			if (_arrayFinal != null)
			{
				// The array cast only works when the stored array's runtime type is compatible
				// with T[]. Otherwise the elements of type T are copied into a new array.
				return _arrayFinal as T[] ?? _arrayFinal.OfType<T>().ToArray();
			}

			if (_request != null)
			{
				if (_request.isDone)
				{
					Object[] objects = _request.allAssets;
					return objects.OfType<T>().ToArray();
				}
			}

			return null;
		}
		
		#endregion //Public Methods

		#region Internal Logic
		
		/// <summary>
		/// For a preloaded asset, a handler subscribed after the first Update never runs. A wrapper
		/// built with a null source never finishes.
		/// </summary>
		public void Update()
		{
			if (!_finished)
			{
				if (_singleFinal != null)
				{
					if (OnDone != null)
					{
						OnDone(this, _param);
					}

					_finished = true;
				}
				else if (_arrayFinal != null)
				{
					if (OnDone != null)
					{
						OnDone(this, _param);
					}

					_finished = true;
				}
				else if (_request != null)
				{
					if (_request.isDone)
					{
						if (OnDone != null)
						{
							OnDone(this, _param);
						}

						_finished = true;
					}
				}
			}
		}
		
		#endregion //Internal Logic
	}
}
