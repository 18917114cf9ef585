/*
 * Tracks up to five touches, one slot per finger id, and turns their changes into UnityEvents for
 * listeners. Each pass first retires finished touches, firing drag-end or click and then up, and
 * then reads Input.touches: a new Began touch fires down, and a known touch fires update and drag
 * events. Update runs one pass a frame, and ForceUpdate lets a caller run it early, in which case
 * the next Update skips its own. The query methods return current tracers filtered by their UI
 * flags.
 */
using System;
using System.Collections.Generic;
using XLua;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace AlroZa
{
    [LuaCallCSharp]
    public class TouchManager : AlroZa.SingletonMonoBehaviour<TouchManager>
    {
        private const int TRACE_MULTI_TOUCH_COUNT = 5;
        private Touch mouseTouch;
        private bool hasMouseTouch;
        /// <summary>
        /// Set by ForceUpdate and cleared by the next Update, so a forced pass takes the place of
        /// the following regular pass rather than adding to it.
        /// </summary>
        private bool forceUpdate;
    
        private TouchTracer[] touchArray = new TouchTracer[TRACE_MULTI_TOUCH_COUNT];
        //触控按下
        [UnityEngine.HideInInspector]
        public TouchEvent OnTouchDown = new TouchEvent();
        //触控弹起
        [UnityEngine.HideInInspector]
        public TouchEvent OnTouchUp = new TouchEvent();
        //触控点击
        [UnityEngine.HideInInspector]
        public TouchEvent OnTouchClick = new TouchEvent();
        //触控更新
        [UnityEngine.HideInInspector]
        public TouchEvent OnTouchUpdate = new TouchEvent();
        //拖动开始
        [UnityEngine.HideInInspector]
        public TouchEvent OnTouchDragBegan = new TouchEvent();
        //正在被拖动
        [UnityEngine.HideInInspector]
        public TouchEvent OnTouchDragMove = new TouchEvent();
        //拖动结束
        [UnityEngine.HideInInspector]
        public TouchEvent OnTouchDragEnd = new TouchEvent();


        private void Start()
        {
            //允许支持多指触控
            Input.multiTouchEnabled = true;
            forceUpdate = false;
        }

        /// <summary>
        /// Drops all tracked touches without firing up or end events and removes every listener.
        /// </summary>
        public void Reset()
        {
            forceUpdate = false;
            for (int i = 0; i < TRACE_MULTI_TOUCH_COUNT; i++)
            {
                touchArray[i] = null;
            }

            this.OnTouchDown.RemoveAllListeners();
            this.OnTouchUp.RemoveAllListeners();
            this.OnTouchClick.RemoveAllListeners();
            this.OnTouchUpdate.RemoveAllListeners();
            this.OnTouchDragBegan.RemoveAllListeners();
            this.OnTouchDragMove.RemoveAllListeners();
            this.OnTouchDragEnd.RemoveAllListeners();
        }

        private void UpdateTouches()
        {
            UpdateTouches(Input.touches);
        }

        public void ForceUpdate()
        {
            // A second call before Update runs does nothing, so touches are read at most once
            // until Update clears the flag.
            if (forceUpdate)
            {
                return;
            }
            forceUpdate = true;

            UpdateTouches();
        }

        private void Update()
        {
            if (forceUpdate)
            {
                forceUpdate = false;
            }
            else
            {
                UpdateTouches();
            }
        }

        private void UpdateTouches(Touch[] updatearray)
        {
            for (int i = 0; i < TRACE_MULTI_TOUCH_COUNT; i++)
            {
                TouchTracer touchTracer = touchArray[i];
                // Finished tracers are retired before new touches are read, so a slot freed here
                // can take a Began touch in this same pass.
                if (touchTracer == null || !touchTracer.IsTouchFinish)
                {
                    continue;
                }
            
                if (touchTracer.IsDrag)
                {
                    this.OnTouchDragEnd.Invoke(touchTracer);
                }
                else
                {
                    this.OnTouchClick.Invoke(touchTracer);
                }
                this.OnTouchUp.Invoke(touchTracer);
                if (TouchTracer.TouchDebug)
                {
                    Debug.Log("---TOUCHEND: Idx:" + touchTracer.TouchIdx + ":" + touchTracer.Touch.phase + "---");
                }

                touchArray[i] = null;
            }

            if (updatearray == null)
            {
                return;
            }
            foreach (var touch in updatearray)
            {
                ProcessTouch(touch);
            }
        }

        private void ProcessTouch(Touch touch)
        {
            // Only finger ids 0 to 4 have slots; other touches are ignored.
            if (touch.fingerId < 0 || touch.fingerId >= TRACE_MULTI_TOUCH_COUNT)
            {
                return;
            }

            TouchTracer touchTracer = touchArray[touch.fingerId];
            if (touchTracer == null)
            {
                // A touch with no tracer counts only when it begins and only while an enabled
                // EventSystem exists, so a touch that began without one is ignored until it lifts.
                if (touch.phase != TouchPhase.Began)
                {
                    return;
                }

                if (UnityEngine.EventSystems.EventSystem.current == null || !UnityEngine.EventSystems.EventSystem.current.enabled)
                {
                    return;
                }

                touchTracer = new TouchTracer(touch);
                touchArray[touch.fingerId] = touchTracer;
                this.OnTouchDown.Invoke(touchTracer);
                    
            }
            else
            {
                // IsDrag is read before Update: OnTouchDragMove fires if it was already true, and
                // OnTouchDragBegan fires whenever Update changed it, in either direction, so a
                // drag that starts now gets no move event until the next pass.
                bool oldIsDrag = touchTracer.IsDrag;

                touchTracer.Update(touch);
                    
                this.OnTouchUpdate.Invoke(touchTracer);
                if (oldIsDrag)
                {
                    this.OnTouchDragMove.Invoke(touchTracer);
                }
                if (oldIsDrag != touchTracer.IsDrag)
                {
                    this.OnTouchDragBegan.Invoke(touchTracer);
                }
            }
        }

        /// <summary>
        /// Keeps tracers whose IsStartOnUI equals withUITouch, so the default lists only touches
        /// that started on UI; the list is sorted by TouchTracer's own comparison.
        /// </summary>
        public List<TouchTracer> GetTouches(bool withUITouch = true)
        {
            List<TouchTracer> touchTracerList = new List<TouchTracer>();
            for (int i = 0; i < TRACE_MULTI_TOUCH_COUNT; i++)
            {
                if (touchArray[i] == null || touchArray[i].IsStartOnUI != withUITouch)
                {
                    continue;
                }
                touchTracerList.Add(touchArray[i]);
            }
            touchTracerList.Sort();
            return touchTracerList;
        }
        
        /// <summary>
        /// Same as GetTouches but filters on IsUI.
        /// </summary>
        public List<TouchTracer> GetUITouches(bool withUITouch = true)
        {
            List<TouchTracer> touchTracerList = new List<TouchTracer>();
            for (int i = 0; i < TRACE_MULTI_TOUCH_COUNT; i++)
            {
                if (touchArray[i] == null || touchArray[i].IsUI != withUITouch)
                {
                    continue;
                }
                touchTracerList.Add(touchArray[i]);
            }
            touchTracerList.Sort();
            return touchTracerList;
        }

        public TouchTracer GetTouchByFingerId(int fingerId)
        {
            // -1 returns slot 1; other negative ids fall outside the array and throw.
            if (fingerId == -1)
            {
                return touchArray[1];
            }
            if (fingerId >= TRACE_MULTI_TOUCH_COUNT)
            {
                return null;
            }
            return touchArray[fingerId];
        }
    
        /// <summary>
        /// A non-generic subclass lets Unity serialize the event with its TouchTracer argument.
        /// </summary>
        [Serializable]
        public class TouchEvent : UnityEvent<TouchTracer>
        {
        }
    }
}
