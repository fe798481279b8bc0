/*
 * Holds one wall segment read from a CMsb block: a name, an optional scenario, two base corners
 * and a height. Init validates these and returns 0 on success or 1 on failure. The getters expose
 * the stored values, and Serialise saves or restores them.
 */
using UnityEngine;

public class CParedGolpeable : ISavRWSerialise
{
    private bool m_bOk = false;
    private string m_pszName;
    private uint m_uEscenario;
    private TVector3 m_vec3BaseIz;
    private TVector3 m_vec3BaseDer;
    private float m_fAltura;

    public CParedGolpeable()
    {
        m_bOk = false;
    }

    // METODOS
    public int Init(CMsb pMsb)
    {
        int iEscenario = 0;

        End();
        BorraVars();

        if (pMsb != null)
        {
            // Atributo obligatorio!
            m_pszName = pMsb.FindKeyedStr("NOMBRE", "");
            // NOMBRE is required. An empty or missing name leaves the wall invalid.
            m_bOk = m_pszName.Length > 0;

            string szEscenario = "";
            szEscenario = pMsb.FindKeyedStr("ESCENARIO", szEscenario);

            // ESCENARIO is optional. If given, it must resolve to an id of 0 or more, or Init
            // fails. If absent, m_uEscenario stays 0 from BorraVars.
            if (m_bOk && szEscenario.Length > 0)
            {
                m_bOk = false;
                iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEscenario);

                if (iEscenario >= 0)
                {
                    m_uEscenario = (uint)iEscenario;
                    m_bOk = true;
                }
            }
            // Missing corners default to the zero vector. The corners are read even when
            // validation has already failed.
            pMsb.FindKeyedVector3("BASEIZ", ref m_vec3BaseIz, TVector3.Zero);
            pMsb.FindKeyedVector3("BASEDER", ref m_vec3BaseDer, TVector3.Zero);
            m_fAltura = pMsb.FindKeyedFloat("ALTURA", 0f);
            // The height must be strictly positive, so a missing ALTURA (default 0) fails Init.
            m_bOk = m_bOk && m_fAltura > 0;
        }

        // With a null pMsb, m_bOk is still false after End, so Init returns 1.
        if (!m_bOk)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    public bool IsOk()
    {
        return m_bOk;
    }
    public string GetName()
    {
        return m_pszName;
    }
    public uint GetEscenario()
    {
        return m_uEscenario;
    }
    public void GetBase(ref TVector3 pIz, ref TVector3 pDer)
    {
        pIz = m_vec3BaseIz;
        pDer = m_vec3BaseDer;
    }
    public void GetBase(ref TVector2 pIz, ref TVector2 pDer)
    {
        // This 2D overload drops z from both corners.
        pIz = new TVector2(m_vec3BaseIz.x, m_vec3BaseIz.y);
        pDer = new TVector2(m_vec3BaseDer.x, m_vec3BaseDer.y);
    }
    public float GetAltura()
    {
        return m_fAltura;
    }

    public int MiSav(ISavRW _pRW)
    {
        return 0;
    }

    public int Serialise(ISavRW _pRW)
    {
        // Reading clears the fields first. An invalid wall saves only its m_bOk flag, and the
        // remaining fields are read only when that flag is true.
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_pszName = _pRW.savStandardSerialise(m_pszName);
            m_uEscenario = _pRW.savType(m_uEscenario);
            m_vec3BaseIz = _pRW.savType(m_vec3BaseIz);
            m_vec3BaseDer = _pRW.savType(m_vec3BaseDer);
            m_fAltura = _pRW.savType(m_fAltura);
            MiSav(_pRW);
        }
        return 0;
    }

    private void BorraVars()
    {
        m_pszName = "";
        m_uEscenario = 0;
        m_vec3BaseIz = TVector3.Zero;
        m_vec3BaseDer = TVector3.Zero;
        m_fAltura = 0.0f;
    }
    private void LiberaVars()
    {
        m_pszName = "";
    }

}
