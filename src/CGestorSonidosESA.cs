/// <summary>
/// Plays the spoken lines of allied characters and a fixed set of special positional sounds. Init
/// reads DATA\SONIDOS\ESA\ESA.MSB and, for each identifier listed by TablaRelacionSonidosESA, fills
/// a table of file lists indexed by character position, sound type, mode, form and length.
/// PlaySonido picks a slot with fallbacks, streams the next file of that slot and restarts a
/// countdown that Run lowers once per call. PuedeReproducirSonidoLargo and
/// PuedeReproducirSonidoCorto read that countdown and the last speaker to decide whether a new line
/// may start. The special sounds come from a static table built in the static constructor and are
/// played in turn through PrimSonidos.
/// </summary>
public class CGestorSonidosESA
{
    /// <summary>
    /// Value the countdown is set to after each line starts; Run lowers it by one per call, so it
    /// counts Run calls, not a time unit this class knows.
    /// </summary>
    public const int TIEMPO_TOTAL_CONTADOR = 200;

    /// <summary>
    /// PuedeReproducirSonidoCorto lets anyone speak while the countdown is between 1 and 99, that
    /// is from the 101st to the 199th Run call after a line started.
    /// </summary>
    public const int TIEMPO_LANZAR_SONIDO = 100;

    /// <summary>
    /// Type and creature of the last line started; with m_uFicheroSonando they stop the same
    /// creature from restarting the same line while it still plays.
    /// </summary>
    private TTiposSonidos m_TipoSonidoAnterior;

    private CBicho m_pBichoAnterior;

    /// <summary>
    /// Handle returned by PlayStream for the current line, 0 after BorraVars; used to test, stop
    /// and replace that stream.
    /// </summary>
    private uint m_uFicheroSonando;

    private int m_FormaAnterior;

    /// <summary>
    /// Countdown restarted by PlaySonido, lowered by Run but never below 0, and cleared by
    /// ResetContador.
    /// </summary>
    private int m_iContador;

    /// <summary>
    /// One entry per character position 0..16 from TablaRelacionSonidosESA; each holds, per sound
    /// type (10), mode (2), form (2) and length (2), a file list, its count and the index of the
    /// next file to play.
    /// </summary>
    private TTablaSonidosESA[] m_SonidosESAAliados = Arrays.NewArray<TTablaSonidosESA>(17);

    /// <summary>
    /// True for a position once CargaSonidosPorToken has stored at least one non-empty list for it;
    /// PlaySonido stays silent for positions left false.
    /// </summary>
    private bool[] m_bAliadosConESA = new bool[17];

    private int[] m_NumSonidosPorTipo = new int[10];

    /// <summary>
    /// MSB key names of the ten sound types in index order; GetTipoSonidoPorNombre maps each name
    /// back to the same index.
    /// </summary>
    private static readonly string[] NombresTiposSonido;

    /// <summary>
    /// MSB key names for mode index 0 and 1.
    /// </summary>
    private static readonly string[] ModosSonidos;

    /// <summary>
    /// MSB key names for form index 0 and 1.
    /// </summary>
    private static readonly string[] FormaSonidos;

    private CRandom m_Random = new CRandom();

    /// <summary>
    /// Built once in the static constructor and shared by every instance, including the round-robin
    /// cursors stored in its rows.
    /// </summary>
    private static TTablaSonidosESAEspeciales[] m_SonidosESAEspeciales;

    /// <summary>
    /// Clears the tables so every slot is empty and every flag false before Init runs.
    /// </summary>
    public CGestorSonidosESA()
    {
        BorraVars();
    }

    /// <summary>
    /// Clears everything, then loads the sound lists from ESA.MSB position by position; without a
    /// successful Init every PlaySonido call returns silently.
    /// </summary>
    public void Init()
    {
        BorraVars();
        CInfoCMsb infoMsb;
        string ruta = "DATA\\SONIDOS\\ESA\\";
        ruta += "ESA.MSB";
        infoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(ruta, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, null);
        if (infoMsb != null)
        {
            CMsb msb = infoMsb.GetMsb();
            int tamanoTablaAni = TablaRelacionSonidosESA.GetTamanoTablaAni();
            string identificadorAnterior = "";
            for (int i = 0; i < tamanoTablaAni; i++)
            {
                string identificadorPorIndex = TablaRelacionSonidosESA.GetIdentificadorPorIndex(i);
                // A group is loaded only when its identifier differs from the previous row's, so a
                // run of rows sharing one identifier (seven CHUSMA rows at position 8, for
                // example) loads once, at the Posicion of the first row of the run; equal
                // identifiers must therefore stay adjacent in the table.
                if (Base.stricmp(identificadorPorIndex, identificadorAnterior) != 0)
                {
                    CargaSonidosPorToken(msb, identificadorPorIndex, (uint)TablaRelacionSonidosESA.GetPosPorIndex(i));
                }
                identificadorAnterior = identificadorPorIndex;
            }
        }
        // The parsed MSB is released once the file names have been copied into the table as
        // strings.
        Globals.g_pGestorCMsb.UnLoadMsb(infoMsb);
    }

    public void End()
    {
        LiberaVars();
    }

    /// <summary>
    /// Called once per update; lowers the countdown toward 0 and stops there.
    /// </summary>
    public void Run()
    {
        if (m_iContador > 0)
        {
            m_iContador--;
        }
    }

    /// <summary>
    /// Plays one line for pBicho, which must not be null. Nothing happens when the creature's table
    /// position is -1 or 17 or above, when that position loaded no sounds, in briefing mode, when a
    /// global manager is missing, or when the chosen slot is still empty after the fallbacks.
    /// </summary>
    public void PlaySonido(CBicho pBicho, TTiposSonidos TS, bool Precavido, bool Multiple, bool Largo)
    {
        int modo = 0;
        int forma = 0;
        int longitud = 0;
        int posTabla = 0;
        string fichero = new string(new char[256]);
        posTabla = pBicho.GetPosTablaSonidosESA();
        if (posTabla != -1 && posTabla < 17)
        {
            // Mode index is drawn from m_Random; the MSB names index 0 NORMAL and index 1
            // PRECAVIDO.
            modo = (int)m_Random.GetRandUnsigned(1u, 0u);
            if (Multiple)
            {
                forma = 1;
            }
            if (Largo)
            {
                longitud = 1;
            }
            // Fallbacks run in this order, each tested on the slot chosen so far: long to short,
            // multiple to simple, then, only with Precavido, mode to 0. Example: Multiple and
            // Largo with mode 1 where [1][1][1] and [1][1][0] are empty: length drops to 0, form
            // drops to 0, and if [1][0][0] is also empty and Precavido is set, mode drops to 0,
            // leaving [0][0][0].
            if (Largo && m_SonidosESAAliados[posTabla].TipoSonido[(int)TS].ModoSonido[modo].FormaSonido[forma].Longitud[longitud] == null)
            {
                longitud = 0;
            }
            if (Multiple && m_SonidosESAAliados[posTabla].TipoSonido[(int)TS].ModoSonido[modo].FormaSonido[forma].Longitud[longitud] == null)
            {
                forma = 0;
            }
            if (Precavido && m_SonidosESAAliados[posTabla].TipoSonido[(int)TS].ModoSonido[modo].FormaSonido[forma].Longitud[longitud] == null)
            {
                modo = 0;
            }
            if (!m_bAliadosConESA[posTabla])
            {
                return;
            }
            // The same creature asking for the same type while its line still streams keeps that
            // line instead of restarting it; any other request cuts the current stream below.
            if (Globals.g_pMundo.GetpSonidosFisicos().SonandoStreamNoBuclado(m_uFicheroSonando) && pBicho == m_pBichoAnterior && TS == m_TipoSonidoAnterior)
            {
                return;
            }
            if (m_SonidosESAAliados[posTabla].TipoSonido[(int)TS].ModoSonido[modo].FormaSonido[forma].Longitud[longitud] != null && Globals.g_pGestorEventos != null && Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_BRIEFING)
            {
                Globals.g_pMundo.GetpSonidosFisicos().StopStreamNoBuclado(m_uFicheroSonando);
                // Files of a slot play in round robin: SiguienteSonidoASonar is the index to play,
                // advanced after each play and wrapped at NumSonidos, so with three files the
                // order is 0, 1, 2, 0.
                int siguiente = m_SonidosESAAliados[posTabla].TipoSonido[(int)TS].ModoSonido[modo].FormaSonido[forma].SiguienteSonidoASonar[longitud];
                fichero = m_SonidosESAAliados[posTabla].TipoSonido[(int)TS].ModoSonido[modo].FormaSonido[forma].Longitud[longitud][siguiente].Fichero;
                m_uFicheroSonando = Globals.g_pMundo.GetpSonidosFisicos().PlayStream(fichero, OriginalGame.VolumeType.AlliedSoldier, 1f);
                m_TipoSonidoAnterior = TS;
                m_pBichoAnterior = pBicho;
                m_FormaAnterior = forma;
                m_SonidosESAAliados[posTabla].TipoSonido[(int)TS].ModoSonido[modo].FormaSonido[forma].SiguienteSonidoASonar[longitud]++;
                if (m_SonidosESAAliados[posTabla].TipoSonido[(int)TS].ModoSonido[modo].FormaSonido[forma].SiguienteSonidoASonar[longitud] >= m_SonidosESAAliados[posTabla].TipoSonido[(int)TS].ModoSonido[modo].FormaSonido[forma].NumSonidos[longitud])
                {
                    m_SonidosESAAliados[posTabla].TipoSonido[(int)TS].ModoSonido[modo].FormaSonido[forma].SiguienteSonidoASonar[longitud] = 0;
                }
                // Restarting the countdown here is what the two PuedeReproducir checks read
                // afterwards.
                m_iContador = TIEMPO_TOTAL_CONTADOR;
            }
        }
    }

    /// <summary>
    /// Plays the next sound of a special type at the creature's position in its scenario and
    /// advances that type's cursor; a null pBicho does nothing.
    /// </summary>
    public void PlaySonidoEspecial(CBicho pBicho, TTiposSonidosEspeciales TS)
    {
        if (pBicho != null)
        {
            int siguiente = m_SonidosESAEspeciales[(int)TS].SiguienteSonidoASonar;
            int posEspecialPorTipo = GetPosEspecialPorTipo(TS);
            PrimSonidos.PlaySonidoFisicoPos(m_SonidosESAEspeciales[posEspecialPorTipo].Sonidos[siguiente], pBicho.GetPos(), pBicho.m_nEscenario, null, 0.75f);
            siguiente++;
            // Wraps the cursor; with NumSonidos 2, as for TS_PRESO_USA_COLDITZ, the order is 0, 1,
            // 0.
            if (siguiente >= m_SonidosESAEspeciales[(int)TS].NumSonidos)
            {
                siguiente = 0;
            }
            m_SonidosESAEspeciales[(int)TS].SiguienteSonidoASonar = siguiente;
        }
    }

    /// <summary>
    /// Reports only the stream started by PlaySonido; special sounds played through PrimSonidos are
    /// not covered.
    /// </summary>
    public bool EstaSonando()
    {
        return Globals.g_pMundo.GetpSonidosFisicos().SonandoStreamNoBuclado(m_uFicheroSonando);
    }

    /// <summary>
    /// Stops only the current line; special sounds are left playing.
    /// </summary>
    public void StopSonido()
    {
        if (Globals.g_pMundo.GetpSonidosFisicos().SonandoStreamNoBuclado(m_uFicheroSonando))
        {
            Globals.g_pMundo.GetpSonidosFisicos().StopStreamNoBuclado(m_uFicheroSonando);
        }
    }

    /// <summary>
    /// True only once the countdown is 0: at least 200 Run calls after the last PlaySonido, or
    /// right after ResetContador.
    /// </summary>
    public bool PuedeReproducirSonidoLargo()
    {
        bool result = false;
        if (m_iContador == 0)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Allows a short line in two cases. With the countdown at 1..99 anyone may speak. Otherwise
    /// only a creature other than the last speaker may, and then only for a single selection or
    /// when TS has value 0. Example: countdown 150 and the same creature asks, refused; countdown
    /// 0, a new creature and bMultiSeleccion false, allowed.
    /// </summary>
    public bool PuedeReproducirSonidoCorto(CBicho pBichoQueQuiereHablar, TTiposSonidos TS, bool bMultiSeleccion)
    {
        bool result = false;
        if (m_iContador > 0 && m_iContador < TIEMPO_LANZAR_SONIDO)
        {
            result = true;
        }
        else if (m_pBichoAnterior != pBichoQueQuiereHablar)
        {
            if (!bMultiSeleccion || TS == 0)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Makes PuedeReproducirSonidoLargo true at once; PuedeReproducirSonidoCorto then falls back to
    /// its speaker test.
    /// </summary>
    public void ResetContador()
    {
        m_iContador = 0;
    }

    /// <summary>
    /// Empties every slot of all 17 positions (10 types × 2 modes × 2 forms × 2 lengths), every
    /// flag and the playback state; called by the constructor and at the start of Init, so a second
    /// Init starts from scratch.
    /// </summary>
    private void BorraVars()
    {
        for (int i = 0; i < 17; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                for (int k = 0; k < 2; k++)
                {
                    for (int l = 0; l < 2; l++)
                    {
                        for (int m = 0; m < 2; m++)
                        {
                            m_SonidosESAAliados[i].TipoSonido[j].ModoSonido[k].FormaSonido[l].SiguienteSonidoASonar[m] = 0;
                            m_SonidosESAAliados[i].TipoSonido[j].ModoSonido[k].FormaSonido[l].NumSonidos[m] = 0;
                            m_SonidosESAAliados[i].TipoSonido[j].ModoSonido[k].FormaSonido[l].Longitud[m] = null;
                        }
                    }
                }
            }
            m_bAliadosConESA[i] = false;
        }
        m_uFicheroSonando = 0u;
        m_TipoSonidoAnterior = TTiposSonidos.TS_NULO;
        m_pBichoAnterior = null;
        m_iContador = 0;
        m_FormaAnterior = 0;
        // Re-initialises m_Random from a fixed string on every reset.
        m_Random.Init("ELISA");
    }

    /// <summary>
    /// Drops the file lists only; counts, cursors and flags keep their values until the next
    /// BorraVars.
    /// </summary>
    private void LiberaVars()
    {
        for (int i = 0; i < 17; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                for (int k = 0; k < 2; k++)
                {
                    for (int l = 0; l < 2; l++)
                    {
                        for (int m = 0; m < 2; m++)
                        {
                            if (m_SonidosESAAliados[i].TipoSonido[j].ModoSonido[k].FormaSonido[l].Longitud[m] != null)
                            {
                                m_SonidosESAAliados[i].TipoSonido[j].ModoSonido[k].FormaSonido[l].Longitud[m] = null;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the MSB tree Token, then sound type name, then mode name, then form name; under the
    /// form node each indexed child is one length, holding indexed file name strings. Missing keys
    /// and empty lists are skipped. Returns true when at least one non-empty list was stored for
    /// Posicion.
    /// </summary>
    private bool CargaSonidosPorToken(CMsb pMsb, string Token, uint Posicion)
    {
        bool result = false;
        if (pMsb != null)
        {
            CMsb cMsb = pMsb.FindKey(Token);
            int numFicheros;
            int tipoSonido;
            if (cMsb != null)
            {
                for (int i = 0; i < 10; i++)
                {
                    CMsb cMsb2 = cMsb.FindKey(NombresTiposSonido[i]);
                    if (cMsb2 == null)
                    {
                        continue;
                    }
                    for (int j = 0; j < 2; j++)
                    {
                        CMsb cMsb3 = cMsb2.FindKey(ModosSonidos[j]);
                        if (cMsb3 == null)
                        {
                            continue;
                        }
                        for (int k = 0; k < 2; k++)
                        {
                            CMsb cMsb4 = cMsb3.FindKey(FormaSonidos[k]);
                            if (cMsb4 == null)
                            {
                                continue;
                            }
                            for (int l = 0; l < cMsb4.GetNumIndexed(); l++)
                            {
                                CMsb msbLongitud = cMsb4.GetByIndex(l);
                                if (msbLongitud != null)
                                {
                                    numFicheros = msbLongitud.GetNumIndexed();
                                    // NombresTiposSonido holds the same names in the same order as
                                    // GetTipoSonidoPorNombre, so this equals i.
                                    tipoSonido = GetTipoSonidoPorNombre(NombresTiposSonido[i]);
                                    if (numFicheros > 0 && tipoSonido != -1)
                                    {
                                        // Each list is a fresh array sized from the MSB, and
                                        // NumSonidos bounds PlaySonido's round robin; the cursor
                                        // is reset only by BorraVars.
                                        m_SonidosESAAliados[(int)Posicion].TipoSonido[tipoSonido].ModoSonido[j].FormaSonido[k].Longitud[l] = Arrays.NewArray<TWAVFile>(numFicheros);
                                        m_SonidosESAAliados[(int)Posicion].TipoSonido[tipoSonido].ModoSonido[j].FormaSonido[k].NumSonidos[l] = numFicheros;
                                        for (int m = 0; m < numFicheros; m++)
                                        {
                                            CMsb msbFichero = msbLongitud.GetByIndex(m);
                                            // Stored names get the ESA\ prefix before PlayStream
                                            // receives them.
                                            m_SonidosESAAliados[(int)Posicion].TipoSonido[tipoSonido].ModoSonido[j].FormaSonido[k].Longitud[l][m].Fichero = "ESA\\";
                                            m_SonidosESAAliados[(int)Posicion].TipoSonido[tipoSonido].ModoSonido[j].FormaSonido[k].Longitud[l][m].Fichero += msbFichero.GetStr();
                                        }
                                        m_bAliadosConESA[(int)Posicion] = true;
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns -1 for an unknown name, and CargaSonidosPorToken skips such lists.
    /// </summary>
    private int GetTipoSonidoPorNombre(string Nombre)
    {
        switch (Nombre)
        {
            case "SELECCION":
                return 0;
            case "MOVIMIENTO":
                return 1;
            case "EMPEZAR":
                return 2;
            case "NEGACION":
                return 3;
            case "ORDEN_CUMPLIDA":
                return 4;
            case "HERIDO":
                return 5;
            case "MUERTO":
                return 6;
            case "MUERTO_BUCEANDO":
                return 7;
            case "ESFUERZO":
                return 8;
            case "NO_MAS_PESO":
                return 9;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Reports whether the file opens under a fixed DATA\SONIDOS folder, closing it straight away.
    /// </summary>
    private bool ExisteFichero(string NombreFichero)
    {
        bool result = false;
        SYSFILE archivo = new SYSFILE("C:\\COMM2\\DATA\\SONIDOS\\" + NombreFichero, 1);
        if (archivo.IsOpen())
        {
            result = true;
            archivo.Close();
        }
        return result;
    }

    /// <summary>
    /// Linear search of the special table for the row whose Tipo equals TS; setting i past the end
    /// stops the loop at the first match. Returns -1 when no row matches.
    /// </summary>
    private int GetPosEspecialPorTipo(TTiposSonidosEspeciales TS)
    {
        int result = -1;
        int numEspeciales = m_SonidosESAEspeciales.Length;
        for (int i = 0; i < numEspeciales; i++)
        {
            if (m_SonidosESAEspeciales[i].Tipo == TS)
            {
                result = i;
                i = numEspeciales;
            }
        }
        return result;
    }

    /// <summary>
    /// Builds the shared name and special tables once per type. Each special row holds five sound
    /// values built by Base.STR2FLI from four characters, padded with zeros; NumSonidos counts the
    /// leading used entries.
    /// </summary>
    static CGestorSonidosESA()
    {
        NombresTiposSonido = new string[10] { "SELECCION", "MOVIMIENTO", "EMPEZAR", "NEGACION", "ORDEN_CUMPLIDA", "HERIDO", "MUERTO", "MUERTO_BUCEANDO", "ESFUERZO", "NO_MAS_PESO" };
        ModosSonidos = new string[2] { "NORMAL", "PRECAVIDO" };
        FormaSonidos = new string[2] { "SIMPLE", "MULTIPLE" };
        // Twelve rows; TS_PRESO_FRA_COLDITZ is the only one using all five entries.
        TTablaSonidosESAEspeciales[] tabla = new TTablaSonidosESAEspeciales[12];
        TTablaSonidosESAEspeciales fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_TORTURA,
            NumSonidos = 3,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('T', 'O', '0', '1'),
                Base.STR2FLI('T', 'O', '0', '2'),
                Base.STR2FLI('T', 'O', '0', '3'),
                0u,
                0u
            }
        };
        tabla[0] = fila;
        fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_SMITH_TOSE,
            NumSonidos = 1,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('S', 'M', 'T', 'O'),
                0u,
                0u,
                0u,
                0u
            }
        };
        tabla[1] = fila;
        fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_SMITH_AGRADECE_CURA,
            NumSonidos = 1,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('S', 'M', 'A', 'C'),
                0u,
                0u,
                0u,
                0u
            }
        };
        tabla[2] = fila;
        fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_ESPIA_DISTRAE,
            NumSonidos = 3,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('E', 'S', 'E', '1'),
                Base.STR2FLI('E', 'S', 'E', '2'),
                Base.STR2FLI('E', 'S', 'E', '3'),
                0u,
                0u
            }
        };
        tabla[3] = fila;
        fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_ESPIA_MANDA_MIRAR,
            NumSonidos = 1,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('E', 'S', 'M', 'A'),
                0u,
                0u,
                0u,
                0u
            }
        };
        tabla[4] = fila;
        fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_ESPIA_MANDA_IR,
            NumSonidos = 1,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('E', 'S', 'V', 'A'),
                0u,
                0u,
                0u,
                0u
            }
        };
        tabla[5] = fila;
        fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_NATACHA_DISTRAE,
            NumSonidos = 3,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('N', 'A', 'E', '1'),
                Base.STR2FLI('N', 'A', 'E', '2'),
                Base.STR2FLI('N', 'A', 'E', '3'),
                0u,
                0u
            }
        };
        tabla[6] = fila;
        fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_LAMA_REZA,
            NumSonidos = 1,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('L', 'A', 'R', 'E'),
                0u,
                0u,
                0u,
                0u
            }
        };
        tabla[7] = fila;
        fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_PRESO_USA_COLDITZ,
            NumSonidos = 2,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('P', 'U', 'C', '2'),
                Base.STR2FLI('P', 'U', 'C', '3'),
                0u,
                0u,
                0u
            }
        };
        tabla[8] = fila;
        fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_PRESO_FRA_COLDITZ,
            NumSonidos = 5,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('P', 'F', 'C', '1'),
                Base.STR2FLI('P', 'F', 'C', '2'),
                Base.STR2FLI('P', 'F', 'C', '3'),
                Base.STR2FLI('P', 'F', 'C', '4'),
                Base.STR2FLI('P', 'F', 'C', '5')
            }
        };
        tabla[9] = fila;
        fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_PRESO_ENG_COLDITZ,
            NumSonidos = 3,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('P', 'E', 'C', '1'),
                Base.STR2FLI('P', 'E', 'C', '2'),
                Base.STR2FLI('P', 'E', 'C', '3'),
                0u,
                0u
            }
        };
        tabla[10] = fila;
        fila = new TTablaSonidosESAEspeciales
        {
            Tipo = TTiposSonidosEspeciales.TS_PRESO_HOL_COLDITZ,
            NumSonidos = 3,
            SiguienteSonidoASonar = 0,
            Sonidos = new uint[5]
            {
                Base.STR2FLI('P', 'H', 'C', '1'),
                Base.STR2FLI('P', 'H', 'C', '2'),
                Base.STR2FLI('P', 'H', 'C', '3'),
                0u,
                0u
            }
        };
        tabla[11] = fila;
        m_SonidosESAEspeciales = tabla;
    }
}
