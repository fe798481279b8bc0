/*
 * Base for effects that carry an initialised flag and an ID drawn from the world counter at
 * construction. Subclasses override Init, Run, HaTerminado, End and Serialise. Serialise streams
 * m_bOk first and streams the ID only when the flag is set. The static helpers map instances to
 * registered names and back through RegistroChumis.
 */
using Newtonsoft.Json;

public class CChuminada : ISavRWSerialise
{
    public CChuminada()
    {
        m_bOk = false;
        // Every construction draws a new ID, including objects about to be loaded, whose ID
        // Serialise then overwrites.
        m_iID = Globals.g_pMundo.GetNextChumiID();
    }

    protected bool m_bOk;
    protected int m_iID;

    // Init
    // la implementación de este virtual DEBE contemplar la posibilidad
    // de ser llamada varias veces para recargar los datos y comenzar de nuevo.
    public virtual int Init(CMsb _pMSB)
    {
        m_bOk = true;
        return 0;
    }

    public virtual int Init()
    {
        m_bOk = true;
        return 0;
    }

    public virtual void End()
    {
        m_bOk = false;
    }

    public bool IsOk()
    {
        return m_bOk;
    }
    public int GetID()
    {
        return m_iID;
    }

    public virtual void Run()
    {
    }

    public virtual void Draw(CRenderContext _pRC)
    {
    }

    public virtual bool HaTerminado()
    {
        return false;
    }

    /// <summary>
    /// These are non-virtual and empty, and subclasses declare their own that hide them, so the
    /// BorraVars call in the base Serialise does nothing.
    /// </summary>
    public void BorraVars()
    {
    }

    public void LiberaVars()
    {
    }

    public static string RegistroName(CChuminada pObj)
    {
        return RegistroChumis.GetTipoChuminada(pObj);
    }

    public static CChuminada RegistroCreate(string pszNombre)
    {
        return RegistroChumis.CreaChuminada(pszNombre);
    }

    #region SerializationMethods

    public virtual int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // Subclasses check IsOk after base.Serialise, so this flag decides whether they stream
        // their own fields.
        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            m_iID = _pRW.savType(m_iID);
        }

        return 0;
    }

    #endregion
}
