using UnityEngine;
using PluginsTemplate.Resolution;

namespace PluginsTemplate.Managers
{
	/// <summary>
	/// Picks one entry of deviceList for the current screen. Other code reads it through
	/// GetDevice().
	/// </summary>
	public class ResolutionManager : Manager<ResolutionManager> {
		
		[SerializeField]
		private Device[] deviceList;
		[SerializeField]
		private bool useForBothLandscapePortrait;
		
		private int device;

		public ResolutionManager ()	{
		}
		
		/// <summary>Inicializa y actualiza el dispositivo según la resolución actual</summary>
		public override void Init (){
			base.Init ();
			// Runs only once. A later rotation or resize does not pick again.
			UpdateResolution();
		}
		
		/// <summary>Obtiene dispositivo.</summary>
		/// <returns>Devuelve dispositivo.</returns>
		public Device GetDevice() {
			// An empty deviceList leaves device at -1, and this throws IndexOutOfRangeException.
			return deviceList[device]; 
		}
		
		/// <summary>Obtiene la resolucion, hace un rechequeo de la resolucion actual para saber que dispositivo es</summary>
		private void UpdateResolution() {       
			// Exact pixel size is tried first. Nearest aspect ratio is the fallback.
			device = -1;
			
			float aspect = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
			
			// Check for specific device (portrait or landscape)
			
			for (var i = 0; i < deviceList.Length; ++i) {       
				var d = deviceList[i];
				// With the flag set, a 1536x2048 screen matches a 2048x1536 entry.
				if (useForBothLandscapePortrait) { // check landscape and portrait
					if ((d.Width == UnityEngine.Screen.width && d.Height == UnityEngine.Screen.height) ||
					    (d.Width == UnityEngine.Screen.height && d.Height == UnityEngine.Screen.width)) {
						device = i;
						break;
					}
				} else { // only check landscape
					if (d.Width == UnityEngine.Screen.width && d.Height == UnityEngine.Screen.height) {
						device = i;
						break;
					}
				}
			}
			
			
			// If no device found, check for closest aspect ratio
			
			if (device == -1) {
				var bestDevice = -1;
				var bestAspectDiff = 0.0f;
				
				for (var i = 0; i < deviceList.Length; ++i) {
					var d = deviceList[i];
					float deviceAspect = (float)d.Width / (float)d.Height;
					
					// Example: a 1080x1920 screen has aspect 0.5625. A 1920x1080 entry gives a
					// diff of 1.215, and its swapped form gives 0.
					CheckAspect(aspect, deviceAspect, ref i, ref bestAspectDiff, ref bestDevice);
					
					if (useForBothLandscapePortrait) {
						deviceAspect = (float)d.Height / (float)d.Width;
						
						CheckAspect(aspect, deviceAspect, ref i, ref bestAspectDiff, ref bestDevice);
					}
				}
				device = bestDevice;
			}
		}
		
		private void CheckAspect(float aspect, float deviceAspect, ref int i, ref float bestAspectDiff, ref int bestDevice) {
			var aspectDiff = Mathf.Abs(aspect - deviceAspect);
			
			// The first candidate seeds the best. The strict < keeps the earlier device on a tie.
			if (bestDevice == -1) {
				bestAspectDiff = aspectDiff;
				bestDevice = i;
			} else if (aspectDiff < bestAspectDiff) {
				bestAspectDiff = aspectDiff;
				bestDevice = i;
			}
		}
	}
}
