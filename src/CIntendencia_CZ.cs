/*
 * Tracks three collectible documents. When a picked-up creature of document type matches one of
 * three configured tokens, the matching event is launched through the world's intendencia, but
 * only the first time that document is picked up. BorraVars fills a table of token, event code and
 * picked-up flag. Init and a reading Serialise both run BorraVars, and Serialise then fills the
 * table from the save, so the once-only flags survive a reload.
 */
using UnityEngine;
public class CIntendencia_CZ
: CIntendenciaLocal
{

    // ==============================
    // function --- PUBLIC
    // ==============================

    public override int Init(CMsb pMsb)
    {
        int iRes = Base.RET_OK;

        // End runs first so that a repeated Init releases what an earlier one set up before the
        // table is reset.
        End();

        BorraVars();

        if (iRes == Base.RET_OK)
        {
            Init();
        }

        return iRes;
    }

    // --------------------------------------

    public override void End()
    {
        if (IsOk() == true)
        {
            LiberaVars();
        }
    }

    // --------------------------------------

    public override uint GetId()
    {
        return 2;
    }

    // --------------------------------------

    public override void NotificaBichoCogido(CBicho pBichoContenido, CBicho pBichoContenedor)
    {
        // Only document-type creatures are checked; a null creature or one of any other type is
        // ignored.
        if (pBichoContenido != null && pBichoContenido.GetTipoBicho() == TipoBicho.TPB_DOCS_COLDITZ)
        {
            int iIndice = EsUnoDeLosDocumentos(pBichoContenido);

            if (iIndice >= 0)
            {
                // The flag makes each document's event fire once; picking up the same document
                // again launches nothing.
                if (m_aInfoDocumentos[iIndice].bCogidoAlgunaVez == false)
                {
                    m_aInfoDocumentos[iIndice].bCogidoAlgunaVez = true;
                    Globals.g_pMundo.GetIntendencia().LanzarEvento(m_aInfoDocumentos[iIndice].uEvento);
                }
            }
        }
    }

    // --------------------------------------

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading() == true)
        {
            // On load the table is reset to its configured tokens and events before the saved copy
            // is read.
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk() == true)
        {
            // The array follows the base class data, so this order must be the same when writing
            // and when reading.
            m_aInfoDocumentos = _pRW.savSerialiseArray<TInfoDocumento>(m_aInfoDocumentos);
        }

        return Base.RET_OK;
    }




    // ==============================
    // function --- PRIVATE
    // ==============================

    private void BorraVars()
    {
        // Slot order defines the index EsUnoDeLosDocumentos returns: 0 for the codebook token, 1
        // for the map token, 2 for the reference token.
        m_aInfoDocumentos[0].szToken = TOKEN_DOCUMENTO_CODEBOOK;
        m_aInfoDocumentos[0].uEvento = Base.STR2FLI('D', 'O', 'C', 'C');
        m_aInfoDocumentos[0].bCogidoAlgunaVez = false;

        m_aInfoDocumentos[1].szToken = TOKEN_DOCUMENTO_MAP;
        m_aInfoDocumentos[1].uEvento = Base.STR2FLI('D', 'O', 'C', 'M');
        m_aInfoDocumentos[1].bCogidoAlgunaVez = false;

        m_aInfoDocumentos[2].szToken = TOKEN_DOCUMENTO_REF;
        m_aInfoDocumentos[2].uEvento = Base.STR2FLI('D', 'O', 'C', 'R');
        m_aInfoDocumentos[2].bCogidoAlgunaVez = false;
    }

    // --------------------------------------

    private void LiberaVars()
    {
    }

    // --------------------------------------

    private int EsUnoDeLosDocumentos(CBicho pBicho)
    {
        int iTipoDocumento = 0; // Inicializo por ahorrar un warning, este valor da igual porque el bool est� a false

        //Jugador_Return_0_si_es_el_codebook;
        //Jugador_Return_1_si_es_el_mapa;
        //Jugador_Return_2_si_es_la_foto_de_Reference;
        //Jugador_Return_-1_si_no_es_ninguna;

        int iNumDocu;
        bool bEncontrado;
        string szTokenBicho = pBicho.GetToken();
        
        // The loop stops at the first token that matches, compared without regard to case. A
        // creature token "doc_map" ends the loop after index 1, which is returned. A token
        // matching none leaves bEncontrado false, and the result becomes -1.
        for (iNumDocu = 0, bEncontrado = false; iNumDocu < NUM_DOCUMENTOS && bEncontrado == false; iNumDocu ++)
        {
            if (Base.EqualStringNoCase(szTokenBicho, m_aInfoDocumentos[iNumDocu].szToken) == true)
            {
                bEncontrado = true;
                iTipoDocumento = iNumDocu;
            }
        } //del for

        if (bEncontrado == false)
        {
            iTipoDocumento = -1;
        }

        return iTipoDocumento;
    }




    // ==============================
    // CLASS --- CIntendencia_CZ::TInfoDocumento
    // ==============================
    private class TInfoDocumento
    :
    ISavRWSerialise
    {
        public string szToken = "";
        /// <summary>
        /// Set on first pickup and saved with the entry, so it persists across loads.
        /// </summary>
        public bool   bCogidoAlgunaVez;
        public uint   uEvento;

        // ------------------------

        public int Serialise(ISavRW _pRW)
        {
            szToken           = _pRW.savStandardSerialise(szToken);
            bCogidoAlgunaVez  = _pRW.savType(bCogidoAlgunaVez);
            uEvento           = _pRW.savType(uEvento);

            return Base.RET_OK;
        }

    } //de la clase CIntendencia_CZ::TInfoDocumento



    // ==============================
    // ATRIBUTOS --- PRIVATE
    // ==============================

    private const int NUM_DOCUMENTOS = 3;

    /// <summary>
    /// Holds NUM_DOCUMENTOS entries, and BorraVars writes indexes 0 to 2 directly, so the count and
    /// those writes must change together.
    /// </summary>
    private TInfoDocumento[] m_aInfoDocumentos = Arrays.NewArray<TInfoDocumento>(NUM_DOCUMENTOS);

    // -----------

    private const string TOKEN_DOCUMENTO_CODEBOOK = "DOC_CODEBOOK";
    private const string TOKEN_DOCUMENTO_MAP      = "DOC_MAP";
    private const string TOKEN_DOCUMENTO_REF      = "DOC_REF";

} //de la clase CIntendencia_CZ
