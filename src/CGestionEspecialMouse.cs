/*
 * Turns the Unity mouse position into per-loop movement deltas and, optionally, into a simulated
 * cursor that moves by those deltas inside a rectangle. InicioVueltaPrograma must run at the start
 * of each program loop; it captures the delta into m_DatosMouseVueltaAct, which every reader
 * shares, and SetDatosDesdeRolling can overwrite that delta afterwards. ActivarLecturasMouse
 * enables reads and cancels simulation, so SetSimularRatonNormal has to come after it when both
 * are wanted.
 */
using UnityEngine;
using Unity.Mathematics;

public class CGestionEspecialMouse
{
    /// <summary>
    /// Holds the Unity position from the last enabled loop. It starts at zero, so the first enabled
    /// read yields the whole current position as its delta.
    /// </summary>
    Vector3 m_lastMousePos;

    public class TDatosMouse
    {
        public int iX;
        public int iY;
        public int iZ;

        public void Reset() { iX = iY = iZ = 0; }
    }

    bool m_bOk;

    TDatosMouse m_DatosMouseVueltaAct = new TDatosMouse();

    bool m_bSimularRatonNormal;
    int m_iXSimulaRatonNormal, m_iYSimulaRatonNormal;
    int m_iXAnterior, m_iYAnterior;
    int m_iXClick, m_iYClick;
    TRect m_RectLimitesSimulaRatonNormal;
    bool m_bActivadasLecturasMouse;

    public CGestionEspecialMouse() => m_bOk = false;

    public int Init(uint hInstance, uint hwnd)
    {
        int iHr = 0;

        BorraVars();

        return iHr;
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk() => m_bOk;

    public void InicioVueltaPrograma()
    {
        if (m_bActivadasLecturasMouse)
        {
            // The stored position only advances while reads are enabled, so after re-enabling, the
            // first delta also covers any movement made while disabled.
            Vector3 deltaMousePos = Input.mousePosition - m_lastMousePos;
            m_lastMousePos = Input.mousePosition;

            // The casts truncate toward zero: a delta of 2.9 gives 2, and the fraction is dropped.
            m_DatosMouseVueltaAct.iX = (int)deltaMousePos.x;
            m_DatosMouseVueltaAct.iY = (int)deltaMousePos.y;
            m_DatosMouseVueltaAct.iZ = (int)deltaMousePos.z;
        }
        else
        {
            m_DatosMouseVueltaAct.iX = 0;
            m_DatosMouseVueltaAct.iY = 0;
            m_DatosMouseVueltaAct.iZ = 0;
        }
    }

    /// <summary>
    /// xRet and yRet are only stored, to be returned later by LeerCoordenadasRet.
    /// </summary>
    public void ActivarLecturasMouse(int xRet, int yRet)
    {
        m_bActivadasLecturasMouse = true;
        m_bSimularRatonNormal = false;
        m_iXAnterior = xRet;
        m_iYAnterior = yRet;
    }

    public void DesactivarLecturasMouse() => m_bActivadasLecturasMouse = false;

    public void SetSimularRatonNormal(TRect rect)
    {
        m_bSimularRatonNormal = true;
        m_RectLimitesSimulaRatonNormal.CopyFrom(rect);
        // Starts the simulated cursor at the rectangle's centre using integer halving: x=0, w=640
        // gives 320, and x=10, w=5 gives 12.
        m_iXSimulaRatonNormal = rect.x + rect.w / 2;
        m_iYSimulaRatonNormal = rect.y + rect.h / 2;
    }

    /// <summary>
    /// Copies the values into the caller's object, unlike GetDatos, which hands out the live
    /// instance that the next loop overwrites.
    /// </summary>
    public void LeerDatosMouse(TDatosMouse pDatosMouse)
    {
        pDatosMouse.iX = m_DatosMouseVueltaAct.iX;
        pDatosMouse.iY = m_DatosMouseVueltaAct.iY;
        pDatosMouse.iZ = m_DatosMouseVueltaAct.iZ;
    }


    /// <summary>
    /// Adds the current loop's movement delta, then clamps to [x, x+w-1] and [y, y+h-1].
    /// Example: x=0, w=640, sum 700 becomes 639.
    /// </summary>
    public void LeerDatosMouseSimulaRatonNormal(ref int px, ref int py)
    {
        // Actualizo la posición.
        m_iXSimulaRatonNormal += m_DatosMouseVueltaAct.iX;
        if (m_iXSimulaRatonNormal < m_RectLimitesSimulaRatonNormal.x)
            m_iXSimulaRatonNormal = m_RectLimitesSimulaRatonNormal.x;
        if (m_iXSimulaRatonNormal >= m_RectLimitesSimulaRatonNormal.x + m_RectLimitesSimulaRatonNormal.w)
            m_iXSimulaRatonNormal = m_RectLimitesSimulaRatonNormal.x + m_RectLimitesSimulaRatonNormal.w - 1;

        // Each call adds this loop's delta again, so calling twice in one loop moves the cursor
        // twice. LeerUltCoordenadasSimulaRatonNormal rereads the position without moving it.
        m_iYSimulaRatonNormal += m_DatosMouseVueltaAct.iY;
        if (m_iYSimulaRatonNormal < m_RectLimitesSimulaRatonNormal.y)
            m_iYSimulaRatonNormal = m_RectLimitesSimulaRatonNormal.y;
        if (m_iYSimulaRatonNormal >= m_RectLimitesSimulaRatonNormal.y + m_RectLimitesSimulaRatonNormal.h)
            m_iYSimulaRatonNormal = m_RectLimitesSimulaRatonNormal.y + m_RectLimitesSimulaRatonNormal.h - 1;

        // Y lo devolvemos.
        px = m_iXSimulaRatonNormal;
        py = m_iYSimulaRatonNormal;
    }

    public void LeerUltCoordenadasSimulaRatonNormal(ref int px, ref int py)
    {
        px = m_iXSimulaRatonNormal;
        py = m_iYSimulaRatonNormal;
    }

    public void LeerCoordenadasRet(ref int px, ref int py)
    {
        px = m_iXAnterior;
        py = m_iYAnterior;
    }

    public bool ActivadasLecturasMouse() => m_bActivadasLecturasMouse;

    public bool HayQueSimularRatonNormal() => m_bSimularRatonNormal;

    public void SetPosClickCuandoNoSimulaRatonNormal(int x, int y)
    {
        m_iXClick = x;
        m_iYClick = y;
    }

    public void GetPosClickCuandoNoSimulaRatonNormal(ref int px, ref int py)
    {
        px = m_iXClick;
        py = m_iYClick;
    }

    /// <summary>
    /// Replaces the delta captured for this loop; the next InicioVueltaPrograma discards it.
    /// </summary>
    public void SetDatosDesdeRolling(int x, int y, int z)
    {
        m_DatosMouseVueltaAct.iX = x;
        m_DatosMouseVueltaAct.iY = y;
        m_DatosMouseVueltaAct.iZ = z;
    }

    public TDatosMouse GetDatos() => m_DatosMouseVueltaAct;

    //private:
    void LiberaVars() { }

    /// <summary>
    /// Leaves the delta, the click position, the bounds and the last Unity position as they were.
    /// </summary>
    void BorraVars()
    {
        m_bActivadasLecturasMouse = false;
        m_bSimularRatonNormal = false;
        m_iXSimulaRatonNormal = 0;
        m_iYSimulaRatonNormal = 0;
        m_iXAnterior = 0;
        m_iYAnterior = 0;
    }
}
