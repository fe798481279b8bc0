/*
 * Wraps video playback that is handed off to GameToUnity. Init starts the named file,
 * IsFinPelicula reports the end once nothing is playing, and Stop halts it. InitMsbVideo reads a
 * file name, an optional position and an optional size from a script node. InitVideo prefixes the
 * data folder, picks flags and builds the object.
 */
using System;
using System.Globalization;

public class CPeliculaVideo
{
    public enum TFlags
    {
        LOOP = (1 << 0),
        VENTANA_COMPLETA = (1 << 1),
        VOLCAR_EN_PRIMARY_SURFACE = (1 << 2),
        VOLCAR_EN_BACKBUFFER = (1 << 3),
        NO_RESIZEAR = (1 << 4),

        /// <summary>
        /// Combines primary-surface output (4) and full window (2) into 6, which is also the
        /// default flag value.
        /// </summary>
        VOLCAR_EN_PRIMARY_SURFACE_Y_VENTANA_COMPLETA = VOLCAR_EN_PRIMARY_SURFACE | VENTANA_COMPLETA,
        FLAGS_POR_DEFECTO = VOLCAR_EN_PRIMARY_SURFACE_Y_VENTANA_COMPLETA
    };

    public enum STATE
    {
        COINITIALIZE = 0,
        COCREATEINSTANCE,
        INITIALIZE,
        ADDMEDIASTREAM,
        OPENFILE,
        GETMEDIASTREAM,
        QUERYINTERFACE,
        CREATESAMPLE,
        GETSURFACE,
        SETSTATE,
        UPDATE,
        BLT,
        GETSURFACEDESC,
        GETFORMAT,
        CREATESURFACE,
        GETDC,
        HDCSTRETCHBLT,
        ISLOST,
        RESTORE,
        GETTIME,
        SEEK,
        _CANT_FUNCIONES_USADAS_SISTEMA_
    };

    /// <summary>
    /// Only the file name is used; the rectangle and flags do not affect playback, and the result
    /// is always 0.
    /// </summary>
    public int Init(String pszFileName, TRect pDestRect, UInt32 uFlags = (UInt32)TFlags.FLAGS_POR_DEFECTO)
    {
        GameToUnity.PlayVideo(pszFileName);
        return 0;
    }

    public void End()
    {
    }

    public bool IsOk() => true;

    /// <summary>
    /// True whenever GameToUnity reports no video playing, which includes before Init and after
    /// Stop.
    /// </summary>
    public bool IsFinPelicula() => !GameToUnity.IsPlayingVideo();

    public void SetRectDestino(TRect pRect)
    {

    }

    public void Stop()
    {
        GameToUnity.StopVideo();
    }

    private void BorraVars()
    {
    }

    /// <summary>
    /// Returns 0 on success and 1 on the first failed check, and the checks after a failure are
    /// skipped.
    /// </summary>
    public static int InitMsbVideo(CMsb pmsbLinea, ref string ppszFile, ref int px, ref int py, ref int ptx, ref int pty, ref bool pbResizear)
    {
        int iError = 0;

        string pszFile = null;
        int x = 0;
        int y = 0;
        int tx = 0;
        int ty = 0;
        bool bResizear = false;

        // string
        if (iError == 0)
        {
            // FILE is required: if it is missing or empty the result is 1, and the file output is
            // null.
            string p = pmsbLinea.FindKeyedStr("FILE", "");
            if (string.IsNullOrEmpty(p))
                iError = 1;
            else
                pszFile = p;
        }

        // X, Y
        if (iError == 0)
        {
            // POS is optional and leaves 0,0 when absent, but if present it must have exactly two
            // indexed entries; one or three make the result 1.
            CMsb pPosMsb = pmsbLinea.FindKey("POS");
            if (pPosMsb != null)
            {
                if (pPosMsb.GetNumIndexed() != 2)
                    iError = 1;

                if (iError == 0)
                {
                    x = pPosMsb.GetByIndex(0).GetInt();
                    y = pPosMsb.GetByIndex(1).GetInt();
                }
            }
        }

        // TX, TY
        if (iError == 0)
        {
            // TAM follows the same rule, and only a valid TAM turns resizing on; with no TAM, tx
            // and ty stay 0 and bResizear stays false.
            CMsb pTamMsb = pmsbLinea.FindKey("TAM");
            if (pTamMsb != null)
            {
                if (pTamMsb.GetNumIndexed() != 2)
                    iError = 1;

                if (iError == 0)
                {
                    bResizear = true;
                    tx = pTamMsb.GetByIndex(0).GetInt();
                    ty = pTamMsb.GetByIndex(1).GetInt();
                }
            }
        }

        // Outputs are written even on error, so a bad TAM still gives the file and position
        // already read, with size 0,0.
        ppszFile = pszFile;
        px = x;
        py = y;
        ptx = tx;
        pty = ty;
        pbResizear = bResizear;

        return iError;
    }

    public static CPeliculaVideo InitVideo(string pszFile, int x, int y, int tx, int ty, bool bResizear = false)
    {
        // Path
        string p = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "DATA\\WOFIP\\", pszFile);

        // Flags
        UInt32 flags = (UInt32)TFlags.VOLCAR_EN_BACKBUFFER;
        // Flags start at back-buffer output (8) and gain NO_RESIZEAR (16) unless resizing was
        // asked for, giving 24 or 8.
        if (!bResizear)
            flags |= (UInt32)TFlags.NO_RESIZEAR;

        // Rect
        TRect rect = new TRect();
        GlobalMembers.SetRect(ref rect, x, y, tx, ty);

        // Crear pelicula
        CPeliculaVideo pVideo = new CPeliculaVideo();

        // A result of 1 from Init makes the helper return null instead of the object.
        if (pVideo.Init(p, rect, flags) == 1)
            pVideo = null;

        return pVideo;
    }
};
