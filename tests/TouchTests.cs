/*
 * Tests TouchManager by feeding Input.touches one frame at a time and recording each listener call
 * as the event name plus TouchIdx. The constructor adds the EventSystem that tracking needs, as
 * the last test shows by removing it. It also runs one frame before any touch is fed.
 */
using System.Collections.Generic;
using System.Linq;
using AlroZa;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TouchTests
{
    private TouchManager touches;
    private List<string> events = new List<string>();

    public TouchTests()
    {
        Scene.New();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        touches = TouchManager.Instance;
        touches.OnTouchDown.AddListener((t) => events.Add("down" + t.TouchIdx));
        touches.OnTouchClick.AddListener((t) => events.Add("click" + t.TouchIdx));
        touches.OnTouchDragBegan.AddListener((t) => events.Add("began" + t.TouchIdx));
        touches.OnTouchDragMove.AddListener((t) => events.Add("move" + t.TouchIdx));
        touches.OnTouchDragEnd.AddListener((t) => events.Add("end" + t.TouchIdx));
        touches.OnTouchUp.AddListener((t) => events.Add("up" + t.TouchIdx));
        Scene.Frames(1);
    }

    /// <summary>
    /// Every finger sits at y = 100, so only x distinguishes a still finger from a moving one.
    /// </summary>
    private static Touch Finger(int id, TouchPhase phase, float x)
    {
        return new Touch { fingerId = id, phase = phase, position = new Vector2(x, 100) };
    }

    /// <summary>
    /// Each array is one frame's touches; tests end with an empty frame so a finished touch is
    /// released.
    /// </summary>
    private static void Play(params Touch[][] frames)
    {
        foreach (Touch[] frame in frames)
        {
            Input.touches = frame;
            Scene.Frames(1);
        }
    }

    [Fact]
    public void AStillFingerClicksAndAMovingOneDrags()
    {
        // A 5-pixel move counts as still and gives a click with no drag events.
        Play(new[] { Finger(0, TouchPhase.Began, 100) }, new[] { Finger(0, TouchPhase.Ended, 105) }, new Touch[0]);
        Assert.Equal(new[] { "down0", "click0", "up0" }, events);

        events.Clear();
        // A 50-pixel move starts a drag and moves it; the move to 60 adds a second move before end
        // and up.
        Play(new[] { Finger(1, TouchPhase.Began, 0) }, new[] { Finger(1, TouchPhase.Moved, 50) },
            new[] { Finger(1, TouchPhase.Moved, 60) }, new[] { Finger(1, TouchPhase.Ended, 60) }, new Touch[0]);
        Assert.Equal(new[] { "down1", "began1", "move1", "move1", "end1", "up1" }, events);
    }

    [Fact]
    public void TouchesAreListedByIndexResetAndForced()
    {
        Play(new[] { Finger(3, TouchPhase.Began, 0), Finger(1, TouchPhase.Began, 0) });
        // Fingers 3 and 1 are listed in ascending index order, 1 then 3; neither is counted for
        // GetTouches(true) before any UITest exists.
        Assert.Equal(new[] { 1, 3 }, touches.GetTouches(false).Select(t => t.TouchIdx));
        Assert.Empty(touches.GetTouches(true));
        Assert.Equal(2, touches.GetUITouches(false).Count);
        Assert.Equal(3, touches.GetTouchByFingerId(3).TouchIdx);
        Assert.Null(touches.GetTouchByFingerId(7));

        new GameObject("Button").AddComponent<UITest>();
        Play(new[] { Finger(2, TouchPhase.Began, 0) });
        // Once a UITest object exists, the new finger 2 is the one GetTouches(true) returns.
        Assert.Equal(new[] { 2 }, touches.GetTouches(true).Select(t => t.TouchIdx));

        touches.Reset();
        Assert.Empty(touches.GetTouches(false));
        Assert.Null(touches.GetTouchByFingerId(3));
        events.Clear();
        Input.touches = new[] { Finger(4, TouchPhase.Began, 0) };
        int updates = 0;
        touches.OnTouchUpdate.AddListener((t) => updates++);
        // ForceUpdate reads Input.touches at once, so finger 4 is tracked without a frame, yet no
        // down event is raised.
        touches.ForceUpdate();
        Assert.NotNull(touches.GetTouchByFingerId(4));
        Scene.Frames(1);
        // OnTouchUpdate stays silent on the first frame after the forced update and fires on the
        // second.
        Assert.Equal(0, updates);
        Scene.Frames(1);
        Assert.Equal(1, updates);
        Assert.Empty(events);
    }

    [Fact]
    public void NoEventSystemOrAFingerIdOfFiveOrMoreIsNotTracked()
    {
        // Finger ids of 5 or more are ignored without logging an exception.
        Play(new[] { Finger(5, TouchPhase.Began, 0) });
        Assert.Empty(events);
        Assert.DoesNotContain("Exception", Scene.Log.ToString());
        Object.Destroy(EventSystem.current.gameObject);
        // A frame must run for the EventSystem's destruction to take effect before the next touch.
        Scene.Frames(1);
        Play(new[] { Finger(0, TouchPhase.Began, 0) });
        Assert.Empty(events);
        Assert.Null(touches.GetTouchByFingerId(0));
    }

    [Fact]
    public void LuaListensThroughTheWrap()
    {
        Scene.Lua();
        Scene.Run("local tm = CS.AlroZa.TouchManager.Instance tm.OnTouchClick:AddListener(function(t) clicked = t.TouchIdx end)");
        Play(new[] { Finger(2, TouchPhase.Began, 0) }, new[] { Finger(2, TouchPhase.Ended, 0) }, new Touch[0]);
        // The Lua global holds a Lua integer, which comes back as long.
        Assert.Equal(2L, Scene.Run("return clicked")[0]);
    }
}
