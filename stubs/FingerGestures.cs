// Stand-in for the FingerGestures input package: detectors and the drag recognizer sit on game
// objects and send OnFingerDown, OnDrag and OnFingerUp to their message targets. The host feeds
// touches through FingerGestures.Down, Move and Up, in screen pixels from the bottom left.
using System.Linq;
using UnityEngine;

public class FingerGestures
{
    public class Finger
    {
        public Vector2 Position { get; internal set; }
        public Vector2 StartPosition { get; internal set; }
        public bool IsDown { get; internal set; }
    }

    /// <summary>The one finger the host drives.</summary>
    public static readonly Finger Touch = new Finger();

    static T[] Live<T>() where T : Component =>
        Engine.AllObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

    public static void Down(Vector2 pos)
    {
        Touch.Position = Touch.StartPosition = pos; Touch.IsDown = true;
        foreach (var d in Live<FingerDownDetector>()) d.Target.SendMessage("OnFingerDown", new FingerDownEvent { Finger = Touch });
    }

    public static void Move(Vector2 pos)
    {
        if (!Touch.IsDown) return;
        var delta = pos - Touch.Position;
        Touch.Position = pos;
        foreach (var r in Live<DragRecognizer>())
            r.Target.SendMessage("OnDrag", new DragGesture { Position = pos, StartPosition = Touch.StartPosition, DeltaMove = delta });
    }

    public static void Up(Vector2 pos)
    {
        Touch.Position = pos; Touch.IsDown = false;
        foreach (var d in Live<FingerUpDetector>()) d.Target.SendMessage("OnFingerUp", new FingerUpEvent { Finger = Touch });
    }
}

public class FingerDownEvent { public FingerGestures.Finger Finger { get; internal set; } }
public class FingerUpEvent { public FingerGestures.Finger Finger { get; internal set; } }

public class DragGesture
{
    public Vector2 Position { get; internal set; }
    public Vector2 StartPosition { get; internal set; }
    public Vector2 DeltaMove { get; internal set; }
}

public class FingerDownDetector : MonoBehaviour
{
    public GameObject MessageTarget;
    internal GameObject Target => MessageTarget ? MessageTarget : gameObject;
}

public class FingerUpDetector : MonoBehaviour
{
    public GameObject MessageTarget;
    internal GameObject Target => MessageTarget ? MessageTarget : gameObject;
}

public class DragRecognizer : MonoBehaviour
{
    public GameObject EventMessageTarget;
    internal GameObject Target => EventMessageTarget ? EventMessageTarget : gameObject;
}
