/// <summary>
/// Drives a sprite object that stays idle until it gets a trigger with its event id or a direct
/// switch-on message. It then appears and, when it has a route, slides in a straight line from
/// POSINI to POSEND by a fixed step per update. On switch-on it creates its 2D animator from the
/// configured vertices, height and animation. It also gathers the other objects standing in a named
/// zone, which are then either carried along or hidden. Run advances the route each update and
/// keeps the animator at the object's position, and Serialise stores the route, the gathered list
/// and the animator.
/// </summary>
public class CComporSpriteConRuta : CCompor
{
    private bool m_bMoviendose = false;
    private bool m_bConRuta;
    /// <summary>
    /// When set, objects in the zone are hidden on switch-on instead of being carried.
    /// </summary>
    private bool m_bPetaTodosLosBichosAlMoverse = false;

    private uint m_uFliEvento = 0;
    private string m_StrZona;
    private float m_fVelocidad = 0;
    private TVector3 m_vPosIni;
    private TVector3 m_vPosEnd;
    /// <summary>
    /// Per-update displacement: the route direction scaled to length m_fVelocidad.
    /// </summary>
    private TVector3 m_vVecVel;
    private float m_fAltura = 0;
    private int m_nVertices;
    private TVector2[] m_aVertices = null;
    private string m_StrAn2;
    private CAnm2D m_pAnimador = null;
    
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
    private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();
    /// <summary>
    /// Objects carried by the sprite, filled by CreaListaBichos on switch-on and moved by the same
    /// displacement as the sprite in Avanza.
    /// </summary>
    private CLinkedListPtr<CBicho> m_ListaBichosMovibles = new CLinkedListPtr<CBicho>();

    public CComporSpriteConRuta()
    {
    }

    public override int Init(CMsb pMsb)
    {
        End();
        
        BorraVars();
        
        int iRet = base.Init(pMsb);
        
        if(iRet == 0)
        {
            m_bConRuta = pMsb.FindKeyedBool("CON_RUTA", true);
            m_bPetaTodosLosBichosAlMoverse = pMsb.FindKeyedBool("PETA_BICHOS_ENCIMA_AL_MOVERSE", false);

            string str = pMsb.FindKeyedStr("FLI_EVENTO", "");
            m_uFliEvento = Base.Str2Fli(str);

            if(m_bConRuta)
            {
                pMsb.FindKeyedVector3("POSINI", ref m_vPosIni);
                pMsb.FindKeyedVector3("POSEND", ref m_vPosEnd);
            
                m_fVelocidad = pMsb.FindKeyedFloat("VELOCIDAD", 0);
            
                // Example: POSINI (0,0,0), POSEND (30,40,0) and VELOCIDAD 5 give a route of length
                // 50, scaled by 5/50 to a step of (3,4,0) per update.
                GlobalMembers.SubVector(ref m_vVecVel, m_vPosEnd, m_vPosIni);
            
                GlobalMembers.ScaleVector(ref m_vVecVel, m_vVecVel, m_fVelocidad / GlobalMembers.ModVector(m_vVecVel));
            
                m_StrZona = pMsb.FindKeyedStr("ZONA_MOVIBLE", "");
            }
            
            m_fAltura = pMsb.FindKeyedFloat("ALTURA", 0);
            
            CMsb pMsbV = pMsb.FindKey("VERTICES");
            
            // Without a VERTICES key, m_aVertices stays null from BorraVars.
            if(pMsbV != null)
            {
                m_nVertices = pMsbV.GetNumIndexed();
                m_aVertices = new TVector2[m_nVertices];

                for(int i = 0; i < m_nVertices; ++i)
                {
                    pMsbV.GetByIndex(i).GetVector2(ref m_aVertices[i]);
                }
            }
            
            m_StrAn2 = pMsb.FindKeyedStr("ANI", "");
        }
        
        return iRet;
    }
    
    public override void PostInit()
    {
        m_pBicho.SetTipoBicho(TipoBicho.TPB_SPRITE_CON_RUTA, null);
        // Registers the object with the world's event handling under m_uFliEvento; MSG_TRIGGER is
        // acted on only when its value matches that id.
        Globals.g_pMundo.GetIntendencia().Registra(m_uFliEvento, m_pBicho);
    }
    
    public override void PostCarga()
    {
    }

    public override void End()
    {
        if(IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    
    public override void Run()
    {
        if(m_bMoviendose)
        {
            Avanza();
        }

        // The animator is positioned on every update, moving or not, so it must already exist: it
        // is created on switch-on or restored by Serialise.
        m_pAnimador.SetPosicion(m_pBicho.GetPos(), -1);
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        MsgTypeContainer pMsgTypeContainer = objParam as MsgTypeContainer;
        bool bEncender = false;

        switch((TMensaje)iMensaje)
        {
            case TMensaje.MSG_TRIGGER:
            {
                // Triggers for other event ids leave the sprite untouched.
                if(pMsgTypeContainer.m_uint == m_uFliEvento)
                {
                    bEncender = true;
                }
                break;
            }

            case TMensaje.MSG_ENCIENDETE:
            {
                bEncender = true;
                break;
            }
        }
        
        if(bEncender)
        {
            // A routed sprite always restarts from POSINI; one without a route appears where it
            // already is.
            TVector3 vPos = m_bConRuta ? m_vPosIni : m_pBicho.GetPos();
        
            Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 64u, true);
            CreaAnimador();
            m_pBicho.SetPos(vPos);
            m_pAnimador.SetPosicion(vPos, -1);
            m_pAnimador.SetAngulo(m_pBicho.GetAngulo());
            CreaListaBichos();
            // Movement begins only for routed sprites; otherwise the sprite just appears.
            m_bMoviendose = m_bConRuta;
        }
    }

    public override int Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    }

    public override void Detach()
    {
    }

    public void BorraVars()
    {
        // A route is on by default until the CON_RUTA key says otherwise.
        m_bConRuta = true;
        m_bMoviendose = false;
        m_aVertices = null;
        m_pAnimador = null;
        m_StrAn2 = "";
        m_StrZona = "";
        m_uFliEvento = 0;
        m_fVelocidad = 0;
        m_vPosIni = TVector3.Zero;
        m_vPosEnd = TVector3.Zero;
        m_vVecVel = TVector3.Zero;
    }

    public void LiberaVars()
    {
        m_aVertices = null;
        m_pAnimador = null;
    }
    
    public override int Serialise(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            BorraVars();
        }
        
        base.Serialise(_pRW);
        
        if(IsOk())
        {
            // The read and write order of these fields must match.
            m_bMoviendose = _pRW.savType(m_bMoviendose);
            m_bConRuta = _pRW.savType(m_bConRuta);
            m_bPetaTodosLosBichosAlMoverse = _pRW.savType(m_bPetaTodosLosBichosAlMoverse);
            m_uFliEvento = _pRW.savType(m_uFliEvento);
            m_StrZona = _pRW.savStandardSerialise(m_StrZona);
            // The gathered objects are saved by reference, so they keep riding after loading.
            _pRW.SavSerialisePtrList(m_ListaBichosMovibles);
            m_fVelocidad = _pRW.savType(m_fVelocidad);
            m_vPosIni = _pRW.savType(m_vPosIni);
            m_vPosEnd = _pRW.savType(m_vPosEnd);
            m_vVecVel = _pRW.savType(m_vVecVel);
            m_fAltura = _pRW.savType(m_fAltura);
            m_nVertices = _pRW.savType(m_nVertices);
            m_aVertices = _pRW.savStandardSerialise(m_aVertices);
            m_StrAn2 = _pRW.savStandardSerialise(m_StrAn2);
            _pRW.savSerialiseInstance(ref m_pAnimador);
        }
        
        return 0;
    }
        
    private void Avanza()
    {
        // Stops on the first step that would end farther from POSEND than the current position,
        // and snaps to POSEND. Example on a line with a 3-unit step: from 2 units before the end,
        // the new point is 1 unit past it, which is closer, so the sprite moves on. The next step
        // would be 4 away, so it snaps to the end and stops.
        float fDistIni = GlobalMembers.Dist2Vector(m_pBicho.GetPos(), m_vPosEnd);
        TVector3 vPosNew = new TVector3();
        GlobalMembers.AddVector(ref vPosNew, m_pBicho.GetPos(), m_vVecVel);
        
        if(GlobalMembers.Dist2Vector(vPosNew, m_vPosEnd) > fDistIni)
        {
            m_bMoviendose = false;
            vPosNew = m_vPosEnd;
        }        
        
        // The actual displacement, not m_vVecVel, is applied to the carried objects, so they
        // follow the final snap too.
        TVector3 vVecDesp = new TVector3();
        GlobalMembers.SubVector(ref vVecDesp, vPosNew, m_pBicho.GetPos());
        
        m_pBicho.SetPos(vPosNew);
        
        m_pAnimador.SetPosicion(vPosNew, -1);
        
        m_CBicho_Iter.Set(m_ListaBichosMovibles, true);
        
        while(!m_CBicho_Iter.IsAtEnd)
        {
            CBicho pBichoTemp = (CBicho)m_CBicho_Iter;
        
            TVector3 vPosBichoNuevo = new TVector3();
            GlobalMembers.AddVector(ref vPosBichoNuevo, vVecDesp, pBichoTemp.GetPos());
        
            pBichoTemp.SetPos(vPosBichoNuevo);
            
            m_CBicho_Iter++;
        }
        
        m_CBicho_Iter.End();
    }
        
    private void CreaAnimador()
    {    
        m_pAnimador = null;
        m_pAnimador = new CAnm2D();
        if(m_pAnimador != null)
        {
            m_pAnimador.Init(m_pBicho.m_nEscenario, (uint)m_nVertices, m_aVertices, m_fAltura, m_StrAn2);
        }
    }
    
    private void CreaListaBichos()
    {
        // An empty zone name gathers nothing.
        if(m_StrZona.Length > 0)
        {
            int iIndiceZona = Globals.g_pMundo.GetMapaSectoresById(m_pBicho.m_nEscenario).GetIndiceZona(m_StrZona);

            m_CBicho_Plus_Iter.Set(Globals.g_pMundo.GetListaBichos(), true);
        
            while(!m_CBicho_Plus_Iter.IsAtEnd)
            {
                CBicho pBichoTemp = (CBicho)m_CBicho_Plus_Iter;
                
                // The sprite itself and objects without a sector are skipped.
                if(pBichoTemp != m_pBicho && pBichoTemp.GetSector() != null && pBichoTemp.GetSector().GetEstaEnZona((uint)iIndiceZona))
                {
                    if(m_bPetaTodosLosBichosAlMoverse)
                    {
                        // Hidden objects are not added to the list, so they are never moved.
                        pBichoTemp.SetPintable(false);
                    }
                    else
                    {
                        m_ListaBichosMovibles.Inserta(pBichoTemp);
                    }
                }
                
                m_CBicho_Plus_Iter++;
            }
        
            m_CBicho_Plus_Iter.End();
        }
    }
}
