/*
 * Debug overlay drawn with Unity's immediate-mode GUI: optionally a smoothed frame-time and FPS
 * readout with the app version, and a green or red square showing internet reachability. Init
 * disables the component, and Unity does not call Update or OnGUI on a disabled behaviour, so
 * nothing is drawn until it is enabled again.
 */
using UnityEngine;

namespace PluginsTemplate.Managers
{
	public class DebugManager : Manager<DebugManager>
	{
		[SerializeField] private bool _pause;
		[SerializeField] private bool _fps;
		[SerializeField] private bool _internetConnection;

		private float deltaTime = 0.0f;
		
		private Texture2D backgroundTexture;
		private GUIStyle textureStyle;
		
		public override void Init()
		{
			base.Init();
			enabled = false;
		}

		private void Update()
		{
			if (_fps)
			{
				// Moving average with weight 0.1: from 0.016 s, a 0.026 s frame gives 0.016 +
				// 0.001 = 0.017 s. It starts at 0, so early readings climb gradually.
				deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
			}
		}

		private void OnGUI()
		{
			if (_fps)
			{
				int w = Screen.width, h = Screen.height;
				GUIStyle style = new GUIStyle();
				Rect rect = new Rect(0, 0, w, h * 2 / 100);
				style.alignment = TextAnchor.UpperCenter;
				// Integer math scales with screen height, for example h = 1080 gives fontSize 43
				// and a rect height of 21.
				style.fontSize = h * 2 / 50;
				float msec = deltaTime * 1000.0f;
				float fps = 1.0f / deltaTime;
				
				// For example, deltaTime 0.02 gives 20.0 ms and 50 fps, which is drawn green.
				if (fps > 30)
				{
					style.normal.textColor = Color.green;
				}
				else
				{
					style.normal.textColor = Color.red;
				}
				
				string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
				GUI.Label(rect, text, style);
				GUI.Label(new Rect(rect.x, rect.y + 50, rect.width, rect.height), Application.version, style);
			}

			if (_internetConnection)
			{
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					DrawRect(new Rect(Screen.width/2 - 25, 100, 50, 50), Color.green);
				}
				else
				{
					DrawRect(new Rect(Screen.width/2 - 25, 100, 50, 50), Color.red);
				}
			}
		}
		
		/// <summary>
		/// The white texture is tinted by GUI.backgroundColor to the requested colour, and the
		/// previous colour is restored so later GUI calls are not tinted.
		/// </summary>
		private void DrawRect(Rect position, Color color, GUIContent content = null)
		{
			if (textureStyle == null)
			{
				backgroundTexture = Texture2D.whiteTexture;
				textureStyle = new GUIStyle { normal = new GUIStyleState { background = backgroundTexture } };
			}
			var backgroundColor = GUI.backgroundColor;
			GUI.backgroundColor = color;
			GUI.Box(position, content ?? GUIContent.none, textureStyle);
			GUI.backgroundColor = backgroundColor;
		}
	}
}
