/*
 * A tracer is created from a Touch and is then given each later Touch of the same finger through
 * Update. It keeps the first position as the fixed point for drag detection. It records whether
 * the touch began over UI and, separately, whether it is over UI at the latest update. UI hits and
 * drag thresholds come from EventSystem.current, and no event system counts as not over UI and
 * never dragging.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlroZa
{
    /// <summary>
    /// Follows one finger from Began to Ended or Canceled. It becomes a drag once it has moved past the event
    /// system's drag threshold, and stays one. Tracers sort by their touch index.
    /// </summary>
    public class TouchTracer : IComparable<TouchTracer>
    {
        public static bool TouchDebug = false;

        private Touch touch;
        private Vector2 startPosition;
        private bool isDrag;
        private bool isStartOnUI;
        private bool isUI;

        public TouchTracer(Touch touch)
        {
            this.touch = touch;
            // Drag distance is always measured from this first point, not from the previous frame,
            // so slow movement across many frames adds up.
            startPosition = touch.position;
            isStartOnUI = IsOverUI(touch.fingerId);
            isUI = isStartOnUI;
        }

        public Touch Touch
        {
            get { return touch; }
        }

        public int TouchIdx
        {
            get { return touch.fingerId; }
        }

        public bool IsDrag
        {
            get { return isDrag; }
        }

        public bool IsTouchFinish
        {
            get { return touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled; }
        }

        public bool IsStartOnUI
        {
            get { return isStartOnUI; }
        }

        public bool IsUI
        {
            get { return isUI; }
        }

        public void Update(Touch touch)
        {
            this.touch = touch;
            // Re-checked on every update, while isStartOnUI keeps the answer from construction.
            isUI = IsOverUI(touch.fingerId);
            EventSystem eventSystem = EventSystem.current;
            // Once isDrag is true this block is skipped, so moving back near the start does not
            // clear it.
            if (!isDrag && eventSystem != null)
            {
                float dx = touch.position.x - startPosition.x;
                float dy = touch.position.y - startPosition.y;
                float threshold = eventSystem.pixelDragThreshold;
                // Squared lengths are compared, so no square root is needed. With a threshold of
                // 10, a move of (6,8) gives 100, which is not more than 100 and is no drag, while
                // (6,9) gives 117 and is a drag.
                isDrag = dx * dx + dy * dy > threshold * threshold;
            }
        }

        public int CompareTo(TouchTracer other)
        {
            // Ascending by fingerId, for example fingers 2, 0, 1 sort to 0, 1, 2.
            return TouchIdx.CompareTo(other.TouchIdx);
        }

        private static bool IsOverUI(int fingerId)
        {
            EventSystem eventSystem = EventSystem.current;
            return eventSystem != null && eventSystem.IsPointerOverGameObject(fingerId);
        }
    }
}
