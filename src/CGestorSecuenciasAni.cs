/*
 * Builds animation sequence descriptors (TSecuencia) from CMsb configuration nodes and keeps each
 * one it builds until End. CargaSecuencia resolves the node's SEC name to a sequence id. It then
 * either reuses a sequence already built under the same macro name and id, or calls
 * CreaSecuenciaDeMsb to parse the node and files the result under that macro; sequences loaded
 * without a macro go to a separate list and are never looked up again. CreaSecuenciaDeMsb reads
 * many optional keys, turns boolean options into flag bits, and keeps a running bError that skips
 * later guarded reads once a required value is missing. End only tears the lists down while m_bOk
 * is set, which Init does, and three iterator fields are shared by the lookup and teardown
 * methods.
 */
using System;
using System.Globalization;
using Unity.Mathematics;
using UnityEngine;

///////////////////////////////////////////////////////////////////////////
// CGestorSecuenciasAni
///////////////////////////////////////////////////////////////////////////
public class CGestorSecuenciasAni
{
    ///////////////////////////////////////////////////////////////////////
    // Const
    ///////////////////////////////////////////////////////////////////////
    const uint TICKS_NO_DEFINIDOS = 0xFFFFFFFF;

    /// <summary>
    /// Radius stored in iRadioSoplete when the RADIOSOPLETE key is absent. TICKS_NO_DEFINIDOS above
    /// (0xFFFFFFFF) is the shared "undefined" marker for sequence ids, sequence indexes and
    /// transition ticks throughout this class.
    /// </summary>
    const int RADIO_SOPLETE_DEF = 10;

    /// <summary>
    /// Values stored in iBloodType; CreaSecuenciaDeMsb leaves -1 there when none of the BLOOD keys
    /// is true.
    /// </summary>
    const int BLOOD_TYPE_NORMAL = 0;
    const int BLOOD_TYPE_UNDER_WATER = 1;

    /// <summary>
    /// One bit per option. CreaSecuenciaDeMsb sets a bit in TSecuencia.Flags when the matching key
    /// is true, or, for DESPLAZAR_ORD, when ORG is present; no two constants share a bit, so each
    /// can be tested on its own.
    /// </summary>
    const uint ANIM_SEC_FLAG_AVANCE_MANUAL = 0x00000001;
    const uint ANIM_SEC_FLAG_FIJAR_POS_REF = 0x00000002;
    const uint ANIM_SEC_FLAG_FIJAR_POS_ORD = 0x00000004;
    const uint ANIM_SEC_FLAG_ACTUALIZAPOSORDWITHPOSRELGEN = 0x00000008;
    const uint ANIM_SEC_FLAG_DESPLAZAR_ORD = 0x00000010;
    const uint ANIM_SEC_FLAG_BAZOOKA = 0x00000020;
    const uint ANIM_SEC_FLAG_LANZALLAMAS = 0x00000040;
    const uint ANIM_SEC_FLAG_SOPLETE = 0x00000080;
    const uint ANIM_SEC_FLAG_AVANZAR_CON_ANIMACION_EN_GANCHO = 0x00000100;
    const uint ANIM_SEC_FLAG_BUBBLES = 0x00000200;
    const uint ANIM_SEC_FLAG_BUBBLES_SUPERFICIE = 0x00000400;
    const uint ANIM_SEC_FLAG_SOMBRA_SEPARADA = 0x00000800;
    const uint ANIM_SEC_FLAG_FIJAR_ANG_VISUAL_DINAMICO = 0x00001000;
    const uint ANIM_SEC_FLAG_PONER_Y_OLVIDAR = 0x00002000;
    const uint ANIM_SEC_FLAG_CICLICA = 0x00004000;
    const uint ANIM_SEC_FLAG_APAGAR_SOMBRA = 0x00008000;
    const uint ANIM_SEC_FLAG_CHAPOTEO = 0x00010000;
    const uint ANIM_SEC_FLAG_CHAPOTEO_REMAR = 0x00020000;
    const uint ANIM_SEC_FLAG_CHAPOTEO_ORILLA = 0x00040000;
    const uint ANIM_SEC_FLAG_ALIASTOTAL = 0x00080000;
    const uint ANIM_SEC_FLAG_ORDENACION_PREFERENTE = 0x00100000;
    const uint ANIM_SEC_FLAG_HUMOTABACO = 0x00200000;

    ///////////////////////////////////////////////////////////////////////
    // Class TMacroAni
    ///////////////////////////////////////////////////////////////////////
    class TMacroAni
    {
        /// <summary>
        /// Macro name, matched case-insensitively by GetListaInfoSecDeMacro. Its list gets a new id
        /// only after CargaSecuencia fails to find that id there, so within one macro each id
        /// appears once.
        /// </summary>
        public string pszNombreMacro;
        public CLinkedListPtr<TInfoSec> ListaInfoSec = new CLinkedListPtr<TInfoSec>();
    }

    ///////////////////////////////////////////////////////////////////////
    // Class TInfoSec
    ///////////////////////////////////////////////////////////////////////
    class TInfoSec
    {
        /// <summary>
        /// Sequence id from CInfoAnim.ENUMSEC_FindByName, used as the lookup key within one macro's
        /// list.
        /// </summary>
        public uint iIdSec;
        /// <summary>
        /// Sequence built for that id; every later load of the same macro and id returns this same
        /// object.
        /// </summary>
        public TSecuencia pSecuencia;
    }

    ///////////////////////////////////////////////////////////////////////
    // m_bOk
    ///////////////////////////////////////////////////////////////////////
    bool m_bOk;

    ///////////////////////////////////////////////////////////////////////
    // m_TMacroAni_Iter
    ///////////////////////////////////////////////////////////////////////
    CLinkedListPtrIterator<TMacroAni> m_TMacroAni_Iter = new CLinkedListPtrIterator<TMacroAni>();

    ///////////////////////////////////////////////////////////////////////
    // m_TInfoSec_Iter
    ///////////////////////////////////////////////////////////////////////
    CLinkedListPtrIterator<TInfoSec> m_TInfoSec_Iter = new CLinkedListPtrIterator<TInfoSec>();

    ///////////////////////////////////////////////////////////////////////
    // m_TSecuencia
    ///////////////////////////////////////////////////////////////////////
    CLinkedListPtrIterator<TSecuencia> m_TSecuencia = new CLinkedListPtrIterator<TSecuencia>();

    ///////////////////////////////////////////////////////////////////////
    // m_ListaMacroAni
    ///////////////////////////////////////////////////////////////////////
    CLinkedListPtr<TMacroAni> m_ListaMacroAni = new CLinkedListPtr<TMacroAni>();

    ///////////////////////////////////////////////////////////////////////
    // m_ListaSecuenciasSueltas
    ///////////////////////////////////////////////////////////////////////
    CLinkedListPtr<TSecuencia> m_ListaSecuenciasSueltas = new CLinkedListPtr<TSecuencia>();

    ///////////////////////////////////////////////////////////////////////
    // CGestorSecuenciasAni::CGestorSecuenciasAni
    ///////////////////////////////////////////////////////////////////////
    public CGestorSecuenciasAni()
    {
        // Stays false until Init, so End does nothing on a manager that was never initialised.
        m_bOk = false;
    }

    ///////////////////////////////////////////////////////////////////////
    // CGestorSecuenciasAni::Init
    ///////////////////////////////////////////////////////////////////////
    public int Init()
    {
        // Clears anything left from an earlier Init before marking the manager ready, so Init can
        // be called again to start over; it always returns 0.
        End();
        m_bOk = true;
        return 0;
    }

    ///////////////////////////////////////////////////////////////////////
    // CGestorSecuenciasAni::End
    ///////////////////////////////////////////////////////////////////////
    public void End()
    {
        // With this guard a second End, or an End before Init, finds m_bOk false and does nothing.
        if (m_bOk)
        {
            TMacroAni pMacroAni;
            TInfoSec pInfoSec;

            // Walks every macro, emptying its list of id/sequence pairs before removing the macro
            // itself. Neither loop has an increment, so progress depends on BorraAct moving the
            // iterator past the removed element.
            m_TMacroAni_Iter.Set(m_ListaMacroAni, true);
            while (!m_TMacroAni_Iter.IsAtEnd)
            {
                pMacroAni = (TMacroAni)m_TMacroAni_Iter;
                if (pMacroAni != null)
                {
                    m_TInfoSec_Iter.Set(pMacroAni.ListaInfoSec, true);
                    while (!m_TInfoSec_Iter.IsAtEnd)
                    {
                        pInfoSec = (TInfoSec)m_TInfoSec_Iter;
                        // Dropping the reference lets the sequence be collected once no caller
                        // still holds it; a caller that kept the TSecuencia returned by
                        // CargaSecuencia still has a usable object.
                        pInfoSec.pSecuencia = null; /* delete */
                        m_TInfoSec_Iter.BorraAct();
                    }
                    m_TInfoSec_Iter.End();

                    pMacroAni.pszNombreMacro = null;
                    pMacroAni = null;
                }

                m_TMacroAni_Iter.BorraAct();
            }
            m_TMacroAni_Iter.End();

            // Loose sequences, the ones loaded without a macro, are removed the same way. m_bOk is
            // then cleared, so the next Init starts from empty lists.
            m_TSecuencia.Set(m_ListaSecuenciasSueltas, true);
            while (!m_TSecuencia.IsAtEnd)
            {
                var pSecuencia = (TSecuencia)m_TSecuencia;
                pSecuencia = null; /* delete */
                m_TSecuencia.BorraAct();
            }
            m_TSecuencia.End();

            m_bOk = false;
        }
    }

    ///////////////////////////////////////////////////////////////////////
    // CGestorSecuenciasAni::CargaSecuencia
    ///////////////////////////////////////////////////////////////////////
    public TSecuencia CargaSecuencia(CInfoAnim pInfoAni, CMsb pMsb, string _pszMacro, bool bNoVisualizarErroresEnConsola)
    {
        // Returns null when pMsb is null or its SEC name does not resolve; otherwise returns a
        // sequence for that id. With a macro name, the first load of a (macro, id) pair builds and
        // caches the sequence, and later loads return the same object. Without one, each call
        // builds a fresh sequence and appends it to the loose list, so repeated loads grow that
        // list. pInfoAni is dereferenced as soon as pMsb is non-null.
        uint iNumSec;
        TSecuencia pSecuencia = null;
        string pszMacro;

        if (pMsb != null)
        {
            // An empty macro name is treated like no macro, so "" and null both take the uncached
            // path.
            pszMacro = string.IsNullOrEmpty(_pszMacro) ? null : _pszMacro;

            // Casting the int back to uint keeps its bit pattern, so an id that comes back as
            // TICKS_NO_DEFINIDOS fails the check below and the method returns null.
            iNumSec = (uint) GetNumSecuenciaDeMsb(pMsb, pInfoAni.GetNombre(), bNoVisualizarErroresEnConsola);
            if (iNumSec != TICKS_NO_DEFINIDOS)
            {
                if (pszMacro != null)
                {
                    // Macro names are compared case-insensitively, so "Walk" and "WALK" share one
                    // cache entry.
                    CLinkedListPtr<TInfoSec> pListaInfoSec = GetListaInfoSecDeMacro(pszMacro);
                    if (pListaInfoSec == null)
                    {
                        // First use of this macro: a new TMacroAni is created holding just this
                        // id's sequence, and it is registered only if construction produced a
                        // sequence.
                        pSecuencia = CreaSecuenciaDeMsb(iNumSec, pMsb, bNoVisualizarErroresEnConsola, pInfoAni);
                        if (pSecuencia != null)
                        {
                            TMacroAni pMacroAni = new TMacroAni();
                            TInfoSec pInfoSec = new TInfoSec();
                            pInfoSec.iIdSec = iNumSec;
                            pInfoSec.pSecuencia = pSecuencia;
                            pMacroAni.pszNombreMacro = pszMacro;
                            pMacroAni.ListaInfoSec.Inserta(pInfoSec);
                            m_ListaMacroAni.Inserta(pMacroAni);
                        }
                    }
                    else
                    {
                        // Known macro: the sequence already built for this id is reused. Only a
                        // miss triggers construction, and the new pair is added to the existing
                        // list.
                        pSecuencia = GetSecuenciaDeListaInfoSec(iNumSec, pListaInfoSec);
                        if (pSecuencia == null)
                        {
                            pSecuencia = CreaSecuenciaDeMsb(iNumSec, pMsb, bNoVisualizarErroresEnConsola, pInfoAni);
                            if (pSecuencia != null)
                            {
                                TInfoSec pInfoSec = new TInfoSec();
                                pInfoSec.iIdSec = iNumSec;
                                pInfoSec.pSecuencia = pSecuencia;
                                pListaInfoSec.Inserta(pInfoSec);
                            }
                        }
                    }
                }
                else
                {
                    // No macro: nothing is looked up, so each call builds its own sequence.
                    pSecuencia = CreaSecuenciaDeMsb(iNumSec, pMsb, bNoVisualizarErroresEnConsola, pInfoAni);
                    if (pSecuencia != null)
                        m_ListaSecuenciasSueltas.Inserta(pSecuencia);
                }
            }
        }

        return pSecuencia;
    }

    ///////////////////////////////////////////////////////////////////////
    // CGestorSecuenciasAni::CreaSecuenciaDeMsb
    ///////////////////////////////////////////////////////////////////////
    TSecuencia CreaSecuenciaDeMsb(uint iNumSec, CMsb pMsb, bool bNoVisualizarErroresEnConsola, CInfoAnim pInfoAni)
    {
        // Parses one sequence node into a new TSecuencia, which is never null. When iNumSec is
        // TICKS_NO_DEFINIDOS, only the SEC name is read and a default TSecuencia comes back.
        // bError records missing required values and then skips later guarded reads and the anchor
        // setup. The partly filled sequence is returned in either case, and nothing in the return
        // value tells the caller which happened.
        TSecuencia pSecuencia;
        string pszSecOnlyReadIfIsValuable;
        bool bError = false;

        // The SEC name read here is reused three times below: as the fallback when USAR is empty,
        // to detect the CORRER sequence, and when resolving the frames of sound marks.
        CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "SEC", out pszSecOnlyReadIfIsValuable, "", null);
        pSecuencia = new TSecuencia();

        if (iNumSec != TICKS_NO_DEFINIDOS)
        {
            CMsb pMsbBuscado, pMsbArray;
            bool bAvanceManual = false, bFijarPosRef = false, bFijarPosOrd = false, bActualizaPosOrdWithPosRelGen = false, bFijarAnguloVisualDinamico = false, bAvanzarConAnimacionEnGancho = false;
            bool bPonerYOlvidar = false, bCiclica = false, bApagarSombra = false, bBazooka = false, bLanzaLLamas = false, bSoplete = false, bDesplazarOrd = false;
            bool bBubbles = false, bBubblesSuperficie = false, bSombraSeparada = false, bChapoteo = false, bChapoteoRemar = false, bChapoteoOrilla = false, bAliasTotal = false, bOrdenacionPreferente = false, bHumoTabaco = false;
            float fAux;
            // -1 means no blood; the three BLOOD keys below can change it.
            int nBloodType = -1;
            bool bAux = false;

            string pszAspecto, pszGeom, pszUsar, pszEmpieza, pszEncCon;

            CSecuenciaAnimacion pSecuencia3d_uh, pSeqStr;

            // Procesar
            if (!bError)
            {
                // bError is still false at this point, so each of these optional boolean reads
                // runs; a missing key means false.
                pMsbBuscado = pMsb.FindKey("AVANCE_MANUAL");
                if (pMsbBuscado != null)
                    bAvanceManual = pMsbBuscado.GetBool();
                else
                    bAvanceManual = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("FIJARPOSREF");
                if (pMsbBuscado != null)
                    bFijarPosRef = pMsbBuscado.GetBool();
                else
                    bFijarPosRef = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("FIJARPOSORD");
                if (pMsbBuscado != null)
                    bFijarPosOrd = pMsbBuscado.GetBool();
                else
                    bFijarPosOrd = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("ACTUALIZAPOSORDWITHPOSRELGEN");
                if (pMsbBuscado != null)
                    bActualizaPosOrdWithPosRelGen = pMsbBuscado.GetBool();
                else
                    bActualizaPosOrdWithPosRelGen = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("FIJARANGULOVISUALDINAMICO");
                if (pMsbBuscado != null)
                    bFijarAnguloVisualDinamico = pMsbBuscado.GetBool();
                else
                    bFijarAnguloVisualDinamico = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("AVANZARCONANIMACIONENGANCHE");
                if (pMsbBuscado != null)
                    bAvanzarConAnimacionEnGancho = pMsbBuscado.GetBool();
                else
                    bAvanzarConAnimacionEnGancho = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("PONERYOLVIDAR");
                if (pMsbBuscado != null)
                    bPonerYOlvidar = pMsbBuscado.GetBool();
                else
                    bPonerYOlvidar = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("CICLICA");
                if (pMsbBuscado != null)
                    bCiclica = pMsbBuscado.GetBool();
                else
                    bCiclica = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("APAGASOMBRA");
                if (pMsbBuscado != null)
                    bApagarSombra = pMsbBuscado.GetBool();
                else
                    bApagarSombra = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("BAZOOKA");
                if (pMsbBuscado != null)
                    bBazooka = pMsbBuscado.GetBool();
                else
                    bBazooka = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("LANZALLAMAS");
                if (pMsbBuscado != null)
                    bLanzaLLamas = pMsbBuscado.GetBool();
                else
                    bLanzaLLamas = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("SOPLETE");
                if (pMsbBuscado != null)
                    bSoplete = pMsbBuscado.GetBool();
                else
                    bSoplete = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("BUBBLES");
                if (pMsbBuscado != null)
                    bBubbles = pMsbBuscado.GetBool();
                else
                    bBubbles = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("BUBBLES_SUPERFICIE");
                if (pMsbBuscado != null)
                    bBubblesSuperficie = pMsbBuscado.GetBool();
                else
                    bBubblesSuperficie = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("SOMBRASEPARADA");
                if (pMsbBuscado != null)
                    bSombraSeparada = pMsbBuscado.GetBool();
                else
                    bSombraSeparada = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("CHAPOTEO");
                if (pMsbBuscado != null)
                    bChapoteo = pMsbBuscado.GetBool();
                else
                    bChapoteo = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("CHAPOTEO_REMAR");
                if (pMsbBuscado != null)
                    bChapoteoRemar = pMsbBuscado.GetBool();
                else
                    bChapoteoRemar = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("CHAPOTEO_ORILLA");
                if (pMsbBuscado != null)
                    bChapoteoOrilla = pMsbBuscado.GetBool();
                else
                    bChapoteoOrilla = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("ALIASTOTAL");
                if (pMsbBuscado != null)
                    bAliasTotal = pMsbBuscado.GetBool();
                else
                    bAliasTotal = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("ORDENACION_PREFERENTE");
                if (pMsbBuscado != null)
                    bOrdenacionPreferente = pMsbBuscado.GetBool();
                else
                    bOrdenacionPreferente = false;
            }

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("HUMOTABACO");
                if (pMsbBuscado != null)
                    bHumoTabaco = pMsbBuscado.GetBool();
                else
                    bHumoTabaco = false;
            }

            if (!bError)
            {
                // The three BLOOD keys are read in order, and a later true key overrides an
                // earlier one. BLOOD and BLOOD_WATER both give BLOOD_TYPE_NORMAL; BLOOD_UNDERWATER
                // gives BLOOD_TYPE_UNDER_WATER. Example: BLOOD=true with BLOOD_UNDERWATER=true
                // ends at 1, BLOOD_WATER=true alone ends at 0, and no true key leaves -1.
                pMsbBuscado = pMsb.FindKey("BLOOD");
                if (pMsbBuscado != null)
                    bAux = pMsbBuscado.GetBool();
                else
                    bAux = false;
            }
            if (bAux)
                nBloodType = BLOOD_TYPE_NORMAL;

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("BLOOD_WATER");
                if (pMsbBuscado != null)
                    bAux = pMsbBuscado.GetBool();
                else
                    bAux = false;
            }
            if (bAux)
                nBloodType = BLOOD_TYPE_NORMAL;

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("BLOOD_UNDERWATER");
                if (pMsbBuscado != null)
                    bAux = pMsbBuscado.GetBool();
                else
                    bAux = false;
            }
            if (bAux)
                nBloodType = BLOOD_TYPE_UNDER_WATER;

            // Aspecto
            CMsb.INIT_STR(pMsb, "ASPECTO", out pszAspecto, "Default");
            // A missing ASPECTO key is looked up under the name "Default".
            pSecuencia.Aspecto = Aspectos.GetTipoAspectoPorNombre(pszAspecto);

            if (!bError)
            {
                // Missing RADIOSOPLETE gives RADIO_SOPLETE_DEF (10).
                pMsbBuscado = pMsb.FindKey("RADIOSOPLETE");
                if (pMsbBuscado != null)
                    pSecuencia.iRadioSoplete = pMsbBuscado.GetInt();
                else
                    pSecuencia.iRadioSoplete = RADIO_SOPLETE_DEF;
            }

            if (!bError)
            {
                // Missing ANGGEN sets the general angle to 0 degrees.
                pMsbBuscado = pMsb.FindKey("ANGGEN");
                if (pMsbBuscado != null)
                    pMsbBuscado.GetAngulo(ref pSecuencia.AngGen);
                else
                    pSecuencia.AngGen.SetGrados(0.0f);
            }

            // bError is first assigned here, from these node-list lookups. From now on, a true
            // value makes each remaining "if (!bError)" read skip, and those fields keep whatever
            // TSecuencia holds by default.
            bError = pInfoAni.GetListaNodos(pMsb, "ENCIENDE", pSecuencia.auNodosEnciende, false) != 0;
            bError = pInfoAni.GetListaNodos(pMsb, "APAGA", pSecuencia.auNodosApaga, false) != 0;

            // Just having an ORG key turns on ANIM_SEC_FLAG_DESPLAZAR_ORD, besides storing the
            // offset vector.
            pMsbBuscado = pMsb.FindKey("ORG");
            if (pMsbBuscado != null)
            {
                bDesplazarOrd = true;
                pMsbBuscado.GetVector3(ref pSecuencia.vDesplazamiento_Ord);
            }

            fAux = 0.0f;
            if (!bError)
            {
                // -1 marks an absent key, so fPasoAnimAvance is only overwritten when the read
                // yields some other value; a configured value of exactly -1 is therefore treated
                // as absent too.
                pMsbBuscado = pMsb.FindKey("PASOAVANCEPORVALOR");
                if (pMsbBuscado != null)
                    fAux = pMsbBuscado.GetFloat();
                else
                    fAux = -1;
            }

            if (fAux != -1)
                pSecuencia.fPasoAnimAvance = fAux;

            if (!bError)
            {
                pMsbBuscado = pMsb.FindKey("PON_FINAL_TRAS_HERIDO");
                if (pMsbBuscado != null)
                    pSecuencia.bPonFinalTrasHerido = pMsbBuscado.GetBool();
                else
                    pSecuencia.bPonFinalTrasHerido = false;
            }

            // An empty GEOMETRIA leaves iGeometria untouched.
            CMsb.INIT_STR(pMsb, "GEOMETRIA", out pszGeom, "");
            if (pszGeom.Length > 0)
                pSecuencia.iGeometria = pInfoAni.GetGeometriaID(pszGeom);

            // Cambios de textura por tick
            pMsbBuscado = pMsb.FindKey("PORTICK");
            if (pMsbBuscado != null)
            {
                // Each indexed PORTICK table becomes one TTablaNodosPorTick: TICK gives its frame
                // (-1 if missing) and ENCIENDE/APAGA give node lists. The GetListaNodos results
                // here are not checked, so a bad table does not set bError.
                int nTablas = pMsbBuscado.GetNumIndexed();
                if (nTablas != 0)
                {
                    pSecuencia.iNumNodosPorTick = nTablas;
                    int i;
                    CMsb pTablaMsb;
                    pSecuencia.aNodosPorTick = Arrays.NewArray<TTablaNodosPorTick>(nTablas);
                    for (i = 0; i < nTablas; ++i)
                    {
                        pTablaMsb = pMsbBuscado.GetByIndex(i);
                        pSecuencia.aNodosPorTick[i].iFrame = pTablaMsb.FindKeyedInt("TICK", -1);
                        pInfoAni.GetListaNodos(pTablaMsb, "ENCIENDE", pSecuencia.aNodosPorTick[i].auNodosEnciende, false);
                        pInfoAni.GetListaNodos(pTablaMsb, "APAGA", pSecuencia.aNodosPorTick[i].auNodosApaga, false);
                    }
                }
            }

            // Multitextura
            pMsbBuscado = pMsb.FindKey("TEXTURAS");
            if (pMsbBuscado != null)
            {
                // Each TEXTURAS entry is a pair: index 0 is the texture to replace and index 1 its
                // replacement, both resolved to material ids. Both stored ids stay -1 unless both
                // names resolve; for example old resolving to 3 and new to -1 stores -1 and -1, so
                // a half-resolved pair is never kept.
                int nRelaciones = pMsbBuscado.GetNumIndexed();
                if (nRelaciones != 0)
                {
                    pSecuencia.iNumMultiTexturas = nRelaciones;
                    pSecuencia.paMultiTexturas = Arrays.NewArray<TMultiTexturas>(nRelaciones);
                    int i;
                    CMsb pRelacionMsb;
                    string pszNewTextureName, pszOldTextureName;
                    int idMatIntOld, idMatIntNew;
                    for (i = 0; i < nRelaciones; ++i)
                    {
                        pRelacionMsb = pMsbBuscado.GetByIndex(i);
                        pszOldTextureName = pRelacionMsb.GetByIndex(0).GetStr();
                        pszNewTextureName = pRelacionMsb.GetByIndex(1).GetStr();

                        pSecuencia.paMultiTexturas[i].iTexturaOld = -1;
                        pSecuencia.paMultiTexturas[i].iTexturaNew = -1;
                        idMatIntOld = pInfoAni.GetMaterialID(pszOldTextureName);
                        idMatIntNew = pInfoAni.GetMaterialID(pszNewTextureName);
                        if ((idMatIntOld != -1) && (idMatIntNew != -1))
                        {
                            pSecuencia.paMultiTexturas[i].iTexturaOld = idMatIntOld;
                            pSecuencia.paMultiTexturas[i].iTexturaNew = idMatIntNew;
                        }
                    }
                }
            }

            // Usar
            CMsb.INIT_STR(pMsb, "USAR", out pszUsar, "");
            // USAR, when non-empty, names the sequence whose animation data this one uses;
            // otherwise the node's own SEC name is used.
            if (pszUsar.Length > 0)
            {
                pSecuencia.uNumEnAbi = pInfoAni.GetNSeqByName(pszUsar);
            }
            else
            {
                pSecuencia.uNumEnAbi = pInfoAni.GetNSeqByName(pszSecOnlyReadIfIsValuable);
            }

            // iLongitudSec becomes the frame count of the resolved 3D sequence. It stays unset
            // when the index finds nothing, and the ANCLAJES check below compares against it.
            pSecuencia3d_uh = pInfoAni.GetDatosAnimacion3d().GetGestorSecuencias().GetSeqByIdx(pSecuencia.uNumEnAbi);
            if (pSecuencia3d_uh != null)
            {
                pSecuencia.iLongitudSec = (int)(pSecuencia3d_uh.GetFotogramas());
            }

            // Empieza
            CMsb.INIT_STR(pMsb, "EMPIEZA", out pszEmpieza, "");
            // EMPIEZA is either "FIN" in any case, meaning start at the frame count of the used
            // sequence, or a number. The number is parsed with the invariant culture, so "12.5"
            // gives 12.5 in any locale; a non-numeric value makes double.Parse throw.
            if (pszEmpieza.Length != 0)
            {
                if (Base.stricmp(pszEmpieza, "FIN") != 0)
                {
                    pSecuencia.fFrameEmpieza = (float)double.Parse(pszEmpieza, CultureInfo.InvariantCulture);
                }
                else
                {
                    // "FIN" takes effect only when USAR/SEC resolved to a defined index and
                    // pInfoAni returns that sequence; otherwise fFrameEmpieza keeps its default.
                    if (pSecuencia.uNumEnAbi != TICKS_NO_DEFINIDOS)
                    {
                        pSeqStr = pInfoAni.GetSeqByIdx(pSecuencia.uNumEnAbi);
                        if (pSeqStr != null)
                        {
                            pSecuencia.fFrameEmpieza = (pSeqStr.GetFotogramas());
                        }
                    }
                }
            }

            // Encadena
            pMsbBuscado = pMsb.FindKey("ENCADENACON");
            if (pMsbBuscado != null)
            {
                // ENCADENACON names the sequence to chain to, resolved to an index the same way as
                // USAR.
                pszEncCon = pMsbBuscado.GetStr();
                pSecuencia.uNumAbiSecEncadenada = pInfoAni.GetNSeqByName(pszEncCon);
            }

            // POSRELGEN
            pMsbBuscado = pMsb.FindKey("POSRELGEN");
            TVector3 vPosRelGen;
            vPosRelGen = default;
            // POSRELGEN is a polar triple (angle in degrees, distance, height) and is used only
            // when it has exactly three entries.
            if ((pMsbBuscado != null) && (pMsbBuscado.GetNumIndexed() == 3))
            {
                pSecuencia.vPosRelGen.Ang.SetGrados(pMsbBuscado.GetByIndex(0).GetFloat());
                pSecuencia.vPosRelGen.Dist = pMsbBuscado.GetByIndex(1).GetFloat();
                pSecuencia.vPosRelGen.Altura = pMsbBuscado.GetByIndex(2).GetFloat();
            }

            // POSRELGEN_XYZ is consulted only when POSRELGEN is absent entirely; a POSRELGEN with
            // the wrong count blocks it and leaves vPosRelGen unset. The Cartesian vector is
            // turned into the same polar form: angle atan2(y, x), distance from ModVectorXY,
            // height z. For example, x=0, y=2, z=1 gives an angle of pi/2 radians and a height of
            // 1.
            if ((pMsbBuscado == null) && (pMsb.FindKey("POSRELGEN_XYZ") != null))
            {
                pMsb.FindKeyedVector3("POSRELGEN_XYZ", ref vPosRelGen);
                pSecuencia.vPosRelGen.Ang.SetRadianes(math.atan2(vPosRelGen.y, vPosRelGen.x));
                pSecuencia.vPosRelGen.Dist = GlobalMembers.ModVectorXY(vPosRelGen);
                pSecuencia.vPosRelGen.Altura = vPosRelGen.z;
            }

            // Marcas de tiempo
            CMsb pTiemposMsb;
            pTiemposMsb = pMsb.FindKey("MARCAS_TIEMPO");
            // Named time marks: NOMBRE is required and POS gives the frame. A missing POS stores
            // frame 0 and sets bError, which then skips POS for each later mark and every other
            // guarded read below.
            if ((pTiemposMsb != null) && (pTiemposMsb.GetNumIndexed() > 0))
            {
                uint i;

                pSecuencia.uCantMarcasTiempo = (uint)(pTiemposMsb.GetNumIndexed());
                pSecuencia.paMarcasTiempo = Arrays.NewArray<TMarcaTiempo>(pSecuencia.uCantMarcasTiempo);
                CMsb pTiempoMsb;
                TMarcaTiempo pAttrTiempo;
                for (i = 0; i < pSecuencia.uCantMarcasTiempo; ++i)
                {
                    pTiempoMsb = pTiemposMsb.GetByIndex((int)i);
                    pAttrTiempo = pSecuencia.paMarcasTiempo[(int)i];
                    CMsb.INIT_STR_OBLIGATORIO_FMT(pTiempoMsb, "NOMBRE", out pAttrTiempo.szNombre, "", null);

                    if (!bError)
                    {
                        CMsb pPosMsb = pTiempoMsb.FindKey("POS");
                        if (pPosMsb != null)
                            pAttrTiempo.uFrame = (uint)(pPosMsb.GetInt());
                        else
                            pAttrTiempo.uFrame = 0;

                        bError = pPosMsb == null;
                    }
                }
            }

            // Sonido
            CMsb pSonidosMsb;
            pSonidosMsb = pMsb.FindKey("SONIDOS");
            // Time marks are filled in above, so they are already on pSecuencia when
            // GetFrameMarcaTiempoSec resolves each sound's MARCA name to a frame.
            if ((pSonidosMsb != null) && (pSonidosMsb.GetNumIndexed() > 0))
            {
                uint i;

                pSecuencia.uCantSonidos = (uint)(pSonidosMsb.GetNumIndexed());
                pSecuencia.paSonidos = Arrays.NewArray<TSonidoAnim>(pSecuencia.uCantSonidos);
                CMsb pSonidoMsb;
                TSonidoAnim pAttrSonido;
                string pszFli, pszMarca;
                for (i = 0; i < pSecuencia.uCantSonidos; ++i)
                {
                    pSonidoMsb = pSonidosMsb.GetByIndex((int)i);
                    pAttrSonido = pSecuencia.paSonidos[(int)i];
                    CMsb.INIT_STR_OBLIGATORIO_FMT(pSonidoMsb, "FLI", out pszFli, "", null);
                    CMsb.INIT_STR_OBLIGATORIO_FMT(pSonidoMsb, "MARCA", out pszMarca, "", null);

                    if (!bError)
                    {
                        // LOGICO is required: when it is absent, bLogico is false and bError is
                        // set.
                        CMsb pLogicoMsb = pSonidoMsb.FindKey("LOGICO");
                        if (pLogicoMsb != null)
                            pAttrSonido.bLogico = pLogicoMsb.GetBool();
                        else
                            pAttrSonido.bLogico = false;

                        bError = pLogicoMsb == null;
                    }

                    // The FLI string becomes a sound id, the frame comes from the named mark, VOL
                    // defaults to 0.75, and the sound is preloaded as soon as its entry is parsed.
                    pAttrSonido.uFli = Base.Str2Fli(pszFli);
                    pAttrSonido.uFrame = pInfoAni.GetFrameMarcaTiempoSec(pSecuencia, pszMarca, pszSecOnlyReadIfIsValuable);
                    pAttrSonido.fVol = pSonidoMsb.FindKeyedFloat("VOL", 0.75f);

                    PrimSonidos.PreloadSonido(pAttrSonido.uFli);
                }
            }

            // Pasos
            CMsb pPasosMsb, pPasoMsb;
            pPasosMsb = pMsb.FindKey("MARCAS_TIEMPO_PASOS");
            if ((pPasosMsb != null) && (pPasosMsb.GetNumIndexed() > 0))
            {
                bool bPasoSolo;
                // Running mode and volume are read once from the parent node and copied to every
                // step mark; they default to false and 1.0.
                bPasoSolo = pMsb.FindKeyedBool("MARCAS_TIEMPO_PASOS_MODO_CORRIENDO", false);
                float fVol;
                fVol = pMsb.FindKeyedFloat("VOLUMEN_MARCAS_TIEMPO_PASOS", 1.0f);

                uint i;

                pSecuencia.uCantMarcasTiempoPasos = (uint)(pPasosMsb.GetNumIndexed());
                pSecuencia.paMarcasTiempoPasos = Arrays.NewArray<TMarcaTiempoPasos>(pSecuencia.uCantMarcasTiempoPasos);
                TMarcaTiempoPasos pPasosAttr;
                for (i = 0; i < pSecuencia.uCantMarcasTiempoPasos; ++i)
                {
                    pPasoMsb = pPasosMsb.GetByIndex((int)(i));
                    pPasosAttr = pSecuencia.paMarcasTiempoPasos[(int)i];

                    if (!bError)
                    {
                        // As with time marks, a step without POS gets frame 0 and sets bError.
                        CMsb pPosMsb = pPasoMsb.FindKey("POS");
                        if (pPosMsb != null)
                            pPasosAttr.uFrame = (uint)(pPosMsb.GetInt());
                        else
                            pPasosAttr.uFrame = 0;

                        bError = pPosMsb == null;
                    }

                    pPasosAttr.fVolumen = fVol;
                    pPasosAttr.bCorriendo = bPasoSolo;
                }
            }

            //  Anclajes
            CMsb pAnclajesMsb, pAnclajesMsbArray, pAnclajeMsb;
            pAnclajesMsb = pMsb.FindKey("ANCLAJES");
            if (pAnclajesMsb != null)
            {
                pAnclajesMsbArray = pAnclajesMsb.FindKey("LISTAANCLAJES");
                // LISTAANCLAJES must exist and hold exactly one entry per frame of the sequence
                // (iLongitudSec). For example, a 24-frame sequence needs 24 entries; a mismatch,
                // or an earlier error, sets bError or keeps it set and skips the whole anchor
                // block.
                if ((pAnclajesMsbArray == null) || (pAnclajesMsbArray.GetNumIndexed() != pSecuencia.iLongitudSec))
                    bError = true;

                if (!bError)
                {
                    pSecuencia.pInfoAnclajes = new TInfoAnclajes();
                    TInfoAnclajes pInfoAnclajes;
                    pInfoAnclajes = pSecuencia.pInfoAnclajes;
                    pInfoAnclajes.uCantKeysAnclajes = (uint)(pAnclajesMsbArray.GetNumIndexed());
                    pInfoAnclajes.paKeysAnclajes = Arrays.NewArray<TKeyAnclaje>(pInfoAnclajes.uCantKeysAnclajes);
                    uint i;
                    for (i = 0; i < pInfoAnclajes.uCantKeysAnclajes; ++i)
                    {
                        pAnclajeMsb = pAnclajesMsbArray.GetByIndex((int)i);
                        // Each key must be a three-element array: offset, sequence offset and
                        // foot-change flag. A malformed key sets bError and is skipped, but the
                        // loop goes on, so later keys are still read.
                        if ((pAnclajeMsb == null) || (pAnclajeMsb.GetNumIndexed() != 3))
                        {
                            bError = true;
                            continue;
                        }

                        TKeyAnclaje pAttrAnclaje = pInfoAnclajes.paKeysAnclajes[(int)i];
                        pAttrAnclaje.fOffset = pAnclajeMsb.GetByIndex(0).GetFloat();
                        pAttrAnclaje.fOffsetSec = pAnclajeMsb.GetByIndex(1).GetFloat();
                        pAttrAnclaje.bCambioPie = pAnclajeMsb.GetByIndex(2).GetBool();
                    }
                }
            }

            // The initial anchor distance computation runs only when nothing has set bError so
            // far, and that includes errors from earlier sections unrelated to anchors.
            if (!bError && pSecuencia.TieneAnclajes())
                pInfoAni.Anclaje_CalculoInicialDistChange(iNumSec);

            bool bCorrer = false;
            // The sequence whose SEC name is CORRER, in any case, ignores TICKSATODAS and
            // TICKSDETODAS; both are forced to TICKS_NO_DEFINIDOS.
            if (Base.stricmp(pszSecOnlyReadIfIsValuable, "CORRER") == 0)
                bCorrer = true;

            TTransiciones pTransiciones;
            CMsb pTransicionesMsb;
            pTransicionesMsb = pMsb.FindKey("TRANSICIONES");
            if (pTransicionesMsb != null)
            {
                pSecuencia.pInfoTransiciones = new TTransiciones();
                pTransiciones = pSecuencia.pInfoTransiciones;
                if (bCorrer)
                {
                    pTransiciones.uTicksATodas = TICKS_NO_DEFINIDOS;
                    pTransiciones.uTicksDeTodas = TICKS_NO_DEFINIDOS;
                }
                else
                {
                    if (!bError)
                    {
                        // Missing global transition ticks default to TICKS_NO_DEFINIDOS and do not
                        // set bError.
                        CMsb ticksATodasMsb = pTransicionesMsb.FindKey("TICKSATODAS");
                        if (ticksATodasMsb != null)
                            pTransiciones.uTicksATodas = (uint)(ticksATodasMsb.GetInt());
                        else
                            pTransiciones.uTicksATodas = TICKS_NO_DEFINIDOS;
                    }

                    if (!bError)
                    {
                        CMsb ticksDeTodasMsb = pTransicionesMsb.FindKey("TICKSDETODAS");
                        if (ticksDeTodasMsb != null)
                            pTransiciones.uTicksDeTodas = (uint)(ticksDeTodasMsb.GetInt());
                        else
                            pTransiciones.uTicksDeTodas = TICKS_NO_DEFINIDOS;
                    }
                }

                if (!bError)
                {
                    CMsb deNingunoMsb = pTransicionesMsb.FindKey("DENINGUNO");
                    if (deNingunoMsb != null)
                        pTransiciones.bDeNinguno = deNingunoMsb.GetBool();
                    else
                        pTransiciones.bDeNinguno = false;
                }

                pMsbArray = pTransicionesMsb.FindKey("APARTICULARES");
                // Each APARTICULARES entry names a destination sequence (SEC, required), a
                // transition length (TICKS, required) and an optional SINCRONIZADA flag. The
                // destination is resolved for every entry, passing the inverted
                // bNoVisualizarErroresEnConsola on. An unresolved destination or undefined ticks
                // sets bError.
                if ((pMsbArray != null) && (pMsbArray.GetNumIndexed() > 0))
                {
                    pTransiciones.uCantTransicionesDef = (uint)(pMsbArray.GetNumIndexed());
                    pTransiciones.paTransiciones = Arrays.NewArray<TAnimTransicion>(pTransiciones.uCantTransicionesDef);
                    uint i;
                    CMsb pTransicionMsb;
                    TAnimTransicion pAttrTransicion;
                    string pszSecDestino;
                    for (i = 0; i < pTransiciones.uCantTransicionesDef; ++i)
                    {
                        pTransicionMsb = pMsbArray.GetByIndex((int)i);
                        pAttrTransicion = pTransiciones.paTransiciones[(int)i];
                        CMsb.INIT_STR_OBLIGATORIO_FMT(pTransicionMsb, "SEC", out pszSecDestino, "", null);

                        if (!bError)
                        {
                            CMsb pTicksMsb = pTransicionMsb.FindKey("TICKS");
                            if (pTicksMsb != null)
                                pAttrTransicion.uTicks = (uint)(pTicksMsb.GetInt());
                            else
                                pAttrTransicion.uTicks = TICKS_NO_DEFINIDOS;

                            bError = pTicksMsb == null;
                        }

                        if (!bError)
                        {
                            CMsb pSincroMsb = pTransicionMsb.FindKey("SINCRONIZADA");
                            if (pSincroMsb != null)
                                pAttrTransicion.bSincronizada = pSincroMsb.GetBool();
                            else
                                pAttrTransicion.bSincronizada = false;
                        }
                        pAttrTransicion.nSecuencia = CInfoAnim.ENUMSEC_FindByName(pszSecDestino, !bNoVisualizarErroresEnConsola);

                        if ((pAttrTransicion.nSecuencia == TICKS_NO_DEFINIDOS) || (pAttrTransicion.uTicks == TICKS_NO_DEFINIDOS))
                            bError = true;
                    }
                }
            }

            CMsb pFrameMsb;
            pFrameMsb = pMsb.FindKey("FRAMES_REPRESENTATIVOS");
            if (pFrameMsb != null)
            {
                // Both representative frames default to 0 when their keys are missing but the
                // FRAMES_REPRESENTATIVOS node exists.
                pSecuencia.FramesRepresentativos.uFrameInicial = (uint)pFrameMsb.FindKeyedInt("FRAME_INICIAL", 0);
                pSecuencia.FramesRepresentativos.uFrameFinal = (uint)pFrameMsb.FindKeyedInt("FRAME_FINAL", 0);
            }

            // Flags
            if (bAvanceManual)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_AVANCE_MANUAL);
            // This check and the ones after it each set a different bit, so their order does not
            // matter; a false option leaves its bit as Flags already had it.
            if (bFijarPosRef)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_FIJAR_POS_REF);
            if (bFijarPosOrd)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_FIJAR_POS_ORD);
            if (bActualizaPosOrdWithPosRelGen)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_ACTUALIZAPOSORDWITHPOSRELGEN);
            if (bDesplazarOrd)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_DESPLAZAR_ORD);
            if (bBazooka)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_BAZOOKA);
            if (bLanzaLLamas)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_LANZALLAMAS);
            if (bSoplete)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_SOPLETE);
            if (bAvanzarConAnimacionEnGancho)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_AVANZAR_CON_ANIMACION_EN_GANCHO);
            if (bBubbles)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_BUBBLES);
            if (bBubblesSuperficie)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_BUBBLES_SUPERFICIE);
            if (bSombraSeparada)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_SOMBRA_SEPARADA);
            if (bFijarAnguloVisualDinamico)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_FIJAR_ANG_VISUAL_DINAMICO);
            if (bPonerYOlvidar)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_PONER_Y_OLVIDAR);
            if (bCiclica)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_CICLICA);
            if (bApagarSombra)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_APAGAR_SOMBRA);
            if (bChapoteo)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_CHAPOTEO);
            if (bChapoteoRemar)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_CHAPOTEO_REMAR);
            if (bChapoteoOrilla)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_CHAPOTEO_ORILLA);
            if (bAliasTotal)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_ALIASTOTAL);
            if (bOrdenacionPreferente)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_ORDENACION_PREFERENTE);
            if (bHumoTabaco)
                pSecuencia.Flags.Set(ANIM_SEC_FLAG_HUMOTABACO);
            // Receives -1, 0 or 1, as resolved from the BLOOD keys above.
            pSecuencia.iBloodType = nBloodType;
        }

        return pSecuencia;
    }

    /*****************************************************************************
    * CGestorSecuenciasAni::GetNumSecuenciaDeMsb
    */
    int GetNumSecuenciaDeMsb(CMsb pMsb, string pszNomAni, bool bNoVisualizarErroresEnConsola)
    {
        // Resolves the required SEC name to a sequence enum value, passing the inverted
        // console-error flag to ENUMSEC_FindByName. The result is cast to int here, and
        // CargaSecuencia casts it back to uint before comparing with TICKS_NO_DEFINIDOS.
        string pszNomSec;

        CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "SEC", out pszNomSec, "", null);

        return (int)CInfoAnim.ENUMSEC_FindByName(pszNomSec, !bNoVisualizarErroresEnConsola);
    }

    /*****************************************************************************
    * CGestorSecuenciasAni::GetListaInfoSecDeMacro
    */
    CLinkedListPtr<TInfoSec> GetListaInfoSecDeMacro(string pszMacro)
    {
        // Linear, case-insensitive search of the macro list. It stops at the first match and
        // returns that macro's id/sequence list, or null. It moves the shared m_TMacroAni_Iter and
        // releases it with End, so it must not run while another walk over that iterator, such as
        // End's teardown loop, is in progress.
        CLinkedListPtr<TInfoSec> pListaInfoSec = null;

        m_TMacroAni_Iter.Set(m_ListaMacroAni, true);
        while (!m_TMacroAni_Iter.IsAtEnd && (pListaInfoSec == null))
        {
            TMacroAni pMacroAni = (TMacroAni)m_TMacroAni_Iter;
            if (Base.stricmp(pszMacro, pMacroAni.pszNombreMacro) == 0)
            {
                pListaInfoSec = pMacroAni.ListaInfoSec;
            }
            m_TMacroAni_Iter++;
        }
        m_TMacroAni_Iter.End();

        return pListaInfoSec;
    }

    ///////////////////////////////////////////////////////////////////////////
    // CGestorSecuenciasAni::GetSecuenciaDeListaInfoSec
    ///////////////////////////////////////////////////////////////////////////
    TSecuencia GetSecuenciaDeListaInfoSec(uint iNumSec, CLinkedListPtr<TInfoSec> pListaInfoSec)
    {
        // Linear search of one macro's list for the first entry with the given id; it returns null
        // on a miss, which CargaSecuencia answers by building the sequence. It uses the shared
        // m_TInfoSec_Iter in the same way.
        TSecuencia pSecuencia = null;

        m_TInfoSec_Iter.Set(pListaInfoSec, true);
        while (!m_TInfoSec_Iter.IsAtEnd && (pSecuencia == null))
        {
            TInfoSec pInfoSec = (TInfoSec)m_TInfoSec_Iter;
            if (pInfoSec.iIdSec == iNumSec)
                pSecuencia = pInfoSec.pSecuencia;
            m_TInfoSec_Iter++;
        }
        m_TInfoSec_Iter.End();

        return pSecuencia;
    }

    ///////////////////////////////////////////////////////////////////////////
    // CGestorSecuenciasAni::GetNumerosEnAbiDeMsb
    ///////////////////////////////////////////////////////////////////////////
    void GetNumerosEnAbiDeMsb(ref uint uNumEnAbi, ref uint uNumAbiSecEncadenada, CMsb pMsb, CInfoAnim pInfoAni)
    {
        // Resolves the same two indexes that CreaSecuenciaDeMsb computes, but without building a
        // sequence. uNumEnAbi comes from USAR when it is non-empty, else from the required SEC
        // name; uNumAbiSecEncadenada comes from ENCADENACON. When ENCADENACON is absent, the
        // second ref argument keeps the value the caller passed.
        string pszUsar, pszSec;

        CMsb.INIT_STR(pMsb, "USAR", out pszUsar, "");
        if (pszUsar.Length > 0)
        {
            uNumEnAbi = pInfoAni.GetNSeqByName(pszUsar);
        }
        else
        {
            CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "SEC", out pszSec, "", null);
            uNumEnAbi = pInfoAni.GetNSeqByName(pszSec);
        }

        CMsb pEncadenaConMsb = pMsb.FindKey("ENCADENACON");
        if (pEncadenaConMsb != null)
        {
            string pszEncCon = pEncadenaConMsb.GetStr();
            uNumAbiSecEncadenada = pInfoAni.GetNSeqByName(pszEncCon);
        }
    }
}
