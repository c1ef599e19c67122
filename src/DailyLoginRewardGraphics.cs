/*
 * Holds references to one daily login reward slot's icon, tick, texts, masks, input and animations
 * for other code to drive. It has no behavior of its own.
 */
using UnityEngine;
using TaldeNor.UI;
using TaldeNor.DesignPatterns;
using UnityEngine.UI;
using ClashOfClickers.UI;

public class DailyLoginRewardGraphics : MonoBehaviour
{
    public RectTransform IconPlaceholder;
    public GameObject Tick;
    public Text Amount;
    public Text Day;
    public CocAnimation OutlineAnimation;
    public GameObject OpacityMask;
    public GameObject DayOpacityMask;
    public ControlInput ControlInput;

    public CocAnimation[] OnRewardClaimedAnimations;
}
