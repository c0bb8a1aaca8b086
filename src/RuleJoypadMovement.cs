/*
 * Turns held mouse and touch input into drag offsets and publishes them each frame. Update clears
 * every tracked input's down flag, marks those still held and refreshes their offsets, removes the
 * ones not held, then passes each remaining offset to ControlPublish. These four steps must run in
 * that order. ControlLookat is true only between Start and Stop.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RuleAttribute(IRule.Type.JoypadMovement)]
public class RuleJoypadMovement : Rule<RuleJoypadMovement>
{
    class TouchData
    {
        public Vector2 Delta = Vector2.zero;
        /// <summary>
        /// Defaults to true so a newly added input survives the trim in the frame it appears.
        /// </summary>
        public bool IsDown = true;
    }

    /// <summary>
    /// Key for the mouse in m_touches, stored alongside the touch finger IDs.
    /// </summary>
    const int sk_mouseTouchID = -1;

    private Vector2 m_mouseStartPosition;
    private Dictionary<int, TouchData> m_touches = new Dictionary<int, TouchData>();
  
    public static bool ControlLookat {get; private set;}
    public static System.Action<Vector2> ControlPublish;

    public override void Start()
    {
        ControlLookat = true;
    }

    public override void Update()
    {
        ResetTouches();
        UpdateTouches();
        TrimDeadTouches();
        HandleTouches();
    }

    public override void Stop()
    {
        ControlLookat = false;
    }

    private void ResetTouches()
    {
        foreach (TouchData touchData in m_touches.Values)
        {
            touchData.IsDown = false;
        }
    }

    private void UpdateTouches()
    {
        if (Input.GetMouseButton(0) == true) // left button held down
        {
            if (m_touches.ContainsKey(sk_mouseTouchID) == true)
            {
                // The offset is measured from the press position: pressed at (100, 200) and now at
                // (130, 180) gives (30, -20).
                Vector2 delta = new Vector2(
                    Input.mousePosition.x - m_mouseStartPosition.x, 
                    Input.mousePosition.y - m_mouseStartPosition.y);

                m_touches[sk_mouseTouchID].IsDown = true;
                m_touches[sk_mouseTouchID].Delta = delta;
            }
            else
            {
                m_mouseStartPosition = Input.mousePosition;

                m_touches.Add(sk_mouseTouchID, new TouchData());
            }
        }

        foreach (Touch touch in Input.touches)
        {
            if (m_touches.ContainsKey(touch.fingerId) == true)
            {
                m_touches[touch.fingerId].IsDown = true;
                // Per-frame movement accumulates, so a touch's delta is also its total drag since
                // it was first seen.
                m_touches[touch.fingerId].Delta += touch.deltaPosition;
            }
            else
            {
                m_touches.Add(touch.fingerId, new TouchData());
            }
        }
    }

    private void TrimDeadTouches()
    {
        List<int> removeTouches = new List<int>();

        foreach (var touch in m_touches)
        {
            if (!touch.Value.IsDown)
            {
                removeTouches.Add(touch.Key);
            }
        }

        foreach (var touchID in removeTouches)
        {
            m_touches.Remove(touchID);
        }
    }

    private void HandleTouches()
    {
        foreach (TouchData touch in m_touches.Values)
        {
            // Called once per tracked input, so two fingers publish two offsets in one frame.
            if (ControlPublish != null)
            {
                ControlPublish(touch.Delta);
            }
        }
    }
}
