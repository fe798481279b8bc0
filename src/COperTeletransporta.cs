/// <summary>
/// Teleports a bicho, found by the token from the BICHO parameter, to a configured position,
/// optionally in another scenario and at a set angle, and then sets whether it is drawn. Init
/// checks the parameters and copies them into fields, Exec applies those fields on each run, and
/// Serialise saves or restores the same fields in a fixed order. The bicho reference itself is not
/// saved; Exec looks it up again from the token every time it runs.
/// </summary>
public class COperTeletransporta : COperacion {
    public override int Init(CMsb Par)
    {
        int iRes = base.Init(Par);

        // Fields are reset even when the base Init failed, so a failed Init leaves defaults rather
        // than values from an earlier configuration.
        BorraVars();
        if (iRes == 0)
        {
            m_szTokenBicho = Par.FindKeyedStr("BICHO", "");
            // An empty or absent BICHO token fails Init with 1, because Exec would have nothing to
            // look up.
            if (m_szTokenBicho.Length == 0) iRes = 1;
        }
        if (iRes == 0)
        {
            // POS is required and must hold 3 or 4 entries: x, y, z and an optional scenario name;
            // any other count fails Init.
            CMsb pKeyedPos = Par.FindKey("POS");
            if (pKeyedPos == null)
            {
                iRes = 1;
            }
            else if (pKeyedPos.GetNumIndexed() != 3 && pKeyedPos.GetNumIndexed() != 4)
            {
                iRes = 1;
            }
            else
            {
                m_v3Pos.x = pKeyedPos.GetByIndex(0).GetFloat();
                m_v3Pos.y = pKeyedPos.GetByIndex(1).GetFloat();
                m_v3Pos.z = pKeyedPos.GetByIndex(2).GetFloat();
                if (pKeyedPos.GetNumIndexed() == 4)
                {
                    m_szEscenario = pKeyedPos.GetByIndex(3).GetStr();
                    m_bEscenarioValido = true;
                }
            }
        }
        if (iRes == 0)
        {
            CMsb pKeyedAngulo = Par.FindKey("ANGULO");
            // ANGULO is optional; when it is absent, Exec keeps the bicho's current angle.
            if (pKeyedAngulo != null)
            {
                float fAngulo = pKeyedAngulo.GetFloat();
                m_Angulo.SetGrados(fAngulo);
                m_bAnguloValido = true;
            }
        }
        if (iRes == 0)
        {
            m_bHacerInvisible = Par.FindKeyedBool("HACER_INVISIBLE", false);
        }

        return iRes;
    }

    public override void Exec()
    {
        m_pBicho = Globals.g_pMundo.GetBichoPorToken(m_szTokenBicho, true);
        if (m_pBicho != null)
        {
            TAngulo Angulo = new TAngulo();
            if (m_bAnguloValido)
            {
                Angulo.Set(m_Angulo);
            }
            else
            {
                Angulo.Set(m_pBicho.GetAngulo());
            }
                       
            int iIndiceEscenario;
            if (m_bEscenarioValido)
            {
                iIndiceEscenario = (int)Globals.g_pMundo.GetDescEscenarioByName(m_szEscenario).GetIndiceEscenario();
            }
            else
            {
                iIndiceEscenario = m_pBicho.m_nEscenario;
            }

            // The sector is searched in the map of the destination scenario, so a move into
            // another scenario gets a sector of that map.
            TSector pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iIndiceEscenario).FindSector3D(m_v3Pos);

            m_pBicho.Teleport(m_v3Pos, Angulo, (uint)iIndiceEscenario, pSector, true);
            // Drawing is set on every run: with HACER_INVISIBLE false, a bicho hidden earlier
            // becomes drawable again.
            m_pBicho.SetPintable(!m_bHacerInvisible);
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        
        // Own fields are read or written only when the base state is OK, in an order that must
        // stay the same for saving and loading.
        if (IsOk())
        {
            m_szTokenBicho = _pRW.savStandardSerialise(m_szTokenBicho);
            m_szEscenario = _pRW.savStandardSerialise(m_szEscenario);
            m_v3Pos = _pRW.savType(m_v3Pos);
            m_bEscenarioValido = _pRW.savType(m_bEscenarioValido);
            m_Angulo = _pRW.savType(m_Angulo);
            m_bAnguloValido = _pRW.savType(m_bAnguloValido);
            m_bHacerInvisible = _pRW.savType(m_bHacerInvisible);
        }

        return 0;
    }

    private void BorraVars()
    {
        m_pBicho = null;
        m_szTokenBicho = "";
        m_v3Pos = TVector3.Zero;
        m_szEscenario = "";
        m_bEscenarioValido = false;
        m_Angulo.SetGrados(0.0f);
        m_bAnguloValido = false;
        m_bHacerInvisible = false;
    }

    private void LiberaVars()
    {
    }

    //MIEMBROS
    private CBicho m_pBicho;
    private string m_szTokenBicho;
    private string m_szEscenario;
    private TVector3 m_v3Pos;
    private bool m_bEscenarioValido;
    private TAngulo m_Angulo;
    private bool m_bAnguloValido;
    private bool m_bHacerInvisible;
}
