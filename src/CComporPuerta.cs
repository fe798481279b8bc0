/*
 * Gives a game entity the behaviour of a door: it reads the door's setup, swings one or two door
 * leaves open and shut, and handles locks, seals, forcing, breaking down and an alarm. Init reads
 * the configuration record and Attach registers the entity as a door and works out where a
 * character should stand to pick the lock or open it. PostInit then applies the flags stored for
 * this door, builds the proximity zone, the animators, the selection zone and, for interior doors,
 * the collision volumes. Each tick, Run drives a state machine (waiting to open, animating,
 * waiting to close, animating while forced, broken down), and RecibeMensaje changes the state from
 * outside. A paired twin door (the "hermano") is driven through its own component so both leaves
 * act together. After a load, Serialise restores the fields and PostCarga rebuilds the links and
 * volumes that are not saved.
 */
using System;
using UnityEngine;

/// <summary>
/// Door behaviour plugged into an entity through CCompor; the expected order is Init, Attach,
/// PostInit and then Run every tick, with Serialise followed by PostCarga when a saved game is
/// loaded.
/// </summary>
public class CComporPuerta : CCompor
{
    //CONSTANTES	
    const int POS_BASE_1  = 0;
    /// <summary>
    /// Indices into m_atMarco: the two base corners of the frame, then the top corner above base 2
    /// and the top corner above base 1, so walking 0..3 goes round the frame outline.
    /// </summary>
    const int POS_BASE_2  = 1;
    const int POS_ALTO_2  = 2;
    const int POS_ALTO_1  = 3;
    const int NUM_POSICIONES = 4;
 
    /// <summary>
    /// Slots in m_Animadores, m_tAngAnim and the collision volumes; the single-leaf animator always
    /// uses slot 0 and the second leaf of a double door uses slot 1.
    /// </summary>
    const int ANIMADOR_SIMPLE = 0;
    const int ANIMADOR_DOBLE  = 1;
    const int MAX_ANIMADORES  = 2;

    /// <summary>
    /// Values of m_iEstado. Once EST_PUERTA_DERRIBADA is reached, Run skips every state handler and
    /// only the alarm countdown still runs.
    /// </summary>
    const int EST_ESPERA_PARA_ABRIR  = 0;
    const int EST_ESPERA_PARA_CERRAR = 1;
    const int EST_ANIMANDO_PUERTA = 2;
    const int EST_ANIMANDO_PUERTA_AL_FORZAR = 3;
    const int EST_PUERTA_DERRIBADA = 4;

    /// <summary>
    /// DET_RADIO is the radius of the proximity zone created in PostInit. Opening takes NUM_FRAMES
    /// steps of DELTA_ANGULO, 12 × 7.5 = 90 degrees, which equals ANG_APERTURA.
    /// </summary>
    const float DET_RADIO = 30;
    const int NUM_FRAMES  = 12;
    /// <summary>
    /// After forcing, the leaf has already turned 2 × 7.5 = 15 degrees, so later opens and closes
    /// use 10 steps (75 degrees) and the leaf swings between 15 and 90 degrees off its closed
    /// angle.
    /// </summary>
    const int NUM_FRAMES_FORZADA = 10;
    /// <summary>
    /// Shape adjustments for the interior collision polygon: it reaches 5 units past the hinge and
    /// stops 1 unit short of the free edge.
    /// </summary>
    const float HOLGURA_BISAGRA = 5;
    const float REBAJADO_PUERTA = 1;

    /// <summary>
    /// Used as the half thickness of the interior collision polygon, so that polygon is 8 units
    /// thick whatever GROSOR says.
    /// </summary>
    const float GROSOR_VOLCOL  = 4.0f;
    /// <summary>
    /// Counts in Run ticks: a history entry is dropped 50 ticks after its last use, and an open
    /// door waits at most 30 ticks before it closes.
    /// </summary>
    const int TIEMPO_BICHO_VISIBLE = 50;
    const int TIEMPO_PARA_CERRAR = 30;

    /// <summary>
    /// Public so other code can use the door's full swing and per-tick step.
    /// </summary>
    public const float ANG_APERTURA =  90.0f;
    public const float DELTA_ANGULO  =  7.5f;

    /// <summary>
    /// Volume for the open/close sounds in 2D scenarios; 3D scenarios use 0.75.
    /// </summary>
    const float VOL_MITAD_DEFECTO = 0.35f;
    //VARIABLES
    //Variables relativas a la apertura de la puerta
    private string m_szAbiFile;
    /// <summary>
    /// If left empty for a double door, PostInit copies m_szAbiFile into it so both leaves use the
    /// same graphic.
    /// </summary>
    private string m_szAbiDobleFile;
    /// <summary>
    /// Map destruction name, read only for doors that open with a blowtorch; PostInit turns it into
    /// m_iIDDestruccion, and uint.MaxValue there means none.
    /// </summary>
    private string m_szDestruccion;
    private bool m_bHayMarco;
    /// <summary>
    /// m_bGestionarDerribo is true while someone in the zone is trying to break the door down;
    /// m_bDerribar is set when MSG_TE_DERRIBO arrives during that, and the next tick then knocks
    /// the door down.
    /// </summary>
    private bool m_bGestionarDerribo;
    private bool m_bDerribar;
    /// <summary>
    /// When false the door never opens on its own, and any animation state falls straight back to
    /// waiting to open and closed.
    /// </summary>
    private bool m_bAnimar;
    /// <summary>
    /// A nonzero radius makes PostInit use a puddle-shaped selection zone at m_vPosCharco instead
    /// of the extruded line zone.
    /// </summary>
    private int m_iRadioCharco;
    private TVector3 m_vPosCharco;
    /// <summary>
    /// Changed through SetEstado so the execution-interest registration stays in step; only
    /// Serialise writes it directly.
    /// </summary>
    private int m_iEstado;
    /// <summary>
    /// Tracks whether this entity is registered as interesting for execution, so SetEstado never
    /// registers or unregisters it twice.
    /// </summary>
    private bool m_bInteresanteParaEjecucion;
    private int m_iIDZona;
    /// <summary>
    /// Steps left in the current swing; counts down to 0, and the tick after that finishes the
    /// animation.
    /// </summary>
    private uint m_uNumFrames;
    /// <summary>
    /// Interior doors swing the other way, draw as background visuals, get no door mask and
    /// register collision volumes that follow the leaf angle.
    /// </summary>
    private bool m_bEnInterior;
    private uint m_iIDDestruccion;
    /// <summary>
    /// Fully open angle of the first leaf; DerribaPuerta snaps to it, and ConfigureAbiInstances
    /// subtracts 90 from it to get the closed angle.
    /// </summary>
    private TAngulo m_tAngAbierta;
    /// <summary>
    /// Last angle pushed to each animator; saved so PostCarga can put the leaves back where they
    /// were.
    /// </summary>
    private TAngulo[] m_tAngAnim = Arrays.NewArray<TAngulo>(MAX_ANIMADORES);
	
    //Variables relativas a la geometria de la puerta
    private int m_iAnchoGrafico;
    private int m_iAltoGrafico;
    private int m_iGrosorGrafico;
    /// <summary>
    /// Hinge positions of the first and second leaf; animators and collision volumes are placed
    /// here.
    /// </summary>
    private TVector3 m_tPosGrafico;
    private TVector3 m_tPosGraficoDoble;
    private TVector3[] m_atMarco = Arrays.NewArray<TVector3>(NUM_POSICIONES);
	
    //Variables relativas a alarmar al forzar
    private bool m_bDoble;
    /// <summary>
    /// Set by FuerzaPuerta; makes every later swing use NUM_FRAMES_FORZADA.
    /// </summary>
    private bool m_bHaSidoForzada;
    /// <summary>
    /// Direction of the current swing: true opens (first leaf +7.5 per step), false closes.
    /// </summary>
    private bool m_bAnimAbre;
    /// <summary>
    /// Alarm state: m_uTiempoAlarma ticks down once the looped alarm sound m_uFliAlarma starts, and
    /// m_pSonLogAlarma with m_uIDSonidoAlarma identify that sound so it can be stopped.
    /// </summary>
    private bool m_bGestionarPararAlarma;
    private uint m_uFliAlarma;
    private uint m_uTiempoAlarma;
    private uint m_uIDSonidoAlarma;
    
    /// <summary>
    /// Extra height passed to the extruded selection zone.
    /// </summary>
    private float m_fAlturaZonaSel;
    
    /// <summary>
    /// Countdown while waiting to close, reloaded with TIEMPO_PARA_CERRAR each time an opening
    /// finishes.
    /// </summary>
    private uint m_uTiempoCerrar;
    /// <summary>
    /// 0 after BorraVars and 1 or 2 after Init; every loop over m_Animadores stops at this count.
    /// </summary>
    private uint   m_uNumAnimadores;
    /// <summary>
    /// Component of the twin door; most actions here are repeated on it, so a double opening has
    /// two entities acting together.
    /// </summary>
    private CComporPuerta m_pComporHermano;
    /// <summary>
    /// Proximity zone whose list of entities decides when the door opens and closes; saved only by
    /// its id.
    /// </summary>
    private CZonaPuerta m_pMiZona;


    //Variables para registrar/borrar el volumenColision en el caso de las puertas que actuan como ventana
    private TVolColEspecial m_pVolColEspSimple;
    private TVolColEspecial m_pVolColEspDoble;
    private TSonLog m_pSonLogAlarma;            
    /// <summary>
    /// Handed to the entity through SetTipoBicho, so other code reads the lock flags, destination
    /// and visible list straight from this object.
    /// </summary>
    private TInfoPuerta m_Info = new TInfoPuerta();
    //Estructuras auxiliares.
    private CLinkedListPtr<TItemHistorial> m_Historial = new CLinkedListPtr<TItemHistorial>();
    
    private CLinkedListPtr<CBicho> m_ListaQuierenPasar = new CLinkedListPtr<CBicho>();
    private CAnimChumis[] m_Animadores = Arrays.NewArray<CAnimChumis> (MAX_ANIMADORES);
    /// <summary>
    /// Number of MSG_TIENEN_INTENCION_DE_PASAR messages not yet matched by
    /// MSG_DEJAN_DE_TENER_INTENCION_DE_PASAR; while nonzero the door is not taken out of
    /// ELO_COMPROBAR_INTERESANTE.
    /// </summary>
    private uint    m_uCantRef;
    /// <summary>
    /// Selection-zone sizes taken as written in the configuration, used only when it has ALTURA_SEL
    /// but no POS_GRAFICO.
    /// </summary>
    private bool    m_bUsarParametrosAntiguos;
    private int     m_iAlturaSel;
    private int     m_iAnchuraSel;
    private int     m_iDespAtras;
    private int     m_iDespAltura;
    //Iteradores
    private CLinkedListPtrIterator<TItemHistorial> m_TItemHistorial_Iter = new CLinkedListPtrIterator<TItemHistorial>();
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
    
    public CComporPuerta()
    {
        // Starts not ok so the End call at the top of Init does nothing on the first Init.
        m_bOk = false;
    }
    //Metodos Publicos de inicializacion/destruccion
    public override int Init(CMsb _pData)
    {
        // End and BorraVars first, so a repeated Init drops earlier volumes and starts from the
        // defaults.
        End();
        BorraVars();
        int iError = 0;
        // A result of 1 from the base skips all reading and the sound preloads; any other nonzero
        // result still reads the configuration but skips the preloads and is returned.
        iError = base.Init(_pData);
        if (iError != 1)
        {
            // Older data gives the selection size directly; such data is recognised only when
            // POS_GRAFICO is missing and ALTURA_SEL is present.
            if (_pData.FindKey("POS_GRAFICO") == null && _pData.FindKey("ALTURA_SEL") != null)
            {
                m_bUsarParametrosAntiguos = true;
                m_iAlturaSel = _pData.FindKeyedInt("ALTURA_SEL", 0);
                m_iAnchuraSel = _pData.FindKeyedInt("ANCHURA_SEL", 0);
                m_iDespAtras = _pData.FindKeyedInt("DESP_ATRAS", 0);
                m_iDespAltura = _pData.FindKeyedInt("DESP_ALTURA", 0);
            }

            m_fAlturaZonaSel = _pData.FindKeyedFloat("ALTURA_ZONASEL", 0);
            //Comprobamos si es doble puerta
            m_bDoble = _pData.FindKeyedBool("DOBLE", false);

            //Leemos los datos de geometria y marco de la puerta/es
            m_szAbiFile = _pData.FindKeyedStr("ABI", "");
            m_szAbiDobleFile = _pData.FindKeyedStr("ABI_DOBLE", "");
            m_iAnchoGrafico = _pData.FindKeyedInt("ANCHO", 0);
            m_iAltoGrafico = _pData.FindKeyedInt("ALTO", 0);
            m_iGrosorGrafico = _pData.FindKeyedInt("GROSOR", 0);
            _pData.FindKeyedVector3("POS_GRAFICO", ref m_tPosGrafico, TVector3.Zero);

            // One animator always, and a second one for a double door, whose second leaf hinges at
            // POS_GRAFICO_DOBLE.
            m_uNumAnimadores++;
            if (m_bDoble)
            {
                m_uNumAnimadores++;
                _pData.FindKeyedVector3("POS_GRAFICO_DOBLE", ref m_tPosGraficoDoble, TVector3.Zero);
            }

            m_bEnInterior = _pData.FindKeyedBool("EN_INTERIOR", false);
            
            // The frame is taken only when MARCO_P1, MARCO_P2 and ALTURA_MARCO are all present;
            // the top corners are the base corners raised in z, e.g. P1 at z 0 with height 100
            // gives corner 3 at z 100.
            CMsb pMsbMarco = _pData.FindKey("MARCO_PUERTA");
            if (pMsbMarco != null && pMsbMarco.FindKey("MARCO_P1") != null && pMsbMarco.FindKey("MARCO_P2") != null && pMsbMarco.FindKey("ALTURA_MARCO") != null)
            {
                pMsbMarco.FindKeyedVector3("MARCO_P1", ref m_atMarco[POS_BASE_1], TVector3.Zero);
                pMsbMarco.FindKeyedVector3("MARCO_P2", ref m_atMarco[POS_BASE_2], TVector3.Zero);
                m_bHayMarco = true;
                float fAlturaMarco = pMsbMarco.FindKeyedFloat("ALTURA_MARCO", 1);
                m_atMarco[POS_ALTO_2] = m_atMarco[POS_BASE_2];
                m_atMarco[POS_ALTO_2].z += fAlturaMarco;
                m_atMarco[POS_ALTO_1] = m_atMarco[POS_BASE_1];
                m_atMarco[POS_ALTO_1].z += fAlturaMarco;
            }

            // An unknown or missing value leaves iModoAlEntrar at 0, as set by BorraVars.
            String szModoAlEntrar = _pData.FindKeyedStr("MODO_AL_ENTRAR", "");

            if (Base.strcmp(szModoAlEntrar, "ANDAR") == 0)
            {
                m_Info.iModoAlEntrar = TInfoPuerta.ME_ANDAR;
            }
            else if (Base.strcmp(szModoAlEntrar, "BUCEAR") == 0)
            {
                m_Info.iModoAlEntrar = TInfoPuerta.ME_BUCEAR;
            }
            else if (Base.strcmp(szModoAlEntrar, "AGACHARSE") == 0)
            {
                m_Info.iModoAlEntrar = TInfoPuerta.ME_AGACHARSE;
            }
            else if (Base.strcmp(szModoAlEntrar, "NADAR") == 0)
            {
                m_Info.iModoAlEntrar = TInfoPuerta.ME_NADAR;
            }
		
            if (_pData.FindKeyedBool("INVERTIR_ANGULO_APERTURA", false))
            {
                m_Info.wFlags |= TInfoPuerta.FL_INVERTIR_ANGULO_APERTURA;
            }
		
            //Extraemos los datos de salida de la puerta	
            CMsb pMsbPos = _pData.FindKey("POS");
            // Where the door leads: the scenario is found by name, and the sector is looked up
            // first in 3D and then in 2D at that point. m_Info.bOk is set only when this block
            // exists.
            if (pMsbPos != null)
            {
                pMsbPos.FindKeyedVector3("XYZ", ref m_Info.DestPos, TVector3.Zero);
                String szEscenario = pMsbPos.FindKeyedStr("ESC", "");
                m_Info.Escenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEscenario);
                CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)m_Info.Escenario);
                m_Info.pDestSec = pMapa.FindSector3D(m_Info.DestPos);
                if (m_Info.pDestSec == null)
                {
                    m_Info.pDestSec = pMapa.FindSector(m_Info.DestPos);
                }
                // ANGULO and the camera keys are read from the door record itself, not from the
                // POS block.
                m_Info.Angulo.SetGrados(_pData.FindKeyedFloat("ANGULO", 0));

                if (_pData.FindKey("MEJOR_ANGULO") != null)
                {
                    m_Info.bHayAnguloCamara = true;
                    m_Info.bMejorAnguloForzado = _pData.FindKeyedBool("MEJOR_ANGULO_FORZADO", false);
                    m_Info.MejorAnguloCamara.SetGrados(_pData.FindKeyedFloat("MEJOR_ANGULO", 0));
                }
                m_Info.bOk = true;
            }

            // A blowtorch-openable door starts sealed, and only then is its map destruction name
            // read.
            m_Info.bSellada = _pData.FindKeyedBool("ABRIBLE_CON_SOPLETE", false);
            if (m_Info.bSellada)
            {
                m_szDestruccion = _pData.FindKeyedStr("CAMBIO_MAPA", "");
            }

            m_Info.bForzable = _pData.FindKeyedBool("FORZABLE", false);

            // An unknown type leaves iTipoPuerta at 0.
            string szTipoPuerta = _pData.FindKeyedStr("TIPO_PUERTA", "");
            if (Base.strcmp(szTipoPuerta, "PUERTA") == 0)
            {
                m_Info.iTipoPuerta = TInfoPuerta.TP_PUERTA;
            }
            else if (Base.strcmp(szTipoPuerta, "TRAMPILLA_SUBMARINA") == 0)
            {
                m_Info.iTipoPuerta = TInfoPuerta.TP_TRAMPILLA_SUBMARINA;
            }
            else if (Base.strcmp(szTipoPuerta, "PASO_ENTRE_INTERIORES") == 0)
            {
                m_Info.iTipoPuerta =  TInfoPuerta.TP_PASO_ENTRE_INTERIORES;
            }
            else if (Base.strcmp(szTipoPuerta, "AGUJERO") == 0)
            {
                m_Info.iTipoPuerta = TInfoPuerta.TP_AGUJERO;
            }
            else if (Base.strcmp(szTipoPuerta, "AVION") == 0)
            {
                m_Info.iTipoPuerta = TInfoPuerta.TP_AVION;
            }
            else if (Base.strcmp(szTipoPuerta, "PUERTA_SUBMARINA_AGACHADO") == 0)
            {
                m_Info.iTipoPuerta = TInfoPuerta.TP_PUERTA_SUBMARINA_AGACHADO;
            }
            else if (Base.strcmp(szTipoPuerta, "PUERTA_ACUATICA") == 0)
            {
                m_Info.iTipoPuerta = TInfoPuerta.TP_PUERTA_ACUATICA;
            }
            else if (Base.strcmp(szTipoPuerta, "PUERTA_ESCALA") == 0)
            {
                m_Info.iTipoPuerta = TInfoPuerta.TP_PUERTA_ESCALA;
            }

            m_Info.bSoloAgachado = _pData.FindKeyedBool("SOLO_AGACHADO", false);
            m_Info.bSoloCanijos = _pData.FindKeyedBool("SOLO_CANIJOS", false);
            m_Info.bSePuedeMirarATraves = _pData.FindKeyedBool("SE_PUEDE_MIRAR_A_TRAVES", false);
            m_Info.bBuscadorNoEncuentra = _pData.FindKeyedBool("BUSCADOR_NO_ENCUENTRA", false);
            // The flag is stored inverted, so doors are breakable unless TIPO_NO_DERRIBABLE is
            // set.
            m_Info.bTipoDerribable = !_pData.FindKeyedBool("TIPO_NO_DERRIBABLE", false);
            m_Info.bAlarmarAlForzar = _pData.FindKeyedBool("ALARMAR_AL_FORZAR", false);
            // The names map to 0 and 1; anything else, including no value, gives 2.
            string szTipoAnimAntesEntrar = _pData.FindKeyedStr("ANIM_ANTES_ENTRAR", "");
            if (Base.strcmp(szTipoAnimAntesEntrar, "TIRARSE_POR_TRAMPILLA") == 0)
            {
                m_Info.iTipoAnimAntesDeEntrar = 0;
            }
            else if (Base.strcmp(szTipoAnimAntesEntrar, "ABRIR_ESCOTILLA") == 0)
            {
                m_Info.iTipoAnimAntesDeEntrar = 1;
            }
            else
            {
                m_Info.iTipoAnimAntesDeEntrar = 2;
            }

            // Only BAJADA_TOBOGAN gives 0; everything else gives 1.
            string szTipoAnimDespuesEntrar = _pData.FindKeyedStr("ANIM_DESPUES_ENTRAR", "");
            if (Base.strcmp(szTipoAnimDespuesEntrar, "BAJADA_TOBOGAN") == 0)
            {
                m_Info.iTipoAnimDespuesDeEntrar = 0;
            }
            else
            {
                m_Info.iTipoAnimDespuesDeEntrar = 1;
            }

            //Campo para que no se mueva la puerta
            m_bAnimar = _pData.FindKeyedBool("ANIMAR", true);
            
            //Campo opcional para la caida de liquido al abrirse.
            CMsb pMsbPosCharco = _pData.FindKey("POS_CHARCO");
            // The puddle position is the POS_CHARCO vector, while its radius is read from the door
            // record.
            if (pMsbPosCharco != null)
            {
                pMsbPosCharco.GetVector3(ref m_vPosCharco);
                m_iRadioCharco = _pData.FindKeyedInt("RADIO_CHARCO", 0);
            }

            //Parametros relativos a alarmar al forzar la puerta
            if (m_Info.bAlarmarAlForzar)
            {
                // Alarm time and sound come from the global parameters; without them the alarm is
                // switched off.
                if (Globals.g_pParametrosGlobales != null)
                {
                    m_uTiempoAlarma = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_PUERTA_TICKS_SONANDO_ALARMA;
                    string szFli = Globals.g_pParametrosGlobales.GetPorIndice_Str_PUERTA_FLI_ALARMA;
                    m_uFliAlarma = Base.Str2Fli(szFli);
                }
                else
                {
                    m_Info.bAlarmarAlForzar = false;
                }
            }
        }

        // The three door sounds are preloaded in turn; the first failure stops the rest, and its
        // code is returned.
        if (iError == 0)
        {
            iError = PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'B', 'P', 'T'));
        }
        
        if (iError == 0)
        {
            iError = PrimSonidos.PreloadSonido(Base.STR2FLI('C', 'E', 'P', 'U'));
        }
        
        if (iError == 0)
        {
            iError = PrimSonidos.PreloadSonido(Base.STR2FLI('P', 'T', 'Z', 'O'));
        }

        return iError; 
    }

    public override void End()
    {
        // Tears down only when the component is ok, so calling End twice or before Init does
        // nothing.
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }

    public override int Attach(CBicho _pb)
    {
        // All setup below runs only when the base attach returns 0; the base result is returned as
        // is.
        int iError = base.Attach(_pb);
        TAngulo tAngPuerta = new TAngulo();
        TVector3 Vb, Vp;
        Vb = new TVector3();
        Vp = new TVector3();
        Vp.Set(0, 0, 0);

        if (iError == 0)
        {
            // Registers the entity in its scenario's list of doors; Detach removes it again.
            if (Globals.g_pMundo.GetGestorEscenarios() != null)
            {
                CDescEscenario pDesc = Misc.GetDescEscenario(m_pBicho.m_nEscenario);
                if (pDesc != null)
                {
                    pDesc.InsertaBichoPuerta(m_pBicho);
                }
            }

            // Marks the entity as a door usable as a passage and gives it m_Info as its door data.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_PUERTA, m_Info);
            m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_TRANSFER);
            m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_TRANSFER_PASAR);

            // The lock-picking spot is worked out only when there is a door graphic; otherwise the
            // entity's own position and sector are used.
            if (m_szAbiFile.Length > 0)
            {
                // Direction along the leaf: the entity angle minus 90 degrees for interior doors
                // and plus 90 for exterior ones.
                if(m_bEnInterior)
                {
                    tAngPuerta.SetResta(_pb.GetAngulo(), TAngulo.c_90_Ang);
                }
                else
                {
                    tAngPuerta.SetSuma(_pb.GetAngulo(), TAngulo.c_90_Ang);
                }

                float fSin, fCos;
                tAngPuerta.SinCos(out fSin, out fCos);
                // Vb runs along the leaf for its full width, so Vp = hinge + Vb is the free edge,
                // where the lock is.
                Vb.Set(m_iAnchoGrafico * fCos, m_iAnchoGrafico * fSin, 0);
			    

                GlobalMembers.AddVector(ref Vp, m_tPosGrafico, Vb);

                // Turns Vb a quarter turn ((x,y) becomes (-y,x) inside and (y,-x) outside) so it
                // points off the face of the leaf.
                if (m_bEnInterior)
                {
                    float fAux;
                    fAux = Vb.x;
                    Vb.x = -Vb.y;
                    Vb.y = fAux;
                }
                else
                {
                    float fAux;
                    fAux = Vb.x;
                    Vb.x = Vb.y;
                    Vb.y = -fAux;
                }

                GlobalMembers.NormalizeVector(ref Vb);
                // Places the spot half the thickness plus 12 units off the face; e.g. thickness 8
                // gives 16 units from the free edge.
                GlobalMembers.ScaleVector(ref Vb, Vb, m_iGrosorGrafico / 2.0f + 12.0f);
                GlobalMembers.AddVector(ref m_Info.m_DesPosForzarCerradura.Posicion, Vp, Vb);
                // Searches for a sector near the entity; if none is found or it cannot be walked
                // on, the entity position is used, otherwise z is set to the floor height there.
                m_Info.m_DesPosForzarCerradura.pSector = _pb.GetSector().GetMapa().FindSectorCercano(_pb.GetPos(), m_Info.m_DesPosForzarCerradura.Posicion, _pb.GetSector());

                if (m_Info.m_DesPosForzarCerradura.pSector == null || !m_Info.m_DesPosForzarCerradura.pSector.EsTransitable())
                {
                    m_Info.m_DesPosForzarCerradura.Posicion = _pb.GetPos();
                    m_Info.m_DesPosForzarCerradura.pSector = _pb.GetSector();
                }
                else
                {
                    m_Info.m_DesPosForzarCerradura.Posicion.z = m_Info.m_DesPosForzarCerradura.pSector.GetAltura(m_Info.m_DesPosForzarCerradura.Posicion);
                }
            }
            else
            {
                m_Info.m_DesPosForzarCerradura.Posicion = _pb.GetPos();
                m_Info.m_DesPosForzarCerradura.pSector = _pb.GetSector();
            }

            // The opening spot is 12 units ahead of the entity along its facing, with the same
            // fallback and floor-height rule as the lock-picking spot.
            m_Info.m_DesPosAbrirPuerta.Posicion = _pb.GetPos();
            float s, c;
            _pb.GetAngulo().SinCos(out s, out c);
            m_Info.m_DesPosAbrirPuerta.Posicion.x += c * 12.0f;
            m_Info.m_DesPosAbrirPuerta.Posicion.y += s * 12.0f;
            m_Info.m_DesPosAbrirPuerta.pSector = _pb.GetSector().GetMapa().FindSectorCercano(_pb.GetPos(), m_Info.m_DesPosAbrirPuerta.Posicion, _pb.GetSector());
            if (m_Info.m_DesPosAbrirPuerta.pSector != null && m_Info.m_DesPosAbrirPuerta.pSector.EsTransitable())
            {
                m_Info.m_DesPosAbrirPuerta.Posicion.z = m_Info.m_DesPosAbrirPuerta.pSector.GetAltura(m_Info.m_DesPosAbrirPuerta.Posicion);
            }
            else
            {
                m_Info.m_DesPosAbrirPuerta.Posicion = _pb.GetPos();
                m_Info.m_DesPosAbrirPuerta.pSector = _pb.GetSector();
            }
        }
        return iError;
    }

    public override void Detach()
    {
        // Undoes Attach and PostInit's ActivaTransfer; m_pBicho is cleared last because every
        // earlier step uses it.
        if (Globals.g_pMundo.GetGestorEscenarios() != null)
        {
            CDescEscenario pDesc = Misc.GetDescEscenario(m_pBicho.m_nEscenario);
            if (pDesc != null)
            {
                pDesc.SacaBichoPuerta(m_pBicho);
            }
        }
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
        m_pBicho.GetFlagsUsable().ClearAll();
        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_TRANSFER);
        Globals.g_pMundo.DesactivaTransfer(m_pBicho);
        m_pBicho = null;
    }

    //Metodos privados de la clase.
    public void BorraVars()
    {
        // Defaults for a fresh Init or before a load; note the door starts closed, unusable
        // (bInutilizada) and breakable until PostInit reads the stored flags.
        m_iEstado = EST_ESPERA_PARA_ABRIR;
        m_iIDZona = 0;
        m_uNumFrames = 0;
        m_pComporHermano = null;
        m_pMiZona = null;

        m_iAnchoGrafico = 0;
        m_iAltoGrafico = 0;
        m_iGrosorGrafico = 0;

        m_uNumAnimadores = 0;

        m_szAbiFile = "";
        m_szAbiDobleFile = "";
        m_szDestruccion = "";
        // uint.MaxValue is the "no map destruction" marker tested in MSG_TE_ABRO_CON_SOPLETE.
        m_iIDDestruccion = uint.MaxValue;
        m_bAnimAbre = true;
        m_bDoble = false;
        m_bEnInterior = false;
        m_bHayMarco = false;
        m_bHaSidoForzada = false;
        m_bInteresanteParaEjecucion = false;
        m_pVolColEspSimple = null;
        m_pVolColEspDoble = null;
        m_uTiempoCerrar = 0;
        m_bGestionarDerribo = false;
        m_bDerribar = false;
        m_bAnimar = true;

        m_iRadioCharco = 0;
        m_vPosCharco = TVector3.Zero;


        m_bGestionarPararAlarma = false;
        m_uTiempoAlarma = 0;
        m_pSonLogAlarma = null;

        m_fAlturaZonaSel = 0;

        m_Info.bOk = false;
        m_Info.wFlags = 0;
        m_Info.pDestSec = null;
        m_Info.DestPos = TVector3.Zero;
        m_Info.Escenario = 0;
        m_Info.bBloqueado = false;
        m_Info.bInutilizada = true;
        m_Info.pHermano = null;
        m_Info.pYo = null;
        m_Info.m_DesPosForzarCerradura.DP_NULL();
        m_Info.m_DesPosAbrirPuerta.DP_NULL();
        m_Info.bHayAnguloCamara = false;
        m_Info.iModoAlEntrar = 0;
        m_Info.bSellada = false;
        m_Info.bCandada = false;
        m_Info.bcerrada = true;
        m_Info.bCerradaConLLave = false;
        m_Info.bForzable = false;
        m_Info.bSoloAgachado = false;
        m_Info.bSoloCanijos = false;
        m_Info.bDerribada = false;
        m_Info.bAlarmarAlForzar = false;
        m_Info.bMejorAnguloForzado = false;
        m_Info.bTipoDerribable = true;
        m_uCantRef = 0;
        
        m_Info.iTipoPuerta =0;
        m_Info.Angulo.SetGrados(0);
        m_tAngAbierta.SetGrados(0);
        m_tAngAnim[ANIMADOR_SIMPLE].SetGrados(0);
        m_tAngAnim[ANIMADOR_DOBLE].SetGrados(0);
        for (uint i = 0; i < NUM_POSICIONES; i++)
        {
            m_atMarco[i] = TVector3.Zero;
        }

        m_bUsarParametrosAntiguos = false;
        m_iAlturaSel = 0;
        m_iAnchuraSel = 0;
        m_iDespAtras = 0;
        m_iDespAltura = 0;
    }

    public void LiberaVars()
    {
        m_TItemHistorial_Iter.Set(m_Historial,true);
        while (!m_TItemHistorial_Iter.IsAtEnd)
        {
            m_TItemHistorial_Iter++;
        }
        m_TItemHistorial_Iter.End();
	    
        // Only interior doors register collision volumes, so only they have volumes to unregister
        // here.
        if (m_bEnInterior)
        {
            if (m_pVolColEspSimple != null)
            {
                Globals.g_pMundo.UnregVolColisionEspecial(m_pVolColEspSimple);
                m_pVolColEspSimple.pVolCol = null;
                m_pVolColEspSimple = null;
            }

            if (m_pVolColEspDoble != null)
            {
                Globals.g_pMundo.UnregVolColisionEspecial(m_pVolColEspDoble);
                m_pVolColEspDoble.pVolCol = null;
                m_pVolColEspDoble = null;
            }
        }
    }

    public override void PostInit()
    {
        // Flags stored for this door's token override the Init defaults for locks, blocking and
        // bInutilizada.
        CFlags pflMods = Globals.g_pMundo.GetModifDatPostInit().GetFlagsPuerta(m_pBicho.GetToken());
        //Leemos los flags que hayan quedado almacenados
        {
            m_Info.bCerradaConLLave = pflMods.IsSetFlagNum((int)EFlagPuerta.EF_CERRADA_CON_LLAVE);
            m_Info.bCandada = pflMods.IsSetFlagNum((int)EFlagPuerta.EF_CERRADA_CON_CANDADO);
            m_Info.bBloqueado = pflMods.IsSetFlagNum((int)EFlagPuerta.EF_BLOQUEADO);
            m_Info.bInutilizada = pflMods.IsSetFlagNum((int)EFlagPuerta.EF_INUTILIZADA);
        }
        // The destruction name can be resolved only now that the entity and its scenario are
        // known.
        if (m_szDestruccion.Length > 0)
        {
            m_iIDDestruccion = Globals.g_pMundo.GetIdDestruccionMapa(m_pBicho.m_nEscenario, m_szDestruccion);
        }

        m_pBicho.SetPintable(true);
        // A zone of radius 30 around the door; Run reads its list of entities to decide on opening
        // and closing.
        m_pMiZona = Globals.g_pMundo.CreaZonaPuerta(m_pBicho.m_nEscenario, m_pBicho.GetPos(), DET_RADIO, 1);
        m_iIDZona = m_pMiZona.GetId();
        m_Info.pYo = m_pBicho;

        //Copiamos los flags
        if(m_pComporHermano != null)
        {
            // Copies sealing, padlock and size limits to the twin only when they are set here;
            // nothing is cleared on the twin.
            if (m_Info.bSellada)
            {
                m_pComporHermano.m_Info.bSellada = true;
            }
            if (m_Info.bCandada)
            {
                m_pComporHermano.m_Info.bCandada = true;
            }
            if (m_Info.bSoloAgachado)
            {
                m_pComporHermano.m_Info.bSoloAgachado = true;
            }
            if (m_Info.bSoloCanijos)
            {
                m_pComporHermano.m_Info.bSoloCanijos = true;
            }
        }
        Globals.g_pMundo.ActivaTransfer(m_pBicho);

        //Inicializamos la posicion del animador, y el de la puerta gemela de la apertura doble.
        TAngulo tAnguloBicho = m_pBicho.GetAngulo();
        // Closed angle: the entity angle plus 180 unless inverted, then 90 degrees back (exterior)
        // or forward (interior). E.g. angle 0, exterior: 180 − 90 = 90 closed, 90 + 90 = 180 open.
        float fAng = tAnguloBicho.GetGrados();
        if((m_Info.wFlags & TInfoPuerta.FL_INVERTIR_ANGULO_APERTURA) == 0)
        {
            fAng += 180;
        }
        TAngulo tAngPta = new TAngulo();
        if (!m_bEnInterior)
        {
            tAngPta.SetGrados(fAng - ANG_APERTURA);
        }
        else
        {
            tAngPta.SetGrados(fAng + ANG_APERTURA);
        }
        m_tAngAbierta.SetGrados(tAngPta.GetGrados() + ANG_APERTURA);

        // Animators exist only with a door graphic; both leaves start at the same closed angle,
        // and the second leaf's polygon is mirrored in init_vol_render.
        if (m_szAbiFile.Length > 0)
        {
            m_Animadores[ANIMADOR_SIMPLE].Init(m_pBicho.m_nEscenario, m_szAbiFile, null,
                                               m_pBicho.GetToken(), (m_bEnInterior ? ETipoVisualDinamico.TVD_FONDO : ETipoVisualDinamico.TVD_NORMAL));
            m_Animadores[ANIMADOR_SIMPLE].SetAngulo(tAngPta);
            m_Animadores[ANIMADOR_SIMPLE].SetPosicion(m_tPosGrafico);

            if (m_bDoble)
            {
                if (m_szAbiDobleFile.Length == 0)
                {
                    m_szAbiDobleFile = m_szAbiFile;
                }
                m_Animadores[ANIMADOR_DOBLE].Init(m_pBicho.m_nEscenario, m_szAbiDobleFile, null,
                                                  m_pBicho.GetToken(), (m_bEnInterior ? ETipoVisualDinamico.TVD_FONDO : ETipoVisualDinamico.TVD_NORMAL));
                m_Animadores[ANIMADOR_DOBLE].SetAngulo(tAngPta);
                m_Animadores[ANIMADOR_DOBLE].SetPosicion(m_tPosGraficoDoble);
            }
            // Shape first, then stop, then masks, because ConfigureAbiInstances uses the already
            // initialised animators.
            init_vol_render(m_iAnchoGrafico, m_iAltoGrafico, m_iGrosorGrafico);
            set_anim_quieto(true);
            ConfigureAbiInstances();
        }
        // Stored even without a graphic, so the saved angles stay consistent.
        m_tAngAnim[ANIMADOR_SIMPLE] = tAngPta;
        m_tAngAnim[ANIMADOR_DOBLE] = tAngPta;

        //Zonas de seleccion
        {
            CZonaSeleccion pZonaSeleccion;
            // Chooses between a puddle zone and an extruded line along the door for selecting it.
            if (m_iRadioCharco != 0)
            {
                pZonaSeleccion = new CZonaSelCharco();
                if(pZonaSeleccion != null)
                {
                    ((CZonaSelCharco)pZonaSeleccion).Init_SinMsb(m_iRadioCharco);
                    ((CZonaSelCharco)pZonaSeleccion).SetPosFijada(m_vPosCharco);
                }
            }
            else
            {
                pZonaSeleccion = new CZonaSelLinExtru();
                if(pZonaSeleccion != null)
                {
                    if(m_bUsarParametrosAntiguos)
                    {
                        ((CZonaSelLinExtru)pZonaSeleccion).Init(this.m_iAlturaSel, this.m_iAnchuraSel, this.m_iAnchuraSel, this.m_iDespAltura, this.m_iDespAtras, this.m_pBicho.GetAngulo(), this.m_bEnInterior == false);
                    }
                    else
                    {
                        // Projects the entity position onto the doorway line from the hinge, one
                        // leaf wide or two for a double door, and splits that width at the
                        // projected point.
                        bool bHayQueInvertirAng = ((m_Info.wFlags & TInfoPuerta.FL_INVERTIR_ANGULO_APERTURA) != 0);
                        TAngulo tAngAng = new TAngulo();
                        // The line runs 90 degrees off the entity angle, backwards for
                        // non-inverted interior doors and forwards otherwise.
                        tAngAng.SetGrados(this.m_pBicho.GetAngulo().GetGrados() + ((bHayQueInvertirAng == false && this.m_bEnInterior == true) ? -90.0f : ANG_APERTURA));
                        
                        {
                            TVector3 PunExtremo = new TVector3();
                            float fAltoBase;
                            fAltoBase = m_bDoble ? (m_iAnchoGrafico * 2) : m_iAnchoGrafico;
                            float fSeno, fCoseno;
                            tAngAng.SinCos(out fSeno, out fCoseno);
                            PunExtremo.x = m_tPosGrafico.x + fCoseno * fAltoBase;
                            PunExtremo.y = m_tPosGrafico.y + fSeno * fAltoBase;
                            PunExtremo.z = m_tPosGrafico.z;

                            TVector3 PosBicho = m_pBicho.GetPos();
                            float pLambda = 0, pDistSalida = 0;
                            float pix = PunExtremo.x -m_tPosGrafico.x;
                            float piy = PunExtremo.y -m_tPosGrafico.y;
                            Geometry.geom2d_project_point_on_line(PosBicho.x, PosBicho.y, m_tPosGrafico.x, m_tPosGrafico.y, pix, piy, ref pLambda, ref pDistSalida);

                            TVector3 PosSalidaNueva = new TVector3();
                            // Example: width 40, single exterior leaf, lambda 0.25 puts the point
                            // 10 units from the hinge, giving a free width of 10 and a selection
                            // width of 30; interior doors swap the two.
                            PosSalidaNueva.x = m_tPosGrafico.x + pLambda * pix;
                            PosSalidaNueva.y = m_tPosGrafico.y + pLambda * piy;
                            PosSalidaNueva.z = m_tPosGrafico.z;

                            float fAnchoSeleccion = (m_bEnInterior ? GlobalMembers.DistVector(m_tPosGrafico, PosSalidaNueva) : GlobalMembers.DistVector(PosSalidaNueva, PunExtremo));
                            float fAnchoLibre     = (m_bEnInterior ? GlobalMembers.DistVector(PosSalidaNueva, PunExtremo) : GlobalMembers.DistVector(m_tPosGrafico, PosSalidaNueva));

                            ((CZonaSelLinExtru)pZonaSeleccion).Init(this.m_iAltoGrafico, fAnchoLibre, fAnchoSeleccion, this.m_fAlturaZonaSel, (bHayQueInvertirAng == false && this.m_bEnInterior == true) ? pDistSalida : -pDistSalida, this.m_pBicho.GetAngulo(), this.m_bEnInterior == false);
                        }
                    }
                }
            }
            // The door is put in the selectable list only when the stored flags say it is usable.
            if(pZonaSeleccion != null)
            {
                m_pBicho.SetZonaSeleccion(pZonaSeleccion);
                if(!m_Info.bInutilizada)
                {
                    Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)ELO_Listas.ELO_SELECCIONABLE, true);
                }
            }
        }
        // Last step, because the volumes need the animator angles and the entity's sector.
        registra_volcol_especiales();
    }

    public override void PostCarga()
    {
        // After a load, hands m_Info back to the entity and restores the leaf angles from
        // m_tAngAnim, since animation is not stored.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_PUERTA, m_Info);
        
        if (animadores_estan_ok())
        {
            m_Animadores[ANIMADOR_SIMPLE].SetAngulo(m_tAngAnim[ANIMADOR_SIMPLE]);
            if (m_bDoble)
            {
                m_Animadores[ANIMADOR_DOBLE].SetAngulo(m_tAngAnim[ANIMADOR_DOBLE]);
            }
            ConfigureAbiInstances();
        }
        // The zone and twin pointers are not saved; they are found again through the saved zone id
        // and m_Info.pHermano.
        m_pMiZona = Globals.g_pMundo.GetZonaPuertaPorId(m_iIDZona);
        if( m_Info.pHermano != null)
        {
            m_pComporHermano = (CComporPuerta)m_Info.pHermano.GetCompor();
        }

        // Collision volumes are not saved either, so they are built again here.
        registra_volcol_especiales();
    }

    public override void Run()
    {
        // A broken-down door does nothing each tick except count down its alarm.
        if(m_iEstado != EST_PUERTA_DERRIBADA)
        {
            // History ages first, then the handler for the current state, then the break-down
            // check, and the animators advance last with the angles set this tick.
            run_gestiona_historial();
            switch(m_iEstado)
            {
                case EST_ESPERA_PARA_ABRIR:
                    run_gestiona_abrir_puerta();
                    break;
                case EST_ESPERA_PARA_CERRAR:
                    run_gestiona_cerrar_puerta();
                    break;
                case EST_ANIMANDO_PUERTA:
                    run_animacion_puerta();
                    break;
                case EST_ANIMANDO_PUERTA_AL_FORZAR:
                    run_animacion_puerta_al_forzar();
                    break;
            }
            if(m_bGestionarDerribo)
            {
                run_gestiona_derribar_puerta();
            }
            run_animadores();
        }
        if(m_bGestionarPararAlarma)
        {
            run_gestiona_parar_alarma();
        }
    }

    public override void RecibeMensaje(int _msg, object _param)
    {
        TMensaje msg = (TMensaje)_msg;
        switch (msg)
        {
            // Entities that have passed through are kept in the history for TIEMPO_BICHO_VISIBLE
            // ticks.
            case TMensaje.MSG_TRANSFER_USADO:
            {
                add_bicho_historial((CBicho)_param);
            }
            break;
            // Links the twin; both the entity and its component are kept.
            case TMensaje.MSG_SET_HERMANO:
            {
                m_Info.pHermano = (CBicho)_param;
                m_pComporHermano = (CComporPuerta)m_Info.pHermano.GetCompor();
            }
            break;
            // Unseals both leaves, triggers the map destruction if one was named, and refreshes
            // path-finding.
            case TMensaje.MSG_TE_ABRO_CON_SOPLETE:
            {
                m_Info.bSellada = false;
                if(m_pComporHermano != null)
                {
                    m_pComporHermano.m_Info.bSellada = false;
                }
                if(m_iIDDestruccion != uint.MaxValue)
                {
                    Globals.g_pMundo.ActivaDestruccionMapa(m_pBicho.m_nEscenario, m_iIDDestruccion, true);
                }
                m_Info.check_pf_anula_cache();
            }
            break;
            // Opening the padlock also clears sealing on both leaves.
            case TMensaje.MSG_ABRE_CANDADO:
            {
                m_Info.bCandada = false;
                m_Info.bSellada = false;
                if (m_pComporHermano != null)
                {
                    m_pComporHermano.m_Info.bCandada = false;
                    m_pComporHermano.m_Info.bSellada = false;
                }
                m_Info.check_pf_anula_cache();
            }
            break;
            case TMensaje.MSG_FUERZA_CERRADURA:
            {
                // Only a key-locked forcible door reacts; both leaves are forced and cached paths
                // are dropped.
                if (m_Info.bCerradaConLLave && m_Info.bForzable)
                {
                    FuerzaPuerta();
                    if (m_pComporHermano != null)
                    {
                        m_pComporHermano.FuerzaPuerta();
                    }
                    PathFinder.PF_AnulaCache();
                }
            }
            break;
            case TMensaje.MSG_TE_DERRIBO:
            {
                // With no break-down attempt in progress the door falls at once; during one, the
                // flag makes run_gestiona_derribar_puerta knock it down on the next tick.
                if (!m_bGestionarDerribo)
                {
                    DerribaPuerta();
                    if (m_pComporHermano != null)
                    {
                        m_pComporHermano.DerribaPuerta();
                    }
                    PathFinder.PF_AnulaCache();
                }
                else
                {
                    m_bDerribar = true;
                }
            }
            break;
            case TMensaje.MSG_ERES_IMPACTADO:
            {
                TMsgImpacto pMsg = (TMsgImpacto)_param;
                // Only explosion impacts knock the door down; an explosion effect is drawn at the
                // twin's position.
                if (pMsg != null && pMsg.pImpacto != null && pMsg.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION)
                {
                    DerribaPuerta();
                    if (m_pComporHermano != null)
                    {
                        m_pComporHermano.DerribaPuerta();
                        Globals.g_pMundo.InsertaExplosionGrafica(m_pComporHermano.m_pBicho.GetPos(), m_pComporHermano.m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_EXPLOSION_VENTANA);
                    }
                    PathFinder.PF_AnulaCache();
                }
            }
            break;
            case TMensaje.MSG_TIENEN_INTENCION_DE_PASAR:
            {
                // Keeps the door in the interest list while someone means to pass; the count is
                // later used to decide when to remove it.
                if ((m_pBicho.GetEstadoListas().GetFlags() & (uint)ELO_Listas.ELO_COMPROBAR_INTERESANTE) == 0)
                {
                    Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)ELO_Listas.ELO_COMPROBAR_INTERESANTE, true);
                }
                m_uCantRef++;
            }
            break;
            case TMensaje.MSG_DEJAN_DE_TENER_INTENCION_DE_PASAR:
            {
                // Never goes below 0 if unmatched messages arrive.
                if (m_uCantRef > 0)
                    m_uCantRef--;
            }
            break;
        }
    }

    public void AbrePuerta(bool _bAbre)
    {
        // Opens (true) or closes (false); the state changes even if the animators are not ok, and
        // run_animacion_puerta then ends the swing on the next tick.
        m_bAnimAbre = _bAbre;
        SetEstado(EST_ANIMANDO_PUERTA);
        // 12 steps normally, 10 after forcing.
        m_uNumFrames = (uint)(m_bHaSidoForzada ? NUM_FRAMES_FORZADA: NUM_FRAMES);
        uint fliPta = Base.STR2FLI('A', 'B', 'P', 'T');
        if (!_bAbre)
        {
            fliPta = Base.STR2FLI('C', 'E', 'P', 'U');
        }
        if (animadores_estan_ok())
        {
            // The sound and the animator start only when every animator is ready.
            float vol = Globals.g_pMundo.GetDescEscenario(m_pBicho.m_nEscenario).Is2D() ? VOL_MITAD_DEFECTO : 0.75f;
            PrimSonidos.PlaySonidoFisicoPos(fliPta, m_pBicho.GetPos(), m_pBicho.m_nEscenario, null, vol);
            set_anim_quieto(false);
        }
    }

    public void DerribaPuerta()
    {
        // Clears every lock so the door stays passable, and sets the broken-down state so Run
        // stops animating it.
        m_Info.bDerribada = true;
        m_Info.bcerrada = false;
        m_Info.bSellada = false;
        m_Info.bCandada = false;
        m_Info.bForzable = false;
        m_Info.bCerradaConLLave = false;
        SetEstado(EST_PUERTA_DERRIBADA);
        // Snaps the leaves to the open angle with no animation; the second leaf gets the same
        // angle plus 180, as its polygon points the other way.
        if (animadores_estan_ok())
        {	
            set_anim_quieto(false);
            m_Animadores[ANIMADOR_SIMPLE].SetAngulo(m_tAngAbierta);
            m_tAngAnim[ANIMADOR_SIMPLE] = m_tAngAbierta;
            // Interior collision volumes follow the new angles.
            if (m_bEnInterior)
            {
                m_pVolColEspSimple.tAng.CopyFrom(m_tAngAbierta);
            }
            if (m_bDoble)
            {
                TAngulo tAngGemela = new TAngulo();
                tAngGemela.SetGrados(m_tAngAbierta.GetGrados() + 180.0f);
                m_Animadores[ANIMADOR_DOBLE].SetAngulo(tAngGemela);
                m_tAngAnim[ANIMADOR_DOBLE] = tAngGemela;
                if (m_bEnInterior)
                {
                    m_pVolColEspDoble.tAng.CopyFrom(tAngGemela);
                }
            }
            set_anim_quieto(true);
        }
    }
    
    public void FuerzaPuerta()
    {
        // Stays in the interest list while the forcing swing plays.
        if ((m_pBicho.GetEstadoListas().GetFlags() & (uint)ELO_Listas.ELO_COMPROBAR_INTERESANTE) == 0)
        {
            Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)ELO_Listas.ELO_COMPROBAR_INTERESANTE, true);
        }
        m_Info.bCerradaConLLave = false;
        m_Info.bForzable = false;
        m_bHaSidoForzada = true;
        SetEstado(EST_ANIMANDO_PUERTA_AL_FORZAR);
        // Two steps of 7.5 give the 15 degree forced gap described at NUM_FRAMES_FORZADA.
        m_uNumFrames = 2;
        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'B', 'P', 'T'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, null, 0.75f);
        if (animadores_estan_ok())
        {
            set_anim_quieto(false);
        }
        // A looped alarm starts at the door; run_gestiona_parar_alarma stops it after
        // m_uTiempoAlarma ticks.
        if (m_Info.bAlarmarAlForzar)
        {
            PrimSonidos.PlaySonidoFisicoYLogicoBuclado(m_uFliAlarma, ref m_pSonLogAlarma, ref m_uIDSonidoAlarma,
                                                       m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho, 1);
            m_bGestionarPararAlarma = true;
        }
    }
	
    public CZonaPuerta GetZonaPuerta()
    {
        return m_pMiZona;
    }

    public int GetNumAnimadores()
    {
        // 1 or 2 after Init.
        return (int)m_uNumAnimadores;
    }

    public CAnimChumis GetAnimador(uint uAnimador)
    {
        // The index must be below MAX_ANIMADORES.
        return m_Animadores[uAnimador];
    }

    private void SetEstado(int iEstado)
    {
        // Active states register the entity as interesting for execution and waiting to open
        // unregisters it; the broken-down state leaves the registration as it is.
        switch(iEstado)
        {
            case EST_ESPERA_PARA_ABRIR:
            {
                if (m_bInteresanteParaEjecucion)
                {
                    Globals.g_pMundo.HazBichoNoInteresanteParaEjecucion(m_pBicho);
                    m_bInteresanteParaEjecucion = false;
                }
            }
            break;
            case EST_ESPERA_PARA_CERRAR:
            case EST_ANIMANDO_PUERTA:
            case EST_ANIMANDO_PUERTA_AL_FORZAR:
            {
                if (!m_bInteresanteParaEjecucion)
                {
                    Globals.g_pMundo.HazBichoInteresanteParaEjecucion(m_pBicho);
                    m_bInteresanteParaEjecucion = true;
                }
            }
            break;
        }
        m_iEstado = iEstado;
    }

    private string GetLitEstado()
    {
        // The broken-down state has no label and comes out as EST_DESCONOCIDO.
        string szRes = "EST_DESCONOCIDO";
        switch (m_iEstado)
        {
            case EST_ESPERA_PARA_ABRIR:	
                szRes = "EST_ESPERA_PARA_ABRIR";
            break;		
            case EST_ESPERA_PARA_CERRAR:
                szRes = "EST_ESPERA_PARA_CERRAR";
            break;		
            case EST_ANIMANDO_PUERTA:	
                szRes = "EST_ANIMANDO_PUERTA";
            break;		
            case EST_ANIMANDO_PUERTA_AL_FORZAR:
                szRes = "EST_ANIMANDO_PUERTA_AL_FORZAR";
            break;		
        }
        return szRes;
    }
	
    private void add_bicho_historial(CBicho _pb)
    {
        // A new entity gets an entry and is added to the visible list; every use resets its age to
        // 0, so each pass keeps it visible for 50 more ticks.
        TItemHistorial pItem;
        pItem = find_item_historial(_pb);
        if (pItem == null) //El bicho es nuevo.
        {
            pItem = new TItemHistorial();
            // The first entry puts the door in the history list so its entries get aged.
            if (m_Historial.Cuenta() == 0) //No habia items antes en el historial.
            {
                //Metemos a la puerta dentro de la lista de bichos con historial.
                //La ponemos en la lista de historial.
                Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)ELO_Listas.ELO_CON_HISTORIAL, true);
            }
            m_Historial.InsUltimo(pItem);//insertamos el nuevo bicho con historial.
            m_Info.Visibles.InsUltimo(_pb);
            pItem.pBicho = _pb;
        }
        pItem.iHaceCuanto = 0;
    }

    private CComporPuerta.TItemHistorial find_item_historial(CBicho _pb)
    {
        // Linear search by entity; End is called before the early return because the iterator is
        // shared.
        m_TItemHistorial_Iter.Set(m_Historial, true);
        while(!m_TItemHistorial_Iter.IsAtEnd)
        {
            TItemHistorial pItem = (TItemHistorial)m_TItemHistorial_Iter;
            if(pItem.pBicho == _pb)
            {
                m_TItemHistorial_Iter.End();
                return pItem;
            }
            m_TItemHistorial_Iter++;
        }
        m_TItemHistorial_Iter.End();
	    
        return null;
    }

    private bool alguien_quiere_pasar(ref int _iUsoPuerta, ref CBicho _pPasador)
    {
        // Stops at the first entity in the zone that plans to use this very door to pass or to
        // break it down, and reports that entity and its use.
        bool bRes = false;
        m_CBicho_Iter.Set(m_pMiZona.GetListaBichos(), true);
        while(!bRes && !m_CBicho_Iter.IsAtEnd)
        {
            CBicho pb = (CBicho)m_CBicho_Iter;
            CBicho.TUsoTransfer elUso = CBicho.TUsoTransfer.UTR_NULO;
            CBicho elBicho = null;
            pb.GetQueTransferUsare(ref elBicho, ref elUso);
            if (elBicho == m_pBicho)//Necesitamos este objeto en concreto.
            {
                if (elUso == CBicho.TUsoTransfer.UTR_PASAR || elUso == CBicho.TUsoTransfer.UTR_DERRIBAR)
                {
                    _pPasador = pb;
                    _iUsoPuerta = (int)elUso;
                    bRes = true;
                }
            }
            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();
        return bRes;
    }
    /// <summary>
    /// Builds the leaf's box as a rectangle in hinge-local coordinates: width 40 and thickness 8
    /// give (0,-4), (40,-4), (40,4), (0,4), with height as its extrusion.
    /// </summary>
    private void init_vol_render(float _fAnchoGrafico, float _fAltoGrafico, float _fGrosorGrafico)
    {
        //Inicialmente la puerta no se ha movido del sitio y la posicion de los vertices, es la siguiente
        TVector2[] atVertices = new TVector2[] { new TVector2() { x = 0, y = 0 }, 
                                                 new TVector2() { x = 1.0f, y = 0 }, 
                                                 new TVector2() { x = 1.0f, y = 0 }, 
                                                 new TVector2() { x = 0, y = 0 } };

        //Ajustamos la geometria, segun los campos leidos:
        float fMitadGrosor = _fGrosorGrafico / 2.0f;
        atVertices[2].y =  fMitadGrosor;
        atVertices[3].y =  fMitadGrosor;
        atVertices[0].y = -fMitadGrosor;
        atVertices[1].y = -fMitadGrosor;
        atVertices[1].x *= _fAnchoGrafico;
        atVertices[2].x *= _fAnchoGrafico;

        m_Animadores[ANIMADOR_SIMPLE].InitVolPoligono(4, atVertices, _fAltoGrafico);

        // The second leaf's x is mirrored and every y flipped, giving (0,4), (-40,4), (-40,-4),
        // (0,-4); the double flip keeps the same winding as the first leaf.
        if (m_bDoble)
        {
            atVertices[1].x *= -1.0f;
            atVertices[2].x *= -1.0f;
            atVertices[0].y *= -1.0f;
            atVertices[1].y *= -1.0f;
            atVertices[2].y *= -1.0f;
            atVertices[3].y *= -1.0f;
    		
            m_Animadores[ANIMADOR_DOBLE].InitVolPoligono(4, atVertices, _fAltoGrafico);
        }        
    }
    
    //Estos tres son de propositos generales y se usan en las funciones anteriores.
    private void set_anim_quieto(bool _bQuieto)
    {
        // Applies to every animator in use.
        for (uint iCont = 0; iCont < m_uNumAnimadores; iCont++)
        {
            m_Animadores[iCont].SetAnimQuieto(_bQuieto);
        }
    }

    private bool animadores_estan_ok()
    {
        bool bRes = true;
        // Stops at the first animator that is not ok.
        for (uint iCont = 0; bRes && iCont < m_uNumAnimadores; iCont++)
        {
            bRes = m_Animadores[iCont].IsOk();
        }
        return bRes;
    }

    private void run_gestiona_historial()
    {
        // Each tick an entry ages by one; one that reached 50 is removed from the history and from
        // the visible list, so an entry refreshed at 0 leaves on the 51st tick.
        if (m_Historial.Cuenta() != 0)//Si alguien ha usado la puerta 
        {
            m_TItemHistorial_Iter.Set(m_Historial, true);
            while (!m_TItemHistorial_Iter.IsAtEnd)
            {
                TItemHistorial pItem = (TItemHistorial)m_TItemHistorial_Iter;
                if (pItem.iHaceCuanto == TIEMPO_BICHO_VISIBLE)
                {
                    m_Info.Visibles.Saca(pItem.pBicho);
                    pItem = null;
                    m_TItemHistorial_Iter.BorraAct();
                }
                else
                {
                    pItem.iHaceCuanto++;
                    m_TItemHistorial_Iter++;
                }
            }
            m_TItemHistorial_Iter.End();
            // With no history left the door leaves the history list, and it leaves the interest
            // list only if it is idle and no one plans to pass.
            if (m_Historial.Cuenta() == 0)
            {
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)ELO_Listas.ELO_CON_HISTORIAL, true);
                if (m_iEstado == EST_ESPERA_PARA_ABRIR && m_uCantRef == 0)
                {
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)ELO_Listas.ELO_COMPROBAR_INTERESANTE, true);
                }
            }
        }
    }
    private void run_animacion_puerta()
    {
        // Each step reads the animator's current angle, adds 7.5 (opening) or subtracts it
        // (closing) for the first leaf, does the reverse for the second, and pushes it to the
        // animator and any interior volume.
        if (m_bAnimar && animadores_estan_ok())
        {
            if (m_uNumFrames != 0)
            {
                m_uNumFrames--;
                for (uint i = 0; i < m_uNumAnimadores; i++)
                {
                    m_tAngAnim[i] = m_Animadores[i].GetAngulo();
                    float fAngAnim = m_tAngAnim[i].GetGrados();
                    if (i == ANIMADOR_SIMPLE)
                    {
                        float fDeltaAnim = m_bAnimAbre ? +DELTA_ANGULO : -DELTA_ANGULO;
                        fAngAnim += fDeltaAnim;
                        m_tAngAnim[ANIMADOR_SIMPLE].SetGrados(fAngAnim);
                        if(m_bEnInterior)
                        {
                            m_pVolColEspSimple.tAng.CopyFrom(m_tAngAnim[i]);
                        }
                    }
                    else
                    {
                        float fDeltaAnim = m_bAnimAbre ? -DELTA_ANGULO : +DELTA_ANGULO;
                        fAngAnim += fDeltaAnim;
                        m_tAngAnim[ANIMADOR_DOBLE].SetGrados(fAngAnim);
                        if(m_bEnInterior)
                        {
                            m_pVolColEspDoble.tAng.CopyFrom(m_tAngAnim[i]);
                        }
                    }
                    m_Animadores[i].SetAngulo(m_tAngAnim[i]);
                }
            }
            else
            {
                // Swing finished: the animators stop. An opening waits up to 30 ticks to close and
                // marks the door open; a closing marks it closed and plays the closing sound.
                set_anim_quieto(true);
                if (m_bAnimAbre)
                {
                    SetEstado(EST_ESPERA_PARA_CERRAR);
                    m_uTiempoCerrar = TIEMPO_PARA_CERRAR;
                    m_Info.bcerrada = false;
                }
                else
                {
                    SetEstado(EST_ESPERA_PARA_ABRIR);
                    m_Info.bcerrada = true;
                    float vol = Globals.g_pMundo.GetDescEscenario(m_pBicho.m_nEscenario).Is2D() ? VOL_MITAD_DEFECTO : 0.75f;
                    PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('P', 'T', 'Z', 'O'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, null, vol);
                    // Leaves the interest list only if there is no history and no one plans to
                    // pass.
                    if (m_Historial.Cuenta() == 0 && m_uCantRef == 0)
                    {
                        Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)ELO_Listas.ELO_COMPROBAR_INTERESANTE, true);
                    }
                }
            }
        }
        else
        {
            // Without animation the door is treated as closed at once.
            SetEstado(EST_ESPERA_PARA_ABRIR);
            m_Info.bcerrada = true;
        }
    }
    private void run_animacion_puerta_al_forzar()
    {
        // Same stepping as run_animacion_puerta but always in the opening direction; at the end
        // the door goes back to waiting to open without touching bcerrada.
        if (m_bAnimar && animadores_estan_ok())
        {
            if (m_uNumFrames != 0)
            {
                m_uNumFrames--;
                for (uint i = 0; i < m_uNumAnimadores; i++)
                {
                    m_tAngAnim[i] = m_Animadores[i].GetAngulo();
                    float fAngAnim = m_tAngAnim[i].GetGrados();
                    if (i == ANIMADOR_SIMPLE)
                    {
                        fAngAnim += DELTA_ANGULO;
                        m_tAngAnim[ANIMADOR_SIMPLE].SetGrados(fAngAnim);
                        if(m_bEnInterior)
                        {
                            m_pVolColEspSimple.tAng.CopyFrom(m_tAngAnim[i]);
                        }
                    }
                    else
                    {
                        fAngAnim -= DELTA_ANGULO;
                        m_tAngAnim[ANIMADOR_DOBLE].SetGrados(fAngAnim);
                        if(m_bEnInterior)
                        {
                            m_pVolColEspDoble.tAng.CopyFrom(m_tAngAnim[i]);
                        }
                    }
                    m_Animadores[i].SetAngulo(m_tAngAnim[i]);
                }
            }
            else
            {
                SetEstado(EST_ESPERA_PARA_ABRIR);
                if (m_Historial.Cuenta() == 0 && m_uCantRef == 0)
                {
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)ELO_Listas.ELO_COMPROBAR_INTERESANTE, true);
                }
            }
        }
        else
        {
            SetEstado(EST_ESPERA_PARA_ABRIR);
            if (m_Historial.Cuenta() == 0 && m_uCantRef == 0)
            {
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)ELO_Listas.ELO_COMPROBAR_INTERESANTE, true);
            }
        }
    }

    private void run_gestiona_abrir_puerta()
    {
        // Sealed or padlocked doors ignore the zone; otherwise the first entity wanting to pass
        // opens both leaves, and one wanting to break in starts the break-down watch.
        if (m_bAnimar)
        {
            int iUsoPuerta = 0;
            CBicho pPasador = null;
            if (!m_Info.bSellada && !m_Info.bCandada && m_pMiZona.HayAlguien() && alguien_quiere_pasar(ref iUsoPuerta, ref pPasador))
            {
                switch((CBicho.TUsoTransfer)iUsoPuerta)
                {
                    case CBicho.TUsoTransfer.UTR_PASAR:
                    {
                        AbrePuerta(true);
                        if(m_pComporHermano != null)
                        {
                            m_pComporHermano.AbrePuerta(true);
                        }
                    }
                    break;
                    case CBicho.TUsoTransfer.UTR_DERRIBAR:
                    {
                        // Tells that entity's motor it is breaking the door down; the door itself
                        // falls only when MSG_TE_DERRIBO arrives.
                        m_bGestionarDerribo = true;
                        pPasador.GetMotor().SetDerribandoPuerta();
                    }
                    break;
                }    
            }
        }
    }
    private void run_gestiona_cerrar_puerta()
    {
        if (m_bAnimar)
        {
            // Si llega al maximo del tiempo que esta dispuesta a esperar, con quien tiene al lado o sin nadie, ciera la puerta
            CZonaPuerta pOtraZonaPuerta = m_pComporHermano != null ? m_pComporHermano.GetZonaPuerta() : null;
            // Closes when the timer is spent, or when nobody is in this zone and there is no twin
            // zone, or when both zones are empty; only the second check also closes the twin.
            if(m_uTiempoCerrar == 0 || (pOtraZonaPuerta == null && !m_pMiZona.HayAlguien()))
            {
                AbrePuerta(false);
            }

            //Comprueba si hay alguien en la otra zona
            if (m_uTiempoCerrar == 0 || (pOtraZonaPuerta != null && !pOtraZonaPuerta.HayAlguien() && !m_pMiZona.HayAlguien()))
            {
                AbrePuerta(false);
                if(m_pComporHermano != null)
                {
                    m_pComporHermano.AbrePuerta(false);
                }
            }
            // The timer counts down after the checks, so from 30 it is 0 on the 31st tick.
            if (m_uTiempoCerrar != 0)
            {
                m_uTiempoCerrar--;
            }
        }
    }
    private void run_gestiona_derribar_puerta()
    {
        // Without a pending break-down message the watch ends as soon as no one in the zone is
        // still trying to break the door down.
        if (!m_bDerribar)
        {
            int iUsoPuerta=0;
            CBicho pPasador = null;
            if (!alguien_quiere_pasar(ref iUsoPuerta, ref pPasador) || iUsoPuerta != (int)CBicho.TUsoTransfer.UTR_DERRIBAR)
            {
                m_bGestionarDerribo = false;
            }
        }
        else
        {
            // The message arrived during the watch, so both leaves fall now.
            DerribaPuerta();
            if (m_pComporHermano != null)
            {
                m_pComporHermano.DerribaPuerta();
            }
            PathFinder.PF_AnulaCache();
        }
    }

    private void run_gestiona_parar_alarma()
    {
        // Counts one per tick and stops the looped alarm when it reaches 0.
        if (m_uTiempoAlarma != 0)
        {
            m_uTiempoAlarma--;
            if (m_uTiempoAlarma == 0)
            {
                m_bGestionarPararAlarma = false;
                PrimSonidos.StopSonidoFisicoYLogicoBuclado(m_pSonLogAlarma, m_uIDSonidoAlarma);
            }
        }
    }

    private void run_animadores()
    {
        // Animators advance only when all of them are ready.
        if(animadores_estan_ok())
        {
            for(uint i = 0; i < m_uNumAnimadores; i++)
            {
                m_Animadores[i].Run();
            }
        }
    }

    private void registra_volcol_especiales()
    {
        // Only interior doors get collision volumes, and only when their animators are ready.
        if(m_bEnInterior)
        {
            if(animadores_estan_ok())
            {
                float fMitadGrosor = GROSOR_VOLCOL;
                float fAncho = m_iAnchoGrafico;
                m_pVolColEspSimple = new TVolColEspecial();
                if (m_pVolColEspSimple != null)
                {
                    CVolColisionPoligonal pVolCol = new CVolColisionPoligonal();
                    if (pVolCol != null)
                    {
                        TVector2[] atVertices = new TVector2[4];
                        // Local polygon from 5 behind the hinge to the free edge minus 1, 8 thick:
                        // width 40 gives x from -5 to 39 and y from -4 to 4.
                        atVertices[3] = new TVector2(-HOLGURA_BISAGRA, -fMitadGrosor);
                        atVertices[2] = new TVector2(fAncho-REBAJADO_PUERTA, -fMitadGrosor);
                        atVertices[1] = new TVector2(fAncho-REBAJADO_PUERTA, +fMitadGrosor);
                        atVertices[0] = new TVector2(-HOLGURA_BISAGRA, +fMitadGrosor);
                        pVolCol.Init(m_iAltoGrafico, 4, atVertices);
                        pVolCol.GetPolyMundo(m_tPosGrafico, m_Animadores[ANIMADOR_SIMPLE].GetAngulo());
                        m_pVolColEspSimple.pVolCol = pVolCol;
                        m_pVolColEspSimple.vPos = m_tPosGrafico;
                        m_pVolColEspSimple.tAng.CopyFrom(m_Animadores[ANIMADOR_SIMPLE].GetAngulo());
                        // The main sector is the one nearest the hinge, searched from the entity;
                        // the entity's position and sector serve as the secondary ones.
                        m_pVolColEspSimple.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), m_tPosGrafico, m_pBicho.GetSector());
                        m_pVolColEspSimple.vPosSecundaria = m_pBicho.GetPos();
                        m_pVolColEspSimple.pSectorSecundario = m_pBicho.GetSector();
                        m_pVolColEspSimple.SetFlags((uint)TVolColEspecial.EFlags.FL_CHOCABLE);
                        Globals.g_pMundo.RegVolColisionEspecial(m_pVolColEspSimple);
                    }
                }

                // The second leaf's polygon is mirrored: width 40 gives x from -39 to 5.
                if (m_bDoble)
                {
                    m_pVolColEspDoble = new TVolColEspecial();
                    if (m_pVolColEspDoble != null)
                    {
                        CVolColisionPoligonal pVolCol = new CVolColisionPoligonal();
                        if (pVolCol != null)
                        {
                            TVector2[] atVertices = new TVector2[4];
                            atVertices[3] = new TVector2(-fAncho+REBAJADO_PUERTA, -fMitadGrosor);
                            atVertices[2] = new TVector2(+HOLGURA_BISAGRA, -fMitadGrosor);
                            atVertices[1] = new TVector2(+HOLGURA_BISAGRA, fMitadGrosor);
                            atVertices[0] = new TVector2(-fAncho+REBAJADO_PUERTA, +fMitadGrosor);
                            pVolCol.Init(m_iAltoGrafico, 4, atVertices);
                            pVolCol.GetPolyMundo(m_tPosGraficoDoble, m_Animadores[ANIMADOR_DOBLE].GetAngulo()).IsInside(new TVector2(m_pBicho.GetPos().x, m_pBicho.GetPos().y));
                            m_pVolColEspDoble.pVolCol = pVolCol;
                            m_pVolColEspDoble.vPos = m_tPosGraficoDoble;
                            m_pVolColEspDoble.tAng.CopyFrom(m_Animadores[ANIMADOR_DOBLE].GetAngulo());
                            m_pVolColEspDoble.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), m_tPosGraficoDoble, m_pBicho.GetSector());
                            m_pVolColEspDoble.vPosSecundaria = m_pBicho.GetPos();
                            m_pVolColEspDoble.pSectorSecundario = m_pBicho.GetSector();
                            m_pVolColEspDoble.SetFlags((uint)TVolColEspecial.EFlags.FL_CHOCABLE);
                            Globals.g_pMundo.RegVolColisionEspecial(m_pVolColEspDoble);
                        }
                    }
                }
            }
        }
    }    
    public override int Serialise(ISavRW _pRW)
    {
        // On load, defaults come first, so fields not written below keep their BorraVars values.
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        // Fields are read and written in one fixed sequence, so the order here is the save format.
        if (IsOk())
        {
            m_szAbiFile = _pRW.savStandardSerialise(m_szAbiFile);
            m_szAbiDobleFile = _pRW.savStandardSerialise(m_szAbiDobleFile);
            m_szDestruccion = _pRW.savStandardSerialise(m_szDestruccion);

            m_bHayMarco = _pRW.savType(m_bHayMarco);
            m_bGestionarDerribo = _pRW.savType(m_bGestionarDerribo);
            m_bDerribar = _pRW.savType(m_bDerribar);
            m_bAnimar = _pRW.savType(m_bAnimar);
            
            m_iRadioCharco = _pRW.savType(m_iRadioCharco);
            m_vPosCharco = _pRW.savType(m_vPosCharco);
            
            m_iEstado = _pRW.savType(m_iEstado);
            m_bInteresanteParaEjecucion = _pRW.savType(m_bInteresanteParaEjecucion);
            m_iIDZona = _pRW.savType(m_iIDZona);
            m_uNumFrames = _pRW.savType(m_uNumFrames);
            m_bEnInterior = _pRW.savType(m_bEnInterior);
            m_iIDDestruccion = _pRW.savType(m_iIDDestruccion);
            // Leaf angles are saved so PostCarga can restore the animators.
            m_tAngAnim = _pRW.savStandardSerialise(m_tAngAnim);
            m_tAngAbierta = _pRW.savType(m_tAngAbierta);

            m_iAnchoGrafico = _pRW.savType(m_iAnchoGrafico);
            m_iAltoGrafico = _pRW.savType(m_iAltoGrafico);
            m_iGrosorGrafico = _pRW.savType(m_iGrosorGrafico);
            m_tPosGrafico = _pRW.savType(m_tPosGrafico);
            m_tPosGraficoDoble = _pRW.savType(m_tPosGraficoDoble);
            m_atMarco = _pRW.savStandardSerialise(m_atMarco);
            m_bDoble = _pRW.savType(m_bDoble);
            m_bHaSidoForzada = _pRW.savType(m_bHaSidoForzada);
            m_bAnimAbre = _pRW.savType(m_bAnimAbre);
            m_bGestionarPararAlarma = _pRW.savType(m_bGestionarPararAlarma);
            m_uFliAlarma = _pRW.savType(m_uFliAlarma);
            m_uTiempoAlarma = _pRW.savType(m_uTiempoAlarma);
            m_uIDSonidoAlarma = _pRW.savType(m_uIDSonidoAlarma);
            m_fAlturaZonaSel = _pRW.savType(m_fAlturaZonaSel);
            m_uTiempoCerrar = _pRW.savType(m_uTiempoCerrar);
            m_uNumAnimadores = _pRW.savType(m_uNumAnimadores);
            // m_Info is serialised inside this sequence, followed by the history and the
            // pending-pass lists.
            m_Info.Serialise(_pRW);
            _pRW.SavSerialiseList(m_Historial);
            _pRW.SavSerialisePtrList(m_ListaQuierenPasar);

            m_pSonLogAlarma = _pRW.savPtr(m_pSonLogAlarma);
            m_uCantRef = _pRW.savType(m_uCantRef);
            //Pero estos sirven para la animacion (Que no se hace en el serialise)
            if (m_szAbiFile.Length > 0)
            {
                // Animator data is present only for doors with a graphic, and the second leaf's
                // only when its file name is also set.
                m_Animadores[ANIMADOR_SIMPLE].Serialise(_pRW);
                if (m_bDoble && m_szAbiDobleFile.Length > 0)
                {
                    m_Animadores[ANIMADOR_DOBLE].Serialise(_pRW);
                }
            }
            // Old selection parameters come last in the sequence.
            m_bUsarParametrosAntiguos = _pRW.savType(m_bUsarParametrosAntiguos);
            m_iAlturaSel = _pRW.savType(m_iAlturaSel); 
            m_iAnchuraSel = _pRW.savType(m_iAnchuraSel);
            m_iDespAtras = _pRW.savType(m_iDespAtras); 
            m_iDespAltura = _pRW.savType(m_iDespAltura);
        }
        return 0;
    }

    private void ConfigureAbiInstances()
    {
        // Closed angle of the leaves, passed to the door masks.
        float fAngPta = m_tAngAbierta.GetGrados() - ANG_APERTURA;

        {
            // Applies the shadow and view settings to the first leaf's prefab instance; exterior
            // doors also get a mask over 0..width.
            AbiInstance pAbi = m_Animadores[ANIMADOR_SIMPLE].GetControladorAnm3D().m_abiPrefab;
            pAbi.SetDisableShadowCasting(true, true);
            pAbi.SetDisableInViewFlags(m_pBicho);
            if (!m_bEnInterior)
            {
                pAbi.AddDoorMask(m_pBicho, m_Animadores[ANIMADOR_SIMPLE], 0, m_iAnchoGrafico, m_iAltoGrafico, fAngPta);
            }
            if (MapData.Instance().GetMapID() == MapData.MapID.CZ && m_pBicho.GetToken() == "PI_CZP00-EXTER")
            {
                //Hay prefabs que estan mal orientados, en lugar de editarlos a mano lo maquillo aqui
                pAbi.transform.GetChild(0).localEulerAngles = new Vector3(-90, ANG_APERTURA + 75, 0);
            }
        }

        if (m_bDoble)
        {
            AbiInstance pAbi = m_Animadores[ANIMADOR_DOBLE].GetControladorAnm3D().m_abiPrefab;
            pAbi.SetDisableShadowCasting(true, true);
            pAbi.SetDisableInViewFlags(m_pBicho);
            if (!m_bEnInterior)
            {
                // The second leaf's mask covers -width..0, matching its mirrored polygon.
                pAbi.AddDoorMask(m_pBicho, m_Animadores[ANIMADOR_DOBLE], -(float)m_iAnchoGrafico, 0, m_iAltoGrafico, fAngPta);
            }
        }
    }

    /// <summary>
    /// One entity that used the door and the Run ticks since its last use; both are saved.
    /// </summary>
    class TItemHistorial : ISavRWSerialise
    {
        public int iHaceCuanto;
        public CBicho pBicho;
	    
        public int Serialise(ISavRW _pRW)
        {
            iHaceCuanto = _pRW.savType(iHaceCuanto);
            pBicho = _pRW.savPtr(pBicho);
            return 0;
        }
    }
}
