using TaldeNor.DesignPatterns;
using UnityEngine;
using UnityEngine.UI;

//------------------------------------------------------------
//
// UpdateBuildSplashNumber
// Muestra en pantalla la versión del build en un texto
// Usado especialmente para el build de testeo, para tener mejor visibilidad y quede clara la versión entregada al tester.
//
//------------------------------------------------------------
public class UpdateBuildSplashNumber : MonoBehaviour
{

	#region Attributes

	[SerializeField] private bool _updateEachFrame = true;

	#endregion

	#region Methods

	// Start is called before the first frame update
	void Start()
	{
		SetVersionInfo();
	}

	// Update is called once per frame
	void Update()
	{
		// Rebuilds the text every frame so a data version that changes after Start still shows up.
		if (_updateEachFrame)
		{
			SetVersionInfo();
		}
	}
	
	private void SetVersionInfo()
	{
		// Debug builds add the build number after the app version; the data version from
		// EconomyManager is always added.
		GetComponent<Text>().text = "v" + Application.version + (Debug.isDebugBuild ? "." + BuildData.Instance.BuildVersion : string.Empty) + " dm:" + Singleton<EconomyManager>.Instance.CurrentDataVersion;
	}

	#endregion
}
