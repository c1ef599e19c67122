/*
 * Serializable plain field pairing a UI Text with an optional legacy Animation; Init must run
 * before StopCountingUp, because that restores the scale and color Init captured.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AnimatedText
{
    [SerializeField]
    private Text _label;
    [SerializeField]
    private Animation _animation;

    private Vector3 _defaultScale;
    private Color _defaultColor;

    public string Text
    {
        set
        {
            _label.text = value;
        }
        get
        {
            return _label.text;
        }
    }

    /// <summary>
    /// Without this call, StopCountingUp would reset the label to a zero scale and a default
    /// (transparent) color.
    /// </summary>
    public void Init()
    {
        _defaultScale = _label.transform.localScale;
        _defaultColor = _label.color;
    }

    public void StartCountingUp()
    {
        if (_animation != null)
        {
            _animation.Play();
        }
    }

    public void StopCountingUp()
    {
        if (_animation != null)
        {
            _animation.Stop();
            _label.transform.localScale = _defaultScale;
            _label.color = _defaultColor;
        }
    }
}
