/*
 * Draws a parachute sprite above a falling character and a ground shadow under it, then switches
 * to a landed animation. Init builds both CAnm2D animators at the character's position lifted by
 * m_fOffsetZ and places the shadow on the floor of that point's sector. Run must be called each
 * tick after Init. It moves the parachute with the character and shrinks the shadow as height
 * above the floor grows. SetAnimacionSuelo drops the shadow and swaps in a ground animation, after
 * which Run stops updating. Serialise saves and restores the references, flags and both animators,
 * then reapplies the sprites' cursor modes.
 */
using UnityEngine;

public class CParacaidas : ISavRWSerialise
{
    private bool m_bOk = false;
    private bool m_bEnSuelo;
    private TVector3 m_vPosSombra;
    private float m_fOffsetZ;
    private CAnm2D m_pAnimador;
    private CAnm2D m_pSombra;
    private TSector m_pSector;
    private CBicho m_pParacaidista;

    public CParacaidas()
    {
        m_bOk = false;
    }

    // METODOS
    public int Init(CBicho pBichoParacaidista, float fOffsetZParacaidas = 0f)
    {
        TVector3 vPosParacaidista = new TVector3();
        TVector3 vPosSombra = new TVector3();

        // End releases the animators only if a previous Init succeeded. BorraVars then clears the
        // landed flag and every reference, so a re-Init always starts in the falling state.
        End();
        // Borramos las variables a partir de aquí para estar seguros de que lo que
        // pueda venir del mapa se pierda.
        BorraVars();

        m_fOffsetZ = fOffsetZParacaidas;
        // The parachute sits above the character by the offset. For example, a character at z=100
        // with an offset of 20 gives z=120.
        GlobalMembers.AddVector(ref vPosParacaidista, pBichoParacaidista.GetPos(), new TVector3(0, 0, m_fOffsetZ));

        m_pParacaidista = pBichoParacaidista;
        // The sector is looked up in 3D at the lifted point, on the map of the character's current
        // sector.
        m_pSector = pBichoParacaidista.GetSector().GetMapa().FindSector3D(vPosParacaidista);

        vPosSombra = vPosParacaidista;
        // The shadow keeps the parachute's x and y but drops to the floor height of that sector.
        vPosSombra.z = m_pSector.GetAltura(vPosSombra);

        m_pParacaidista.SetAngulo(TAngulo.MakeAnguloGrados(-139)); //Girado

        m_pAnimador = new CAnm2D();
        m_pAnimador.Init(m_pParacaidista.m_nEscenario, 100, 255, "PARAC.AN2");
        m_pAnimador.SetPosicion(vPosParacaidista);
        m_pAnimador.SetAngulo(TAngulo.c_ZeroAng);

        m_pSombra = new CAnm2D();
        m_pSombra.Init(m_pParacaidista.m_nEscenario, 80, 0, "SOMBRAS.AN2");
        m_pSombra.SetPosicion(vPosSombra);
        m_pSombra.SetAngulo(TAngulo.c_ZeroAng);
        // The shadow starts at 0.05, the same minimum zoom that Run clamps to.
        m_pSombra.SetZoom(0.05f);
        m_pSombra.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_PREFERENTE);
        {
            CDescEscenario pEscenario = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(m_pParacaidista.m_nEscenario);

            string pszNormal = "";
            // A shadow colour of exactly zero in all three channels selects the "SOMBRA" sequence.
            // Any non-zero channel selects "SOMBRAHL". The alternative colour below follows the
            // same rule.
            if ((pEscenario.GetSombraColorR() == 0) && (pEscenario.GetSombraColorG() == 0) && (pEscenario.GetSombraColorB() == 0))
            {
                pszNormal = "SOMBRA";
            }
            else
            {
                pszNormal = "SOMBRAHL";
            }

            string pszAlternativo = "";
            if ((pEscenario.GetSombraColorRAlternativo() == 0) && (pEscenario.GetSombraColorGAlternativo() == 0) && (pEscenario.GetSombraColorBAlternativo() == 0))
            {
                pszAlternativo = "SOMBRA";
            }
            else
            {
                pszAlternativo = "SOMBRAHL";
            }
            // The character's sector decides whether the scenario's normal or alternative shadow
            // colour applies.
            m_pSombra.SetSecuencia(m_pParacaidista.GetSector().EsSectorDeSombraAlternativa(pEscenario) ? pszAlternativo : pszNormal);
        }

        m_bOk = true;
        // forzamos a que estén al fondo (de hecho, habría que hacerlo siempre con los objetos volando)
        MoveToBackground(false);
        //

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
    public void Run()
    {
        // Once landed, the ground animation is left static and nothing here is repositioned.
        if (!m_bEnSuelo)
        {
            // Each tick the sector is taken from the character itself, not from a 3D lookup at the
            // lifted point as in Init.
            m_pSector = m_pParacaidista.GetSector();

            TVector3 vPosParacaidista = new TVector3();
            GlobalMembers.AddVector(ref vPosParacaidista, m_pParacaidista.GetPos(), new TVector3(0, 0, m_fOffsetZ));

            {
                if (m_pAnimador != null)
                {
                    m_pAnimador.SetPosicion(vPosParacaidista);
                    m_pAnimador.Run();
                }
                if (m_pSombra != null && m_pSector != null)
                {
                    float fAltura = m_pSector.GetAltura(m_pParacaidista.GetPos());
                    // The shadow shrinks linearly with height above the floor. For example, 300
                    // units up gives 1 - 300/600 = 0.5, and 0 units gives 1. Anything from 570
                    // units up, including past 600 where the value turns negative, is clamped to
                    // 0.05.
                    float fZoom = 1 - (m_pParacaidista.GetPos().z - fAltura) * (1f / 600f);
                    // The shadow reuses the parachute's x and y, placed at floor height.
                    vPosParacaidista.z = fAltura;
                    m_pSombra.SetZoom((fZoom < 0.05f ? 0.05f : fZoom));
                    m_pSombra.SetPosicion(vPosParacaidista);
                    m_pSombra.Run();
                }
            }
        }
    }
    /// <summary>
    /// Only the character reference changes. The sector and the animators follow it on the next
    /// Run.
    /// </summary>
    public void SetBichoParacaidista(CBicho pBichoParacaidista)
    {
        m_pParacaidista = pBichoParacaidista;
    }
    /// <summary>
    /// Requires a prior successful Init, because both the shadow and the animator are dereferenced
    /// here.
    /// </summary>
    public void SetAnimacionSuelo()
    {
        m_pSombra.End();
        m_pSombra = null;

        m_pAnimador.End();

        m_bEnSuelo = true;

        TVector3 vPosParacaidista = m_pParacaidista.GetPos();
        // The ground animation goes one unit below the character's own position, without the
        // parachute offset.
        vPosParacaidista.z--;

        m_pAnimador = new CAnm2D();
        m_pAnimador.Init(m_pParacaidista.m_nEscenario, 50, 0, "PARACSUELO.AN2");
        m_pAnimador.SetPosicion(vPosParacaidista);
        m_pAnimador.SetAngulo(TAngulo.c_ZeroAng);
        m_pAnimador.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_PREFERENTE);

        // forzamos a que estén al fondo (de hecho, habría que hacerlo siempre con los objetos volando)
        MoveToBackground(true);
        //
    }
    /// <summary>
    /// m_fOffsetZ is not reset here. It keeps its value until the next Init assigns it.
    /// </summary>
    public void BorraVars()
    {
        m_bEnSuelo = false;

        m_pSector = null;
        m_pAnimador = null;
        m_pSombra = null;
        m_pParacaidista = null;
    }
    /// <summary>
    /// Only the animator references are dropped. The sector and character references stay until
    /// BorraVars.
    /// </summary>
    public void LiberaVars()
    {
        m_pAnimador = null;
        m_pSombra = null;
    }

    /// <summary>
    /// One method both reads and writes. Each savPtr or savType result is assigned back, so the
    /// field order below is the save format and must not change.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_pSector = _pRW.savPtr(m_pSector);
        m_pParacaidista = _pRW.savPtr(m_pParacaidista);
        m_bOk = _pRW.savType(m_bOk);
        m_bEnSuelo = _pRW.savType(m_bEnSuelo);
        m_vPosSombra = _pRW.savType(m_vPosSombra);
        m_fOffsetZ = _pRW.savType(m_fOffsetZ);
        _pRW.savSerialiseInstance(ref m_pAnimador);
        _pRW.savSerialiseInstance(ref m_pSombra);

        // forzamos a que estén al fondo (de hecho, habría que hacerlo siempre con los objetos volando)
        MoveToBackground(false);
        //

        return 0;
    }

    /// <summary>
    /// The shadow always gets Standard2D_ReceiveShadows. The parachute gets the same mode after
    /// landing and KY_TrainBodge while in the air. An animator with no sprite instance is skipped.
    /// </summary>
    private void MoveToBackground(bool aHasLandedFlag)
    {
        if (m_pSombra != null)
        {
            SpriteInstance sprite = m_pSombra.GetSpriteInstance();
            if (sprite != null)
                sprite.ChangeCursorMode(SpriteInstance.CursorMode.Standard2D_ReceiveShadows);
        }
        if (m_pAnimador != null)
        {
            SpriteInstance sprite = m_pAnimador.GetSpriteInstance();
            if (sprite != null)
            {
                if (aHasLandedFlag)
                {
                    sprite.ChangeCursorMode(SpriteInstance.CursorMode.Standard2D_ReceiveShadows);
                }
                else
                {
                    sprite.ChangeCursorMode(SpriteInstance.CursorMode.KY_TrainBodge);
                }
            }
        }
    }
}
