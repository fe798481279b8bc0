using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Animation filter for the SDK vehicle: four wheels per side, turret and hatches. It keeps the
/// last pose it was given so that pose can be written to a save and pushed again into a rebuilt
/// CFiltroSDK when the save is loaded.
/// </summary>
public class CFiltroAnimadorSDK : CFiltroAnimador
{
    /// <summary>
    /// Each value is one bit in m_FlagsModificadoresFiltro, and the bits are written to the save.
    /// Renumbering a value changes the meaning of saved data, so new entries need unused bits.
    /// </summary>
    protected enum TFlagsModificadoresFiltro
    {
        FMF_GIRASUSPENSION      = 1 << 0,
        FMF_ELEVASUSPENSION     = 1 << 1,
        FMF_AVANCERUEDAS        = 1 << 2,
        FMF_GIRARUEDASLATERAL   = 1 << 3,
        FMF_GIRARUEDASTRASERASLATERAL = 1 << 4,
        FMF_GIROTORRETA         = 1 << 6,
        FMF_APERTURATAPA_TORRETA= 1 << 8,
        FMF_APERTURATAPA_TRASERA= 1 << 9
    };

    /// <summary>
    /// Sizes every per-wheel array and both joint-id arrays. UpdateFiltroJointsID loops to a
    /// literal 4, so the two must stay equal.
    /// </summary>
    private const int NUM_RUEDAS_TANQUE_POR_LADO = 4;

    /// <summary>
    /// Rebuilt on Init and on every save load rather than serialised, so its contents come from the
    /// fields below.
    /// </summary>
    protected CFiltroSDK m_pFiltroSDK;                              //!< Filtro Animacion Rotacional

    // Pose del filtro rotacional, que es la que se aplicará a los joints    
    protected TAngulo                   m_GiraSuspensionLongitudinal;   //!< Suspension de longitudinal
    protected TAngulo                   m_GiraSuspensionTransversal;    //!< Suspension de transversal
    protected TAngulo                   m_GiraRuedasLateral;            //!< Apuntado ruedas lateral
    protected TAngulo                   m_GiraRuedasTraserasLateral;    //!< Apuntado ruedas traseras lateral
    protected TAngulo                   m_RuedasAvance;                 //!< Avance de las ruedas
    protected float                     m_fElevaSuspension;             //!< Incremento de altura de la carrocería
    protected float                     m_fGiroTorreta;                 //!< Angulo Torreta
    protected float                     m_fAperturaTapaTorreta;         //!< Apertura tapa torreta
    protected float                     m_fAperturaTapaTrasera;         //!< Apertura tapa trasera

    // . Suspension individual de las ruedas
    protected float[]                m_afSuspensionRuedaL = new float[NUM_RUEDAS_TANQUE_POR_LADO];      // Suspension Rueda Izquierda
    /// <summary>
    /// Each slot holds the height for wheel index 0..3 as last passed to SetSuspensionRuedaR.
    /// </summary>
    protected float[]                m_afSuspensionRuedaR = new float[NUM_RUEDAS_TANQUE_POR_LADO];      // Suspension Rueda Derecha
    /// <summary>
    /// True once a height has been set for that wheel, so loading reapplies only the wheels that
    /// were actually driven.
    /// </summary>
    protected bool[]                 m_abSuspensionRuedaL = new bool[NUM_RUEDAS_TANQUE_POR_LADO];       // Suspension Rueda Izquierda ganchada o no
    protected bool[]                 m_abSuspensionRuedaR = new bool[NUM_RUEDAS_TANQUE_POR_LADO];       // Suspension Rueda Derecha ganchada o no


    // // Ids de los joints internos del objeto a animar

    protected int                   m_JointCarroceria;              //!< Joint id de la carroceria
    protected int                   m_JointTorreta;                 //!< Joint id de la torreta
    protected int[]                 m_JointRuedaR = new int[NUM_RUEDAS_TANQUE_POR_LADO];    //!< Array con los joints id de la ruedas derechas
    protected int[]                 m_JointRuedaL = new int[NUM_RUEDAS_TANQUE_POR_LADO];    //!< Array con los joints id de la ruedas izquierdas
    protected int                   m_JointTapaTorreta;               //!< Joint id de la tapa torreta
    protected int                   m_JointTapaTraseraL;              //!< Joint id de la traseras izquierda
    protected int                   m_JointTapaTraseraR;              //!< Joint id de la traseras derecha

    /// <summary>
    /// Looked up with the same joint name as m_JointCarroceria, so both ids end up equal.
    /// </summary>
    protected int                   m_JointRaiz;                    //!< Joint id de la raiz del propio objeto animado 

    // Flags......
    protected CFlags m_FlagsModificadoresFiltro = new CFlags();

    public CFiltroAnimadorSDK() : base()
    {
    }

    /// <summary>
    /// Returns 0 on success and 1 when IsOk() is false afterwards. The pose fields and joint ids
    /// are reset before anything else, so a second Init does not keep the previous pose.
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {

        // Usamos End para limpiar los recursos antes de empezar
        End();

        // Nothing below assigns this, so the cleanup branch does not run as the code stands.
        int Falla = 0;

        // Joint ids go to -1 here, so any id GetJointsID does not assign stays -1.
        BorraVars();
        // Llamamos al Init ya implementado en CFiltroAnimador
        if (base.Init(pInfoAnim) == 0)
        {
            // Creamos aquí m_pFiltroSDK, especifico para este vehiculo
            m_pFiltroSDK = new CFiltroSDK();

            // Buscamos los IDs de los joints concretos de este objeto

            GetJointsID(pInfoAnim);
            // Must follow GetJointsID, since it copies the ids just looked up into the new filter.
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
            // Covers a failed base Init, in which case no CFiltroSDK was created.
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Releases only while IsOk() holds, so calling it on an object that was never initialised does
    /// nothing.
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
    /// Wheel joints are named with a two-digit, one-based suffix. Index 0 gives "rueda_dch01" and
    /// index 3 gives "rueda_dch04", with the same pattern for "rueda_izq".
    /// </summary>
    public virtual void GetJointsID(CInfoAnim pInfoAnim)
    {
        string buffer = "";
        m_JointCarroceria   = pInfoAnim.GetJointID("SDK", true);
        m_JointTorreta      = pInfoAnim.GetJointID("torreta", true);
        for (uint i = 0; i < NUM_RUEDAS_TANQUE_POR_LADO; i++)
        {
            // The invariant culture keeps the digits in the joint names independent of the
            // machine's locale.
            buffer = System.Convert.ToString(string.Format(CultureInfo.InvariantCulture, "{0}{1:D2}", "rueda_dch", i + 1));
            m_JointRuedaR[i] = pInfoAnim.GetJointID(buffer, true);  // Es váildo es decir que el Joint Existe
            buffer = System.Convert.ToString(string.Format(CultureInfo.InvariantCulture, "{0}{1:D2}", "rueda_izq", i + 1));
            m_JointRuedaL[i] = pInfoAnim.GetJointID(buffer, true);  // Es váildo es decir que el Joint Existe
        }
        m_JointTapaTorreta  = pInfoAnim.GetJointID("escotilla_torreta", true);
        m_JointTapaTraseraL = pInfoAnim.GetJointID("escotilla_trasera_izq", true);
        m_JointTapaTraseraR = pInfoAnim.GetJointID("escotilla_trasera_dch", true);
        m_JointRaiz = pInfoAnim.GetJointID("SDK", true);

    }

    /// <summary>
    /// Precondition: m_pFiltroSDK is not null. An id still at -1 is cast unchecked to uint and
    /// arrives as 4294967295.
    /// </summary>
    public void UpdateFiltroJointsID()
    {
        m_pFiltroSDK.SetJointCarroceria((uint)m_JointCarroceria);
        m_pFiltroSDK.SetJointTorreta((uint)m_JointTorreta);
        for (uint i = 0; i != 4; i++)
        { 
            m_pFiltroSDK.SetJointRuedaR(i, (uint)m_JointRuedaR[i]);
            m_pFiltroSDK.SetJointRuedaL(i, (uint)m_JointRuedaL[i]);
        }

        m_pFiltroSDK.SetJointTapas((uint)m_JointTapaTorreta,(uint)m_JointTapaTraseraL,(uint)m_JointTapaTraseraR);
        m_pFiltroSDK.SetJointRaiz((uint)m_JointRaiz);

        
    }

    /// <summary>
    /// Null before Init, after End, and between BorraVars and miSav while a save is being read.
    /// </summary>
    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroSDK;
    }

    /// <summary>
    /// Every setter below follows the same order. It drives the filter, marks the flag, and stores
    /// the value so Serialise can save it. Calling a setter before Init throws, because the filter
    /// is still null.
    /// </summary>
    public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
        m_pFiltroSDK.SetSuspension(angLongitudinal.GetRadianes(), angTransversal.GetRadianes());
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION);

        // The argument is copied into the field, so the caller's TAngulo can change later without
        // affecting the saved pose.
        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);

    }

    public override void SetElevaSuspension(float fValorElevacion)
    {
        m_pFiltroSDK.SetPlataforma(fValorElevacion);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION);

        m_fElevaSuspension = fValorElevacion;
    }

    public override void SetGiraRuedasLateral(TAngulo Ang)
    {
        m_pFiltroSDK.SetGiroRuedas(Ang.GetRadianes());
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIRARUEDASLATERAL);

        m_GiraRuedasLateral.CopyFrom(Ang);
    }

    public override void SetGiraRuedasTraserasLateral(TAngulo Ang)
    {
        m_pFiltroSDK.SetGiroRuedasTraseras(Ang.GetRadianes());
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIRARUEDASTRASERASLATERAL);

        m_GiraRuedasTraserasLateral.CopyFrom(Ang);
    }
    public override void SetGiraRuedasAvance(TAngulo Ang)
    {
        m_pFiltroSDK.SetAvanceRuedas(Ang.GetRadianes());
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_AVANCERUEDAS);

        m_RuedasAvance.CopyFrom(Ang);
    }

    public override void SetGiroTorreta(float fAngle)
    {
        m_pFiltroSDK.SetGiroTorreta(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIROTORRETA);

        m_fGiroTorreta = fAngle;
    }

    public override void SetAperturaTapa_Torreta(float fAngle)
    {
        m_pFiltroSDK.SetAperturaTapa_Torreta(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA_TORRETA);

        m_fAperturaTapaTorreta = fAngle;
    }

    public override void SetAperturaTapa_Trasera(float fAngle)
    {
        m_pFiltroSDK.SetAperturaTapa_Trasera(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA_TRASERA);

        m_fAperturaTapaTrasera = fAngle;
    }

    /// <summary>
    /// nRueda must be 0..3. A larger index throws on the array after the filter has already
    /// received the height.
    /// </summary>
    public override void SetSuspensionRuedaL(uint nRueda, float fAltura)
    {
        m_pFiltroSDK.SetSuspensionRuedaL(nRueda, fAltura);
        m_afSuspensionRuedaL[nRueda] = fAltura;
        m_abSuspensionRuedaL[nRueda] = true;
    }

    public override void SetSuspensionRuedaR(uint nRueda, float fAltura)
    {
        m_pFiltroSDK.SetSuspensionRuedaR(nRueda, fAltura);
        m_afSuspensionRuedaR[nRueda] = fAltura;
        m_abSuspensionRuedaR[nRueda] = true;
    }

    // Estado Interno del filtro
    private void BorraVars()
    {
        // Borramos estado interno
        m_GiraSuspensionLongitudinal.SetZero();
        m_GiraSuspensionTransversal.SetZero();
        m_GiraRuedasLateral.SetZero();
        m_RuedasAvance.SetZero();
        m_fElevaSuspension = 0.0f;
        m_fGiroTorreta = 0.0f;
        m_fAperturaTapaTorreta = 0.0f;
        m_fAperturaTapaTrasera = 0.0f;
        for (int i = 0; i < NUM_RUEDAS_TANQUE_POR_LADO; i++)
        {
            m_afSuspensionRuedaL[i] = 0.0f;
            m_afSuspensionRuedaR[i] = 0.0f;
            m_abSuspensionRuedaL[i] = false;
            m_abSuspensionRuedaR[i] = false;
        }

        // Ids de los joints del objeto a animar

        m_JointCarroceria = -1;
        m_JointTorreta = -1;
        for (int i = 0; i < NUM_RUEDAS_TANQUE_POR_LADO; i++)
        {
            m_JointRuedaR[i] = -1;
            m_JointRuedaL[i] = -1;
        }

        m_JointTapaTorreta = -1;
        m_JointTapaTraseraL = -1;
        m_JointTapaTraseraR = -1;
        m_JointRaiz = -1;

        // Borramos puntero
        m_pFiltroSDK = null;

    }

    // Liberación de recursos
    private void LiberaVars()
    {
        // Liberamos recursos. No borra estado interno
        m_pFiltroSDK = null;
    }

    // Serialización
    public override int Serialise(ISavRW _pRW)
    {
        // Every path returns 0.
        int iRes = 0;
        if (_pRW.IsReading())
        {
            // Clears the pose before reading so that no value from the current pose survives into
            // the loaded one.
            BorraVars();
        }

        // The base class is serialised first, and the fields below are read only if it reports
        // IsOk().
        base.Serialise(_pRW);
        if (IsOk())
        {
            // Flags come first and every field follows in a fixed order. Reading and writing share
            // this code, so the order must not change without making older saves unreadable.
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            // Valores numericos
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_GiraRuedasLateral = _pRW.savType(m_GiraRuedasLateral);
            m_GiraRuedasTraserasLateral = _pRW.savType(m_GiraRuedasTraserasLateral);
            m_RuedasAvance = _pRW.savType(m_RuedasAvance);
            m_fElevaSuspension = _pRW.savType(m_fElevaSuspension);
            m_fGiroTorreta = _pRW.savType(m_fGiroTorreta);
            m_fAperturaTapaTorreta = _pRW.savType(m_fAperturaTapaTorreta);
            m_fAperturaTapaTrasera = _pRW.savType(m_fAperturaTapaTrasera);

            // . Suspension individual
            m_afSuspensionRuedaL = _pRW.savStandardSerialise(m_afSuspensionRuedaL);
            m_afSuspensionRuedaR = _pRW.savStandardSerialise(m_afSuspensionRuedaR);
            m_abSuspensionRuedaL = _pRW.savStandardSerialise(m_abSuspensionRuedaL);
            m_abSuspensionRuedaR = _pRW.savStandardSerialise(m_abSuspensionRuedaR);

            // Ids de los joints del objeto a animar
            m_JointCarroceria = _pRW.savType(m_JointCarroceria);
            m_JointTorreta = _pRW.savType(m_JointTorreta);
            m_JointRuedaR = _pRW.savStandardSerialise(m_JointRuedaR);
            m_JointRuedaL = _pRW.savStandardSerialise(m_JointRuedaL);
            m_JointTapaTorreta = _pRW.savType(m_JointTapaTorreta);
            m_JointTapaTraseraL = _pRW.savType(m_JointTapaTraseraL);
            m_JointTapaTraseraR = _pRW.savType(m_JointTapaTraseraR);
            m_JointRaiz = _pRW.savType(m_JointRaiz);


            // Inicializamos el filtro después del Serialize 
            miSav(_pRW);

        }

        return iRes;
    }

    /// <summary>
    /// On read, creates a fresh CFiltroSDK, hands it the loaded joint ids, and then replays only
    /// the pose parts whose flag or per-wheel bit is set. Any other joint keeps whatever the new
    /// filter starts with. On write it does nothing.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        int iRes = 0;
        if (_pRW.IsReading())
        {
            // Reconstruimos m_FiltroSDK, este no se serializa porque se CancelaReset() y con ello ya esta actualizado desde el FiltroAnimador

            m_pFiltroSDK = new CFiltroSDK();
            
            // Si se no ha cargado los ID de los joints en GetJointsID lo hacemos en el Serialise despues 
            // del lectura de los datos cargados
            UpdateFiltroJointsID();
            
            // Damos los valores guardados en el save a m_pFiltroSDK
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIRARUEDASLATERAL))
            {
                m_pFiltroSDK.SetGiroRuedas(m_GiraRuedasLateral.GetRadianes());
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIRARUEDASTRASERASLATERAL))
            {
                m_pFiltroSDK.SetGiroRuedasTraseras(m_GiraRuedasTraserasLateral.GetRadianes());
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_AVANCERUEDAS))
            {
                m_pFiltroSDK.SetAvanceRuedas(m_RuedasAvance.GetRadianes());
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION))
            {
                m_pFiltroSDK.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes());
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION))
            {
                m_pFiltroSDK.SetPlataforma(m_fElevaSuspension);
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIROTORRETA))
            {
                m_pFiltroSDK.SetGiroTorreta(m_fGiroTorreta);
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA_TORRETA))
            {
                m_pFiltroSDK.SetAperturaTapa_Torreta(m_fAperturaTapaTorreta);
            }
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA_TRASERA))
            {
                m_pFiltroSDK.SetAperturaTapa_Trasera(m_fAperturaTapaTrasera);
            }

            // Per-wheel heights carry their own bool instead of a flag bit, and a wheel that was
            // never set is skipped.
            for (uint i = 0; i < NUM_RUEDAS_TANQUE_POR_LADO;i++)
            {
                if (m_abSuspensionRuedaL[i]) {
                    m_pFiltroSDK.SetSuspensionRuedaL(i, m_afSuspensionRuedaL[i]);
                }
                
                if (m_abSuspensionRuedaR[i])
                {
                    m_pFiltroSDK.SetSuspensionRuedaR(i, m_afSuspensionRuedaR[i]);
                }
            }
        }

        return iRes;
    }
}
