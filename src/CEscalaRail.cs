/*
 * Describes one step of a rail-following script, parsed from a CMsb node whose element 0 names a
 * verb and whose element 1 holds that verb's parameters. Init clears the fields with BorraVars,
 * maps the verb text with GetVerboByStr and passes the parameter node to one Init_ helper. Each
 * helper either fills the fields for its verb or falls back to V_NULO. Serialise saves the plain
 * fields, then miSav saves the destination edge as an id, which is looked up again on load in the
 * rail system of the stored scenario.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CEscalaRail : ISavRWSerialise
{
    /// <summary>
    /// GetVerboByStr can return every value here except V_CANT_VERBOS.
    /// </summary>
    public enum TVerbo
    {
        V_NULO,
        V_SIGUE_ARISTA,
        V_ESPERA,
        V_ENCARA_TORRETA,
        V_DISPARA,
        V_LANZA_EVENTO,
        V_ESPERA_EVENTO,
        V_CANT_VERBOS
    }

    /// <summary>
    /// TET_ANG_LOCAL and TET_ANG_MUNDO read m_AngTorretaDest, and TET_POS_MUNDO reads
    /// m_VecTorretaDest; TET_NULO is the cleared state that BorraVars sets.
    /// </summary>
    public enum TTipoEncTorreta
    {
        TET_NULO,
        TET_ANG_LOCAL,
        TET_ANG_MUNDO,
        TET_POS_MUNDO
    }

    public CEscalaRail.TVerbo m_Verbo;

    public TRailArista m_pAristaDest;

    public float m_fLambda;

    public CTipoVel.TTipo m_TipoVel;

    /// <summary>
    /// True only when a SIGUE_ARISTA step carried a nested ENCARA_TORRETA block, so the turret
    /// fields go with the edge move instead of forming a step of their own.
    /// </summary>
    public bool m_bEncararTorreta;

    public TAngulo m_AngTorretaDest;

    /// <summary>
    /// Holds the aim point for TET_POS_MUNDO and also the target of a DISPARA step.
    /// </summary>
    public TVector3 m_VecTorretaDest;

    public int m_iTiempoEspera;

    public CEscalaRail.TTipoEncTorreta m_TipoEncTorreta;

    /// <summary>
    /// Event code for LANZA_EVENTO and ESPERA_EVENTO, read from FLI_EVENTO through Base.Str2Fli;
    /// BorraVars does not clear it.
    /// </summary>
    public uint m_uFliEvento;

    private bool m_bOk;

    /// <summary>
    /// Scenario whose rail system owns m_pAristaDest. miSav needs it on load to resolve the saved
    /// edge id, and BorraVars does not clear it.
    /// </summary>
    private int m_iEscenario;

    public CEscalaRail()
    {
        this.m_bOk = false;
    }

    /// <summary>
    /// Ends with m_bOk true in every case; a null node and an unknown verb both leave the step as
    /// V_NULO.
    /// </summary>
    public void Init(CMsb pMsb, int iEscenario, CTipoVel.TTipo VelDefecto)
    {
        this.BorraVars();
        if (pMsb != null)
        {
            CMsb CMsb0 = pMsb.GetByIndex(0);
            CMsb CMsb1 = pMsb.GetByIndex(1);
            // Element 1 may be null. Each helper checks for that, and all of them except the two
            // event verbs turn a missing parameter node into V_NULO.
            TVerbo Action = CEscalaRail.GetVerboByStr(CMsb0.GetStr());
            switch (Action)
            {
                case CEscalaRail.TVerbo.V_NULO:
                    this.Init_Nulo();
                    break;
                case CEscalaRail.TVerbo.V_SIGUE_ARISTA:
                    this.Init_SigueArista(CMsb1, iEscenario, VelDefecto);
                    break;
                case CEscalaRail.TVerbo.V_ESPERA:
                    this.Init_Espera(CMsb1);
                    break;
                case CEscalaRail.TVerbo.V_ENCARA_TORRETA:
                    this.Init_EncaraTorreta(CMsb1);
                    break;
                case CEscalaRail.TVerbo.V_DISPARA:
                    this.Init_Dispara(CMsb1);
                    break;
                case CEscalaRail.TVerbo.V_LANZA_EVENTO:
                    this.Init_LanzaEvento(CMsb1);
                    break;
                case CEscalaRail.TVerbo.V_ESPERA_EVENTO:
                    this.Init_EsperaEvento(CMsb1);
                    break;
            }
        }
        else
        {
            this.Init_Nulo();
        }
        this.m_bOk = true;
    }

    /// <summary>
    /// Releases only a step that finished Init or was loaded with m_bOk set; because the flag is
    /// cleared, a second call does nothing.
    /// </summary>
    public void End()
    {
        if (this.IsOk())
        {
            this.LiberaVars();
            this.m_bOk = false;
        }
    }

    public void BorraVars()
    {
        this.m_Verbo = CEscalaRail.TVerbo.V_NULO;
        this.m_pAristaDest = null;
        this.m_fLambda = 0f;
        this.m_TipoVel = CTipoVel.TTipo.VEL_NULA;
        this.m_bEncararTorreta = false;
        this.m_AngTorretaDest = TAngulo.c_ZeroAng;
        this.m_iTiempoEspera = 0;
        this.m_TipoEncTorreta = CEscalaRail.TTipoEncTorreta.TET_NULO;
        this.m_VecTorretaDest = TVector3.Zero;
    }

    public void LiberaVars()
    {
    }

    public bool IsOk()
    {
        return this.m_bOk;
    }

    /// <summary>
    /// Tests each known verb name in turn with Base.stricmp. A string that matches none gives
    /// V_NULO, so bad script text produces an empty step rather than an error.
    /// </summary>
    public static CEscalaRail.TVerbo GetVerboByStr(string pszVerbo)
    {
        if (Base.stricmp("SIGUE_ARISTA", pszVerbo) == 0)
        {
            return CEscalaRail.TVerbo.V_SIGUE_ARISTA;
        }
        if (Base.stricmp("ESPERA", pszVerbo) == 0)
        {
            return CEscalaRail.TVerbo.V_ESPERA;
        }
        if (Base.stricmp("ENCARA_TORRETA", pszVerbo) == 0)
        {
            return CEscalaRail.TVerbo.V_ENCARA_TORRETA;
        }
        if (Base.stricmp("DISPARA", pszVerbo) == 0)
        {
            return CEscalaRail.TVerbo.V_DISPARA;
        }
        if (Base.stricmp("LANZA_EVENTO", pszVerbo) == 0)
        {
            return CEscalaRail.TVerbo.V_LANZA_EVENTO;
        }
        if (Base.stricmp("ESPERA_EVENTO", pszVerbo) == 0)
        {
            return CEscalaRail.TVerbo.V_ESPERA_EVENTO;
        }
        return CEscalaRail.TVerbo.V_NULO;
    }

    /// <summary>
    /// Reading clears the fields first. Every field then goes through the same sequence of savType
    /// calls in both directions, so this order is the save layout, and enums are stored as single
    /// bytes. A step saved with m_bOk false stores nothing more.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        this.m_bOk = _pRW.savType(this.m_bOk);
        if (this.m_bOk)
        {
            this.m_Verbo = (CEscalaRail.TVerbo)_pRW.savType((byte)this.m_Verbo);
            this.m_fLambda = _pRW.savType(this.m_fLambda);
            this.m_TipoVel = (CTipoVel.TTipo)_pRW.savType((byte)this.m_TipoVel);
            this.m_bEncararTorreta = _pRW.savType(this.m_bEncararTorreta);
            this.m_AngTorretaDest = _pRW.savType(this.m_AngTorretaDest);
            this.m_VecTorretaDest = _pRW.savType(this.m_VecTorretaDest);
            this.m_iTiempoEspera = _pRW.savType(this.m_iTiempoEspera);
            this.m_TipoEncTorreta = (CEscalaRail.TTipoEncTorreta)_pRW.savType((byte)this.m_TipoEncTorreta);
            // m_iEscenario must be restored before miSav runs, because miSav uses it to find the
            // rail system when resolving the edge id.
            this.m_iEscenario = _pRW.savType(this.m_iEscenario);
            this.m_uFliEvento = _pRW.savType(this.m_uFliEvento);
            this.miSav(_pRW);
        }
        return 0;
    }

    private void Init_Nulo()
    {
        this.m_Verbo = CEscalaRail.TVerbo.V_NULO;
    }

    /// <summary>
    /// The step becomes V_SIGUE_ARISTA only if ID_ARISTA resolves to an edge in the rail system of
    /// the given scenario.
    /// </summary>
    private void Init_SigueArista(CMsb pMsbParam, int iEscenario, CTipoVel.TTipo VelDefecto)
    {
        bool aristaValida = false;
        if (pMsbParam != null)
        {
            CMsb pMsb = pMsbParam.FindKey("ENCARA_TORRETA");
            if (pMsb != null)
            {
                this.Init_EncaraTorreta(pMsb);
                // Init_EncaraTorreta always sets V_ENCARA_TORRETA here because its node is
                // non-null. So this flag ends up true, and the verb is put back to V_NULO until
                // the edge check below settles it.
                this.m_bEncararTorreta = (this.m_Verbo == CEscalaRail.TVerbo.V_ENCARA_TORRETA);
                this.m_Verbo = CEscalaRail.TVerbo.V_NULO;
            }
            else
            {
                this.m_bEncararTorreta = false;
            }
            // A missing ID_ARISTA gives -1, which the cast turns into uint.MaxValue before the
            // lookup.
            uint uId = (uint)pMsbParam.FindKeyedInt("ID_ARISTA", -1);
            this.m_pAristaDest = Globals.g_pMundo.GetMundoRailes().GetSistemaRailesByEscenario(iEscenario).GetAristaById(uId);
            if (this.m_pAristaDest != null)
            {
                this.m_fLambda = pMsbParam.FindKeyedFloat("LAMBDA", 1f);
                string pszTipoVel = pMsbParam.FindKeyedStr("VEL", "");
                this.m_TipoVel = CTipoVel.GetTipoVelPorStr(pszTipoVel);
                // A missing VEL, or a name GetTipoVelPorStr does not know, yields VEL_NULA and
                // takes the caller's default. For example, VEL "VEL_RAPIDA" keeps VEL_RAPIDA,
                // while no VEL takes VelDefecto.
                if (this.m_TipoVel == CTipoVel.TTipo.VEL_NULA)
                {
                    this.m_TipoVel = VelDefecto;
                }
                this.m_Verbo = CEscalaRail.TVerbo.V_SIGUE_ARISTA;
                this.m_iEscenario = iEscenario;
                aristaValida = true;
            }
        }
        // On failure only the verb is reset; any turret fields filled from a nested ENCARA_TORRETA
        // block stay in place.
        if (!aristaValida)
        {
            this.Init_Nulo();
        }
    }

    private void Init_Espera(CMsb pMsbParam)
    {
        if (pMsbParam != null)
        {
            this.m_Verbo = CEscalaRail.TVerbo.V_ESPERA;
            this.m_iTiempoEspera = pMsbParam.FindKeyedInt("TIEMPO", 0);
            return;
        }
        this.Init_Nulo();
    }

    /// <summary>
    /// Takes the first key present among ANG_LOCAL, ANG_MUNDO and POS_MUNDO, in that order, so a
    /// node with both ANG_LOCAL and POS_MUNDO aims by local angle.
    /// </summary>
    private void Init_EncaraTorreta(CMsb pMsbParam)
    {
        if (pMsbParam != null)
        {
            this.m_Verbo = CEscalaRail.TVerbo.V_ENCARA_TORRETA;
            CMsb cMsb = pMsbParam.FindKey("ANG_LOCAL");
            if (cMsb != null)
            {
                cMsb.GetAngulo(ref this.m_AngTorretaDest);
                this.m_TipoEncTorreta = CEscalaRail.TTipoEncTorreta.TET_ANG_LOCAL;
            }
            else
            {
                cMsb = pMsbParam.FindKey("ANG_MUNDO");
                if (cMsb != null)
                {
                    cMsb.GetAngulo(ref this.m_AngTorretaDest);
                    this.m_TipoEncTorreta = CEscalaRail.TTipoEncTorreta.TET_ANG_MUNDO;
                }
                else
                {
                    cMsb = pMsbParam.FindKey("POS_MUNDO");
                    if (cMsb != null)
                    {
                        cMsb.GetVector3(ref this.m_VecTorretaDest);
                        this.m_TipoEncTorreta = CEscalaRail.TTipoEncTorreta.TET_POS_MUNDO;
                    }
                    else
                    {
                        // A node with no aim key still yields a valid step, aimed at a zero local
                        // angle.
                        this.m_TipoEncTorreta = CEscalaRail.TTipoEncTorreta.TET_ANG_LOCAL;
                        this.m_AngTorretaDest = TAngulo.c_ZeroAng;
                    }
                }
            }
            return;
        }
        this.Init_Nulo();
    }

    /// <summary>
    /// A shot needs a world position; without POS_MUNDO the step becomes V_NULO.
    /// </summary>
    private void Init_Dispara(CMsb pMsbParam)
    {
        if (pMsbParam != null)
        {
            CMsb cMsb = pMsbParam.FindKey("POS_MUNDO");
            if (cMsb != null)
            {
                cMsb.GetVector3(ref this.m_VecTorretaDest);
                this.m_Verbo = CEscalaRail.TVerbo.V_DISPARA;
            }
            else
            {
                this.Init_Nulo();
            }
        }
        else
        {
            this.Init_Nulo();
        }
    }

    /// <summary>
    /// Unlike the other helpers, this one keeps its verb even when the node is null; a missing key
    /// passes the empty default through Base.Str2Fli.
    /// </summary>
    private void Init_LanzaEvento(CMsb pMsbEvento)
    {
        string s = "";
        if (pMsbEvento != null)
        {
            s = pMsbEvento.FindKeyedStr("FLI_EVENTO", "");
        }
        this.m_Verbo = CEscalaRail.TVerbo.V_LANZA_EVENTO;
        this.m_uFliEvento = Base.Str2Fli(s);
    }

    private void Init_EsperaEvento(CMsb pMsbEvento)
    {
        string s = "";
        if (pMsbEvento != null)
        {
            s = pMsbEvento.FindKeyedStr("FLI_EVENTO", "");
        }
        this.m_Verbo = CEscalaRail.TVerbo.V_ESPERA_EVENTO;
        this.m_uFliEvento = Base.Str2Fli(s);
    }

    /// <summary>
    /// Saves whether an edge is set and its uId, writing 0 when there is no edge or when reading.
    /// On reading, it resolves the id afresh in the rail system of m_iEscenario, so the loaded step
    /// points at the live edge object.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        bool hayAristaDest = _pRW.savType(this.m_pAristaDest != null);
        uint uIdArista = _pRW.savType((!_pRW.IsWriting() || !hayAristaDest) ? 0 : this.m_pAristaDest.uId);
        if (_pRW.IsReading())
        {
            this.m_pAristaDest = (hayAristaDest ? Globals.g_pMundo.GetMundoRailes().GetSistemaRailesByEscenario(this.m_iEscenario).GetAristaById(uIdArista) : null);
        }
        return 0;
    }
}
