using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Animation filter for the T18 tracked vehicle: six road wheels per side, four drive wheels,
/// turret, gun with barrel recoil, hatch and a free X/Y/Z rotation. It keeps the last pose so it
/// can be saved and replayed into a rebuilt CFiltroT18 on load.
/// </summary>
public class CFiltroAnimadorT18 : CFiltroAnimador
{
    /// <summary>
    /// Bit values are stored in the save through m_FlagsModificadoresFiltro, so they must stay
    /// fixed.
    /// </summary>
    private enum TFlagsModificadoresFiltro
    {
        FMF_GIRASUSPENSION      = 1 << 0,
        FMF_ELEVASUSPENSION     = 1 << 1,
        FMF_AVANCECADENAL       = 1 << 2,
        FMF_AVANCECADENAR       = 1 << 3,
        FMF_INCLINACIONCANON    = 1 << 4,
        FMF_GIROTORRETA         = 1 << 5,
        FMF_RETROCESOTUBO       = 1 << 6,
        FMF_APERTURATAPA        = 1 << 7,
        FMF_GIROARBITRARIO      = 1 << 8
    };

    /// <summary>
    /// Sizes all per-wheel arrays and the wheel joint-id arrays. GetJointsID, UpdateFiltroJointsID,
    /// BorraVars and miSav all loop to this value.
    /// </summary>
    private const int   NUMRUEDASTANQUE = 6;
    private CFiltroT18                  m_pFiltroT18;                   //!< Filtro Animacion Rotacional

    // Pose del filtro rotacional, que es la que se aplicará a los joints
    private TAngulo                     m_GiraSuspensionLongitudinal;   //!< Suspension de longitudinal
    private TAngulo                     m_GiraSuspensionTransversal;    //!< Suspension de transversal
    private float                       m_fElevaSuspension;             //!< Incremento de altura de la carrocería
    private float                       m_fAvanceCadenaL;               //!< Avance cadena Izquierda
    private float                       m_fAvanceCadenaR;               //!< Avance cadena Derecha
    private float                       m_fInclinacionCanon;            //!< Angulo de inclinación del cañón
    private float                       m_fGiroTorreta;                 //!< Angulo giro de la torreta
    private float                       m_fRetrocesoTubo;               //!< Retroceso del tubo
    private float                       m_fAperturaTapa;                //!< Apertura tapa de la trampilla
    private float                       m_fGiroArbitrarioX;             //!< Giro somorosto X
    private float                       m_fGiroArbitrarioY;             //!< Giro somorosto Y
    private float                       m_fGiroArbitrarioZ;             //!< Giro somorosto Z


    // . Suspension individual de las ruedas
    private float[]                     m_afSuspensionRuedaL = new float[NUMRUEDASTANQUE];      // Suspension Rueda Izquierda
    private float[]                     m_afSuspensionRuedaR = new float[NUMRUEDASTANQUE];      // Suspension Rueda Derecha
    private bool[]                      m_abSuspensionRuedaL = new bool[NUMRUEDASTANQUE];       // Suspension Rueda Izquierda ganchada o no
    private bool[]                      m_abSuspensionRuedaR = new bool[NUMRUEDASTANQUE];       // Suspension Rueda Derecha ganchada o no

    protected int                       m_JointCarroceria;              //!< Joint id de la carroceria
    protected int                       m_JointTorreta;                 //!< Joint id de la torreta
    protected int                       m_JointCanon;                   //!< Joint id del cañon
    protected int[]                     m_JointRuedaR = new int[NUMRUEDASTANQUE];               //!< Array con los joints id de la ruedas derechas
    protected int[]                     m_JointRuedaL = new int[NUMRUEDASTANQUE];               //!< Array con los joints id de la ruedas izquierdas
    protected int                       m_JointTractoraFL;              //!< Joint id de la tractora izquierda dequalenex
    protected int                       m_JointTractoraFR;              //!< Joint id de la tractora derecha dequalenex
    protected int                       m_JointTractoraRL;              //!< Joint id de la tractora izquierda trasera
    protected int                       m_JointTractoraRR;              //!< Joint id de la tractora derecha trasera
    protected int                       m_JointTubo;                    //!< Joint id del tubo del cañon
    protected int                       m_JointTapa;                    //!< Joint id de la tapeta
    protected int                       m_JointRaiz;                    //!< Joint id de la raiz del propio objeto animado

    // Flags......
    private CFlags                      m_FlagsModificadoresFiltro = new CFlags();

    // Valores numericos
    private uint                        m_uMatCadenaIz;
    private uint                        m_uMatCadenaDer;

    public CFiltroAnimadorT18() : base()
    {
    }

    /// <summary>
    /// Returns 0 on success and 1 when IsOk() is false. It ends any previous setup and resets the
    /// pose and joint ids before the base Init runs.
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {
        // Usamos End para limpiar los recursos antes de empezar
        End();

        // Nothing below assigns this, so the cleanup branch does not run as the code stands.
        int Falla = 0;

        BorraVars();
        // Llamamos al Init ya implementado en CFiltroAnimador
        if (base.Init(pInfoAnim) == 0)
        {
            // Intentamos crear aquí m_pFiltroT18, especifico para el Tanque 18
            m_pFiltroT18 = new CFiltroT18();

            // Buscamos los IDs de los joints concretos de este objeto
            GetJointsID(pInfoAnim);
            // Must follow GetJointsID so the new filter receives the ids just found rather than
            // -1.
            UpdateFiltroJointsID();

            // Si Falla != 0 en este punto, entonces haremos un Cleanup - llamaremos a LiberaVars - Liberamos recursos explicitamente antes de destruir la 
            // Interfaz

            if (Falla != 0)
            {
                // Primero liberamos los recursos del Tanque
                LiberaVars();

                // Liberamos los recursos del padre llamando a CFiltroAnimador::End
                base.End();
            }

        }

        // Si hemos fallado retornamos 1
        if (!IsOk())
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Acts only while IsOk() holds, so calling it on an uninitialised object does nothing.
    /// </summary>
    public override void End()
    {
        // Liberar recursos en caso de que implementada esta clase IsOk() vuelva a true

        if (IsOk())
        {
            //.. Liberar recursos del tanque - Invocar LiberaVars()
            LiberaVars();
            // Invocar CFiltroAnimador::End()
            base.End();
        }

    }

    /// <summary>
    /// Right wheels use "rueda_drh" and left wheels use "rueda_izq", each with a two-digit,
    /// one-based suffix: index 0 gives "rueda_drh01" and index 5 gives "rueda_drh06". On the drive
    /// wheels, 01 is front and 02 is rear.
    /// </summary>
    public virtual void GetJointsID(CInfoAnim pInfoAnim)
    {
        m_JointCarroceria   = pInfoAnim.GetJointID("carroceria", true);
        m_JointTorreta      = pInfoAnim.GetJointID("torreta", true);
        m_JointCanon        = pInfoAnim.GetJointID("cannon_base", true);
        for (int i = 0; i < NUMRUEDASTANQUE; i++)
        {
            string buffer=new String(new char[512]);
            // The invariant culture keeps the generated joint names identical on every locale.
            buffer = System.Convert.ToString(string.Format(CultureInfo.InvariantCulture, "{0}{1:D2}","rueda_drh", i + 1));
            m_JointRuedaR[i] = pInfoAnim.GetJointID(buffer,true);  // Es váildo es decir que el Joint Existe
            buffer = System.Convert.ToString(string.Format(CultureInfo.InvariantCulture, "{0}{1:D2}", "rueda_izq", i + 1));
            m_JointRuedaL[i] = pInfoAnim.GetJointID(buffer, true);  // Es váildo es decir que el Joint Existe
        }
        m_JointTractoraFL   = pInfoAnim.GetJointID("tractora_izq01", true);
        m_JointTractoraFR   = pInfoAnim.GetJointID("tractora_drh01", true);
        m_JointTractoraRL   = pInfoAnim.GetJointID("tractora_izq02", true);
        m_JointTractoraRR   = pInfoAnim.GetJointID("tractora_drh02", true);
        m_JointTubo         = pInfoAnim.GetJointID("cannon_tubo", true);
        m_JointTapa         = pInfoAnim.GetJointID("trampilla", true);
        m_JointRaiz         = pInfoAnim.GetJointID("Dummy01", true);
    }

    /// <summary>
    /// Precondition: m_pFiltroT18 is not null. An id of -1 passes through the unchecked cast as
    /// 4294967295.
    /// </summary>
    public void UpdateFiltroJointsID()
    {
        // Asignamos los id de la interfaz de animacion
        m_pFiltroT18.SetJointCarroceria((uint)m_JointCarroceria);
        m_pFiltroT18.SetJointTorreta((uint)m_JointTorreta);
        m_pFiltroT18.SetJointCanon((uint)m_JointCanon);
        for (int i = 0; i < NUMRUEDASTANQUE; i++)
        { 
            m_pFiltroT18.SetJointRuedaR((uint)i, (uint)m_JointRuedaR[i]);
            m_pFiltroT18.SetJointRuedaL((uint)i, (uint)m_JointRuedaL[i]);
        }
        m_pFiltroT18.SetJointTractoraFL((uint)m_JointTractoraFL);
        m_pFiltroT18.SetJointTractoraFR((uint)m_JointTractoraFR);
        m_pFiltroT18.SetJointTractoraRL((uint)m_JointTractoraRL);
        m_pFiltroT18.SetJointTractoraRR((uint)m_JointTractoraRR);
        m_pFiltroT18.SetJointTubo((uint)m_JointTubo);
        m_pFiltroT18.SetJointTapa((uint)m_JointTapa);
        m_pFiltroT18.SetJointRaiz((uint)m_JointRaiz);
    }

    /// <summary>
    /// Null before Init, after End, and while a save is being read until miSav runs.
    /// </summary>
    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroT18;
    }

    /// <summary>
    /// Every setter drives the filter, marks its flag and keeps the value for the save. Each one
    /// needs Init to have run first, or the null filter throws.
    /// </summary>
    public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
        m_pFiltroT18.SetSuspension(angLongitudinal.GetRadianes(), angTransversal.GetRadianes());
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION);

        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);
    }

    public override void SetElevaSuspension(float fValorElevacion)
    {
        m_pFiltroT18.SetPlataforma(fValorElevacion);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION);

        m_fElevaSuspension = fValorElevacion;
    }

    public override void SetAvanceCadenaL(float fAvance)
    {
        m_pFiltroT18.SetAvanceCadenaL(fAvance);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAL);

        m_fAvanceCadenaL = fAvance;
    }

    public override void SetAvanceCadenaR(float fAvance)
    {
        m_pFiltroT18.SetAvanceCadenaR(fAvance);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAR);

        m_fAvanceCadenaR = fAvance;
    }

    public override void SetInclinacionCanon(float fAngle)
    {
        m_pFiltroT18.SetInclinacionCanon(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONCANON);

        m_fInclinacionCanon = fAngle;

    }

    public override void SetGiroTorreta(float fAngle)
    {
        m_pFiltroT18.SetGiroTorreta(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIROTORRETA);

        m_fGiroTorreta = fAngle;

    }


    public override void SetRetrocesoTubo(float fAngle)
    {
        m_pFiltroT18.SetRetrocesoTubo(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_RETROCESOTUBO);

        m_fRetrocesoTubo = fAngle;
    }

    public override void SetAperturaTapa(float fAngle)
    {
        m_pFiltroT18.SetAperturaTapa(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA);

        m_fAperturaTapa = fAngle;
    }

    /// <summary>
    /// nRueda must be 0..5. Otherwise the array store throws after the filter has already taken the
    /// height.
    /// </summary>
    public override void SetSuspensionRuedaL(uint nRueda, float fAltura)
    {
        m_pFiltroT18.SetSuspensionRuedaL(nRueda, fAltura);
        m_afSuspensionRuedaL[nRueda] = fAltura;
        m_abSuspensionRuedaL[nRueda] = true;
    }

    public override void SetSuspensionRuedaR(uint nRueda, float fAltura)
    {
        m_pFiltroT18.SetSuspensionRuedaR(nRueda, fAltura);
        m_afSuspensionRuedaR[nRueda] = fAltura;
        m_abSuspensionRuedaR[nRueda] = true;
    }

    /// <summary>
    /// All three angles share a single flag, so they are saved and restored as one unit.
    /// </summary>
    public override void SetGiroArbitrario(float fX, float fY, float fZ)
    {
        m_pFiltroT18.SetGiroArbitrario(fX, fY, fZ);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIROARBITRARIO);

        m_fGiroArbitrarioX = fX;
        m_fGiroArbitrarioY = fY;
        m_fGiroArbitrarioZ = fZ;
    }

    /// <summary>
    /// The only setters that tolerate a missing filter. The value is kept and applied by miSav once
    /// the filter exists.
    /// </summary>
    public override void SetMatCadenaL(uint uMatCadenaIz)
    {
        m_uMatCadenaIz = uMatCadenaIz;
        if (m_pFiltroT18!=null)
            m_pFiltroT18.SetMaterialCadenaL(m_uMatCadenaIz);
    }

    public override void SetMatCadenaR(uint uMatCadenaDer)
    {
        m_uMatCadenaDer = uMatCadenaDer;
        if (m_pFiltroT18 != null)
            m_pFiltroT18.SetMaterialCadenaR(m_uMatCadenaDer);
    }

    // Estado Interno del filtro
    private void BorraVars()
    {
        // Borramos estado interno
        m_GiraSuspensionLongitudinal.SetZero();
        m_GiraSuspensionTransversal.SetZero();
        m_fElevaSuspension = 0.0f;
        m_fAvanceCadenaL = 0.0f;
        m_fAvanceCadenaR = 0.0f;
        m_fInclinacionCanon = 0.0f;
        m_fGiroTorreta = 0.0f;
        m_fRetrocesoTubo = 0.0f;
        m_fAperturaTapa = 0.0f;
        for (int i = 0; i < NUMRUEDASTANQUE; i++)
        {
            m_afSuspensionRuedaL[i] = 0.0f;
            m_afSuspensionRuedaR[i] = 0.0f;
            m_abSuspensionRuedaL[i] = false;
            m_abSuspensionRuedaR[i] = false;
        }
        m_fGiroArbitrarioX = 0.0f;
        m_fGiroArbitrarioY = 0.0f;
        m_fGiroArbitrarioZ = 0.0f;

        // Ids de los joints del objeto a animar

        m_JointCarroceria = -1;
        m_JointTorreta = -1;
        m_JointCanon = -1;
        for (int i = 0; i < NUMRUEDASTANQUE; i++)
        {
            m_JointRuedaR[i] = -1;
            m_JointRuedaL[i] = -1;
        }
        m_JointTractoraFL = -1;
        m_JointTractoraFR = -1;
        m_JointTractoraRL = -1;
        m_JointTractoraRR = -1;
        m_JointTubo = -1;
        m_JointTapa = -1;
        m_JointRaiz = -1;

        // Borramos puntero
        m_pFiltroT18 = null;

    }

    // Liberación de recursos
    private void LiberaVars()
    {
        // Liberamos recursos. No borra estado interno
        m_pFiltroT18 = null;

    }

    // Serialización
    public override int Serialise(ISavRW _pRW)
    {
        // Clears the current pose before reading, so a loaded save does not mix with the live
        // state.
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        
        base.Serialise(_pRW);
        // Fields are touched only when the base class reports IsOk() after its own serialisation.
        if (IsOk())
        {
            // Flags first, then the fields in this exact order. The same sequence is used to read
            // and to write, so reordering breaks existing saves.
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            // Castings conocidos
            // Valores numericos
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_fElevaSuspension = _pRW.savType(m_fElevaSuspension);
            m_fAvanceCadenaL = _pRW.savType(m_fAvanceCadenaL);
            m_fAvanceCadenaR = _pRW.savType(m_fAvanceCadenaR);
            m_fInclinacionCanon = _pRW.savType(m_fInclinacionCanon);
            m_fGiroTorreta = _pRW.savType(m_fGiroTorreta);
            m_fRetrocesoTubo = _pRW.savType(m_fRetrocesoTubo);
            m_fAperturaTapa = _pRW.savType(m_fAperturaTapa);

            // . Suspension individual
            m_afSuspensionRuedaL = _pRW.savStandardSerialise(m_afSuspensionRuedaL);
            m_afSuspensionRuedaR = _pRW.savStandardSerialise(m_afSuspensionRuedaR);
            m_abSuspensionRuedaL = _pRW.savStandardSerialise(m_abSuspensionRuedaL);
            m_abSuspensionRuedaR = _pRW.savStandardSerialise(m_abSuspensionRuedaR);
            // The free rotation comes after the wheel arrays in the stream, and that position must
            // be kept.
            m_fGiroArbitrarioX = _pRW.savType(m_fGiroArbitrarioX);
            m_fGiroArbitrarioY = _pRW.savType(m_fGiroArbitrarioY);
            m_fGiroArbitrarioZ = _pRW.savType(m_fGiroArbitrarioZ);

            // Ids de los joints del objeto a animar
            m_JointCarroceria = _pRW.savType(m_JointCarroceria);
            m_JointTorreta = _pRW.savType(m_JointTorreta);
            m_JointCanon = _pRW.savType(m_JointCanon);
            m_JointRuedaR = _pRW.savStandardSerialise(m_JointRuedaR);
            m_JointRuedaL = _pRW.savStandardSerialise(m_JointRuedaL);
            m_JointTractoraFL = _pRW.savType(m_JointTractoraFL);
            m_JointTractoraFR = _pRW.savType(m_JointTractoraFR);
            m_JointTractoraRL = _pRW.savType(m_JointTractoraRL);
            m_JointTractoraRR = _pRW.savType(m_JointTractoraRR);
            m_JointTubo = _pRW.savType(m_JointTubo);
            m_JointTapa = _pRW.savType(m_JointTapa);
            m_JointRaiz = _pRW.savType(m_JointRaiz);


            // Inicializamos el filtro después del Serialize 
            miSav(_pRW);

        }

        return 0;
    }

    /// <summary>
    /// On read, builds a new CFiltroT18, assigns the loaded joints, and replays each flagged pose
    /// part, the set wheels and the track materials. On write it does nothing.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Reconstruimos m_FiltroT18, este no se serializa porque se ha ptrResetReconstruido desde el FiltroAnimador
            m_pFiltroT18 = new CFiltroT18();
            
            // Si se no ha cargado los ID de los joints en GetJointsID lo hacemos en el Serialise despues 
            // del lectura de los datos cargados
            UpdateFiltroJointsID();

            // Damos los valores guardados en el save a m_pFiltroT18
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION))
            {
                m_pFiltroT18.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes());
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION))
            {
                m_pFiltroT18.SetPlataforma(m_fElevaSuspension);
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAL))
            {
                m_pFiltroT18.SetAvanceCadenaL(m_fAvanceCadenaL);
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAR))
            {
                m_pFiltroT18.SetAvanceCadenaR(m_fAvanceCadenaR);
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONCANON))
            {
                m_pFiltroT18.SetInclinacionCanon(m_fInclinacionCanon);
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIROTORRETA))
            {
                m_pFiltroT18.SetGiroTorreta(m_fGiroTorreta);
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_RETROCESOTUBO))
            {
                m_pFiltroT18.SetRetrocesoTubo(m_fRetrocesoTubo);
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA))
            {
                m_pFiltroT18.SetAperturaTapa(m_fAperturaTapa);
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIROARBITRARIO))
            {
                m_pFiltroT18.SetGiroArbitrario(m_fGiroArbitrarioX, m_fGiroArbitrarioY, m_fGiroArbitrarioZ);
            }

            // Only wheels whose bool is set are replayed. The others keep the new filter's
            // starting values.
            for (int i = 0; i < NUMRUEDASTANQUE; i++)
            {
                if (m_abSuspensionRuedaL[i])
                    m_pFiltroT18.SetSuspensionRuedaL((uint)i, m_afSuspensionRuedaL[i]);
                if (m_abSuspensionRuedaR[i])
                    m_pFiltroT18.SetSuspensionRuedaR((uint)i, m_afSuspensionRuedaR[i]);
            }

            // Always true at this point, because the filter was created at the start of this
            // branch.
            if (m_pFiltroT18!=null)
            { 
                m_pFiltroT18.SetMaterialCadenaL(m_uMatCadenaIz);
                m_pFiltroT18.SetMaterialCadenaR(m_uMatCadenaDer);
            }

        }

        return 0;
    }


}
