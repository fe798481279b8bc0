/// <summary>
/// Drives a scripted propeller start-up. The object idles until PonerEnMarcha; then each propeller
/// waits a random delay, starts with a sound and spins up, and after a fixed wait a world event is
/// raised. Run dispatches on m_uEstado to one step per state, then advances the animation of every
/// lit propeller by its spin speed. States only move forward, from ST_ESPERANDO_ORDEN_HUIR through
/// ST_ENCENDIENDO_MOTORES and ST_ESPERANDO_ACABAR to ST_FIN. The full state, propellers included,
/// goes through Serialise.
/// </summary>
public class CChumi_AvionetaHielo : CChuminada
{
    const uint ST_ESPERANDO_ORDEN_HUIR = 0;
    const uint ST_ENCENDIENDO_MOTORES = 1;
    const uint ST_ESPERANDO_ACABAR = 2;
    const uint ST_FIN = 3;

    const uint NUM_HELICES_AVIONETA = 1;

    const float INCR_VEL_GIRO_HELICE = 0.025f;
    const uint TICKS_ESPERA_ACABAR = 100;
    const float VEL_GIRO_HELICE_NORMAL = 5.0f;

    const string ANIM_HELICE = "HELICESAVIONHIELO.AN2";

    const float ALTURA_HELICES = 99.0f;

    int m_iEscenario;
    bool m_bEmpezarHuida;
    uint m_uEstado;
    uint m_uTicksEspera;

    static TVector3[] avPosicionesHelices = { new TVector3(-1968, 540, ALTURA_HELICES) };
    static TVector2[] avVolRenderHelice = { new TVector2(-15, -65), new TVector2(0, -65), new TVector2(0, 65), new TVector2(-15, 65) };
    class THelice
    {
        public float fVelGiro;
        public uint uTicksEncendido;
        public bool bEncendido;
        public TVector3 vPos;
        public CAnm2D pAnim;
        public int Serialise(ISavRW _pRW)
        {
            fVelGiro = _pRW.savType(fVelGiro);
            uTicksEncendido = _pRW.savType(uTicksEncendido);
            bEncendido = _pRW.savType(bEncendido);
            vPos = _pRW.savType(vPos);
            _pRW.savSerialiseInstance<CAnm2D>(ref pAnim);
            return 0;
        }
    };
    /// <summary>
    /// One entry per propeller, built here; BorraVars and LiberaVars only reset their fields.
    /// </summary>
    THelice[] m_aHelices = Arrays.NewArray<THelice>(NUM_HELICES_AVIONETA);
    public CChumi_AvionetaHielo()
    {
    }
    public override int Init()
    {
        End();
        BorraVars();
        // End and BorraVars come first, so a second Init starts in ST_ESPERANDO_ORDEN_HUIR with
        // every propeller off.
        if (1 != base.Init())
        {
            m_bOk = init();
            if (!m_bOk)
                base.End();
        }
        if (!m_bOk)
            return 1;
        else
            return 0;
    }
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override void Run()
    {
        switch (m_uEstado)
        {
            case ST_ESPERANDO_ORDEN_HUIR:
                run_esperando_orden_huir();
                break;
            case ST_ENCENDIENDO_MOTORES:
                run_encendiendo_motores();
                break;
            case ST_ESPERANDO_ACABAR:
                run_esperando_acabar();
                break;
            default:
                break;
        }
        run_animadores();
    }
    public override bool HaTerminado()
    {
        // Once in ST_FIN the event is raised on every call. The method always returns false, so
        // the object never reports itself finished.
        if (m_uEstado == ST_FIN)
        {
            CIntendencia pInt = Globals.g_pMundo.GetIntendencia();
            if (pInt != null)
                pInt.LanzarEvento(Base.STR2FLI('C', 'H', 'A', 'C'));
        }
        return false;
    }
    public void LiberaVars()
    {
        for (uint i = 0; i < NUM_HELICES_AVIONETA; i++)
        {
            m_aHelices[i].pAnim = null;
        }
    }
    public void BorraVars()
    {
        m_iEscenario = -1;
        m_bEmpezarHuida = false;
        m_uEstado = ST_ESPERANDO_ORDEN_HUIR;
        m_uTicksEspera = 0;
        for (uint i = 0; i < NUM_HELICES_AVIONETA; i++)
        {
            m_aHelices[i].fVelGiro = 0.0f;
            m_aHelices[i].pAnim = null;
            m_aHelices[i].uTicksEncendido = 0;
            m_aHelices[i].bEncendido = false;
            m_aHelices[i].vPos = TVector3.Zero;
        }
    }
    public void PonerEnMarcha()
    {
        m_bEmpezarHuida = true;
    }
    bool init()
    {
        m_iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName("EXTERIOR");

        m_uEstado = ST_ESPERANDO_ORDEN_HUIR;
        bool bRetVal;
        // Preloads the sound played later when a propeller starts; Init fails if the preload
        // returns non-zero.
        if (PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'R', 'R', 'H')) == 0)
            bRetVal = true;
        else
            bRetVal = false;


        if (!bRetVal)
            LiberaVars();
        return bRetVal;
    }
    bool init_helices()
    {
        bool bRetVal = true;
        CRandom pRand = new CRandom();
        pRand.Init("HUIDA_EN_AVIONETA_HIELO");
        // The loop stops at the first propeller whose animation fails to start, and init_helices
        // then returns false.
        for (uint i = 0; bRetVal && i < NUM_HELICES_AVIONETA; i++)
        {
            bRetVal = false;
            THelice pHelice = m_aHelices[i];
            CAnm2D pAnim = new CAnm2D();
            if (pAnim != null)
            {

                if (1 != pAnim.Init(m_iEscenario, 4, avVolRenderHelice, 125.0f, ANIM_HELICE))
                {
                    pHelice.pAnim = pAnim;
                    // Each propeller gets its own random start delay in ticks from the generator
                    // seeded by name.
                    pHelice.uTicksEncendido = pRand.GetRandUnsigned(150, 10);
                    pHelice.vPos = avPosicionesHelices[i];
                    TVector3 vDifVectCentroHeli = new TVector3();
                    // The facing comes from the fixed vector between the two points, (176, -237,
                    // 0), and every propeller shares it.
                    GlobalMembers.SubVector(ref vDifVectCentroHeli, new TVector3(-2033, 629, 0.0f), new TVector3(-2209, 866, 0.0f));
                    TAngulo ang = new TAngulo();
                    ang.SetFromVector(vDifVectCentroHeli.x, vDifVectCentroHeli.y);
                    pAnim.SetAngulo(ang);
                    pAnim.SetPosicion(pHelice.vPos);
                    bRetVal = true;
                }
                else
                    pAnim = null;
            }
        }
        return bRetVal;
    }
    void run_esperando_orden_huir()
    {
        // Propellers are built only once the order has been given. If building fails, the state
        // stays put and the build is retried on the next tick.
        if (m_bEmpezarHuida)
            if (init_helices())
                m_uEstado = ST_ENCENDIENDO_MOTORES;
    }
    void run_encendiendo_motores()
    {
        uint uNumHelicesEncendidos = 0;
        for (uint i = 0; i < NUM_HELICES_AVIONETA; i++)
        {
            THelice pHelice = m_aHelices[i];
            if (!pHelice.bEncendido)
            {
                // The delay counts down by one per tick. On the tick it reaches 0 the propeller is
                // lit, and the sound plays at the first propeller's position.
                if (pHelice.uTicksEncendido != 0)
                    pHelice.uTicksEncendido--;
                else
                {
                    pHelice.bEncendido = true;
                    PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'R', 'R', 'H'), m_aHelices[0].vPos, m_iEscenario, null, 1.0f);
                }
            }
            else
            {
                // Speed grows by 0.025 per tick, so 5.0 is reached after about 200 ticks; a
                // propeller only counts as running on a later tick.
                if (pHelice.fVelGiro >= VEL_GIRO_HELICE_NORMAL)
                    uNumHelicesEncendidos++;
                else
                    pHelice.fVelGiro += INCR_VEL_GIRO_HELICE;
            }
        }
        if (uNumHelicesEncendidos == NUM_HELICES_AVIONETA)
        {
            // Once every propeller is at speed, the wait starts at 100, so ST_FIN is reached 100
            // ticks later.
            m_uTicksEspera = TICKS_ESPERA_ACABAR;
            m_uEstado = ST_ESPERANDO_ACABAR;
        }
    }
    void run_esperando_acabar()
    {
        if (m_uTicksEspera != 0)
        {
            m_uTicksEspera--;
            if (m_uTicksEspera == 0)
                m_uEstado = ST_FIN;
        }
    }
    void run_animadores()
    {
        for (uint i = 0; i < NUM_HELICES_AVIONETA; i++)
        {
            if (m_aHelices[i].bEncendido)
                m_aHelices[i].pAnim.Avanza(m_aHelices[i].fVelGiro);
        }
    }
    public override int Serialise(ISavRW _pRW)
    {
        int iRetVal = 0;
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        iRetVal = base.Serialise(_pRW);
        // Own fields are read or written only when the base part is valid and its Serialise
        // returned 0.
        if (IsOk())
        {
            if (0 == iRetVal)
            {
                m_iEscenario = _pRW.savType(m_iEscenario);
                m_bEmpezarHuida = _pRW.savType(m_bEmpezarHuida);
                m_uEstado = _pRW.savType(m_uEstado);
                m_uTicksEspera = _pRW.savType(m_uTicksEspera);
                for (int i = 0; i < NUM_HELICES_AVIONETA; i++)
                    m_aHelices[i].Serialise(_pRW);
            }
        }
        return iRetVal;
    }
}
