/*
 * Runs a per-frame tweening service that animates uGUI properties on targets: anchored position,
 * local rotation, local scale, color, image fill, canvas-group alpha, and formatted text. Each
 * New*Curve call builds a CurveEntry and stores it in the dictionary for that property, keyed by
 * the target. Update then advances every entry using unscaled time, writes the eased value back,
 * and collects finished or missing targets. After all dictionaries have been enumerated, it stops
 * those targets through the matching Stop method, which snaps the final value, may disable the
 * GameObject, removes the entry and fires the callback. GetPositionCurve holds the easing maths,
 * and EvaluateText turns a 0..1 progress into formatted text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TaldeNor.DesignPatterns;

namespace TaldeNor.UI
{
 public class TweenManager : Singleton<TweenManager>
 {
  /// <summary>
  /// Consumed only by GetPositionCurve. Each OutIn variant runs its Out curve over the first half
  /// of the change and its In curve over the second half. The SineComplete and SineHalf variants do
  /// not finish at end.
  /// </summary>
  public enum Easing
  {
   Linear,
   EaseInSine, EaseOutSine, EaseInOutSine, EaseOutInSine, EaseInSineComplete, EaseOutSineComplete,EaseInSineHalf,EaseOutSineHalf,
   EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseOutInQuad,
   EaseInCubic, EaseOutCubic, EaseInOutCubic, EaseOutInCubic,
   EaseInQuart, EaseOutQuart, EaseInOutQuart, EaseOutInQuart,
   EaseInQuint, EaseOutQuint, EaseInOutQuint, EaseOutInQuint,
   EaseInExpo, EaseOutExpo, EaseInOutExpo, EaseOutInExpo,
   EaseInCirc, EaseOutCirc, EaseInOutCirc, EaseOutInCirc,
   EaseInBack, EaseOutBack, EaseInOutBack, EaseOutInBack,
   EaseInElastic, EaseOutElastic, EaseInOutElastic, EaseOutInElastic,
   EaseInBounce, EaseOutBounce, EaseInOutBounce, EaseOutInBounce,
  }
  
  /// <summary>
  /// Read in ProcessCurveEntry: None ends after durationSeconds, Loop restarts t at 0 every cycle,
  /// PingPong reverses direction on every odd cycle, and both looping modes end after
  /// loopedDurationSeconds.
  /// </summary>
  public enum LoopMode
  {
   None,
   Loop,
   PingPong,
  }
  
  private enum TransformType
  {
   Position,
   Rotation,
   Scale,
   Color,
   Fill,
   CanvasGroupAlpha,
   TextContent,
  }
  
  /// <summary>
  /// One running or pending tween, whatever property it drives. Update reads it every frame, and
  /// the Stop methods read it once more to apply the final value.
  /// </summary>
  private class CurveEntry
  {
   public TransformType curveType;
   /// <summary>
   /// Vector4 holds every kind of value. Vector3 inputs get w = 0, colors are stored as r, g, b, a,
   /// and scalar tweens (fill, alpha, text progress) use only x.
   /// </summary>
   public Vector4 start;
   public Vector4 end;
   public float durationSeconds;
   public Easing easing;
   /// <summary>
   /// Absolute Time.unscaledTime at which interpolation begins, with the delay already added.
   /// Because unscaled time is used, tweens keep running when Time.timeScale is 0.
   /// </summary>
   public float startTime;
   public LoopMode loopMode;
   /// <summary>
   /// Total lifetime of a looping tween. For LoopMode.None it is ignored and durationSeconds alone
   /// decides when the tween ends.
   /// </summary>
   public float loopedDurationSeconds;
   /// <summary>
   /// When set, the Stop method leaves the target at start instead of end.
   /// </summary>
   public bool restoreOriginalValueWhenFinished;
   public bool disableWhenFinished;
   /// <summary>
   /// Used only by text tweens. Each Update passes the format string and its start/end argument
   /// pairs to EvaluateText together with the eased progress.
   /// </summary>
   public string textCurveFormat;
   public object[] textCurveArgs;
   /// <summary>
   /// Invoked after the entry has been removed, so the callback may start a new tween of the same
   /// kind on the same target.
   /// </summary>
   public Action onFinishedCallback;
   
   public CurveEntry(TransformType transformType)
   {
    curveType = transformType;
   }
   
   private CurveEntry()
   {
   }
  }
  
  /// <summary>
  /// One dictionary per property, so a target holds at most one tween per property. A position
  /// tween and a scale tween on the same Graphic can run side by side.
  /// </summary>
  private Dictionary<Graphic, CurveEntry> _activePositionCurves = new Dictionary<Graphic, CurveEntry>();
  private Dictionary<Graphic, CurveEntry> _activeRotationCurves = new Dictionary<Graphic, CurveEntry>();
  private Dictionary<Graphic, CurveEntry> _activeScaleCurves = new Dictionary<Graphic, CurveEntry>();
  private Dictionary<Graphic, CurveEntry> _activeColorCurves = new Dictionary<Graphic, CurveEntry>();
  private Dictionary<Image, CurveEntry> _activeFillCurves = new Dictionary<Image, CurveEntry>();
  private Dictionary<CanvasGroup, CurveEntry> _activeCanvasGroupAlphaCurves = new Dictionary<CanvasGroup, CurveEntry>();
  private Dictionary<Text, CurveEntry> _activeTextContenteCurves = new Dictionary<Text, CurveEntry>();
  
  /// <summary>
  /// Targets to stop at the end of the current Update. They are kept as fields and cleared at the
  /// start of each Update rather than rebuilt.
  /// </summary>
  private List<Graphic> listToDeletePosition = new List<Graphic>();
  private List<Graphic> listToDeleteRotation = new List<Graphic>();
  private List<Graphic> listToDeleteScale = new List<Graphic>();
  private List<Graphic> listToDeleteColor = new List<Graphic>();
  private List<Image> listToDeleteFill = new List<Image>();
  private List<CanvasGroup> listToDeleteCanvasGroupAlpha = new List<CanvasGroup>();
  private List<Text> listToDeleteText = new List<Text>();

  /// <summary>
  /// True while any tween is stored, including delayed tweens that have not started yet and
  /// finished tweens that Update has not yet stopped.
  /// </summary>
  public bool HasTweensActive => _activePositionCurves.Count > 0 || _activeRotationCurves.Count > 0 ||
                                 _activeScaleCurves.Count > 0 || _activeColorCurves.Count > 0 ||
                                 _activeFillCurves.Count > 0 || _activeCanvasGroupAlphaCurves.Count > 0 ||
                                 _activeTextContenteCurves.Count > 0;

  protected override void Awake()
  {
   base.Awake();
  }
  
  /// <summary>
  /// Advances every tween one frame. Stop methods remove dictionary entries, which cannot happen
  /// while those dictionaries are being enumerated. So finished or missing targets are only
  /// collected here, and all stops (with their callbacks) run after every property has been
  /// written.
  /// </summary>
  private void Update()
  {
   listToDeletePosition.Clear();
   listToDeleteRotation.Clear();
   listToDeleteScale.Clear();
   listToDeleteColor.Clear();
   listToDeleteFill.Clear();
   listToDeleteCanvasGroupAlpha.Clear();
   listToDeleteText.Clear();
   
   // Shared out-variable for every loop. It is only applied when ProcessCurveEntry returns true,
   // meaning the tween has started and is not finished.
   Vector4 interpolatedValue = Vector4.zero;
   
   foreach (KeyValuePair<Graphic, CurveEntry> kvp in _activePositionCurves)
   {
    if (ProcessCurveEntry(kvp.Key, kvp.Value, ref listToDeletePosition, out interpolatedValue))
    {
     // The implicit Vector4 to Vector2 conversion keeps only x and y, so the z given to
     // NewPositionCurve has no effect on the anchored position.
     kvp.Key.rectTransform.anchoredPosition = interpolatedValue;
    }
   }
   
   foreach (KeyValuePair<Graphic, CurveEntry> kvp in _activeRotationCurves)
   {
    if (ProcessCurveEntry(kvp.Key, kvp.Value, ref listToDeleteRotation, out interpolatedValue))
    {
     // Euler angles are interpolated component by component. A tween from 350 to 10 degrees
     // therefore sweeps 340 degrees backwards, not 20 forwards.
     kvp.Key.rectTransform.localEulerAngles = interpolatedValue; 
    }
   }
   
   foreach (KeyValuePair<Graphic, CurveEntry> kvp in _activeScaleCurves)
   {
    if (ProcessCurveEntry(kvp.Key, kvp.Value, ref listToDeleteScale, out interpolatedValue))
    {
     kvp.Key.rectTransform.localScale = interpolatedValue; 
    }
   }
   
   foreach (KeyValuePair<Graphic, CurveEntry> kvp in _activeColorCurves)
   {
    if (ProcessCurveEntry(kvp.Key, kvp.Value, ref listToDeleteColor, out interpolatedValue))
    {
     kvp.Key.color = interpolatedValue; 
    }
   }
   
   foreach (KeyValuePair<Image, CurveEntry> kvp in _activeFillCurves)
   {
    if (ProcessCurveEntry(kvp.Key, kvp.Value, ref listToDeleteFill, out interpolatedValue))
    {
     // Scalar tweens keep their value in x, and the other components stay 0.
     kvp.Key.fillAmount = interpolatedValue.x;
    }
   }
   
   foreach (KeyValuePair<CanvasGroup, CurveEntry> kvp in _activeCanvasGroupAlphaCurves)
   {
    if (ProcessCurveEntry(kvp.Key, kvp.Value, ref listToDeleteCanvasGroupAlpha, out interpolatedValue) && kvp.Key != null)
    {
     kvp.Key.alpha = interpolatedValue.x;
    }
   }
   
   foreach (KeyValuePair<Text, CurveEntry> kvp in _activeTextContenteCurves)
   {
    if (ProcessCurveEntry(kvp.Key, kvp.Value, ref listToDeleteText, out interpolatedValue))
    {
     // The interpolated x is a 0..1 progress value, not text. EvaluateText turns it into the
     // formatted string using the entry's argument pairs.
     kvp.Key.text = EvaluateText(interpolatedValue.x, kvp.Value.textCurveFormat, kvp.Value.textCurveArgs);
    }
   }
   
   // Stops run in property order: position, rotation, scale, color, fill, alpha, text. The TryStop
   // wrappers skip targets whose entry a callback has already stopped earlier in this pass.
   for (int i = 0; i < listToDeletePosition.Count; i++)
   {
    TryStopPositionCurve(listToDeletePosition[i]);
   }
   
   for (int i = 0; i < listToDeleteRotation.Count; i++)
   {
    TryStopRotationCurve(listToDeleteRotation[i]);
   }
   
   for (int i = 0; i < listToDeleteScale.Count; i++)
   {
    TryStopScaleCurve(listToDeleteScale[i]);
   }
   
   for (int i = 0; i < listToDeleteColor.Count; i++)
   {
    TryStopColorCurve(listToDeleteColor[i]);
   }
   
   for (int i = 0; i < listToDeleteFill.Count; i++)
   {
    TryStopFillCurve(listToDeleteFill[i]);
   }
   
   for (int i = 0; i < listToDeleteCanvasGroupAlpha.Count; i++)
   {
    TryStopCanvasGroupAlphaCurve(listToDeleteCanvasGroupAlpha[i]);
   }
   
   for (int i = 0; i < listToDeleteText.Count; i++)
   {
    TryStopTextContentCurve(listToDeleteText[i]);
   }
  }
  
  #region CURVES
  
  /// <summary>
  /// Registers a position tween from start to end. durationSeconds is the length of one pass; for
  /// looping modes, loopedDurationSeconds is the total lifetime, which defaults to 100000 seconds.
  /// </summary>
  public void NewPositionCurve(Graphic graphic, Vector3 start, Vector3 end, float durationSeconds, Easing easing, float delaySeconds = 0, LoopMode loopMode = LoopMode.None, float loopedDurationSeconds = 100000, bool restoreOriginalPosWhenFinished = false, bool disableWhenFinished = false, Action onFinishedCallback = null)
  {
   var curveEntry = new CurveEntry(TransformType.Position)
   { 
    start = start,
    end = end,
    durationSeconds = durationSeconds,
    easing = easing,
    startTime = Time.unscaledTime + delaySeconds,
    loopMode = loopMode,
    loopedDurationSeconds = loopedDurationSeconds,
    restoreOriginalValueWhenFinished = restoreOriginalPosWhenFinished,
    disableWhenFinished = disableWhenFinished,
    onFinishedCallback = onFinishedCallback,
   };

   // If the graphic already has a position tween, the call is ignored. The running tween is kept,
   // and the new callback will never fire.
   if (_activePositionCurves.ContainsKey(graphic))
   {
    return;
   }

   // With no delay, the start value is applied at once. Update interpolates only once unscaledTime
   // is strictly past startTime, so without this the target would keep its old value for that
   // first frame. With a delay, the target keeps its current value until the delay elapses.
   if (Mathf.Approximately(delaySeconds, 0f))
   {
    graphic.rectTransform.anchoredPosition = start; 
   }
   
   _activePositionCurves.Add(graphic, curveEntry);
  }
  
  /// <summary>
  /// Ends a position tween at once, whether it finished or is cut short. The graphic is left at
  /// end, or at start when restore was requested, and is optionally deactivated. The entry is then
  /// removed and the callback fires. If no tween exists, nothing happens.
  /// </summary>
  public void StopPositionCurve(Graphic graphic)
  {
   if (!_activePositionCurves.ContainsKey(graphic))
   {
    return;
   }
   
   CurveEntry curveEntry = _activePositionCurves[graphic];
   
   // For a destroyed graphic, no property is written, but the entry is still removed and the
   // callback still fires.
   if (graphic != null)
   {
    graphic.rectTransform.anchoredPosition = curveEntry.end;
    
    if (curveEntry.restoreOriginalValueWhenFinished)
    {
     graphic.rectTransform.anchoredPosition = curveEntry.start;
    }
    else
    {
     graphic.rectTransform.anchoredPosition = curveEntry.end;
    }
    
    if (curveEntry.disableWhenFinished)
    {
     graphic.gameObject.SetActive(false);
    }
   }
   
   // Removal happens before the callback, so a callback that starts a new position tween on this
   // graphic is not rejected as a duplicate.
   _activePositionCurves.Remove(graphic);

   if (curveEntry.onFinishedCallback != null)
   {
    curveEntry.onFinishedCallback();
   }
  }
  
  /// <summary>
  /// Stops only when a position tween exists. Update and external callers use it so that stopping
  /// an already-stopped target is harmless.
  /// </summary>
  public void TryStopPositionCurve(Graphic graphic)
  {
   if (_activePositionCurves.ContainsKey(graphic))
   {
    StopPositionCurve(graphic);
   }
  }

  public bool HasPositionCurve(Graphic graphic)
  {
   return _activePositionCurves.ContainsKey(graphic);
  }
  
  /// <summary>
  /// Same flow as NewPositionCurve, applied to localEulerAngles: the entry is built, duplicates are
  /// ignored, the start is applied at once when there is no delay, and the entry is stored.
  /// </summary>
  public void NewRotationCurve(Graphic graphic, Vector3 start, Vector3 end, float durationSeconds, Easing easing, float delaySeconds = 0, LoopMode loopMode = LoopMode.None, float loopedDurationSeconds = 100000, bool restoreOriginalRotWhenFinished = false, bool disableWhenFinished = false, Action onFinishedCallback = null)
  {
   var curveEntry = new CurveEntry(TransformType.Rotation)
   { 
    start = start,
    end = end,
    durationSeconds = durationSeconds,
    easing = easing,
    startTime = Time.unscaledTime + delaySeconds,
    loopMode = loopMode,
    loopedDurationSeconds = loopedDurationSeconds,
    restoreOriginalValueWhenFinished = restoreOriginalRotWhenFinished,
    disableWhenFinished = disableWhenFinished,
    onFinishedCallback = onFinishedCallback,
   };

   if (_activeRotationCurves.ContainsKey(graphic))
   {
    return;
   }

   if (Mathf.Approximately(delaySeconds, 0f))
   {
    graphic.rectTransform.localEulerAngles = start; 
   }
   
   _activeRotationCurves.Add(graphic, curveEntry);
  }
  
  /// <summary>
  /// Same finishing steps as StopPositionCurve, applied to localEulerAngles.
  /// </summary>
  public void StopRotationCurve(Graphic graphic)
  {
   if (!_activeRotationCurves.ContainsKey(graphic))
   {
    return;
   }
   
   CurveEntry curveEntry = _activeRotationCurves[graphic];
   
   if (graphic != null)
   {
    graphic.rectTransform.localEulerAngles = curveEntry.end;
    
    if (curveEntry.restoreOriginalValueWhenFinished)
    {
     graphic.rectTransform.localEulerAngles = curveEntry.start;
    }
    else
    {
     graphic.rectTransform.localEulerAngles = curveEntry.end;
    }
    
    if (curveEntry.disableWhenFinished)
    {
     graphic.gameObject.SetActive(false);
    }
   }
   
   _activeRotationCurves.Remove(graphic);

   if (curveEntry.onFinishedCallback != null)
   {
    curveEntry.onFinishedCallback();
   }
  }
  
  public void TryStopRotationCurve(Graphic graphic)
  {
   if (_activeRotationCurves.ContainsKey(graphic))
   {
    StopRotationCurve(graphic);
   }
  }

  public bool HasRotationCurve(Graphic graphic)
  {
   return _activeRotationCurves.ContainsKey(graphic);
  }
  
  /// <summary>
  /// Same flow as NewPositionCurve, applied to localScale.
  /// </summary>
  public void NewScaleCurve(Graphic graphic, Vector3 start, Vector3 end, float durationSeconds, Easing easing, float delaySeconds = 0, LoopMode loopMode = LoopMode.None, float loopedDurationSeconds = 100000, bool restoreOriginalScaleWhenFinished = false, bool disableWhenFinished = false, Action onFinishedCallback = null)
  {
   var curveEntry = new CurveEntry(TransformType.CanvasGroupAlpha)
   { 
    start = start,
    end = end,
    durationSeconds = durationSeconds,
    easing = easing,
    startTime = Time.unscaledTime + delaySeconds,
    loopMode = loopMode,
    loopedDurationSeconds = loopedDurationSeconds,
    restoreOriginalValueWhenFinished = restoreOriginalScaleWhenFinished,
    disableWhenFinished = disableWhenFinished,
    onFinishedCallback = onFinishedCallback,
   };

   if (_activeScaleCurves.ContainsKey(graphic))
   {
    return;
   }

   if (Mathf.Approximately(delaySeconds, 0f))
   {
    graphic.rectTransform.localScale = start; 
   }
   
   _activeScaleCurves.Add(graphic, curveEntry);
  }
  
  /// <summary>
  /// Same finishing steps as StopPositionCurve, applied to localScale.
  /// </summary>
  public void StopScaleCurve(Graphic graphic)
  {
   if (!_activeScaleCurves.ContainsKey(graphic))
   {
    return;
   }
   
   CurveEntry curveEntry = _activeScaleCurves[graphic];
   
   if (graphic != null)
   {
    graphic.rectTransform.localScale = curveEntry.end;
    
    if (curveEntry.restoreOriginalValueWhenFinished)
    {
     graphic.rectTransform.localScale = curveEntry.start;
    }
    else
    {
     graphic.rectTransform.localScale = curveEntry.end;
    }
    
    if (curveEntry.disableWhenFinished)
    {
     graphic.gameObject.SetActive(false);
    }
   }
   
   _activeScaleCurves.Remove(graphic);

   if (curveEntry.onFinishedCallback != null)
   {
    curveEntry.onFinishedCallback();
   }
  }
  
  public void TryStopScaleCurve(Graphic graphic)
  {
   if (_activeScaleCurves.ContainsKey(graphic))
   {
    StopScaleCurve(graphic);
   }
  }

  public bool HasScaleCurve(Graphic graphic)
  {
   return _activeScaleCurves.ContainsKey(graphic);
  }
  
  /// <summary>
  /// Same flow as NewPositionCurve, applied to Graphic.color. The color channels travel through the
  /// Vector4 as r, g, b, a.
  /// </summary>
  public void NewColorCurve(Graphic graphic, Color start, Color end, float durationSeconds, Easing easing, float delaySeconds = 0, LoopMode loopMode = LoopMode.None, float loopedDurationSeconds = 100000, bool restoreOriginalColorWhenFinished = false, bool disableWhenFinished = false, Action onFinishedCallback = null)
  {
   var curveEntry = new CurveEntry(TransformType.Color)
   { 
    start = start,
    end = end,
    durationSeconds = durationSeconds,
    easing = easing,
    startTime = Time.unscaledTime + delaySeconds,
    loopMode = loopMode,
    loopedDurationSeconds = loopedDurationSeconds,
    restoreOriginalValueWhenFinished = restoreOriginalColorWhenFinished,
    disableWhenFinished = disableWhenFinished,
    onFinishedCallback = onFinishedCallback,
   };

   if (_activeColorCurves.ContainsKey(graphic))
   {
    return;
   }

   if (Mathf.Approximately(delaySeconds, 0f))
   {
    graphic.color = start; 
   }
   
   _activeColorCurves.Add(graphic, curveEntry);
  }
  
  /// <summary>
  /// Builds a ping-pong fade between the current color and the same color with alpha 0. One pass
  /// lasts 1/(2 * blinksPerSecond): 2 blinks per second gives 0.25 s to fade out and 0.25 s back.
  /// durationSeconds becomes the total looped lifetime, and restore defaults to true, so the
  /// graphic ends on its original color.
  /// </summary>
  public void NewColorCurveBlink(Graphic graphic, float blinksPerSecond, float durationSeconds, float delaySeconds = 0f, bool restoreAlphaWhenFinished = true, bool disableWhenFinished = false, Action onFinishedCallback = null)
  {
   Color start = graphic.color;
   Color end = graphic.color;
   end.a = 0f;
   NewColorCurve(graphic, start, end,  1f/(blinksPerSecond * 2), Easing.Linear, delaySeconds, LoopMode.PingPong, durationSeconds, restoreAlphaWhenFinished, disableWhenFinished, onFinishedCallback);
  }
  
  
  /// <summary>
  /// Keeps the graphic's current RGB and tweens only alpha from start to end by building two full
  /// colors. Any RGB change made during the tween is overwritten each frame.
  /// </summary>
  public void NewColorCurveAlpha(Graphic graphic, float start, float end, float durationSeconds, Easing easing, float delaySeconds = 0, LoopMode loopMode = LoopMode.None, float loopedDurationSeconds = 100000, bool restoreAlphaWhenFinished = false, bool disableWhenFinished = false, Action onFinishedCallback = null)
  {
   Color startColor = graphic.color;
   Color endColor = graphic.color;
   startColor.a = start;
   endColor.a = end;
   NewColorCurve(graphic, startColor, endColor, durationSeconds, easing, delaySeconds, loopMode, loopedDurationSeconds, restoreAlphaWhenFinished, disableWhenFinished, onFinishedCallback);
  }
  
  /// <summary>
  /// Same finishing steps as StopPositionCurve, applied to Graphic.color.
  /// </summary>
  public void StopColorCurve(Graphic graphic)
  {
   if (!_activeColorCurves.ContainsKey(graphic))
   {
    return;
   }
   
   CurveEntry curveEntry = _activeColorCurves[graphic];
   
   if (graphic != null)
   {
    graphic.color = curveEntry.end;
    
    if (curveEntry.restoreOriginalValueWhenFinished)
    {
     graphic.color = curveEntry.start;
    }
    else
    {
     graphic.color = curveEntry.end;
    }
    
    if (curveEntry.disableWhenFinished)
    {
     graphic.gameObject.SetActive(false);
    }
   }
   
   _activeColorCurves.Remove(graphic);

   if (curveEntry.onFinishedCallback != null)
   {
    curveEntry.onFinishedCallback();
   }
  }
  
  public void TryStopColorCurve(Graphic graphic)
  {
   if (_activeColorCurves.ContainsKey(graphic))
   {
    StopColorCurve(graphic);
   }
  }

  public bool HasColorCurve(Graphic graphic)
  {
   return _activeColorCurves.ContainsKey(graphic);
  }
  
  /// <summary>
  /// Same flow as NewPositionCurve for Image.fillAmount. The scalar start and end are packed into
  /// x.
  /// </summary>
  public void NewFillCurve(Image image, float start, float end, float durationSeconds, Easing easing, float delaySeconds = 0, LoopMode loopMode = LoopMode.None, float loopedDurationSeconds = 100000, bool restoreOriginalFillWhenFinished = false, bool disableWhenFinished = false, Action onFinishedCallback = null)
  {
   var curveEntry = new CurveEntry(TransformType.Fill)
   { 
    start = new Vector4(start,0f,0f,0f),
    end = new Vector4(end,0f,0f,0f),
    durationSeconds = durationSeconds,
    easing = easing,
    startTime = Time.unscaledTime + delaySeconds,
    loopMode = loopMode,
    loopedDurationSeconds = loopedDurationSeconds,
    restoreOriginalValueWhenFinished = restoreOriginalFillWhenFinished,
    disableWhenFinished = disableWhenFinished,
    onFinishedCallback = onFinishedCallback,
   };

   if (_activeFillCurves.ContainsKey(image))
   {
    return;
   }

   if (Mathf.Approximately(delaySeconds, 0f))
   {
    image.fillAmount = start; 
   }
   
   _activeFillCurves.Add(image, curveEntry);
  }
  
  /// <summary>
  /// Same finishing steps as StopPositionCurve, applied to Image.fillAmount through the x
  /// component.
  /// </summary>
  public void StopFillCurve(Image image)
  {
   if (!_activeFillCurves.ContainsKey(image))
   {
    return;
   }
   
   CurveEntry curveEntry = _activeFillCurves[image];
   
   if (image != null)
   {
    image.fillAmount = curveEntry.end.x;
    
    if (curveEntry.restoreOriginalValueWhenFinished)
    {
     image.fillAmount = curveEntry.start.x;
    }
    else
    {
     image.fillAmount = curveEntry.end.x;
    }
    
    if (curveEntry.disableWhenFinished)
    {
     image.gameObject.SetActive(false);
    }
   }
   
   _activeFillCurves.Remove(image);

   if (curveEntry.onFinishedCallback != null)
   {
    curveEntry.onFinishedCallback();
   }
  }
  
  public void TryStopFillCurve(Image image)
  {
   if (_activeFillCurves.ContainsKey(image))
   {
    StopFillCurve(image); 
   }
  }

  public bool HasFillCurve(Image image)
  {
   return _activeFillCurves.ContainsKey(image);
  }
  
  /// <summary>
  /// Same flow as NewPositionCurve for CanvasGroup.alpha, which is stored in x.
  /// </summary>
  public void NewCanvasGroupAlphaCurve(CanvasGroup canvasGroup, float start, float end, float durationSeconds, Easing easing, float delaySeconds = 0, LoopMode loopMode = LoopMode.None, float loopedDurationSeconds = 100000, bool restoreOriginalAlphaWhenFinished = false, bool disableWhenFinished = false, Action onFinishedCallback = null)
  {
   var curveEntry = new CurveEntry(TransformType.CanvasGroupAlpha)
   { 
    start = new Vector4(start,0f,0f,0f),
    end = new Vector4(end,0f,0f,0f),
    durationSeconds = durationSeconds,
    easing = easing,
    startTime = Time.unscaledTime + delaySeconds,
    loopMode = loopMode,
    loopedDurationSeconds = loopedDurationSeconds,
    restoreOriginalValueWhenFinished = restoreOriginalAlphaWhenFinished,
    disableWhenFinished = disableWhenFinished,
    onFinishedCallback = onFinishedCallback,
   };

   if (_activeCanvasGroupAlphaCurves.ContainsKey(canvasGroup))
   {
    return;
   }

   if (Mathf.Approximately(delaySeconds, 0f))
   {
    canvasGroup.alpha = start; 
   }
   
   _activeCanvasGroupAlphaCurves.Add(canvasGroup, curveEntry);
  }
  
  /// <summary>
  /// Same finishing steps as StopPositionCurve, applied to CanvasGroup.alpha.
  /// </summary>
  public void StopCanvasGroupAlphaCurve(CanvasGroup canvasGroup)
  {
   if (!_activeCanvasGroupAlphaCurves.ContainsKey(canvasGroup))
   {
    return;
   }
   
   CurveEntry curveEntry = _activeCanvasGroupAlphaCurves[canvasGroup];
   
   if (canvasGroup != null)
   {
    canvasGroup.alpha = curveEntry.end.x;
    
    if (curveEntry.restoreOriginalValueWhenFinished)
    {
     canvasGroup.alpha = curveEntry.start.x;
    }
    else
    {
     canvasGroup.alpha = curveEntry.end.x;
    }
    
    if (curveEntry.disableWhenFinished)
    {
     canvasGroup.gameObject.SetActive(false);
    }
   }
   
   _activeCanvasGroupAlphaCurves.Remove(canvasGroup);

   if (curveEntry.onFinishedCallback != null)
   {
    curveEntry.onFinishedCallback();
   }
  }
  
  public void TryStopCanvasGroupAlphaCurve(CanvasGroup canvasGroup)
  {
   if (_activeCanvasGroupAlphaCurves.ContainsKey(canvasGroup))
   {
    StopCanvasGroupAlphaCurve(canvasGroup); 
   }
  }

  public bool HasCanvasGroupAlphaCurve(CanvasGroup canvasGroup)
  {
   return _activeCanvasGroupAlphaCurves.ContainsKey(canvasGroup);
  }
  
  /// <param name="format">Format string for the text. For example, to set a countdown from 0 to 10 use:<br></br><br>"{0,4}" = Makes text follow the value of the 1st param parsed in the args. Right aligns to 4 digits making sure the spaced is covered with spaces to the right.</br><br></br>Currently, the string values are still cutting one char too earlier.</param>
  /// <param name="args">Any number n mot above 1 of args that will be passed to the format string. These can be of float, int or string types. You should use an 1st half for their starting values and a 2nd half for their end values. Example, using an int as countdown 0-10, I would have format as "{0,4}" and args as new object[]{ 0, 10 }</param>
  public void NewTextContentCurve(Text textComponent, float durationSeconds, Easing easing, float delaySeconds, LoopMode loopMode, float loopedDurationSeconds, bool restoreOriginalTextWhenFinished, bool disableWhenFinished, Action onFinishedCallback, string format, params object[] args)
  {
   // The curve runs from 0 to 1, so its x is a progress value handed to EvaluateText rather than a
   // property value. Back and elastic easings can push that progress below 0 or above 1.
   var curveEntry = new CurveEntry(TransformType.CanvasGroupAlpha)
   { 
    start = new Vector4(0f,0f,0f,0f),
    end = new Vector4(1f,0f,0f,0f),
    durationSeconds = durationSeconds,
    easing = easing,
    startTime = Time.unscaledTime + delaySeconds,
    loopMode = loopMode,
    loopedDurationSeconds = loopedDurationSeconds,
    restoreOriginalValueWhenFinished = restoreOriginalTextWhenFinished,
    disableWhenFinished = disableWhenFinished,
    textCurveFormat = format,
    textCurveArgs = args,
    onFinishedCallback = onFinishedCallback,
   };

   if (_activeTextContenteCurves.ContainsKey(textComponent))
   {
    return;
   }

   if (Mathf.Approximately(delaySeconds, 0f))
   {
    // Immediately shows the text for progress 0 (the start half of args) when there is no delay.
    textComponent.text = EvaluateText(0f, format, args); 
   }
   
   _activeTextContenteCurves.Add(textComponent, curveEntry);
  }
  
  /// <summary>
  /// Writes the text for progress 1, or for 0 when restore was requested. It then optionally
  /// deactivates the object, removes the entry and fires the callback.
  /// </summary>
  public void StopTextContentCurve(Text textComponent)
  {
   if (!_activeTextContenteCurves.ContainsKey(textComponent))
   {
    return;
   }
   
   CurveEntry curveEntry = _activeTextContenteCurves[textComponent];
   
   if (textComponent != null)
   {
    textComponent.text = EvaluateText(1f, curveEntry.textCurveFormat, curveEntry.textCurveArgs);
    
    if (curveEntry.restoreOriginalValueWhenFinished)
    {
     textComponent.text = EvaluateText(0f, curveEntry.textCurveFormat, curveEntry.textCurveArgs);
    }
    else
    {
     textComponent.text = EvaluateText(1f, curveEntry.textCurveFormat, curveEntry.textCurveArgs);
    }
    
    if (curveEntry.disableWhenFinished)
    {
     textComponent.gameObject.SetActive(false);
    }
   }
   
   _activeTextContenteCurves.Remove(textComponent);

   if (curveEntry.onFinishedCallback != null)
   {
    curveEntry.onFinishedCallback();
   }
  }
  
  public void TryStopTextContentCurve(Text textComponent)
  {
   if (_activeTextContenteCurves.ContainsKey(textComponent))
   {
    StopTextContentCurve(textComponent); 
   }
  }

  public bool HasTextContentCurve(Text textComponent)
  {
   return _activeTextContenteCurves.ContainsKey(textComponent);
  }

  /// <summary>
  /// Pairs args[i] (start) with args[i + half] (end) and interpolates each pair at t before
  /// formatting. With format "{0,4}" and args {0, 10}, t = 0.5 gives Lerp 5, which renders as "
  /// 5". For an odd count, the last argument is ignored: with 3 args only one pair is used. A start
  /// value of any type other than int, float or string leaves its slot null.
  /// </summary>
  public static string EvaluateText(float t, string format, params object[] args)
  {
   int halfOfValues = args.Length / 2;
   object[] interpolatedArgs = new object[halfOfValues];

   for (int i = 0; i < halfOfValues; i++)
   {
    // Both values of an int pair must be boxed ints, because each is unboxed with an int cast. The
    // result is rounded to the nearest int.
    if (args[i].GetType() == typeof(int))
    {
     interpolatedArgs[i] = Mathf.RoundToInt(Mathf.Lerp((int)args[i], (int)args[i + halfOfValues], Mathf.Clamp01(t)));
    }
    else if (args[i].GetType() == typeof(float))
    {
     // Both values must be boxed floats. Progress is clamped to 0..1 for both int and float pairs,
     // so overshooting easings cannot exceed the pair's range.
     interpolatedArgs[i] = Mathf.Lerp((float)args[i], (float)args[i + halfOfValues], Mathf.Clamp01(t));
    }
    else if (args[i].GetType() == typeof(string))
    {
     string strStart = (string)args[i];
     string strEnd = (string)args[i + halfOfValues];
    
     int strLengthStart = strStart.Length;
     int strLengthEnd = strEnd.Length;
     
     // The visible length grows from the start string's length toward the end string's length and
     // is clamped to 0..end length. The start string's characters are never shown, only its
     // length.
     int strCurrentLength = Mathf.Clamp(Mathf.RoundToInt(Mathf.Lerp(strLengthStart, strLengthEnd, t)), 0, strEnd.Length);
     
     // At full progress, the exact end string is returned with no cycling letter.
     if (Mathf.Approximately(t, 1.0f))
     {
      interpolatedArgs[i] = strEnd;
     }
     else
     {
      // charT is the fraction of progress within the current character's time slot, where each
      // slot is 1/end-length wide. With end "Hello" and t = 0.44, Repeat(0.44, 0.2) * 5 gives 0.2.
      // The end string must be non-empty here because it is indexed below.
      float charT = Mathf.Clamp01(Mathf.Repeat(t, 1/(float)strLengthEnd) * strLengthEnd);
      int lastCharIndex = Mathf.Max(0, strCurrentLength - 1);
      // The cycling letter runs through A..Z or a..z, matching the case of the end character at
      // that position.
      char lastCharStart = char.IsUpper(strEnd[lastCharIndex]) ? 'A' : 'a';
      char lastCharEnd = char.IsUpper(strEnd[lastCharIndex]) ? 'Z' : 'z';
     
      // Continuing the example: length Lerp(0, 5, 0.44) rounds to 2, so the prefix is "H". Then
      // 'a' + 0.2 * 25 = 102 truncates to 'f', giving "Hf".
      interpolatedArgs[i] = strEnd.Substring(0, Mathf.Max(0, strCurrentLength - 1)) + (char)(lastCharStart + charT * (lastCharEnd - lastCharStart)); 
     }
    }
   }

   return string.Format(format, interpolatedArgs);
  }
  
  #endregion
  
  
  #region EASING EQUATIONS

  /// <summary>
  /// Evaluates the chosen easing between two Vector4 values, with t normally in 0..1. Each formula
  /// applies the same scalar curve to every component through change = end - start.
  /// </summary>
  public static Vector4 GetPositionCurve(Vector4 start, Vector4 end, float t, Easing easing)
  {
   var change = end - start;

   switch (easing)
   {
    // Straight interpolation: t = 0.25 lands a quarter of the way from start to end.
    case Easing.Linear: return start + change * t;
    case Easing.EaseInSine: return -change * Mathf.Cos(t * Mathf.PI / 2) + change + start;
    case Easing.EaseOutSine: return change * Mathf.Sin(t * Mathf.PI / 2) + start;
    case Easing.EaseInOutSine: return -change / 2 * (Mathf.Cos(Mathf.PI * t) - 1) + start;
    // The OutIn form recurses on two half ranges. t = 0.25 evaluates EaseOutSine on
    // start..midpoint at t 0.5, giving sin(pi/4), about 0.707 of half the change.
    case Easing.EaseOutInSine: return t < .5f ? GetPositionCurve(start, start + change * .5f, t * 2, Easing.EaseOutSine) : GetPositionCurve(start + change * .5f, end, (t - .5f) * 2, Easing.EaseInSine);
    // A full cosine cycle: it reaches start + 2 * change at t = 0.5 and returns to start at t = 1.
    case Easing.EaseInSineComplete: return -change * Mathf.Cos(t * Mathf.PI * 2) + change + start;
    // A full sine cycle: end at t = 0.25, start at 0.5, start - change at 0.75, and back to start
    // at 1.
    case Easing.EaseOutSineComplete: return change * Mathf.Sin(t * Mathf.PI * 2) + start;
    // A half cosine cycle: it passes end at t = 0.5 and reaches start + 2 * change at t = 1.
    case Easing.EaseInSineHalf: return -change * Mathf.Cos(t * Mathf.PI ) + change + start;
    // A half sine cycle: it peaks at end when t = 0.5 and returns to start at t = 1.
    case Easing.EaseOutSineHalf: return change * Mathf.Sin(t * Mathf.PI ) + start;

    case Easing.EaseInQuad: return change * t * t + start;
    case Easing.EaseOutQuad: return -change * t * (t - 2) + start;
    // t is doubled so each half uses its own 0..1 range. At t = 0.5, change / 2 is reached from
    // both branches, so the halves meet without a jump.
    case Easing.EaseInOutQuad: 
     t *= 2; 
     if (t < 1) 
      return change / 2f * t * t + start; 
     else
     {
      t--;
      return -change / 2f * (t * (t - 2) - 1) + start;
     }
    case Easing.EaseOutInQuad: return t < .5f ? GetPositionCurve(start, start + change * .5f, t * 2, Easing.EaseOutQuad) : GetPositionCurve(start + change * .5f, end, (t - .5f) * 2, Easing.EaseInQuad);
    case Easing.EaseInCubic: return change * t * t * t + start;
    // t is shifted to t - 1 so the cubic ends flat at t = 1 with value change + start.
    case Easing.EaseOutCubic: t--; return change * (t * t * t + 1) + start;
    case Easing.EaseInOutCubic:
     t *= 2; 
     if (t < 1) 
      return change / 2f * t * t * t + start;
     else
     {
      t -= 2; 
      return change / 2f * (t * t * t + 2) + start;
     }
    case Easing.EaseOutInCubic: return t < .5f ? GetPositionCurve(start, start + change * .5f, t * 2, Easing.EaseOutCubic) : GetPositionCurve(start + change * .5f, end, (t - .5f) * 2, Easing.EaseInCubic);

    case Easing.EaseInQuart: return change * t * t * t * t + start;
    case Easing.EaseOutQuart: t--; return -change * (t * t * t * t - 1) + start;
    case Easing.EaseInOutQuart: 
     t *= 2; 
     if (t < 1) 
      return change / 2f * t * t * t * t + start; 
     else
     {
      t -= 2; 
      return -change / 2f * (t * t * t * t - 2) + start;
     }
    case Easing.EaseOutInQuart: return t < .5f ? GetPositionCurve(start, start + change * .5f, t * 2, Easing.EaseOutQuart) : GetPositionCurve(start + change * .5f, end, (t - .5f) * 2, Easing.EaseInQuart);

    case Easing.EaseInQuint: return change * t * t * t * t * t + start;
    case Easing.EaseOutQuint: t--; return change * (t * t * t * t * t + 1) + start;
    case Easing.EaseInOutQuint:
     t *= 2; 
     if (t < 1) 
      return change / 2f * t * t * t * t * t + start; 
     else
     {
      t -= 2; 
      return change / 2f * (t * t * t * t * t + 2) + start;
     }
    case Easing.EaseOutInQuint: return t < .5f ? GetPositionCurve(start, start + change * .5f, t * 2, Easing.EaseOutQuint) : GetPositionCurve(start + change * .5f, end, (t - .5f) * 2, Easing.EaseInQuint);

    // Exponential curves never hit start exactly: at t = 0, EaseInExpo gives 2^-10 (about 0.001)
    // of the change above start.
    case Easing.EaseInExpo: return change * (float)System.Math.Pow(2, 10 * (t - 1)) + start;
    case Easing.EaseOutExpo: return change * (float)(-System.Math.Pow(2, -10 * t) + 1) + start;
    case Easing.EaseInOutExpo: 
     t *= 2; 
     if (t < 1) 
      return change / 2 * (float)System.Math.Pow(2, 10 * (t - 1)) + start - change * 0.0005f; 
     else
     {
      t--; 
      return change / 2 * 1.0005f * (float)(-System.Math.Pow(2, -10 * t) + 2) + start;
     }
    case Easing.EaseOutInExpo: return t < 0.5f ? GetPositionCurve(start, start + change * .5f, t * 2, Easing.EaseOutExpo) : GetPositionCurve(start + change * .5f, end, (t - .5f) * 2, Easing.EaseInExpo);

    case Easing.EaseInCirc: return -change * (float)(System.Math.Sqrt(1 - t * t) - 1) + start;
    case Easing.EaseOutCirc: t--; return change * (float)System.Math.Sqrt(1 - t * t) + start;
    case Easing.EaseInOutCirc: 
     t *= 2f; 
     if (t < 1) 
      return -change / 2 * (float)(System.Math.Sqrt(1 - t * t) - 1) + start; 
     else
     {
      t -= 2; 
      return change / 2 * (float)(System.Math.Sqrt(1 - t * t) + 1) + start;
     }
    case Easing.EaseOutInCirc: return t < .5f ? GetPositionCurve(start, start + change * .5f, t * 2, Easing.EaseOutCirc) : GetPositionCurve(start + change * .5f, end, (t - .5f) * 2, Easing.EaseInCirc);

    // Back easing first dips below start (an overshoot in the opposite direction of change) before
    // reaching end exactly at t = 1.
    case Easing.EaseInBack:
     float backBase = 1.70158f; 
     return change * (t * t * ((backBase + 1) * t - backBase)) + start;
    case Easing.EaseOutBack: 
     float backBase2 = 1.70158f; 
     t--;
     return change * (t * t * ((backBase2 + 1) * t + backBase2) + 1) + start;
    case Easing.EaseInOutBack:
     float backBase3 = 1.70158f; 
     t *= 2; 
     if (t < 1) 
     { 
      // The InOut variant scales the overshoot amount before using it in each half.
      backBase3 *= 1.525f; 
      return change / 2f * (t * t * ((backBase3 + 1) * t - backBase3)) + start; 
     } 
     else
     { 
      backBase3 *= 1.525f; 
      t -= 2f; 
      return change / 2 * (t * t * ((backBase3 + 1) * t + backBase3) + 2) + start; 
     }
    case Easing.EaseOutInBack: return t < .5f ? GetPositionCurve(start, start + change * .5f, t * 2, Easing.EaseOutBack) : GetPositionCurve(start + change * .5f, end, (t - .5f) * 2, Easing.EaseInBack);

    // Elastic curves oscillate with period 0.3 around the target. At t = 1, the in-variant gives
    // -(change * sin(-pi/2)) + start = end.
    case Easing.EaseInElastic:
     float inElastic = .3f;
     Vector4 inChange = change;
     float inS = inElastic / 4;
     t -= 1; 
     return -(inChange * (float)System.Math.Pow(2, 10 * t) * (float)System.Math.Sin((t - inS) * (2 * Mathf.PI) / inElastic)) + start;
    case Easing.EaseOutElastic:
     float outElastic = .3f; 
     Vector4 outChange = change;
     float outS = outElastic / 4; 
     return outChange * (float)System.Math.Pow(2, -10 * t) * (float)System.Math.Sin((t - outS) * (2 * Mathf.PI) / outElastic) + change + start;
    case Easing.EaseInOutElastic:
     t *= 2f; 
     float inOutElastic = .15f * 3f;
     Vector4 inOutChange = change; 
     float inOutS = inOutElastic / 4;
     if (t < 1) 
     { 
      t -= 1; 
      return -.5f * (inOutChange * (float)System.Math.Pow(2, 10 * t) * (float)System.Math.Sin((t - inOutS) * (2 * Mathf.PI) / inOutElastic)) + start; 
     } 
     else
     { 
      t -= 1; 
      return inOutChange * (float)System.Math.Pow(2, -10 * t) * (float)System.Math.Sin((t - inOutS) * (2 * Mathf.PI) / inOutElastic) * .5f + change + start; 
     }
    case Easing.EaseOutInElastic: return t < .5f ? GetPositionCurve(start, start + change * .5f, t * 2, Easing.EaseOutElastic) : GetPositionCurve(start + change * .5f, end, (t - .5f) * 2, Easing.EaseInElastic);

    // Mirrors the out-bounce in time and value: the bounces happen near start, and the curve
    // arrives at end.
    case Easing.EaseInBounce: return change - GetPositionCurve(Vector4.zero, change, 1 - t, Easing.EaseOutBounce) + start;
    // Four parabolic segments split at 1/2.75, 2/2.75 and 2.5/2.75. Each later bounce peaks closer
    // to the full change and never passes it.
    case Easing.EaseOutBounce:
     if (t < (1 / 2.75f)) return change * (7.5625f * t * t) + start;
     if (t < (2 / 2.75f)) { t -= 1.5f / 2.75f; return change * (7.5625f * (t) * t + .75f) + start; }
     if (t < (2.5 / 2.75)) { t -= 2.25f / 2.75f; return change * (7.5625f * (t) * t + .9375f) + start; }
     t -= 2.625f / 2.75f; 
     return change * (7.5625f * (t) * t + .984375f) + start;
    case Easing.EaseInOutBounce: 
     // Each half is computed from zero over the full change and scaled by 0.5. The second half is
     // offset by half the change so it continues from where the first half stopped.
     return t < .5f ? GetPositionCurve(Vector4.zero, change, t * 2, Easing.EaseInBounce) * .5f + start : GetPositionCurve(Vector4.zero, change, (t - .5f) * 2, Easing.EaseOutBounce) * .5f + change * .5f + start; 
    case Easing.EaseOutInBounce: return t < .5f ? GetPositionCurve(start, start + change * .5f, t * 2, Easing.EaseOutBounce) : GetPositionCurve(start + change * .5f, end, (t - .5f) * 2, Easing.EaseInBounce);
   }

   // Reached only by an Easing value that no case matches. The tween then jumps to the zero
   // vector.
   return Vector4.zero;
  }
  #endregion

  /// <summary>
  /// Ends every tween of every kind as if it had finished: final values are applied, requested
  /// deactivations happen, and callbacks fire. Keys are copied first because each Stop call removes
  /// from the dictionary being read.
  /// </summary>
  public void StopAll()
  {
   var listOldPositionCurves = new List<Graphic>();
   var listOldRotationCurves = new List<Graphic>();
   var listOldScaleCurves = new List<Graphic>();
   var listOldColorCurves = new List<Graphic>();
   var listOldFillCurves = new List<Image>();
   var listOldCanvasGroupAlphaCurves = new List<CanvasGroup>();
   var listOldTextCurves = new List<Text>();
   
   foreach (KeyValuePair<Graphic, CurveEntry> kvp in _activePositionCurves)
   {
    listOldPositionCurves.Add(kvp.Key);
   }
   
   foreach (KeyValuePair<Graphic, CurveEntry> kvp in _activeRotationCurves)
   {
    listOldRotationCurves.Add(kvp.Key);
   }
   
   foreach (KeyValuePair<Graphic, CurveEntry> kvp in _activeScaleCurves)
   {
    listOldScaleCurves.Add(kvp.Key);
   }
   
   foreach (KeyValuePair<Graphic, CurveEntry> kvp in _activeColorCurves)
   {
    listOldColorCurves.Add(kvp.Key);
   }
   
   foreach (KeyValuePair<Image, CurveEntry> kvp in _activeFillCurves)
   {
    listOldFillCurves.Add(kvp.Key);
   }
   
   foreach (KeyValuePair<CanvasGroup, CurveEntry> kvp in _activeCanvasGroupAlphaCurves)
   {
    listOldCanvasGroupAlphaCurves.Add(kvp.Key);
   }
   
   foreach (KeyValuePair<Text, CurveEntry> kvp in _activeTextContenteCurves)
   {
    listOldTextCurves.Add(kvp.Key);
   }
   
   // Only the copied keys are stopped. Tweens that callbacks start during these loops stay active.
   for (int i = 0; i < listOldPositionCurves.Count; i++)
   {
    StopPositionCurve(listOldPositionCurves[i]);
   }
   
   for (int i = 0; i < listOldRotationCurves.Count; i++)
   {
    StopRotationCurve(listOldRotationCurves[i]);
   }
   
   for (int i = 0; i < listOldScaleCurves.Count; i++)
   {
    StopScaleCurve(listOldScaleCurves[i]);
   }
   
   for (int i = 0; i < listOldColorCurves.Count; i++)
   {
    StopColorCurve(listOldColorCurves[i]);
   }
   
   for (int i = 0; i < listOldFillCurves.Count; i++)
   {
    StopFillCurve(listOldFillCurves[i]);
   }
   
   for (int i = 0; i < listOldCanvasGroupAlphaCurves.Count; i++)
   {
    StopCanvasGroupAlphaCurve(listOldCanvasGroupAlphaCurves[i]);
   }
   
   for (int i = 0; i < listOldTextCurves.Count; i++)
   {
    StopTextContentCurve(listOldTextCurves[i]);
   }
  }

  /// <summary>
  /// Decides a tween's state for this frame. It returns true with the eased value while the tween
  /// is running. It returns false, with the target added to listToDelete, when the target is gone
  /// or the tween is finished. It returns false without queuing while the start delay is still
  /// pending.
  /// </summary>
  private bool ProcessCurveEntry<T>(T target, CurveEntry curveEntry, ref List<T> listToDelete, out Vector4 interpolatedValue) where T: class
  {
   interpolatedValue = Vector4.zero;
   
   // Transform field missing, remove
   if (target == null || (target is Graphic graphic && graphic.rectTransform == null))
   {
    // A Graphic whose RectTransform is gone is queued like a null target, so its Stop call runs
    // the callback without writing any property.
    listToDelete.Add(target);
    return false;
   }
   
   // Is tween active?
   if (curveEntry.startTime < Time.unscaledTime)
   {
    // Is tween finished?
    if ((curveEntry.startTime + curveEntry.durationSeconds <= Time.unscaledTime && curveEntry.loopMode == LoopMode.None) || (curveEntry.startTime + curveEntry.loopedDurationSeconds <= Time.unscaledTime && curveEntry.loopMode != LoopMode.None))
    {
     // A finished tween gets no value this frame. The Stop method later writes end or start
     // instead, so the exact final value comes from there rather than from the easing curve.
     listToDelete.Add(target);
    }
    else
    {
     // Elapsed time measured in passes. For example, 2.3 s after start with a 1 s duration gives t
     // = 2.3. For LoopMode.None, t stays below 1 because the finish check above has already run.
     float t = (Time.unscaledTime - curveEntry.startTime) / curveEntry.durationSeconds;

     // Handle loops
     if (curveEntry.loopMode == LoopMode.Loop)
     {
      // Loop keeps only the fraction: 2.3 becomes 0.3, restarting from start on every pass.
      t -= (int)t;
     }
     else if (curveEntry.loopMode == LoopMode.PingPong)
     {
      // PingPong runs odd passes backwards: 1.3 gives a whole part of 1, which is odd, so t
      // becomes 0.7. 2.3 gives 2, which is even, so t stays 0.3.
      int wholeNumbers = (int)t;
      t -= wholeNumbers;
      if ((wholeNumbers & 1) == 1)
      {
       t = 1 - t;
      }
     }

     interpolatedValue = GetPositionCurve(curveEntry.start, curveEntry.end, t, curveEntry.easing);
     return true;
    }
   }

   // Start time not yet reached, so the target keeps whatever value it already has.
   return false;
  }
 }
}
