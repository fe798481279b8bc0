/// <summary>
/// Loads one animation description file, turns its sequence list into a fixed-size table of slots
/// keyed by sequence name, and answers queries about joints, geometries, materials, sequences and
/// looks. Init parses the file into a CMsb tree and walks it in order: Init_Representaciones, then
/// Init_Representacion (3D data, nodes, joint flags, materials, then Init_Aspectos), then
/// Init_Secuencia for each listed sequence. The static sequence manager and the name lookup table
/// are shared by every instance, so InitStatic must run before any Init. Once Init succeeds,
/// CreaCtrlAnim and GrabaCargaCtrlAnim build controllers and copy each sequence's loop and chain
/// settings into them. End or Dispose releases the tables.
/// </summary>
public class CInfoAnim
{
    /// <summary>
    /// Number of sequence slots. It sizes m_papSecuencias, bounds every slot index check below, and
    /// is the number of names read from s_TablaConversionSecuencias when the lookup table is built,
    /// so slot i and name i always match.
    /// </summary>
    private const int ENUMSEC_NUM = 865;

    /// <summary>
    /// Set only when Init finishes with a zero result. End reads it to decide whether anything
    /// needs releasing.
    /// </summary>
    private bool m_bOk;
    private string m_pszNombre;
    private string m_pszFiGraf;
    private string m_pszFiltro;
    /// <summary>
    /// One entry per slot, indexed by the number ENUMSEC_FindByName returns. A null entry means
    /// this animation has no such sequence. Init_Secuencia fills a slot only while it is still
    /// null, so the first definition of a name wins.
    /// </summary>
    private TSecuencia[] m_papSecuencias;
    /// <summary>
    /// Geometry index from the GEOMETRIA key. BorraVars sets it to 0, and it stays 0 when the key
    /// is empty. GetGeometriaID puts -1 here when the name is not found.
    /// </summary>
    private int m_iGeometriaDefecto;
    private bool m_bBajoDetalle;
    private int m_iNumJointFlags;
    /// <summary>
    /// One entry per JOINTFLAGS item, holding its joint index and a flag word. Bit 1 is set when
    /// the item lists AUTOORIENTABLE.
    /// </summary>
    private TJointFlags[] m_paJointFlags;
    /// <summary>
    /// Preloaded 3D data. Every joint, geometry, material and sequence query below goes through it.
    /// When it is null they return -1, 0, null or their default.
    /// </summary>
    private CDatosAnimacion3d m_pDA;
    private CBitmap m_pBitmapGfrl;
    private bool m_bNoVisualizarErroresEnConsola;
    /// <summary>
    /// Joint indices for the special attachment points. BorraVars sets them to -1, and -1 means not
    /// resolved.
    /// </summary>
    private int m_iNodoCabeza;
    private int m_iNodoPecho;
    private int m_iNodoPuntaSoplete;
    private int m_iNodoPuntaLanzallamas;
    private int m_iNodoPuntaBazooka;
    private bool m_bSiempreUsaZBuffer;
    private CGestorAnis m_pGestorAni;
    /// <summary>
    /// Material indices read from MAT_CADENA_DER and MAT_CADENA_IZ. uint.MaxValue means unset or
    /// not found.
    /// </summary>
    private uint m_uIdMaterialCadenaDer;
    private uint m_uIdMaterialCadenaIz;
    /// <summary>
    /// Per-look table built by Init_Aspectos. It stays null when the file has no ASPECTOS key.
    /// </summary>
    private TTablaAspectos m_pTablaAspectos;
    /// <summary>
    /// Two 32-bit masks that together cover joints 0 to 63. Bit n of word 0 stands for joint n, and
    /// bit n of word 1 stands for joint n+32.
    /// </summary>
    private uint[] m_auNodosPorDefecto = new uint[2];

    /// <summary>
    /// The object is not usable until Init returns 0. Every other field keeps its default until
    /// then.
    /// </summary>
    public CInfoAnim() { m_bOk = false; }
    /// <summary>
    /// Only calls End, so a second call does nothing because End checks m_bOk first.
    /// </summary>
    public void Dispose()
    {
        End();
    }

    /// <summary>
    /// Drops any existing shared sequence manager, creates a new one and returns its Init result,
    /// where 0 means success. Must run before any instance Init, because Init_Secuencia loads every
    /// sequence through this manager.
    /// </summary>
    public static int InitStatic()
    {
        // In C# a new object is never null, so the result is always the manager's own Init value.
        int ret = 1;

        EndStatic();
        ms_pGestorSecAni = new CGestorSecuenciasAni();
        if (ms_pGestorSecAni != null)
        {
            ret = ms_pGestorSecAni.Init();
        }
        return ret;
    }

    /// <summary>
    /// Only drops the shared reference. InitStatic has to run again before any later Init call can
    /// load sequences.
    /// </summary>
    public static void EndStatic()
    {
        ms_pGestorSecAni = null;
    }

    /// <summary>
    /// Returns 0 on success and 1 on failure, always taken from IsOk. A failed load leaves the
    /// object not usable, with its tables released.
    /// </summary>
    public int Init(CGestorAnis pGestorAni, string pszFileAni)
    {
        int ret = 0;

        // Releases any earlier load, then resets every field to its not-loaded marker, so a reused
        // instance cannot mix data from two files.
        End();
        BorraVars();

        m_pGestorAni = pGestorAni;
        // The path is relative to the installation folder. For example, "X.ANI" becomes
        // "DATA\ANIMS\X.ANI".
        string szCompletePathName = "DATA\\ANIMS\\" + pszFileAni;

        // The bare file name is kept, and Init_Aspectos later compares it against fixed names.
        m_pszNombre = pszFileAni;

        // Macro expansion uses the current game's load macro manager when a game exists, and null
        // otherwise.
        CInfoCMsb pInfoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(szCompletePathName, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, Globals.g_pJuego != null ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
        if (pInfoCMsb != null)
        {
            // The root must hold a REPRESENTACIONES key. Without it the load fails with 1.
            CMsb pMsbRepresentaciones = pInfoCMsb.GetMsb().FindKey("REPRESENTACIONES");
            if (pMsbRepresentaciones != null)
            {
                ret = Init_Representaciones(pMsbRepresentaciones);
            }
            else
            {
                ret = 1;
            }

            // The parsed tree is unloaded here whatever the outcome, so all parsing must finish
            // before this call.
            Globals.g_pGestorCMsb.UnLoadMsb(pInfoCMsb);
        }
        else
        {
            ret = 1;
        }

        if (ret == 0)
        {
            m_bOk = true;
        }
        else
        {
            // On failure the names, slots, joint flags and look table are dropped, and m_bOk stays
            // false.
            LiberaVars();
        }

        return !IsOk() ? 1 : 0;
    }

    /// <summary>
    /// Allocates a fresh array of empty slots and fills it from the first indexed representation
    /// only. Returns 1 when REPRESENTACIONES has no entries, otherwise the result of the sequence
    /// loads.
    /// </summary>
    public int Init_Representaciones(CMsb pMsb)
    {
        int ret = 0;
        int i;

        m_papSecuencias = new TSecuencia[ENUMSEC_NUM];

        if (pMsb.GetNumIndexed() <= 0)
            ret = 1;


        // Reads the graphics file name, the 3D data, the node masks, the joint flags, the
        // materials and the looks before any sequence loads, because sequence loading queries this
        // object.
        if (ret == 0)
            Init_Representacion(pMsb.GetByIndex(0));

        if (ret == 0)
        {
            // Holds a list of groups. When the key is missing the group count is 0 and no sequence
            // is loaded, yet the result stays 0.
            CMsb pMsbListaListasSecuencias = pMsb.GetByIndex(0).FindKey("LISTADELISTASDESECUENCIAS");
            int numListaListas = pMsbListaListasSecuencias != null ? pMsbListaListasSecuencias.GetNumIndexed() : 0;
            for (i = 0; i < numListaListas; i++)
            {
                // Stays empty for plain SECUENCIAS groups. Only SECUENCIAS_MACRO groups pass a
                // macro name on to each sequence.
                string pszNomMacro = "";
                uint secuenciasLen = 0;
                CMsb pMsbSecuencias = pMsbListaListasSecuencias.GetByIndex(i).FindKey("SECUENCIAS");
                if (pMsbSecuencias != null)
                    secuenciasLen = (uint)pMsbSecuencias.GetNumIndexed();
                else
                {
                    // Used only when the group has no SECUENCIAS key. A group with neither key
                    // adds no sequences.
                    pMsbSecuencias = pMsbListaListasSecuencias.GetByIndex(i).FindKey("SECUENCIAS_MACRO");
                    if (pMsbSecuencias != null)
                    {
                        secuenciasLen = (uint)pMsbSecuencias.GetNumIndexed();
                        pszNomMacro = pMsbListaListasSecuencias.GetByIndex(i).FindKeyedStr("NOMBRE_MACRO", "");
                    }
                }
                // The ret check stops loading at the first failing sequence. The outer loop keeps
                // running, but no inner loop runs again once ret is non-zero.
                for (int j = 0; j < secuenciasLen && ret == 0; j++)
                    ret = Init_Secuencia(pMsbSecuencias.GetByIndex(j), pszNomMacro);
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns 0 on success. After the first failing step each later block is skipped because it
    /// checks ret, but the filter and graphics names are stored regardless.
    /// </summary>
    public int Init_Representacion(CMsb pMsb)
    {
        CMsb pFinalGfrl;
        int ret = 0;
        string str;
        string szNombreFicheroGeometria, szNombreFicheroGrl, szGeometriaPorDefecto;
        bool bEnvironment = false;

        // FIGRAF names the 3D data file to preload, and FILTRO is stored and later handed to every
        // controller CreaCtrlAnim builds.
        CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "FIGRAF", out szNombreFicheroGrl, "", null);
        CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "FILTRO", out str, "", null);

        if (ret == 0)
        {
            // BAJO_DETALLE must be present. When it is missing, ret becomes 1 and no 3D data,
            // nodes or looks are loaded.
            pFinalGfrl = pMsb.FindKey("BAJO_DETALLE");
            if (pFinalGfrl != null)
                m_bBajoDetalle = pFinalGfrl.GetBool();
            else
                m_bBajoDetalle = false;
            if (pFinalGfrl == null)
                ret = 1;
        }

        // Optional. An empty name leaves m_iGeometriaDefecto at 0.
        CMsb.INIT_STR(pMsb, "GEOMETRIA", out szGeometriaPorDefecto, "");

        if (ret == 0)
        {
            // Optional flag, false by default, passed on to the 3D data preload.
            CMsb pMsbEnvironment = pMsb.FindKey("ENVIRONMENT");
            if (pMsbEnvironment != null)
            {
                bEnvironment = pMsbEnvironment.GetBool();
            }
            else
            {
                bEnvironment = false;
            }
        }

        m_pszFiltro = str;
        m_pszFiGraf = szNombreFicheroGrl;

        if (ret == 0)
        {
            // When true, sequence name lookups and sequence loading are asked not to report errors
            // on the console.
            CMsb pMsbSiNoVisualizarErroresEnConsola = pMsb.FindKey("NOVISUALIZARERRORESENCONSOLA");
            if (pMsbSiNoVisualizarErroresEnConsola != null)
            {
                m_bNoVisualizarErroresEnConsola = pMsbSiNoVisualizarErroresEnConsola.GetBool();
            }
            else
            {
                m_bNoVisualizarErroresEnConsola = false;
            }
        }

        if (ret == 0)
        {
            // A null result fails the representation. Every ID lookup after this point needs
            // m_pDA, so the order of these steps matters.
            m_pDA = Globals.g_pMundo.GetGestorDatosAnimacion().PrecargaAnimacion3d(szNombreFicheroGrl, bEnvironment);
            if (m_pDA != null)
            {
                if (szGeometriaPorDefecto.Length > 0)
                    m_iGeometriaDefecto = GetGeometriaID(szGeometriaPorDefecto);

                //------------------------------ nodos por defecto
                ret = GetListaNodos(pMsb, "NODOSPORDEFECTO", m_auNodosPorDefecto, true);

                //------------------------------ nodos comodines
                CMsb.INIT_STR(pMsb, "NODOCABEZA", out szNombreFicheroGeometria, "");
                // A name that is given but not found stores -1 here, and the fixed fallback names
                // below then try again.
                if (szNombreFicheroGeometria.Length > 0)
                    m_iNodoCabeza = GetJointID(szNombreFicheroGeometria);

                CMsb.INIT_STR(pMsb, "NODOPECHO", out szNombreFicheroGeometria, "");
                if (szNombreFicheroGeometria.Length > 0)
                    m_iNodoPecho = GetJointID(szNombreFicheroGeometria);

                CMsb.INIT_STR(pMsb, "NODOPUNTASOPLETE", out szNombreFicheroGeometria, "");
                if (szNombreFicheroGeometria.Length > 0)
                    m_iNodoPuntaSoplete = GetJointID(szNombreFicheroGeometria);

                CMsb.INIT_STR(pMsb, "NODOPUNTALANZALLAMAS", out szNombreFicheroGeometria, "");
                if (szNombreFicheroGeometria.Length > 0)
                    m_iNodoPuntaLanzallamas = GetJointID(szNombreFicheroGeometria);

                CMsb.INIT_STR(pMsb, "NODOPUNTABAZOOCA", out szNombreFicheroGeometria, "");
                if (szNombreFicheroGeometria.Length > 0)
                    m_iNodoPuntaBazooka = GetJointID(szNombreFicheroGeometria);

                // These fallbacks run only while a node is still -1, that is, when its key was
                // empty or its name was not found. They pass false for bShowError.
                if (m_iNodoCabeza == -1)
                    m_iNodoCabeza = GetJointID("Bip01 Head", false);
                if (m_iNodoPecho == -1)
                    m_iNodoPecho = GetJointID("Bip01 Spine1", false);
                if (m_iNodoPuntaSoplete == -1)
                    m_iNodoPuntaSoplete = GetJointID("Soplete", false);
                if (m_iNodoPuntaLanzallamas == -1)
                    m_iNodoPuntaLanzallamas = GetJointID("Lanzallamas", false);
                if (m_iNodoPuntaBazooka == -1)
                    m_iNodoPuntaBazooka = GetJointID("bazooka", false);

                // Optional list. Each item must name a JOINT and may carry a FLAGS list of
                // strings.
                CMsb pMsbJointFlags = pMsb.FindKey("JOINTFLAGS");
                if (pMsbJointFlags != null)
                {
                    int iNumey = pMsbJointFlags.GetNumIndexed();
                    if (iNumey != 0)
                    {
                        m_iNumJointFlags = iNumey;
                        m_paJointFlags = Arrays.NewArray<TJointFlags>(iNumey);
                        for (int i = 0; i < iNumey; i++)
                        {
                            CMsb pMsbJF = pMsbJointFlags.GetByIndex(i);
                            string szJoint;
                            // The default here is a single space, unlike the empty default for the
                            // other mandatory keys.
                            CMsb.INIT_STR_OBLIGATORIO_FMT(pMsbJF, "JOINT", out szJoint, " ", null);

                            // Flags start at 0, so an item whose joint is not found keeps a zero
                            // flag word.
                            m_paJointFlags[i].uJoint = GetJointID(szJoint);
                            m_paJointFlags[i].uFlags = 0;
                            //si hay un error en el joint, no se sigue.
                            if (m_paJointFlags[i].uJoint != -1)
                            {
                                CMsb pMsbFlags = pMsbJF.FindKey("FLAGS");
                                if (pMsbFlags != null)
                                {
                                    int numFlags = pMsbFlags.GetNumIndexed();
                                    if (numFlags != 0)
                                    {
                                        m_paJointFlags[i].uFlags = 0;
                                        for (int j = 0; j < numFlags; j++)
                                        {
                                            // The comparison ignores case, so "autoorientable"
                                            // also sets bit 1. Any other flag string is ignored.
                                            if (Base.stricmp(pMsbFlags.GetByIndex(j).GetStr(), "AUTOORIENTABLE") == 0)
                                            {
                                                m_paJointFlags[i].uFlags |= 1u;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }

            }
            else
                ret = 1;
        }

        if (ret == 0)
        {
            // Both chain materials are optional. A name that is not found gives -1, which the cast
            // turns into uint.MaxValue, the same value BorraVars uses for unset.
            pFinalGfrl = pMsb.FindKey("MAT_CADENA_IZ");
            if (pFinalGfrl != null)
            {
                str = pFinalGfrl.GetStr();
                m_uIdMaterialCadenaIz = (uint)GetMaterialID(str);
            }

            pFinalGfrl = pMsb.FindKey("MAT_CADENA_DER");
            if (pFinalGfrl != null)
            {
                str = pFinalGfrl.GetStr();
                m_uIdMaterialCadenaDer = (uint)GetMaterialID(str);
            }
        }

        if (ret == 0)
        {
            // Optional, false when the key is missing.
            m_bSiempreUsaZBuffer = pMsb.FindKeyedBool("SIEMPRE_USA_Z_BUFFER", false);
        }

        //Aspectos
        if (ret == 0)
        {
            // Looks are optional: without ASPECTOS the result is unchanged. When the key is
            // present and Init_Aspectos returns non-zero, for example for an empty list, the
            // representation fails.
            CMsb pAspectosMsb = pMsb.FindKey("ASPECTOS");
            int retAsps = 1;
            if (pAspectosMsb != null)
                retAsps = Init_Aspectos(pAspectosMsb);

            if (null != pAspectosMsb && 0 != retAsps)
                ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Loads one listed sequence into its slot and always returns 0. Names not in the table and
    /// names already loaded are skipped.
    /// </summary>
    public int Init_Secuencia(CMsb pMsb, string pszNomMacro)
    {
        int ret = 0;

        CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "SEC", out string szSecuencia, "", null);

        // An unknown name makes ENUMSEC_FindByName return uint.MaxValue, and the int cast turns
        // that into -1, which the next test catches.
        int nNumSec = (int)CInfoAnim.ENUMSEC_FindByName(szSecuencia, !m_bNoVisualizarErroresEnConsola);
        if (nNumSec != -1 && m_papSecuencias[nNumSec] == null)
        {

            //------------------------ cargamos la secuencia correspondiente
            m_papSecuencias[nNumSec] = ms_pGestorSecAni.CargaSecuencia(this, pMsb, pszNomMacro, m_bNoVisualizarErroresEnConsola);
        }

        return ret;
    }

    public int Init_Gfrl(CMsb pMsb, string pszFiGraf)
    {
        int ret = 0;
        string szNombreBitMapGrl;

        CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "BITMAP", out szNombreBitMapGrl, " ", null);

        if (ret == 0)
        {
            string szCompletePathNameGfrl = "DATA\\ANIMS\\GRL\\" + pszFiGraf;
            m_pGestorAni.GetMultiGfrl().InsertaGraphicsResourceLibrary(szCompletePathNameGfrl);
            m_pBitmapGfrl = m_pGestorAni.GetMultiGfrl().GetBitmapByName(szNombreBitMapGrl);
        }

        return ret;
    }


    /// <summary>
    /// Builds the look table: per look type, a geometry index and an offset into the material
    /// translations, plus one material translation row per list entry. Returns 1 for an empty list
    /// and 0 otherwise.
    /// </summary>
    public int Init_Aspectos(CMsb pMsb)
    {
        int ret = 0;
        int numAspectos = pMsb.GetNumIndexed();
        bool hayOficinista = false;
        int i;


        // For these four animation files the table gets one extra row and the extra look added at
        // the end of this method.
        if (Base.EqualString(m_pszNombre, "PRESOAME.ANI") ||
                Base.EqualString(m_pszNombre, "PRESOHOLAN.ANI") ||
                Base.EqualString(m_pszNombre, "PRESOFRANCES.ANI") ||
                Base.EqualString(m_pszNombre, "PRESOINGLES.ANI"))
        {
            hayOficinista = true;
        }

        if (numAspectos <= 0)
            ret = 1;

        if (ret == 0)
        {
            int j;
            int offReferencia = 0;

            // Each translation row has one entry per material of the loaded model.
            int numMat = (int)GetNumMateriales();

            //Inicializamos el struct
            m_pTablaAspectos = new TTablaAspectos();
            // -1 in both arrays means the look type is absent, which is exactly what TieneAspecto
            // tests.
            for (i = 0; i < (int)TipoAspecto.ASPECTO_NASPECTOS; i++)
            {
                m_pTablaAspectos.aOffTraducciones[i] = -1;
            }
            for (i = 0; i < (int)TipoAspecto.ASPECTO_NASPECTOS; i++)
            {
                m_pTablaAspectos.aGeometrias[i] = -1;
            }

            if (hayOficinista)
            {
                // The extra row is allocated but never filled here, so it keeps the all-zero
                // contents of a new uint array.
                m_pTablaAspectos.aTraduccionMateriales = new uint[numAspectos + 1][];
                for (int k = 0; k < numAspectos + 1; k++)
                {
                    m_pTablaAspectos.aTraduccionMateriales[k] = new uint[numMat];
                }
                m_pTablaAspectos.iNumAspectos = numAspectos + 1;
            }
            else
            {
                m_pTablaAspectos.aTraduccionMateriales = new uint[numAspectos][];
                for (int k = 0; k < numAspectos; k++)
                {
                    m_pTablaAspectos.aTraduccionMateriales[k] = new uint[numMat];
                }
                m_pTablaAspectos.iNumAspectos = numAspectos;
            }

            m_pTablaAspectos.iNumMateriales = numMat;

            // Rows are indexed by list position i, not by look type. A skipped entry keeps an
            // all-zero row rather than an identity row.
            for (i = 0; i < numAspectos; i++)
            {
                CMsb pMsbAspecto = pMsb.GetByIndex(i);
                TipoAspecto nAspecto = Aspectos.GetTipoAspectoPorNombre(pMsbAspecto.FindKeyedStr("NOMBRE", ""));
                //Si no encuentra el nombre, se salta el aspecto silenciosamente.
                if (nAspecto != TipoAspecto.ASPECTO_DEFAULT)
                {
                    // An entry without GEOMETRIA adds neither geometry nor translations and does
                    // not advance offReferencia.
                    CMsb pMsbGeometriaAspecto = pMsbAspecto.FindKey("GEOMETRIA");
                    if (pMsbGeometriaAspecto != null)
                    {
                        string nombreGeometria = pMsbGeometriaAspecto.GetStr();

                        if (nombreGeometria.Length > 0)
                        {
                            // A name that is not found stores -1, which leaves this look's
                            // geometry marked absent.
                            m_pTablaAspectos.aGeometrias[(int)nAspecto] = (short)GetGeometriaID(nombreGeometria);
                        }
                        // Se construye matriz unidad
                        for (j = 0; j < numMat; j++)
                        {
                            // For example, with 3 materials the row becomes {0, 1, 2} before any
                            // translations overwrite it.
                            m_pTablaAspectos.aTraduccionMateriales[i][j] = (uint)j;
                        }

                        CMsb pMsbTraduccionesAspecto = pMsbAspecto.FindKey("TRADUCCIONES");
                        if (pMsbTraduccionesAspecto != null)
                        {
                            int numTrads = pMsbTraduccionesAspecto.GetNumIndexed();

                            // Traducciones de Materiales del Aspecto
                            for (j = 0; j < numTrads; j++)
                            {
                                CMsb pMsbNumTrad = pMsbTraduccionesAspecto.GetByIndex(j);
                                if (pMsbNumTrad != null)
                                {
                                    // Each translation holds two strings, original then
                                    // destination. Both must name existing materials, or the pair
                                    // is ignored. For example, original 2 to destination 5 sets
                                    // row[2] = 5.
                                    CMsb pMsbTradOriginal = pMsbNumTrad.GetByIndex(0);
                                    CMsb pMsbTradDestino = pMsbNumTrad.GetByIndex(1);
                                    if (pMsbTradOriginal != null && pMsbTradDestino != null)
                                    {
                                        int nTradOriginal = GetMaterialID(pMsbTradOriginal.GetStr());
                                        int nTradDestino = GetMaterialID(pMsbTradDestino.GetStr());

                                        if (nTradOriginal != -1 && nTradDestino != -1)
                                        {
                                            m_pTablaAspectos.aTraduccionMateriales[i][nTradOriginal] = (uint)nTradDestino;
                                        }
                                    }
                                }
                            }
                            // The offset recorded is the value before this entry advances it, and
                            // it is set only when TRADUCCIONES exists.
                            m_pTablaAspectos.aOffTraducciones[(int)nAspecto] = (short)offReferencia;
                        }

                        // Advances by one row's width for every entry with GEOMETRIA. For example,
                        // with 10 materials and entries 0 and 2 both having geometry and
                        // translations, their offsets are 0 and 10.
                        offReferencia += numMat;
                    }


                }
            }
            //el oficinista se añade artificiosamente
            if (hayOficinista)
            {
                TipoAspecto nAspecto;
                // Only the geometry is set for this look, with no translation offset, so
                // TieneAspecto reports it through aGeometrias.
                nAspecto = Aspectos.GetTipoAspectoPorNombre("OficinistaAle");
                m_pTablaAspectos.aGeometrias[(int)nAspecto] = (short)GetGeometriaID("OFICINISTA");
            }
        }

        return ret;
    }

    /// <summary>
    /// Each of these returns -1 when the joint was not resolved.
    /// </summary>
    public int GetNodoCabeza() { return m_iNodoCabeza; }
    public int GetNodoPecho() { return m_iNodoPecho; }
    public int GetNodoPuntaSoplete() { return m_iNodoPuntaSoplete; }
    public int GetNodoPuntaLanzallamas() { return m_iNodoPuntaLanzallamas; }
    public int GetNodoPuntaBazooka() { return m_iNodoPuntaBazooka; }

    /// <summary>
    /// Both return uint.MaxValue when the material is unset or was not found.
    /// </summary>
    public uint GetMatCadenaIz() { return m_uIdMaterialCadenaIz; }
    public uint GetMatCadenaDer() { return m_uIdMaterialCadenaDer; }

    /// <summary>
    /// Does nothing unless Init succeeded. LiberaVars leaves m_pDA, the node indices and the
    /// material ids in place, and the next Init resets them through BorraVars.
    /// </summary>
    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    public bool IsOk() { return m_bOk; }

    /// <summary>
    /// Builds a controller with this animation and the FILTRO string. Returns null when the
    /// controller's Init is non-zero. On success it copies the loop and chain settings of every
    /// loaded sequence into it.
    /// </summary>
    public CCtrlAnim CreaCtrlAnim(bool bConSombra)
    {
        CCtrlAnim pCtrlAnim = new CCtrlAnim();
        if (pCtrlAnim.Init(this, m_pszFiltro, bConSombra) == 0)
        {
            AjustarAtributosSeqEnEngineGrafico(pCtrlAnim);
        }
        else
        {
            pCtrlAnim = null;
        }

        return pCtrlAnim;
    }

    public string GetNombre() { return m_pszNombre; }
    public string GetFiGraf() { return m_pszFiGraf; }

    /// <summary>
    /// Returns null when nothing is loaded, when the index is at or beyond ENUMSEC_NUM (for example
    /// uint.MaxValue from a failed name lookup), or when the slot is empty.
    /// </summary>
    public TSecuencia GetSecuencia(uint nSecuencia)
    {
        if (m_papSecuencias != null && nSecuencia >= 0 && nSecuencia < ENUMSEC_NUM)
        {
            return m_papSecuencias[nSecuencia];
        }

        return null;
    }

    /// <summary>
    /// Same bounds and null checks as GetSecuencia, reduced to a bool.
    /// </summary>
    public bool GetTieneSecuencia(uint nSecuencia)
    {
        if (m_papSecuencias != null && (nSecuencia >= 0 && nSecuencia < ENUMSEC_NUM) && m_papSecuencias[nSecuencia] != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the lowest slot that holds a sequence, or uint.MaxValue when none does. The loop
    /// condition stops the scan at the first hit.
    /// </summary>
    public uint GetFirstNumSec()
    {
        uint nSec = uint.MaxValue;

        for (int i = 0; i < ENUMSEC_NUM && nSec == uint.MaxValue; ++i)
        {
            if (m_papSecuencias[i] != null)
            {
                nSec = (uint)i;
            }
        }

        return nSec;
    }

    /// <summary>
    /// Finds a named time mark's frame. A null name picks the first mark, names compare without
    /// case, and the first match wins. For example, with marks inicio@0 and golpe@12, "GOLPE" gives
    /// 12. No marks, or no match, gives uint.MaxValue.
    /// </summary>
    public uint GetFrameMarcaTiempoSec(TSecuencia pSec, string pszNombreMarca, string pszNombreSec)
    {
        uint fotDef = uint.MaxValue;

        if (pSec != null)
        {
            if (pSec.uCantMarcasTiempo != 0)
            {
                bool bEncontrada;
                uint i;
                uint iSec = 0;
                if (pszNombreMarca != null)
                {
                    bEncontrada = false;
                    for (i = 0; i < pSec.uCantMarcasTiempo && !bEncontrada; ++i)
                    {
                        TMarcaTiempo pMarca;
                        pMarca = pSec.paMarcasTiempo[i];
                        if (Base.EqualStringNoCase(pszNombreMarca, pMarca.szNombre))
                        {
                            bEncontrada = true;
                            iSec = i;
                        }
                    }
                }
                else
                {
                    bEncontrada = true;
                    iSec = 0;
                }

                if (bEncontrada == true)
                {
                    fotDef = pSec.paMarcasTiempo[iSec].uFrame;
                }
            }
        }
        return fotDef;
    }

    /// <summary>
    /// Resolves the slot first. An empty or out-of-range slot gives uint.MaxValue without
    /// searching.
    /// </summary>
    public uint GetFrameMarcaTiempoNumSec(uint NumSec, string pszNombreMarca)
    {
        uint fotDef = uint.MaxValue;
        TSecuencia pSec = GetSecuencia(NumSec);
        if (pSec != null)
        {
            fotDef = GetFrameMarcaTiempoSec(pSec, pszNombreMarca, GetSecuenciaNombre(NumSec));
        }

        return fotDef;
    }

    /// <summary>
    /// Frame count of the 3D sequence behind a slot, found through GetNumSecEnAbi. It is 1 when
    /// there is no 3D data or no such sequence. The slot must be loaded, because GetNumSecEnAbi
    /// reads its entry directly.
    /// </summary>
    public int GetLongitudSecuencia(uint nSecuencia)
    {
        int iLong = 1;

        if (m_pDA != null)
        {
            CSecuenciaAnimacion pseqAni = m_pDA.GetGestorSecuencias().GetSeqByIdx(GetNumSecEnAbi(nSecuencia));
            if (pseqAni != null)
                iLong = (int)pseqAni.GetFotogramas();
        }

        return iLong;
    }

    /// <summary>
    /// 0 when no 3D data is loaded.
    /// </summary>
    public uint GetNumJoints()
    {
        int ret = 0;

        if (m_pDA != null)
            ret = (int)m_pDA.GetModelo().GetEsqueleto().GetNumJoints();

        return (uint)ret;
    }

    /// <summary>
    /// -1 when no 3D data is loaded. Otherwise the skeleton's own answer, which this class treats
    /// as -1 for an unknown name.
    /// </summary>
    public int GetJointID(string szNombre, bool bShowError = true)
    {
        int ret = -1;

        if (m_pDA != null)
            ret = m_pDA.GetModelo().GetEsqueleto().GetJointID(szNombre);

        return ret;
    }

    /// <summary>
    /// -1 when no 3D data is loaded, as with joints.
    /// </summary>
    public int GetGeometriaID(string szNombre)
    {
        int ret = -1;

        if (m_pDA != null)
            ret = m_pDA.GetModelo().GetEsqueleto().GetGeometriaID(szNombre);

        return ret;
    }

    /// <summary>
    /// 0 without 3D data. Init_Aspectos then builds zero-length translation rows.
    /// </summary>
    public uint GetNumMateriales()
    {
        uint ret = 0;

        if (m_pDA != null)
            ret = m_pDA.GetModelo().GetMateriales().GetNumMateriales();

        return ret;
    }

    /// <summary>
    /// -1 without 3D data. Callers treat -1 as not found.
    /// </summary>
    public int GetMaterialID(string szNombre)
    {
        int ret = -1;

        if (m_pDA != null)
            ret = m_pDA.GetModelo().GetMateriales().GetMaterialID(szNombre);

        return ret;
    }

    /// <summary>
    /// Fills the two-word joint mask from a list of joint names and always returns 0. Both words
    /// start at 0, so a present but empty list gives no visible joints, while a missing key gives
    /// all bits set only when the flag asks for it.
    /// </summary>
    public int GetListaNodos(CMsb pMsb, string pszClave, uint[] auNodos, bool bSiNoEncuentraInicializaTodosVisibles)
    {
        int ret = 0;

        auNodos[0] = 0;
        auNodos[1] = 0;
        CMsb pMsbListaNodos = pMsb.FindKey(pszClave);
        if (pMsbListaNodos != null)
        {
            int numNodos = pMsbListaNodos.GetNumIndexed();
            if (numNodos != 0)
            {
                for (int i = 0; i < numNodos && ret == 0; i++)
                {
                    CMsb pMsbJoint = pMsbListaNodos.GetByIndex(i);
                    if (pMsbJoint != null)
                    {
                        string szJoint = pMsbJoint.GetStr();
                        int nJoint = GetJointID(szJoint);

                        if (nJoint != -1)
                        {
                            // Joint 3 sets bit 3 of word 0 (value 8), and joint 35 sets bit 3 of
                            // word 1. C# masks a uint shift count to 5 bits, so joint 67 would
                            // also land on bit 3 of word 1.
                            if (nJoint < 32)
                            {
                                uint uFlag = (uint)1 << nJoint;
                                auNodos[0] |= uFlag;
                            }
                            else
                            {
                                uint uFlag = (uint)1 << (nJoint - 32);
                                auNodos[1] |= uFlag;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (bSiNoEncuentraInicializaTodosVisibles)
            {
                auNodos[0] = uint.MaxValue;
                auNodos[1] = uint.MaxValue;
            }
        }

        return ret;
    }

    /// <summary>
    /// Without 3D data the -1 start value comes back as uint.MaxValue.
    /// </summary>
    public uint GetNSeqByName(string pszName)
    {
        int ret = -1;

        if (m_pDA != null)
            ret = (int)m_pDA.GetNSeqByName(pszName);

        return (uint)ret;
    }

    /// <summary>
    /// Looks up a sequence by its index in the 3D data, not by slot. Returns null without 3D data.
    /// </summary>
    public CSecuenciaAnimacion GetSeqByIdx(uint uNumEnAbi)
    {
        CSecuenciaAnimacion pRet = null;

        if (m_pDA != null)
            pRet = m_pDA.GetGestorSecuencias().GetSeqByIdx(uNumEnAbi);

        return pRet;
    }

    public CBitmap GetBitmapGrl()
    {
        return m_pBitmapGfrl;
    }

    public bool GetSiempreUsaZBuffer()
    {
        return m_bSiempreUsaZBuffer;
    }

    /// <summary>
    /// Maps a slot to the sequence index in the 3D data. The slot must be loaded. uint.MaxValue
    /// means there is no 3D sequence, as AjustarAtributosSeqEnEngineGrafico checks.
    /// </summary>
    public uint GetNumSecEnAbi(uint uNumSecEnAni)
    {
        return m_papSecuencias[uNumSecEnAni].uNumEnAbi;
    }

    /// <summary>
    /// Index in the 3D data of the sequence that follows this one. uint.MaxValue means nothing
    /// follows.
    /// </summary>
    public uint GetNumSecAbiEncadenada(uint uNumSecEnAni)
    {
        return m_papSecuencias[uNumSecEnAni].uNumAbiSecEncadenada;
    }

    /// <summary>
    /// Returns the field's own array, so any change the caller makes alters the stored default
    /// masks.
    /// </summary>
    public uint[] GetNodosPorDefecto()
    {
        return m_auNodosPorDefecto;
    }

    /// <summary>
    /// A failed lookup (-1) comes back as uint.MaxValue.
    /// </summary>
    public uint GetGeometriaPorDefecto()
    {
        return (uint)m_iGeometriaDefecto;
    }

    //Devuelve los datos de la animacion 3d.
    public CDatosAnimacion3d GetDatosAnimacion3d()
    {
        return m_pDA;
    }

    /// <summary>
    /// For each loaded slot, enables looping on the controller when flag 16384 is set and the slot
    /// has a 3D sequence. It also links a next sequence whenever a chained index is set.
    /// </summary>
    public void AjustarAtributosSeqEnEngineGrafico(CCtrlAnim pCtrlAnim)
    {
        if (pCtrlAnim != null)
        {
            for (int i = 0; i < ENUMSEC_NUM; ++i)
            {
                if (m_papSecuencias[i] != null)
                {
                    if (m_papSecuencias[i].Flags.IsSet(16384u))
                    {
                        if (GetNumSecEnAbi((uint)i) != uint.MaxValue)
                        {
                            pCtrlAnim.SetLoopSecuencia(GetNumSecEnAbi((uint)i), true);
                        }
                    }
                    if (GetNumSecAbiEncadenada((uint)i) != uint.MaxValue)
                    {
                        pCtrlAnim.SetNextSecuencia(GetNumSecEnAbi((uint)i), GetNumSecAbiEncadenada((uint)i));
                    }
                }
            }
        }
    }

    /// <summary>
    /// When reading, a new controller replaces the one passed in and is returned. When writing, the
    /// given controller is serialised and returned as is. After a read, the loop and chain settings
    /// are applied again from this object's sequences.
    /// </summary>
    public CCtrlAnim GrabaCargaCtrlAnim(ISavRW _pRW, CCtrlAnim _pCtrlAnim)
    {
        if (_pRW.IsReading())
        {
            _pCtrlAnim = new CCtrlAnim();
        }

        _pCtrlAnim.Serialise(_pRW);

        if (_pRW.IsReading())
        {
            AjustarAtributosSeqEnEngineGrafico(_pCtrlAnim);
        }
        return _pCtrlAnim;
    }

    public TTablaAspectos GetTablaAspectos() { return m_pTablaAspectos; }

    //Devuelve si tiene el Aspecto
    public bool TieneAspecto(TipoAspecto Aspecto)
    {
        // False when there is no look table or the type is at or beyond ASPECTO_NASPECTOS.
        // Otherwise true when the look has either a translation offset or a geometry.
        return m_pTablaAspectos != null && Aspecto < TipoAspecto.ASPECTO_NASPECTOS && (m_pTablaAspectos.aOffTraducciones[(int)Aspecto] != -1 ||
            m_pTablaAspectos.aGeometrias[(int)Aspecto] != -1);
    }

    /// <summary>
    /// For each anchor key, computes the distance to the next key, wrapping the last key back to
    /// the first. A key with bCambioPie measures from its fOffsetSec instead of its fOffset. Does
    /// nothing when the slot is empty.
    /// </summary>
    public void Anclaje_CalculoInicialDistChange(uint nSecuencia)
    {
        TSecuencia pSec = GetSecuencia(nSecuencia);

        if (pSec != null)
        {
            int j;

            TInfoAnclajes info = pSec.pInfoAnclajes;
            for (int i = 0; i < info.uCantKeysAnclajes; i++)
            {
                TKeyAnclaje key1 = info.paKeysAnclajes[i];

                // With 3 keys the pairs are 0→1, 1→2 and 2→0. A single key is paired with itself.
                // With no keys the loop body never runs.
                j = ((i < (info.uCantKeysAnclajes - 1u)) ? i + 1 : 0);

                TKeyAnclaje key2 = info.paKeysAnclajes[j];

                if (key1.bCambioPie)
                {
                    key1.fDistChange = (key1.fOffsetSec - key2.fOffset);
                }
                else
                {
                    key1.fDistChange = (key1.fOffset - key2.fOffset);
                }
            }
        }
    }

    /// <summary>
    /// Sets the not-loaded markers that later checks rely on: joint nodes -1, material ids
    /// uint.MaxValue, default geometry 0, null data and tables. It leaves m_bOk, m_pGestorAni, the
    /// node masks and the z-buffer flag unchanged.
    /// </summary>
    private void BorraVars()
    {
        m_pszNombre = null;
        m_pszFiGraf = null;
        m_pszFiltro = null;

        m_iNumJointFlags = 0;
        m_paJointFlags = null;

        m_iGeometriaDefecto = 0;

        m_bBajoDetalle = false;

        m_papSecuencias = null;
        m_pDA = null;

        m_pBitmapGfrl = null;

        m_bNoVisualizarErroresEnConsola = false;

        m_iNodoCabeza = -1;
        m_iNodoPecho = -1;
        m_iNodoPuntaSoplete = -1;
        m_iNodoPuntaLanzallamas = -1;
        m_iNodoPuntaBazooka = -1;

        m_uIdMaterialCadenaDer = uint.MaxValue;
        m_uIdMaterialCadenaIz = uint.MaxValue;

        m_pTablaAspectos = null;
    }

    /// <summary>
    /// Drops the names, sequence slots, joint flags and look table. m_pDA, the bitmap, the node
    /// indices and the counters keep their values until the next BorraVars.
    /// </summary>
    private void LiberaVars()
    {
        m_paJointFlags = null;
        m_pszFiltro = null;
        m_pszNombre = null;
        m_pszFiGraf = null;
        m_papSecuencias = null;

        //Liberar tabla de aspectos
        if (m_pTablaAspectos != null)
        {
            m_pTablaAspectos.aTraduccionMateriales = null;
            m_pTablaAspectos = null;
        }
    }

    /// <summary>
    /// Name for a slot number, or null for any index at or beyond ENUMSEC_NUM.
    /// </summary>
    public static string GetSecuenciaNombre(uint nSecuencia) { return (nSecuencia >= 0 && nSecuencia < ENUMSEC_NUM) ? CInfoAnim.s_TablaConversionSecuencias[nSecuencia] : null; }


    //Busca el numero de secuencia por nombre
    public static uint ENUMSEC_FindByName(string pszSecuencia, bool bShowError = false)
    {
        // The first call builds a dictionary from StringHash of each table name to its index.
        // Later lookups hash the given name and look it up there. Returns uint.MaxValue when the
        // name is unknown.
        int nSecuencia;

        if (s_lookupTable == null)
        {
            s_lookupTable = new System.Collections.Generic.Dictionary<int, int>();
            for (int i = 0; i < ENUMSEC_NUM; ++i)
            {
                // If two names hash to the same value, the later index overwrites the earlier one.
                s_lookupTable[Globals.StringHash(s_TablaConversionSecuencias[i])] = i;
            }
        }

        if (!s_lookupTable.TryGetValue(Globals.StringHash(pszSecuencia), out nSecuencia))
        {
            // "radio", in any case, is treated as an alias and returns the BASE slot.
            if (string.Compare(pszSecuencia, "radio", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ENUMSEC_FindByName("BASE");
            }

            nSecuencia = -1;
        }

        return (uint)nSecuencia;
    }


    /// <summary>
    /// Shared by every instance. Created by InitStatic, dropped by EndStatic and used by each
    /// Init_Secuencia.
    /// </summary>
    private static CGestorSecuenciasAni ms_pGestorSecAni = null;
    /// <summary>
    /// Built on the first ENUMSEC_FindByName call and kept for the life of the process. It is not
    /// rebuilt when InitStatic runs again.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, int> s_lookupTable = null;

    /// <summary>
    /// A name's position is its slot number, so inserting or reordering names changes every later
    /// slot number. The table must hold at least ENUMSEC_NUM names, because the lookup build reads
    /// that many.
    /// </summary>
    public static readonly string[] s_TablaConversionSecuencias = new string[]
    {
        "ABRIR_PUERTA",
        "FORZAR",
        "FORZAR_AGACHARSE",
        "FORZAR_LEVANTARSE",

        "BASE",

        "QUIETO",
        "QUIETO_DE_PIE",
        "QUIETO_DE_PIE_EN_ASCENSOR",
        "QUIETO_SIGILO",
        "QUIETO_GIRO_180_DRH",
        "QUIETO_GIRO_180_IZQ",
        "QUIETO_GIRO_90_DRH",
        "QUIETO_GIRO_90_IZQ",

        "ANDAR",
        "ANDAR_HACIA_DER",
        "ANDAR_HACIA_IZQ",
        "ANDAR_SIGILO",
        "ANDAR_SUBIR_ESCALON",
        "ANDAR_AGUA",

        "ARRASTRARSE",
        "ARRASTRARSE_GIRO_180_DRH",
        "ARRASTRARSE_GIRO_180_IZQ",
        "ARRASTRARSE_GIRO_90_DRH",
        "ARRASTRARSE_GIRO_90_IZQ",

        "BAJAR_ESCALERAS",

        "COMIENZA_ANDAR_GIRO_180_DRH",
        "COMIENZA_ANDAR_GIRO_180_IZQ",
        "COMIENZA_ANDAR_GIRO_90_DRH",
        "COMIENZA_ANDAR_GIRO_90_IZQ",

        "CORRER",
        "CORRER_AGUA",
        "CORRER_BAJAR_ESCALERAS",
        "CORRER_FRENADA",
        "CORRER_GIRO_DRH",
        "CORRER_GIRO_IZQ",
        "CORRER_HERIDO",
        "CORRER_SUBIR_ESCALERAS",
        "CORRER_Q",
        "CORRER_GIRO_IZQ_Q",
        "CORRER_GIRO_DRH_Q",


        "SUBIR_ESCALERAS",
   		"ANDAR_AMENAZANTE",
		"ANDAR_HERIDO",
		"HERIDO",
		"MUERTO",
		"MUERTO2",
		"MUERTO3",
        "MUERTO_Q",
        "MUERTO2_Q",
        "MUERTO3_Q",
  		"MUERTO_QUIETO",
		"MUERTO2_QUIETO",
		"MUERTO3_QUIETO",
        "MUVIN",
        "FACHADA_MUERTO_QUIETO",
        

        "ANDAR_LADO_PARED_DRH",
        "ANDAR_LADO_PARED_IZQ",

        "PEGARSE_PARED_GIRO_DRH",
        "PEGARSE_PARED_GIRO_IZQ",

        "PEGADO_PARED",

        "APO_ALT_A_ARROD",
        "APO_ALT_A_DE_PIE",
        "APO_ALT_A_EN_TIERRA",
        "APO_ALT_A_MA",
        "APO_ALT_A_VA",
        "APO_ALT_A_VL",

        "ARROD_A_APO_ALT",
        "ARROD_A_DE_PIE",
        "ARROD_A_EN_TIERRA",
        "ARROD_A_MA",
        "ARROD_A_VA",
        "ARROD_A_VL",

        "DE_PIE_A_APO_ALT",
        "DE_PIE_A_ARROD",
        "DE_PIE_A_CUCLILLAS",
        "DE_PIE_A_EN_TIERRA",
        "DE_PIE_A_MA",
        "DE_PIE_A_PA",
        "DE_PIE_A_VA",
        "DE_PIE_A_VL",
        "DEPIE_A_NADAR",

        "EN_TIERRA_A_APO_ALT",
        "EN_TIERRA_A_ARROD",
        "EN_TIERRA_A_DE_PIE",
        "EN_TIERRA_A_MA",
        "EN_TIERRA_A_PA",
        "EN_TIERRA_A_VA",
        "EN_TIERRA_A_VL",

        "MA_A_APO_ALT",
        "MA_A_ARROD",
        "MA_A_DE_PIE",
        "MA_A_EN_TIERRA",
        "MA_A_VA",
        "MA_A_VL",

        "PA_A_DE_PIE",
        "PA_A_EN_TIERRA",

        "VA_A_APO_ALT",
        "VA_A_ARROD",
        "VA_A_DE_PIE",
        "VA_A_EN_TIERRA",
        "VA_A_MA",
        "VA_A_VL",

        "VL_A_APO_ALT",
        "VL_A_ARROD",
        "VL_A_DE_PIE",
        "VL_A_EN_TIERRA",
        "VL_A_MA",
        "VL_A_VA",

        //------------------- bola visual
        "BV_A_DE_PIE",
        "DE_PIE_A_BV",

        //------------------- aposta alta
        "APO_ALT_APUNTAR_FUSIL",
        "APO_ALT_DISPARAR_FUSIL",
        "APO_ALT_ENFUNDAR_FUSIL",
        "APO_ALT_APUNTAR_Z",
        "APO_ALT_ENFUNDAR_Z",
        "APO_ALT_APUNTAR_PISTOLA",
        "APO_ALT_DISPARAR_PISTOLA",
        "APO_ALT_ENFUNDAR_PISTOLA",
        "APO_ALT_HERIDO",
        "APO_ALT_MUERTO",
        "APO_ALT_MUERTO_QUIETO",
        "APO_ALT_QUIETO",

        //------------------- ventana alta
        "VIGILAR_VENTANA",

        "VV_APUNTAR_PISTOLA",
        "VV_DISPARAR_PISTOLA",
        "VV_ENFUNDAR_PISTOLA",

        "VV_APUNTAR_Z",
        "VV_DISPARAR_Z",
        "VV_ENFUNDAR_Z",

        "VV_APUNTAR_FUSIL",
        "VV_DISPARAR_FUSIL",
        "VV_ENFUNDAR_FUSIL",

        "VV_HERIDO",
        "VV_MUERTO",
        "VV_MUERTO_QUIETO",

        //------------------- ventana lateral
        "VENTANA_LATERAL",

        "VL_ASOMADO",
        "VL_APOSTARSE",
        "VL_APUNTAR_FUSIL",
        "VL_DISPARAR_FUSIL",
        "VL_ENFUNDAR_FUSIL",
        "VL_APUNTAR_PISTOLA",
        "VL_DISPARAR_PISTOLA",
        "VL_ENFUNDAR_PISTOLA",
        "VL_APUNTAR_Z",
        "VL_DISPARAR_Z",
        "VL_ENFUNDAR_Z",
        "VL_ESCONDIDO",
        "VL_HERIDO",
        "VL_MUERTO",

        //------------------- ventana abajo
        "VA_APUNTAR_FUSIL",
        "VA_DISPARAR_FUSIL",
        "VA_ENFUNDAR_FUSIL",

        "VA_APUNTAR_PISTOLA",
        "VA_DISPARAR_PISTOLA",
        "VA_ENFUNDAR_PISTOLA",

        "VA_APUNTAR_Z",
        "VA_DISPARAR_Z",
        "VA_ENFUNDAR_Z",

        "VA_HERIDO",
        "VA_MUERTO",
        "VA_MUERTO_QUIETO",

        "VENTANA_ABAJO",

        //------------------- arrodillado
        "ARROD_APUNTAR_FUSIL",
        "ARROD_DISPARAR_FUSIL",
        "ARROD_ENFUNDAR_FUSIL",

        "ARROD_APUNTAR_PISTOLA",
        "ARROD_DISPARAR_PISTOLA",
        "ARROD_ENFUNDAR_PISTOLA",

        "ARROD_APUNTAR_Z",
        "ARROD_DISPARAR_Z",
        "ARROD_ENFUNDAR_Z",

		"ARROD_HERIDO",
		"ARROD_MORIR",
		"ARROD_MORIR_QUIETO",
        "ARROD_QUIETO",

        //------------------- en tierra
        "EN_TIERRA_BAJAR_ESCALERAS",
        "EN_TIERRA_HERIDO",
        "EN_TIERRA_MUERTO",
        "EN_TIERRA_SUBIR_ESCALERAS",
        "QUIETO_EN_TIERRA",
    
        //------------------- estar tumbado hacia abajo (BOCA ABAJO)
        "TUMBADO_ABAJO",

        "TUMBADO_APUNTAR_FUSIL",
        "TUMBADO_DISPARAR_FUSIL",
        "TUMBADO_ENFUNDAR_FUSIL",

        "TUMBADO_APUNTAR_PISTOLA",
        "TUMBADO_DISPARAR_PISTOLA",
        "TUMBADO_ENFUNDAR_PISTOLA",

        "TUMBADO_APUNTAR_Z",
        "TUMBADO_DISPARAR_Z",
        "TUMBADO_ENFUNDAR_Z",

		"TUMBADO_HERIDO",
		"TUMBADO_MORIR",
		"TUMBADO_MORIR_QUIETO",
 
        //------------------- mirando al arma
        "MA_ANDAR",
        "MA_CORRER",
        "MA_HERIDO",
        "MA_MUERTO",
        "MA_MUERTO_QUIETO",
        "MA_QUIETO",

        //------------------- parapetado abajo
        "PARAPETADO_ABAJO",

        "PA_APUNTAR_PISTOLA",
        "PA_DISPARAR_PISTOLA",
        "PA_ENFUNDAR_PISTOLA",

        "PA_APUNTAR_Z",
        "PA_DISPARAR_Z",
        "PA_ENFUNDAR_Z",

        "PA_APUNTAR_FUSIL",
        "PA_DISPARAR_FUSIL",
        "PA_ENFUNDAR_FUSIL",

        "PA_HERIDO",
        "PA_MUERTO",
        "PA_MUERTO_QUIETO",

        
        "BUSCAR_VENTANA",

        //------------------- escalera vertical
        "BAJAR_ESCALA", 
	    "INC_ESCALA_DESDE_ABAJO", 
	    "INC_ESCALA_DESDE_ARRIBA", 
	    "QUIETO_EN_ESCALA", 
	    "SAL_ESCALA_POR_ABAJO", 
	    "SAL_ESCALA_POR_ARRIBA", 
	    "SUBIR_ESCALA", 

        "MIRAR_POR_ESCALA", 
        "MIRAR_POR_ACCESO_ESCALA", 

        "DESENROLLAR_VALLA",
        "DESENROLLAR",

	    "INC_ESCALA_POR_VALLA", 
	    "SAL_ESCALA_POR_VALLA", 

        "HERIDO_EN_ESCALA", 
	    "ESCALA_CAERSE_HERIDO_T1",
	    "ESCALA_CAERSE_HERIDO_T2", 
	    "ESCALA_CAERSE_HERIDO_T3", 
	    "ESCALA_MUERTO_QUIETO", 
        "SALIR_VENTANA_A_ESCALA_T1",
        "SALIR_VENTANA_A_ESCALA_T2",

        "ENROLLADA_SUELO",
        
        //------------------- colgado garfio.
        "COLGADO",
        "COLGANDOSE",
        "DESCOLGANDOSE",
        "ENROLLADO_SUELO",

        "BAJAR_GARFIO", 
        "INC_GARFIO_DESDE_ABAJO", 
	    "INC_GARFIO_DESDE_ARRIBA", 
	    "QUIETO_EN_GARFIO", 
	    "SAL_GARFIO_POR_ABAJO", 
	    "SAL_GARFIO_POR_ARRIBA", 
	    "SUBIR_GARFIO", 

	    "INC_GARFIO_POR_VALLA", 
	    "SAL_GARFIO_POR_VALLA", 
	    "AVANZAR_CON_CABLE_GARFIO", 
	    "RETROCEDER_CON_CABLE_GARFIO", 
	    "QUIETO_CON_CABLE_GARFIO", 

	    //------------------- escalera de palo
        "EMPIEZA_SUBIR_PALO", 
	    "BAJAR_PALO", 

	    "QUIETO_EN_PALO", 
	    "TERMINA_BAJAR_PALO", 

        //------------------- barra
        "CAER_BARRA_DE_CABEZA",

        "COLGARSE_BARRA", 
	    "GIRAR_180_BARRA", 
	    "PASAR_BARRA", 
	    "PARAR_EN_BARRA", 
	    "QUIETO_EN_BARRA", 

	    "SAL_PALO_POR_ARRIBA", 
	    "SUBIR_PALO", 

        //------------------- caer poste y cable
        "SAL_DE_BARRA_A_POSTE", 

        "HERIDO_EN_POSTE", 
	    "HERIDO_EN_CABLE", 

	    "POSTE_CAERSE_HERIDO_T1", 
   	    "POSTE_CAERSE_HERIDO_T2", 
   		"POSTE_CAERSE_HERIDO_T3", 
   		"POSTE_MUERTO_QUIETO", 

   		"CABLE_CAERSE_HERIDO_T1", 
   		"CABLE_CAERSE_HERIDO_T2", 
   		"CABLE_CAERSE_HERIDO_T3", 
   		"CABLE_MUERTO_QUIETO", 

        //------------------- muro
        "BAJAR_MURO", 
	    "INC_MURO_DESDE_ABAJO", 
	    "INC_MURO_DESDE_ARRIBA", 
	    "QUIETO_EN_MURO", 
	    "SAL_MURO_POR_ABAJO", 
	    "SAL_MURO_POR_ARRIBA", 
        "SAL_MURO_POR_VALLA", 
	    "SUBIR_MURO", 

        //------------------- sueltos
        "ESCALAR",
	    
        //------------------- globo
        "QUIETO_DE_PIE_EN_GLOBO",

        //------------------- willis
        "CONDUCE_WILLIS",
        "CONDUCE_WILLIS_MA",

        "BAJAR_WILLIS_SEAT_1",
        "BAJAR_WILLIS_SEAT_2",
        "BAJAR_WILLIS_SEAT_3",
        "BAJAR_WILLIS_SEAT_4",
        "MONTA_WILLIS_SEAT_1",
        "MONTA_WILLIS_SEAT_2",
        "MONTA_WILLIS_SEAT_3",
        "MONTA_WILLIS_SEAT_4",
        "SENTADO_WILLIS_SEAT_1",
        "SENTADO_WILLIS_SEAT_2",
        "SENTADO_WILLIS_SEAT_3",
        "SENTADO_WILLIS_SEAT_4",

        "SENTADO_KUBEL_SEAT_1",
        "SENTADO_KUBEL_SEAT_2",
        "SENTADO_KUBEL_SEAT_3",
        "SENTADO_KUBEL_SEAT_4",

        //------------------- KUBEL
        "CONDUCE_KUBEL",
        "CONDUCE_KUBEL_MA",

        //------------------- LANCHA MOTORA
        "CONDUCE_LANCHA_MOTORA",
        "CONDUCE_LANCHA_MOTORA_MA",

        "BAJAR_LANCHA_MOTORA_SEAT_1",
        "BAJAR_LANCHA_MOTORA_SEAT_2",
        "BAJAR_LANCHA_MOTORA_SEAT_3",
        "BAJAR_LANCHA_MOTORA_SEAT_4",
        "MONTA_LANCHA_MOTORA_SEAT_1",
        "MONTA_LANCHA_MOTORA_SEAT_2",
        "MONTA_LANCHA_MOTORA_SEAT_3",
        "MONTA_LANCHA_MOTORA_SEAT_4",
        "SENTADO_LANCHA_MOTORA_SEAT_1",
        "SENTADO_LANCHA_MOTORA_SEAT_2",
        "SENTADO_LANCHA_MOTORA_SEAT_3",
        "SENTADO_LANCHA_MOTORA_SEAT_4",
        
        //------------------- agua
        "BUCEANDO_PARAR",
        "BUCEAR",
        "MORIR_BUCEANDO",
        "BUCEANDO_HERIDO",
        "QUIETO_BUCEANDO",
        "MORIR_BUCEANDO_QUIETO",
        "BUSCAR",

        "CAIDA_DE_CABEZA",
        "DE_CABEZA",
        
        "TIRAR_CABEZA_T1",
        "TIRAR_CABEZA_T2",
        "CANONAZO",

        "COGER",
        "COGER_EN_TIERRA",
        "COGER_ZODIAK",

        "COGER_BUCEANDO",
        
        "COLARSE_VENTANA_T1",
        "COLARSE_VENTANA_T2",

        "MIRAR_POR_VENTANA",

        "SALTO_VENTANA_T1",
        "SALTO_VENTANA_T2",

        "PASAR_VENTANA_A_FACHADA_T1",
        "PASAR_VENTANA_A_FACHADA_T2",

        "SALTA_VENTANA_IMPULSO",
        //------------------- CUCH_CUELLO
        "CUCLILLAS_A_DE_PIE",
        "CUCLILLAS_ACTIVIDAD",

        "CUCHILLO_COSTADO",
        "CUCHILLO_CUELLO",
        "CUCHILLO_EN_TIERRA",
        "CUCHILLO_ENEMIGO_EN_TIERRA",
        "CUCH_EN_TIERRA_A_EN_TIERRA",
        "MORIR_CUCHILLO_CUELLO",
        "MORIR_CUCHILLO_CUELLO_QUIETO",

        //------------------- arrojar_cuch
        "LANZAR_CUCHILLO",
        "LANZAR_CUCHILLO_EN_TIERRA",

        //------------------- fusil
        "DESENFUNDAR_FUSIL",
        "DESENFUNDAR_FUSIL_EN_TIERRA",

        "DISPARAR_FUSIL",
        "DISPARAR_FUSIL_ARRIBA",
        "DISPARAR_FUSIL_ABAJO",
        "DISPARAR_FUSIL_EN_TIERRA",

        "ENFUNDAR_FUSIL",
        "ENFUNDAR_FUSIL_EN_TIERRA",

        "DESENFUNDAR_FUSIL_EN_POSTE",
        "DISPARAR_FUSIL_EN_POSTE",
        "ENFUNDAR_FUSIL_EN_POSTE",

        //------------------- rifle corto
        "DESENFUNDAR_RIFLE_CORTO",
        "DESENF_RIFLE_CORTO_EN_TIERRA",

        "DISPARAR_RIFLE_CORTO",
        "DISP_RIFLE_CORTO_EN_TIERRA",

        "ENFUNDAR_RIFLE_CORTO",
        "ENF_RIFLE_CORTO_EN_TIERRA",

        //------------------- pistola
        "DESENFUNDAR_PISTOLA",
        "DESENFUNDAR_PISTOLA_F",
        "DESENFUNDAR_PISTOLA_EN_TIERRA",

        "DISPARAR_PISTOLA",
        "DISPARAR_PISTOLA_ARRIBA",
        "DISPARAR_PISTOLA_ABAJO",
        "DISPARAR_PISTOLA_EN_TIERRA",

        "ENFUNDAR_PISTOLA",
        "ENFUNDAR_PISTOLA_EN_TIERRA",

        //------------------- pistolas
        "DESENFUNDAR_PISTOLAS",
        "DESENFUNDAR_PISTOLAS_EN_TIERRA",

        "DISPARAR_PISTOLAS",
        "DISPARAR_PISTOLAS_EN_TIERRA",

        "ENFUNDAR_PISTOLAS",
        "ENFUNDAR_PISTOLAS_EN_TIERRA",

        //------------------- Z 
        "DESENFUNDAR_Z",
        "DESENFUNDAR_Z_F",

        "DISPARAR_Z",
        "DISPARAR_Z_ARRIBA",
        "DISPARAR_Z_ABAJO",

        "ENFUNDAR_Z",

        "DESENFUNDAR_Z_EN_TIERRA",
        "DISPARAR_Z_EN_TIERRA",
        "ENFUNDAR_Z_EN_TIERRA",

        //------------------- LANZALLAMAS
        "DESENFUNDAR_LANZALLAMAS",
        "DESENFUNDAR_LANZALLAMAS_F",

        "DESENF_LANZALL_EN_TIERRA",
        "DESENF_LANZALL_EN_TIERRA_F",

        "DISPARAR_LANZALLAMAS",
        "DISP_LANZALL_EN_TIERRA",

        "ENFUNDAR_LANZALLAMAS",
        "ENF_LANZALL_EN_TIERRA",

        "VENTANA_DESENF_LANZALL",
        "VENTANA_DESENF_LANZALL_F",
        "VENTANA_DISP_LANZALL",
        "VENTANA_ENF_LANZALL",

        //------------------- SOPLETE
        "DESENFUNDAR_SOPLETE",
        "DESENFUNDAR_SOPLETE_EN_TIERRA",

        "DISPARAR_SOPLETE",
        "DISPARAR_SOPLETE_EN_TIERRA",

        "ENFUNDAR_SOPLETE",
        "ENFUNDAR_SOPLETE_EN_TIERRA",
        
        //------------------- BAZOOKA
        "DESENFUNDAR_BAZOOKA",
        "DESENFUNDAR_BAZOOKA_EN_TIERRA",

        "DISPARAR_BAZOOKA",
        "DISPARAR_BAZOOKA_EN_TIERRA",

        "ENFUNDAR_BAZOOKA",
        "ENFUNDAR_BAZOOKA_EN_TIERRA",

        //------------------- ARROD BAZOOKA
        "ARROD_DESENFUNDAR_BAZOOKA",
        "ARROD_DISPARAR_BAZOOKA",
        "ARROD_ENFUNDAR_BAZOOKA",

        //------------------- ARPON
        "DESENFUNDAR_ARPON",
        "ENFUNDAR_ARPON",
        "DISPARAR_ARPON",        

        "DESENFUNDAR_ARPON_EN_TIERRA",
        "ENFUNDAR_ARPON_EN_TIERRA",
        "DISPARAR_ARPON_EN_TIERRA",

        //------------------- ARPON BUCEANDO
        "BUCEANDO_DESENFUNDAR_ARPON",
        "BUCEANDO_DISPARAR_ARPON",
        "BUCEANDO_ENFUNDAR_ARPON",

        //------------------- TIRACHINAS
        "DESENFUNDAR_TIRACHINAS",
        "DISPARAR_TIRACHINAS",
        "ENFUNDAR_TIRACHINAS",        

        "DESENF_TIRACHINAS_EN_TIERRA",
        "DISP_TIRACHINAS_EN_TIERRA",
        "ENF_TIRACHINAS_EN_TIERRA",

        "VENTANA_DESENF_TIRACHINAS",
        "VENTANA_DISP_TIRACHINAS",
        "VENTANA_ENF_TIRACHINAS",

        //------------------- AMETRALLADORA
        "METRALLAZO",
        "DISPARAR_AMETRALLADORA",
        "MOVERSE_IZ_CON_AMETRALLADORA",
        "MOVERSE_DER_CON_AMETRALLADORA",

        //------------------- charla
        "ECHAR_CHARLA",
        "MISIONERO_PEDIR_PERDON", 

        //------------------- juegos
        "JUGAR_A",
        "JUGAR_B",

        //------------------- otras
        "ENCARAMARSE",
        "ENCARAMARSE_EN_TIERRA",
        
        //------------------- explosiones
        "EXPLOSION",
        "EXPLOSION_0",
        "EXPLOSION_1",
        "EXPLOSION_2",
        "EXPLOSION_3",
        "EXPLOSION_0_QUIETO",
        "EXPLOSION_1_QUIETO",
        "EXPLOSION_2_QUIETO",
        "EXPLOSION_3_QUIETO",
        "EXPLOTA",

        //------------------- gestos varios
        "FUMAR_FINAL",
        "FUMAR_MITAD",
        "FUMAR_PRINCIPIO",

        "FUMAR_FINAL_ARROD",
        "FUMAR_MITAD_ARROD",
        "FUMAR_PRINCIPIO_ARROD",

        "FUMAR_FINAL_TUMB",
        "FUMAR_MITAD_TUMB",
        "FUMAR_PRINCIPIO_TUMB",

        "BEBER_BOTELLA",
        "BEBER_BOTELLA_ARROD",
        "BEBER_BOTELLA_TUMB",

        "GRITAR_ALARMA",

        "INQUIETO",
        "INQUIETO_EN_EL_FRIO",
        "INQUIETO_WILSON",
        
        "LADRAR_SENTADO",
        "SENTADO",
        "SENTADO_A_DE_PIE",
        "DE_PIE_A_SENTADO",

        "QUIETO_A_COMER",
        "COMER_A_QUIETO",

        "DORMITAR_TUMBADO",

        "LADRANDO_ENEMIGO",

        "LEVANTARSE",
        "TUMBARSE",

        "COMER",

        "INQUIETO_1",
        "INQUIETO_2",

        "ATACAR_CENTRADO",
        "ATACAR_TRASLACION_CONSTANTE",

        "LANZA_GRANADA",
        "LANZA_GRANADA_EN_TIERRA",

        "TIRAR_BOTE_HUMO",
        "TIRAR_BOTE_HUMO_EN_TIERRA",

        "LLEV_POR_COMANDO",
        "LLEV_POR_COMANDO_QUIETO",
        "LLEV_POR_COMANDO_GIRO_90_DRH",
        "LLEV_POR_COMANDO_GIRO_90_IZQ",
        "LLEV_POR_COMANDO_GIRO_180_DRH",
        "LLEV_POR_COMANDO_GIRO_180_IZQ",

        "ARR_POR_COMANDO",
        "ARR_POR_COMANDO_QUIETO",
        "ARR_POR_COMANDO_GIRO_90_DRH",
        "ARR_POR_COMANDO_GIRO_90_IZQ",
        "ARR_POR_COMANDO_GIRO_180_DRH",
        "ARR_POR_COMANDO_GIRO_180_IZQ",

        // ------------------- cargando personaje 
        "LLEV_POR_COMANDO_BUCEA",
        "LLEV_POR_COMANDO_BUCEA_QUIETO",
        "LLEV_POR_BUZO_BUCEA",
        "LLEV_POR_BUZO_BUCEA_QUIETO",

        "LLEVAR_MUERTO_ANDAR",
        "LLEVAR_MUERTO_INQUIETO",
        "LLEVAR_MUERTO_QUIETO",

        "LLEVAR_MUERTO_BUCEAR",
        "LLEVAR_MUERTO_BUCEAR_QUIETO",

        "COMZA_ANDAR_GIRO_90_DRH_MUERTO",
        "COMZA_ANDAR_GIRO_90_IZQ_MUERTO",
        "COMZA_ANDAR_GIRO_180_DRH_MUERTO",
        "COMZA_ANDAR_GIRO_180_IZQ_MUERTO",

        "ARRASTRAR_MUERTO_ANDAR",
        "ARRASTRAR_MUERTO_INQUIETO",
        "ARRASTRAR_MUERTO_QUIETO",

        "COMZA_ANDAR_GIRO_90_DRH_ARRMUE",
        "COMZA_ANDAR_GIRO_90_IZQ_ARRMUE",
        "COMZA_ANDAR_GIRO_180_DRH_ARRMUE",
        "COMZA_ANDAR_GIRO_180_IZQ_ARRMUE",

        "LLEVAR_CAJA_ANDAR",
        "LLEVAR_CAJA_QUIETO",

        "COMZA_ANDAR_GIRO_90_DRH_CAJA",
        "COMZA_ANDAR_GIRO_90_IZQ_CAJA",
        "COMZA_ANDAR_GIRO_180_DRH_CAJA",
        "COMZA_ANDAR_GIRO_180_IZQ_CAJA",

        "LLEVAR_BIDON_ANDAR",
        "LLEVAR_BIDON_QUIETO",
        
        "COMZA_ANDAR_GIRO_90_DRH_BIDON",
        "COMZA_ANDAR_GIRO_90_IZQ_BIDON",
        "COMZA_ANDAR_GIRO_180_DRH_BIDON",
        "COMZA_ANDAR_GIRO_180_IZQ_BIDON",

        // ------------------- prismáticos 
        "GUARDAR_PRISMATICOS",
        "MIRAR_PRISMATICOS",
        "SACAR_PRISMATICOS",

        "GUARDAR_PRISMATICOS_EN_TIERRA",
        "MIRAR_PRISMATICOS_EN_TIERRA",
        "SACAR_PRISMATICOS_EN_TIERRA",
        //--- otros

        "MIRAR_MUERTO",

        //------------------- tanque
        "MONTAR_TANKE",
        "SALIR_DE_TANKE",
        
        //------------------- tanque anfibio
        "MONTAR_TANKE_ANFIBIO",
        "SALIR_DE_TANKE_ANFIBIO",
                
        //------------------- tanque 97
        "MONTAR_TANKE_97",
        "SALIR_DE_TANKE_97",

        //------------------- Sdkfz
        "MONTAR_TANKE_SDK",
        "SALIR_DE_TANKE_SDK",

        "SENTAR_EN_ARTILLERO",
        "SENTAR_EN_CONDUCTOR",

        "MORIBUNDO",
        "QUEJUMBROSO",

        //------------------- agua
        "NADAR",
        "NADAR_LENTO",
        "NADAR_LENTO_A_DE_PIE",
        "NADAR_A_DE_PIE",
        "NADAR_A_QUIETO_NADAR",
        "QUIETO_NADAR",
        "QUIETO_NADAR_A_NADAR",
        "NADAR_HERIDO",
        "MORIR_NADANDO",
        "MORIR_NADANDO_QUIETO",
        "QUIETO_EN_AGUA_ELEFANTE",
        
        "PATADA",

        "REMAR_ZODIAK",
        "REMAR_ATRAS_ZODIAK",
        "SALTAR_DESDE_ZODIAK",
        "SENTADO_ZODIAK",

        "SENTADO_ZODIAK_SEAT_1",
        "SENTADO_ZODIAK_SEAT_2",
        "SENTADO_ZODIAK_SEAT_3",
        "SENTADO_ZODIAK_SEAT_4",

        "SALTITO",
        "SALTITO_EN_TIERRA",

        "SALTO_BARANDA_T1",
        "SALTO_BARANDA_T2",
        "SALTO_BARANDA_T3",
        "SALTO_BARANDA_T4",

        "CAIDA_GRANDE",

        "SIENDO_CURADO",

        "CURAR",
        "CURARSE",

        "SOLTAR",
        "SOLTAR_EN_TIERRA",

        "TIRAR_ZODIAK",

        "TORTURADO_1",
        "TORTURADO_2",

        "TORTURAR_1",
        "TORTURAR_2",

        "USAR_SOPLETE",
        "USAR_SOPLETE_EN_TIERRA",

        "USAR_CIZALLAS",
        "USAR_CIZALLAS_EN_TIERRA",

        "VENTANA_DESENFUNDAR_FUSIL",
        "VENTANA_DESENFUNDAR_PISTOLA",
       	"VENTANA_DESENF_RIFLE_CORTO",
        "VENTANA_DESENFUNDAR_Z",
        "VENTANA_DESENFUNDAR_ARPON",
        "VENTANA_DESENFUNDAR_BAZOOKA",

        "VENTANA_DISPARAR_FUSIL",
        "VENTANA_DISPARAR_PISTOLA",
        "VENTANA_DISP_RIFLE_CORTO",
        "VENTANA_DISPARAR_Z",
        "VENTANA_DISPARAR_ARPON",
        "VENTANA_DISPARAR_BAZOOKA",

        "VENTANA_ENFUNDAR_FUSIL",
        "VENTANA_ENFUNDAR_PISTOLA",
        "VENTANA_ENF_RIFLE_CORTO",
        "VENTANA_ENFUNDAR_Z",
        "VENTANA_ENFUNDAR_ARPON",
        "VENTANA_ENFUNDAR_BAZOOKA",

        "VOLVER_ESQUINA",

        //------------------- rompe cuello
        "ROMPER_CUELLO",
        "ROMPER_CUELLO_EN_TIERRA",

        //------------------- silbido
        "USAR_SILBATO",
        "USAR_SILBATO_EN_TIERRA",

        //------------------- inyectar
        "INYECTAR",
        "INYECTAR_EN_TIERRA",
        "INYECTAR_ENEMIGO_EN_TIERRA",
        "INYECTAR_EN_TIERRA_A_EN_TIERRA",

        "CAER_ENVENENADO",

        //------------------- atontar
        "ATONTAR",
        "ATONTAR_EN_TIERRA",

        "CAER_ATONTADO_T1",
        "CAER_ATONTADO_T2",
        "CAER_ATONTADO",
        "CAER_ATONTADO_ARROD",
        "CAER_ATONTADO_TUMB",
        "ESTAR_ATONTADO",
        "DESPERTAR_DE_ATONTADO",

        "ATONTADO_HERIDO",
        "ATONTADO_MORIR",
        "ATONTADO_MORIR_QUIETO",

        "ATONTAR_ENEMIGO_EN_TIERRA",
        "ATONTAR_EN_TIERRA_A_EN_TIERRA",

        //------------------- empujar
        "SER_EMPUJADO",
        "SER_EMPUJADO_ARROD",
        "SER_EMPUJADO_TUMB",

        //------------------- golpear pared
        "GOLPEAR_PARED",
        "GOLPEAR_PARED_EN_TIERRA",
        "GOLPEAR_PARED_DESDE_PARED",

        //------------------- mirar por puerta
        "MIRAR_POR_PUERTA",

        //-------------------
        "DESACTIVAR_EXPLOSIVO",

        //-------------------
        "ANDAR_CON_DETECTOR",
        "QUIETO_CON_DETECTOR",
        "COMZA_ANDAR_GIRO_90_DRH_DETEC",
        "COMZA_ANDAR_GIRO_90_IZQ_DETEC",
        "COMZA_ANDAR_GIRO_180_DRH_DETEC",
        "COMZA_ANDAR_GIRO_180_IZQ_DETEC",
        "SACAR_DETECTOR",
        "GUARDAR_DETECTOR",
        "DESACTIVAR_MINA_SUBMARINA",
        
        //------------------- Romper
        "ROMPER",
        "ROMPER_SCOUT",
        "ROMPER_CAMION",
        "ROMPER_ANFIBIO",
        "ROMPER_PATRULLERA",

        "PETANDO",

        //------------------- linterna
        "QUIETO_DE_PIE_CON_LINTERNA",
        "ANDAR_CON_LINTERNA",
        "CORRER_CON_LINTERNA",

        //------------------- alambrada
        "CORTAR_ALAMBRADA",
        "CORTAR_ALAMBRADA_EN_TIERRA",

        //------------------- empujar
        "EMPUJAR",
        "EMPUJAR_EN_TIERRA",
        "EMPUJAR_ENEMIGO_EN_TIERRA",
        "EMPUJAR_EN_TIERRA_A_EN_TIERRA",

        //---------------------- FACHADAS
        "COLARSE_VENTANA_DESDE_FCHD_T1",
        "FACHADA_MUEVE_LATERAL_DERECHA",
        "FACHADA_MUEVE_LATERAL_IZQUIERDA",
        "FACHADA_MUEVE_ARRIBA",
        "FACHADA_MUEVE_ABAJO",
        "FACHADA_PEGARSE",
        "FACHADA_QUIETO_EN_FACHADA",
        "FACHADA_HERIDO",
        "FACHADA_CAERSE_HERIDO_T1",
        "FACHADA_CAERSE_HERIDO_T2",
        "FACHADA_CAERSE_HERIDO_T3",
        "FACHADA_CAMBIO_FACHADA_DRH",
        "FACHADA_CAMBIO_FACHADA_IZQ",
        "FACHADA_CAMBIO_FACHADA2_DRH",
        "FACHADA_CAMBIO_FACHADA2_IZQ",
        "FACHADA_PEGAR_POR_VALLA",
        "FACHADA_ENCARAMARSE_A_VALLA",
        "FACHADA_SALTAR_T1",
        "FACHADA_SALTAR_T2",
        "FACHADA_SALTAR_T3",
        "FACHADA_MIRAR_VENTANA",
        "FACHADA_SALIR_POR_ARRIBA",
        "FACHADA_SAL_POR_ARRIBA_PEQUE",
        "FACHADA_PEGARSE_POR_ARRIBA",

        //---------------------- CANONERO
        "CANONERO_DISPARANDO_CANION",
        "EXCAVAR_TRAMPA_FOSO",
        "ATAR_CABLE",
        "ATAR_CABLE_EN_TIERRA",

        "ANDAR_DESENROLLANDO_CABLE",
        "CAER_TROPEZADO_CABLE",

        "RAMPA_SUBIR",
        "RAMPA_BAJAR",
        "SALTAR_POR_TRAMPILLA",

        "PATRULLERA_DISPARANDO",

        "AMORDAZAR",
        "LIBERAR",
        "SER_ATADO",
        "ESTAR_ATADO",
        "SER_LIBERADO",

        "ATADO_HERIDO",
        "ATADO_MORIR",
        "ATADO_MORIR_QUIETO",

        "ABRIR_CON_LLAVE",
        "MORIR_CONGELADO",
        "MORIR_CONGELADO_QUIETO",

        "ZAMPANDO_BICHO",
        "HABLAR_WALKIE",

        "ATACAR_EN_TIERRA",
        "ATACAR_NADANDO",
        "ATACAR_BUCEANDO",

        "DISTRAER",

        "LANZAR_OBJETO",
        "LANZAR_OBJETO_EN_TIERRA",

        "GOLPEAR_PUERTA",

        "DERRIBAR_PUERTA",
        "DERRIBAR_PUERTA_T1",
        "DERRIBAR_PUERTA_T2",

        "ENTERRARSE",
        "ENTERRADO",

        "ATADO_EN_SILLA",
        "ATADO_EN_SILLA_INQUIETO",

        "ANTI_SUB_DISPARAR",
        "ANTI_SUB_QUIETO",

        "ACOSTARSE_CAMA",
        "DURMIENDO_CAMA",
        "LEVANTARSE_CAMA",

        "ACOSTARSE_CAMA_MEDIANA",
        "DURMIENDO_CAMA_MEDIANA",
        "LEVANTARSE_CAMA_MEDIANA",

        "ACOSTARSE_CAMA_BAJA",
        "DURMIENDO_CAMA_BAJA",
        "LEVANTARSE_CAMA_BAJA",

        "SALTAR_PRECIPICIO_TIERRA",
        "SALTAR_PRECIPICIO_AGUA",

        "DESCOLGAR_TELEFONO",
        "HABLAR_POR_TELEFONO",
        "COLGAR_TELEFONO",

        "CAYENDO_PARACAIDAS",
        "CAER_MUERTO_PARACAIDAS",
        "CAER_MUERTO_PARACAIDAS_QUIETO",

        "MORIBUNDO_QUIETO",
        "MORIBUNDO_INQUIETO",
        "MORIBUNDO_MORIR",

        "LANZAR_GARFIO",
        "LANZAR_GARFIO_EN_TIERRA",

        //golpes
        "GOLPEAR",
        "GOLPEAR_2",
        "GOLPEAR_PATADA",

        "SENALAR",

        //Borracho
        "TAMBALEO_BORRACHO",
        "TAMBALEO_BORRACHO_ARROD",
        "TAMBALEO_BORRACHO_TUMB",

        //Autodetenerse
        "AUTODETENERSE",
        "AUTODETENIDO",
        "LEVANTARSE_DE_AUTODETENIDO",

        //Electrocutado
        "ELECTROCUTADO_HERIDO",

        //Encender / Apagar luz
        "ENCENDIDO",
        "APAGADO",
        "USAR_INTERRUPTOR",
        "USAR_INTERRUPTOR_EN_TIERRA",

        "RETROCEDER",
        "NADAR_HACIA_ATRAS",

        //------------------- Elefante
        "MONTA_ELEFANTE",
        "BAJAR_ELEFANTE",
        "SENTADO_ELEFANTE",
        "CONDUCE_ELEFANTE_AVANZAR",
        "CONDUCE_ELEFANTE_RETROCEDER",

        "COND_ELEFANTE_NADAR",
        "COND_ELEFANTE_NADAR_MA",

        // Cajas
        "COGER_CAJA",
        "DEJAR_CAJA",

        "GRITAR",
        "GRITAR_EN_AGUA",

        "ENCOGER_HOMBROS",
        "ENCOGER_HOMBROS_ARROD",
        "ENCOGER_HOMBROS_TUMB",

        "SACAR_TROMPETILLA",
        "SACAR_TROMPETILLA_EN_TIERRA",

        "TOCAR_TROMPETILLA",
        "TOCAR_TROMPETILLA_EN_TIERRA",

        "GUARDAR_TROMPETILLA",
        "GUARDAR_TROMPETILLA_EN_TIERRA",

        "PLANEAR",
        "VOLAR",
        "POSARSE",
        "POSADO",


        //Presos
        "ANDAR_PRESO",
        "QUIETO_PRESO",

        "ANDAR_MARCIAL",
        "COMZA_ANDARMARC_GIRO_180_DRH",
        "COMZA_ANDARMARC_GIRO_180_IZQ",
        "COMZA_ANDARMARC_GIRO_90_DRH",
        "COMZA_ANDARMARC_GIRO_90_IZQ",

        "ABDOMINALES_A_CICLICA",
        "ABDOMINALES_B_CICLICA",

        "COMENSAL_QUIETO",
        "COMENSAL_COMER_CICLICA",
        "COMENSAL_BEBER_CICLICA",

        "DUCHARSE_CICLICA",
        "DUCHARSE_INQUIETO",

        "ESCRIBIR_CICLICA",
        "ESCRIBIR_INQUIETO",

        "EN_PIE_A_INVENTARIO",
        "INVENTARIO_A_CICLICA",
        "INVENTARIO_B_CICLICA",
        "INVENTARIO_A_EN_PIE",

        "CARTAS_CICLICA",
        "CARTAS_INQUIETO",

        "PERIODICO_A_CICLICA",
        "PERIODICO_B_CICLICA",

        "BOTAS_LIMPIAS_CICLICA",
        "BOTAS_LIMPIAS_INQUIETO",

        "LIMPIAR_ARMA_A_CICLICA",
        "LIMPIAR_ARMA_B_CICLICA",

        "LIMPIAR_BOTAS_CICLICA",
        "LIMPIAR_BOTAS_INQUIETO",

        "EN_PIE_A_MARTILLO",
        "MARTILLO_A_EN_PIE",
        "MARTILLO_A_CICLICA",
        "MARTILLO_B_CICLICA",

        "CORREO_A_EN_PIE",
        "EN_PIE_A_CORREO",
        "CORREO_A_CICLICA",
        "CORREO_B_CICLICA",

        "PESAS_A_CICLICA",
        "PESAS_B_CICLICA",

        "PINTANDO_CICLICA",
        "PINTANDO_INQUIETO",

        "PULSO_A_CICLICA",
        "PULSO_B_CICLICA",

        "SENTADO_EN_SILLA_MESA",

        "SENTADO_REU_1_CICLICA",
        "SENTADO_REU_2_CICLICA",
        "SENTADO_REU_3_CICLICA",
        "SENTADO_REU_4_CICLICA",
        "SENTADO_REU_5_CICLICA",

        "LIMPIAR_COCHE",
        "REPARAR_COCHE",

        "HABLAR_1",
        "HABLAR_2",
        "HABLAR_3",
        "HABLAR_4",
        "HABLAR_5",

        "BARRER_CICLICA_A",
        "BARRER_CICLICA_B",
        "BARRER_CICLICA_A_A_CICLICA_B",
        "BARRER_CICLICA_B_A_CICLICA_A",
        "BARRER_INQUIETO",

        "JAULA_QUIETA",
        "JAULA_QUIETA_VACIA",
        "JAULA_MENEANDOSE",

        "RASOS_AHOGANDOSE",
        "FLOTAR"
    };
}
