using TaldeNor.DesignPatterns;

namespace PluginsTemplate.Managers
{
	/// <summary>
	/// Base of the plugin managers: one instance reached through Instance, started once by Init.
	/// Public calls of a manager return early until it is initialized.
	/// </summary>
	public abstract class Manager<T> : Singleton<T> where T : Manager<T>
	{
		private bool _initialized;

		/// <summary>
		/// True for the managers that nothing else starts: they start in their own Awake, so they
		/// are ready before any Start (AImageSelector reads ResolutionManager there) and before
		/// Startup's chain reaches their users. A manager that a boot chain starts returns false.
		/// </summary>
		protected virtual bool InitOnAwake
		{
			get { return true; }
		}

		protected override void Awake()
		{
			base.Awake();

			if (InitOnAwake)
			{
				Init();
			}
		}

		public virtual void Init()
		{
			_initialized = true;
		}

		public bool IsInitialized()
		{
			return _initialized;
		}
	}
}
