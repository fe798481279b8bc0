/*
 * Provides program-wide constants and stateless static helpers: status codes, key codes, data
 * directory paths, packing of four-character chunk tags into a uint and back, degree and radian
 * conversions, inclusive range and quadrant tests, C-style string comparisons and bit counting.
 * Nothing here keeps state, so the members can be used in any order. The length-limited
 * comparisons walk the characters themselves and treat positions past a string's end as a
 * terminating zero.
 */
using System;
using UnityEngine;
using Void = System.Object;

public static class Base
{
    /// <summary>
    /// Numeric status codes where success is 0.
    /// </summary>
    public const int RET_OK = 0;
    public const int RET_FAIL = 1;
    public const int ERR_START = 2;
    public const int RET_REPEAT = 3;
    // The success code under the names some callers use.
    public const int S_OK = RET_OK;
    public const int IERR_OK = RET_OK;

    /// <summary>
    /// Mouse buttons numbered like the Windows virtual-key codes for the left, right and middle
    /// buttons.
    /// </summary>
    public const int KEY_LBUTTON = 0x01;
    public const int KEY_RBUTTON = 0x02;
    public const int KEY_MBUTTON = 0x04;

    /// <summary>
    /// Keyboard codes in Windows virtual-key numbering. The values 0xC0, 0xBA and 0xBB each have
    /// two names, so converting one of them to text may give either name, and the two names can't
    /// be separate case labels in one switch.
    /// </summary>
    public enum KEY : int
    {
        KEY_ESC = 0x1b,
        KEY_TAB = 0x09,
        KEY_ACENTOREVES_CORCH = 0xba,
        KEY_MAS_CORCH = 0xbb,
        KEY_ADD = 0x6b,
        KEY_SUBTRACT = 0x6d,
        KEY_MULTIPLY = 0x6a,
        KEY_SUPER_O = 0xdc,
        KEY_PAUSE = 0x13,
        KEY_DIVIDE = 0x6f,
        KEY_UP = 0x26,
        KEY_LEFT = 0x25,
        KEY_DOWN = 0x28,
        KEY_RIGHT = 0x27,
        KEY_HOME = 0x24,
        KEY_END = 0x23,
        KEY_ENTER = 0x0d,
        KEY_SPACE = 0x20,
        KEY_PAGEUP = 0x21,
        KEY_PAGEDOWN = 0x22,
        KEY_SHIFT = 0x10,
        KEY_CONTROL = 0x11,
        KEY_ALT = 0x12,    // el MENU (ALT)
        KEY_F1 = 0x70,
        KEY_F2 = 0x71,
        KEY_F3 = 0x72,
        KEY_F4 = 0x73,
        KEY_F5 = 0x74,
        KEY_F6 = 0x75,
        KEY_F7 = 0x76,
        KEY_F8 = 0x77,
        KEY_F9 = 0x78,
        KEY_F10 = 0x79,
        KEY_F11 = 0x7A,
        KEY_F12 = 0x7B,
        KEY_EGNE = 0xC0,
        KEY_TILDE_INGLES = 0xc0,
        KEY_1 = 0x31, KEY_2 = 0x32,
        KEY_3 = 0x33, KEY_4 = 0x34,
        KEY_5 = 0x35, KEY_6 = 0x36,
        KEY_7 = 0x37, KEY_8 = 0x38,
        KEY_9 = 0x39, KEY_0 = 0x30,
        KEY_Q = 0x51, KEY_W = 0x57,
        KEY_E = 0x45, KEY_R = 0x52,
        KEY_T = 0x54, KEY_Y = 0x59,
        KEY_U = 0x55, KEY_I = 0x49,
        KEY_O = 0x4f, KEY_P = 0x50,
        KEY_A = 0x41, KEY_S = 0x53,
        KEY_D = 0x44, KEY_F = 0x46,
        KEY_G = 0x47, KEY_H = 0x48,
        KEY_J = 0x4a, KEY_K = 0x4b,
        KEY_L = 0x4c, KEY_Z = 0x5a,
        KEY_X = 0x58, KEY_C = 0x43,
        KEY_V = 0x56, KEY_B = 0x42,
        KEY_N = 0x4e, KEY_M = 0x4d,
        KEY_CLEAR = 0x0c,
        KEY_SNAPSHOT = 0x2c,
        KEY_SCROLLLOC = 0x91,
        KEY_COMSIMPLE_CIERRINTEG = 0xdb,
        KEY_ABRE_INTEG_Y_EXCL = 0xdd,
        KEY_BACK = 0x08,  // Borrar atrás
        KEY_RARA4 = 0xba,
        KEY_RARA5 = 0xbb,
        KEY_CAPSLOCK = 0x14,
        KEY_RARA7 = 0xde,
        KEY_RARA8 = 0xbf,
        KEY_RARA9 = 0xe2,
        KEY_RARA10 = 0xbc,
        KEY_RARA11 = 0xbe,
        KEY_GUION_SUBR = 0xbd,
        KEY_LWIN = 0x5b,
        KEY_RWIN = 0x5c,
        KEY_PROPERTIES = 0x5d,
        KEY_INSERT = 0x2d,
        KEY_DELETE = 0x2e,
        KEY_NUMLOCK = 0x90,
        KEY_NUMPAD7 = 0x67,
        KEY_NUMPAD8 = 0x68,
        KEY_NUMPAD9 = 0x69,
        KEY_NUMPAD4 = 0x64,
        KEY_NUMPAD5 = 0x65,
        KEY_NUMPAD6 = 0x66,
        KEY_NUMPAD1 = 0x61,
        KEY_NUMPAD2 = 0x62,
        KEY_NUMPAD3 = 0x63,
        KEY_NUMPAD0 = 0x60,
        KEY_DECIMAL = 0x6e
    }

    /// <summary>
    /// Relative backslash paths that end in a separator, so a file name can be appended directly.
    /// </summary>
    public const string DIRDATA = "DATA\\";
    public const string DIRMISIONES = "DATA\\MISIONES\\";
    public const string DIRMACROS = "DATA\\MACROS\\";
    public const string DIRSTR = "DATA\\STR\\";
    public const string DIRINTERFAZ = "DATA\\INTERFAZ\\";
    public const string DIRFONTS = "DATA\\FONTS\\";
    public const string DIRANIMS = "DATA\\ANIMS\\";
    public const string DIRCARAANIMS = "DATA\\CARAANIM\\";
    public const string DIRFILEABI = "DATA\\ANIMS\\ABI\\";
    public const string DIRSONIDOS = "DATA\\SONIDOS\\";
    public const string DIRBRIEFING = "DATA\\BRIEFING\\";
    public const string DIRVIDEO = "DATA\\WOFIP\\";
    public const string DIROUTPUT = "OUTPUT\\";
    public const string DIRANIM2D = "DATA\\ANIMS\\GRL\\";
    public const string DIRINTERLUDIOS = "DATA\\INTERLUDIOS\\";
    public const string DIRROLLING = "OUTPUT\\";
    public const string DIRCAPTURASPANTALLA = "OUTPUT\\CAPTURAS\\";
    public const string DIRINTENDENCIA = "DATA\\INTENDENCIA\\";
    public const string DIRMENUS = "DATA\\MENUS\\";
    public const string DIRCREDITOS = "DATA\\CREDITOS\\";
    public const string DIRPARAMETRICA = "DATA\\PARAMETRICA\\";
    public const string DIRSONIDOSESA = "DATA\\SONIDOS\\ESA\\";
    public const string DIROBJETOSESPECIALES = "DATA\\OBJETOSESPECIALES\\";
    public const string DIRRED = "DATA\\RED\\";
    public const string DIRTUTORIAL = "DATA\\TUTORIAL\\";
    public const string DIRFX = "DATA\\FX\\";

    public const int MAXFICHERO = 260;
    public const float PI = 3.1415927f;
    public const float E = 2.7182817f;

    public static int RET_FAIL_TRAP()
    {
        return (RET_FAIL);
    }

    // Transforma cuatro chars en un uint para identificar los chunks de los ficheros

    public static uint STR2FLI(char a, char b, char c, char d)
    {
        // Packs the first character into the top byte: 'A','B','C','D' gives 0x41424344.
        return (((uint)a << 24) | ((uint)b << 16) | ((uint)c << 8) | (d));
    }

    public static uint Str2Fli(string aString)
    {
        uint ret = 0;

        // Any length other than four returns 0.
        if (aString.Length == 4)
        {
            ret = (((uint)aString[0] << 24) | ((uint)aString[1] << 16) | ((uint)aString[2] << 8) | aString[3]);
        }
        return ret;
    }

    public static string Fli2Str(uint fli)
    {
        // Unpacks top byte first, so Fli2Str(0x41424344) gives back ABCD; a zero byte stays in the
        // result as a '\0' character.
        return "" + (char)(fli >> 24) + (char)(fli >> 16 & 255) + (char)(fli >> 8 & 255) + (char)(fli & 255);
    }

    public static float GradosDeRad(float rad)
    {
        return 180.0f * rad / PI;
    }

    public static float RadDeGrados(float grad)
    {
        return PI * grad / 180.0f;
    }

    public static bool BETWEENi(float a, float min, float max)
    {
        // Inclusive, with the bounds in either order: BETWEENi(5, 10, 0) is true through the
        // second clause.
        return ((a >= min) && (a <= max) || (a >= max) && (a <= min));
    }

    public static bool DENTRO_ENTORNOi(float val, float centro, float epsilon)
    {
        // With centro 10 and epsilon 0.5, values from 9.5 to 10.5 pass, both ends included.
        return (val <= centro + epsilon && val >= centro - epsilon);
    }

    public static float RAD_2_DEG(float a)
    {
        return 180.0f * a / PI;
    }

    public static float DEG_2_RAD(float a)
    {
        return PI * a / 180.0f;
    }

    /// <summary>
    /// The quadrant tests take degrees in -180..180 and share their edges: 0 is in quadrants 1 and
    /// 4, 90 in 1 and 2, and -90 in 3 and 4.
    /// </summary>
    public static bool PERTENECE_AL_CUADRANTE_1(float a)
    {
        return (a >= 0.0 && a <= 90.0);
    }

    public static bool PERTENECE_AL_CUADRANTE_2(float a)
    {
        return (a >= 90.0 && a <= 180.0);
    }

    public static bool PERTENECE_AL_CUADRANTE_3(float a)
    {
        return (a <= -90.0 && a >= -180.0);
    }

    public static bool PERTENECE_AL_CUADRANTE_4(float a)
    {
        return (a <= 0.0 && a >= -90.0);
    }

    // Replace string.Compare

    private static int Compare(string s1, string s2, bool insensitve, int maxLen)
    {
        // Lowercases both strings with invariant rules, then runs the case-sensitive branch.
        if (insensitve)
        {
            return (Compare(s1.ToLowerInvariant(), s2.ToLowerInvariant(), false, maxLen));
        }
        else
        {
            // Non-zero seeds let the loop condition pass on the first iteration.
            char c1 = 'A';
            char c2 = 'A';

            // Stops after maxLen positions or once a '\0' has been compared; strncmp("ab", "abc",
            // 5) meets '\0' against 'c' and returns a negative value.
            for (int i = 0; i < maxLen && c1 != '\0' && c2 != '\0'; i++)
            {
                c1 = (i >= s1.Length) ? '\0' : s1[i];
                c2 = (i >= s2.Length) ? '\0' : s2[i];

                if (c1 != c2)
                {
                    return c1 - c2;
                }
            }

            // Reached when maxLen runs out or both strings end together, with the last pair equal,
            // so the result is 0; maxLen 0 also gives 0 from the seeds.
            return c1 - c2;
        }
    }

    public static int strcmp(string _Str1, string _Str2)
    {
        return string.Compare(_Str1, _Str2, StringComparison.Ordinal);
    }

    public static int stricmp(string _Str1, string _Str2)
    {
        // Case is ignored by ordinal rules, not culture rules.
        return string.Compare(_Str1, _Str2, StringComparison.OrdinalIgnoreCase);
    }

    public static int strncmp(string _Str1, string _Str2, int maxLen)
    {
        return (Compare(_Str1, _Str2, false, maxLen));
    }

    public static int strnicmp(string _Str1, string _Str2, int maxLen)
    {
        return (Compare(_Str1, _Str2, true, maxLen));
    }

    public static bool EqualString(string pUna, string pDos)
    {
        // Exact ordinal equality; two nulls count as equal.
        return 0 == String.Compare(pUna, pDos, StringComparison.Ordinal);
    }

    public static bool EqualStringNoCase(string pUna, string pDos)
    {
        return 0 == String.Compare(pUna, pDos, StringComparison.OrdinalIgnoreCase);
    }

    public static string ChangeCharacter(string aString, int anIndex, char aChar)
    {
        // ChangeCharacter("abcd", 1, 'X') joins "a", 'X' and "cd" into "aXcd"; index 0 has an
        // empty head and the last index an empty tail.
        string end = ((anIndex < aString.Length - 1)
            ? aString.Substring(anIndex + 1)
            : "");

        string beginning = ((anIndex > 0)
            ? aString.Substring(0, anIndex)
            : "");

        return beginning + aChar + end;
    }

    //
    //  Calcular bits activos de un uint32
    //
    public static uint CalcularBitsActivos(uint dw)
    {
        uint iCount = 0;
        // The mask shifts left until it overflows to zero after 32 steps, testing each bit once;
        // 0b1011 gives 3.
        for (uint iMask = 1; iMask != 0; iMask <<= 1)
        {
            if ((dw & iMask) != 0)
            {
                iCount++;
            }
        }
        return (iCount);
    }
}
