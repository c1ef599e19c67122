// Stand-in for the Unity UI Extensions' ReadOnlyAttribute: marks an inspector field as shown but
// not editable. It only changes how the editor draws the field, so it holds nothing.
namespace UnityEngine.UI.Extensions
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
