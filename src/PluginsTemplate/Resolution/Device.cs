/*
 * Device describes one screen configuration set in the inspector, with a name, a size in pixels
 * and a pixel size that defaults to 1; ResolutionManager matches the current screen against a list
 * of them. AImageSelector, on Start, asks ResolutionManager for the matched device and picks an
 * iPhone or iPad image by its name. UnityImageSelector applies that choice as a sprite on its
 * Image component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PluginsTemplate.Resolution{
	[Serializable]
	public class Device{
		
		[SerializeField]
		private string _name;
		[SerializeField]
		private int _width;
		[SerializeField]
		private int _height;
		[SerializeField]
		private float _pixelSize = 1f;

		public string Name{
			get{ return _name; }
			set{ _name = value; }
		}

		public int Width{
			get{ return _width; }
			set{ _width = value; }
		}

		public int Height{
			get{ return _height; }
			set{ _height = value; }
		}

		public float PixelSize{
			get{ return _pixelSize; }
			set{ _pixelSize = value; }
		}
	}

	//_________________________________________________________

	public abstract class AImageSelector : MonoBehaviour{
		private Device device;
		
		private void Start() {
			Refresh ();
		}
		
		private void Refresh() {
			// Runs before the setters, so subclasses can cache the components those setters use.
			InitImage ();
			
			device = PluginsTemplate.Managers.ResolutionManager.Instance.GetDevice ();
			
			if (device != null) {
				// Only "iPhone4" and "iPhone5" choose the iPhone image; every other name, and a
				// null device, falls back to the iPad image.
				switch (device.Name) {
				case "iPad2x":
					SetIpadImage ();
					break;
				case "iPad":
					SetIpadImage ();
					break;
				case "iPhone4":
					SetIphoneImage ();
					break;
				case "iPhone5":
					SetIphoneImage ();
					break;
				case "Nexus7":
					SetIpadImage ();
					break;
				default:	
					SetIpadImage ();
					break;
				}
			} else {
				SetIpadImage ();
			}
		}

		//_________________________________________________________

		protected abstract void InitImage ();
		protected abstract void SetIphoneImage ();
		protected abstract void SetIpadImage ();
	}

	//_________________________________________________________

	public class UnityImageSelector : AImageSelector{
		[SerializeField]
		private Sprite _ipad;
		[SerializeField]
		private Sprite _iphone;
		
		private Image _image;

		protected override void InitImage (){
			if(_image == null) {
				_image = GetComponent<Image>();
			}
		}

		protected override void SetIphoneImage (){
			_image.sprite = _iphone;
		}

		protected override void SetIpadImage (){
			_image.sprite = _ipad;
		}
	}
}
