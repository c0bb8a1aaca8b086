using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Given a set of buttons, sets commands to invoke on keyboard inpiut.
/// </summary>
public class PlayerInput : MonoBehaviour
{
    /// <summary>
    /// All available commands. Note: Remember to avoid 'value changed but unused' compiler warnings. Write a summary of why
    /// the command needs to exist here if you are unsure!
    /// </summary>
    public enum Command
    {
        // [DESIGN] Base movement - though as it is contextual, it is handled by a different system
        Boost,

        // [DESIGN] UI
        FrontendSelect,

        // [DESIGN] Developer commands
        DebugToggleLog,
        DebugShowLog,
        DebugHideLog,
        DebugScreenshot,
        DebugMenuOpen,
        DebugMenuClose,
        DebugMenuBack,
        DebugMenuSelect,
        DebugMenuUp,
        DebugMenuDown,

        BoostOff,

        // [CODE] Max
        Max
    };

    /// <summary>
    /// Mapping for each of the keys we want to map
    /// </summary>
    [Serializable]
    class Mapping
    {
        /// <summary>
        /// The different modes whereby we can handle our button
        /// </summary>
        public enum ButtonMode
        {
            // [DESIGN] Callback only called once, when button first pressed down
            Down,
            
            // [DESIGN] Callback only called once, when button is released
            Up,

            // [DESIGN] Callback will be called every frame while button is held
            Hold,

            // [DESIGN] Called once when axis reached maximum
            Axis,

            // [DESIGN] Called once when axis reaches 0
            AxisUp
        }

        [SerializeField]
        [Tooltip("The button to check")]
        private KeyCode m_keycode;

        [SerializeField]
        [Tooltip("How the mapping is to be treated")]
        private ButtonMode m_mode = ButtonMode.Down;

        [SerializeField]
        [Tooltip("Give a name for the Inspector list (should be the same than the command)")]
        private string m_name = Command.Max.ToString();

        [SerializeField]
        [Tooltip ("The command to call when the button is pressed")]
        private Command m_command = Command.Max;
        public Command Command { get { return m_command; } }

        [SerializeField]
        [Tooltip("The axis to use for this button. Negative and positive are same axes, triggering at each extreme")]
        private string m_axis = string.Empty;
        public KeyCode KeyCode { get { return m_keycode; } }
        public ButtonMode Mode { get { return m_mode; } }
        public string Axis
        {
            get {return m_axis;}
            set {m_axis = value;}
        }
       public bool CheckNegative { get; set; }
    }  

    /// <summary>
    /// The buttons that we want to use
    /// </summary>
    [SerializeField]
    [Tooltip("The button mappings to be used in game")]
    private Mapping[] m_buttonMapping = null;

    /// <summary>
    /// Axis mappings currently held past their threshold
    /// </summary>
    private List<Mapping> m_axisDown = new List<Mapping>();

    /// <summary>
    /// Registers a command
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="action"></param>
    public static void RegisterCommand(PlayerInput.Command cmd, Action action)
    {
        // Both branches give the same result; the first handler simply sets the slot.
        if (s_commands[(int)cmd] == null)
        {
            s_commands[(int)cmd] = action;
        }
        else
        {
            s_commands[(int)cmd] += action;
        }
    }
    /// <summary>
    /// Clears the registered command
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="action"></param>
    public static void UnregisterCommand(PlayerInput.Command cmd, Action action)
    {
        // Removing a handler that was never added leaves the slot unchanged.
        s_commands[(int)cmd] -= action;
    }

    /// <summary>
    /// Each command is only registered once 
    /// </summary>
    static Action[] s_commands = new Action[(int)Command.Max];

    private void Start()
    {
        //Sets the axis mapping negativity
        for (int i = 0; i < m_buttonMapping.Length; ++i)
        {
            Mapping m = m_buttonMapping[i];
            string axis = m.Axis;
            // A leading "-" marks the negative end of an axis. Every "-" is removed from the name,
            // and the mapping then fires at the negative extreme. This must run before Update
            // reads Axis.
            if (axis.StartsWith("-"))
            {
                m.Axis = axis.Replace("-", string.Empty);
                m.CheckNegative = true;
            }
        }
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        
            // Loop through each button
            foreach (var mapping in m_buttonMapping)
            {
                // Check if key is down
                switch (mapping.Mode)
                {
                    case Mapping.ButtonMode.Down:
                        // Call command
                        if (Input.GetKeyDown(mapping.KeyCode))
                        {
                            Call(mapping.Command);
                        }
                        break;

                    case Mapping.ButtonMode.Hold:
                        if (Input.GetKey(mapping.KeyCode))
                        {
                            Call(mapping.Command);
                        }
                        break;

                    case Mapping.ButtonMode.Up:
                        if (Input.GetKeyUp(mapping.KeyCode))
                        {
                            Call(mapping.Command);
                        }
                        break;

                    case Mapping.ButtonMode.Axis:
                    case Mapping.ButtonMode.AxisUp:
                        {
                            string axisName = mapping.Axis;
                            float axisValue = Input.GetAxis(axisName);
                            bool axisPastThreshold = false;
                            // Passes only when the sign matches the chosen end and the magnitude
                            // is above 0.9. For example, -0.95 passes for a negative mapping and
                            // fails for a positive one.
                            if (mapping.CheckNegative == axisValue < 0 && Mathf.Abs(axisValue) > 0.9f)
                            {
                                axisPastThreshold = true;
                                // Membership in m_axisDown makes Axis fire once per push past the
                                // threshold, not on every frame.
                                if (!m_axisDown.Contains(mapping))
                                {
                                    m_axisDown.Add(mapping);
                                    if (mapping.Mode == Mapping.ButtonMode.Axis)
                                    {
                                        Call(mapping.Command);
                                    }
                                }
                            }

                            //Axis under threshold
                            if (!axisPastThreshold && m_axisDown.Contains(mapping))
                            {
                                m_axisDown.Remove(mapping);
                                if (mapping.Mode == Mapping.ButtonMode.AxisUp)
                                {
                                    Call(mapping.Command);
                                }
                            }

                            break;
                        }
                }
            }
        }

    /// <summary>
    /// Calls a given command if it is registered
    /// </summary>
    /// <param name="cmd"></param>
    void Call(PlayerInput.Command cmd)
    {
        if (s_commands[(int)cmd] != null)
        {
            // Runs every handler registered for the command, in the order they were added.
            s_commands[(int)cmd]();
        }
    }
}
