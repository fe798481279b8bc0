/*
 * Every logging entry point has an empty body, so callers can log freely and nothing is written.
 * The only state that changes is s_indent, which IncIndent raises and DecIndent lowers, and no
 * code here reads it. The stream field is never assigned here.
 */
using System.IO;

using UnityEngine;

/// <summary>
/// Recupero un log de texto plantilla de un juego 'hermano'
/// </summary>
static class Logging
{

    public static StreamWriter stream = null;

    public static void Function(GameObject anObject, string aString)
    {
    }

    public static void Log(string aString)
    {
    }

    public static void LoadSaveLog(string aString)
    {
    }

    public static void Hud(string aString)
    {
    }

    public static void PackFile(string aString)
    {
    }

    public static void Output(string aString)
    {
    }

    public static void Testing(string aString)
    {
    }

    public static void AnimLoop(string anAbiName,
                                string anAnimName,
                                bool aLoopSetting)
    {
    }

    private static int s_indent = 0;
    public static void IncIndent()
    {
        s_indent++;
    }
    public static void DecIndent()
    {
        // The counter is clamped at zero, so extra DecIndent calls cannot make the indent
        // negative.
        if (s_indent > 0)
        {
            s_indent--;
        }
    }

    public static void AbiFile(string anAbiFile)
    {
    }

    public static void AbiGeometry(string anAbiFile, string anAbiGeometry)
    {
    }

    public static void GrlFile(string aGrlFile)
    {
    }

    public static void IntParameter(string aName, int aValue)
    {
    }
    public static void FloatParameter(string aName, float aValue)
    {
    }
    public static void StringParameter(string aName, string aValue)
    {
    }
    public static void BoolParameter(string aName, bool aValue)
    {
    }
}
