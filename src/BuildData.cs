using UnityEngine;

//------------------------------------------------------------
//
// BuildData
// The build's numbers, kept in the asset Resources/BuildData that the build writes.
//
//------------------------------------------------------------
public class BuildData : ScriptableObject
{
	#region Attributes

	private const string ResourcePath = "BuildData";

	private static BuildData s_instance;

	[SerializeField] private string _buildVersion;
	[SerializeField] private string _bundleVersion;

	#endregion

	#region Properties

	/// <summary>
	/// Loaded from Resources on first use; without the asset a blank one stands in, with empty
	/// versions.
	/// </summary>
	public static BuildData Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = Resources.Load<BuildData>(ResourcePath);

				if (s_instance == null)
				{
					s_instance = CreateInstance<BuildData>();
				}
			}

			return s_instance;
		}
	}

	public string BuildVersion { get { return _buildVersion; } }

	public string BundleVersion { get { return _bundleVersion; } }

	#endregion
}
