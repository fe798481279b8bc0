/*
 * Provides the shared base for movement motors, each bound to one CBicho through m_pBicho. Init
 * resets every field through End and BorraVars before binding the body. The CMsb overload also
 * builds the run-over warning zone and reads the collision-destruction switches, and Serialise or
 * sav_registro rebuild the same state from a save. Each Run shifts a two-step position history,
 * counts down timers and empties the collision and explosion sets, so whatever the Recibe* calls
 * add lives only until the next Run. Most orders and queries are virtual with empty or neutral
 * bodies; the shared logic here decodes keys, pushes or destroys blocking bodies, and corrects a
 * candidate TEstadoEstaticoDinamico so it scrapes along walls.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CMotor 
{

    /// <summary>
    /// Bits of m_uFlags, each a separate power of two so any mix can be held at once. EstaActivo,
    /// EstaMuerto, EsInmortalIniciativaPropia, AtraviesaAlambradas and TieneZonaAvisoAtropello each
    /// test one of them. TFlags and FOPCIONESESPECIALES reuse the first two values, and TFlags
    /// carries on from 128 upward.
    /// </summary>
    public enum FlagsMotor
    {
        FL_MOTOR_ACTIVO = 1,
        FL_MOTOR_MUERTO = 2,
        /// <summary>
        /// Cleared by MuerePorIniciativaPropia(true) and set by MuerePorIniciativaPropia(false);
        /// EsInmortalIniciativaPropia reports it.
        /// </summary>
        FL_MOTOR_INMORTAL = 4,
        FL_MOTOR_CHOCANDO = 8,
        /// <summary>
        /// Set by BegControlTeclas and cleared by EndControl. While it is set, Run counts down the
        /// hold-reverse counter that RecibeEstadoTeclas arms.
        /// </summary>
        FL_MOTOR_KEYCONTROL = 16,
        FL_MOTOR_ALAMBRADA = 32,
        /// <summary>
        /// Tracks whether m_pZonaAvisoAtropello holds a zone. InitZonaAvisoAtropello sets it only
        /// when the zone's Init returns 0, and EndZonaAvisoAtropello clears it together with the
        /// field.
        /// </summary>
        FL_MOTOR_ZONAAVISO = 64,
    }

    /// <summary>
    /// The motors' own names for bits of m_uFlags: moving is FL_MOTOR_ACTIVO and the "do nothing more"
    /// bit set on dying is FL_MOTOR_MUERTO, as the motors that write 1 and 2 use them; the others take
    /// the next free bits.
    /// </summary>
    public enum TFlags : uint
    {
        FLG_EN_MOVIMIENTO = FlagsMotor.FL_MOTOR_ACTIVO,
        ENMOVIMIENTO = FlagsMotor.FL_MOTOR_ACTIVO,
        /// <summary>
        /// FLG_NO_HACER_NADA is bit 2, so EstaMuerto returns true whenever it is set, whichever of
        /// its names the setter used.
        /// </summary>
        FLG_NO_HACER_NADA = FlagsMotor.FL_MOTOR_MUERTO,
        IGNORA_CHOQUES_BICHOS = 128,
        DIBUJA_EN_FACHADA = 256,
    }

    /// <summary>
    /// The same bits as ActivaFlags takes them (uint): a stable state is the moving bit, stopping
    /// after death the dying bit.
    /// </summary>
    public static class FOPCIONESESPECIALES
    {
        public const uint FOE_FLAG_ESTADO_ESTABLE = (uint)FlagsMotor.FL_MOTOR_ACTIVO;
        public const uint FOE_FLAG_STOP_AFTER_DEAD = (uint)FlagsMotor.FL_MOTOR_MUERTO;
    }

    /// <summary>
    /// Movement options of the Goto functions (their Flags), as CMotorPeaton reads them: 1 running,
    /// 2 fluid, 4 facing the first node before going.
    /// </summary>
    public enum TMiFlag : uint
    {
        /// <summary>
        /// These are numerically equal to FLM_CORRIENDO, FLM_MOVIMIENTO_FLUIDO and
        /// FLM_NO_ENCARAR_PRIMER_NODO below (1, 2 and 4), so a Flags word holding bit 4 reads as
        /// either of those two names.
        /// </summary>
        MOV_CORRIENDO = 1,
        MOV_FLUIDO = 2,
        MOV_ENCARAM_INICIAL = 4,
    }

    /// <summary>
    /// A pedestrian's activity (CMotorPeaton.m_uTipoActividad, a uint) under the names some of its
    /// code uses. Those that name a CMotorPeaton.TipoActividad are that activity (the normal, still
    /// one is ACTIVIDAD_HORIZONTAL, the activity walking postures end in); the others take the
    /// numbers after that enum's, in the order the code lists them.
    /// </summary>
    public static class TTipoActividad
    {
        public const uint TA_NORMAL = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_HORIZONTAL;
        public const uint ACT_QUIETO = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_HORIZONTAL;
        public const uint TA_PEGADO_ESQUINA = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ESQUINA;
        public const uint TA_CAMINANDO_POR_CABLE = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_PASANDO_CABLE;
        public const uint ACT_PASANDO_CABLE = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_PASANDO_CABLE;
        public const uint TA_PEGADO_PARED = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_PEGADO_PARED;
        public const uint TA_TREPANDO_POSTE = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_TREPANDO_POSTE;
        public const uint TA_MICROCAMBIO_POSTURA = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_CAMBIANDO_MODO;
        public const uint ACT_CAMBIO_MODO = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_CAMBIANDO_MODO;
        public const uint TA_PEGADO_FACHADA = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_FACHADA;
        public const uint ACT_EN_FACHADA = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_FACHADA;
        public const uint ACT_EXTERIOR_HABITACULO = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_EXTERIOR_HABITACULO;
        public const uint ACT_EN_VEHICULO = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_HABITACULO;
        public const uint ACT_ESTATICO3D = 20;
        public const uint ACT_JUGANDO_BOLA = 21;
        public const uint ACT_VIGILANDO_TERRENO = 22;
        public const uint ACT_EXPLORADOR = 23;
        public const uint ACT_EN_GLOBO = 24;
        public const uint ACT_CANAL = 25;
        public const uint ACT_INMOVILIZADO = 26;
        public const uint TA_DANDO_VOLTA_CABLE = 27;
    }

    /// <summary>
    /// Public progress of the current order, as GetEstado reports it. Only SetEstadoPublico and
    /// Serialise write it. Init and BorraVars put it back to ST_SIN_HACER_NADA, and Serialise
    /// stores it as one byte, which its four values fit.
    /// </summary>
    public enum TEstado
    {
        ST_SIN_HACER_NADA,        //No se le ha mandado hacer nada
        ST_EJECUTANDO,            //Ejecutando una ordén
        ST_CUMPLIDO,              //Cumplida la ordén que se le había mandado
        ST_FALLADO                //No ha sido posible cumplir la ordén
    }

    /// <summary>
    /// Independent bits for a uint options word; combine them with |. For example, FLM_CORRIENDO |
    /// FLM_NO_ESQUIVAR_PEATONES gives 0x0009.
    /// </summary>
    public const uint FLM_CORRIENDO = 0x0001;
    public const uint FLM_MOVIMIENTO_FLUIDO = 0x0002;
    public const uint FLM_NO_ENCARAR_PRIMER_NODO = 0x0004;
    public const uint FLM_NO_ESQUIVAR_PEATONES = 0x0008;
    public const uint TIPO_MOTOR_PEATON = 0;         //m_uTipoMotor de CMotorPeaton; also the value BorraVars leaves before a motor sets its own
    /// <summary>
    /// Shares the value 0 with TIPO_MOTOR_PEATON, so m_uTipoMotor == 0 can't tell a pedestrian
    /// motor from one whose type was never set. OtrosBichosImpidenMoverme skips both alike.
    /// </summary>
    public const uint TIPO_MOTOR_NO_INICIALIZADO = 0;
    public const uint TIPO_MOTOR_RAIL = 5;           //m_uTipoMotor de CMotorRailes
    public const uint TIPO_MOTOR_GLOBO = 9;          //m_uTipoMotor de CMotorGlobo: the free numbers 9 and 11, in file order
    public const uint TIPO_MOTOR_LANCHA_MOTORA = 11; //m_uTipoMotor de CMotorLanchaMotora
    /// <summary>
    /// True between a successful Init, or a load that read true, and End. Serialise writes only
    /// this flag for a motor that isn't ok, and End acts only while it is true.
    /// </summary>
    protected bool m_bOk;
    protected TEstado m_EstadoPublico;
    /// <summary>
    /// Numeric motor kind from the TIPO_MOTOR_* constants. BorraVars leaves it at 0, and
    /// OtrosBichosImpidenMoverme ignores other bodies whose motor still holds 0.
    /// </summary>
    protected uint m_uTipoMotor;            //Tipo de este motor
    /// <summary>
    /// Bitmask of FlagsMotor and TFlags values. ActivaFlags ORs bits in, DesactivaFlags clears them
    /// and SetFlags replaces the whole word, including FL_MOTOR_KEYCONTROL and FL_MOTOR_ZONAAVISO,
    /// which other methods here test.
    /// </summary>
    protected uint m_uFlags;

    /// <summary>
    /// BorraVars starts both at 0.000001f rather than 0. Every trace in this class reads them
    /// through GetMaxSubida and GetMaxBajada, so a motor that never sets them traces with that tiny
    /// value.
    /// </summary>
    protected float m_fMaxSubida;           //Para TraceLineMove
    protected float m_fMaxBajada;           //Para TraceLineMove

    /// <summary>
    /// Scratch objects reused by every OtrosBichosImpidenMoverme call instead of allocating one per
    /// blocked body. The same TImpulso and TMsgImpacto instances are handed to other motors and
    /// bodies on each call, so their contents change with the next call.
    /// </summary>
    protected TImpulso m_OtrosBichosImpidenMoverme_Impulso = new TImpulso();
    protected TEstadoEstaticoDinamico m_OtrosBichosImpidenMoverme_OtroFuturoEstEstDin = new TEstadoEstaticoDinamico();
    CImpacto OtrosBichosImpidenMoverme_Impacto = new CImpacto();
    TMsgImpacto OtrosBichosImpidenMoverme_MsgImpacto = new TMsgImpacto();
    /// <summary>
    /// Explosions recorded by RecibeExplosion and RecibeExplosionDesdeDummy. Run and BorraVars
    /// empty the set, and MiSav writes five fields of each entry.
    /// </summary>
    protected CDynamicSet<TExplosionAlMotor> m_Explosiones = new CDynamicSet<TExplosionAlMotor>();         //Explosiones que me han hecho mella

    /// <summary>
    /// Run lowers this by one per call while it is positive, never going below zero; Serialise
    /// saves it.
    /// </summary>
    protected int m_uTicksUltimaColision;
    /// <summary>
    /// Two-step position history. Each Run moves the newer sample into m_PosicionAnterior and
    /// stores the body's current position in m_PosicionAnteriorExtra. With the body at A on one Run
    /// and at B on the next, the second Run leaves Anterior = A and Extra = B.
    /// </summary>
    protected TVector3 m_PosicionAnterior;
    protected TVector3 m_PosicionAnteriorExtra;
    /// <summary>
    /// Init(CMsb, CBicho) sets this and m_bDestruyePorColision from MSB keys.
    /// OtrosBichosImpidenMoverme reads both to decide whether a blocking contact sends an impact
    /// message, and to which side.
    /// </summary>
    protected bool m_bEsDestruidoPorColision;     //¿El que me choca me destruye a mí?
    protected bool m_bDestruyePorColision;        //¿Al recibir un choque me destruyo yo?
    protected bool m_bAtropellaSiempre;           //¿Aunque sea en modo SIGILOSO me atropella?

    /// <summary>
    /// Set by Init from TParamsInitMotor.pBicho and cleared by BorraVars. Most methods below
    /// dereference it without a null check, so they need a successful Init first.
    /// </summary>
    public CBicho m_pBicho;                         //Bicho al que corresponde este motor

    /// <summary>
    /// BorraVars, and with it every Serialise read, leaves this null. The cylindrical, punctual and
    /// polygon scrape paths call it directly, so it must be assigned before they run.
    /// </summary>
    protected FN_SECTOR_CRITERIA m_pFCriterioSectorValido;  //Cada motor debe inicializar este campo, con las condiciones de validez que debe tener un sector para que el motor se pueda ir a él.

    /// <summary>
    /// Visit stamp, compared with the shared counter m_uNumVisitaMotor. ResetVisitaMotores bumps
    /// the counter, which makes every motor unvisited at once, and VisitaMotor copies the counter
    /// in. OtrosBichosImpidenMoverme uses this to push at most once per round per motor.
    /// </summary>
    private uint m_uNumVisita;                      //Para evitar dar vueltas en los choques
    private static uint m_uNumVisitaMotor = 0;      //Para evitar dar vueltas en los choques

    /// <summary>
    /// Created by InitZonaAvisoAtropello and dropped by EndZonaAvisoAtropello or BorraVars. It
    /// stays null whenever the zone's Init fails.
    /// </summary>
    private CZonaAvisoAtropello m_pZonaAvisoAtropello;
    /// <summary>
    /// Bodies collected by RecibeColisionPeatones and RecibeColisionNoPeatones since the last Run;
    /// m_ColisionesVolsEspeciales does the same for special volumes. Run, LiberaVars and BorraVars
    /// empty all three.
    /// </summary>
    CDynamicSet<CBicho> m_ColisionesPeatones = new CDynamicSet<CBicho>();
    CDynamicSet<CBicho> m_ColisionesNoPeatones = new CDynamicSet<CBicho>();
    CDynamicSet<TVolColEspecial> m_ColisionesVolsEspeciales = new CDynamicSet<TVolColEspecial>();

    /// <summary>
    /// Key words and their game-turn ticks from the last two RecibeEstadoTeclas calls: the Antiguo
    /// fields hold the previous call and the Actual fields the latest. The Estaba* tests read the
    /// old word and the EstaActiva* tests read the new one.
    /// </summary>
    protected uint m_uAntiguoEstadoTeclas;
    protected uint m_uActualEstadoTeclas;
    protected uint m_uTickAntiguoEstadoTeclas;
    protected uint m_uTickActualEstadoTeclas;
    /// <summary>
    /// Hold-reverse flag with its countdown. RecibeEstadoTeclas sets the flag when the brake is
    /// released straight into a turn, and sets the counter to 2 on every turn. Under key control,
    /// Run lowers the counter and clears the flag at 0, so two Runs without a turn key end the
    /// hold.
    /// </summary>
    protected bool m_bMantenerMovimientoHaciaAtras;
    protected uint m_uCntrMantenerMovimientoHaciaAtras;


    /// <summary>
    /// Only m_bOk is set here. Every other field keeps its C# default until Init runs BorraVars.
    /// </summary>
    public CMotor()
    {
        //Vacía los datos
        m_bOk = false;
    }

    public virtual int Init(TParamsInitMotor Params)
    {
        // End runs first, so a second Init drops the zone and collision sets left by the previous
        // one. End does nothing on a motor that isn't ok.
        End();
        //Teóricamente debería estar de sobra el "BorraVars()" si el "End()" funciona bien;
        //Pero por segura, cuando menos durante un tiempo
        BorraVars();

        // Without a body nothing is bound and m_bOk stays false, so the method returns 1.
        if (Params.pBicho != null)
        {
            //Copia los parámetros
            SetEstadoPublico(CMotor.TEstado.ST_SIN_HACER_NADA);

            m_pBicho = Params.pBicho;

            // When the body exists but isn't ok, the history stays at the zero vectors BorraVars
            // wrote, yet the motor is still marked ok below.
            if (m_pBicho != null && m_pBicho.IsOk())
            {
                m_PosicionAnterior = m_pBicho.m_DescPos.Posicion;
                m_PosicionAnteriorExtra = m_pBicho.m_DescPos.Posicion;
            }

            m_bOk = true;
        }

        // 0 means success and 1 failure, the convention Init(CMsb, CBicho) tests.
        if (m_bOk == false)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    public virtual int Init(CMsb pMsb, CBicho pBicho)
    {
        int uRes;
        TParamsInitMotor Params = new TParamsInitMotor(pBicho);

        // This is a virtual call, so an override of the TParamsInitMotor overload runs here and
        // decides uRes.
        uRes = Init(Params);

        // The warning zone is built only after a successful Init, because it sets
        // FL_MOTOR_ZONAAVISO in flags that Init has just cleared.
        if (uRes == 0)
        {
            InitZonaAvisoAtropello(pMsb);
        }

        int nReg;

        // Both switches are read even when Init failed, so pMsb must be valid either way. Only a
        // value of exactly 1 turns a switch on: a missing key yields the default 0, and 2 also
        // gives false.
        nReg = pMsb.FindKeyedInt("DESTRUYE_POR_COLISION", 0);

        m_bDestruyePorColision = (nReg == 1);

        nReg = pMsb.FindKeyedInt("DESTRUIBLE_POR_COLISION", 0);

        m_bEsDestruidoPorColision = (nReg == 1);

        return uRes;
    }

    public virtual void End()
    {
        // The m_bOk guard makes a repeated End harmless. LiberaVars drops the zone and empties the
        // collision sets; m_pBicho and the other fields keep their values until the next
        // BorraVars.
        if (IsOk() == true)
        {
            LiberaVars();

            m_bOk = false;
        }
    }

    public virtual bool IsOk()
    {
        return m_bOk;
    }

	//----------------------------------------------------------------
	//Run
	//----------------------------------------------------------------
	public virtual void Run()
	{
		// The history moves only while the body is ok. With a null or failed body, both samples
		// keep their last values.
		if (m_pBicho != null && m_pBicho.IsOk())
		{
			m_PosicionAnterior = m_PosicionAnteriorExtra;
			m_PosicionAnteriorExtra = m_pBicho.m_DescPos.Posicion;
		}

        if (m_uTicksUltimaColision > 0)
        {
            m_uTicksUltimaColision--;
        }

        // Explosions and collisions last one Run. Anything received since the previous Run is
        // discarded here, so it is visible only until this call.
        m_Explosiones.Vacia();

        // Las colisiones se limpian en cada frame
        VaciaConjuntoColisiones();
		// Counts down only under key control. For example, a turn key sets the counter to 2. With
		// no further turn key, the next Run leaves 1, and the one after reaches 0 and clears
		// m_bMantenerMovimientoHaciaAtras.
		if ((GetFlags() & (uint)FlagsMotor.FL_MOTOR_KEYCONTROL) != 0 && m_uCntrMantenerMovimientoHaciaAtras > 0)
		{
			if (--m_uCntrMantenerMovimientoHaciaAtras == 0)
			{
				m_bMantenerMovimientoHaciaAtras = false;
			}
		}
    }

	public const uint TIPO_MOTOR_PUNTOS = 6;		//m_uTipoMotor de CMotorPuntos

	//----------------------------------------------------------------
	//GetTipoMotor
	//----------------------------------------------------------------
	public uint GetTipoMotor()
	{
		return m_uTipoMotor;
	}

	//-------------------------------------------------------------------
	//GetEstado
	//-------------------------------------------------------------------
	public virtual TEstado GetEstado()
	{
		return m_EstadoPublico;
	}

	//-------------------------------------------------------------------
	//SetVel
	//-------------------------------------------------------------------
	public virtual void SetVel(float fVel)
	{
	}

	//-------------------------------------------------------------------
	//GotoVel
	//-------------------------------------------------------------------
	public virtual void GotoVel(TVector3 Pos, float fVel, uint Flags)
	{
	}

	//-------------------------------------------------------------------
	//GotoBuscador
	//-------------------------------------------------------------------
	public virtual void GotoBuscador(TVector3 Pos, TPared pPar, float fVel,
		TVector3 pSiguientePunto, uint Flags)
	{
	}

	//-------------------------------------------------------------------
	//GotoVehiculo
	//-------------------------------------------------------------------
	public virtual void GotoVehiculo(TVector3 Pos, float fVel, bool bMovimientoFluido = false)
	{

	}

	//-------------------------------------------------------------------
	//GotoAnimal
	//-------------------------------------------------------------------
	public virtual void GotoAnimal(TVector3 Pos, float fVel)
	{

	}

	//-------------------------------------------------------------------
	//GotoVelEsquiv
	//-------------------------------------------------------------------
	public virtual void GotoVelEsquiv(TVector3 Pos, float fVel, uint Flags)
	{
	}

	//-------------------------------------------------------------------
	//GotoBuscEsquiv
	//-------------------------------------------------------------------
	public virtual void GotoBuscEsquiv(TVector3 Pos, TPared pPar, float fVel,
		TVector3 pSiguientePunto, uint Flags, int iTramoPared = -1)
	{
	}

	//-------------------------------------------------------------------
	//Goto
	//-------------------------------------------------------------------
	public virtual void Goto(TVector3 Pos)
	{
	}

	//-------------------------------------------------------------------
	//GotoMina
	//-------------------------------------------------------------------
	public virtual void GotoMina(TVector3 Pos, float fVel)
	{
	}

	//-------------------------------------------------------------------
	//Goto3D
	//-------------------------------------------------------------------
	public virtual void Goto3D(TVector3 Pos, float fVel, uint Flags)
	{
	}

	//-------------------------------------------------------------------
	//GotoBuscador3D
	//-------------------------------------------------------------------
	public virtual void GotoBuscador3D(TVector3 Pos, TPared pPared,
		float fVel, uint Flags)
	{
	}

	//-------------------------------------------------------------------
	//SetPosRailes
	//-------------------------------------------------------------------
	public virtual void SetPosRailes(TRailArista pArista, float fParam, bool bSentidoDefecto)
	{
	}

	//-------------------------------------------------------------------
	//SetPosRailesAsociada
	//-------------------------------------------------------------------
	public virtual void SetPosRailesAsociada(TVector3 pPos, TSector pSector, TAngulo Angulo)
	{
	}

	//-------------------------------------------------------------------
	//GotoRailes
	//-------------------------------------------------------------------
	public virtual void GotoRailes(float fDestParam, float fVel)
	{
	}

	//-------------------------------------------------------------------
	//GotoRailesBuscador
	//-------------------------------------------------------------------
	public virtual void GotoRailesBuscador(TRailNodo pNodo, TRailArista pDestArista, float fVel)
	{
	}

	//-------------------------------------------------------------------
	//SalteDeSectorPuerta
	//-------------------------------------------------------------------
	public virtual void SalteDeSectorPuerta(TSector pSectorDestino)
	{
	}

	//-------------------------------------------------------------------
	//DerribaPuerta
	//-------------------------------------------------------------------
	public virtual void DerribaPuerta(CBicho pPuerta)
	{
	}

	//----------------------------------------------------------------
	//Para
	//----------------------------------------------------------------
	public virtual void Para()
	{
	}

    //----------------------------------------------------------------
    //Frena
    //----------------------------------------------------------------
    public virtual void Frena()
    {
    }

    //----------------------------------------------------------------
    //Escala
    //----------------------------------------------------------------
    public virtual void Escala(TPared pPared)
    {
    }

    //----------------------------------------------------------------
    //Escala
    //----------------------------------------------------------------
    public virtual void Escala(CBicho pEscala, bool bSubidaAutomatica = false, float fVel = -1.0f)
    {
    }

    //----------------------------------------------------------------
    //EscalaDesdeAcceso
    //----------------------------------------------------------------
    public virtual void EscalaDesdeAcceso(CBicho pAccesoEscala, float fVel = -1.0f)
    {
    }

    //----------------------------------------------------------------
    //Sube
    //----------------------------------------------------------------
    public virtual void Sube()
    {
    }

    //----------------------------------------------------------------
    //Baja
    //----------------------------------------------------------------
    public virtual void Baja()
    {
    }

    //----------------------------------------------------------------
    //DejaDeEscalar
    //----------------------------------------------------------------
    public virtual void DejaDeEscalar()
    {
    }

    //----------------------------------------------------------------
    //SubeParaAsomarte
    //----------------------------------------------------------------
    public virtual void SubeParaAsomarte()
    {
    }

    //----------------------------------------------------------------
    //EscalaGancho
    //----------------------------------------------------------------
    public virtual void EscalaGancho(CBicho pGancho, bool bSubidaAutomatica = false)
    {
    }

    //----------------------------------------------------------------
    //SubePorGancho
    //----------------------------------------------------------------
    public virtual void SubePorGancho()
    {
    }

    //----------------------------------------------------------------
    //BajaPorGancho
    //----------------------------------------------------------------
    public virtual void BajaPorGancho()
    {
    }

    //----------------------------------------------------------------
    //DejaDeEscalarGancho
    //----------------------------------------------------------------
    public virtual void DejaDeEscalarGancho()
    {
    }

    //-------------------------------------------------------------------
    //IntentaNoMetarLosPiesEnParedes
    //-------------------------------------------------------------------
    public virtual void IntentaNoMetarLosPiesEnParedes()
    {
    }

    //----------------------------------------------------------------
    //Encaramate
    //----------------------------------------------------------------
    public virtual void Encaramate(TPared pPared, TVector3 pPosIni, TVector3 pPosFin)
    {
    }

    //-------------------------------------------------------------------
    //PegateAFachada
    //-------------------------------------------------------------------
    public virtual void PegateAFachada(CFachada pFachada)
    {
    }

    //-------------------------------------------------------------------
    //PegateAFachadaDesdeAgua
    //-------------------------------------------------------------------
    public virtual void PegateAFachadaDesdeAgua(CFachada pFachada)
    {
    }

    //-------------------------------------------------------------------
    //PegateAEscalaDesdeAgua
    //-------------------------------------------------------------------
    public virtual void PegateAEscalaDesdeAgua(CBicho pEscala, bool bSubidaAutomatica = false)
    {
    }

    //-------------------------------------------------------------------
    //DespegateDeFachada
    //-------------------------------------------------------------------
    public virtual int DespegateDeFachada()
    {
        // Returns 1, the value Init uses for failure.
        return 1;
    }

    //-------------------------------------------------------------------
    //GotoFachada
    //-------------------------------------------------------------------
    public virtual void GotoFachada(TVector3 pPos)
    {
    }

    //-------------------------------------------------------------------
    //GotoBuscadorFachada
    //-------------------------------------------------------------------
    public virtual void GotoBuscadorFachada(TVector3 pPos, CFachada pNewFachada,
        TVector3 pPosAlAcabar, bool bAnim)
    {
    }

    //-------------------------------------------------------------------
    //EscalaHaciaArriba
    //-------------------------------------------------------------------
    public virtual void EscalaHaciaArriba()
    {
    }

    //-------------------------------------------------------------------
    //EscalaHaciaAbajo
    //-------------------------------------------------------------------
    public virtual void EscalaHaciaAbajo()
    {
    }

    //-------------------------------------------------------------------
    //CuelatePorVentanaDesdeFachada
    //-------------------------------------------------------------------
    public virtual void CuelatePorVentanaDesdeFachada(CBicho pVentana)
    {
    }

    //-------------------------------------------------------------------
    //EncaramateAVallaDesdeFachada
    //-------------------------------------------------------------------
    public virtual void EncaramateAVallaDesdeFachada(CBicho pValla)
    {
    }

    //-------------------------------------------------------------------
    //EncaramateACanalonDesdeFachada
    //-------------------------------------------------------------------
    public virtual void EncaramateACanalonDesdeFachada(CCable pCable)
    {
    }

    //-------------------------------------------------------------------
    //SalDeFachadaPorArriba
    //-------------------------------------------------------------------
    public virtual void SalDeFachadaPorArriba()
    {
    }

    //-------------------------------------------------------------------
    //PegateAFachadaPorArriba
    //-------------------------------------------------------------------
    public virtual void PegateAFachadaPorArriba(CFachada pFachada)
    {
    }

    //-------------------------------------------------------------------
    //CuelatePorVentanaHastaFachada
    //-------------------------------------------------------------------
    public virtual void CuelatePorVentanaHastaFachada(CBicho pVentana)
    {
    }

    //-------------------------------------------------------------------
    //CuelatePorVentanaDesdeCable
    //-------------------------------------------------------------------
    public virtual void CuelatePorVentanaDesdeCable(CBicho pVentana)
    {
    }

    //-------------------------------------------------------------------
    //SaltaVallaHastaFachada
    //-------------------------------------------------------------------
    public virtual void SaltaVallaHastaFachada(CBicho pValla)
    {
    }

    //-------------------------------------------------------------------
    //AnulaOrdenFachadaPorGoto
    //-------------------------------------------------------------------
    public virtual void AnulaOrdenFachadaPorGoto()
    {
    }

    //-------------------------------------------------------------------
    //AnulaOrdenFachadaPorGotoBuscador
    //-------------------------------------------------------------------
    public virtual void AnulaOrdenFachadaPorGotoBuscador()
    {
    }

    //-------------------------------------------------------------------
    //Descuelgate
    //-------------------------------------------------------------------
    public virtual void Descuelgate()
    {
    }

    //-------------------------------------------------------------------
    //SueltameComoCadaverPorVentana
    //-------------------------------------------------------------------
    public virtual void SueltameComoCadaverPorVentana(CBicho pVentana)
    {
    }

    //-------------------------------------------------------------------
    //CaeSobreAguaDesdeEscala
    //-------------------------------------------------------------------
    public virtual void CaeSobreAguaDesdeEscala(bool bChapotear)
    {
    }

    //-------------------------------------------------------------------
    //SaltaPorTransfer
    //-------------------------------------------------------------------
    public virtual void SaltaPorTransfer(CBicho pTransfer)
    {
    }

    //-------------------------------------------------------------------
    //SaltaPorTransferImpulsado
    //-------------------------------------------------------------------
    public virtual void SaltaPorTransferImpulsado(CBicho pTrans)
    {
    }

    //-------------------------------------------------------------------
    //SaltaPorTransferHastaCanalon
    //-------------------------------------------------------------------
    public virtual void SaltaPorTransferHastaCanalon(CBicho pTrans)
    {
    }

    //-------------------------------------------------------------------
    //SaltaPorTransferHastaCable
    //-------------------------------------------------------------------
    public virtual void SaltaPorTransferHastaCable(CBicho pTrans)
    {
    }

    //-------------------------------------------------------------------
    //SaltaPorTransferHastaEscala
    //-------------------------------------------------------------------
    public virtual void SaltaPorTransferHastaEscala(CBicho pTrans)
    {
    }

    //-------------------------------------------------------------------
    //SaltaPorTransferHastaGancho
    //-------------------------------------------------------------------
    public virtual void SaltaPorTransferHastaGancho(CBicho pTrans)
    {
    }

    //-------------------------------------------------------------------
    //SaltaPorAcantilado
    //-------------------------------------------------------------------
    public virtual void SaltaPorAcantilado(TPared pPared)
    {
    }

    //-------------------------------------------------------------------
    //SueltaCanalon
    //-------------------------------------------------------------------
    public virtual void SueltaCanalon()
    {
    }

    //-------------------------------------------------------------------
    //VuelveAVentanaDesdeCanalon
    //-------------------------------------------------------------------
    public virtual void VuelveAVentanaDesdeCanalon(CBicho pVentana)
    {
    }

    //-------------------------------------------------------------------
    //CuelatePorVentana
    //-------------------------------------------------------------------
    public virtual void CuelatePorVentana(CBicho pTransfer)
    {
    }

    //-------------------------------------------------------------------
    //SaltaPorTransferDesdeCable
    //-------------------------------------------------------------------
    public virtual void SaltaPorTransferDesdeCable(CBicho pTrans)
    {
    }
    //-------------------------------------------------------------------
    //CogePosteDesdeCable
    //-------------------------------------------------------------------
    public virtual void CogePosteDesdeCable(CBicho pPoste)
    {
    }

    //-------------------------------------------------------------------
    //IntentaExpulsarPorVentana
    //-------------------------------------------------------------------
    public virtual void IntentaExpulsarPorVentana()
    {
    }

    //-------------------------------------------------------------------
    //MueveteConCableGarfio
    //-------------------------------------------------------------------
    public virtual void MueveteConCableGarfio(TDescriptorPosicion pDescPosDestino,
        TDescriptorPosicion pDescPosGarfio)
    {
    }

    //-------------------------------------------------------------------
    //SueltaCableGarfio
    //-------------------------------------------------------------------
    public virtual void SueltaCableGarfio()
    {
    }

    //-------------------------------------------------------------------
    //CalculaDesplazamientoCayendoEnParacaidas
    //-------------------------------------------------------------------
    public virtual void CalculaDesplazamientoCayendoEnParacaidas()
    {
    }

    //-------------------------------------------------------------------
    //SaltaPorTrampolin
    //-------------------------------------------------------------------
    public virtual void SaltaPorTrampolin(CBicho pTrampolin)
    {
    }

    //-------------------------------------------------------------------
    //SetDerribandoPuerta
    //-------------------------------------------------------------------
    public virtual void SetDerribandoPuerta()
    {
    }

    //-------------------------------------------------------------------
    //GetCableGarfio
    //-------------------------------------------------------------------
    public virtual CLineaColision GetCableGarfio()
    {
        // Null is the base answer; a CLineaColision comes back only from a motor that supplies
        // one.
        return null;
    }

    //-------------------------------------------------------------------
    //SaltaValla
    //-------------------------------------------------------------------
    public virtual void SaltaValla(CAreaValla pAreaValla)
    {
    }
    //-------------------------------------------------------------------
    //SaltaValla
    //-------------------------------------------------------------------
    public virtual void SaltaValla(CBicho pValla)
    {
    }

    //-------------------------------------------------------------------
    //SaltaVallaBuscador
    //-------------------------------------------------------------------
    public virtual void SaltaVallaBuscador(CBicho pValla, TVector3 PosIni, TVector3 PosFin)
    {
    }
    //-------------------------------------------------------------------
    //TirateAlAgua
    //-------------------------------------------------------------------
    public virtual void TirateAlAgua(TVector3 Pos, TSector pSector, TAngulo Angulo)
    {
	}

	//-------------------------------------------------------------------
	//Zambullete
	//-------------------------------------------------------------------
	public virtual void Zambullete(TVector3 Pos, TSector pSector, TAngulo Angulo)
	{
	}

	//-------------------------------------------------------------------
	//ZambulleteBuscador
	//-------------------------------------------------------------------
	public virtual void ZambulleteBuscador(TVector3 pSrcPos, TSector pSrcSector, TAngulo pSrcAngulo,
		TVector3 pDestPos, TSector pDestSector, TAngulo pDestAngulo, bool bConAnim = true)
	{
	}

	//-------------------------------------------------------------------
	//PasaCable
	//-------------------------------------------------------------------
	public virtual void PasaCable(CCable pCable)
	{
	}
	public virtual void PasaCable(CBicho pAccesoCable)		//La llamada desde el cálculo de ruta
	{
	}

	//-------------------------------------------------------------------
	//TrepaHastaCable
	//-------------------------------------------------------------------
	public virtual void TrepaHastaCable(CBicho pAccesoCable)
	{
	}

	//-------------------------------------------------------------------
	//GotoCable
	//-------------------------------------------------------------------
	public virtual void GotoCable(TVector3 Pos)
	{
	}

	//-------------------------------------------------------------------
	//GotoPosCable
	//-------------------------------------------------------------------
	public virtual void GotoPosCable(TVector3 Pos)
	{
	}

	//-------------------------------------------------------------------
	//SueltaCable
	//-------------------------------------------------------------------
	public virtual void SueltaCable(bool bPuedesBucear = true)
	{
	}

	//-------------------------------------------------------------------
	//GotoDeLado
	//-------------------------------------------------------------------
	public virtual void GotoDeLado(TVector3 Pos, float fVel)
	{
	}

	//-------------------------------------------------------------------
	//PegateAPared
	//-------------------------------------------------------------------
	public virtual void PegateAPared(TPared pPared)
	{
	}

	//-------------------------------------------------------------------
	//DespegatePared
	//-------------------------------------------------------------------
	public virtual void DespegatePared()
	{
	}

	//-------------------------------------------------------------------
	//GotoPegadoPared
	//-------------------------------------------------------------------
	public virtual void GotoPegadoPared(TVector3 Destino)
	{
	}

	//-------------------------------------------------------------------
	//TrepaPorPoste
	//-------------------------------------------------------------------
	public virtual void TrepaPorPoste(CBicho pPoste, bool bEnganchateACable = false)
	{
	}

	//-------------------------------------------------------------------
	//SubePoste
	//-------------------------------------------------------------------
	public virtual void SubePoste(bool bEnganchateACable)
	{
	}

	//-------------------------------------------------------------------
	//BajaPoste
	//-------------------------------------------------------------------
	public virtual void BajaPoste()
	{
	}

	//-------------------------------------------------------------------
	//SueltaPoste
	//-------------------------------------------------------------------
	public virtual void SueltaPoste()
	{
	}

	//-------------------------------------------------------------------
	//ApostateEnPoste
	//-------------------------------------------------------------------
	public virtual void ApostateEnPoste()
	{
	}

	//-------------------------------------------------------------------
	//DesapostateDePoste
	//-------------------------------------------------------------------
	public virtual void DesapostateDePoste()
	{
	}

	//-------------------------------------------------------------------
	//EnganchateEsquina
	//-------------------------------------------------------------------
	public virtual void EnganchateEsquina(TPared pPared, bool bIzquierda, uint uSecAsomarse,
		uint uSecEsconderse, uint uSecAsomado, uint uSecEscondido)
	{
	}

	//-------------------------------------------------------------------
	//AsomateEsquina
	//-------------------------------------------------------------------
	public virtual void AsomateEsquina()
	{
	}

	//-------------------------------------------------------------------
	//EscondeteEsquina
	//-------------------------------------------------------------------
	public virtual void EscondeteEsquina()
	{
	}

	//-------------------------------------------------------------------
	//DesenganchateEsquina
	//-------------------------------------------------------------------
	public virtual void DesenganchateEsquina()
	{
	}

	//-------------------------------------------------------------------
	//GotoPuntoNum
	//-------------------------------------------------------------------
	public virtual void GotoPuntoNum(int iEsc)
	{
	}

	//----------------------------------------------------------------
	//Transfer
	//----------------------------------------------------------------
	public virtual bool Transfer(TSector pDestino, TVector3 Posicion, TAngulo Angulo,
        bool bAnimar, CBicho.TEstadoFisico EstFisDest = CBicho.TEstadoFisico.FST_NINGUNO)
    {
        // False means no transfer happened. Without its own Transfer, a motor refuses every
        // destination.
        return false;
    }

    //----------------------------------------------------------------
    //Teleport
    //----------------------------------------------------------------
    //
    //La direferncia con respecto a transfer y esto es que en principio
    //el teleport se ejecuta aunque el destino sea imvalido
    //(dentro de paredes, paredes no atravesables, etc.). Esto apra evitar,
    //por ejemplo, que se quede entre paredes un bicho que es teleportado.
    public virtual bool Teleport(TSector pDestino, TVector3 Posicion, TAngulo Angulo, bool bAnimar)
    {
        // The base version places nothing and reports false, like Transfer.
        return false;
    }

    //------------------------------------------------------------------
    //Autotransfer
    //------------------------------------------------------------------
    public virtual void Autotransfer()
    {
    }

    //----------------------------------------------------------------
    //SetVolColisionYZonaSel
    //----------------------------------------------------------------
    public virtual void SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura IndicePostura)
    {
    }

    //----------------------------------------------------------------
    //RestauraVolColisionYZonaSel
    //----------------------------------------------------------------
    public virtual void RestauraVolColisionYZonaSel()
    {
    }

    //-------------------------------------------------------------------
    //Emerge
    //-------------------------------------------------------------------
    public virtual void Emerge(TVector3 Pos, int iEscenarioNadar)
    {
    }

    //-------------------------------------------------------------------
    //SubeAProfundidadDePeriscopio
    //-------------------------------------------------------------------
    public virtual void SubeAProfundidadDePeriscopio()
    {
    }

    //-------------------------------------------------------------------
    //SetModoNadar
    //-------------------------------------------------------------------
    public virtual void SetModoNadar()
    {
    }

    //-------------------------------------------------------------------
    //SetModoNadar
    //-------------------------------------------------------------------
    public virtual void SetModoNadar(ref TVector3 Pos, int iEscenarioNadar)
    {
    }

    //-------------------------------------------------------------------
    //SetModoBucear
    //-------------------------------------------------------------------
    public virtual void SetModoBucear(TVector3 Pos, int iEscen, float fVelZ = 0.0f)
    {
    }

    //-------------------------------------------------------------------
    //SetModoAndar
    //-------------------------------------------------------------------
    public virtual void SetModoAndar()
    {
    }

    //-------------------------------------------------------------------
    //SetModoAndarDirectamente
    //-------------------------------------------------------------------
    public virtual void SetModoAndarDirectamente(TVector3 Pos, int iEscenarioAndar)
    {
    }

    //-------------------------------------------------------------------
    //SetModoAgachado
    //-------------------------------------------------------------------
    public virtual void SetModoAgachado()
    {
    }

    //-------------------------------------------------------------------
    //SetModoAgacharseDirectamente
    //-------------------------------------------------------------------
    public virtual void SetModoAgacharseDirectamente(TVector3 Pos, int iEscenarioAgacharse)
    {
    }

    //-------------------------------------------------------------------
    //SetModoLlevandoAlgo
    //-------------------------------------------------------------------
    public virtual void SetModoLlevandoAlgo(VariacionLlevandoAlgo Algo)
    {
    }

    //-------------------------------------------------------------------
    //SetSumergirse
    //-------------------------------------------------------------------
    public virtual void SetSumergirse(bool bSum)
    {
    }

    //-------------------------------------------------------------------
    //GetSumergirse
    //-------------------------------------------------------------------
    public virtual bool GetSumergirse()
    {
        return false;
    }

    //-------------------------------------------------------------------
    //SetModoEstadoFisico
    //-------------------------------------------------------------------
    public virtual void SetModoEstadoFisico(CBicho.TEstadoFisico EstadoFisico, CBicho pVentana = null)
    {
    }

    //-------------------------------------------------------------------
    //SetModoEstadoFisicoInstantaneo
    //-------------------------------------------------------------------
    public virtual void SetModoEstadoFisicoInstantaneo(CBicho.TEstadoFisico EstadoFisico, CBicho pVentana = null)
    {
    }


    //-------------------------------------------------------------------
    //SetVariacionModoAndar
    //-------------------------------------------------------------------
    public virtual void SetVariacionModoAndar(uint uTip)
    {
    }

	//-------------------------------------------------------------------
	//SetApartable
	//-------------------------------------------------------------------
	public virtual void SetApartable(bool bApart)
	{
	}

	//-------------------------------------------------------------------
	//SetNoEmpujarA
	//-------------------------------------------------------------------
	public virtual void SetNoEmpujarA(CBicho pBicho)
	{
	}

	//-------------------------------------------------------------------
	//SetVelGiro
	//-------------------------------------------------------------------
	public virtual void SetVelGiro(TAngulo Ang)
	{
	}

	//-------------------------------------------------------------------
	//SetVelGiro
	//-------------------------------------------------------------------
	public virtual void SetVelGiro(float Ang)
	{
		// Converts degrees with TAngulo.MakeAnguloGrados and forwards to the virtual TAngulo
		// overload, so a motor need only override that one. SetVelGiro(90.0f) arrives there as a
		// 90 degree TAngulo.
		SetVelGiro(TAngulo.MakeAnguloGrados(Ang));
	}

	//-------------------------------------------------------------------
	//Gira
	//-------------------------------------------------------------------
	public virtual void Gira(TAngulo Ang)
	{
	}

	//-------------------------------------------------------------------
	//Gira
	//-------------------------------------------------------------------
	public virtual void Gira(TAngulo Ang, TipoGiro TGiro)
	{
	}

	//-------------------------------------------------------------------
	//GiraEnHabHastaEncararPunto
	//-------------------------------------------------------------------
	public virtual void GiraEnHabHastaEncararPunto(TVector3 pPos, TipoGiro TGiro)
	{
	}

	//-------------------------------------------------------------------
	//GiraEnHab
	//-------------------------------------------------------------------
	public virtual void GiraEnHab(TAngulo aAng, TipoGiro TGiro)
	{
	}

	//-------------------------------------------------------------------
	//Pausa
	//-------------------------------------------------------------------
	public virtual void Pausa()
	{
	}

	//-------------------------------------------------------------------
	//Despausa
	//-------------------------------------------------------------------
	public virtual void Despausa()
	{
	}

	//----------------------------------------------------------------
	//BegControl
	//----------------------------------------------------------------
	public virtual bool BegControl(float fVelNormal, float fVelTurbo, TAngulo VelGiro)
	{
		// Reorders the arguments into the five-parameter overload, leaving the super-turbo and
		// reverse speeds at their default 0.0f. Because that overload is virtual, a motor's own
		// version receives the call.
		return BegControl(VelGiro, fVelNormal, fVelTurbo);
	}

	//----------------------------------------------------------------
	//BegControl
	//----------------------------------------------------------------
	public virtual bool BegControl(TAngulo VelGiro, float fVelNormal, float fVelTurbo, float fVelSuperTurbo = 0.0f, float fVelMarchaAtras = 0.0f)
	{
		// False means key control was not taken. BegControlTeclas below holds the shared setup
		// that a motor's version can call.
		return false;
	}


	//----------------------------------------------------------------
	//RecibeEstadoTeclas
	//----------------------------------------------------------------
	public void RecibeEstadoTeclas(uint uTeclasPulsadas)
	{
		m_uAntiguoEstadoTeclas = m_uActualEstadoTeclas;
		m_uActualEstadoTeclas = uTeclasPulsadas;

		m_uTickAntiguoEstadoTeclas = m_uTickActualEstadoTeclas;
		// Ticks come from the game's turn counter, so the brake-release test below measures how
		// many turns passed between two calls.
		m_uTickActualEstadoTeclas = (uint)Globals.g_pJuego.GetVueltaPartida();

		// Turbo and super-turbo are handled independently, so both handlers run when both bits are
		// set.
		if ((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_TURBO) != 0)
		{
			KeyTurbo();
		}
		if ((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_SUPERTURBO) != 0)
		{
			KeySuperTurbo();
		}
		// Opposing pairs cancel. With both the accelerate and brake bits set, neither KeyAcelera
		// nor KeyFrena runs, and the same holds for left/right and up/down below.
		if (((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_ACELERA) != 0) && ((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_FRENA) == 0))
		{
			KeyAcelera();
		}
		if (((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_FRENA) != 0) && ((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_ACELERA) == 0))
		{
			KeyFrena();
		}
		if (((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_IZQUIERDA) != 0) && ((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_DERECHA) == 0))
		{
			// Sets the hold when the previous call had the brake alone, this call doesn't, and the
			// two calls are at most one turn apart. For example, brake at turn 100 then left only
			// at turn 101 gives 101 − 100 = 1, so the flag is set; left at turn 102 gives 2, so it
			// isn't. The subtraction is unsigned, so an older tick greater than the newer one
			// yields a huge value and fails.
			if (EstabaActivaKeyFrena() && !EstaActivaKeyFrena() && m_uTickActualEstadoTeclas - m_uTickAntiguoEstadoTeclas <= 1)
			{
				m_bMantenerMovimientoHaciaAtras = true;
			}
			// Every turn key re-arms the counter to 2, whether or not the hold was set, so Run
			// keeps an existing hold alive while turn keys keep arriving.
			m_uCntrMantenerMovimientoHaciaAtras = 2;
			KeyIzquierda();
		}
		if (((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_DERECHA) != 0) && ((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_IZQUIERDA) == 0))
		{
			// Same release test as the left branch, so either turn direction can start the hold.
			if (EstabaActivaKeyFrena() && !EstaActivaKeyFrena() && m_uTickActualEstadoTeclas - m_uTickAntiguoEstadoTeclas <= 1)
			{
				m_bMantenerMovimientoHaciaAtras = true;
			}
			m_uCntrMantenerMovimientoHaciaAtras = 2;
			KeyDerecha();
		}
		if (((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_ARRIBA) != 0) && ((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_ABAJO) == 0))
		{
			KeyArriba();
		}
		if (((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_ABAJO) != 0) && ((uTeclasPulsadas & (uint)TTeclasPulsadas.MOTOR_KEY_ARRIBA) == 0))
		{
			KeyAbajo();
		}
		// Releasing both turn keys, or pressing both so that neither counts as active, drops the
		// hold at once instead of waiting for Run's countdown.
		if (!EstaActivaKeyDerecha() && !EstaActivaKeyIzquierda())
		{
			m_bMantenerMovimientoHaciaAtras = false;
		}
	}

    //----------------------------------------------------------------
    //EndControl
    //----------------------------------------------------------------
    public virtual bool EndControl()
    {
        //Actuamos sólo si estamos en KeyControl
        bool bRes = false;		//No tenía control por teclas

        // Only clears FL_MOTOR_KEYCONTROL; the key history stays until BegControlTeclas resets it
        // on the next start. Returns true only when control was actually on.
        if ((GetFlags() & (uint)FlagsMotor.FL_MOTOR_KEYCONTROL) != 0)
        {
            DesactivaFlags((uint)FlagsMotor.FL_MOTOR_KEYCONTROL);
            bRes = true;
        }

        return bRes;
    }

    //------------------------------------------------------------------------
    //BorraFisica
    //------------------------------------------------------------------------
    public virtual void BorraFisica()
    {
    }

    //-----------------------------------------------------------------
    //Muerete
    //-----------------------------------------------------------------
    public virtual void Muerete()
    {
    }

    //-------------------------------------------------------------------
    //MuereteDesdeGlobo
    //-------------------------------------------------------------------
    public virtual void MuereteDesdeGlobo()
    {
    }

    //-------------------------------------------------------------------
    //EresEmpujado
    //-------------------------------------------------------------------
    public virtual void EresEmpujado(CBicho pEmpujador, float fFuerza)
    {
    }

    //-------------------------------------------------------------------
    //EresArrastrado
    //-------------------------------------------------------------------
    public virtual void EresArrastrado(CBicho pArrastrador, float fFuerza)
    {
    }

    //-------------------------------------------------------------------
    //MuerePorIniciativaPropia
    //-------------------------------------------------------------------
    public void MuerePorIniciativaPropia(bool bMuere)
    {
        // true clears FL_MOTOR_INMORTAL and false sets it, so EsInmortalIniciativaPropia returns
        // the opposite of the last bMuere passed.
        if (bMuere == true)
        {
            DesactivaFlags((uint)FlagsMotor.FL_MOTOR_INMORTAL);
        }
        else
        {
            ActivaFlags((uint)FlagsMotor.FL_MOTOR_INMORTAL);
        }
    }

    //-------------------------------------------------------------------
    //Resucita
    //-------------------------------------------------------------------
    public virtual void Resucita()
    {
    }

    //-------------------------------------------------------------------
    //RecalculaGiroEnExtHab
    //-------------------------------------------------------------------
    public virtual void RecalculaGiroEnExtHab()
    {
    }

    //-------------------------------------------------------------------
    //AvanzaControlPad
    //-------------------------------------------------------------------
    public virtual void AvanzaControlPad(TAngulo AngMundo, float fVelDeseada, bool bCorriendo)
    {
    }

    //-------------------------------------------------------------------
    //AvanzaControlPadFachada
    //-------------------------------------------------------------------
    public virtual void AvanzaControlPadFachada(bool bVertical, bool bAvance)
    {
    }

    /// <summary>
    /// The base body is empty, so a motor that doesn't override it takes no action here.
    /// </summary>
    public virtual void EresFiambreYTeHanSoltado()
    {
    }

    //-------------------------------------------------------------------
    // AnulaInclinacionHumanoSubitamente
    //-------------------------------------------------------------------
    public virtual void AnulaInclinacionHumanoSubitamente()
    {
    }

    //-------------------------------------------------------------------
    //HundeteMuerto
    //-------------------------------------------------------------------
    public virtual void HundeteMuerto()
    {
    }

    //-------------------------------------------------------------------
    //InterrumpeEstadoActual
    //-------------------------------------------------------------------
    public virtual void InterrumpeEstadoActual()
    {
    }

	//-------------------------------------------------------------------
	//EstadoActualEsInterrumpibleYTerminaHorizontal
	//-------------------------------------------------------------------
	public virtual bool EstadoActualEsInterrumpibleYTerminaHorizontal()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//EstadoActualEsInterrumpibleYTerminaEnFachada
	//-------------------------------------------------------------------
	public virtual bool EstadoActualEsInterrumpibleYTerminaEnFachada()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//TropiezaConCable
	//-------------------------------------------------------------------
	public virtual void TropiezaConCable()
	{
	}

	//-------------------------------------------------------------------
	//CompruebaChoqueConLineasRoce
	//-------------------------------------------------------------------
	public void CompruebaChoqueConLineasRoce(TEstadoEstaticoDinamico EstEstDin, TAngulo AndDir, ref TAngulo AngAux)
	{
		// Rotates the candidate state EstEstDin, at most once per call, so that a polygon vertex
		// poking across a nearby scrape line is turned back onto it. The world polygon is built
		// from the body's volume at the candidate position and angle. The cast needs a polygonal
		// volume and throws InvalidCastException otherwise.
		CPolygonRegion2 MyCachePoly = new CPolygonRegion2();
		CVolColision.InitPolyMundo(MyCachePoly, (CVolColisionPoligonal)(m_pBicho.GetVolColision()), EstEstDin.Posicion, EstEstDin.Ang);

		CDynamicSet<CLineaRoce> ListadoLineasRoce = new CDynamicSet<CLineaRoce>(8);

		// Collects scrape lines from the sector's spatial hash within radius 200 of the
		// candidate's XY position, into a set created with room for 8.
		EstEstDin.pSector.GetMapa().GetpHashSector().GetConjuntoLineasRoceCirculo(new TVector2(EstEstDin.Posicion.x, EstEstDin.Posicion.y), 200, ListadoLineasRoce);

		CLineaRoce[] paAux = ListadoLineasRoce.m_paElementos;
		int iElementos = ListadoLineasRoce.Cuenta();
		bool bTengoQueSalirme = false;
		// The loop stops after the first line that produces a rotation, so later lines are not
		// checked in the same call.
		for (int i = 0; i < iElementos && !bTengoQueSalirme; i++)
		{
			CLineaRoce Aux = paAux[i];
			TVector3 P0 = Aux.m_v3P0;
			TVector3 P1 = Aux.m_v3P1;
			TVector2 p0 = Aux.m_v2P0;
			TVector2 p1 = Aux.m_v2P1;

			float fAlturaVolumen = m_pBicho.GetVolColision().GetAltura();

			bool bAplicar = false;
			// An endpoint counts when it is at or above the body's base height, and its z is then
			// taken as the top of the volume. bAplicar becomes true unless that top sums to
			// exactly 0, so a line with both endpoints below the body's base is skipped.
			if (P0.z >= EstEstDin.Posicion.z)
			{
				P0.z = EstEstDin.Posicion.z + fAlturaVolumen;
				if (P0.z != 0.0f) bAplicar = true;
			}
			if (P1.z >= EstEstDin.Posicion.z)
			{
				P1.z = EstEstDin.Posicion.z + fAlturaVolumen;
				if (P1.z != 0.0f) bAplicar = true;
			}

			int iVertexToModify = -1;
			if (bAplicar)
			{
				// RozaConLinea must find exactly one polygon vertex across the line whose two
				// edges both cross the segment. A result of -1 means there is no single poking
				// vertex, and the line is skipped.
				if ((iVertexToModify = RozaConLinea(p0, p1, MyCachePoly)) != -1)
				{
					// The vertex's own scrape direction picks a 75 degree window beside the line.
					// For anticlockwise, the window runs from the p1→p0 direction forward by 75;
					// for clockwise, it runs from the p0→p1 direction back by 75. Only a movement
					// direction AndDir inside that window rotates the body.
					bool bAntiClockwise = ((CVolColisionPoligonal)(m_pBicho.GetVolColision())).VerticeArrascaAntiClockwise((uint)iVertexToModify);

					TAngulo AnguloAnterior = new TAngulo();
					TAngulo AnguloSiguiente = new TAngulo();

					if (bAntiClockwise)
					{
						AnguloAnterior.SetFromVector(p0.x - p1.x, p0.y - p1.y);
						AnguloSiguiente.SetSuma(AnguloAnterior, TAngulo.MakeAnguloGrados(75.0f));
					}
					else
					{
						AnguloSiguiente.SetFromVector(p1.x - p0.x, p1.y - p0.y);
						AnguloAnterior.SetResta(AnguloSiguiente, TAngulo.MakeAnguloGrados(75.0f));
					}
					if (AndDir.EstaEntreDosAngulos(AnguloAnterior, AnguloSiguiente))
					{
						TVector2 VertexModificable = MyCachePoly.GetVertex((uint)iVertexToModify);

						float lambdaAux0 = 0.0f, lambdaAux1 = 0.0f;

						// Radius from the body's position to the offending vertex. Rotating the
						// body about its position moves that vertex along this circle, so the
						// circle's crossings with the line are where the vertex can land on it.
						float fModVertex = GlobalMembers.ModVector(new TVector2(VertexModificable.x - EstEstDin.Posicion.x, VertexModificable.y - EstEstDin.Posicion.y));

						TVector2 DirLinea = new TVector2();
						DirLinea.x = P1.x - P0.x;
						DirLinea.y = P1.y - P0.y;

						int iIntersectP0;
						// Intersects the line, parameterised as P0 + λ·DirLinea, with that circle.
						// Only a λ in [0, 1] lies on the segment.
						iIntersectP0 = Geometry.geom2d_points_intersect_segment_circle(P0.x, P0.y,
							DirLinea.x, DirLinea.y, EstEstDin.Posicion.x, EstEstDin.Posicion.y, fModVertex, ref lambdaAux0, ref lambdaAux1);

						TVector2 PuntoAux0 = new TVector2();
						TVector2 PuntoAux1 = new TVector2();
						bool bAux1Valido = false;
						// When both parameters lie on the segment, PuntoAux0 takes lambdaAux1 and
						// PuntoAux1 takes lambdaAux0. When only one does, PuntoAux0 takes it and
						// PuntoAux1 stays unused.
						if (iIntersectP0 != 0)
						{
							if (lambdaAux1 >= 0 && lambdaAux1 <= 1)
							{
								GlobalMembers.AddScaledVector(ref PuntoAux0, p0, DirLinea, lambdaAux1);

								if (lambdaAux0 >= 0 && lambdaAux0 <= 1)
								{
									GlobalMembers.AddScaledVector(ref PuntoAux1, p0, DirLinea, lambdaAux0);
									bAux1Valido = true;
								}
							}
							else if (lambdaAux0 >= 0 && lambdaAux0 <= 1)
							{
								GlobalMembers.AddScaledVector(ref PuntoAux0, p0, DirLinea, lambdaAux0);
							}

							TAngulo AngPosicionBich = new TAngulo();
							AngPosicionBich.SetFromVector(VertexModificable.x - EstEstDin.Posicion.x, VertexModificable.y - EstEstDin.Posicion.y);

							TAngulo AngPuntoAux0 = new TAngulo();
							AngPuntoAux0.SetFromVector(PuntoAux0.x - EstEstDin.Posicion.x, PuntoAux0.y - EstEstDin.Posicion.y);

							TAngulo AngPuntoAux1 = new TAngulo();

							if (bAux1Valido)
							{
								AngPuntoAux1.SetFromVector(PuntoAux1.x - EstEstDin.Posicion.x, PuntoAux1.y - EstEstDin.Posicion.y);
							}

							// Each relative angle is the rotation that would carry the vertex onto
							// that crossing point.
							TAngulo AngRelativo0 = new TAngulo();
							AngRelativo0.SetResta(AngPuntoAux0, AngPosicionBich);

							TAngulo AngRelativo1 = new TAngulo();

							if (bAux1Valido)
							{
								AngRelativo1.SetResta(AngPuntoAux1, AngPosicionBich);
							}
							// When the second point needs the smaller rotation, the loop below
							// tries it first, so the smaller of the two is always attempted before
							// the larger.
							bool bRepetirPor0 = false;
							if (bAux1Valido)
							{
								if (AngRelativo1.GetDistancia(TAngulo.c_ZeroAng).EsMenorQue(AngRelativo0.GetDistancia(TAngulo.c_ZeroAng)))
								{
									bRepetirPor0 = true;
								}
							}

							for (uint uContador = 0; !bTengoQueSalirme && ((uContador < 2 && bAux1Valido) || (uContador < 1 && !bAux1Valido)); uContador++)
							{
								TAngulo AngRepe = new TAngulo();
								if (bAux1Valido && ((bRepetirPor0 == true && uContador == 0) || (bRepetirPor0 == false && uContador == 1)))
								{
									AngRepe.SetResta(AngPuntoAux1, AngPosicionBich);
								}
								else
								{
									AngRepe.SetResta(AngPuntoAux0, AngPosicionBich);
								}

								// A rotation is applied only if its size is at most 30 degrees,
								// and it is pushed one more degree in its own direction so the
								// vertex ends past the line. For example, a relative angle of +12°
								// turns the candidate by +13°. One of 40° is rejected, and the
								// other point, if any, is tried.
								if (!(AngRepe.GetDistancia(TAngulo.c_ZeroAng).EsMayorQue(TAngulo.MakeAnguloGrados(30.0f))))
								{
									if (AngRepe.EsPositivo())
									{
										AngRepe.SetSuma(AngRepe, TAngulo.MakeAnguloGrados(1.0f));
									}
									else
									{
										AngRepe.SetResta(AngRepe, TAngulo.MakeAnguloGrados(1.0f));
									}

									EstEstDin.Ang.SetSuma(EstEstDin.Ang, AngRepe);

									// The caller's AngAux receives the adjusted angle, and the
									// flag ends both the retry loop and the outer line loop.
									AngAux.Set(EstEstDin.Ang);

									bTengoQueSalirme = true;
								}
							}
						}
					}
				}
			}
		}
	}

	//-------------------------------------------------------------------
	//RozaConLinea
	//-------------------------------------------------------------------
	public int RozaConLinea(TVector2 p0, TVector2 p1, CPolygonRegion2 Poly)
	{
		// Returns the index of the single polygon vertex that lies on the negative side of the
		// line p0→p1, as Geometry.geom2d_signed_dist_point_to_line measures it, and whose two
		// edges both cross the segment; otherwise returns -1. Vertex i is read once per edge,
		// since the polygon has as many vertices as edges.
		int iRaroEncontrado = -1;
		uint uRaros = 0;
		uint uAproxRaro = 0;

		for (uint i = 0; i < Poly.GetNEdges(); i++)
		{
			if (Geometry.geom2d_signed_dist_point_to_line(Poly.GetVertex(i).x, Poly.GetVertex(i).y, p0.x, p0.y,
			 p1.x - p0.x, p1.y - p0.y) < 0.0f)
			{
				uRaros++;
				uAproxRaro = i;
			}
		}

		// Exactly one vertex must be across. When a whole edge is across, two vertices count and
		// the result is -1. For example, a square with only one corner past the line, whose two
		// corner edges both cross the segment, returns that corner's index.
		if (uRaros == 1)
		{
			TVector2 Prev, Point, Next;

			// Adding GetNEdges() before subtracting 1 keeps the unsigned index from wrapping. With
			// 4 edges and vertex 0, (0 + 4 − 1) % 4 = 3.
			Prev = Poly.GetVertex((uAproxRaro + Poly.GetNEdges() - 1) % Poly.GetNEdges());
			Point = Poly.GetVertex(uAproxRaro);
			Next = Poly.GetVertex((uAproxRaro + 1) % Poly.GetNEdges());

			int iT1, iT2;
			iT1 = Geometry.geom2d_if_intersect_segment_segment(Prev.x, Prev.y,
				Point.x - Prev.x, Point.y - Prev.y,
				p0.x, p0.y, p1.x - p0.x, p1.y - p0.y);

			iT2 = Geometry.geom2d_if_intersect_segment_segment(Point.x, Point.y,
				Next.x - Point.x, Next.y - Point.y,
				p0.x, p0.y, p1.x - p0.x, p1.y - p0.y);

			// Both edges of the vertex must cross the segment. A vertex past the line's extension
			// beyond p0 or p1 leaves an edge uncrossed and is rejected.
			if (iT1 != 0 && iT2 != 0)
			{
				iRaroEncontrado = (int)uAproxRaro;
			}
		}

		return iRaroEncontrado;
	}

	//-------------------------------------------------------------------
	//GetVel
	//-------------------------------------------------------------------
	public virtual float GetVel()
	{
		// Zero speed here means OtrosBichosImpidenMoverme never takes a destruction branch for a
		// motor that doesn't override GetVel, since both branches need a positive speed.
		return 0.0f;
	}

	//-------------------------------------------------------------------
	//GetVecVel
	//-------------------------------------------------------------------
	public virtual TVector2 GetVecVel()
	{
		// OtrosBichosImpidenMoverme takes the moving destroyer's heading from this vector.
		return TVector2.Zero;
	}

	//-------------------------------------------------------------------
	//GetVecVelDeseada
	//-------------------------------------------------------------------
	public virtual TVector2 GetVecVelDeseada()
	{
		return TVector2.Zero;
	}

	//-------------------------------------------------------------------
	//GetVelDeseada
	//-------------------------------------------------------------------
	public virtual float GetVelDeseada()
	{
		return 0.0f;
	}

    //-------------------------------------------------------------------
    //GetVelMax
    //-------------------------------------------------------------------
    public virtual float GetVelMax()
    {
        return 0.0f;
    }

    //-------------------------------------------------------------------
    //GetAcel
    //-------------------------------------------------------------------
    public virtual float GetAcel()
    {
        return 0.0f;
    }

    //-------------------------------------------------------------------
    //GetAngDeseado
    //-------------------------------------------------------------------
    public virtual TAngulo GetAngDeseado()
    {
        return TAngulo.c_ZeroAng;
    }

    //-------------------------------------------------------------------
    //GetVelAng
    //-------------------------------------------------------------------
    public virtual TAngulo GetVelAng()
    {
        return TAngulo.c_ZeroAng;
    }

	//-------------------------------------------------------------------
	//GetVelAngDeseada
	//-------------------------------------------------------------------
	public virtual TAngulo GetVelAngDeseada()
	{
		return TAngulo.c_ZeroAng;
	}


	//-------------------------------------------------------------------
	//GetNoEmpujarA
	//-------------------------------------------------------------------
	public virtual CBicho GetNoEmpujarA()
	{
		return null;
	}


	//-------------------------------------------------------------------
	//GetPuntoNum
	//-------------------------------------------------------------------
	public virtual float GetPuntoNum()
	{
		return 0.0f;
	}

	//-------------------------------------------------------------------
	//GetNumEscalas
	//-------------------------------------------------------------------
	public virtual uint GetNumEscalas()
	{
		return 0;
	}

	//-------------------------------------------------------------------
	//CalcPosFinalFrenado
	//-------------------------------------------------------------------
	public virtual void CalcPosFinalFrenado(TDescriptorPosicion pDescPos)
	{
	}

	//-------------------------------------------------------------------
	//GetEscala
	//-------------------------------------------------------------------
	public virtual CBicho GetEscala()
	{
		return null;
	}

	//-------------------------------------------------------------------
	//GetGarfio
	//-------------------------------------------------------------------
	public virtual CBicho GetGarfio()
	{
		return null;
	}

	//-------------------------------------------------------------------
	//IsOnlyAdvancing
	//-------------------------------------------------------------------
	public virtual bool IsOnlyAdvancing()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//ModoNadarValido
	//-------------------------------------------------------------------
	public virtual bool ModoNadarValido()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//ModoNadarValido
	//-------------------------------------------------------------------
	public virtual TSector ModoNadarValido(ref TVector3 Pos, int iEscenarioNadar)
	{
		return null;
	}

	//-------------------------------------------------------------------
	//ModoBucearValido
	//-------------------------------------------------------------------
	public virtual TSector ModoBucearValido(TVector3 Pos, int iEscenarioBuceo)
	{
		return null;
	}

	//-------------------------------------------------------------------
	//ModoAndarValido
	//-------------------------------------------------------------------
	public virtual bool ModoAndarValido()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//ModoAgachadoValido
	//-------------------------------------------------------------------
	public virtual bool ModoAgachadoValido()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//ModoLlevandoAlgoValido
	//-------------------------------------------------------------------
	public virtual bool ModoLlevandoAlgoValido()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//ModoEstadoFisicoValido
	//-------------------------------------------------------------------
	public virtual bool ModoEstadoFisicoValido(CBicho.TEstadoFisico Estado)
	{
		return false;
	}

	//-------------------------------------------------------------------
	//PuntoCorrectoParaEstadoFisico
	//-------------------------------------------------------------------
	public virtual bool PuntoCorrectoParaEstadoFisico(CBicho.TEstadoFisico EstFis,
		TVector3 Pos, TSector pSector)
	{
		return false;
	}

	//-------------------------------------------------------------------
	//GetNomSecuenciaMuerte
	//-------------------------------------------------------------------
	public virtual string GetNomSecuenciaMuerte()
	{
        return null;
	}

    //-------------------------------------------------------------------
    //GetSecuenciaMuerte
    //-------------------------------------------------------------------
    public virtual uint GetSecuenciaMuerte()
    {
        // Returns all bits set (uint.MaxValue), unlike the 0 that most other base getters return.
        return 0xffffffff;
    }

    //-------------------------------------------------------------------
    //HaTerminadoDeMorir
    //-------------------------------------------------------------------
    public virtual bool HaTerminadoDeMorir()
    {
        return false;
    }

    //-------------------------------------------------------------------
    //DespegadoDeSuelo
    //-------------------------------------------------------------------
    public virtual bool DespegadoDeSuelo()
    {
        return false;
    }

    //-------------------------------------------------------------------
    //EsApartable
    //-------------------------------------------------------------------
    public virtual bool EsApartable()
    {
        return false;
    }
    //-------------------------------------------------------------------
    //EstaCorriendo
    //-------------------------------------------------------------------
    public virtual bool EstaCorriendo()
    {
        return false;
    }

    //-------------------------------------------------------------------
    //EstaNadandoRapido
    //-------------------------------------------------------------------
    public virtual bool EstaNadandoRapido()
    {
        return false;
    }

    //-------------------------------------------------------------------
    //EstaHundiendose
    //-------------------------------------------------------------------
    public virtual bool EstaHundiendose()
    {
        return false;
    }

    //-------------------------------------------------------------------
    //EstaResbalandoHundirse
    //-------------------------------------------------------------------
    public virtual bool EstaResbalandoHundirse()
    {
        return false;
    }

    //-------------------------------------------------------------------
    //EstaSigiloso
    //-------------------------------------------------------------------
    public virtual bool EstaSigiloso()
    {
        return false;
    }

    //-------------------------------------------------------------------
    //LanzateEnParacaidaEnPosicion
    //-------------------------------------------------------------------
    public virtual void LanzateEnParacaidaEnPosicion(TDescriptorPosicion PosDestino)
    {
    }

    //-------------------------------------------------------------------
    //GetMaxSubida
    //-------------------------------------------------------------------
    public float GetMaxSubida()
    {
        return m_fMaxSubida;
    }

    //-------------------------------------------------------------------
    //GetMaxBajada
    //-------------------------------------------------------------------
    public float GetMaxBajada()
    {
        return m_fMaxBajada;
    }

    //-------------------------------------------------------------------
    //PosicionEsLegal
    //-------------------------------------------------------------------
    public bool PosicionEsLegal(TVector3 Pos, TSector pSector, TAngulo Angulo)
    {
        // Builds a throwaway state from the arguments and checks the map first; the scan of other
        // bodies runs only when the map check passes. The base PosicionEnMapaEsLegal always
        // returns false, so every position is illegal until a motor overrides it.
        TEstadoEstaticoDinamico EstEstDin = new TEstadoEstaticoDinamico();

        EstEstDin.Posicion = Pos;
        EstEstDin.pSector = pSector;
        EstEstDin.Ang = Angulo;

        //Genérica para todos los motores
        if ((PosicionEnMapaEsLegal(EstEstDin) == false) ||
            OtrosBichosImpidenTeleportarme(EstEstDin))
        {
            return false;
        }

        //Específica para los motores que la definan
        return (true);
    }

    //-------------------------------------------------------------------
    //PosicionEsLegal
    //-------------------------------------------------------------------
    public bool PosicionEsLegal(TVector3 Pos, TSector pSector)
    {
        TEstadoEstaticoDinamico EstEstDin = new TEstadoEstaticoDinamico();

        EstEstDin.Posicion = Pos;
        EstEstDin.pSector = pSector;
        // This overload uses the body's current angle, so m_pBicho must be set.
        EstEstDin.Ang = m_pBicho.GetAngulo();

        //Genérica para todos los motores
        if (PosicionEnMapaEsLegal(EstEstDin) == false || OtrosBichosImpidenTeleportarme(EstEstDin))
        {
            return false;
        }

        //Específica para los motores que la definan
        return (true);
    }

    //-------------------------------------------------------------------
	//TengoIniciativaMovimiento
	//-------------------------------------------------------------------
	public virtual bool TengoIniciativaMovimiento()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//PodriaSoltarCable
	//-------------------------------------------------------------------
	public virtual bool PodriaSoltarCable()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//PodriaSoltarCanalon
	//-------------------------------------------------------------------
	public virtual bool PodriaSoltarCanalon()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//EstaPausado
	//-------------------------------------------------------------------
	public virtual bool EstaPausado()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//PausarPorHerido
	//-------------------------------------------------------------------
	public virtual bool PausarPorHerido()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//DeboPonerSecuenciaHerido
	//-------------------------------------------------------------------
	public virtual bool DeboPonerSecuenciaHerido()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//GetCable
	//-------------------------------------------------------------------
	public virtual CCable GetCable()
	{
		return null;
	}

	//----------------------------------------------------------------
	//GetZonaAvisoAtropello
	//----------------------------------------------------------------
	public CZonaAvisoAtropello GetZonaAvisoAtropello()
	{
		return m_pZonaAvisoAtropello;
	}

	//-------------------------------------------------------------------
	//Movimientos en plano Horizontal
	//-------------------------------------------------------------------
	public virtual bool EstaEjecutandoGiroEnExtHab()
	{
		return false;
	}
	public virtual TAngulo GetAnguloAcumuladoGiroEnExtHab()
	{
		return TAngulo.c_ZeroAng;
	}
	public virtual void BorraAnguloAcumuladoGiroEnExtHab()
	{
	}

	//------------------------------------------------------------------
	//MotorAceptaOrdenes
	//------------------------------------------------------------------
	public virtual bool MotorAceptaOrdenes()
	{
		// True here, unlike the other boolean queries in this class, so a motor accepts orders
		// unless it overrides this.
		return true;
	}

	//-------------------------------------------------------------------
	//RecibeColisionPeatones
	//-------------------------------------------------------------------
	public void RecibeColisionPeatones(CBicho pBicho)
	{
		// Stores the other body only when its collision type is not above this body's. With this
		// body at type 2, a type 3 contact is dropped and types 0 to 2 are kept. Needs m_pBicho
		// set.
		if(pBicho.GetTipoColision() <= m_pBicho.GetTipoColision())
		{
			m_ColisionesPeatones.Inserta(pBicho);
		}
	}

	//-------------------------------------------------------------------
	//RecibeColisionNoPeatones
	//-------------------------------------------------------------------
	public void RecibeColisionNoPeatones(CBicho DatosColision)
	{
		// Same collision-type filter as for pedestrians.
		if (DatosColision.GetTipoColision() <= m_pBicho.GetTipoColision())
		{
			m_ColisionesNoPeatones.Inserta(DatosColision);
		}
	}

	//----------------------------------------------------------------
	//RecibeColisionVolEspecial
	//----------------------------------------------------------------
	public void RecibeColisionVolEspecial(TVolColEspecial _pVolColEspecial)
	{
		// Special volumes have no type filter and are always stored.
		m_ColisionesVolsEspeciales.Inserta(_pVolColEspecial);
	}

	//-------------------------------------------------------------------
	//GetAtropellaSiempre
	//-------------------------------------------------------------------
	public bool GetAtropellaSiempre()
	{
		return m_bAtropellaSiempre;
	}

	//-------------------------------------------------------------------
	//SetAtropellaSiempre
	//-------------------------------------------------------------------
	public void SetAtropellaSiempre(bool bAtr)
	{
		m_bAtropellaSiempre = bAtr;
	}

	//-------------------------------------------------------------------
	//GetDestruyePorColision
	//-------------------------------------------------------------------
	public bool GetDestruyePorColision()
	{
		return m_bDestruyePorColision;
	}

	//-------------------------------------------------------------------
	//SetDestruyePorColision
	//-------------------------------------------------------------------
	public void SetDestruyePorColision(bool bAtr)
	{
		m_bDestruyePorColision = bAtr;
	}

	//-------------------------------------------------------------------
	//GetEsDestruidoPorColision
	//-------------------------------------------------------------------
	public bool GetEsDestruidoPorColision()
	{
		return m_bEsDestruidoPorColision;
	}

	//-------------------------------------------------------------------
	//SetEsDestruidoPorColision
	//-------------------------------------------------------------------
	public void SetEsDestruidoPorColision(bool bAtr)
	{
		m_bEsDestruidoPorColision = bAtr;
	}

	//-------------------------------------------------------------------
	//GetColisionesPeatones
	//-------------------------------------------------------------------
	public CDynamicSet<CBicho> GetColisionesPeatones()
	{
		return m_ColisionesPeatones;
	}

	//-------------------------------------------------------------------
	//GetColisionesNoPeatones
	//-------------------------------------------------------------------
	public CDynamicSet<CBicho> GetColisionesNoPeatones()
	{
		return m_ColisionesNoPeatones;
	}

	//-------------------------------------------------------------------
	//GetColisionesVolsEspeciales
	//-------------------------------------------------------------------
	public CDynamicSet<TVolColEspecial> GetColisionesVolsEspeciales()
	{
		return m_ColisionesVolsEspeciales;
	}

	//-------------------------------------------------------------------
	//VaciaConjuntoColisiones
	//-------------------------------------------------------------------
	public void VaciaConjuntoColisiones()
	{
		// Run calls this on every call, and LiberaVars calls it on End.
		m_ColisionesPeatones.Vacia();
		m_ColisionesNoPeatones.Vacia();
		m_ColisionesVolsEspeciales.Vacia();
	}

	//-------------------------------------------------------------------
	//EscapandoDeColisionesDinamicas
	//-------------------------------------------------------------------
	public virtual bool EscapandoDeColisionesDinamicas()
	{
		return false;
	}

	//-------------------------------------------------------------------
	//RecibeExplosion
	//-------------------------------------------------------------------
	public void RecibeExplosion(TDatosExplosion pDatosExplosion)
	{
		// The two explosion entry points differ only in bDummyExplosionado: false here, true in
		// RecibeExplosionDesdeDummy. The data goes through CopyFrom into a new TExplosionAlMotor,
		// and the entry lasts until the next Run.
		TExplosionAlMotor Expl = new TExplosionAlMotor();
		Expl.DatosExplosion.CopyFrom(pDatosExplosion);
		Expl.bDummyExplosionado = false;
        m_Explosiones.Inserta(Expl);
	}

	//-------------------------------------------------------------------
	//RecibeExplosionDesdeDummy
	//-------------------------------------------------------------------
	public void RecibeExplosionDesdeDummy(TDatosExplosion pDatosExplosion)
	{
		TExplosionAlMotor Expl = new TExplosionAlMotor();
		Expl.DatosExplosion.CopyFrom(pDatosExplosion);
		Expl.bDummyExplosionado = true;
        m_Explosiones.Inserta(Expl);
	}

    //-------------------------------------------------------------------
    //RecibeImpulso
    //-------------------------------------------------------------------
    public virtual void RecibeImpulso(TImpulso Impulso)
    {
    }

    //-------------------------------------------------------------------
    //ResVisitaMotores (static)
    //-------------------------------------------------------------------
    public static void ResetVisitaMotores()
    {
        // Bumping the shared counter invalidates every stamp at once without touching each motor.
        // For example, with the counter at 5, motors stamped 5 are visited; after this call the
        // counter is 6 and none are.
        m_uNumVisitaMotor++;
    }

    //-------------------------------------------------------------------
    //VisitaMotor
    //-------------------------------------------------------------------
    public void VisitaMotor()
    {
        m_uNumVisita = m_uNumVisitaMotor;
    }

    //-------------------------------------------------------------------
    //EstaVisitado
    //-------------------------------------------------------------------
    public bool EstaVisitado()
    {
        return m_uNumVisita == m_uNumVisitaMotor;
    }

    //----------------------------------------------------------------
    //PostInit
    //----------------------------------------------------------------
    public virtual void PostInit()
    {
    }

    //----------------------------------------------------------------
    //PostCarga
    //----------------------------------------------------------------
    public virtual void PostCarga()
    {
    }

    //----------------------------------------------------------------
    //RecargaEsquivableDespuesPostCarga
    //----------------------------------------------------------------
    public virtual void RecargaEsquivableDespuesPostCarga()
    {
    }

    //-------------------------------------------------------------------
    //GetFlags
    //-------------------------------------------------------------------
    public uint GetFlags()
    {
        return m_uFlags;
    }

    //-------------------------------------------------------------------
    //EstaActivo
    //-------------------------------------------------------------------
    public bool EstaActivo()
    {
        // Bit 1, which TFlags.FLG_EN_MOVIMIENTO, TFlags.ENMOVIMIENTO and FOE_FLAG_ESTADO_ESTABLE
        // also name.
        return ((m_uFlags & (uint)FlagsMotor.FL_MOTOR_ACTIVO) != 0) ? (true) : (false);
    }

    //-------------------------------------------------------------------
    //EstaMuerto
    //-------------------------------------------------------------------
    public bool EstaMuerto()
    {
        // Bit 2, shared with TFlags.FLG_NO_HACER_NADA and FOE_FLAG_STOP_AFTER_DEAD.
        return ((m_uFlags & (uint)FlagsMotor.FL_MOTOR_MUERTO) != 0) ? (true) : (false);
    }

    //-------------------------------------------------------------------
    //EsInmortal
    //-------------------------------------------------------------------
    public bool EsInmortalIniciativaPropia()
    {
        return ((m_uFlags & (uint)FlagsMotor.FL_MOTOR_INMORTAL) != 0) ? (true) : (false);
    }

    //----------------------------------------------------------------
    //AtraviesaAlambradas
    //----------------------------------------------------------------
    public bool AtraviesaAlambradas()
    {
        return ((m_uFlags & (uint)FlagsMotor.FL_MOTOR_ALAMBRADA) != 0) ? (true) : (false);
    }

    //----------------------------------------------------------------
    //TieneZonaAvisoAtropello
    //----------------------------------------------------------------
    public bool TieneZonaAvisoAtropello()
    {
        return ((m_uFlags & (uint)FlagsMotor.FL_MOTOR_ZONAAVISO) != 0) ? (true) : (false);
    }

	//-------------------------------------------------------------------
	//Serialise
	//-------------------------------------------------------------------
	public virtual int Serialise(ISavRW _pRW)
    {
        // Each field = savType(field) step below serves both writing and reading, so the order and
        // types of these calls make up the save format. Reordering or inserting a field changes
        // the layout that existing saves follow. On read, BorraVars first gives every field its
        // reset value; m_pFCriterioSectorValido is not in the stream and so stays null.
        if (_pRW.IsReading() == true)
        {
            BorraVars();
        }

        // m_bOk comes first and gates the rest. A motor that isn't ok writes and reads only this
        // bool, and on read it keeps the BorraVars state with no body.
        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk == true)
        {
            m_pBicho = _pRW.savPtr(m_pBicho);

            // Stored as one byte and cast back to TEstado on read.
            m_EstadoPublico = (CMotor.TEstado)_pRW.savType((byte)m_EstadoPublico);

            m_uTipoMotor = _pRW.savType(m_uTipoMotor);

            m_uFlags = _pRW.savType(m_uFlags);

            m_fMaxSubida = _pRW.savType(m_fMaxSubida);
            m_fMaxBajada = _pRW.savType(m_fMaxBajada);

            m_ColisionesPeatones = _pRW.savSerialisePtrSet(m_ColisionesPeatones);
            m_ColisionesNoPeatones = _pRW.savSerialisePtrSet(m_ColisionesNoPeatones);
            m_ColisionesVolsEspeciales = _pRW.savSerialiseSet<TVolColEspecial>(m_ColisionesVolsEspeciales);

            // MiSav's explosions and warning zone sit in the stream between the collision sets and
            // m_uTicksUltimaColision.
            MiSav(_pRW);

            m_uTicksUltimaColision = _pRW.savType(m_uTicksUltimaColision);

            m_PosicionAnterior = _pRW.savType(m_PosicionAnterior);
            m_PosicionAnteriorExtra = _pRW.savType(m_PosicionAnteriorExtra);

			m_bAtropellaSiempre = _pRW.savType(m_bAtropellaSiempre);
			m_bEsDestruidoPorColision = _pRW.savType(m_bEsDestruidoPorColision);
			m_bDestruyePorColision = _pRW.savType(m_bDestruyePorColision);

            //Para evitar dar vueltas en los choques
            if (_pRW.IsReading() == true)
            {
                // The stamp is not saved; a loaded motor gets the same fixed value that BorraVars
                // assigns.
                m_uNumVisita = 69;
            }

			//Control desde las teclas
			m_uAntiguoEstadoTeclas = _pRW.savType(m_uAntiguoEstadoTeclas);
			// The key history and hold-reverse state are saved too, so a hold in progress survives
			// a load.
			m_uActualEstadoTeclas = _pRW.savType(m_uActualEstadoTeclas);
			m_uTickAntiguoEstadoTeclas = _pRW.savType(m_uTickAntiguoEstadoTeclas);
			m_uTickActualEstadoTeclas = _pRW.savType(m_uTickActualEstadoTeclas);
			m_bMantenerMovimientoHaciaAtras = _pRW.savType(m_bMantenerMovimientoHaciaAtras);
			m_uCntrMantenerMovimientoHaciaAtras = _pRW.savType(m_uCntrMantenerMovimientoHaciaAtras);

        }

        // Always returns 0; the return value carries no failure.
        return 0;
    }

    //-------------------------------------------------------------------
    //OtroBichoColisionaMiMovimiento
    //-------------------------------------------------------------------
    public virtual bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho,
		TVector3 PosicionOtro, TAngulo AnguloOtro)
    {
        return false;
    }

    //-------------------------------------------------------------------
    //OtrosBichosImpidenMoverme
    //-------------------------------------------------------------------
    public virtual bool OtrosBichosImpidenMoverme(TEstadoEstaticoDinamico EstEstDin)
    {
		// Scans every collidable body in the world against the candidate state EstEstDin. It
		// returns true once a body still blocks after any push attempt, and the scan stops at that
		// body. Along the way it may send a destruction contact message and may push the blocker
		// by committing a new state on the blocker's motor.
		CMotor pMotor;
        bool bImpide = false;

        // Without a collision volume or a sector nothing is tested, and the answer is false.
        if (m_pBicho.m_pVolColision != null && m_pBicho.GetSector() != null)
        {
            for(System.Collections.Generic.LinkedListNode<CBicho> pBichoNode = Globals.g_pMundo.GetListaBichosChocables().realList.First;
                pBichoNode != null && !bImpide; pBichoNode = pBichoNode.Next)
            {
                CBicho pBicho = pBichoNode.Value;
				pMotor = pBicho.GetMotor();

                // Bodies without a motor, or whose motor type is 0 (TIPO_MOTOR_PEATON or unset),
                // are skipped entirely.
                if (pMotor != null && pMotor.m_uTipoMotor != 0)
                {
                    //Obstáculos que me pueden hacer detenerme
                    if (m_pBicho != pBicho)
                    {
                        // The virtual test decides blocking. The base version never blocks, so the
                        // rest of this loop body matters only for motors that override it.
                        bImpide = BichoImpideMoverme(EstEstDin, pBicho);

                        //Nueva parte para comprobar si el bicho se interpone en mi trayectoria para destruirlo
                        if (bImpide == true)
                        {
                            bool bDestruirOtroBicho = false;
                            // This motor destroys the other when it destroys on contact, the other
                            // is destructible, this motor is moving, and the other lies within 90
                            // degrees of its velocity. For example, moving along +x with the other
                            // at 45° ahead-left means it is destroyed; with the other straight
                            // behind at 180° it is not.
                            if (m_bDestruyePorColision && pMotor.GetEsDestruidoPorColision() && GetVel() > 0.0f)
                            {
                                TAngulo angBichoMeDestruye = new TAngulo();
                                TAngulo angBichoNoEsDestruido = new TAngulo();
                                angBichoMeDestruye.SetFromVector(pBicho.m_DescPos.Posicion.x - EstEstDin.Posicion.x, pBicho.m_DescPos.Posicion.y - EstEstDin.Posicion.y);
                                angBichoNoEsDestruido.SetFromVector(GetVecVel().x, GetVecVel().y);
                                bDestruirOtroBicho = (angBichoMeDestruye.GetDistancia(angBichoNoEsDestruido).EsMenorQue(TAngulo.c_90_Ang));
                            }
                            else if (pMotor.m_bDestruyePorColision && GetEsDestruidoPorColision() && pMotor.GetVel() > 0.0f)
                            {
                                TAngulo angBichoNoEsDestruido = new TAngulo();
                                TAngulo angBichoMeDestruye = new TAngulo();
                                angBichoMeDestruye.SetFromVector(EstEstDin.Posicion.x - pBicho.m_DescPos.Posicion.x, EstEstDin.Posicion.y - pBicho.m_DescPos.Posicion.y);
                                angBichoNoEsDestruido.SetFromVector(pMotor.GetVecVel().x, pMotor.GetVecVel().y);
                                bDestruirOtroBicho = (angBichoMeDestruye.GetDistancia(angBichoNoEsDestruido).EsMenorQue(TAngulo.c_90_Ang));
                            }

                            if (bDestruirOtroBicho)
                            {
                                // The impact message reuses the scratch fields. Its origin is
                                // always this body's position descriptor, whichever side receives
                                // it.
                                OtrosBichosImpidenMoverme_Impacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
                                OtrosBichosImpidenMoverme_MsgImpacto.pImpacto = OtrosBichosImpidenMoverme_Impacto;
                                OtrosBichosImpidenMoverme_MsgImpacto.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());

                                // The same test as the first branch above decides which side was
                                // the destroyer. If it holds, the other body receives the impact;
                                // otherwise this motor's own body receives it.
                                if (m_bDestruyePorColision && pMotor.GetEsDestruidoPorColision() && GetVel() > 0.0f)
                                {
                                    OtrosBichosImpidenMoverme_MsgImpacto.pBicho = pBicho;

                                    pBicho.RecibeMensaje((int)TMensaje.MSG_CONTACTO, OtrosBichosImpidenMoverme_MsgImpacto);
                                }
                                else
                                {
                                    OtrosBichosImpidenMoverme_MsgImpacto.pBicho = m_pBicho;
                                    m_pBicho.RecibeMensaje((int)TMensaje.MSG_CONTACTO, OtrosBichosImpidenMoverme_MsgImpacto);
                                }
                            }
                        } //Fin comprobación para destrucción

                        // Pushing is tried only when the blocker's collision type is equal to or
                        // above this body's. A destruction message doesn't cancel it, since
                        // bImpide is still true here.
                        if ((bImpide) && (pBicho.GetTipoColision() >= m_pBicho.GetTipoColision()))
                        {
                            // A motor already stamped in this round doesn't push again and stays
                            // blocked. The stamp is set before the push, so if this motor is asked
                            // again in the same round, the push isn't repeated.
                            if (!EstaVisitado())
                            {
                                VisitaMotor();
                                if (pMotor != null)
                                {
                                    //No tiene sentido apartar a alquien que no va a a ningún lado
                                    if (GlobalMembers.Mod2Vector(EstEstDin.VecVel) > 0.0f)
                                    {
                                        TVector2 VelMulSop;
                                        VelMulSop = new TVector2();
                                        // The push velocity is 1.1 times the candidate velocity,
                                        // so moving at (10, 0) pushes the other with (11, 0).
                                        GlobalMembers.ScaleVector(ref VelMulSop, EstEstDin.VecVel, 1.1f);

                                        m_OtrosBichosImpidenMoverme_Impulso.Init(m_pBicho, EstEstDin.Posicion, VelMulSop);
                                        // LimpiaImpulsos runs before RecibeImpulso on the other
                                        // motor; the base versions of both do nothing.
                                        pMotor.LimpiaImpulsos();
                                        pMotor.RecibeImpulso(m_OtrosBichosImpidenMoverme_Impulso);

                                        // The other motor's predicted state after the impulse is
                                        // copied into a scratch state before it is tested.
                                        m_OtrosBichosImpidenMoverme_OtroFuturoEstEstDin.CopyFrom(pMotor.GetpEstadoEstaticoDinamico());

										// The result stays blocked if the other motor can't take
										// the impulse, or if its predicted position and angle
										// still collide with this movement. The base
										// ImpulsoAsumible returns false, so a motor that doesn't
										// override it always keeps blocking.
										bImpide = ((pMotor.ImpulsoAsumible(m_OtrosBichosImpidenMoverme_OtroFuturoEstEstDin) == false) ||
											 OtroBichoColisionaMiMovimiento(EstEstDin, pBicho, m_OtrosBichosImpidenMoverme_OtroFuturoEstEstDin.Posicion,
													m_OtrosBichosImpidenMoverme_OtroFuturoEstEstDin.Ang));

                                        if (!bImpide)
                                        {
                                            // Only a successful push commits the other motor's new
                                            // linear state; otherwise that motor keeps its old
                                            // one.
                                            pMotor.ConfirmaEstaticoDinamicoLineal(m_OtrosBichosImpidenMoverme_OtroFuturoEstEstDin);
                                        }
									}
                                }
                            }
                        }
                    }
                }
            }
        }

        // The value belongs to the last body examined, which is the blocker when the scan stopped
        // early.
        return bImpide;
	}
    //-------------------------------------------------------------------
    //OtrosBichosImpidenTeleportarme
    //-------------------------------------------------------------------
    public virtual bool OtrosBichosImpidenTeleportarme(TEstadoEstaticoDinamico EstEstDin)
    {
        // Unlike OtrosBichosImpidenMoverme, every other body is tested, with or without a motor
        // and whatever its motor type. Nothing is pushed or destroyed, and the first blocking body
        // ends the scan.
        bool bImpide = false;

        if (m_pBicho.GetVolColision() != null)
        {
            for (System.Collections.Generic.LinkedListNode<CBicho> pBichoNode = Globals.g_pMundo.GetListaBichosChocables().realList.First; pBichoNode != null && bImpide == false; pBichoNode = pBichoNode.Next)
            {
                CBicho pBicho = pBichoNode.Value;

                //Obstáculos que me pueden hacer detenerme
                if (m_pBicho != pBicho)
                {
                    bImpide = BichoImpideMoverme(EstEstDin, pBicho);
                }
            }
        }

        return bImpide;
    }

    //-------------------------------------------------------------------
    //EstaEnSombra
    //-------------------------------------------------------------------
    public virtual bool EstaEnSombra()
    {
        // A body with no sector is not in shadow; otherwise a shadow sector or a sector outside
        // the map counts.
        return (m_pBicho.GetSector() != null && (m_pBicho.GetSector().EsSectorSombra() || m_pBicho.GetSector().EstaFueraDelMapa()));
    }

    //-------------------------------------------------------------------
    //EstasEnSectorAutotransfer
    //-------------------------------------------------------------------
    public virtual void EstasEnSectorAutotransfer(TSector pSector)
    {
    }

    //-------------------------------------------------------------------
    //GetpEstadoEstaticoDinamico
    //-------------------------------------------------------------------
    protected virtual TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico()
    {
        // OtrosBichosImpidenMoverme copies from whatever a blocking motor returns here.
        return null;
    }

    //-------------------------------------------------------------------
    //ConfirmaEstaticoDinamicoAngular
    //-------------------------------------------------------------------
    protected virtual void ConfirmaEstaticoDinamicoAngular(TEstadoEstaticoDinamico EstEstDin)
    {
    }
    //-------------------------------------------------------------------
    //ConfirmaEstaticoDinamicoLineal
    //-------------------------------------------------------------------
    protected virtual void ConfirmaEstaticoDinamicoLineal(TEstadoEstaticoDinamico EstEstDin)
    {
    }

    //-------------------------------------------------------------------
    //ImpulsoAsumible
    //-------------------------------------------------------------------
    protected virtual bool ImpulsoAsumible(TEstadoEstaticoDinamico EstEstDin)
    {
        return false;
    }

    //-------------------------------------------------------------------
    //LimpiaImpulsos
    //-------------------------------------------------------------------
    protected virtual void LimpiaImpulsos()
    {
    }

    //----------------------------------------------------------------
    //BegControlTeclas
    //----------------------------------------------------------------
    protected bool BegControlTeclas()
    {
        // Starts key control only when it isn't already on; a second call returns false and leaves
        // the running key history alone. Both words are zeroed and both ticks stamped with the
        // current turn, so the first RecibeEstadoTeclas sees no previous brake and can't start a
        // hold.
        bool bRes = false;

        if ((GetFlags() & (uint)FlagsMotor.FL_MOTOR_KEYCONTROL) == 0)
        {
            ActivaFlags((uint)FlagsMotor.FL_MOTOR_KEYCONTROL);

            m_uAntiguoEstadoTeclas = 0;
            m_uActualEstadoTeclas = 0;
            m_uTickAntiguoEstadoTeclas = (uint)Globals.g_pJuego.GetVueltaPartida();
            m_uTickActualEstadoTeclas = (uint)Globals.g_pJuego.GetVueltaPartida();
            m_bMantenerMovimientoHaciaAtras = false;
            m_uCntrMantenerMovimientoHaciaAtras = 0;
            bRes = true;
        }

        return bRes;
    }

	//-------------------------------------------------------------------
	//BichoImpideMoverme
	//-------------------------------------------------------------------
	protected virtual bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho)
	{
		return false;
	}

    //-------------------------------------------------------------------
    //PosicionEnMapaEsLegal
    //-------------------------------------------------------------------
    protected virtual bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin)
    {
        // A motor that doesn't override this treats every position as illegal, which makes
        // PosicionEsLegal and the cylindrical scrape fail.
        return false;
    }

    //-------------------------------------------------------------------
    //ActivaFlags
    //-------------------------------------------------------------------
    protected void ActivaFlags(uint uActiv)
    {
        // ORs bits in: with flags 0b0001, ActivaFlags(0b0100) gives 0b0101.
        m_uFlags |= uActiv;
    }

    //-------------------------------------------------------------------
    //DesactivaFlags
    //-------------------------------------------------------------------
    protected void DesactivaFlags(uint uDesactiv)
    {
        // Clears only the given bits: from 0b0101, DesactivaFlags(4) leaves 0b0001.
        m_uFlags &= ~uDesactiv;
    }

    //----------------------------------------------------------
    //SetFlags
    //----------------------------------------------------------
    protected void SetFlags(uint uFlags)
    {
        // Replaces the whole word, including the key-control and warning-zone bits that
        // BegControlTeclas and InitZonaAvisoAtropello manage.
        m_uFlags = uFlags;
    }

	//-------------------------------------------------------------------
	//SetEstadoPublico
	//-------------------------------------------------------------------
	protected void SetEstadoPublico(CMotor.TEstado Estado)
	{
		m_EstadoPublico = Estado;
	}

	//----------------------------------------------------------------
	//KeyAcelera
	//----------------------------------------------------------------
	protected virtual void KeyAcelera()
	{
	}

	//----------------------------------------------------------------
	//KeyFrena
	//----------------------------------------------------------------
	protected virtual void KeyFrena()
	{
	}

	//----------------------------------------------------------------
	//KeyIzquierda
	//----------------------------------------------------------------
	protected virtual void KeyIzquierda()
	{
	}

	//----------------------------------------------------------------
	//KeyDerecha
	//----------------------------------------------------------------
	protected virtual void KeyDerecha()
	{
	}

	//----------------------------------------------------------------
	//KeyArriba
	//----------------------------------------------------------------
	protected virtual void KeyArriba()
	{
	}

	//----------------------------------------------------------------
	//KeyAbajo
	//----------------------------------------------------------------
	protected virtual void KeyAbajo()
	{
	}

	//----------------------------------------------------------------
	//KeyTurbo
	//----------------------------------------------------------------
	protected virtual void KeyTurbo()
	{
	}

	//----------------------------------------------------------------
	//KeySuperTurbo
	//----------------------------------------------------------------
	protected virtual void KeySuperTurbo()
	{
	}

	//-------------------------------------------------------------------
	//EstabaActivaKeyAcelera
	//-------------------------------------------------------------------
	protected bool EstabaActivaKeyAcelera()
	{
		// The Estaba* tests read the previous key word and apply the same exclusion as
		// RecibeEstadoTeclas: a direction counts only if its opposite is absent. Brake held
		// together with accelerate reads as neither.
		return (((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ACELERA) != 0) && ((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_FRENA) == 0));
	}

	//-------------------------------------------------------------------
	//EstabaActivaKeyFrena
	//-------------------------------------------------------------------
	protected bool EstabaActivaKeyFrena()
	{
		return (((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_FRENA) != 0) && ((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ACELERA) == 0));
	}

	//-------------------------------------------------------------------
	//EstabaActivaKeyIzquierda
	//-------------------------------------------------------------------
	protected bool EstabaActivaKeyIzquierda()
	{
		return (((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_IZQUIERDA) != 0) && ((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_DERECHA) == 0));
	}

	//-------------------------------------------------------------------
	//EstabaActivaKeyDerecha
	//-------------------------------------------------------------------
	protected bool EstabaActivaKeyDerecha()
	{
		return (((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_DERECHA) != 0) && ((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_IZQUIERDA) == 0));
	}

	//-------------------------------------------------------------------
	//EstabaActivaKeyArriba
	//-------------------------------------------------------------------
	protected bool EstabaActivaKeyArriba()
	{
		return (((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ARRIBA) != 0) && ((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ABAJO) == 0));
	}

	//-------------------------------------------------------------------
	//EstabaActivaKeyAbajo
	//-------------------------------------------------------------------
	protected bool EstabaActivaKeyAbajo()
	{
		return (((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ABAJO) != 0) && ((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ARRIBA) == 0));
	}

	//-------------------------------------------------------------------
	//EstabaActivaKeyTurbo
	//-------------------------------------------------------------------
	protected bool EstabaActivaKeyTurbo()
	{
		// The turbo keys have no opposite and are tested alone.
		return ((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_TURBO) != 0);
	}

	//-------------------------------------------------------------------
	//EstabaActivaKeySuperTurbo
	//-------------------------------------------------------------------
	protected bool EstabaActivaKeySuperTurbo()
	{
		return ((m_uAntiguoEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_SUPERTURBO) != 0);
	}

	//-------------------------------------------------------------------
	//EstaActivaKeyAcelera
	//-------------------------------------------------------------------
	protected bool EstaActivaKeyAcelera()
	{
		// The EstaActiva* tests read the latest word with the same exclusions.
		return (((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ACELERA) != 0) && ((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_FRENA) == 0));
	}

	//-------------------------------------------------------------------
	//EstaActivaKeyFrena
	//-------------------------------------------------------------------
	protected bool EstaActivaKeyFrena()
	{
		return (((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_FRENA) != 0) && ((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ACELERA) == 0));
	}

	//-------------------------------------------------------------------
	//EstaActivaKeyIzquierda
	//-------------------------------------------------------------------
	protected bool EstaActivaKeyIzquierda()
	{
		return (((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_IZQUIERDA) != 0) && ((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_DERECHA) == 0));
	}

	//-------------------------------------------------------------------
	//EstaActivaKeyDerecha
	//-------------------------------------------------------------------
	protected bool EstaActivaKeyDerecha()
	{
		return (((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_DERECHA) != 0) && ((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_IZQUIERDA) == 0));
	}

	//-------------------------------------------------------------------
	//EstaActivaKeyArriba
	//-------------------------------------------------------------------
	protected bool EstaActivaKeyArriba()
	{
		return (((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ARRIBA) != 0) && ((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ABAJO) == 0));
	}

	//-------------------------------------------------------------------
	//EstaActivaKeyAbajo
	//-------------------------------------------------------------------
	protected bool EstaActivaKeyAbajo()
	{
		return (((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ABAJO) != 0) && ((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_ARRIBA) == 0));
	}

	//-------------------------------------------------------------------
	//EstaActivaKeyTurbo
	//-------------------------------------------------------------------
	protected bool EstaActivaKeyTurbo()
	{
		return ((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_TURBO) != 0);
	}

	//-------------------------------------------------------------------
	//EstaActivaKeySuperTurbo
	//-------------------------------------------------------------------
	protected bool EstaActivaKeySuperTurbo()
	{
		return ((m_uActualEstadoTeclas & (uint)TTeclasPulsadas.MOTOR_KEY_SUPERTURBO) != 0);
	}

	//-------------------------------------------------------------------
	//MantenerMovimientoHaciaAtras
	//-------------------------------------------------------------------
	protected bool MantenerMovimientoHaciaAtras()
	{
		return m_bMantenerMovimientoHaciaAtras;
	}

    //-------------------------------------------------------------------
    //MiSav
    //-------------------------------------------------------------------
    private int MiSav(ISavRW _pRW)
    {
        int uCuantos;

        // The explosion count goes first in both directions. On write it is the current count; on
        // read it is the stored value that drives the loop below.
        uCuantos = _pRW.savType(m_Explosiones.Cuenta());

        if (_pRW.IsReading() == false)
        {
            TExplosionAlMotor[] paAuxiliar;
            int iCuantos;
            TExplosionAlMotor Expl;

            paAuxiliar = m_Explosiones.m_paElementos;
            iCuantos = m_Explosiones.Cuenta();
            for (int i = 0; i < iCuantos; i++)
            {
                Expl = paAuxiliar[i];

				// Five fields per entry, in this fixed order: dummy flag, radius, height,
				// position, sector pointer. The read branch consumes them in the same order, and
				// no other field of TDatosExplosion is saved.
				_pRW.savType(Expl.bDummyExplosionado);
				_pRW.savType(Expl.DatosExplosion.fRadio);
                _pRW.savType(Expl.DatosExplosion.fAltura);
                _pRW.savType(Expl.DatosExplosion.Posicion);
                _pRW.savPtr(Expl.DatosExplosion.pSector);
            }
        }
        else
        {
            TExplosionAlMotor Expl;
            // On read, the set is reinitialised with the count and refilled with new entries built
            // field by field.
            m_Explosiones.Init(uCuantos);
            for (int i = 0; i < uCuantos; i++)
            {
                Expl = new TExplosionAlMotor();

				Expl.bDummyExplosionado = _pRW.savType(Expl.bDummyExplosionado);
				Expl.DatosExplosion.fRadio = _pRW.savType(Expl.DatosExplosion.fRadio);
                Expl.DatosExplosion.fAltura = _pRW.savType(Expl.DatosExplosion.fAltura);
                Expl.DatosExplosion.Posicion = _pRW.savType(Expl.DatosExplosion.Posicion);
                Expl.DatosExplosion.pSector = _pRW.savPtr(Expl.DatosExplosion.pSector);

                m_Explosiones.Inserta(Expl);
            }
        }

        // The warning zone follows the explosions in the stream.
        _pRW.savSerialiseInstance<CZonaAvisoAtropello>(ref m_pZonaAvisoAtropello);

        return 0;
    }

    //-------------------------------------------------------------------
    //PuedeArrascarPared
    //-------------------------------------------------------------------
    protected bool PuedeArrascarPared(TEstadoEstaticoDinamico EstEstDin)
    {
        bool bRes = false;

        // Chooses the scrape correction by the shape of the body's collision volume. Without a
        // sector or a volume, or with another shape, the answer is false. Each helper may rewrite
        // EstEstDin's position, angle or sector.
        CVolColision pVol = m_pBicho.GetVolColision();
        if (EstEstDin.pSector != null && pVol != null)
        {
            switch (pVol.GetFormaVolumen())
            {
                case CVolColision.FormaVolumen.FORMAVOL_POLIGONAL:
                    {
                        bRes = PuedeArrascarParedVolumenPoligonal(EstEstDin, (CVolColisionPoligonal)pVol);
                        break;
                    }
                case CVolColision.FormaVolumen.FORMAVOL_PUNTUAL:
                    {
                        // Only the punctual path takes the sector criterion as an argument; the
                        // other paths read m_pFCriterioSectorValido themselves.
                        bRes = PuedeArrascarParedVolumenPuntual(EstEstDin, pVol, m_pFCriterioSectorValido);
                        break;
                    }
                case CVolColision.FormaVolumen.FORMAVOL_CILINDRICO:
                    {
                        bRes = PuedeArrascarParedVolumenCilindrico(EstEstDin, (CVolColisionCilindro)pVol);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        return (bRes);
    }

    //----------------------------------------------------------------
    //PuedeArrascarParedVolumenPuntual
    //----------------------------------------------------------------
    protected bool PuedeArrascarParedVolumenPuntual(TEstadoEstaticoDinamico EstEstDin, CVolColision pVolCol,
        FN_SECTOR_CRITERIA pFCondicionSectorValido)
    {
        // Starts valid: when the trace from the body's current position to the candidate succeeds,
        // nothing changes and the method returns true.
        bool bResultadoValido = true;

        TVector3 DestinoFinal = new TVector3();
        TSector pSectorDestinoChoque = null;
        TPared pParedChoque = null;

        // Obtenemos la pared que le dio al bicho
        if ((m_pBicho.GetSector().GetMapa().TraceLineMoveCriteria(m_pBicho.m_DescPos.Posicion, EstEstDin.Posicion,
            m_pBicho.GetSector(), GetMaxSubida(), GetMaxBajada(),
            pFCondicionSectorValido,
            ref pSectorDestinoChoque, ref DestinoFinal, ref pParedChoque)) == false)
        {
            // A failed trace with no wall reported gives false. When a wall is reported, the
            // candidate slides along it instead.
            if (pParedChoque == null)
            {
                return false;
            }
            else
            {
                TVector3 VectorTraslacion = new TVector3();

                float fLambda = 0.0f;

                TVector2 VectorDireccion;
                VectorDireccion = new TVector2();
                VectorDireccion.x = pParedChoque.pV1.Coords.x - pParedChoque.pV0.Coords.x;
                VectorDireccion.y = pParedChoque.pV1.Coords.y - pParedChoque.pV0.Coords.y;

                // Projects the candidate onto the wall's line, so V0 + λ·(V1 − V0) is the foot of
                // the perpendicular. For example, a wall from (0,0) to (10,0) and a candidate at
                // (4,−2) give λ = 0.4 and the point (4,0).
                Geometry.geom2d_project_point_on_line(EstEstDin.Posicion.x, EstEstDin.Posicion.y, pParedChoque.pV0.Coords.x,
                    pParedChoque.pV0.Coords.y, VectorDireccion.x, VectorDireccion.y, ref fLambda);

                VectorTraslacion.x = pParedChoque.pV0.Coords.x + fLambda * VectorDireccion.x;
                VectorTraslacion.y = pParedChoque.pV0.Coords.y + fLambda * VectorDireccion.y;

                // The foot point goes through DefsMotores.TiraHaciaCentroide with the sector the
                // first trace reached, and its z comes from that sector's height.
                DefsMotores.TiraHaciaCentroide(ref VectorTraslacion, pSectorDestinoChoque);
                VectorTraslacion.z = pSectorDestinoChoque.GetAltura(VectorTraslacion);

                // EstEstDin's position is overwritten before the second trace, so it stays changed
                // even if that trace fails.
                EstEstDin.Posicion = VectorTraslacion;

                // The second trace writes the sector and position it reaches back into EstEstDin
                // through its ref arguments.
                if ((m_pBicho.GetSector().GetMapa().TraceLineMoveCriteria(m_pBicho.m_DescPos.Posicion, EstEstDin.Posicion,
                    m_pBicho.GetSector(), GetMaxSubida(), GetMaxBajada(),
                    pFCondicionSectorValido,
                    ref EstEstDin.pSector, ref EstEstDin.Posicion, ref pParedChoque)) == false)
                {
                    bResultadoValido = false;
                }
                else
                {
                    TAngulo AnguloMaximaLegalidad = new TAngulo();
                    AnguloMaximaLegalidad.SetAtan2(VectorTraslacion.y - m_pBicho.m_DescPos.Posicion.y,
                        VectorTraslacion.x - m_pBicho.m_DescPos.Posicion.x);

                    // On success, the candidate angle turns one degree toward the direction from
                    // the body to the slid point, on the side SentidoPositivoMasCercano picks.
                    if (m_pBicho.GetAngulo().SentidoPositivoMasCercano(AnguloMaximaLegalidad))
                    {
                        EstEstDin.Ang.SetSuma(EstEstDin.Ang, TAngulo.MakeAnguloGrados(1.0f));
                    }
                    else
                    {
                        EstEstDin.Ang.SetResta(EstEstDin.Ang, TAngulo.MakeAnguloGrados(1.0f));
                    }
                }
            }
        }

        return (bResultadoValido);
    }

    //-------------------------------------------------------------------
    //PuedeArrascarParedVolumenPuntual3D
    //-------------------------------------------------------------------
    protected bool PuedeArrascarParedVolumenPuntual3D(TEstadoEstaticoDinamico EstEstDin, CVolColision pVolCol)
    {
        // Same slide as the punctual version, but the trace hits only walls in 3D. The projected
        // point keeps the candidate's z, the body's current sector goes to
        // DefsMotores.TiraHaciaCentroide, and the second trace writes only the sector into
        // EstEstDin, leaving the position at the slid point.
        bool bResultadoValido = true;

        TVector3 DestinoFinal = new TVector3();
        TSector pSectorDestinoChoque = null;
        TPared pParedChoque = null;

        // Obtenemos la pared que le dio al bicho
        if ((m_pBicho.GetSector().GetMapa().TraceLineMoveSoloChocaParedes3D(m_pBicho.m_DescPos.Posicion, EstEstDin.Posicion,
            m_pBicho.GetSector(), ref pSectorDestinoChoque, ref DestinoFinal, ref pParedChoque)) == false)
        {
            TVector3 VectorTraslacion = new TVector3();

            float fLambda = 0.0f;

            TVector2 VectorDireccion;
            VectorDireccion = new TVector2();
            VectorDireccion.x = pParedChoque.pV1.Coords.x - pParedChoque.pV0.Coords.x;
            VectorDireccion.y = pParedChoque.pV1.Coords.y - pParedChoque.pV0.Coords.y;

            Geometry.geom2d_project_point_on_line(EstEstDin.Posicion.x, EstEstDin.Posicion.y, pParedChoque.pV0.Coords.x,
                pParedChoque.pV0.Coords.y, VectorDireccion.x, VectorDireccion.y, ref fLambda);

            VectorTraslacion.x = pParedChoque.pV0.Coords.x + fLambda * VectorDireccion.x;
            VectorTraslacion.y = pParedChoque.pV0.Coords.y + fLambda * VectorDireccion.y;
            VectorTraslacion.z = EstEstDin.Posicion.z;

            DefsMotores.TiraHaciaCentroide(ref VectorTraslacion, m_pBicho.GetSector());

            EstEstDin.Posicion = VectorTraslacion;

            if ((m_pBicho.GetSector().GetMapa().TraceLineMoveSoloChocaParedes3D(m_pBicho.m_DescPos.Posicion, EstEstDin.Posicion,
                m_pBicho.GetSector(), ref EstEstDin.pSector, ref DestinoFinal, ref pParedChoque)) == false)
            {
                bResultadoValido = false;
            }
            else
            {
                TAngulo AnguloMaximaLegalidad = new TAngulo();
                AnguloMaximaLegalidad.SetAtan2(VectorTraslacion.y - m_pBicho.m_DescPos.Posicion.y,
                    VectorTraslacion.x - m_pBicho.m_DescPos.Posicion.x);

                if (m_pBicho.GetAngulo().SentidoPositivoMasCercano(AnguloMaximaLegalidad))
                {
                    EstEstDin.Ang.SetSuma(EstEstDin.Ang, TAngulo.MakeAnguloGrados(1.0f));
                }
                else
                {
                    EstEstDin.Ang.SetResta(EstEstDin.Ang, TAngulo.MakeAnguloGrados(1.0f));
                }
            }
        }

        return (bResultadoValido);
    }

    //-------------------------------------------------------------------
    //PuedeArrascarParedVolumenPoligonal
    //-------------------------------------------------------------------
    protected bool PuedeArrascarParedVolumenPoligonal(TEstadoEstaticoDinamico EstEstDin, CVolColisionPoligonal pVolCol)
    {
        // Needs a sector. Each vertex of the body polygon at the candidate state is traced from
        // its centre, and the number of failures picks the path. One failure goes to
        // VerticeUnicoEnSectorInvalido, none goes to the wall-cut rotation below, and two or more
        // give false.
        bool bRes = false;

        if (EstEstDin.pSector != null)
        {
            CPolygonRegion2 PolyBich = new CPolygonRegion2();
            CVolColision.InitPolyMundo(PolyBich, pVolCol, EstEstDin.Posicion, EstEstDin.Ang);

            int iUniqueVertexIndex = 0;
            TSector pUniqueSectorInvolved = null;
            uint uIntersecciones = RecuentaPuntosIlegales(EstEstDin, PolyBich, ref iUniqueVertexIndex, ref pUniqueSectorInvolved);

            TAngulo NuevoAngIm = new TAngulo();
            TVector3 NuevaPosicionIm = new TVector3();
            TSector pNuevoSectorIm = null;

            if (uIntersecciones == 1)
            {
                bRes = VerticeUnicoEnSectorInvalido(EstEstDin, PolyBich, pVolCol, iUniqueVertexIndex, pUniqueSectorInvolved,
                        ref NuevoAngIm, ref NuevaPosicionIm, ref pNuevoSectorIm);
            }

            //Sólo han chocado las paredes. Esto es: más de dos puntos a lo sumo (de lo contrario sería
            //que el bicho se saldría del sector)
            if (uIntersecciones == 0)
            {
                // The whole-body test first uses the body's current angle with the candidate
                // position, not the candidate angle.
                NuevoAngIm = m_pBicho.GetAngulo();
                NuevaPosicionIm = EstEstDin.Posicion;
                pNuevoSectorIm = EstEstDin.pSector;
                //De esta manera no se detecta al coche avanzando muy pegadito a la pared:
                bRes = MotorCorrectoSobreSectores(pVolCol, NuevaPosicionIm, pNuevoSectorIm, NuevoAngIm);
                if (!bRes)
                {
                    // GetParedesChoquePoligono is asked for one cut wall and returns true only
                    // when it recorded exactly one.
                    const int MAXCUTTINGWALLS = 1;

                    TPared[] paCutWalls = new TPared[1];
                    TVector2[] paStartEdges = new TVector2[MAXCUTTINGWALLS];
                    TVector2[] paEndEdges = new TVector2[MAXCUTTINGWALLS];
                    if (GetParedesChoquePoligono(EstEstDin, PolyBich, paCutWalls, paStartEdges, paEndEdges, MAXCUTTINGWALLS))
                    {
                        TVector2 punto;
                        punto = new TVector2();

                        // Finds the point on the cut polygon edge at the same distance from the
                        // centre as the wall's start vertex. Rotating by the angle between the two
                        // directions, plus one degree in the same sign, carries that edge point
                        // past the vertex. For example, a difference of −6° becomes −7°, which is
                        // added to the candidate angle.
                        if (FindExitVertexCrossingVolumeEdge(EstEstDin, paCutWalls[0].GetCoordInicial(), paStartEdges[0], paEndEdges[0], ref punto) == true)
                        {
                            TAngulo Angulo_PE_pared_cut = new TAngulo();
                            Angulo_PE_pared_cut.SetAtan2(paCutWalls[0].GetCoordInicial().y - EstEstDin.Posicion.y,
                                                            paCutWalls[0].GetCoordInicial().x - EstEstDin.Posicion.x);

                            TAngulo Angulo_PE_cruce_arista = new TAngulo();
                            Angulo_PE_cruce_arista.SetAtan2(punto.y - EstEstDin.Posicion.y, punto.x - EstEstDin.Posicion.x);

                            TAngulo Angulo_v0;
                            Angulo_v0 = new TAngulo();
                            Angulo_v0.SetResta(Angulo_PE_pared_cut, Angulo_PE_cruce_arista);

                            if (Angulo_v0.EsPositivo())
                            {
                                Angulo_v0.SetSuma(Angulo_v0, TAngulo.MakeAnguloGrados(1.0f));
                            }
                            else
                            {
                                Angulo_v0.SetResta(Angulo_v0, TAngulo.MakeAnguloGrados(1.0f));
                            }

                            NuevoAngIm.SetSuma(EstEstDin.Ang, Angulo_v0);
                            bRes = MotorCorrectoSobreSectores(pVolCol, NuevaPosicionIm, pNuevoSectorIm, NuevoAngIm);
                        }
                    }
                }
            }

            // A new angle is accepted only within 10 degrees of the body's current angle. With a
            // current angle of 30°, a new 38° is kept and 45° gives false. On acceptance, the
            // angle, XY position and sector are written back, and z comes from the new sector's
            // height.
            if (bRes == true && pNuevoSectorIm != null)
            {
                if (NuevoAngIm.GetDistancia(m_pBicho.GetAngulo()).EsMayorQue(TAngulo.c_10_Ang))
                {
                    bRes = false;
                }
                else
                {
                    EstEstDin.Ang = NuevoAngIm;
                    EstEstDin.Posicion.x = NuevaPosicionIm.x;
                    EstEstDin.Posicion.y = NuevaPosicionIm.y;
                    EstEstDin.Posicion.z = pNuevoSectorIm.GetAltura(NuevaPosicionIm);
                    EstEstDin.pSector = pNuevoSectorIm;
                }
            }
        }

        return (bRes);
    }

    //-------------------------------------------------------------------
    //PuedeArrascarParedVolumenCilindrico
    //-------------------------------------------------------------------
    protected bool PuedeArrascarParedVolumenCilindrico(TEstadoEstaticoDinamico EstEstDin, CVolColisionCilindro pVolColCil)
    {
        bool bRes = false;
        TPared pPared = null;
        TVector3 NuevaPosicion;
        NuevaPosicion = new TVector3();

        // Finds the nearest wall under the cylinder that the criterion and the maximum climb
        // select. If no wall is found, or the wall is null, the result is false and EstEstDin is
        // untouched.
        if (CVolColision.CalcParedCondicionadaMasCercanaBajoVolumenCilindrico(pVolColCil, EstEstDin.Posicion, EstEstDin.pSector,
            m_pFCriterioSectorValido, ref pPared, GetMaxSubida()) == true)
        {
            if (pPared != null)
            {
                TVector3 PuntoDesplazado;

                PuntoDesplazado = new TVector3();

                float fLambdaProy = 0.0f;
                float fLambda = 0.0f;

                TVector2 Normal;
                Normal = new TVector2();
                GlobalMembers.HallaNormal(ref Normal, pPared.VecPared);
                GlobalMembers.NormalizeVector(ref Normal);

                // Intersects the wall line with the normal through the candidate. fLambda places
                // the foot along the wall, with 0 at V0 and 1 at V1.
                if (Geometry.geom2d_point_intersect_line_line(pPared.pV0.Coords.x, pPared.pV0.Coords.y, pPared.VecPared.x, pPared.VecPared.y,
                    EstEstDin.Posicion.x, EstEstDin.Posicion.y, Normal.x, Normal.y, ref fLambda, ref fLambdaProy) != 0)
                {
                    // Clearance is the radius plus 0.1, so a radius of 1 keeps the centre 1.1 from
                    // the wall or corner.
                    float fRadioVolumen = pVolColCil.GetRadio() + 0.1f;
                    // A foot outside the segment makes the nearer endpoint the obstacle, so the
                    // centre is pushed out from it along the endpoint→centre direction. For
                    // example, endpoint (0,0), candidate (−0.5,0) and radius 1 give (−1.1,0). The
                    // angle isn't touched on this path.
                    if (fLambda >= 1.0f || fLambda <= 0.0f)
                    {
                        TVector2 PuntoIntermedio;
                        PuntoIntermedio = new TVector2();

                        if (fLambda >= 1.0f)
                        {
                            PuntoIntermedio.x = pPared.pV1.Coords.x;
                            PuntoIntermedio.y = pPared.pV1.Coords.y;
                        }
                        else
                        {
                            //fLambda <= 0.0f
                            PuntoIntermedio.x = pPared.pV0.Coords.x;
                            PuntoIntermedio.y = pPared.pV0.Coords.y;
                        }

                        TVector2 DirSal;
                        DirSal = new TVector2();
                        DirSal.x = EstEstDin.Posicion.x - PuntoIntermedio.x;
                        DirSal.y = EstEstDin.Posicion.y - PuntoIntermedio.y;

                        GlobalMembers.NormalizeVector(ref DirSal);

                        NuevaPosicion.x = PuntoIntermedio.x + DirSal.x * fRadioVolumen;
                        NuevaPosicion.y = PuntoIntermedio.y + DirSal.y * fRadioVolumen;
                    }
                    else
                    {
                        PuntoDesplazado.x = pPared.pV0.Coords.x + (fLambda * pPared.VecPared.x);
                        PuntoDesplazado.y = pPared.pV0.Coords.y + (fLambda * pPared.VecPared.y);
                        PuntoDesplazado.z = EstEstDin.Posicion.z;

                        // Flipping the sign of the offset puts the centre on the other side of the
                        // wall when the wall's other sector exists and passes the criterion.
                        if (pPared.pOtroSector != null && m_pFCriterioSectorValido(pPared.pOtroSector) == true)
                        {
                            fRadioVolumen = -fRadioVolumen;
                        }

                        NuevaPosicion.x = PuntoDesplazado.x + (Normal.x * fRadioVolumen);
                        NuevaPosicion.y = PuntoDesplazado.y + (Normal.y * fRadioVolumen);

                        TAngulo aAux = new TAngulo();
                        aAux.SetAtan2(NuevaPosicion.y - m_pBicho.m_DescPos.Posicion.y,
                                            NuevaPosicion.x - m_pBicho.m_DescPos.Posicion.x);

                        TAngulo AnguloRelativo = new TAngulo();
                        AnguloRelativo.SetResta(aAux, m_pBicho.GetAngulo());
                        AnguloRelativo.SetAbs();

                        // The angle turns one degree toward the new position only when the heading
                        // to it differs from the body's angle by more than 2 degrees.
                        if (AnguloRelativo.EsMayorQue(TAngulo.MakeAnguloGrados(2.0f)) == true)
                        {
                            if (m_pBicho.GetAngulo().SentidoPositivoMasCercano(aAux))
                            {
                                EstEstDin.Ang.SetSuma(EstEstDin.Ang, TAngulo.MakeAnguloGrados(1.0f));
                            }
                            else
                            {
                                EstEstDin.Ang.SetResta(EstEstDin.Ang, TAngulo.MakeAnguloGrados(1.0f));
                            }
                        }
                    }

                    // Only X and Y change; z stays the candidate's. The position is written even
                    // when the checks below fail.
                    EstEstDin.Posicion.x = NuevaPosicion.x;
                    EstEstDin.Posicion.y = NuevaPosicion.y;

                    // The sector is found along the direct path from the body's current position.
                    // A missing sector or an illegal map position leaves the result false.
                    EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.m_DescPos.Posicion,
                                                        NuevaPosicion, m_pBicho.GetSector());
                    if (EstEstDin.pSector != null)
                    {
                        if (PosicionEnMapaEsLegal(EstEstDin) == true)
                        {
                            bRes = true;
                        }
                    }
                }
            }
        }

        return (bRes);
    }

    //-------------------------------------------------------------------
    //RecuentaPuntosIlegales
    //-------------------------------------------------------------------
    protected uint RecuentaPuntosIlegales(TEstadoEstaticoDinamico EstEstDin, CPolygonRegion2 Poly,
        ref int pUniqueVertexIndex, ref TSector ppUniqueSectorInvolved)
    {
        // Traces from the candidate centre to each polygon vertex, at the centre's height, and
        // counts the failures. The reported index and sector belong to the last failing vertex.
        // For example, with only vertex 2 of 4 failing, the result is 1 and the index is 2.
        uint uNumIntersecciones = 0;

        TPolygonEdge2[] pPolPE = Poly.GetEdges();

        int x0 = 0;
        TVector3 Dest;
        Dest = new TVector3();
        Dest.z = EstEstDin.Posicion.z;
        for (uint x1 = 0; x1 < Poly.GetNEdges(); x1++)
        {
            TSector pOut = null;

            Dest.x = pPolPE[x0].vPos.x;
            Dest.y = pPolPE[x0].vPos.y;
            if (EstEstDin.pSector.GetMapa().TraceLineMoveVehiculosRascado(EstEstDin.Posicion, Dest, EstEstDin.pSector,
                GetMaxSubida(), GetMaxBajada(), ref pOut) == false)
            {
                pUniqueVertexIndex = (int)x1;
                // The sector is found along the direct path to the vertex and may be null;
                // VerticeUnicoEnSectorInvalido then takes its off-map branch.
                ppUniqueSectorInvolved = EstEstDin.pSector.GetMapa().FindSectorDirec(EstEstDin.Posicion, Dest, EstEstDin.pSector);

                uNumIntersecciones++;
            }

            x0++;
        }
        return uNumIntersecciones;
    }

    //-------------------------------------------------------------------
    //VerticeUnicoEnSectorInvalido
    //-------------------------------------------------------------------
    protected bool VerticeUnicoEnSectorInvalido(TEstadoEstaticoDinamico EstEstDin, CPolygonRegion2 Poly, CVolColision pVolCol,
        int iUniqueVertexIndex, TSector pUniqueSectorInvolved, ref TAngulo pNuevoAng, ref TVector3 pNuevaPos, ref TSector ppNuevoSector)
    {
        // Looks for a rotation about the body's centre that moves the one offending vertex back to
        // a valid place. The vertex's distance from the centre sets the circle along which it
        // moves, and the exits are points where that circle crosses walls.
        bool bResultado = false;
        TVector2 VerticeDesprotegido = Poly.GetVertex((uint)iUniqueVertexIndex);

        float fRadiusMax = GlobalMembers.DistVector(new TVector2(EstEstDin.Posicion.x, EstEstDin.Posicion.y), VerticeDesprotegido);

        uint uNumHits = 0;

        const int DEFAULT_NUM_EXIT_INVALID_SECTOR = 100;

        // A fixed array of 100 exit slots; the Find helpers fill it by index and count the entries
        // in uNumHits.
        TExitInvalidSector[] paExit = Arrays.NewArray<TExitInvalidSector>(DEFAULT_NUM_EXIT_INVALID_SECTOR);
        // pNuevoAng starts at zero, so it is still zero afterwards when no exit is tried.
        pNuevoAng.Set(TAngulo.c_ZeroAng);
        if (pUniqueSectorInvolved != null)
        {
            // The first search looks for a wall start vertex lying on the circle, which takes a
            // single slot.
            FindExitPointsAroundInVertex(EstEstDin, fRadiusMax * fRadiusMax, pUniqueSectorInvolved, paExit, ref uNumHits);

            //Este if está para completar, en caso de estar mal calculado, el punto de salida. Como en el traceline los sectores validos serán
            // los del mundo y los sectores múltiples, el punto de salida es bueno. Los sectores válidos son los de los vehículos. Hay que chequear también.
            if (uNumHits == 0)
            {
                TSector[] pAux;
                int iNum;
                CDynamicSet<TSector> CachedAdyacentSectors = new CDynamicSet<TSector>(8);
                EstEstDin.pSector.GetMapa().GetpHashSector().GetConjuntoSectoresCirculo(new TVector2(EstEstDin.Posicion.x, EstEstDin.Posicion.y),
                    fRadiusMax, EstEstDin.pSector, CachedAdyacentSectors);

                pAux = CachedAdyacentSectors.m_paElementos;
                iNum = CachedAdyacentSectors.Cuenta();
                // The fallback scan covers walls of nearby sectors that pass the criterion. Those
                // whose mid-height is below the candidate's z plus 30 add their crossings of the
                // circle.
                for (int i = 0; i < iNum; i++)
                {
                    TSector pSectAux = pAux[i];
                    if (m_pFCriterioSectorValido(pSectAux) == true)
                    {
                        for (uint uPar = 0; uPar < pSectAux.GetNumParedes(); uPar++)
                        {
                            TPared pParedAux = pSectAux.GetPared(uPar);
                            float lAltura = (pParedAux.GetZFinal() + pParedAux.GetZInicial()) * 0.5f;

                            if (EstEstDin.Posicion.z + 30.0f > lAltura)
                            {
                                //Ignoramos las intersecciones de paredes múltiples, ya que éstas son
                                // sólo verdaderas si además estas en el sector ultramar.

                                FindExitPointsOnlyInWall(EstEstDin, pParedAux, paExit, ref uNumHits, fRadiusMax);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            //No ha sido posible calcular el sector que debe ejercer de contenedor (viniendo de fuera del mundo)
            FindPointsAroundExitingMap(EstEstDin, Poly, fRadiusMax, ref pNuevoAng, ref pNuevaPos, ref ppNuevoSector, paExit, ref uNumHits);
        }

        TAngulo AnguloFallido;
        AnguloFallido = new TAngulo();
        // Direction from the centre to the offending vertex. Subtracting it from an exit's
        // direction gives the rotation that carries the vertex there.
        AnguloFallido.SetAtan2(VerticeDesprotegido.y - EstEstDin.Posicion.y, VerticeDesprotegido.x - EstEstDin.Posicion.x);

        // Ordenacion, importante tenerlo en cuenta para ambas situaciones de salidas de vertices del poligono.
        SortIntersecs(paExit, uNumHits, AnguloFallido, EstEstDin);

        uint uCount = 0;
        bool bEncontrado = false;

        // Exits are tried starting from the smallest rotation. The vertex must scrape in the
        // rotation's sense: clockwise when the positive direction is nearer, anticlockwise
        // otherwise.
        for (uCount = 0; !bEncontrado && uCount < uNumHits; uCount++)
        {
            pNuevoAng.Set(paExit[uCount].NuevoAnguloImplicado);

            if (EstEstDin.Ang.SentidoPositivoMasCercano(pNuevoAng))
            {
                bEncontrado = ((CVolColisionPoligonal)pVolCol).VerticeArrascaClockwise((uint)iUniqueVertexIndex);
            }
            else
            {
                bEncontrado = ((CVolColisionPoligonal)pVolCol).VerticeArrascaAntiClockwise((uint)iUniqueVertexIndex);
            }

            if (bEncontrado)
            {
                TVector2 NuevaPosMasNormal;	//Nos aseguramos de meter al bicho por el lado del sector
                NuevaPosMasNormal = new TVector2();

                // Shifts the centre 0.4 along the normal of the exit's wall. The sign flips when
                // the wall has another sector and its own sector fails the criterion, and the exit
                // point gets the same offset below.
                MapaDefs.HallaNormal(ref NuevaPosMasNormal, paExit[uCount].pPared.VecPared);
                GlobalMembers.NormalizeVector(ref NuevaPosMasNormal);

                if (paExit[uCount].pPared.pOtroSector != null && m_pFCriterioSectorValido(paExit[uCount].pPared.pSector) == false)
                {
                    pNuevaPos.x = EstEstDin.Posicion.x - (NuevaPosMasNormal.x * 0.4f);
                    pNuevaPos.y = EstEstDin.Posicion.y - (NuevaPosMasNormal.y * 0.4f);
                }
                else
                {
                    pNuevaPos.x = EstEstDin.Posicion.x + (NuevaPosMasNormal.x * 0.4f);
                    pNuevaPos.y = EstEstDin.Posicion.y + (NuevaPosMasNormal.y * 0.4f);
                }

                ppNuevoSector = EstEstDin.pSector.GetMapa().FindSectorDirec(EstEstDin.Posicion, pNuevaPos, EstEstDin.pSector);

                TVector3 NuevaPosMas;
                NuevaPosMas = new TVector3();
                if (paExit[uCount].pPared.pOtroSector != null && m_pFCriterioSectorValido(paExit[uCount].pPared.pSector) == false)
                {
                    NuevaPosMas.x = paExit[uCount].Pos.x - (NuevaPosMasNormal.x * 0.4f);
                    NuevaPosMas.y = paExit[uCount].Pos.y - (NuevaPosMasNormal.y * 0.4f);
                }
                else
                {
                    NuevaPosMas.x = paExit[uCount].Pos.x + (NuevaPosMasNormal.x * 0.4f);
                    NuevaPosMas.y = paExit[uCount].Pos.y + (NuevaPosMasNormal.y * 0.4f);
                }
                NuevaPosMas.z = paExit[uCount].pPared.pSector.GetAltura(NuevaPosMas.x, NuevaPosMas.y);

                //Como la nueva posición y el nuevo ángulo me los acaban de proceder de un algoritmo que busca paredes colisionadas ó
                // que las evita ó por donde el bicho se saldría del sector correspodiente, confiamos en K del framework 3D.
                bEncontrado = (ppNuevoSector.GetMapa().TraceLineMoveConEsquivablesCriteria(pNuevaPos, NuevaPosMas, ppNuevoSector, GetMaxSubida(), GetMaxBajada(),
                    m_pFCriterioSectorValido, m_pBicho, null));

                // A failed trace clears bEncontrado, and the next exit is tried. A passing trace
                // ends the loop whatever MotorCorrectoSobreSectores answers, leaving bResultado
                // false if the body doesn't fit.
                if (bEncontrado)
                {
                    bResultado = MotorCorrectoSobreSectores(pVolCol, pNuevaPos, ppNuevoSector, pNuevoAng);
                }
            }
        }

        // Prueba porque no encuentra sector de btansito, valido, adyacente, no ultramar
        if (bResultado == false)
        {
            // Last resort: the two walls that cut the polygon's edges.
            TPared[] cutWall = Arrays.NewArray<TPared>(2);
            TVector2[] cutPointIni = new TVector2[2];
            TVector2[] cutPointFin = new TVector2[2];
            bool encontrado;

            if (GetParedesChoquePoligono(EstEstDin, Poly, cutWall, cutPointIni, cutPointFin, 2))
            {
                // When the same wall is cut twice, its own crossings are sorted, and the smallest
                // rotation is tested at the unchanged position.
                if (cutWall[0] == cutWall[1])
                {
                    uNumHits = 0;
                    TExitInvalidSector[] aeiExitSObranteDelante = Arrays.NewArray<TExitInvalidSector>(2);
                    FindExitPointsOnlyInWall(EstEstDin, cutWall[0], aeiExitSObranteDelante, ref uNumHits, fRadiusMax);
                    SortIntersecs(aeiExitSObranteDelante, uNumHits, AnguloFallido, EstEstDin);

                    {
                        pNuevoAng.Set(aeiExitSObranteDelante[0].NuevoAnguloImplicado);
                        bResultado = MotorCorrectoSobreSectores(pVolCol, EstEstDin.Posicion, EstEstDin.pSector, pNuevoAng);
                    }
                }
                else
                {
                    TVector2 punto;
                    punto = new TVector2();

                    TAngulo TempoAng1;
                    TempoAng1 = new TAngulo();
                    // TempoAng1 is the rotation implied by the last exit tried, or minus the
                    // vertex direction when none was tried. Each wall offers the rotation that
                    // carries its edge crossing onto its start vertex, plus one degree. An offer
                    // that goes further than TempoAng1 in its direction replaces TempoAng2, so
                    // with TempoAng1 = +5°, offers of +8° then +9° leave +9°, and +8° then +3°
                    // leave +8°.
                    TempoAng1.SetResta(pNuevoAng, AnguloFallido);
                    TAngulo TempoAng2;
                    TempoAng2 = new TAngulo();
                    TempoAng2.Set(TempoAng1);

                    for (uint i = 0; i < 2; ++i)
                    {
                        encontrado = FindExitVertexCrossingVolumeEdge(EstEstDin, cutWall[i].GetCoordInicial(),
                                cutPointIni[i], cutPointFin[i], ref punto);

                        if (encontrado)
                        {
                            TAngulo Angulo_PE_pared_cut;
                            Angulo_PE_pared_cut = new TAngulo();
                            Angulo_PE_pared_cut.SetAtan2(cutWall[i].GetCoordInicial().y - EstEstDin.Posicion.y,
                                    cutWall[i].GetCoordInicial().x - EstEstDin.Posicion.x);
                            TAngulo Angulo_PE_cruce_arista;
                            Angulo_PE_cruce_arista = new TAngulo();
                            Angulo_PE_cruce_arista.SetAtan2(punto.y - EstEstDin.Posicion.y, punto.x - EstEstDin.Posicion.x);
                            TAngulo Angulo_v0;
                            Angulo_v0 = new TAngulo();
                            Angulo_v0.SetResta(Angulo_PE_pared_cut, Angulo_PE_cruce_arista);

                            if (Angulo_v0.EsPositivo())
                            {
                                Angulo_v0.SetSuma(Angulo_v0, TAngulo.MakeAnguloGrados(1.0f));
                            }
                            else
                            {
                                Angulo_v0.SetResta(Angulo_v0, TAngulo.MakeAnguloGrados(1.0f));
                            }

                            if ((TempoAng1.EsPositivo() && Angulo_v0.EsMayorQue(TempoAng1)) ||
                                    (!TempoAng1.EsPositivo() && Angulo_v0.EsMenorQue(TempoAng1)))
                            {
                                TempoAng2 = Angulo_v0;
                            }
                        }
                    }

                    // Only a replaced value is applied: it is added to the candidate angle and
                    // tested at the unchanged position.
                    if (!TempoAng1.EsIgual(TempoAng2))
                    {
                        pNuevoAng.SetSuma(EstEstDin.Ang, TempoAng2);
                        bResultado = MotorCorrectoSobreSectores(pVolCol, EstEstDin.Posicion, EstEstDin.pSector, pNuevoAng);
                    }
                }
            }
        }

        return (bResultado);
    }

    //-------------------------------------------------------------------
    //FindExitPointsAround
    //-------------------------------------------------------------------
    protected void FindExitPointsAround(TEstadoEstaticoDinamico EstEstDin, float fRadio,
        TSector pSector, TExitInvalidSector[] pHits, ref uint puNumHits)
    {
        // Marks the sector visited before walking its walls. FindExitPointsInWall skips walls into
        // visited sectors, so the recursion can't come back into this one.
        TPared[] paAuxPA = pSector.GetParedes();

        int iIndicePared = 0;

        pSector.SetVisitado();

        for (uint uPar = 0; uPar < pSector.GetNumParedes(); uPar++)
        {
            FindExitPointsInWall(EstEstDin, paAuxPA[iIndicePared], pHits, ref puNumHits, fRadio);
            iIndicePared++;
        }
    }

    //-------------------------------------------------------------------
    //FindPointsAroundExitingMap
    //-------------------------------------------------------------------
    protected void FindPointsAroundExitingMap(TEstadoEstaticoDinamico EstEstDin, CPolygonRegion2 Poly, float fRadioMax,
        ref TAngulo pNuevoAng, ref TVector3 pNuevaPos, ref TSector ppNuevoSector, TExitInvalidSector[] pHits, ref uint puNumHits)
    {
        // Collects exits only from outer walls, those with no other sector, of the sectors under
        // the polygon that pass the criterion. Each wall is marked visited, so a wall reached
        // again adds nothing.
        bool bEsqui;
        CDynamicSet<TSector> SectoresInvolucrados = new CDynamicSet<TSector>(10);
        CVolColision.CalcSectoresBajoPoligono(Poly, EstEstDin.pSector, SectoresInvolucrados);

        TSector[] pAux;
        int iNum;
        pAux = SectoresInvolucrados.m_paElementos;
        iNum = SectoresInvolucrados.Cuenta();
        for (int i = 0; i < iNum; i++)
        {
            TSector pSect;
            pSect = pAux[i];
            uint uParedes;
            uParedes = pSect.GetNumParedes();

            TPared[] paPar;
            paPar = pSect.GetParedes();
            int iPar;
            iPar = 0;

            bEsqui = m_pFCriterioSectorValido(pSect);

            while (uParedes-- > 0)
            {
                bool bCondOtroSector = false;

                bCondOtroSector = (paPar[iPar].pOtroSector == null);

                if (paPar[iPar].EstaVisitada() == false && bEsqui == true &&
                        bCondOtroSector == true)
                {
                    paPar[iPar].SetVisitada();

                    //No valen puntos de salida multisector porque al ser multisector es fácil calcular hacia que lado hay que esquivar.
                    FindExitPointsOnlyInWall(EstEstDin, paPar[iPar], pHits, ref puNumHits, fRadioMax);
                }

                iPar++;
            }
        }
    }

    //-------------------------------------------------------------------
    //FindExitPointsInWall
    //-------------------------------------------------------------------
    protected void FindExitPointsInWall(TEstadoEstaticoDinamico EstEstDin, TPared pParedes, TExitInvalidSector[] pHits,
        ref uint puNumHits, float fRadio)
    {
        // Handles only walls leading into an unvisited sector, intersecting the wall segment with
        // the circle of radius fRadio around the candidate.
        if (pParedes.pOtroSector != null)
        {
            if (pParedes.pOtroSector.EstaVisitado() == false)
            {
                float fLambda0 = 0.0f;
                float fLambda1 = 0.0f;

                int iCorteValido = Geometry.geom2d_points_intersect_segment_circle(
                    pParedes.GetCoordInicial().x, pParedes.GetCoordInicial().y, pParedes.VecPared.x, pParedes.VecPared.y,
                    EstEstDin.Posicion.x, EstEstDin.Posicion.y, fRadio, ref fLambda0, ref fLambda1);

                TVector2 PuntoAux;
                PuntoAux = new TVector2();
                TVector3 PuntoV3;
                PuntoV3 = new TVector3();
                TVector2 VectorDireccion;
                VectorDireccion = new TVector2();

                //Primer punto, el que mayor parámetro lambda tiene y además es
                // la intersección más cercana al punto de control.
                if (iCorteValido != 0 && fLambda1 >= 0.0f && fLambda1 <= 1.0f)
                {
                    PuntoAux.x = pParedes.GetCoordInicial().x + (fLambda1 * pParedes.VecPared.x);
                    PuntoAux.y = pParedes.GetCoordInicial().y + (fLambda1 * pParedes.VecPared.y);

                    float lAltura = (pParedes.GetZInicial() + pParedes.GetZFinal()) * 0.5f;
                    // A crossing is kept only on a passable wall whose mid-height is above the
                    // candidate's z and below z + 50. The base ParedAtravesable always answers
                    // false, so without an override nothing is recorded here.
                    if (ParedAtravesable(pParedes) == true && lAltura > EstEstDin.Posicion.z && lAltura < EstEstDin.Posicion.z + 50.0f)
                    {
                        pHits[puNumHits].Pos = PuntoAux;
                        pHits[puNumHits].pPared = pParedes;
                        puNumHits++;
                    }
                    else
                    {
                        // Otherwise the search spreads into the sector behind the wall, and then
                        // down through stacked sectors.
                        if (pParedes.GetOtroSector() != null &&
                            pParedes.GetOtroSector().EstaVisitado() == false)
                        {
                            FindExitPointsAround(EstEstDin, fRadio, pParedes.GetOtroSector(), pHits, ref puNumHits);
                        }

                        bool bSalir = (pParedes.GetOtroSector() == null ||
                            (pParedes.GetOtroSector() != null && pParedes.pOtroSector.EsSuperpuesto() == false));

                        TSector pAux = pParedes.GetSector();
                        TSector pDos = null;

                        // Steps the crossing one unit toward the candidate centre. The loop then
                        // asks FindSector3D for the sector one unit below each level's height at
                        // that point, exploring each new unvisited one, and continues while the
                        // sector found is EsSuperpuesto.
                        GlobalMembers.SubVector(ref VectorDireccion, new TVector2(EstEstDin.Posicion.x, EstEstDin.Posicion.y), PuntoAux);
                        GlobalMembers.NormalizeVector(ref VectorDireccion);
                        GlobalMembers.AddVector(ref PuntoAux, PuntoAux, VectorDireccion);

                        PuntoV3.x = PuntoAux.x;
                        PuntoV3.y = PuntoAux.y;

                        while (bSalir == false)
                        {
                            PuntoV3.z = pAux.GetAltura(PuntoAux);
                            PuntoV3.z -= 1.0f;

                            pDos = pAux.GetMapa().FindSector3D(PuntoV3);

                            if (pDos != null && pDos != pAux)
                            {
                                if (pDos.EstaVisitado() == false)
                                {
                                    FindExitPointsAround(EstEstDin, fRadio, pDos, pHits, ref puNumHits);
                                }

                                bSalir = (pDos.EsSuperpuesto() == false);
                                pAux = pDos;
                            }
                            else
                            {
                                bSalir = true;
                            }
                        }
                    }
                }

                //Segundo punto, alguna deformación en el parámetro lambda0 era posible...
                if (iCorteValido != 0 && fLambda0 >= 0.0f && fLambda0 <= 1.0f)
                {
                    PuntoAux.x = pParedes.GetCoordInicial().x + (fLambda0 * pParedes.VecPared.x);
                    PuntoAux.y = pParedes.GetCoordInicial().y + (fLambda0 * pParedes.VecPared.y);

                    float lAltura = (pParedes.GetZInicial() + pParedes.GetZFinal()) * 0.5f;
                    // The second crossing returns right after it is recorded, while the first
                    // crossing falls through to this block.
                    if (ParedAtravesable(pParedes) == true && lAltura > EstEstDin.Posicion.z && lAltura < EstEstDin.Posicion.z + 50.0f)
                    {
                        pHits[puNumHits].Pos = PuntoAux;
                        pHits[puNumHits].pPared = pParedes;
                        puNumHits++;
                        return;
                    }
                    else
                    {
                        if (pParedes.GetOtroSector() != null &&
                            pParedes.GetOtroSector().EstaVisitado() == false)
                        {
                            FindExitPointsAround(EstEstDin, fRadio, pParedes.GetOtroSector(), pHits, ref puNumHits);
                        }

                        bool bSalir = (pParedes.GetOtroSector() == null ||
                            (pParedes.GetOtroSector() != null && pParedes.pOtroSector.EsSuperpuesto() == false));

                        TSector pAux = pParedes.GetSector();
                        TSector pDos = null;

                        GlobalMembers.SubVector(ref VectorDireccion, new TVector2(EstEstDin.Posicion.x, EstEstDin.Posicion.y), PuntoAux);
                        GlobalMembers.NormalizeVector(ref VectorDireccion);
                        GlobalMembers.AddVector(ref PuntoAux, PuntoAux, VectorDireccion);

                        PuntoV3.x = PuntoAux.x;
                        PuntoV3.y = PuntoAux.y;

                        while (bSalir == false)
                        {
                            PuntoV3.z = pAux.GetAltura(PuntoAux);
                            PuntoV3.z -= 1.0f;

                            pDos = pAux.GetMapa().FindSector3D(PuntoV3);

                            if (pDos != null && pDos != pAux)
                            {
                                if (pDos.EstaVisitado() == false)
                                {
                                    FindExitPointsAround(EstEstDin, fRadio, pDos, pHits, ref puNumHits);
                                }

                                bSalir = (pDos.EsSuperpuesto() == false);
                                pAux = pDos;
                            }
                            else
                            {
                                bSalir = true;
                            }
                        }
                    }
                }
            }
        }
    }

    //-------------------------------------------------------------------
    //FindExitPointsOnlyInWall
    //-------------------------------------------------------------------
    protected void FindExitPointsOnlyInWall(TEstadoEstaticoDinamico EstEstDin, TPared pParedes,
        TExitInvalidSector[] pHits, ref uint puNumHits, float fRadio)
    {
        // Records every crossing of the wall segment with the circle, up to two, without the
        // passability and height tests. For example, wall (0,0)–(10,0), centre (5,3), radius 5:
        // (x−5)² + 9 = 25 gives x = 1 and 9, so λ = 0.1 and 0.9, and the points (1,0) and (9,0).
        float fLambda0 = 0.0f;
        float fLambda1 = 0.0f;

        if (Geometry.geom2d_points_intersect_segment_circle(
            pParedes.GetCoordInicial().x, pParedes.GetCoordInicial().y, pParedes.VecPared.x, pParedes.VecPared.y,
                EstEstDin.Posicion.x, EstEstDin.Posicion.y, fRadio, ref fLambda0, ref fLambda1) != 0)
        {
            if (fLambda1 >= 0.0f && fLambda1 <= 1.0f)
            {
                GlobalMembers.AddScaledVector(ref pHits[puNumHits].Pos, pParedes.GetCoordInicial(), pParedes.VecPared, fLambda1);
                pHits[puNumHits].pPared = pParedes;
                puNumHits++;
            }

            if (fLambda0 >= 0.0f && fLambda0 <= 1.0f)
            {
                GlobalMembers.AddScaledVector(ref pHits[puNumHits].Pos, pParedes.GetCoordInicial(), pParedes.VecPared, fLambda0);
                pHits[puNumHits].pPared = pParedes;
                puNumHits++;
            }
        }
    }

    //-------------------------------------------------------------------
    //FindExitPointsAroundInVertex
    //-------------------------------------------------------------------
    protected void FindExitPointsAroundInVertex(TEstadoEstaticoDinamico EstEstDin, float fRadio_2, TSector pSector, TExitInvalidSector[] pHits,
        ref uint puNumHits)
    {
        // fRadio_2 is the squared radius. The loop stops at the first hit and runs only while
        // puNumHits is 0, writing slot 0.
        TPared[] paAuxPA = pSector.GetParedes();
        int iIndicePared = 0;

        for (uint uPar = 0; uPar < pSector.GetNumParedes() && puNumHits == 0; uPar++)
        {	// solo necesito una para el vertice
            if (paAuxPA[iIndicePared] != null && paAuxPA[iIndicePared].pOtroSector != null && ParedAtravesable(paAuxPA[iIndicePared]))
            {
                // Compares squared distances: a wall start vertex passes when |d² − r²| < 0.16.
                // With r = 5 (r² = 25), a vertex at 5.01 gives d² ≈ 25.10 and passes, while one at
                // 5.02 gives about 25.20 and fails.
                if (Mathf.Abs(GlobalMembers.Mod2Vector(new TVector2(EstEstDin.Posicion.x - paAuxPA[iIndicePared].GetCoordInicial().x,
                        EstEstDin.Posicion.y - paAuxPA[iIndicePared].GetCoordInicial().y)) - fRadio_2) < 0.4f * 0.4f)
                {
                    TSector Out1 = null;
                    TVector3 v3Aux0;
                    v3Aux0 = new TVector3();

                    v3Aux0.x = paAuxPA[iIndicePared].GetCoordInicial().x;
                    v3Aux0.y = paAuxPA[iIndicePared].GetCoordInicial().y;
                    v3Aux0.z = 0.0f;

                    // The vertex also needs a clear trace from the candidate centre, with the
                    // target z set to 0.
                    if (EstEstDin.pSector.GetMapa().TraceLineMove(EstEstDin.Posicion, v3Aux0, EstEstDin.pSector, GetMaxSubida(), GetMaxBajada(), ref Out1))
                    {
                        pHits[0].Pos = paAuxPA[iIndicePared].GetCoordInicial();
                        pHits[0].pPared = paAuxPA[iIndicePared];
                        puNumHits = 1;
                    }
                }
            }

            iIndicePared++;
        }
    }

    //-------------------------------------------------------------------
    //SortIntersecs
    //-------------------------------------------------------------------
    protected void SortIntersecs(TExitInvalidSector[] pArrayIntersecs, uint uNumElementos, TAngulo AnguloFallido, TEstadoEstaticoDinamico EstEstDin)
    {
        // Each exit's implied angle is the candidate angle plus the rotation from the failed
        // vertex direction to the exit direction.
        if (uNumElementos > 0)
        {
            for (uint u = 0; u < uNumElementos; u++)
            {
                TAngulo Angular = new TAngulo();
                TAngulo aux1 = new TAngulo();
                Angular.SetAtan2(pArrayIntersecs[u].Pos.y - EstEstDin.Posicion.y, pArrayIntersecs[u].Pos.x - EstEstDin.Posicion.x);
                aux1.SetResta(Angular, AnguloFallido);
                pArrayIntersecs[u].NuevoAnguloImplicado.SetSuma(EstEstDin.Ang, aux1);
            }

            // Selection sort by angular distance from the candidate angle, smallest rotation
            // first. The outer check on uNumElementos keeps uNumElementos − 1 from wrapping when
            // the count is 0. For example, rotations of +20°, −5° and +12° end in the order −5°,
            // +12°, +20°.
            for (uint u = 0; u < uNumElementos - 1; u++)
            {
                float fMinAng = 100000000.0f;		//Ingente
                uint uMin = u;
                for (uint uOr = u; uOr < uNumElementos; uOr++)
                {
                    float fAux = pArrayIntersecs[uOr].NuevoAnguloImplicado.GetDistancia(EstEstDin.Ang).GetGrados();
                    if (fAux < fMinAng)
                    {
                        fMinAng = fAux;
                        uMin = uOr;
                    }
                }

                if (u != uMin)
                {
                    TExitInvalidSector TAux;
                    TAux = pArrayIntersecs[u];
                    pArrayIntersecs[u] = pArrayIntersecs[uMin];
                    pArrayIntersecs[uMin] = TAux;
                }
            }
        }
    }

    //-------------------------------------------------------------------
    //FindExitVertexCrossingVolumeEdge
    //-------------------------------------------------------------------
    protected bool FindExitVertexCrossingVolumeEdge(TEstadoEstaticoDinamico EstEstDin, TVector2 pVertex, TVector2 pPuntoIni, TVector2 pPuntoFin, ref TVector2 pPuntoSalida)

    {
        bool bResultado = false;
        float fLambdaDirFound = 0.0f;
        float fLambdaIntersection = 0.0f;
        // Radius from the centre to the wall vertex. The point on the polygon edge at that same
        // radius is where rotating the body about its centre brings the edge onto the vertex.
        float fRadVertex = GlobalMembers.ModVector(new TVector2(pVertex.x - EstEstDin.Posicion.x, pVertex.y - EstEstDin.Posicion.y));
        {
            TVector2 VectorDireccion;
            VectorDireccion = new TVector2();
            GlobalMembers.SubVector(ref VectorDireccion, pPuntoFin, pPuntoIni);
            if (Geometry.geom2d_points_intersect_segment_circle(pPuntoIni.x, pPuntoIni.y, VectorDireccion.x, VectorDireccion.y,
                    EstEstDin.Posicion.x, EstEstDin.Posicion.y, fRadVertex, ref fLambdaDirFound, ref fLambdaIntersection) != 0)
            {
                // When both parameters lie on the edge, the point nearer the wall vertex wins;
                // when only one does, that one is used.
                if (fLambdaIntersection >= 0 && fLambdaIntersection <= 1)
                {
                    GlobalMembers.AddScaledVector(ref pPuntoSalida, pPuntoIni, VectorDireccion, fLambdaIntersection);

                    if (fLambdaDirFound >= 0 && fLambdaDirFound <= 1)
                    {
                        TVector2 TempoPunto;
                        TempoPunto = new TVector2();
                        GlobalMembers.AddScaledVector(ref TempoPunto, pPuntoIni, VectorDireccion, fLambdaDirFound);

                        if (GlobalMembers.Dist2Vector(TempoPunto, pVertex) < GlobalMembers.Dist2Vector(pPuntoSalida, pVertex))
                        {
                            pPuntoSalida = TempoPunto;
                        }
                    }
                }
                else if (fLambdaDirFound >= 0 && fLambdaDirFound <= 1)
                {
                    {
                        GlobalMembers.AddScaledVector(ref pPuntoSalida, pPuntoIni, VectorDireccion, fLambdaDirFound);
                    }
                }
                // True whenever the circle meets the edge's line, even if neither parameter lies
                // in [0, 1]; pPuntoSalida then keeps the value it came in with.
                bResultado = true;
            }

            return (bResultado);
        }
    }

    //-------------------------------------------------------------------
    //GetParedesChoquePoligono
    //-------------------------------------------------------------------
    protected bool GetParedesChoquePoligono(TEstadoEstaticoDinamico EstEstDin, CPolygonRegion2 Poly, TPared[] _ppParedesCorte, TVector2[] _ppInicioAristas, TVector2[] _ppFinAristas, uint uNumCortes)
    {
        // Walks the polygon's edges starting from the last vertex, so the first edge closes the
        // loop, tracing centre→vertex for each end. Depending on which ends trace clear, it asks
        // the map for the wall hit or the wall left along the edge; when both ends agree, it also
        // searches back from the current end's sector. Walls are recorded with their edge ends up
        // to uNumCortes, and the result is true only when exactly that many were recorded.
        TPolygonEdge2 PolyAntecessor = Poly.GetEdge(Poly.GetNEdges() - 1);

        uint uActualWall = 0;

        TSector pSectAux;
        TSector pSectAntecesor;
        TVector3 PuntoDest;
        PuntoDest = new TVector3();
        PuntoDest.x = PolyAntecessor.vPos.x;
        PuntoDest.y = PolyAntecessor.vPos.y;

        bool bValidInAntecessor = EstEstDin.pSector.GetMapa().TraceLineMove(EstEstDin.Posicion, PuntoDest, EstEstDin.pSector, GetMaxSubida(), GetMaxBajada());
        pSectAntecesor = EstEstDin.pSector.GetMapa().FindSectorDirec(EstEstDin.Posicion, PolyAntecessor.vPos, EstEstDin.pSector);

        // The loop also stops once the previous vertex's sector is null.
        for (uint uPoints = 0; (uPoints < Poly.GetNEdges()) && (uActualWall < uNumCortes && pSectAntecesor != null); uPoints++)
        {
            TPolygonEdge2 Paux = Poly.GetEdge(uPoints);

            bool bValidInActual;
            TPared pWAux;

            TVector3 PuntoDest2;
            PuntoDest2 = new TVector3();
            PuntoDest2.x = Paux.vPos.x;
            PuntoDest2.y = Paux.vPos.y;
            bValidInActual = EstEstDin.pSector.GetMapa().TraceLineMove(EstEstDin.Posicion, PuntoDest2, EstEstDin.pSector, GetMaxSubida(), GetMaxBajada());
            pSectAux = EstEstDin.pSector.GetMapa().FindSectorDirec(EstEstDin.Posicion, Paux.vPos, EstEstDin.pSector);

            pWAux = null;

            if (bValidInAntecessor && !bValidInActual)
            {

                pSectAntecesor.GetMapa().TraceLineMoveBuscaParedChoque(PolyAntecessor.vPos, Paux.vPos, pSectAntecesor, GetMaxSubida(), GetMaxBajada(), ref pWAux);

                if (pWAux != null)
                {
                    uActualWall++;
                    // The guard stops a second find in the same step from writing past the arrays;
                    // the extra count then makes the result false.
                    if (uActualWall <= uNumCortes)
                    {
                        _ppInicioAristas[uActualWall - 1] = PolyAntecessor.vPos;
                        _ppFinAristas[uActualWall - 1] = Paux.vPos;
                        _ppParedesCorte[uActualWall - 1] = pWAux;
                    }
                }
            }
            if (!bValidInAntecessor && bValidInActual)
            {

                pSectAntecesor.GetMapa().TraceLineMoveBuscaParedDeschoque(PolyAntecessor.vPos, Paux.vPos, pSectAntecesor, GetMaxSubida(), GetMaxBajada(), ref pWAux);

                if (pWAux != null)
                {
                    uActualWall++;
                    if (uActualWall <= uNumCortes)
                    {
                        _ppInicioAristas[uActualWall - 1] = PolyAntecessor.vPos;
                        _ppFinAristas[uActualWall - 1] = Paux.vPos;
                        _ppParedesCorte[uActualWall - 1] = pWAux;
                    }
                }
            }
            if (bValidInAntecessor && bValidInActual)
            {
                pSectAntecesor.GetMapa().TraceLineMoveBuscaParedChoque(PolyAntecessor.vPos, Paux.vPos, pSectAntecesor, GetMaxSubida(), GetMaxBajada(), ref pWAux);

                if (pWAux != null)
                {
                    uActualWall++;
                    if (uActualWall <= uNumCortes)
                    {
                        _ppInicioAristas[uActualWall - 1] = PolyAntecessor.vPos;
                        _ppFinAristas[uActualWall - 1] = Paux.vPos;
                        _ppParedesCorte[uActualWall - 1] = pWAux;
                    }

                    pSectAntecesor.GetMapa().TraceLineMoveBuscaParedChoque(Paux.vPos, PolyAntecessor.vPos, pSectAux, GetMaxSubida(), GetMaxBajada(), ref pWAux);
                    if (pWAux != null)
                    {
                        uActualWall++;
                        if (uActualWall <= uNumCortes)
                        {
                            _ppInicioAristas[uActualWall - 1] = PolyAntecessor.vPos;
                            _ppFinAristas[uActualWall - 1] = Paux.vPos;
                            _ppParedesCorte[uActualWall - 1] = pWAux;
                        }
                    }
                }
            }
            if (!bValidInAntecessor && !bValidInActual)
            {
                pSectAntecesor.GetMapa().TraceLineMoveBuscaParedDeschoque(PolyAntecessor.vPos, Paux.vPos, pSectAntecesor, GetMaxSubida(), GetMaxBajada(), ref pWAux);

                if (pWAux != null)
                {
                    uActualWall++;
                    if (uActualWall <= uNumCortes)
                    {
                        _ppInicioAristas[uActualWall - 1] = PolyAntecessor.vPos;
                        _ppFinAristas[uActualWall - 1] = Paux.vPos;
                        _ppParedesCorte[uActualWall - 1] = pWAux;
                    }

                    pSectAntecesor.GetMapa().TraceLineMoveBuscaParedDeschoque(Paux.vPos, PolyAntecessor.vPos, pSectAux, GetMaxSubida(), GetMaxBajada(), ref pWAux);
                    if (pWAux != null)
                    {
                        uActualWall++;
                        if (uActualWall <= uNumCortes)
                        {
                            _ppInicioAristas[uActualWall - 1] = PolyAntecessor.vPos;
                            _ppFinAristas[uActualWall - 1] = Paux.vPos;
                            _ppParedesCorte[uActualWall - 1] = pWAux;
                        }
                    }
                }
            }

            PolyAntecessor = Paux;
            pSectAntecesor = pSectAux;
            bValidInAntecessor = bValidInActual;
        }

        return (uActualWall == uNumCortes);
    }

    //-------------------------------------------------------------------
    //ParedAtravesable
    //-------------------------------------------------------------------
    protected virtual bool ParedAtravesable(TPared pPared)
    {
        // With this answer, no wall counts as passable in the exit searches unless a motor
        // overrides it.
        return false;
    }

    //-------------------------------------------------------------------
    //MotorCorrectoSobreSectores
    //-------------------------------------------------------------------
    protected virtual bool MotorCorrectoSobreSectores(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang)
    {
        // Every scrape path that ends in this check fails unless a motor overrides it.
        return false;
    }

    //-------------------------------------------------------------------
    //InitZonaAvisoAtropello
    //-------------------------------------------------------------------
    private void InitZonaAvisoAtropello(CMsb pMsb)
    {
        // The zone's Init returning 0 means success and sets FL_MOTOR_ZONAAVISO. On failure the
        // instance is dropped and the bit cleared, keeping the field and the flag in step.
        m_pZonaAvisoAtropello = new CZonaAvisoAtropello();

        if ((m_pZonaAvisoAtropello.Init(pMsb)) == 0)
        {
            ActivaFlags((uint)FlagsMotor.FL_MOTOR_ZONAAVISO);
        }
        else
        {
            m_pZonaAvisoAtropello = null;
            DesactivaFlags((uint)FlagsMotor.FL_MOTOR_ZONAAVISO);
        }
    }

    //-------------------------------------------------------------------
    //EndZonaAvisoAtropello
    //-------------------------------------------------------------------
    private void EndZonaAvisoAtropello()
    {
        // Acts only while FL_MOTOR_ZONAAVISO is set, dropping the zone and the bit together.
        if (TieneZonaAvisoAtropello())
        {
            m_pZonaAvisoAtropello = null;
            DesactivaFlags((uint)FlagsMotor.FL_MOTOR_ZONAAVISO);
        }
    }

    //-------------------------------------------------------------------
    //BorraVars
    //-------------------------------------------------------------------
    private void BorraVars()
    {
        // Puts every field except m_bOk back to its starting value; Init and a Serialise read both
        // call it.
        m_EstadoPublico = CMotor.TEstado.ST_SIN_HACER_NADA;
        m_uTipoMotor = 0;
        m_uFlags = 0;
        m_fMaxSubida = 0.000001f;
        m_fMaxBajada = 0.000001f;
        m_uTicksUltimaColision = 0;
        GlobalMembers.SetVector(ref m_PosicionAnterior, 0.0f, 0.0f, 0.0f);
        GlobalMembers.SetVector(ref m_PosicionAnteriorExtra, 0.0f, 0.0f, 0.0f);
        m_bEsDestruidoPorColision = false;
        m_bDestruyePorColision = false;
        m_bAtropellaSiempre = false;
        // The body link and the sector criterion are cleared too, so they must be set again before
        // use.
        m_pBicho = null;

        m_pFCriterioSectorValido = null;

        m_Explosiones.Vacia();

        // The same fixed stamp that Serialise assigns on read.
        m_uNumVisita = 69;

        m_pZonaAvisoAtropello = null;
        m_ColisionesPeatones.Vacia();
        m_ColisionesNoPeatones.Vacia();
        m_ColisionesVolsEspeciales.Vacia();

        m_uAntiguoEstadoTeclas = 0;
        m_uActualEstadoTeclas = 0;
        m_uTickAntiguoEstadoTeclas = 0;
        m_uTickActualEstadoTeclas = 0;
        m_bMantenerMovimientoHaciaAtras = false;
        m_uCntrMantenerMovimientoHaciaAtras = 0;
    }

    //-------------------------------------------------------------------
    //LiberaVars
    //-------------------------------------------------------------------
    private void LiberaVars()
    {
        // End's release step covers the zone and the collision sets; explosions stay until the
        // next Run or BorraVars.
        EndZonaAvisoAtropello();

        VaciaConjuntoColisiones();
    }

    //----------------------------------------------------------------
    //RegistroName (static)
    //----------------------------------------------------------------
    public static string RegistroName(CMotor pObj)
    {
        // Naming and creation both go through RegistroMotores, so sav_registro can store a motor
        // by name and rebuild the same type.
        return RegistroMotores.GetTipoMotor(pObj);
    }

    //----------------------------------------------------------------
    //RegistroCreate (static)
    //----------------------------------------------------------------
    public static CMotor RegistroCreate(string pszNombre)
    {
        return RegistroMotores.CreaMotor(pszNombre);
    }


    //-------------------------------------------------------------------
    //sav_registro (static)
    //-------------------------------------------------------------------
    public static CMotor sav_registro(ISavRW _pRW, CMotor aThis)
    {
        string pszNombre;

        // Writes the registry name first, or an empty string for a null motor. On read, an empty
        // name gives null, and any other name creates that motor type through RegistroCreate
        // before its Serialise runs.
        pszNombre = _pRW.savStandardSerialise((aThis != null) ? (CMotor.RegistroName(aThis)) : (""));

        if (_pRW.IsReading() == true)
        {
            aThis = (pszNombre.Length > 0) ? (CMotor.RegistroCreate(pszNombre)) : (null);
        }

        if (aThis != null)
        {
            // The motor's own Serialise data follows the name in the stream.
            aThis.Serialise(_pRW);
        }

        return aThis;
    }

    //----------------------------------------------------------------
    //BorraEstadoEstaticoDinamico
    //----------------------------------------------------------------
    public void BorraEstadoEstaticoDinamico(TEstadoEstaticoDinamico EstEstDin)
    {
        // Zeroes every field of the given state: angle, angular speed, position, sector, speed and
        // velocity vector. EstEstDin must not be null.
        EstEstDin.Ang.SetZero();
        EstEstDin.VelAng.SetZero();
        GlobalMembers.SetVector(ref EstEstDin.Posicion, 0.0f, 0.0f, 0.0f);
        EstEstDin.pSector = null;
        EstEstDin.fVel = 0.0f;
        GlobalMembers.SetVector(ref EstEstDin.VecVel, 0.0f, 0.0f);
    }
}
