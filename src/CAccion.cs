/*
 * Base for actions bound to one creature (CBicho). Init resets state and marks the action ready,
 * and Attach and Detach bind and release the creature. sav_registro writes the registered type
 * name before the state, so reading can rebuild the right subclass first.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class CAccion
{
    protected CBicho m_pBicho;
    private bool m_bOk;

    public CAccion()
    {
        m_bOk = false;
    }

    // cBase
    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// End runs first so a re-Init releases earlier state, then the bound creature is cleared; err
    /// stays 0 here, so the flag is set and 0 is returned.
    /// </summary>
    public virtual int Init(CMsb pMsb)
    {
        int err = 0;
        End();
        BorraVars();
        if (err == 0)
        {
            m_bOk = true;
        }
        else
            LiberaVars();
        if (!IsOk())
            return 1;
        return 0;
    }

    public virtual void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public virtual void PostInit() { }

    public virtual void Run() { }

    /// <summary>
    /// A second binding is refused with 1, and the current creature stays until Detach clears it.
    /// </summary>
    public virtual int Attach(CBicho pBicho)
    {
        int err = 0;
        if (m_pBicho != null)
            err = 1;
        else
            m_pBicho = pBicho;
        return err;
    }

    public virtual void Detach()
    {
        m_pBicho = null;
    }

    public virtual int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
            m_pBicho = _pRW.savPtr(m_pBicho);
        return 0;
    }

    // private

    private void BorraVars()
    {
        m_pBicho = null;
    }
    private void LiberaVars()
    {
    }

    public static string RegistroName(CAccion pObj)
    {
        return RegistroAccion.GetTipoAccion(pObj);
    }

    public static CAccion RegistroCreate(string pszNombre)
    {
        return RegistroAccion.CreaAccion(pszNombre);
    }
    /// <summary>
    /// Writes the registered name, or an empty one for null. On reading, an empty name yields null
    /// and any other name creates a fresh instance whose own Serialise then reads its state, so
    /// name and body must stay in this order.
    /// </summary>
    public static CAccion sav_registro(ISavRW _pRW, CAccion aThis)
    {
        string pszNombre = _pRW.savStandardSerialise(aThis != null ? CAccion.RegistroName(aThis) : "");
        if (_pRW.IsReading())
        {
            aThis = pszNombre.Length > 0 ? CAccion.RegistroCreate(pszNombre) : null;
        }
        if (aThis != null)
        {
            aThis.Serialise(_pRW);
        }
        return aThis;
    }
}
