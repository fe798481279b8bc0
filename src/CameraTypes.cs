using System.Collections.Concurrent;
using UnityEngine;

/// <summary>
/// Colorspace shifts and max value for both source and destination buffers when
/// blitting or drawing pixels from a source surface to a destination surface.
/// </summary>
public class GE_TColorSpaceInfo
{
    /// <summary>
    /// Shift amounts and masks used to turn one surface's color layout into another's.
    /// </summary>
    public int shrR;
    public int shrG;
    public int shrB;
    public int shlR;
    public int shlG;
    public int shlB;
    public uint maskR;
    public uint maskG;
    public uint maskB;
}

/// <summary>
/// Surface and Buffer access information.
/// </summary>
public class GE_TSurfaceAccessInfo
{
    public object[] pBuffer;  //< The pixel buffer.
    public uint uPitch;     //< Pitch of the buffer in bytes
    public uint uBytesPerPixel;   //< Bytes per pixel
    public uint uSizeX;	//< width
    public uint uSizeY;	//< height
    public GE_TColorSpaceInfo ColorSpaceInfo;   //< Colorspace information

    public GE_TSurfaceAccessInfo()
    {
        ColorSpaceInfo = new GE_TColorSpaceInfo();
    }
}

/// <summary>
/// Screen size, bit depth and fullscreen flag. Bit depth defaults to 16 and windowed mode.
/// </summary>
public class GE_TVideoMode
{
    public uint uSizeX;
    public uint uSizeY;
    public uint uBpp;
    public bool bFullScreen;

    public GE_TVideoMode()
    {

    }

    public GE_TVideoMode(uint _uSizeX, uint _uSizeY, uint _uBpp = 16, bool _bFullScreen = false)
    {
        Set(_uSizeX, _uSizeY, _uBpp, _bFullScreen);
    }

    public void Set(uint _uSizeX, uint _uSizeY, uint _uBpp = 16, bool _bFullScreen = false)
    {
        uSizeX = _uSizeX;
        uSizeY = _uSizeY;
        uBpp = _uBpp;
        bFullScreen = _bFullScreen;
    }

    /// <summary>
    /// Copies the fields from another mode, so the two objects stay independent.
    /// </summary>
    public void Set(GE_TVideoMode mode)
    {
        Set(mode.uSizeX, mode.uSizeY, mode.uBpp, mode.bFullScreen);
    }
}
