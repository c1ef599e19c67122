// Stand-in for Unity's UnityEngine.Input, Touch, TouchPhase and Gyroscope: the touches the host feeds, frame by frame,
// with the mouse simulated from the first touch as Unity does on a phone.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }

        /// <summary>Rotation rate in radians per second around each axis, bias removed (the host may set it).</summary>
        public Vector3 rotationRateUnbiased { get; set; }

        /// <summary>The device's attitude in space.</summary>
        public Quaternion attitude { get; set; } = Quaternion.identity;
    }

    /// <summary>The keys the game reads: Escape is the device's back button.</summary>
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        // Touches by the frame (Time.frameCount) that sees them.
        static readonly Dictionary<int, List<Touch>> Scheduled = new Dictionary<int, List<Touch>>();
        static Vector3 _mousePosition;

        static readonly Gyroscope _gyro = new Gyroscope();

        public static Gyroscope gyro => _gyro;

        static List<Touch> Current
        {
            get
            {
                List<Touch> list;
                return Scheduled.TryGetValue(Time.frameCount, out list) ? list : new List<Touch>();
            }
        }

        public static int touchCount => Current.Count;

        public static Touch[] touches => Current.ToArray();

        public static Touch GetTouch(int index) => Current[index];

        /// <summary>The first touch's position while it lasts, the last position after it ends.</summary>
        public static Vector3 mousePosition
        {
            get
            {
                var touches = Current;
                if (touches.Count > 0) _mousePosition = touches[0].position;
                return _mousePosition;
            }
        }

        public static bool GetMouseButtonDown(int button) => FirstTouchIs(button, TouchPhase.Began);

        // Each pressed key, by the frame that sees it go down.
        static readonly Dictionary<KeyCode, int> KeyDownFrames = new Dictionary<KeyCode, int>();

        public static bool GetKeyDown(KeyCode key) => KeyDownFrames.TryGetValue(key, out var frame) && frame == Time.frameCount;

        static bool FirstTouchIs(int button, TouchPhase phase)
        {
            var touches = Current;
            return button == 0 && touches.Count > 0 && touches[0].phase == phase;
        }

        /// <summary>Forgets every fed touch (when the world starts over).</summary>
        internal static void Reset() { Scheduled.Clear(); KeyDownFrames.Clear(); _mousePosition = Vector3.zero; }

        // ---- Host side: what the player's fingers do ----

        /// <summary>Adds a touch to the frame that runs <paramref name="framesAhead"/> frames from now (1 = the next frame).</summary>
        public static void FeedTouch(int fingerId, Vector2 position, TouchPhase phase, int framesAhead = 1, Vector2 deltaPosition = default(Vector2))
        {
            int frame = Time.frameCount + framesAhead;
            List<Touch> list;
            if (!Scheduled.TryGetValue(frame, out list)) Scheduled[frame] = list = new List<Touch>();
            list.RemoveAll(t => t.fingerId == fingerId);
            list.Add(new Touch { fingerId = fingerId, position = position, phase = phase, deltaPosition = deltaPosition });
            foreach (var old in new List<int>(Scheduled.Keys)) if (old < Time.frameCount) Scheduled.Remove(old);
        }

        /// <summary>A key (the device's back button is Escape) goes down on the next frame.</summary>
        public static void PressKey(KeyCode key) => KeyDownFrames[key] = Time.frameCount + 1;

        /// <summary>A tap at a screen point: the finger goes down on the next frame and up on the one after.</summary>
        public static void Tap(Vector2 position)
        {
            FeedTouch(0, position, TouchPhase.Began, 1);
            FeedTouch(0, position, TouchPhase.Ended, 2);
        }

        /// <summary>A finger held still at a screen point for some frames, then lifted.</summary>
        public static void Hold(Vector2 position, int frames)
        {
            FeedTouch(0, position, TouchPhase.Began, 1);
            for (int i = 1; i < frames; i++) FeedTouch(0, position, TouchPhase.Stationary, 1 + i);
            FeedTouch(0, position, TouchPhase.Ended, 1 + frames);
        }

        /// <summary>A finger that goes down at one point, moves to another over some frames, and lifts.</summary>
        public static void Swipe(Vector2 from, Vector2 to, int frames)
        {
            if (frames < 1) frames = 1;
            FeedTouch(0, from, TouchPhase.Began, 1);
            Vector2 last = from;
            for (int i = 1; i <= frames; i++)
            {
                Vector2 p = Vector2.Lerp(from, to, i / (float)frames);
                FeedTouch(0, p, TouchPhase.Moved, 1 + i, p - last);
                last = p;
            }
            FeedTouch(0, to, TouchPhase.Ended, 2 + frames);
        }
    }
}
