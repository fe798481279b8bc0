/*
 * Defines a carryable box whose lock state lives in TInfoCaja, an object handed to the creature
 * through SetTipoBicho in Attach and again after loading. Init reads the lock state and an
 * optional event. PostInit registers that event and takes the box out of the selectable list, and
 * RecibeMensaje puts it back when a trigger carries the same event. Other messages force the box
 * open or start and end being carried by another creature, switching the still pose to match.
 */
using System;

public class TInfoCaja
{

    /// <summary>
    /// Read through EstaCerradaConLlaves and saved by Serialise; Init defaults it to true when
    /// CERRADA is missing.
    /// </summary>
    public bool bEstaCerradaConLlaves;


    public bool EstaCerradaConLlaves()
    {
        return bEstaCerradaConLlaves;
    }


    public int Serialise(ISavRW _pRW)
    {
        bEstaCerradaConLlaves = _pRW.savType(bEstaCerradaConLlaves);

        return Base.RET_OK;
    }

}




public class CComporCaja : CCompor
{

    private const float VOL_SONIDOS = 0.75f;

    private CBicho m_pBichoQueMeLleva;

    /// <summary>
    /// Event code from EVENTO_SELECCIONABLE, converted by Base.Str2Fli; when it is 0, PostInit
    /// leaves the lists alone.
    /// </summary>
    private uint m_uEventoQueMeHaceSeleccionable;

    private TInfoCaja m_InfoCaja = new TInfoCaja();


    public CComporCaja()
    {
    }

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        int iReturn = base.Init(pMsb);

        if (iReturn == Base.RET_OK)
        {
            m_InfoCaja.bEstaCerradaConLlaves = pMsb.FindKeyedBool("CERRADA", true);

            String sEvento = pMsb.FindKeyedStr("EVENTO_SELECCIONABLE", "");

            if (sEvento.Length > 0)
            {
                m_uEventoQueMeHaceSeleccionable = Base.Str2Fli(sEvento);
            }

        }

        return iReturn;
    }


    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }


    public override void RecibeMensaje(int _msg, object objParam)
    {
        // The as cast gives null for other types; only MSG_TRIGGER reads msgParam.
        MsgTypeContainer msgParam = objParam as MsgTypeContainer;


        switch ((TMensaje)_msg)
        {

            case TMensaje.MSG_TRIGGER:
                if (msgParam.m_uint == m_uEventoQueMeHaceSeleccionable)
                {
                    Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_SELE, true);
                }
                break;


            case TMensaje.MSG_FUERZA_CAJA:

                // Forcing unlocks the box and makes it examinable, the same state Attach sets for
                // a box that starts unlocked.
                m_InfoCaja.bEstaCerradaConLlaves = false;
                m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_EXAMINABLE);
                break;


            case TMensaje.MSG_TE_COJO_PARA_LLEVARTE:
                // A second carry request while already carried is ignored.
                if (m_pBichoQueMeLleva == null)
                {
                    m_pBichoQueMeLleva = (CBicho)objParam;
                    m_pBicho.Anim_Quieto(false);
                    m_pBicho.SetBichoRemolqueEnElQueEsta(m_pBichoQueMeLleva);
                }
                break;


            case TMensaje.MSG_DEJO_DE_LLEVARTE:
                if (m_pBichoQueMeLleva != null)
                {
                    m_pBichoQueMeLleva = null;
                    m_pBicho.SetBichoRemolqueEnElQueEsta(null);
                    // On release the box plays free sequence 4u and returns to its still pose.
                    m_pBicho.Anim_SetSecLibre(4u, -1.0F, 1.0F);
                    m_pBicho.Anim_Quieto(true);
                }
                break;

        }

    }




    public override int Attach(CBicho pBicho)
    {

        int iReturn = base.Attach(pBicho);
        
        if (iReturn == Base.RET_OK)
        {
            
            m_pBicho.SetTipoBicho(TipoBicho.TPB_CAJA, m_InfoCaja);

            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_TRANSPORTABLE);
            m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_CAJA);

            if (!m_InfoCaja.bEstaCerradaConLlaves)
            {
                m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_EXAMINABLE);
            }


            m_pBicho.Anim_Quieto(true);

            

        }


        return iReturn;
    }


    public override void Detach()
    {
        base.Detach();
    }




    public override void PostInit()
    {

        if (m_uEventoQueMeHaceSeleccionable !=0)
        {
            Globals.g_pMundo.GetIntendencia().Registra(m_uEventoQueMeHaceSeleccionable, m_pBicho);
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_SELE, true);
        }

    }


    void Explota()
    {

        // Inserts a logical and a graphical explosion at the box, plays two sounds, removes the
        // box from every list in its list flags and stops drawing it.
        Globals.g_pMundo.InsertaExplosion(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosion.EXPLO_GRANADA, m_pBicho);
        Globals.g_pMundo.InsertaExplosionGrafica(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_GRANADA);
        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '1'), m_pBicho.GetpPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), VOL_SONIDOS);
        PrimSonidos.PlaySonidoLogico(Base.STR2FLI('E', 'X', 'P', 'L'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);


        Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_pBicho.GetFlagsListas(), true);
        m_pBicho.SetPintable(false);

    }


    bool TengoContenidoExplosivo()
    {
        return Misc.CajaTieneContenidoExplosivo(m_pBicho);
    }







    public void BorraVars()
    {
        m_InfoCaja.bEstaCerradaConLlaves = false;
        m_pBichoQueMeLleva = null;
        m_uEventoQueMeHaceSeleccionable = 0;
    }


    public void LiberaVars()
    {
    }


    public override int Serialise(ISavRW _pRW)
    {

        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_pBichoQueMeLleva = _pRW.savPtr(m_pBichoQueMeLleva);

            m_InfoCaja.Serialise(_pRW);

            m_uEventoQueMeHaceSeleccionable = _pRW.savType(m_uEventoQueMeHaceSeleccionable);

            // On load the box info is registered with the creature again, as in Attach.
            if (_pRW.IsReading())
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_CAJA, m_InfoCaja);
            }


        }


        return Base.RET_OK;
    }
    
}
