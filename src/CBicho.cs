/*
 * Builds, updates and queries one game-world object (a "bicho") whose setup comes from a keyed
 * configuration block (CMsb). Init reads the sections in a fixed order and tracks a single status
 * code, iRetWin. A section runs only while that code is still RET_OK, and a failure makes the
 * object release what it built through LiberaVars. After setup, Run is called once per cycle and
 * drives the attached subsystems, the behaviour object, the animators and the action list in a
 * fixed order. RunSilueta separately decides whether a highlighted outline is shown and positions
 * the outline animator. SetTipoBando moves the object between the world's per-side lists through
 * Globals.g_pMundo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public partial class CBicho : CReceptorMensajes
{
    /// <summary>
    /// Members carry explicit integer values, so any code that casts these enums to or from int
    /// depends on those exact numbers, not on declaration order.
    /// </summary>
    public enum CLAnimBicho
    {
        CLANIM_BICHO_TREPASCALA_GRANDGIR = 215,
        CLANIM_BICHO_TREPABALCON = 275,
        CLANIM_BICHO_NADCAM = 563,
    }
    public enum TAccionesEnQueVive
    {
        A_ENFUNDANDOMETRALLETAMIRANDOPORVENTANA = 336,
    }
    public enum TTipoFrase
    {
        FRAS_ALEMAN_SIN_ESPAÑOL = 73,
    }
    /// <summary> The visibility bit of a flying character (GetFlagsVisibilidad). </summary>
    public const int C_BIT_VOLADOR = 16;
    /// <summary>
    /// Colour components, one constant for each of red, green and blue, grouped in triples by
    /// suffix (TARGET, ENEMIGO, OBJETO, OBJETO_VISTO, CLICK, PRISMATICOS, FRANCOTIRADOR, DETEC,
    /// SELECCION). Each value lies in the 0–255 byte range.
    /// </summary>
    private const int ROJO_TARGET_FLASHEABLE = 80;
    private const int VERDE_TARGET_FLASHEABLE = 0;
    private const int AZUL_TARGET_FLASHEABLE = 0;
    private const int ROJO_ENEMIGO_FLASHEABLE = 200;
    private const int VERDE_ENEMIGO_FLASHEABLE = 0;
    private const int AZUL_ENEMIGO_FLASHEABLE = 0;
    private const int ROJO_OBJETO_FLASHEABLE = 250;
    private const int VERDE_OBJETO_FLASHEABLE = 200;
    private const int AZUL_OBJETO_FLASHEABLE = 8;
    private const int ROJO_OBJETO_FLASHEABLE_VISTO = 90;
    private const int VERDE_OBJETO_FLASHEABLE_VISTO = 60;
    private const int AZUL_OBJETO_FLASHEABLE_VISTO = 0;
    private const int ROJO_FLASH_CLICK = 216;
    private const int VERDE_FLASH_CLICK = 24;
    private const int AZUL_FLASH_CLICK = 8;
    private const int ROJO_FLASH_PRISMATICOS = 216;
    private const int VERDE_FLASH_PRISMATICOS = 24;
    private const int AZUL_FLASH_PRISMATICOS = 8;
    private const int ROJO_FLASH_FRANCOTIRADOR = 216;
    private const int VERDE_FLASH_FRANCOTIRADOR = 24;
    private const int AZUL_FLASH_FRANCOTIRADOR = 8;
    private const int ROJO_FLASH_DETEC = 0;
    private const int VERDE_FLASH_DETEC = 176;
    private const int AZUL_FLASH_DETEC = 176;
    private const int ROJO_FLASH_SELECCION = 248;
    private const int VERDE_FLASH_SELECCION = 184;
    private const int AZUL_FLASH_SELECCION = 0;
    /// <summary>
    /// Flash durations for the click, detection and container cases, kept as plain integer counts.
    /// </summary>
    private const int TIEMPO_FLASHEO_POR_CLICK = 10;
    private const int TIEMPO_FLASHEO_POR_DETECCION = 10;
    private const int TIEMPO_FLASHEO_POR_CONTENEDOR = 1;
    private const string DUMMY_SILUETA_VIRTUAL = "SILUETAVOID.AN2";

    /// <summary>
    /// Set at the start of Init from a global post-incremented counter. Each Init call therefore
    /// takes the next value, including a second Init on the same object.
    /// </summary>
    public int m_frameID;

    /// <summary>
    /// m_bOk starts false, so End does nothing until an Init has succeeded.
    /// </summary>
    public CBicho()
    {
        m_bOk = false;
    }

    public bool IsOk() { return m_bOk; }

    /// <summary>
    /// Builds the object from a configuration block, or inherits scenario and position from
    /// pBichoPadre when one is given. iRetWin starts at RET_OK and each guarded section runs only
    /// while it stays RET_OK. After the first failure the later guarded sections are skipped. The
    /// unguarded steps (Init_Sector, Init_Oido, Init_Olfato, Init_Bando, creating the CEncuesta,
    /// VELOCIDADES_PREFIJADAS) still run. The method returns RET_FAIL, not the trap code, whenever
    /// m_bOk ends up false.
    /// </summary>
    public int Init(CMsb pMsb, CBicho pBichoPadre = null)
    {
        // Taken before End and BorraVars, so the id changes even when the rest of Init fails.
        m_frameID = OriginalGame.s_fixedFrameGen++;
        int iRetWin = Base.RET_OK;

        // End releases resources only if the object was already initialised, and BorraVars then
        // resets the fields. The same instance can therefore be initialised again.
        End();
        BorraVars();

        // ***** Token *****
        if (iRetWin == Base.RET_OK)
        {
            // A missing TOKEN still leaves a readable fallback token ("DESCONOCIDO"), but it marks
            // the whole Init as failed.
            CMsb pMsbKey = pMsb.FindKey("TOKEN");
            if (pMsbKey != null)
                pMsbKey.GetToken(ref m_Token);
            else
                m_Token.SetString("DESCONOCIDO");

            if (pMsbKey == null)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ¿Bicho sin mochila?
        bool bSinMochila = pMsb.FindKeyedBool("SINMOCHILA", false);
        // Becomes true only when the inventory is built from the animation data. The MICUADRICULA
        // section and the default allied grid are then both skipped.
        bool bCreadoCuadriculaNueva = false;

        // ***** Posición *****
        if (pBichoPadre != null)
        {
            // Ponemos la misma posición que el padre
            m_nEscenario = pBichoPadre.m_nEscenario;
            // With a parent, the POS key is never read. Angle and every other section still come
            // from this object's own block.
            SetPos(pBichoPadre.m_DescPos.Posicion);
        }
        else
        {
            if (iRetWin == Base.RET_OK)
            {
                // Without a parent, POS is required: a missing key fails Init.
                CMsb pMsbKey = pMsb.FindKey("POS");
                if (pMsbKey != null)
                    iRetWin = Init_Posicion(pMsbKey);
                else
                    iRetWin = Base.RET_FAIL_TRAP();
            }
        }

        // ***** Bicho SIN colisión y SIN Render *****
        if (iRetWin == Base.RET_OK)
            m_bEsFantasma = pMsb.FindKeyedBool("BICHO_ES_FANTASMA", false);

        // ***** Ángulo *****
        if (iRetWin == Base.RET_OK)
        {
            // A missing ANGULO means zero degrees.
            CMsb pMsbKey = pMsb.FindKey("ANGULO");
            if (pMsbKey != null)
                pMsbKey.GetAngulo(ref m_Angulo);
            else
                m_Angulo.SetGrados(0.0f);
        }

        // ***** Radio Extra Manejo *****
        if (iRetWin == Base.RET_OK)
        {
            // A missing RADIOEXTRAMANEJO gives 5.0.
            CMsb pMsbKey = pMsb.FindKey("RADIOEXTRAMANEJO");
            if (pMsbKey != null)
                m_fRadioExtraManejo = pMsbKey.GetFloat();
            else
                m_fRadioExtraManejo = 5.0f;
        }

        // ***** Sector *****
        Init_Sector();

        // ***** Volumen de colisión *****
        if (iRetWin == Base.RET_OK)
        {
            // Optional-section pattern, repeated for every keyed section below. iRetCode starts at
            // 1 and is replaced only when the key exists. A failure is recorded only if the key is
            // present and its initialiser returned something other than RET_OK, so a missing key
            // is never an error.
            CMsb pMsbKey = pMsb.FindKey("VOLCOLISION");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_VolColision(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** Tipo de Colisión *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("TIPOCOLISION");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_TipoColision(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** Vista *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("VISTA");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_Vista(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** Animador *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("ANIMADOR");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_Animador(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** Motor *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("MOTOR");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_Motor(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** PuntoManejo *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("PUNTOMANEJO");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_PuntoManejo(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** UsaHab *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("USAHAB");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_UsaHab(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** Acciones *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("ACCIONES");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_Acciones(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** ColorPuntoLibreta *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("COLORPUNTOLIBRETA");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_ColorPuntoLibreta(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** ZonaSeleccion *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("ZONASELECCION");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_ZonaSeleccion(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** Oído *****
        Init_Oido(pMsb);

        // ***** Olfato *****
        Init_Olfato(pMsb);

        // ***** Bando *****
        string pstrCodBando = pMsb.FindKeyedStr("BANDO", "DESCONOCIDO");
        // The return value is ignored here, unlike in the string-based Init, where it decides
        // m_bOk. A missing BANDO key is passed on as "DESCONOCIDO".
        Init_Bando(pstrCodBando);

        // Creamos y atachamos la encuesta
        m_pEncuesta = new CEncuesta();
        // Created and attached unconditionally, even if an earlier section failed. LiberaVars is
        // then responsible for it.
        m_pEncuesta.Init(null);
        m_pEncuesta.Attach(this);

        // ***** ¿Puede Conducir? *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("PUEDE_CONDUCIR");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_PuedeConducir(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** Bicho en cuadricula *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("BICHOENCUAD");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_BichoEnCuadricula(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        // ***** Remolque *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("REMOLQUE");
            int iRetCode = 1;

            if (pMsbKey != null)
                iRetCode = Init_Remolque(pMsbKey);

            if (pMsbKey != null && iRetCode != Base.RET_OK)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        if (iRetWin == Base.RET_OK)
        {
            // m_bOk is set before the remaining sections run. If any of them fails, the failure
            // block at the end of Init clears it again.
            m_bOk = true;

            // Ajustamos Z a la altura del sector por el que se supone que ha aparecido
            int iFlotando = 0;
            CMsb pMsbKey = pMsb.FindKey("FLOTANDO");
            if (pMsbKey != null)
                iFlotando = pMsbKey.GetInt();

            // The height is snapped to the sector floor unless FLOTANDO is non-zero or there is no
            // sector. For example, a position of (x, y, 3.0) over a sector whose GetAltura returns
            // 1.5 becomes (x, y, 1.5).
            if (iFlotando == 0 && m_DescPos.pSector != null)
            {
                float fAltura;
                TVector3 v3Pos = m_DescPos.Posicion;
                fAltura = m_DescPos.pSector.GetAltura(v3Pos);
                v3Pos.z = fAltura;
                SetPos(v3Pos);
            }

            // Creaciones
            if (iRetWin == Base.RET_OK)
            {
                // Building the inventory from the animation data and creating a container from
                // CONTENEDOR exclude each other: only one of the two branches runs.
                if (pMsb.FindKeyedBool("CREA_CUADRICULA_A_PARTIR_DEL_ARMA", false))
                {
                    bCreadoCuadriculaNueva = CreaInventarioAPartirDeAni(pMsb);
                }
                else
                {
                    // ***** Contenedor *****
                    if (pMsb.FindKeyedInt("CONTENEDOR", 0) != 0 && !bSinMochila)
                    {
                        m_pContenedor = new CContenedor();
                        iRetWin = m_pContenedor.Init(this);
                    }
                }
            }

            // ***** Cuadricula *****
            if (iRetWin == Base.RET_OK && !bCreadoCuadriculaNueva)
            {
                // Skipped when the grid was already built from the animation data.
                CMsb pMsbKeyCuad = pMsb.FindKey("MICUADRICULA");
                int iRetCode = 1;

                if (pMsbKeyCuad != null)
                    iRetCode = Init_MiCuadricula(pMsbKeyCuad);

                if (pMsbKeyCuad != null && iRetCode != Base.RET_OK)
                    iRetWin = Base.RET_FAIL_TRAP();
            }

            // Default inventory grid. It is created only for objects whose initial side is ALIADO,
            // that have no grid yet, are not marked SINMOCHILA and did not build one from the
            // animation data. The grid is looked up by token.
            if (iRetWin == Base.RET_OK && !bCreadoCuadriculaNueva && !bSinMochila && m_pCuadricula == null
                && GetTipoBandoInicial() == TipoBando.TBA_ALIADO) 
            {
                TInfoCuadricula pInfoCuadricula = TablaInfo.FindInfoCuadriculaPorToken(GetToken());
                // No table entry, or an entry of type CUADRICULA_NULA, means the object gets no
                // grid.
                if (pInfoCuadricula != null && pInfoCuadricula.TipoCuadricula != TipoCuadricula.Val.CUADRICULA_NULA)
                {
                    // A grid needs a container, so one is created here if CONTENEDOR did not
                    // already provide it.
                    if (m_pContenedor == null)
                    {
                        m_pContenedor = new CContenedor();
                        iRetWin = (m_pContenedor != null) ? Base.RET_OK : Base.RET_FAIL_TRAP();
                        if (iRetWin == Base.RET_OK)
                            iRetWin = m_pContenedor.Init(this);
                    }

                    if (iRetWin == Base.RET_OK)
                    {
                        CCuadriculaInv pCuadricula = new CCuadriculaInv();
                        iRetWin = (pCuadricula != null) ? Base.RET_OK : Base.RET_FAIL_TRAP();
                        if (iRetWin == Base.RET_OK)
                            iRetWin = pCuadricula.Init(this, pInfoCuadricula.iAncho, pInfoCuadricula.iAlto, pInfoCuadricula.TipoCuadricula);

                        if (iRetWin == Base.RET_OK)
                            PonCuadricula(pCuadricula);       
                    }
                }
            }

            // ***** Velocidades prefijadas *****
            if (pMsb.FindKeyedBool("VELOCIDADES_PREFIJADAS", false)) 
            {
                GetFlags().Set(TFlags.FL_VELOCIDADES_PREFIJADAS);
            }


            // ***** Dummy *****
            if (iRetWin == Base.RET_OK)
            {
                CMsb pMsbKeyDummy = pMsb.FindKey("DUMMY");
                int iRetCode = 1;

                if (pMsbKeyDummy != null)
                    iRetCode = Init_Dummy(pMsbKeyDummy);

                if (pMsbKeyDummy != null && iRetCode != Base.RET_OK)
                    iRetWin = Base.RET_FAIL_TRAP();
            }

            // ***** GestorEstadosLogicos *****
            if (iRetWin == Base.RET_OK)
            {
                CMsb pMsbKeyGel = pMsb.FindKey("GEL");
                int iRetCode = 1;

                if (pMsbKeyGel != null)
                    iRetCode = Init_GestorEstadosLogicos(pMsbKeyGel);

                if (pMsbKeyGel != null && iRetCode != Base.RET_OK)
                    iRetWin = Base.RET_FAIL_TRAP();
            }

            // ***** Habitáculo *****
            if (iRetWin == Base.RET_OK)
            {
                CMsb pMsbKeyHab = pMsb.FindKey("HABITACULO");
                int iRetCode = 1;

                if (pMsbKeyHab != null)
                    iRetCode = Init_Habitaculo(pMsbKeyHab);

                if (pMsbKeyHab != null && iRetCode != Base.RET_OK)
                    iRetWin = Base.RET_FAIL_TRAP();
            }

            // ***** Bicho Variable *****
            if (iRetWin == Base.RET_OK)
            {
                CMsb pMsbKeyBichos = pMsb.FindKey("BICHOS");
                int iRetCode = 1;

                if (pMsbKeyBichos != null)
                    iRetCode = Globals.g_pMundo.Init_Bichos(pMsbKeyBichos, this);

                if (pMsbKeyBichos != null && iRetCode != Base.RET_OK)
                    iRetWin = Base.RET_FAIL_TRAP();
            }

            // ***** Comportamiento *****
            if (iRetWin == Base.RET_OK)
            {
                CMsb pMsbKeyCompor = pMsb.FindKey("COMPORTAMIENTO");
                int iRetCode = 1;

                if (pMsbKeyCompor != null)
                    iRetCode = Init_Comportamiento(pMsbKeyCompor);

                if (pMsbKeyCompor != null && iRetCode != Base.RET_OK)
                    iRetWin = Base.RET_FAIL_TRAP();
            }

            // The VIDA key is applied only if no earlier section left a positive current life, so
            // a value already set is kept. Current life is then made equal to the initial value; a
            // missing key gives 0.
            if (GetVidaActual() <= 0)
            {
                SetVidaInicial(pMsb.FindKeyedInt("VIDA", 0));
                SetVidaActual(GetVidaInicial());
            }

            // Runs whenever the outer block was entered, even if one of the sections inside it has
            // failed since.
            Init_AlFinalDeTodo();
        }


        // iHTip
        if (iRetWin == Base.RET_OK)
        {
            // Si téngo ficha técnica en tabla info, me olvido de HTIP
            m_iHTip = (GetTipoBandoInicial() == TipoBando.TBA_ALIADO ? TablaInfo.FindFLIPorToken(GetToken()) : 0);
            if (m_iHTip == 0)
            {
                string pStr = "";

                if (iRetWin == Base.RET_OK)
                {
                    CMsb pMsbKey = pMsb.FindKey("HTIP");
                    pStr = (pMsbKey != null) ? pMsbKey.GetStr() : "";
                }

                // Pasamos de String a FLI
                m_iHTip = Base.Str2Fli(pStr);
            }
		}

        // ***** Transferible a Alemán *****
        if (iRetWin == Base.RET_OK)
            m_bSoyTransferibleAAleman = pMsb.FindKeyedBool("TRANSFERIBLEAALEMAN", false);

        // ***** Transferible a Chusma *****
        if (iRetWin == Base.RET_OK)
            m_bSoyTransferibleAChusma = pMsb.FindKeyedBool("TRANSFERIBLEACHUSMA", false);

        // ***** Peso en gramos *****
        if (iRetWin == Base.RET_OK)
            m_uPesoEnGramos = (uint)pMsb.FindKeyedInt("PESOENGRAMOS", 0);

        // ***** Color para siluetas del Personaje virtual *****
        if (iRetWin == Base.RET_OK)
        {
            // Flasheo
            if (pMsb.FindKeyedBool("NUNCA_FLASHEABLE", false)) 
            {
                m_FlagsFlasheo.Set(TFlagsFlasheo.FL_NUNCA_FLASHEABLE);
            }

            // color flasheable
            CMsb pMsbKey = pMsb.FindKey("COLOR_FLASHEABLE");
            // Used only when the key has exactly three indexed values. Each value is cast to byte,
            // which keeps its low 8 bits (300 becomes 44). Otherwise
            // m_bTieneColorSiluetaInteresante stays false.
            if (pMsbKey != null && pMsbKey.GetNumIndexed() == 3)
            { 
                m_ColorSiluetaInteresante.r = (byte)pMsbKey.GetByIndex(0).GetInt();
                m_ColorSiluetaInteresante.g = (byte)pMsbKey.GetByIndex(1).GetInt();
                m_ColorSiluetaInteresante.b = (byte)pMsbKey.GetByIndex(2).GetInt();
                m_bTieneColorSiluetaInteresante = true;
            }

            // Tipo silueta virtual
            m_uTipoSiluetaVirtual = (pMsb.FindKey("SILUETA_VIRTUAL_BITMAP_DUMMY") != null) ?
                (uint)TTipoSiluetaVirtual.TSV_BITMAPDUMMY : m_uTipoSiluetaVirtual;
            m_uTipoSiluetaVirtual = pMsb.FindKeyedBool("SILUETA_VIRTUAL_ZONA_SELECCION", false) ?
                (uint)TTipoSiluetaVirtual.TSV_ZONASELECCION : m_uTipoSiluetaVirtual;

            // The dummy bitmap outline is created only for the bitmap type. The ZONASELECCION type
            // is instead handled when the outline animator is positioned in RunSilueta.
            if (m_uTipoSiluetaVirtual == (uint)TTipoSiluetaVirtual.TSV_BITMAPDUMMY)
                CreaSiluetaVirtual_BitmapDummy(pMsb.FindKey("SILUETA_VIRTUAL_BITMAP_DUMMY"));
        }

        // ***** Token de la foto JPG *****
        if (iRetWin == Base.RET_OK)
        {
            CMsb pMsbKey = pMsb.FindKey("JPG");
            if (pMsbKey != null)
                m_sTokenJPG = pMsbKey.GetStr();
        }

        // ***** Nuevo Elemento transfer de este punto *****
        if (iRetWin == Base.RET_OK)
        {
            // Created on every successful Init. The string-based Init does the same, so both paths
            // leave this field set on success.
            m_pElementoTransferPasado = new TElementoTransfer();
            if (m_pElementoTransferPasado == null)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        if (iRetWin == Base.RET_OK && pMsb.FindKeyedBool("NO_RECIBE_IMPACTOS_DE_BALA", false))
        {
            m_Flags.Set(TFlags.FL_NO_RECIBE_IMPACTOS_DE_BALA);
        }

        // A single cleanup point: LiberaVars releases whatever the earlier sections built, and
        // m_bOk is cleared so the check below returns RET_FAIL.
        if (iRetWin != Base.RET_OK)
        {
            LiberaVars();
            m_bOk = false;
        }

        // Ok o no?
        if (!IsOk()) return Base.RET_FAIL;

        return Base.RET_OK;
    }

    /// <summary>
    /// Lightweight initialisation from plain strings, with no configuration block. Only the token,
    /// the optional tip, the side and an optional point are set. The result code is the one from
    /// Init_Bando. Any code other than RET_FAIL leaves the object marked ok.
    /// </summary>
    public int Init(string _psztoken, string _pszbando, string _psztip, CPuntoManejo _ppuntomanejo)
    {
        int iRetWin = Base.RET_FAIL;

        End();
        BorraVars();

        m_Token.SetString(_psztoken);

        // An empty or null tip leaves m_iHTip at the value set by BorraVars.
        if (!string.IsNullOrEmpty(_psztip))
            m_iHTip = Base.Str2Fli(_psztip);

        iRetWin = Init_Bando(_pszbando);

        // The point is adopted only if it is non-null and reports itself ok. Otherwise the field
        // keeps its reset value.
        if (_ppuntomanejo != null && _ppuntomanejo.IsOk()) m_pPuntoManejo = _ppuntomanejo;
        m_bOk = iRetWin != Base.RET_FAIL;
        if (iRetWin == Base.RET_OK)
        {
            m_pElementoTransferPasado = new TElementoTransfer();
            if (m_pElementoTransferPasado == null)
                iRetWin = Base.RET_FAIL_TRAP();
        }

        return iRetWin;
    }

    /// <summary>
    /// Releases resources only after a successful Init. Repeated calls do nothing until the next
    /// successful Init.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    /// <summary>
    /// Returns null unless a 3D animator, its animation controller and its 3D controller all exist.
    /// A 2D-only object therefore always returns null.
    /// </summary>
    public AbiInstance GetAbiInstance()
    {
        if (m_pAnimador != null && m_pAnimador.GetCtrlAnim() != null)
        {
            CControladorAnimacion3d cCtrl = m_pAnimador.GetCtrlAnim().GetControladorAnimacion3d();
            if (cCtrl != null)
            {
                return cCtrl.m_abiPrefab;
            }
        }

        return null;
    }

    /// <summary>
    /// Searches the prefab's children for the render component, and returns null when
    /// GetAbiInstance does.
    /// </summary>
    public ModelRender GetModelRender()
    {
        AbiInstance abi = GetAbiInstance();

        if (abi != null)
            return abi.GetComponentInChildren<ModelRender>();
        return null;
    }

    /// <summary>
    /// Per-cycle update. The BICHO_FLAG_NERVIO_DUMMY flag skips motor, sensors, animation, actions,
    /// container and trailer, but the behaviour object and the animation-change handling still run.
    /// Sight and smell are also paused while a briefing is playing. The behaviour runs after the
    /// sensors, so it works on the values they updated this cycle.
    /// </summary>
    public void Run()
    {
        if (!m_Flags2.IsSet(TFlags2.BICHO_FLAG_NERVIO_DUMMY))
        {
            if (m_pMotor != null) m_pMotor.Run();
            if (m_pVista != null)
            {
                if (!Globals.g_pJuego.GetIsPlayBriefing())
                    m_pVista.Run();
            }
            if (m_pOido != null) m_pOido.Run();
            if (m_pOlfato != null)
            {
                if (!Globals.g_pJuego.GetIsPlayBriefing())
                    m_pOlfato.Run();
            }
            if (m_pUsaHab != null) m_pUsaHab.Run();
            if (m_pHabitaculo != null) m_pHabitaculo.Run();
        }

        if (m_pCompor != null) m_pCompor.Run();

        if (!m_Flags2.IsSet(TFlags2.BICHO_FLAG_NERVIO_DUMMY))
        {
            ComprobacionesRespectoAFocos();

            // ***** Finalización automática animación disparo
            if (m_pGestorAnimDisparo != null && m_pGestorAnimDisparo.Run() == false)
            {
                TerminaApuntaDisparaConElevacion();
            }

            // Animador
            if (m_pAnimador != null)
                m_pAnimador.Run(m_DescPos.pSector, m_Angulo, m_DescPos.Posicion, false);
            else if (m_pAnimador2d != null)
                m_pAnimador2d.Run(0.0f);

            // Ejecución automática de Acciones
            for (LinkedListNode<CAccion> p = m_ListaAcciones.realList.First; p != null; p = p.Next)
            {
                p.Value.Run();
            }

            // Actualiza la posición de la zona de selección
            ActualizaPosicionZonaSeleccion();

            // Contenedor
            if (m_pContenedor != null)
            {
                m_pContenedor.Run();
            }

            // Remolque
            if (m_pRemolque != null)
            {
                m_pRemolque.Run();
            }

            ActualizaEstoySiendoVisto();
        }

        // En el caso de que se le defina un GestorAtlas por CtrlAni, le decimos si hemos cambiado de CtrlAni en este último ciclo
        // y por tanto, si quiere pintar alguna partícula, lo tenga "ok".
        if (m_pAnimador != null)
        {
            if (m_pAnimador.GetCtrlAnim() != null)
            {
                CControladorAnimacion3d pCtrlAni3d = m_pAnimador.GetCtrlAnim().GetControladorAnimacion3d();
                if (pCtrlAni3d != null)
                {
                    // The particle and prefab updates are done only in the cycle in which the 3D
                    // controller reports that a new animation has started, not in every cycle.
                    if (pCtrlAni3d.HasStartedNewAnim())
                    {
                        m_pAnimador.BeforeDrawParticular(m_Angulo, GetpDescPos(), (uint)m_nEscenario);
                        pCtrlAni3d.m_abiPrefab.UpdateNewAnimation();
			        }
                }
            }

        }

        // Dead or dying allies with a user behaviour forward their state to its death handler.
        if (EstaMuertoOMuriendo() && EsAliado())
        {
            CComporUsuario oCompor = m_pCompor as CComporUsuario;
            if (null != oCompor && oCompor.m_pMuerte != null)
            {
                if (oCompor.m_pMuerte.SetDeadOrInjured(EstaMuriendo()))
                {
                    // Sólo lo cambio cuando me toca. No en cada run.
                    if (m_iVidaActual == m_iVidaInicial)
                    {
                        m_iVidaActual = Mathf.Min(10, m_iVidaInicial - 1);
                    }
                }
            }

            // Map-specific clip switch for the PA map. It dereferences the 3D animator and its
            // controllers directly, so it needs a 3D animator with a controller.
            if(EstaMuerto() && MapData.Instance().GetMapID() == MapData.MapID.PA
                && m_pAnimador.GetCtrlAnim().GetControladorAnimacion3d().m_lastClipIndex == 6)
            {
                m_pAnimador.GetCtrlAnim().GetControladorAnimacion3d().Play(44, false, 0f);
            }
        }
    }

    /// <summary>
    /// Returns true if the main outline, the outline animator or the visible dummy reports a
    /// silhouette. With the dummy flag set, it returns false but still positions the outline
    /// animator.
    /// </summary>
    public bool RunSilueta()
    {
        bool bRet = false;
        bool bFlasheable = false;
        if (!m_Flags2.IsSet(TFlags2.BICHO_FLAG_NERVIO_DUMMY))
        {
            // This first value is kept only when the branch below assigns nothing. That happens
            // for a default object with no animator, or for a door whose animator count is 0.
            bFlasheable = ComprobacionesFlasheable();

            // ***** Comportamiento especial para la puerta *****
            TipoBicho BichoTipo = GetTipoBicho();
            switch(BichoTipo)
            {
                case TipoBicho.TPB_PUERTA:
                {
                    // The cast requires the behaviour object of a TPB_PUERTA to be a
                    // CComporPuerta. Each animator's result is assigned in turn, so the value
                    // after the loop is that of the last one.
                    CComporPuerta pComporPuerta = (CComporPuerta)GetCompor();
                    for(int i = 0; i < pComporPuerta.GetNumAnimadores(); i++)
					    bFlasheable =  pComporPuerta.GetAnimador((uint)i).RunSilueta();
			    }
                    break;
                
                case TipoBicho.TPB_PUERTASECTOR:
                {
                    // Each side's result is used only if that animator is ok. When both are ok,
                    // the right one is assigned last.
                    CComporPuertaSector pComporPuerta = (CComporPuertaSector)GetCompor();
				    if(pComporPuerta.GetAnimLeft().IsOk())
					    bFlasheable = pComporPuerta.GetAnimLeft().RunSilueta();
				    if(pComporPuerta.GetAnimRight().IsOk())
					    bFlasheable = pComporPuerta.GetAnimRight().RunSilueta();
			    }
                    break;

                default :
					if(m_pAnimador != null)
						bFlasheable = m_pAnimador.RunSilueta();
					else if(m_pAnimador2d != null)
						bFlasheable = m_pAnimador2d.RunSilueta();
                    break;
            }

            // ***** Comportamiento especial para el dummy o el ataúd *****
            bool bRunSilDummy;
            bRunSilDummy = false;
            if (m_pAnimadorSilueta != null)
                bRunSilDummy = m_pAnimadorSilueta.RunSilueta();

            // ***** Comportamiento especial para la Dummy *****
            bool bRunSilDummy2;
            bRunSilDummy2 = false;
            if (GetDummy() != null && GetDummy().GetVisible())
            {
                bRunSilDummy2 = GetDummy().RunSilueta();
            }

            bRet = bFlasheable || bRunSilDummy || bRunSilDummy2;
            // When nothing is showing, the selection flash flag and its pending launch request are
            // cleared together, so neither outlives the outline.
            if (!bRet)
            {
                if (FlagsFlash_IsSet(TFlagsFlasheo.FL_FLASHEABLE_SELECCION))
                {
                    FlagsFlash_Clear(TFlagsFlasheo.FL_FLASHEABLE_SELECCION);
                    m_bPendienteLanzarFlasheadoPorSeleccion = false;
                }
            }
        }

        if (m_pAnimadorSilueta != null)
        {
            // With a fixed selection-zone position, the outline is drawn at the zone position with
            // a zero angle. Otherwise it follows the object. This path requires m_pZonaSeleccion
            // to exist.
            if (m_uTipoSiluetaVirtual == (uint)TTipoSiluetaVirtual.TSV_ZONASELECCION)
            {
                TVector3 v3PosFix = m_pZonaSeleccion.TienePosFijada() ? m_pZonaSeleccion.GetPos() : m_DescPos.Posicion;
                TAngulo Ang = m_pZonaSeleccion.TienePosFijada() ? TAngulo.c_ZeroAng : m_Angulo;
                m_pAnimadorSilueta.BeforeDraw(v3PosFix, Ang);
            }
            else
            {
                m_pAnimadorSilueta.BeforeDraw(m_DescPos.Posicion, m_Angulo);
            }
        }

        return bRet;
    }

    /// <summary>
    /// Every incoming message is forwarded unchanged to the behaviour-side handler.
    /// </summary>
    public override void RecibeMensaje(int iMensaje, object objParam = null)
    {
        ComporRecibeMensaje(iMensaje, objParam);
    }
    /// <summary>
    /// Typed overload: it casts the message enum to int and uses the override above.
    /// </summary>
    public void RecibeMensaje(TMensaje Mensaje, object objParam) { RecibeMensaje((int)Mensaje, objParam); }

    // ***** Posición y Ángulo *****
    public TDescriptorPosicion GetpDescPos() { return m_DescPos; }
    /// <summary>
    /// GetpDescPos returns the stored descriptor itself, while this one builds a new descriptor
    /// from it through its constructor.
    /// </summary>
    public TDescriptorPosicion GetDescPos_INSTANCE() { return new TDescriptorPosicion(m_DescPos); }
    /// <summary>
    /// GetpPos and GetPos return the same value.
    /// </summary>
    public TVector3 GetpPos() { return m_DescPos.Posicion; }
    public TVector3 GetPos() { return m_DescPos.Posicion; }
    public TAngulo GetAngulo() { return m_Angulo; }

    public TipoBicho GetTipoBicho() { return m_eTipoBicho; }
    public void SetTipoBicho(TipoBicho _tb, object _pvInfoEspecial)
    {
        m_eTipoBicho = _tb;
        m_pvInfoEspecial = _pvInfoEspecial;                
        // Setting the type also resets the ally id: CHUSMA gets ID_CHUSMA and every other type
        // gets ID_NULO, overwriting any earlier id.
        idAliado = (m_eTipoBicho == TipoBicho.TPB_CHUSMA) ? IdAliado.Val.ID_CHUSMA : IdAliado.Val.ID_NULO;
    }

    // Gestión del campo de la libreta donde saldra el bicho
    public static int GetNColoresLibreta() { return s_TablaInfoColoresLibreta.Length; }
    public static string GetNombreColorLibreta(int i) { return s_TablaInfoColoresLibreta[i].pszNameColor; }
    public static TColorPuntoLibreta GetColorLibreta(int i) { return (s_TablaInfoColoresLibreta[i].Color); }
    public TColorPuntoLibreta GetColorPuntoLibreta()
    {
        // Objects that are active in the notebook and are not TPB_PUERTA report the
        // interesting-object colour when either interest flag is set. In every other case the
        // stored colour is returned.
        if ((m_EstadoListas.GetFlags() & (uint)TEstadoItemLibreta.LIBRETA_ACTIVO) != 0 && GetTipoBicho() != TipoBicho.TPB_PUERTA)
        {
            if ((m_EstadoListas.GetFlags() & (uint)TFlagsLibreta.SCRIPT_OBJETO_INTERESANTE) != 0 ||
                (m_EstadoListas.GetFlags() & (uint)TFlagsLibreta.BICHO_INTERESANTE) != 0
                )
            {
                return TColorPuntoLibreta.COLORPUNTOLIBRETA_OBJETO_INTERESANTE;
            }
            return m_ColorPuntoLibreta;
        }
        return m_ColorPuntoLibreta;
    }
    public void SetColorPuntoLibreta(TColorPuntoLibreta Color) { m_ColorPuntoLibreta = Color; }

    // Bando
    public uint GetTipoBando() { return m_uTipoBandoActual; }
    public uint GetTipoBandoInicial() { return m_uTipoBandoInicial; }
    /// <summary>
    /// Keeps the world's side lists in step with the current side. The object is first removed from
    /// the list of its old side, then added to the list of its new one. Sides other than ALIADO and
    /// ALEMAN belong to neither list, and setting the same side again removes and re-adds the
    /// object. The initial side is not changed.
    /// </summary>
    public void SetTipoBando(uint uBando)
    {
        // Primero lo sacamos de la lista del bando en el que está todavía
        if (m_uTipoBandoActual == TipoBando.TBA_ALIADO)
        {
            Globals.g_pMundo.SacaBichoDeListaBandoAliado(this);
        }
        if (m_uTipoBandoActual == TipoBando.TBA_ALEMAN)
        {
            Globals.g_pMundo.SacaBichoDeListaBandoAleman(this);
        }

        // Actualizamos el bando actual
        m_uTipoBandoActual = uBando;

        // Metemos el bicho en su nueva lista de bando
        if (m_uTipoBandoActual == TipoBando.TBA_ALIADO)
        {
            Globals.g_pMundo.MeteBichoEnListaBandoAliado(this);
        }
        if (m_uTipoBandoActual == TipoBando.TBA_ALEMAN)
        {
            Globals.g_pMundo.MeteBichoEnListaBandoAleman(this);
        }
    }

    // Cuadrícula
    public TInfoBichoEnCuadricula GetInfoBichoEnCuadricula() { return m_pInfoBichoEnCuadricula; }

    /// <summary>
    /// True only between a successful Init and the next End or failed Init.
    /// </summary>
    private bool m_bOk;
    private bool m_bPintable;
    private bool m_bActualizaPosEnContenedor;
    private bool m_bPintablePorVisibilidadAlemanes;
    private bool m_bPintableDefinitivo;
    private bool m_bVisibleEnLibreta;

    /// <summary>
    /// Filled in Init either from the table by token or from the HTIP string through Str2Fli.
    /// </summary>
    private uint m_iHTip;

    private TStatusIluminacion m_StatusIlu = new TStatusIluminacion();

    private TVector3 m_NewPosSiguienteVuelta;
    private TAngulo m_NewAnguloSiguienteVuelta;
    private TSector m_pNewSectorSiguienteVuelta;

    /// <summary>
    /// Run executes every entry in order once per cycle.
    /// </summary>
    private CLinkedListPtr<CAccion> m_ListaAcciones = new CLinkedListPtr<CAccion>();
    private CEstadoListas m_EstadoListas = new CEstadoListas();
    private CEstadoEnMundo m_EstadoEnMundo = new CEstadoEnMundo();

    private CZonaSeleccion m_pZonaSeleccion;

    private TEstadoFisico m_nEstadoFisico;
    private CHabitaculo m_pHabitaculo;
    private CPuntoManejo m_pPuntoManejo;
    private TElementoTransfer m_pElementoTransferPasado;


    // ***** Estado Compartido *****
    private CFlags m_FlagsCursor = new CFlags();
    private CFlags m_FlagsUsable = new CFlags();
    private CFlags m_FlagsCogible = new CFlags();
    private CFlags m_FlagsVehiculosQueConduce = new CFlags();
    private CFlags m_FlagsConducible = new CFlags();
    /// <summary>
    /// Public bit array; C_BIT_VOLADOR is one of its bit values.
    /// </summary>
    public CBitArray m_FlagsVisibilidad = new CBitArray();
    private CFlags m_FlagsEspecialMision = new CFlags();
	private CFlags m_FlagsTarget = new CFlags();
    private CFlags m_FlagsFlasheo = new CFlags();
    // ********************************************

    private CFlags m_Flags = new CFlags();
    /// <summary>
    /// Holds BICHO_FLAG_NERVIO_DUMMY, which Run and RunSilueta test to skip most of their work.
    /// </summary>
    private CFlags m_Flags2 = new CFlags();
    private CFlags m_FlagsYippee = new CFlags();
    
    private bool m_bRecienSumergido;
    private bool m_bRecienEmergido;
    public uint m_uTipoColision;

	// Los bandos ahora:
    private uint m_uTipoBandoInicial;
    private uint m_uTipoBandoActual;

    private uint m_uNumVisitado;
    /// <summary>
    /// Public and read directly by the position getters. Init may overwrite its height with the
    /// sector floor height.
    /// </summary>
    public TDescriptorPosicion m_DescPos = new TDescriptorPosicion();
    private CLinkedListPtr<TSector> m_SectoresTrameados = new CLinkedListPtr<TSector>();
    private float m_fRadioExtraManejo;

    // Especifica el tipo de comportamiento
    private TipoBicho m_eTipoBicho;
    private object m_pvInfoEspecial;

    private CEncuesta m_pEncuesta;

    /// <summary>
    /// Copied from the parent when Init is given one.
    /// </summary>
    public int m_nEscenario;  // num acumulado de escenarios

    private TRailArista m_pAristaRailes;
    private float m_fParamArista;

    private CFachada m_pFachadaEnLaQueEsta;
    private bool m_bSentidoDefecto;

    private TAngulo m_Angulo;

    private TVector3 m_PosTramosCreados;
    private TAngulo m_AnguloTramosCreados;
    private uint m_uNumVisitaTramos;

    private TDescriptorPosicion m_DescPosDesdeLaQueMeMataron = new TDescriptorPosicion();
    private TDescriptorPosicion m_DescPosVentanaDesdeLaQueMeMataron = new TDescriptorPosicion();
    private uint m_uTipoAsesinato = 0;

    public CVolColision m_pVolColision;
    private CCompor m_pCompor;
    private CVista m_pVista;
    public CMotor m_pMotor;
    private COido m_pOido;
    private COlfato m_pOlfato;
    private CUsaHab m_pUsaHab;
    // Añadimos un animador 3D y otro 2D
    private CAnimador m_pAnimador;
    private CAnm2D m_pAnimador2d;
    /// <summary>
    /// Positioned in every RunSilueta, even when the dummy flag is set.
    /// </summary>
    private CAnm2D m_pAnimadorSilueta;
    /// <summary>
    /// Valid only when m_bTieneColorSiluetaInteresante is true.
    /// </summary>
    private TColor m_ColorSiluetaInteresante = new TColor();
    public CDummy m_pDummy;
    private CPosicion m_pPosicion;

    private TInfoAliado m_pInfoAliado;

    /// <summary>
    /// Created from CONTENEDOR, or on demand before the default allied grid.
    /// </summary>
    private CContenedor m_pContenedor;

    // Para detección de bichos que están en el interior de otros bichos
    private CBicho m_pBichoContenedorEnElQueEsta;
    private CBicho m_pBichoEsconditeEnElQueEsta;
    private CBicho m_pBichoHabitaculoEnElQueEsta;
    private CBicho m_pBichoRemolqueEnElQueEsta;

    private CBicho m_pBichoVehiculoInteriorEnElQueEsta;
    private CBicho m_pBichoAsientoConductorEnElQueEsta;
    private CBicho m_pBichoAsientoArtilleroEnElQueEsta;

    private int m_iNumAtacantes;

    private bool m_bCambiandoPostura;

    // ¿Estoy a punto de usar un transfer?
    private CBicho m_pTransferQueUsare;
    private TUsoTransfer m_MotivoUsoTransfer;

    private TTipoTrazaBicho m_TipoTrazaBicho;
    private TSubTipoTrazaBicho m_SubTipoTrazaBicho;
    private bool m_bSoyTransferibleAAleman;
    private bool m_bSoyTransferibleAChusma;
    private bool m_bNoTransferiblePorUso;

    // Cosas para la cuadrícula
    private CCuadriculaInv m_pCuadricula;
    private TInfoBichoEnCuadricula m_pInfoBichoEnCuadricula;
    private uint m_uPesoEnGramos;

    // Cosas para la vida
    private int m_iVidaInicial;
    private int m_iVidaActual;

    private CFocoLogico m_pFocoAsociado;

    // Cosas de la libreta
    private TColorPuntoLibreta m_ColorPuntoLibreta;

    private DATOS_CH m_pDatosVistaCompartidaChusma;

    // Cosas de chusma
    private CBicho m_pMuertoHeSidoAtendidoPor;

    private bool m_bIniciativaPropia;
    private bool m_bPuedoSerDetenido;
    private int m_Rango;
    private bool m_bGfxEnCuadriculaDependeCompor;

    // Ventanas
    private CBicho m_pVentanaDesdelaQueMeMato;
    private CBicho m_pBichoQueMeMato;
    private CBicho m_pBichoTransferVentana;
    private CBicho m_pBichoTransferPuerta;
    private CBicho m_pBichoTransferEscala;
    private CBicho m_pBichoTransferAccesoEscala;
    private CBicho m_pBichoTransferGancho;

    private CGestorAnimDisparoPeaton m_pGestorAnimDisparo;
    private CGestorEstadosLogicos m_pGEL;

    private int m_iTiempoFlasheadoPorClick;
    private int m_iTiempoFlasheadoPorContenedor;
    /// <summary>
    /// Cleared together with the selection flash flag when RunSilueta finds nothing to show.
    /// </summary>
    private bool m_bPendienteLanzarFlasheadoPorSeleccion;
    private bool m_bTieneColorSiluetaInteresante;
    /// <summary>
    /// Stored as uint and compared against TTipoSiluetaVirtual values cast to uint.
    /// </summary>
    private uint m_uTipoSiluetaVirtual;
    private string m_sTokenJPG;

    // Wereables
    private bool m_bHabloEnAleman;
    private bool m_bHabloEnJapones;

    private bool m_bEstoyCambiandoDeEscenario;
    private int m_iEscenarioAlQueVoy;

    private bool m_bNoPintableEnInventario;

    // Remolque
    private CRemolque m_pRemolque;
    private bool m_bJugadorEstaIntercambiando;

    private static int m_WILLIS;
    private static int m_CAMION;
    private static int m_TANQUE;
    private static int m_ZODIAK;
    private static int m_CANON;
    private static int m_ASCENSOR;
    private static int m_MONTA;
    private static int m_MONTA_ALEMAN;
    private static int m_LANCHA_MOTORA;
    private static int m_NIDO_AMETRALLADORAS;
    private static int m_PATRULLERA;
    private static int m_BARCAZA;
    private static int m_GLOBO;
    private static int m_ELEFANTE;
    private static int m_SILLA;
    private static int m_SILLA_ALIADA;
    private static int m_MESA;
    private static int m_CAMA;
    private static int m_CABALLO;
    private static int m_AVIONETA;

    private int m_PosTablaSonidosESA;

    /// <summary>
    /// Read from BICHO_ES_FANTASMA only while Init has not yet failed.
    /// </summary>
    private bool m_bEsFantasma;
}
