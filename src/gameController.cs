/*
 * Reads game controller state from the native TestPlugin library and parses it into managed
 * objects. getControllers asks the plugin for a native buffer, copies its bytes, and reads them as
 * ASCII text made of tags such as <LABEL=value>. The values are written into the singleton's 16
 * preallocated controller slots, and the native data is released at the end. Because slots are
 * reused from call to call, a field absent from a later read keeps its older value.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

/// <summary>
/// Holds one controller's parsed state; name is stored uppercased, and buttons holds the integer
/// value cut down to 16 bits.
/// </summary>
public class myController
{
    public string name;
    public Vector2 leftStick;
    public Vector2 rightStick;
    public UInt16 buttons;
}
public class myGameController
{
    private static string[] Controllers = { "", "", "", "", "", "", "", "", "", "", "" };

    [DllImport("TestPlugin")]
    static extern void _GetControllers(out IntPtr buff);

    [DllImport("TestPlugin")]
    static extern void _DetectControllers();

    [DllImport("TestPlugin")]
    static extern IntPtr _GetNSMutableData(IntPtr handle, out int size);

    [DllImport("TestPlugin")]
    static extern IntPtr _ReleaseNSMutableData(IntPtr handle);

    private static myGameController _instance;
    public int num_controllers;
    public myController[] fixed_controllers;


    static byte[] controllers_data;

    /// <summary>
    /// Creates the singleton lazily, once, with 16 controller objects that every later
    /// getControllers call fills in place.
    /// </summary>
    public static myGameController Instance()
    {
        if (_instance == null)
        {
            _instance = new myGameController();

            _instance.fixed_controllers = new myController[16];
            for (int i = 0; i < 16; i++)
                _instance.fixed_controllers[i] = new myController();
        }

        return _instance;
    }

    public static void detectControllers()
    {
        _DetectControllers();
    }

    public void getControllers()
    {
        // Only the count is reset; the slots themselves are never cleared.
        num_controllers = 0;

        IntPtr mynative = new System.IntPtr(0);
        _GetControllers(out mynative);

        int size;
        // The plugin returns a pointer to the native bytes and their length, and Marshal.Copy
        // copies exactly that many bytes into managed memory.
        IntPtr handle = _GetNSMutableData(mynative, out size);
        byte[] controllers_data = new byte[size];
        Marshal.Copy(handle, controllers_data, 0, size);

        if (controllers_data != null && controllers_data.Length > 0)
        {
            char[] controllers_data_str = Encoding.ASCII.GetString(controllers_data).ToCharArray();

            string label = "";
            string value = "";
            myController cur_controller = null;

            bool parse_label = false;
            bool parse_value = false;

            int buttons = 0;
            float float_value = 0.0f;

            // A '<' starts a label, '=' switches to collecting the value, and '>' commits the
            // pair; characters outside a tag are dropped. For example,
            // "<CONTROLLER><NAME=Pad><LAXIS_X=0.5>" selects slot 0, names it "PAD" and sets
            // leftStick.x to 0.5.
            for (int i = 0; i < controllers_data_str.Length; i++)
            {
                char ch = controllers_data_str[i];

                if (controllers_data_str[i] == '=')
                {
                    parse_value = true;
                    value = "";
                }
                else
                if (controllers_data_str[i] == '<')
                {
                    parse_label = true;
                    label = "";
                    parse_value = false;
                }
                else
                if (controllers_data_str[i] == '>')
                {
                    // Convert To Number
                    parse_label = false;
                    parse_value = false;
                    // Both parses run on every value, and a failed TryParse leaves 0. The float
                    // parse uses the invariant culture, so "0.5" reads the same in any locale,
                    // while "0.5" gives 0 for buttons.
                    float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float_value);
                    Int32.TryParse(value, out buttons);
                    // Uppercasing makes label matching case-insensitive, and it also uppercases
                    // stored names.
                    label = label.ToUpper();
                    value = value.ToUpper();

                    if (label.CompareTo("CONTROLLER") == 0)
                    {
                        // Each CONTROLLER tag moves on to the next slot; a seventeenth such tag
                        // indexes past the array and throws IndexOutOfRangeException.
                        cur_controller = fixed_controllers[num_controllers++];
                    }
                    else
                    if (label.CompareTo("NAME") == 0)
                    {
                        // Fields that come before any CONTROLLER tag are ignored, and so are
                        // labels that match nothing.
                        if (cur_controller != null)
                        {
                            if (cur_controller.name != null && cur_controller.name.Length > 0)
                            {
                                cur_controller.name.CompareTo(value);
                            }

                            cur_controller.name = value;
                        }
                    }
                    else
                    if (label.CompareTo("BUTTONS") == 0)
                    {
                        // The cast keeps only the low 16 bits, so 65537 becomes 1.
                        if (cur_controller != null)
                            cur_controller.buttons = (UInt16)buttons;
                    }
                    else
                    if (label.CompareTo("LAXIS_X") == 0)
                    {
                        if (cur_controller != null)
                            cur_controller.leftStick.x = float_value;
                    }
                    else
                    if (label.CompareTo("LAXIS_Y") == 0)
                    {
                        if (cur_controller != null)
                            cur_controller.leftStick.y = float_value;
                    }
                    else
                    if (label.CompareTo("RAXIS_X") == 0)
                    {
                        if (cur_controller != null)
                            cur_controller.rightStick.x = float_value;
                    }
                    else
                    if (label.CompareTo("RAXIS_Y") == 0)
                    {
                        if (cur_controller != null)
                            cur_controller.rightStick.y = (float_value);
                    }
                }
                else
                {
                    // Once '=' is seen, further characters go only to the value and stop adding to
                    // the label.
                    if (parse_label && !parse_value)
                    {
                        // Add to label
                        label += ch.ToString();
                    }

                    if (parse_value)
                    {
                        // Add to Value
                        value += ch.ToString();
                    }
                }
            }
        }

        // Release
        handle = _ReleaseNSMutableData(mynative);
    }

    
}
