/*
 * Base for clickable map areas. It holds an optional selection zone that answers hit tests,
 * bounding circles, outlines and a 3D point, along with usable and cursor flags, a name token, a
 * scenario number and an area type. Init and End toggle the ok flag. Serialise writes that flag
 * first and the rest only when it is set, and the static Registro methods map between an area and
 * its registry name through RegistroArea.
 */
using UnityEngine;

public class CArea
{
    protected CZonaSeleccion m_pZonaSeleccion;
    protected int m_iEscenario;
    protected CToken m_Token = new CToken();
    protected CFlags m_FlagsUsable = new CFlags();
    protected CFlags m_FlagsCursor = new CFlags();
    protected TipoArea m_TipoArea;

    /// <summary>
    /// Set by Init and cleared by End; it also decides whether Serialise reads or writes the
    /// remaining fields.
    /// </summary>
    private bool m_bOk;

    public CArea()
    {
        m_bOk = false;
        m_TipoArea = TipoArea.TIPOAREA_NINGUNO;
    }

    public virtual int Init(int iEscenario)
    {
        End();
        BorraVars();
        m_iEscenario = iEscenario;
        int iRes = 0;
        if (iRes == 0)
        {
            m_bOk = true;
        }
        else
        {
            LiberaVars();
        }
        return IsOk() ? 0 : 1;
    }

    public virtual void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public void SetNombre(string pszNombre)
    {
        m_Token.SetString(pszNombre);
    }

    public string GetNombre()
    {
        return m_Token.GetString();
    }

    public virtual bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 PosMapaPunto)
    {
        // An area without a selection zone never contains a point.
        return !(this.m_pZonaSeleccion == null) && this.m_pZonaSeleccion.ContieneAlPunto(pTrans, PosMapaPunto);
    }

    public void GetEsferaContenedora(CTransformacionMundo pTrans, ref int piRadio, ref TVectorI2 pCentro)
    {
        // Without a zone, piRadio and pCentro keep whatever values the caller passed in.
        if (m_pZonaSeleccion != null)
        {
            m_pZonaSeleccion.GetEsferaContenedora(pTrans, ref piRadio, ref pCentro);
        }
    }
    public void GetTraza(CTransformacionMundo pTrans, CPolygon2_Static poly)
    {
        if (m_pZonaSeleccion != null)
        {
            m_pZonaSeleccion.GetTraza(pTrans, poly);
        }
    }
    public int GetEscenario()
    {
        return m_iEscenario;
    }
    public void SetEscenario(int iEsc)
    {
        this.m_iEscenario = iEsc;
    }
    public CFlags GetFlagsUsable()
    {
        return m_FlagsUsable;
    }
    public CFlags GetFlagsCursor()
    {
        return m_FlagsCursor;
    }
    public CZonaSeleccion GetZonaSeleccion()
    {
        return m_pZonaSeleccion;
    }
    public virtual bool CalcPoint3D(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pDestPos)
    {
        bool result = false;
        if (this.m_pZonaSeleccion != null)
        {
            // The base version ignores vPosMapa and Transform and returns the zone's own position;
            // CAreaFachada overrides the four-argument form to use them.
            pDestPos = this.m_pZonaSeleccion.GetPos();

            result = true;
        }
        return result;
    }
    public virtual bool CalcPoint3D(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pDestPos, ref TSector ppDestSector)
    {
        bool result = false;
        if (this.m_pZonaSeleccion != null)
        {
            pDestPos = this.m_pZonaSeleccion.GetPos();
            // No sector is known here, so callers get null alongside a true result.
            ppDestSector = null;
            result = true;
        }
        return result;
    }
    public TipoArea GetTipo()
    {
        return this.m_TipoArea;
    }
    public virtual string GetToolTip()
    {
        return null;
    }
    public virtual int Serialise(ISavRW _pRW)
    {
        int iRes = 0;
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        // The flag comes first so a reader knows whether the other fields follow; reading and
        // writing must keep this exact field order.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_pZonaSeleccion = CZonaSeleccion.sav_registro(_pRW, m_pZonaSeleccion);
            m_FlagsUsable.Serialise(_pRW);
            m_FlagsCursor.Serialise(_pRW);
            m_iEscenario = _pRW.savType(m_iEscenario);
            // The type is stored as a single byte, so its values must fit in 0 to 255.
            this.m_TipoArea = (TipoArea)_pRW.savType((byte)this.m_TipoArea);
            this.m_Token.Serialise(_pRW);
        }
        return iRes;
    }
    private void BorraVars()
    {
        m_pZonaSeleccion = null;
        m_iEscenario = 0;
    }
    private void LiberaVars()
    {
        m_pZonaSeleccion = null;
    }
    public static string RegistroName(CArea pObj)
    {
        return RegistroArea.GetTipoArea(pObj);
    }
    public static CArea RegistroCreate(string pszNombre)
    {
        return RegistroArea.CreaArea(pszNombre);
    }
}
