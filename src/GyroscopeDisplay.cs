/*
 * Shows the gyroscope attitude as Euler angles and the unbiased rotation rate as two red text
 * lines near the top of the screen, using immediate-mode GUI.
 */
using UnityEngine;

public class GyroscopeDisplay : MonoBehaviour
{
    private GUIStyle guiStyle;
    private Rect labelOrientationRect;
    private Rect labelRotationSpeedRect;

    void Awake()
    {
        // Only debug builds on devices with a gyroscope draw anything; otherwise the component
        // disables itself and OnGUI isn't called.
        enabled = Debug.isDebugBuild && SystemInfo.supportsGyroscope;
        
        int width = Screen.width;
        int height = Screen.height;

        guiStyle = new GUIStyle();
        // Sizes are integer percentages of the height read once here: at 1920 px, 2% is 38 px for
        // font and row height, with rows at 38 and 76.
        labelOrientationRect = new Rect(0, height * 2 / 100, width, height * 2 / 100);
        labelRotationSpeedRect = new Rect(0, height * 4 / 100, width, height * 2 / 100);

        guiStyle.alignment = TextAnchor.LowerLeft;
        guiStyle.fontSize = height * 2 / 100;
        guiStyle.normal.textColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
    }   
    
    void OnGUI()
    {
        GUI.Label(labelOrientationRect, Input.gyro.attitude.eulerAngles.ToString(), guiStyle);
        GUI.Label(labelRotationSpeedRect, Input.gyro.rotationRateUnbiased.ToString(), guiStyle);
    }
}
