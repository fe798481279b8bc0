/*
 * Configures a game object as a pickable Colditz document. Init reads the document kind and an
 * event value from a CMsb config into a TInfoDocsColditz. Attach hands that object to the attached
 * CBicho as its type data and starts an animation sequence named after the kind. Serialise saves
 * or loads the object after the base state and, when loading, registers it with the CBicho again.
 */
using UnityEngine;
using System;

public class TInfoDocsColditz
{
    public int iDocs;
    public uint uEventoALanzar;
    /// <summary>
    /// One method serves both directions, since each savType call returns the value read or
    /// written, so the field order here fixes the saved layout.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        iDocs = _pRW.savType(iDocs);
        uEventoALanzar = _pRW.savType(uEventoALanzar);
        return (0);
    }
}

public class CComporDocsColditz : CCompor
{
    private TInfoDocsColditz m_InfoDocs = new TInfoDocsColditz();
    public CComporDocsColditz() : base() 
    {
    }
    public override int Init(CMsb pMsb)
    {
        // Resetting first means a repeated Init starts from cleared flags instead of ORing onto
        // old ones.
        End();
        BorraVars();

        int iRdo = base.Init(pMsb);
        if (iRdo == 0)
        {
            string strTmp = pMsb.FindKeyedStr("TIPODOC", "");
            if (strTmp.Length != 0)
            {
                // The else-if chain sets at most one flag, and an unknown or empty TIPODOC leaves
                // iDocs at zero.
                if (Base.strcmp(strTmp, "CODEBOOK") == 0)
                    m_InfoDocs.iDocs |= (int)TInfoDocsColditzFlags.FL_CODE_BOOK;
                else if (Base.strcmp(strTmp, "DOCREF") == 0)
                    m_InfoDocs.iDocs |= (int)TInfoDocsColditzFlags.FL_DOC_REF;
                else if (Base.strcmp(strTmp, "DOCMAP") == 0)
                    m_InfoDocs.iDocs |= (int)TInfoDocsColditzFlags.FL_DOC_MAP;
            }

            CMsb pMsbEventoALanzar = pMsb.FindKey("EVENTO_A_LANZAR");
            if (pMsbEventoALanzar != null)
            {
                string strValue = pMsbEventoALanzar.GetStr();
                m_InfoDocs.uEventoALanzar = Base.Str2Fli(strValue);
            }
        }
        return (iRdo);
    }
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
    }
    public override int Attach(CBicho pBicho)
    {
        int iRdo = base.Attach(pBicho);
        if (iRdo == 0)
        {
            // Placeholder that GetTipoString replaces only when iDocs equals exactly one flag,
            // e.g. FL_DOC_MAP gives the sequence "DOCMAP".
            char[] rgcTmp = new char[100];
            string strTmp = new string(rgcTmp);

            GetTipoString(ref strTmp);
            m_pBicho.SetTipoBicho(TipoBicho.TPB_DOCS_COLDITZ, m_InfoDocs);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
            m_pBicho.GetAnimador2d().SetSecuencia(strTmp, 0.0f);
        }
        return (iRdo);
    }
    public override void Detach()
    {
        base.Detach();
    }
    public void BorraVars()
    {
        m_InfoDocs.iDocs = 0;
        m_InfoDocs.uEventoALanzar = 0;
    }
    public void LiberaVars()
    {
    }
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Clear before loading so values from the current state cannot survive into the loaded
            // one.
            BorraVars();
        }

        base.Serialise(_pRW);

        // Document data is saved or loaded only when the base reports the component as valid.
        if (IsOk())
        {
            m_InfoDocs.Serialise(_pRW);

            // restore special properties
            if (_pRW.IsReading())
            {
                // Passes the freshly loaded values to the CBicho, as Attach does.
                m_pBicho.SetTipoBicho(TipoBicho.TPB_DOCS_COLDITZ, m_InfoDocs);
            }
        }
        return (0);
    }
    private void GetTipoString(ref string Rdo)
    {
        // The cast compares the whole value, so a combination of flags would match no case.
        switch ((TInfoDocsColditzFlags)m_InfoDocs.iDocs)
        {
        case TInfoDocsColditzFlags.FL_CODE_BOOK:
            Rdo = "CODEBOOK";
            break;
        case TInfoDocsColditzFlags.FL_DOC_REF:
            Rdo = "DOCREF";
            break;
        case TInfoDocsColditzFlags.FL_DOC_MAP:
            Rdo = "DOCMAP";
            break;
        }
    }
}
