/*
 * Turns a vehicle's turret toward a world angle, a local angle, a position, a creature or a saved
 * angle. Each order sends the attached vehicle one turn message with a fixed angular speed, then
 * Run polls the vehicle's turret turn manager until it reports stopped. Attach must come before
 * any facing call or query, since every one of them reads the vehicle. GetEstado reports the
 * progress of the last order, and Para cancels a turn in progress. The whole state round-trips
 * through Serialise for save games.
 */
using UnityEngine;

public class CVigiladorTorreta : ISavRWSerialise
{
    /// <summary>
    /// Angular speed put in every turn message this class sends, so every order turns at the same
    /// rate.
    /// </summary>
    private const float VEL_ANGULAR = 5f;

    private bool m_bOk;
    /// <summary>
    /// When true, each Run during a turn copies the turret's relative angle onto the driver's head,
    /// so the view follows the gun.
    /// </summary>
    private bool m_bGiraVista;

    private enum TEstado
    {
        ST_NULO,
        ST_GIRANDO,
        ST_BUSCANDO_BICHO
    }
    private TEstado m_Estado;

    private enum TOrden
    {
        ORD_NINGUNA,
        ORD_ENCARA_ANGULO_MUNDO,
        ORD_ENCARA_ANGULO_LOCAL,
        ORD_ENCARA_A_POS,
        ORD_ENCARA_A_BICHO,
        ORD_RESTAURA_POS_SALVADA
    }

    public enum TEstadoEjec
    {
        STE_SIN_HACER_NADA,
        STE_CUMPLIDO,
        STE_FALLADO,
        STE_EJECUTANDO
    }

    /// <summary>
    /// Result of the last order: EJECUTANDO from a facing call until the turn manager stops or Para
    /// is called, then CUMPLIDO.
    /// </summary>
    private TEstadoEjec m_EstadoEjec;
    private CBicho m_pVehiculo;
    private CBicho m_pConductor;
    /// <summary>
    /// Turret angle relative to the hull, captured by SalvaPosAct and replayed by
    /// RestauraPosSalvada.
    /// </summary>
    private TAngulo m_AngSalvado;

    public CVigiladorTorreta()
    {
        m_bOk = false;
    }

    public void Init(CMsb pMsb)
    {
        BorraVars();

        m_bOk = true;
    }
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();

            m_bOk = false;
        }
    }

    /// <summary>
    /// Resets to idle with nothing attached; Serialise also runs it before reading, so fields that
    /// are not read keep these defaults.
    /// </summary>
    public void BorraVars()
    {
        m_Estado = TEstado.ST_NULO;
        m_EstadoEjec = TEstadoEjec.STE_SIN_HACER_NADA;

        m_pVehiculo = null;
        m_pConductor = null;

        m_AngSalvado = TAngulo.c_ZeroAng;

        m_bGiraVista = true;
    }
    public void LiberaVars()
    {

    }

    /// <summary>
    /// Both must be set before Run or any facing call; m_pConductor is used only while m_bGiraVista
    /// is set.
    /// </summary>
    public void Attach(CBicho pBichoVehiculo, CBicho pBichoConductor)
    {
        m_pVehiculo = pBichoVehiculo;
        m_pConductor = pBichoConductor;
    }
    public void Detach()
    {
        m_pVehiculo = null;
        m_pConductor = null;
    }

    public void Run()
    {
        // Only the turning state has per-frame work; ST_NULO and ST_BUSCANDO_BICHO do nothing
        // here.
        switch (m_Estado)
        {

            case TEstado.ST_GIRANDO:
                {
                    Run_Girando();
                    break;
                }

        }
    }

    public void Para()
    {
        // The stop message is sent only while a turn is under way, but the order is reported as
        // done in every case.
        switch (m_Estado)
        {
            case TEstado.ST_GIRANDO:
                {
                    m_pVehiculo.RecibeMensaje((int)TMensaje.MSG_PILOTO_PARA_TORRETA, null);

                    break;
                }

        }

        m_Estado = TEstado.ST_NULO;
        m_EstadoEjec = TEstadoEjec.STE_CUMPLIDO;
    }

    public void EncaraAnguloMundo(TAngulo Angulo, bool _bGiraVista = true)
    {
        TMsgPilotoGira GiraAng = new();

        // Turret angles are hull-relative, so the world target has the vehicle heading subtracted:
        // a heading of 30° and a target of 90° request a 60° turret angle.
        GiraAng.angAngulo.SetResta(Angulo, m_pVehiculo.GetAngulo());

        GiraAng.fVelAngular = VEL_ANGULAR;

        m_pVehiculo.RecibeMensaje((int)TMensaje.MSG_PILOTO_GIRA_TORRETA, GiraAng);

        m_Estado = TEstado.ST_GIRANDO;
        m_EstadoEjec = TEstadoEjec.STE_EJECUTANDO;

        m_bGiraVista = _bGiraVista;
    }
    public void EncaraAnguloLocal(TAngulo Angulo, bool _bGiraVista = true)
    {
        TMsgPilotoGira GiraAng = new();

        // A local angle is already hull-relative and is sent unchanged.
        GiraAng.angAngulo.CopyFrom(Angulo);
        GiraAng.fVelAngular = VEL_ANGULAR;

        m_pVehiculo.RecibeMensaje((int)TMensaje.MSG_PILOTO_GIRA_TORRETA, GiraAng);

        m_Estado = TEstado.ST_GIRANDO;
        m_EstadoEjec = TEstadoEjec.STE_EJECUTANDO;

        m_bGiraVista = _bGiraVista;
    }
    public void EncaraAPos(TDescriptorPosicion DescPos, bool _bGiraVista = true)
    {
        EncaraAPos(DescPos.Posicion, _bGiraVista);

        m_bGiraVista = _bGiraVista;
    }
    public void EncaraAPos(TVector3 Vect, bool _bGiraVista = true)
    {
        TMsgPilotoGira GiraAng = new();

        // Bearing from the vehicle to the point, taken from the x and y differences only.
        GiraAng.angAngulo.SetFromVector(
            Vect.x - m_pVehiculo.GetPos().x,
            Vect.y - m_pVehiculo.GetPos().y
            );
        // Then made hull-relative, as in EncaraAnguloMundo.
        GiraAng.angAngulo.SetResta(GiraAng.angAngulo, m_pVehiculo.GetAngulo());
        GiraAng.fVelAngular = VEL_ANGULAR;

        m_pVehiculo.RecibeMensaje((int)TMensaje.MSG_PILOTO_GIRA_TORRETA, GiraAng);

        m_Estado = TEstado.ST_GIRANDO;
        m_EstadoEjec = TEstadoEjec.STE_EJECUTANDO;

        m_bGiraVista = _bGiraVista;
    }
    public void EncaraABicho(CBicho pBicho, bool _bGiraVista = true)
    {
        // Faces where the creature is at this moment; the turret does not follow the creature if
        // it moves later.
        EncaraAPos(pBicho.GetDescPos_INSTANCE(), _bGiraVista);

        m_bGiraVista = _bGiraVista;
    }
    public void SalvaPosAct()
    {
        TInfoVehiculo pInfoVehiculo = (TInfoVehiculo)m_pVehiculo.GetInfoEspecial();

        // Stores the turret angle relative to the hull as the turn manager reports it, not a world
        // angle.
        m_AngSalvado.CopyFrom(pInfoVehiculo.GetGestorGirosTorreta().GetAnguloRel());
    }
    public void RestauraPosSalvada()
    {
        TMsgPilotoGira GiraAng = new();

        // The saved angle is relative, so it is replayed like a local facing; m_bGiraVista keeps
        // whatever value the previous order set.
        GiraAng.angAngulo.CopyFrom(m_AngSalvado);

        GiraAng.fVelAngular = VEL_ANGULAR;

        m_Estado = TEstado.ST_GIRANDO;
        m_EstadoEjec = TEstadoEjec.STE_EJECUTANDO;

        m_pVehiculo.RecibeMensaje((int)TMensaje.MSG_PILOTO_GIRA_TORRETA, GiraAng);
    }
    public bool EstaEncaradoABicho(CBicho pBicho)
    {
        TAngulo AngAlBicho, AngArma;

        AngAlBicho = new TAngulo();
        AngArma = new TAngulo();

        // This is the bearing from the vehicle to the creature, compared below with the turret's
        // world angle (relative angle plus heading). For example, a heading of 10° and a turret
        // angle of 80° give 90°. A creature at 95° is then 5° off, which is under the 7°
        // tolerance, so the method returns true.
        AngArma.SetFromVector(
            pBicho.GetPos().x - m_pVehiculo.GetPos().x,
            pBicho.GetPos().y - m_pVehiculo.GetPos().y
            );


        AngAlBicho.SetSuma(
            ((TInfoVehiculo)m_pVehiculo.GetInfoEspecial()).GetGestorGirosTorreta().GetAnguloRel(),
            m_pVehiculo.GetAngulo()
            );

        return (AngArma.GetDistancia(AngAlBicho).EsMenorQue(TAngulo.MakeAnguloGrados(7.0f)));
    }

    public TEstadoEjec GetEstado()
    {
        return m_EstadoEjec;
    }

    public bool IsOk() { return m_bOk; }

    //Serialización para guardado/carga completa de la partida
    //-1 -> error en la serialización
    // 0 -> ok
    public int Serialise(ISavRW _pRW)
    {
        int iRes = 0;

        if (_pRW.IsReading())
            BorraVars();

        // m_bOk goes first, and when it is false no other field is written or read, so a reader
        // keeps the BorraVars defaults. The field order must be the same for writing and reading.
        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            // Enums are stored as single bytes.
            m_Estado = (TEstado)(_pRW.savType((byte)m_Estado));
            m_bGiraVista = _pRW.savType(m_bGiraVista);
            m_EstadoEjec = (TEstadoEjec)(_pRW.savType((byte)m_EstadoEjec));

            m_pVehiculo = _pRW.savPtr(m_pVehiculo);
            m_pConductor = _pRW.savPtr(m_pConductor);

            m_AngSalvado = _pRW.savType(m_AngSalvado);

        }


        return iRes;
    }

    private void Run_Girando()
    {
        TInfoVehiculo pInfoVehiculo;

        pInfoVehiculo = (TInfoVehiculo)m_pVehiculo.GetInfoEspecial();

        // This runs on every frame of the turn, so the view follows the turret while it moves and
        // not only at the end.
        if (m_bGiraVista)
            m_pConductor.GetVista().SetAngCabeza(pInfoVehiculo.GetGestorGirosTorreta().GetAnguloRel());

        // An order completes only when the turn manager reports ST_PARADO.
        if (pInfoVehiculo.GetGestorGirosTorreta().GetEstado() == CGestorGiros.TState.ST_PARADO)
        {
            m_Estado = TEstado.ST_NULO;
            m_EstadoEjec = TEstadoEjec.STE_CUMPLIDO;
        }
    }
}
