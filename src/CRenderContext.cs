/*
 * Render context fixed to the game resolution. Its rectangle, width and height come from Globals,
 * colors come from its own surface, and clipping against the full screen goes to GlobalMembers.
 * None of the Init overloads stores the surface, rectangle or context it is given.
 */
using System;

public class CRenderContext
{
    public const int DEBUG_CHAR_WIDTH = 8;
    public const int DEBUG_CHAR_HEIGHT = 16;

    /// <summary>
    /// Transfer modes 1 to 8 fill the low four bits that DRAW_TRANS_MASK (15) picks out. Palette
    /// lighting, flip and tile flags sit above them: DRAW_TRANS_ADD | DRAW_FLIP_X is 261, and 261
    /// &amp; 15 gives back 5.
    /// </summary>
    public const int DRAW_TRANS_SOLID = 1;
    public const int DRAW_TRANS_SUB = 2;
    public const int DRAW_TRANS_BLEND50 = 3;
    public const int DRAW_TRANS_DET_BLEND50 = 4;
    public const int DRAW_TRANS_ADD = 5;
    public const int DRAW_TRANS_ALFA = 6;
    public const int DRAW_TRANS_ALFA_INTER = 7;
    public const int DRAW_TRANS_ALFA_MAP = 8;
    public const int DRAW_TRANS_MASK = 15;
    public const int DRAW_PAL_ILUMINACION = 16;
    public const int DRAW_FLIP_X = 256;
    public const int DRAW_FLIP_Y = 512;
    public const int DRAW_TILE_X = 1024;
    public const int DRAW_TILE_Y = 2048;

    /// <summary>
    /// Outcodes are separate bits, so a point beyond the left and top edges would carry 1 | 4 = 5.
    /// </summary>
    public const int OUTCODE_LEFT = 1;
    public const int OUTCODE_RIGHT = 2;
    public const int OUTCODE_UP = 4;
    public const int OUTCODE_DOWN = 8;

    /// <summary>
    /// Colors come from this internal surface, not from the one passed to Init.
    /// </summary>
    private CRenderSurface m_surface = new CRenderSurface();
    public int Init(CRenderSurface pSurface) { return 0; }
    public int Init(CRenderSurface pSurface, TRect clipRect) { return 0; }
    public int Init(CRenderContext pContext, TRect clipRect) { return 0; }
    public void End() { }

    public bool IsOk() => true;

    /// <summary>
    /// Both GetRect forms build a new screen-sized rectangle on each call.
    /// </summary>
    public void GetRect(ref TRect r) { r = new TRect(0, 0, Globals.GAME_RESOLUTION_X, Globals.GAME_RESOLUTION_Y); }
    public TRect GetRect() => new TRect(0, 0, Globals.GAME_RESOLUTION_X, Globals.GAME_RESOLUTION_Y);

    public int GetWidth() => Globals.GAME_RESOLUTION_X;
    public int GetHeight() => Globals.GAME_RESOLUTION_Y;
    public CRenderSurface GetSurface() => m_surface;

    public uint MakeColor(byte r, byte g, byte b) => m_surface.MakeColor(r, g, b);
    public uint MakeColor(TColor color) => m_surface.MakeColor(color.r, color.g, color.b);

    /// <summary>
    /// Clips Rect against a full-screen rectangle built on each call, writing the result to RectD
    /// and the skipped amount to vecSkip.
    /// </summary>
    public bool IntersectClippingRect(ref TRect RectD, ref TVectorI2 vecSkip, TRect Rect) { return GlobalMembers.IntersectClippingRect(ref RectD, ref vecSkip, Rect, new TRect(0, 0, Globals.GAME_RESOLUTION_X, Globals.GAME_RESOLUTION_Y)); }

    /// <summary>
    /// Gives outcode 0 for any point and never reports a clipped line.
    /// </summary>
    public uint GetOutcodes(Int32 x, Int32 y) => 0;
    public bool ClipLine(ref Int32 x0, ref Int32 y0, ref Int32 x1, ref Int32 y1) => false;
};
