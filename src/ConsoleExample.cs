/*
 * A MonoBehaviour whose Update calls Method1 every frame, which then calls Method2. It also holds
 * an "APP" channel name constant.
 */
using UnityEngine;
using TaldeNor.Debug;

public class ConsoleExample : MonoBehaviour
{
	#region Private Attributes

	private const string ChnApp = "APP";

	#endregion //Private Attributes

	#region Script LifeCycle

	private void Awake()
	{
	}

	private void Update()
	{
		Method1();
	}

	#endregion

	#region Private Methods

	private void Method1()
	{
		Method2();
	}

	private void Method2()
	{
	}

	#endregion //Private Methods

}
