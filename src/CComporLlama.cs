/*
 * Marks its owner as TPB_LLAMA. On each dynamic collision it sends an impact to the creature it
 * hit, unless that creature is the owner m_pUsuario. The owner is found once in Init from the
 * LANZALLAMAS_DUENO token and later saved as a pointer. Before sending, it traces a line from the
 * owner, raised by its collision height, to the top of the hit creature. When
 * GetBichoVentanaAsomado is non-null, the trace starts from the owner's dummy and its sector
 * instead. Only a visible line yields MSG_ERES_IMPACTADO with a LANZALLAMAS impact sourced from
 * the owner.
 */
using UnityEngine;

public class CComporLlama : CCompor
{
    private CBicho m_pUsuario;

    public CComporLlama() { }

    public override int Init(CMsb pMsb)
    {
        int ok = base.Init(pMsb);
        string szBichoUsuario = pMsb.FindKeyedStr("LANZALLAMAS_DUENO", "");
        // RecibeMensaje calls methods on m_pUsuario for any collision with another creature, so
        // the lookup must find one before collisions arrive.
        m_pUsuario = Globals.g_pMundo.GetBichoPorToken(szBichoUsuario, true);
        return ok;
    }

    public override int Attach(CBicho pBicho)
    {
        if (0 == base.Attach(pBicho))
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_LLAMA, null);
        }
        // Returns 0 whether or not base.Attach succeeded.
        return 0;
    }

    public override void Detach()
    {
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
        base.Detach();
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        TMensaje pMensaje = (TMensaje)iMensaje;
        if (TMensaje.MSG_COLISION_DINAMICA == pMensaje)
        {
            // For this message objParam must be a CBicho; the cast throws otherwise.
            CBicho pColisionado = (CBicho)objParam;
            if (pColisionado != m_pUsuario)
            {
                TVector3 free = pColisionado.GetPos();
                // Targets the top of the hit creature's collision volume, so a position at z 0
                // with height 80 gives z 80.
                free.z += pColisionado.GetVolColision().GetAltura();
                bool bVisible = false;
                if (m_pUsuario.GetBichoVentanaAsomado() != null)
                {
                    TVector3 bichoPos = m_pUsuario.GetDummy().GetPos();
                    bichoPos.z += m_pUsuario.GetVolColision().GetAltura();
                    bVisible = m_pUsuario.GetDummy().GetSector().GetMapa().TraceLineVisible(bichoPos, free, m_pUsuario.GetDummy().GetSector());
                }
                else
                {
                    TVector3 bichoPos = m_pUsuario.GetPos();
                    bichoPos.z += m_pUsuario.GetVolColision().GetAltura();
                    bVisible = m_pUsuario.GetSector().GetMapa().TraceLineVisible(bichoPos, free, m_pUsuario.GetSector());
                }

                if (bVisible)
                {
                    // Builds a fresh impact per collision, copying the owner's position descriptor
                    // as the origin.
                    CImpacto pImpacto = new CImpacto();
                    pImpacto.Set(CImpacto.TTipoImpacto.LANZALLAMAS);
                    TMsgImpacto impacto = new TMsgImpacto();
                    impacto.pBicho = m_pUsuario;
                    impacto.DescPosOrigen.CopyFrom(m_pUsuario.GetpDescPos());
                    impacto.pImpacto = pImpacto;
                    pColisionado.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, impacto);
                }
            }//Desde la llamarada no se autoincendia a su dueño
        }//Si he colisionado...
    }

    public void BorraVars()
    {///Deprecada al nuevo estilo!
    }  //BorraVars(void);
    public void LiberaVars() { }  //void LiberaVars(void);

    /// <summary>
    /// The owner is stored through savPtr, so a load restores the link without repeating the token
    /// lookup.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();    // por si nos meten de Save, y previamente hemos hecho un Load...

        base.Serialise(_pRW);
        if (IsOk())
        {
            m_pUsuario = _pRW.savPtr(m_pUsuario);
        }
        return 0;
    } // Serialiser
}
