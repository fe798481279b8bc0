/// <summary>
/// Builds selection criteria from a message block. A type token picks the subclass, that type's
/// reader consumes the entries that follow, and optional CANT and FLAGS sections complete the
/// criterion. All readers share one entry index passed by reference, so each starts where the
/// previous one stopped and the order is fixed: type, type data, CANT, FLAGS. Readers return 0 on
/// success and nonzero on failure, and the built object comes back through a ref parameter. Some
/// subclasses resolve references in PostCargaBichos after loading.
/// </summary>
public class TCriSelBi
{
    public const uint CSB_POR_DEFECTO = 1 << 0;
    public const uint CSB_TODOS_LOS_BICHOS = 0xffffffff;

    public TTipoCriSelBi Tipo;
    public uint uCant;
    public CFlags Flags = new CFlags();

    /// <summary>
    /// New criteria start untyped, with a count of 1 and flag value 4 set.
    /// </summary>
    public TCriSelBi()
    {
        Tipo = TTipoCriSelBi.TC_INDEFINIDO;
        uCant = CSB_POR_DEFECTO;
        Flags.Set(4u);
    }

    public virtual int PostCargaBichos() => 0;

    public static int Sav_CriSelBi(TCriSelBi[] ppCriSelBi, ISavRW _pRW)
    {
        return 0;
    }

    public static int Init_CriSelBi(CMsb pMsb, bool bYaTaMsb, ref TCriSelBi ppCriterio, string pszNombreScript, string pszNombreGrupo)
    {
        int iRes = 0;
        CMsb pMsbCri = null;
        if (bYaTaMsb)
        {
            pMsbCri = pMsb;
        }
        else
        {
            pMsbCri = pMsb.FindKey("CRISELBI");
        }
        TCriSelBi pRet = null;
        if (pMsbCri != null && pMsbCri.GetNumIndexed() == 0)
            iRes = 1;
        if (pMsbCri != null && iRes == 0)
        {
            TTipoCriSelBi Tipo = TTipoCriSelBi.TC_INDEFINIDO;
            var pszDato = pMsbCri.GetByIndex(0).GetStr();
            // The matching position is cast directly to the enum, so pszTokensTipos must stay in
            // the enum's order. Matching ignores case.
            for (uint i = 0; i < (uint)pszTokensTipos.Length; i++)
                if (Base.EqualStringNoCase(pszTokensTipos[i], pszDato))
                    Tipo = (TTipoCriSelBi)i;
            int iIndMsb = 1;
            int iNumIndexed = pMsbCri.GetNumIndexed();
            switch (Tipo)
            {
                // Types without their own reader get a plain TCriSelBi. An unmatched token fails
                // with 1 and leaves the result null.
                default:
                    if (Tipo == TTipoCriSelBi.TC_INDEFINIDO)
                        iRes = 1;
                    else
                    {
                        pRet = new TCriSelBi();
                        pRet.Tipo = Tipo;
                    }
                    break;
                case TTipoCriSelBi.TC_BICHO:
                    iRes = Init_Bicho(pMsbCri, ref iIndMsb, ref pRet, pszNombreScript, pszNombreGrupo);
                    break;
                case TTipoCriSelBi.TC_MIEMBRO:
                    iRes = Init_Miembro(pMsbCri, ref iIndMsb, ref pRet, pszNombreScript, pszNombreGrupo);
                    break;
                case TTipoCriSelBi.TC_CON_ACTITUD:
                    iRes = Init_ConActitud(pMsbCri, ref iIndMsb, ref pRet, pszNombreScript, pszNombreGrupo);
                    break;
                case TTipoCriSelBi.TC_CON_SCRIPT:
                    iRes = Init_ConScript(pMsbCri, ref iIndMsb, ref pRet, pszNombreScript, pszNombreGrupo);
                    break;
                case TTipoCriSelBi.TC_MAS_CERCANO_A_POS:
                    iRes = Init_MasCercanoAPos(pMsbCri, ref iIndMsb, ref pRet, pszNombreScript, pszNombreGrupo);
                    break;
                case TTipoCriSelBi.TC_OCUPA_POSPREDEF:   
                    iRes = Init_OcupaPosPredef(pMsbCri, ref iIndMsb, ref pRet, pszNombreScript, pszNombreGrupo);
                    break;
                case TTipoCriSelBi.TC_CUALQUIERA:
                    pRet = new TCriSelBi();
                    pRet.Tipo = Tipo;
                    break;
                case TTipoCriSelBi.TC_MAS_CERCANO_A_MI:
                    pRet = new TCriSelBi();
                    pRet.Tipo = Tipo;
                    break;
            }
            if (iRes == 0)
                if (Scripts_IncludeInterno.EsLitMsbIndex(pMsbCri, iIndMsb, "CANT"))
                {
                    iIndMsb++;
                    if (iIndMsb < iNumIndexed)
                    {
                        if (Base.EqualStringNoCase(pMsbCri.GetByIndex(iIndMsb).GetStr(), "TODOS"))
                            (pRet).uCant = CSB_TODOS_LOS_BICHOS;
                        else
                            (pRet).uCant = (uint)pMsbCri.GetByIndex(iIndMsb).GetInt();

                        iIndMsb++;
                    }
                    else iRes = 1;
                }
            if (iRes == 0)
                iRes = Init_Flags(pMsbCri, ref iIndMsb, ref pRet, pszNombreScript, pszNombreGrupo);
        }

        ppCriterio = pRet;
        return iRes;
    }

    /// <summary>
    /// Consumes one entry as the token name only if one remains, so a bare BICHO succeeds with an
    /// unset token. Returns 0 in every case.
    /// </summary>
    static int Init_Bicho(
        CMsb pMsb,
        ref int piIndice,
        ref TCriSelBi ppCriterio,
        string pszNombreScript,
        string pszNombreGrupo)
    {
        int iRes = 0;
        var pCriSelBiXBicho = new TCriSelBi_Bicho();
        ppCriterio = pCriSelBiXBicho;
        pCriSelBiXBicho.Tipo = TTipoCriSelBi.TC_BICHO;
        if (pMsb.GetNumIndexed() > piIndice)
        {
            var pszBicho = pMsb.GetByIndex(piIndice++).GetStr();
            pCriSelBiXBicho.Bicho.SetToken(pszBicho);
        }

        pCriSelBiXBicho.Flags.Establecer(4u);

        return iRes;
    }
    static int Init_Miembro(
        CMsb pMsb,
        ref int piIndice,
        ref TCriSelBi ppCriterio,
        string pszNombreScript,
        string pszNombreGrupo)
    {
        int iRes = 0;
        var pCriSelBiXMiembro = new TCriSelBi_Miembro();
        ppCriterio = pCriSelBiXMiembro;
        pCriSelBiXMiembro.Tipo = TTipoCriSelBi.TC_MIEMBRO;
        if (pMsb.GetNumIndexed() > piIndice)
        {
            var pszMiembro = pMsb.GetByIndex(piIndice++).GetStr();
            pCriSelBiXMiembro.Miembro.SetToken(pszMiembro);
        }
        pCriSelBiXMiembro.Flags.Establecer(4u);

        return iRes;
    }
    /// <summary>
    /// Consumes no entries, so the next entry after the type is checked for CANT or FLAGS.
    /// </summary>
    static int Init_ConActitud(
        CMsb pMsb,
        ref int piIndice,
        ref TCriSelBi ppCriterio,
        string pszNombreScript,
        string pszNombreGrupo)
    {
        int iRes = 0;
        var pCriSelBiXConActitud = new TCriSelBi_ConActitud();
        ppCriterio = pCriSelBiXConActitud;
        pCriSelBiXConActitud.Tipo = TTipoCriSelBi.TC_CON_ACTITUD;

        return iRes;
    }
    /// <summary>
    /// Consumes no entries and sets flag value 5. szNombreScript keeps its empty default.
    /// </summary>
    static int Init_ConScript(
        CMsb pMsb,
        ref int piIndice,
        ref TCriSelBi ppCriterio,
        string pszNombreScript,
        string pszNombreGrupo)
    {
        int iRes = 0;
        var pCriSelBiXConScript = new TCriSelBi_ConScript();
        ppCriterio = pCriSelBiXConScript;
        pCriSelBiXConScript.Tipo = TTipoCriSelBi.TC_CON_SCRIPT;
        pCriSelBiXConScript.Flags.Establecer(5u);

        return iRes;
    }
    /// <summary>
    /// Consumes the next entry as a position descriptor and returns that reader's result, so a bad
    /// descriptor fails the whole criterion.
    /// </summary>
    static int Init_MasCercanoAPos(
        CMsb pMsb,
        ref int piIndice,
        ref TCriSelBi ppCriterio,
        string pszNombreScript,
        string pszNombreGrupo)
    {
        var pCriSelBiMasCercanoAPos = new TCriSelBi_MasCercanoAPos();
        ppCriterio = pCriSelBiMasCercanoAPos;
        pCriSelBiMasCercanoAPos.Tipo = TTipoCriSelBi.TC_MAS_CERCANO_A_POS;

        // Este MsbKey es de tipo dpos
        return Scripts_IncludeInterno.Init_DPos(
                            pMsb.GetByIndex(piIndice++),
                            true,
                            pCriSelBiMasCercanoAPos.DPos,
                            pszNombreScript,
                            pszNombreGrupo,
                            0, //uFlagsValidos
                            true); // esDpos1En2d
    }
    /// <summary>
    /// Applies a FLAGS list to a copy of the criterion's flags and writes the copy back, even when
    /// a literal was unknown. Each literal is matched against ParaLeer without regard to case and
    /// sets or clears its bits; an unknown literal makes the result 1. Example: FLAGS (DISPONIBLES
    /// CLEAR_SINSCRIPT) sets 0x1 and clears 0x2. Without FLAGS the flags are left as they are.
    /// </summary>
    static int Init_Flags(
        CMsb _pMsb,
        ref int piIndice,
        ref TCriSelBi ppCriterio,
        string pszNombreScript,
        string pszNombreGrupo)
    {
        int iRes = 0;
        if (Scripts_IncludeInterno.EsLitMsbIndex(_pMsb, piIndice, "FLAGS"))
        {
            CFlags Flags = new CFlags();
            Flags.CopyFrom(ppCriterio.Flags);
            piIndice++;
            var pMSb = _pMsb.GetByIndex(piIndice);
            piIndice++;
            int iNumDatos = pMSb.GetNumIndexed();
            for (int i = 0; i < iNumDatos; i++)
            {
                var bAccEncontrada = false;
                var pszFlag = pMSb.GetByIndex(i).GetStr();
                for (uint j = 0; j < ParaLeer.Length; j++)
                {
                    if (Base.EqualStringNoCase(ParaLeer[j].pszLit, pszFlag))
                    {
                        bAccEncontrada = true;
                        Flags.Actualizar(ParaLeer[j].uVal, ParaLeer[j].bActivar);
                    }
                }

                if (!bAccEncontrada)
                    iRes = 1;
            }

            ppCriterio.Flags.CopyFrom(Flags);
        }
        return iRes;
    }
    /// <summary>
    /// Consumes the next entry as a list of predefined positions and fills the count and the array
    /// from it.
    /// </summary>
    static int Init_OcupaPosPredef(
        CMsb pMsb,
        ref int piIndice,
        ref TCriSelBi ppCriterio,
        string pszNombreScript,
        string pszNombreGrupo)
    {
        int iRes = 0;
        var pCriSelBiXOcupaPosPredef = new TCriSelBi_OcupaPosPredef();
        ppCriterio = pCriSelBiXOcupaPosPredef;
        pCriSelBiXOcupaPosPredef.Tipo = TTipoCriSelBi.TC_OCUPA_POSPREDEF;
        Scripts_IncludeInterno.LeerListaPosPredefDesdeMsb(
                pMsb.GetByIndex(piIndice++),
                true,
                ref pCriSelBiXOcupaPosPredef.uCantPosiciones,
                ref pCriSelBiXOcupaPosPredef.papPosiciones,
                pszNombreScript,
                pszNombreGrupo, true);

        return iRes;
    }

    static readonly string[] pszTokensTipos = new string[] { "CUALQUIERA", "BICHO", "MIEMBRO", "CON_ACTITUD", "CON_SCRIPT", "MAS_CERCANO_A_MI", "BICHO_MAS_CERCANO_A_POS", "OCUPA_POSPREDEF" };
    /// <summary>
    /// Literal table for FLAGS: each entry gives a bit mask and says whether it is set or cleared.
    /// The CLEAR_ entries reuse the masks of DISPONIBLES and SINSCRIPT. Literals in one FLAGS list
    /// are applied in list order, so when one bit is named twice the last literal wins.
    /// </summary>
    static _ParaLeer[] ParaLeer = new[]
    {
        new _ParaLeer{ pszLit = "DISPONIBLES", uVal = 0x00000001u, bActivar = true },
        new _ParaLeer{ pszLit = "SINSCRIPT", uVal = 0x00000002u, bActivar = true },
        new _ParaLeer{ pszLit = "INVERTIR", uVal = 0x40000000u, bActivar = true },
        new _ParaLeer{ pszLit = "O_SINSCRIPT", uVal = 0x80000000u, bActivar = true },
        new _ParaLeer{ pszLit = "CLEAR_DISPONIBLES", uVal = 0x00000001u, bActivar = false },
        new _ParaLeer{ pszLit = "CLEAR_SINSCRIPT", uVal = 0x00000002u, bActivar = false },
    };
    class _ParaLeer
    {
        public string pszLit;
        public uint uVal;
        public bool bActivar;
    };
}

public class TCriSelBi_Bicho : TCriSelBi
{
    public TBichoToken Bicho = new TBichoToken();
    public TCriSelBi_Bicho() { }

    /// <summary>
    /// Resolves the token to its target after loading and reports success in every case.
    /// </summary>
    public override int PostCargaBichos()
    {
        Bicho.BuscaPuntero(false);
        return 0;
    }
}

public class TCriSelBi_Miembro : TCriSelBi
{
    public TMiembroGS Miembro = new TMiembroGS();
    public readonly CGrupoScript pGrupo;
    public TCriSelBi_Miembro() { }
    /// <summary>
    /// Reports whatever resolving the member reference returns.
    /// </summary>
    public override int PostCargaBichos() => Miembro.BuscaPuntero();
}

public class TCriSelBi_ConActitud : TCriSelBi
{
    public TActitudScript Actitud;
    public TCriSelBi_ConActitud() { }
}

public class TCriSelBi_ConScript : TCriSelBi
{
    public string szNombreScript = "";
    public TCriSelBi_ConScript() { }
}

public class TCriSelBi_MasCercanoAPos : TCriSelBi
{
    public TDescriptorPosicion DPos = new TDescriptorPosicion();
    public TCriSelBi_MasCercanoAPos() { }
}

public class TCriSelBi_OcupaPosPredef : TCriSelBi
{
    public TCriSelBi_OcupaPosPredef()
    {
        // Starts with no positions; Init_OcupaPosPredef fills the count and array.
        papPosiciones = null;
    }
    public uint uCantPosiciones;
    public CPosicion[] papPosiciones; // punteros a las posiciones por si las variables no estan cargadas
}
