/// <summary>
/// Loads three tables of tuning data from a CMsb tree into static arrays, answers lookups by name
/// or index, and saves or restores them through ISavRW. Init must run first. It reads view types
/// and weapon types before chusma definitions, because each definition links to its view and weapon
/// by name through TipoVistaPorNombre and TipoArmaPorNombre, which search the arrays already
/// loaded. Missing keys fall back to named defaults. Getters answer only after all three loads
/// succeed (bIsOk), while the name searches need only bInitd, so they work during loading; Done
/// clears everything so Init can run again.
/// </summary>
public class params_ch
{
    /// <summary>
    /// One view type: a name token plus three ranges and three amplitudes, filled by
    /// CargaTiposVista and found by name through TipoVistaPorNombre.
    /// </summary>
    public class TIPOS_VISTAS : ISavRWSerialise
    {
        public CToken TipoVista = new CToken();
        /// <summary>
        /// When their keys are missing, ranges default to 300, 800 and 1200 and amplitudes to 80,
        /// 60 and 30.
        /// </summary>
        public float fRangoCorto;
        public float fRangoNormal;
        public float fRangoLargo;
        public float fAmplitudCorta;
        public float fAmplitudNormal;
        public float fAmplitudLarga;

        /// <summary>
        /// Each field passes through savType and is assigned back, so one method serves reading and
        /// writing. The field order here is the stored layout.
        /// </summary>
        public int Serialise(ISavRW _pRW)
        {
            TipoVista.Serialise(_pRW);
            fRangoCorto = _pRW.savType(fRangoCorto);
            fRangoNormal = _pRW.savType(fRangoNormal);
            fRangoLargo = _pRW.savType(fRangoLargo);
            fAmplitudCorta = _pRW.savType(fAmplitudCorta);
            fAmplitudNormal = _pRW.savType(fAmplitudNormal);
            fAmplitudLarga = _pRW.savType(fAmplitudLarga);
            return 0;
        }
    }// TIPOS_VISTAS

    /// <summary>
    /// One weapon type, filled by CargaTiposArma and found by name through TipoArmaPorNombre.
    /// </summary>
    public class TIPOS_ARMAS : ISavRWSerialise
    {
        public CToken TipoArma = new CToken();
        public float fAlcanceMaximo;
        /// <summary>
        /// Read as an int and cast to uint, defaulting to 30; a negative value in the data wraps,
        /// so -1 becomes 4294967295.
        /// </summary>
        public uint uCadencia;
        public bool bMunicionFinita;
        public uint uBalasIniciales;
        public uint uBalasPorDisparo;
        /// <summary>
        /// Shot id from TipoShootPorNombre, or 0 when SHOOT is missing or names no entry in
        /// TablaShoot.
        /// </summary>
        public uint uTipoBichoArma;

        public int Serialise(ISavRW _pRW)
        {
            TipoArma.Serialise(_pRW);
            fAlcanceMaximo = _pRW.savType(fAlcanceMaximo);
            uCadencia = _pRW.savType(uCadencia);
            bMunicionFinita = _pRW.savType(bMunicionFinita);
            uBalasIniciales = _pRW.savType(uBalasIniciales);
            uBalasPorDisparo = _pRW.savType(uBalasPorDisparo);
            uTipoBichoArma = _pRW.savType(uTipoBichoArma);
            return 0;
        }
    }// TIPOS_ARMAS

    /// <summary>
    /// A named definition holding an animation token and the names of its view and weapon types,
    /// plus the resolved references to both.
    /// </summary>
    public class DEF_CHUSMA : ISavRWSerialise
    {
        public CToken NombreCh = new CToken();
        public CToken Anim = new CToken();
        public CToken TipoVista = new CToken();
        /// <summary>
        /// Resolved reference, never stored by Serialise. It stays null when the VISTA name matches
        /// no loaded view type, including the VISTA_NULA fallback unless some view carries that
        /// name.
        /// </summary>
        public TIPOS_VISTAS pVista;
        public CToken TipoArma = new CToken();
        public TIPOS_ARMAS pArma;

        /// <summary>
        /// Only the four name tokens are stored, so pVista and pArma must be rebuilt from them by
        /// MiSav after reading.
        /// </summary>
        public int Serialise(ISavRW _pRW)
        {
            NombreCh.Serialise(_pRW);
            Anim.Serialise(_pRW);
            TipoVista.Serialise(_pRW);
            TipoArma.Serialise(_pRW);
            MiSav(_pRW);
            return 0;
        }

        public int MiSav(ISavRW _pRW)
        {
            // On write nothing happens. On read the links are found by name, which needs bInitd
            // true and the view and weapon lists already restored. The static Serialise ensures
            // this by restoring those before the DEF_CHUSMA array.
            if (_pRW.IsReading())
            {
                pVista = TipoVistaPorNombre(TipoVista.GetString());
                pArma = TipoArmaPorNombre(TipoArma.GetString());
            }
            return 0;
        }
    }// DEF_CHUSMA

    /// <summary>
    /// Key names searched in the CMsb tree. The three TIPOS_ keys hold indexed entries at the top
    /// level, and the other keys are read inside each entry.
    /// </summary>
    private const string STR_MSB_TIPOS_CHUSMA = "TIPOS_CHUSMA";
    private const string STR_MSB_NOMBRE = "NOMBRE";
    private const string STR_MSB_ANIM = "ANIM";
    private const string STR_MSB_VISTA = "VISTA";
    private const string STR_MSB_ARMA = "ARMA";
    private const string STR_MSB_TIPOS_VISTA = "TIPOS_VISTA";
    private const string STR_MSB_RANGO_CORTO = "RANGO_CORTO";
    private const string STR_MSB_RANGO_NORMAL = "RANGO_NORMAL";
    private const string STR_MSB_RANGO_LARGO = "RANGO_LARGO";
    private const string STR_MSB_AMPLITUD_CORTA = "AMPLITUD_CORTA";
    private const string STR_MSB_AMPLITUD_NORMAL = "AMPLITUD_NORMAL";
    private const string STR_MSB_AMPLITUD_LARGA = "AMPLITUD_LARGA";
    private const string STR_MSB_TIPOS_ARMA = "TIPOS_ARMA";
    private const string STR_MSB_CADENCIA = "CADENCIA";
    private const string STR_MSB_ALCANCE_MAX = "ALCANCE_MAX";
    private const string STR_MSB_MUNICION_INFINITA = "MUNICION_FINITA";
    private const string STR_MSB_BALAS_INICIALES = "BALAS_INICIALES";
    private const string STR_MSB_BALAS_POR_DISPARO = "BALAS_POR_DISPARO";
    private const string STR_MSB_SHOOT = "SHOOT";

    /// <summary>
    /// Fallback names stored when NOMBRE, ANIM, VISTA, ARMA or SHOOT is missing. A fallback only
    /// resolves in a later lookup if some entry actually carries that name.
    /// </summary>
    private const string STR_TIPO_CH_ERRONEO = "TIPO_CHUSMA_ERRONEO";
    private const string STR_VISTA_NULA = "VISTA_NULA";
    private const string STR_ARMA_NULA = "ARMA_NULA";
    private const string STR_ANIM_NULO = "ANIM_NULO";
    private const string STR_NOMBRE_ARMA_ERRONEO = "NOMBRE_ARMA_ERRONEO";
    private const int CADENCIA_DEFECTO = 30;
    private const float ALCANCE_MAX_ARMA = 600.0f;
    /// <summary>
    /// Default for a missing MUNICION_FINITA key; since it is not NO, such a weapon gets
    /// bMunicionFinita true.
    /// </summary>
    private const string STR_DEFECTO_MUNICION_INFINITA = "SI";
    private const string STR_COMPARA_MUNICION_INFINITA = "NO";
    private const int BALAS_INICIALES_DEFECTO_ARMA = 10;
    private const int BALAS_POR_DISPARO_DEFECTO_ARMA = 1;
    private const string STR_TIPO_SHOOT_NULO = "TIPO_SHOOT_NULO";
    private const string STR_TIPO_VISTA_ERRONEO = "NOMBRE_VISTA_ERR";
    private const float RANGO_CORTO_DEFECTO_VISTA = 300.0f;
    private const float RANGO_NORMAL_DEFECTO_VISTA = 800.0f;
    private const float RANGO_LARGO_DEFECTO_VISTA = 1200.0f;
    private const float AMPLITUD_CORTA_DEFECTO_VISTA = 80.0f;
    private const float AMPLITUD_NORMAL_DEFECTO_VISTA = 60.0f;
    private const float AMPLITUD_LARGA_DEFECTO_VISTA = 30.0f;

    /// <summary>
    /// bInitd is set at the start of Init, before any load, and bIsOk only once all three loads
    /// succeed. Each count bounds the scans over its array.
    /// </summary>
    private static bool bInitd = false;
    private static bool bIsOk = false;
    private static uint uNumDefChusma = 0;
    private static uint uNumTiposVista = 0;
    private static uint uNumTiposArma = 0;
    /// <summary>
    /// One bit per load step. F_OK is 1|2|4 = 7, reached only when every step returns true.
    /// </summary>
    private const uint F_NULO = 0;
    private const uint F_TIPOS_CH = 1;
    private const uint F_TIPOS_VIS = 2;
    private const uint F_TIPOS_ARMAS = 4;
    private const uint F_OK = (F_TIPOS_CH | F_TIPOS_VIS | F_TIPOS_ARMAS);
    /// <summary>
    /// Shared by all lookups; null until loaded and again after Done.
    /// </summary>
    private static DEF_CHUSMA[] pListaDefChusma;
    private static TIPOS_VISTAS[] pListaTiposVista;
    private static TIPOS_ARMAS[] pListaTiposArma;

    public class TABLA_SHOOT
    {
        public uint ID;
        public string szID;
    };

    private const string STR_SHOOT_PISTOLA = "PISTOLA";
    private const string STR_SHOOT_FUSIL = "FUSIL";
    private const string STR_SHOOT_METRALLETA = "METRALLETA";
    private const string STR_SHOOT_RIFLE_FRANCO = "RIFLE_FRANCO";
    private const string STR_SHOOT_ARPON = "ARPON";
    private const string STR_SHOOT_BAZOOKA = "BAZOOKA";
    private const string STR_SHOOT_GRANADA = "GRANADA_GRANADERO";

    /// <summary>
    /// Fixed name-to-id table searched by TipoShootPorNombre. No entry uses id 0, so 0 can stand
    /// for no match.
    /// </summary>
    private static TABLA_SHOOT[] TablaShoot = new TABLA_SHOOT[]
    {
        new TABLA_SHOOT{ ID=11, szID = STR_SHOOT_PISTOLA },
        new TABLA_SHOOT{ ID=12, szID = STR_SHOOT_FUSIL },
        new TABLA_SHOOT{ ID=56, szID = STR_SHOOT_METRALLETA },
        new TABLA_SHOOT{ ID=13, szID = STR_SHOOT_RIFLE_FRANCO },
        new TABLA_SHOOT{ ID=61, szID = STR_SHOOT_ARPON },
        new TABLA_SHOOT{ ID=36, szID = STR_SHOOT_BAZOOKA },
        new TABLA_SHOOT{ ID=92, szID = STR_SHOOT_GRANADA }
    };

    /// <summary>
    /// Returns 0 only when this call did the load and all three steps succeeded. A second call
    /// without Done returns 1 and reloads nothing, leaving IsOK with the earlier result.
    /// </summary>
    public static int Init(CMsb _pMsb)
    {
        int iAuxRetorno = 1;

        if (bInitd == false)
        {
            // Set before loading so that TipoVistaPorNombre and TipoArmaPorNombre, which check
            // bInitd, can search during CargaTiposChusma.
            bInitd = true;
            bIsOk = false;
            uint uPasosOk = F_NULO;
            // Views and weapons load before chusma definitions because each definition resolves
            // them by name. A failed step does not stop the later ones; it only keeps bIsOk false.
            if (CargaTiposVista(_pMsb) == true)
            {
                uPasosOk |= F_TIPOS_VIS;
            }
            if (CargaTiposArma(_pMsb) == true)
            {
                uPasosOk |= F_TIPOS_ARMAS;
            }

            if (CargaTiposChusma(_pMsb) == true)
            {
                uPasosOk |= F_TIPOS_CH;
            }

            // Example: if TIPOS_ARMA is missing, uPasosOk is 1|2 = 3, not 7, so bIsOk stays false
            // and Init returns 1.
            if (uPasosOk == F_OK)
            {
                bIsOk = true;
                iAuxRetorno = 0;
            }
        }
        return iAuxRetorno;
    }// init

    /// <summary>
    /// Does nothing if Init never ran. Otherwise it clears counts and arrays and resets bInitd, so
    /// the next Init loads afresh.
    /// </summary>
    public static void Done()
    {
        if (bInitd == true)
        {
            bIsOk = false;

            uNumDefChusma = 0;
            pListaDefChusma = null;
            uNumTiposVista = 0;
            pListaTiposVista = null;
            uNumTiposArma = 0;
            pListaTiposArma = null;

            bInitd = false;
        }
    }// Done

    /// <summary>
    /// Returns false when the tree is null, has no TIPOS_CHUSMA key, or that key has no indexed
    /// entries; in those cases the array and count are left as they were.
    /// </summary>
    private static bool CargaTiposChusma(CMsb _pMsb)
    {
        bool bAux = false;
        if (_pMsb != null)
        {
            CMsb pTiposChusma = _pMsb.FindKey(STR_MSB_TIPOS_CHUSMA);
            if (pTiposChusma != null)
            {
                uint uNumChusmas = (uint)pTiposChusma.GetNumIndexed();
                if (uNumChusmas > 0)
                {
                    // Elements are written through directly below, so each slot must already hold
                    // an object. An entry whose GetByIndex result is null keeps its default fields
                    // but still counts in uNumDefChusma.
                    pListaDefChusma = Arrays.NewArray<DEF_CHUSMA>(uNumChusmas);
                    for (uint i = 0; i < uNumChusmas; i++)
                    {
                        CMsb pTmp = pTiposChusma.GetByIndex((int)i);
                        if (pTmp != null)
                        {
                            string szTmp = pTmp.FindKeyedStr(STR_MSB_NOMBRE, STR_TIPO_CH_ERRONEO);
                            pListaDefChusma[i].NombreCh.SetString(szTmp);

                            szTmp = pTmp.FindKeyedStr(STR_MSB_ANIM, STR_ANIM_NULO);
                            pListaDefChusma[i].Anim.SetString(szTmp);

                            szTmp = pTmp.FindKeyedStr(STR_MSB_VISTA, STR_VISTA_NULA);
                            pListaDefChusma[i].TipoVista.SetString(szTmp);
                            // Resolved at once against the view list loaded earlier in Init; stays
                            // null when no view name matches.
                            pListaDefChusma[i].pVista = TipoVistaPorNombre(szTmp);

                            szTmp = pTmp.FindKeyedStr(STR_MSB_ARMA, STR_ARMA_NULA);
                            pListaDefChusma[i].TipoArma.SetString(szTmp);
                            pListaDefChusma[i].pArma = TipoArmaPorNombre(szTmp);
                        }// if (pTmp != null)
                    }// for (uint i = 0; i < uNumChusmas; i++)
                    uNumDefChusma = uNumChusmas;
                    bAux = true;
                }
            }// if (pTiposChusma != null)
        }// if (_pMsb != null)
        return bAux;
    }// CargaTiposChusma

    /// <summary>
    /// Same pattern as CargaTiposChusma for the TIPOS_VISTA key: false on a null tree, a missing
    /// key or zero entries, with the array and count left unchanged.
    /// </summary>
    private static bool CargaTiposVista(CMsb _pMsb)
    {
        bool bAux = false;
        if (_pMsb != null)
        {
            CMsb pTiposVista = _pMsb.FindKey(STR_MSB_TIPOS_VISTA);
            if (pTiposVista != null)
            {
                uint uNumVistas = (uint)pTiposVista.GetNumIndexed();
                if (uNumVistas > 0)
                {
                    pListaTiposVista = Arrays.NewArray<TIPOS_VISTAS>(uNumVistas);
                    for (uint i = 0; i < uNumVistas; i++)
                    {
                        CMsb pTmp = pTiposVista.GetByIndex((int)i);
                        if (pTmp != null)
                        {
                            string szTmp = pTmp.FindKeyedStr(STR_MSB_NOMBRE, STR_TIPO_VISTA_ERRONEO);
                            pListaTiposVista[i].TipoVista.SetString(szTmp);

                            // Each float takes its key's value or the matching default; for
                            // example, a missing RANGO_LARGO gives 1200.
                            pListaTiposVista[i].fRangoCorto = pTmp.FindKeyedFloat(STR_MSB_RANGO_CORTO, RANGO_CORTO_DEFECTO_VISTA);
                            pListaTiposVista[i].fRangoNormal = pTmp.FindKeyedFloat(STR_MSB_RANGO_NORMAL, RANGO_NORMAL_DEFECTO_VISTA);
                            pListaTiposVista[i].fRangoLargo = pTmp.FindKeyedFloat(STR_MSB_RANGO_LARGO, RANGO_LARGO_DEFECTO_VISTA);
                            pListaTiposVista[i].fAmplitudCorta = pTmp.FindKeyedFloat(STR_MSB_AMPLITUD_CORTA, AMPLITUD_CORTA_DEFECTO_VISTA);
                            pListaTiposVista[i].fAmplitudNormal = pTmp.FindKeyedFloat(STR_MSB_AMPLITUD_NORMAL, AMPLITUD_NORMAL_DEFECTO_VISTA);
                            pListaTiposVista[i].fAmplitudLarga = pTmp.FindKeyedFloat(STR_MSB_AMPLITUD_LARGA, AMPLITUD_LARGA_DEFECTO_VISTA);
                        }// if (pTmp != null)
                    }// for (uint i = 0; i < uNumVistas; i++)
                    uNumTiposVista = uNumVistas;
                    bAux = true;
                }
            }// if (pTiposVista != null)
        }// if (_pMsb != null)
        return bAux;
    }// CargaTiposVista

    /// <summary>
    /// Same pattern for the TIPOS_ARMA key. Each entry also maps its SHOOT name to an id through
    /// TablaShoot.
    /// </summary>
    private static bool CargaTiposArma(CMsb _pMsb)
    {
        bool bAux = false;
        if (_pMsb != null)
        {
            CMsb pTiposArma = _pMsb.FindKey(STR_MSB_TIPOS_ARMA);
            if (pTiposArma != null)
            {
                uint uNumTiposArmas = (uint)pTiposArma.GetNumIndexed();
                if (uNumTiposArmas > 0)
                {
                    pListaTiposArma = Arrays.NewArray<TIPOS_ARMAS>(uNumTiposArmas);
                    for (uint i = 0; i < uNumTiposArmas; i++)
                    {
                        CMsb pTmp = pTiposArma.GetByIndex((int)i);
                        if (pTmp != null)
                        {
                            string szTmp = pTmp.FindKeyedStr(STR_MSB_NOMBRE, STR_NOMBRE_ARMA_ERRONEO);
                            pListaTiposArma[i].TipoArma.SetString(szTmp);

                            pListaTiposArma[i].fAlcanceMaximo = pTmp.FindKeyedFloat(STR_MSB_ALCANCE_MAX, ALCANCE_MAX_ARMA);

                            pListaTiposArma[i].uCadencia = (uint)pTmp.FindKeyedInt(STR_MSB_CADENCIA, CADENCIA_DEFECTO);

                            szTmp = pTmp.FindKeyedStr(STR_MSB_MUNICION_INFINITA, STR_DEFECTO_MUNICION_INFINITA);
                            // Only a value that compares equal to NO gives false. Example:
                            // MUNICION_FINITA = NO gives false, while a missing key yields SI,
                            // which differs from NO, so true.
                            pListaTiposArma[i].bMunicionFinita = ((Base.stricmp(szTmp, STR_COMPARA_MUNICION_INFINITA)) != 0 ? true : false);

                            pListaTiposArma[i].uBalasIniciales = (uint)pTmp.FindKeyedInt(STR_MSB_BALAS_INICIALES, BALAS_INICIALES_DEFECTO_ARMA);
                            pListaTiposArma[i].uBalasPorDisparo = (uint)pTmp.FindKeyedInt(STR_MSB_BALAS_POR_DISPARO, BALAS_POR_DISPARO_DEFECTO_ARMA);

                            szTmp = pTmp.FindKeyedStr(STR_MSB_SHOOT, STR_TIPO_SHOOT_NULO);

                            // Example: SHOOT = FUSIL stores 12, and a missing key stores 0 because
                            // TIPO_SHOOT_NULO is not in the table.
                            pListaTiposArma[i].uTipoBichoArma = TipoShootPorNombre(szTmp);

                        }// if (pTmp != null)
                    }// for (uint i = 0; i < uNumTiposArmas; i++)
                    uNumTiposArma = uNumTiposArmas;
                    bAux = true;
                }
            }// if (pTiposArma != null)
        }// if (_pMsb != null)
        return bAux;
    }// CargaTiposArma

    public static bool IsOK()
    {
        return bIsOk;
    }

    /// <summary>
    /// Linear search, available only after a fully successful Init. The first entry with a matching
    /// name wins, so duplicate names hide later entries; returns null when none matches.
    /// </summary>
    public static DEF_CHUSMA DefChusmaPorNombre(string _pszNombre)
    {
        DEF_CHUSMA pAux = null;
        if (bIsOk == true)
        {
            uint uInd = 0;
            while ((pAux == null) && (uInd < uNumDefChusma))
            {
                if (Base.stricmp(pListaDefChusma[uInd].NombreCh.GetString(), _pszNombre) == 0)
                {
                    pAux = pListaDefChusma[uInd];
                }
                uInd++;
            }
        }
        return pAux;
    }

    /// <summary>
    /// The count getters return 0 unless all three loads succeeded, even if some arrays were
    /// filled.
    /// </summary>
    public static uint NumTiposChusma()
    {
        uint uAux = 0;
        if (bIsOk == true)
        {
            uAux = uNumDefChusma;
        }
        return uAux;
    }

    /// <summary>
    /// Index getter that returns null when not fully initialised or when _uN is not below the
    /// count. Example: with 4 entries, index 4 returns null.
    /// </summary>
    public static DEF_CHUSMA DefChusmaN(uint _uN)
    {
        DEF_CHUSMA pAux = null;
        if ((bIsOk == true) && (_uN < uNumDefChusma))
        {
            pAux = pListaDefChusma[_uN];
        }
        return pAux;
    }

    /// <summary>
    /// Checks only bInitd, not bIsOk, so it works while Init is still loading and during restore.
    /// The first match wins, otherwise it returns null.
    /// </summary>
    public static TIPOS_VISTAS TipoVistaPorNombre(string _pszNombre)
    {
        TIPOS_VISTAS pAux = null;
        if (bInitd == true)
        {
            uint uInd = 0;
            while ((pAux == null) && (uInd < uNumTiposVista))
            {
                if (Base.stricmp(pListaTiposVista[uInd].TipoVista.GetString(), _pszNombre) == 0)
                {
                    pAux = pListaTiposVista[uInd];
                }
                uInd++;
            }
        }
        return pAux;
    }// TipoVistaPorNombre

    public static uint NumTiposVista()
    {
        uint uAux = 0;
        if (bIsOk == true)
        {
            uAux = uNumTiposVista;
        }
        return uAux;
    }// NumTiposVista

    public static TIPOS_VISTAS TipoVistaN(uint _uN)
    {
        TIPOS_VISTAS pAux = null;
        if ((bIsOk == true) && (_uN < uNumTiposVista))
        {
            pAux = pListaTiposVista[_uN];
        }
        return pAux;
    }// TipoVistaN

    /// <summary>
    /// Mirrors TipoVistaPorNombre over the weapon list, under the same bInitd-only condition.
    /// </summary>
    public static TIPOS_ARMAS TipoArmaPorNombre(string _pszNombre)
    {
        TIPOS_ARMAS pAux = null;
        if (bInitd == true)
        {
            uint uInd = 0;
            while ((pAux == null) && (uInd < uNumTiposArma))
            {
                if (Base.stricmp(pListaTiposArma[uInd].TipoArma.GetString(), _pszNombre) == 0)
                {
                    pAux = pListaTiposArma[uInd];
                }
                uInd++;
            }
        }
        return pAux;
    }// TipoArmaPorNombre

    public static uint NumTiposArma()
    {
        uint uAux = 0;
        if (bIsOk == true)
        {
            uAux = uNumTiposArma;
        }
        return uAux;
    }// NumTiposArma

    public static TIPOS_ARMAS TipoArmaN(uint _uN)
    {
        TIPOS_ARMAS pAux = null;
        if ((bIsOk == true) && (_uN < uNumTiposArma))
        {
            pAux = pListaTiposArma[_uN];
        }
        return pAux;
    }// TipoArmaN

    /// <summary>
    /// Scans TablaShoot and stops once uRet becomes non-zero; returns 0 when nothing matches. It
    /// reads no loaded state, so it works before Init.
    /// </summary>
    public static uint TipoShootPorNombre(string _szTmp)
    {
        uint uAux = (uint)TablaShoot.Length;
        uint uRet = 0;
        for (uint i = 0; i < uAux && uRet == 0; i++)
        {
            if (Base.stricmp(_szTmp, TablaShoot[i].szID) == 0)
            {
                uRet = TablaShoot[i].ID;
            }
        }

        return uRet;
    }

    /// <summary>
    /// Saves or restores all state in one fixed order that both directions must share. The flags
    /// come first and chusma definitions last, so their MiSav lookups find bInitd and the restored
    /// weapon and view lists.
    /// </summary>
    public static int Serialise(ISavRW _pRW)
    {
        bInitd = _pRW.savType(bInitd);
        bIsOk = _pRW.savType(bIsOk);

        uNumTiposArma = _pRW.savType(uNumTiposArma);
        pListaTiposArma = _pRW.savSerialiseArray<TIPOS_ARMAS>(pListaTiposArma);

        uNumTiposVista = _pRW.savType(uNumTiposVista);
        pListaTiposVista = _pRW.savSerialiseArray<TIPOS_VISTAS>(pListaTiposVista);

        uNumDefChusma = _pRW.savType(uNumDefChusma);
        pListaDefChusma = _pRW.savSerialiseArray<DEF_CHUSMA>(pListaDefChusma);

        return 0;
    }

}// class params_ch
