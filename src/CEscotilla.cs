/*
 * Controls an escotilla through which a bicho leaves the vehicle named in the VEHICULO_DUENO key.
 * Init enters ST_INICIO, or ST_INUTIL when the name is empty. The first Run then looks the vehicle
 * up by token and moves to ST_NULO or ST_INUTIL. Only in ST_NULO does an exit request teleport the
 * bicho beside the vehicle and start ST_SALIENDO. While the bicho leaves, time markers in its exit
 * animation open, hold and close the vehicle's tank lid, which Run_TapaTanque advances every tick.
 * Timers, lid angles and both bicho references are saved.
 */
using System.Runtime.CompilerServices;

public class CEscotilla : CCompor
{
    private enum TEstado
    {
        ST_NULO,
        ST_INICIO,
        ST_INUTIL,
        ST_SALIENDO
    }

    private const float ANG_INICIAL_TAPA = 0f;

    private const float ANG_RECORRIDO_TAPA = -1f;

    private const uint SEC_INVESTIGAR_COCHE = 546u;

    private string m_szVehiculo;

    private CBicho m_pVehiculo;

    private CBicho m_pBichoQueSale;

    private TEstado m_Estado;

    private int m_iTimer;

    private bool m_bTapaTanqueActiva;

    private float m_fAngActTapa;

    private int m_iTimerTapa;

    private int m_iTiempoAbriendo;

    private int m_iTiempoAbierta;

    private int m_iTiempoCerrando;

    private float m_fAngIncAbrir;

    private float m_fAngIncCerrar;

    public CEscotilla()
    {
        this.m_bOk = false;
    }

    public override int Init(CMsb pMsb)
    {
        this.BorraVars();
        int i = base.Init(pMsb);
        // Set even when base.Init fails. ST_INUTIL replaces it only after a successful init with
        // an empty vehicle name.
        this.m_Estado = TEstado.ST_INICIO;
        if (i == 0)
        {
            this.m_szVehiculo = pMsb.FindKeyedStr("VEHICULO_DUENO", "");
            if (this.m_szVehiculo.Length == 0)
            {
                this.m_Estado = TEstado.ST_INUTIL;
            }
            this.m_bOk = true;
        }
        return i;
    }

    public override void End()
    {
        if (this.m_bOk)
        {
            this.LiberaVars();
            base.End();
        }
    }

    public override void Run()
    {
        switch (this.m_Estado)
        {
            case TEstado.ST_INICIO:
                this.Run_Inicio();
                break;
            case TEstado.ST_SALIENDO:
                this.Run_Saliendo();
                break;
        }
        // Runs in every state so the lid keeps moving; it does nothing unless Init_TapaTanque
        // activated it.
        this.Run_TapaTanque();
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        if ((TMensaje)iMensaje == TMensaje.MSG_QUIERO_SALIR_POR_ESCOTILLA)
        {
            TMsgSalirEscotilla tMsgSalirEscotilla = objParam as TMsgSalirEscotilla;
            if (tMsgSalirEscotilla != null)
            {
                if (this.m_Estado == TEstado.ST_NULO)
                {
                    // After Init, ST_NULO is entered only through a successful lookup in
                    // Run_Inicio or the end of Run_Saliendo, so m_pVehiculo is already set here.
                    tMsgSalirEscotilla.Error = this.PonEnEstado_Saliendo(tMsgSalirEscotilla.pBicho);
                    return;
                }
                // Any other state, including an exit already in progress, answers with Error 1.
                tMsgSalirEscotilla.Error = 1;
            }
        }
    }

    public override int Attach(CBicho pBicho)
    {
        int i = base.Attach(pBicho);
        this.m_pBicho.SetTipoBicho(TipoBicho.TPB_ESCOTILLA, null);
        this.m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_ESCOTILLA);
        return i;
    }

    public override void Detach()
    {
        base.Detach();
    }

    public void BorraVars()
    {
        this.m_szVehiculo = "";
        this.m_Estado = TEstado.ST_NULO;
        this.m_bTapaTanqueActiva = false;
        this.m_pBichoQueSale = null;
        this.m_pVehiculo = null;
    }

    public void LiberaVars()
    {
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk())
        {
            this.m_szVehiculo = _pRW.savStandardSerialise(this.m_szVehiculo);
            this.m_pVehiculo = _pRW.savPtr(this.m_pVehiculo);
            this.m_pBichoQueSale = _pRW.savPtr(this.m_pBichoQueSale);
            // Saved as a byte, which holds every TEstado value.
            this.m_Estado = (TEstado)_pRW.savType((byte)this.m_Estado);
            this.m_iTimer = _pRW.savType(this.m_iTimer);
            this.m_bTapaTanqueActiva = _pRW.savType(this.m_bTapaTanqueActiva);
            this.m_fAngActTapa = _pRW.savType(this.m_fAngActTapa);
            this.m_iTimerTapa = _pRW.savType(this.m_iTimerTapa);
            this.m_iTiempoAbriendo = _pRW.savType(this.m_iTiempoAbriendo);
            this.m_iTiempoAbierta = _pRW.savType(this.m_iTiempoAbierta);
            this.m_iTiempoCerrando = _pRW.savType(this.m_iTiempoCerrando);
            this.m_fAngIncAbrir = _pRW.savType(this.m_fAngIncAbrir);
            this.m_fAngIncCerrar = _pRW.savType(this.m_fAngIncCerrar);
        }
        return 0;
    }

    private int PonEnEstado_Saliendo(CBicho pBichoQueSale)
    {
        TVector3 eV = default(TVector3);
        TAngulo tAngulo = default(TAngulo);
        int result = 0;
        this.m_pBichoQueSale = pBichoQueSale;
        this.m_Estado = TEstado.ST_SALIENDO;
        // The vehicle's first driving point is rotated by the vehicle's heading and added to its
        // position to give the world exit point. For example, heading 0, point (10,0) and vehicle
        // at (100,50) give (110,50), and the facing vector (-10,0) points back at the vehicle.
        TVector3 otro = this.m_pVehiculo.GetPuntoManejo().GetPunto(0u);
        float seno;
        float coseno;
        this.m_pVehiculo.GetAngulo().SinCos(out seno, out coseno);
        GlobalMembers.RotateVectorZ(ref eV, otro, coseno, seno);
        GlobalMembers.AddVector(ref eV, eV, this.m_pVehiculo.GetPos());
        tAngulo.SetFromVector(this.m_pVehiculo.GetPos().x - eV.x, this.m_pVehiculo.GetPos().y - eV.y);
        // The sector is looked up at the exit point in the vehicle's scenario. A failed teleport
        // makes this method return 1 to the requester.
        if (this.m_pBichoQueSale.Teleport(eV, tAngulo, (uint)this.m_pVehiculo.m_nEscenario, Globals.g_pMundo.GetMapaSectoresById(this.m_pVehiculo.m_nEscenario).FindSector(eV), true))
        {
            Misc.CentraCamaraEnBichoSiEsElActivo(pBichoQueSale);
            this.m_iTimer = 0;
            // Without SEC_INVESTIGAR_COCHE, the timer stays 0 and the lid is not animated, so the
            // next Run ends the exit.
            if (pBichoQueSale.Anim_TieneSecuencia(SEC_INVESTIGAR_COCHE))
            {
                this.m_iTimer = pBichoQueSale.Anim_GetLongitudSecuencia(SEC_INVESTIGAR_COCHE);
                pBichoQueSale.Anim_SetSecLibre(SEC_INVESTIGAR_COCHE, -1f, 1f);
                this.Init_TapaTanque(SEC_INVESTIGAR_COCHE, pBichoQueSale);
            }
        }
        else
        {
            result = 1;
        }
        return result;
    }

    private void Run_Inicio()
    {
        this.m_pVehiculo = Globals.g_pMundo.GetBichoPorToken(this.m_szVehiculo, true);
        if (this.m_pVehiculo == null)
        {
            this.m_Estado = TEstado.ST_INUTIL;
            return;
        }
        this.m_Estado = TEstado.ST_NULO;
    }

    private void Run_Saliendo()
    {
        // With a timer of 3, the exit ends on the fourth call (3, 2, 1, then 0). That call closes
        // the lid, removes the free sequence and sends message 108 to the bicho.
        if (this.m_iTimer <= 0)
        {
            this.End_TapaTanque();
            this.m_pBichoQueSale.Anim_QuitaSecLibre();
            this.m_pBichoQueSale.RecibeMensaje(108, null);
            this.m_Estado = TEstado.ST_NULO;
        }
        this.m_iTimer--;
    }

    private void Init_TapaTanque(uint uSecSalir, CBicho pBicho)
    {
        // A sequence equal to uint.MaxValue is ignored. Marker frames that come back as 0 are
        // replaced below so that each phase lasts at least one tick.
        if (uSecSalir != 4294967295u)
        {
            this.m_bTapaTanqueActiva = true;
            this.m_fAngActTapa = 0f;
            this.m_iTimerTapa = 0;
            this.m_iTiempoAbriendo = (int)pBicho.Anim_GetFrameMarcaTiempo(uSecSalir, "ABRIENDO_TAPA_TANQUE");
            this.m_iTiempoAbierta = (int)pBicho.Anim_GetFrameMarcaTiempo(uSecSalir, "TAPA_TANQUE_ABIERTA");
            this.m_iTiempoCerrando = (int)pBicho.Anim_GetFrameMarcaTiempo(uSecSalir, "CERRANDO_TAPA_TANQUE");
            if (this.m_iTiempoAbriendo == 0)
            {
                this.m_iTiempoAbriendo = 1;
            }
            if (this.m_iTiempoAbierta == 0)
            {
                this.m_iTiempoAbierta = this.m_iTiempoAbriendo + 1;
            }
            if (this.m_iTiempoCerrando == 0)
            {
                this.m_iTiempoCerrando = this.m_iTiempoAbierta + 1;
            }
            // Example: markers 10, 20 and 30 give -0.1 per tick on calls 0–9, taking the angle
            // from 0 to -1. The angle holds on calls 10–19, gains +0.1 per tick on calls 20–29
            // back to 0, and the lid deactivates on call 30.
            this.m_fAngIncAbrir = -1f / this.m_iTiempoAbriendo;
            this.m_fAngIncCerrar = -(-1f / (this.m_iTiempoCerrando - this.m_iTiempoAbierta));
        }
    }

    private void Run_TapaTanque()
    {
        if (this.m_bTapaTanqueActiva)
        {
            // Between m_iTiempoAbriendo and m_iTiempoAbierta neither branch runs, so the angle
            // holds but is still sent to the vehicle.
            if (this.m_iTimerTapa < this.m_iTiempoAbriendo)
            {
                this.m_fAngActTapa += this.m_fAngIncAbrir;
            }
            else if (this.m_iTimerTapa >= this.m_iTiempoAbierta)
            {
                if (this.m_iTimerTapa < this.m_iTiempoCerrando)
                {
                    this.m_fAngActTapa += this.m_fAngIncCerrar;
                }
                else
                {
                    this.m_bTapaTanqueActiva = false;
                }
            }
            this.m_pVehiculo.Anim_SetAperturaTapa(this.m_fAngActTapa);
            this.m_iTimerTapa++;
        }
    }

    private void End_TapaTanque()
    {
        // Forces the lid to 0 even if the closing phase has not finished.
        this.m_pVehiculo.Anim_SetAperturaTapa(0f);
        this.m_bTapaTanqueActiva = false;
    }
}
