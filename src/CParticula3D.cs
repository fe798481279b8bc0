/*
 * Simulates one 3D particle step by step. Init binds it to a shared TDatosRunParticula3D that
 * supplies lifetime, constant acceleration and per-axis friction. Each Run adds acceleration,
 * applies friction, moves the position, collides at most once with an assigned plane and counts
 * the lifetime down. The particle counts as alive only while PARTICLE_ON is set in m_Flags, and
 * Init clears that bit through End, so callers must call SetActiva(true) and SetPos after Init.
 * Serialise reads or writes the runtime state through a single ISavRW path.
 */
using UnityEngine;


public class CParticula3D
{
    public const uint PARTICLE_FADE = 0x1;
    public const uint PARTICLE_PAL = 0x2;
    public const uint PARTICLE_ADD = 0x4;
    public const uint PARTICLE_BLEND50 = 0x8;
    public const uint PARTICLE_SUB = 0x10;
    public const uint PARTICLE_ALFA = 0x20;

    public const uint PARTICLE_ON = 0x100;
    public const uint PARTICLE_HIT = 0x200;

    /// <summary>
    /// Consumed by the first Run that finds the particle on or behind the plane, which then sets it
    /// to null, so each assigned plane causes at most one collision.
    /// </summary>
    public TColisionPlane m_pPlanoColision; // puntero a plano de colisión o NULL si no hay plano.

    /// <summary>
    /// Held by reference: Init stores the caller's object, so later edits to it change this
    /// particle's acceleration, friction and GetVida.
    /// </summary>
    TDatosRunParticula3D m_pDatosRun;

    TVector3 m_vVel, m_vPosicion; // Velocidad, posición en coordenadas de mundo.
    uint m_iDuracion;// duracion
    uint m_uColorParticula;
    byte m_uAlfaParticula;
    uint m_Flags;
    uint m_uUserId;
    /// <summary>
    /// Indexed by camera number, so GetPosMapa accepts 0 to 7.
    /// </summary>
    TVector2[] m_avPosMapa = new TVector2[8]; // posición en el mapa por cámara.

    public CParticula3D()
    {
        m_Flags = 0;
        m_pDatosRun = null;
        m_pPlanoColision = null;
    }

    /// <summary>
    /// Calls End first so a reused particle starts with no plane, zero velocity and cleared flags;
    /// the position is left as it was.
    /// </summary>
    public void Init(TDatosRunParticula3D pDatosParticula)
    {
        End();
        m_pPlanoColision = null;
        m_pDatosRun = pDatosParticula;
        GlobalMembers.SetVector(ref m_vVel, 0, 0, 0);

        m_iDuracion = m_pDatosRun.lDuracion;
        m_uUserId = m_pDatosRun.uUserId;
    }

    public void End()
    {
        m_pPlanoColision = null;
        m_Flags = 0;
        m_pDatosRun = null;
        GlobalMembers.SetVector(ref m_vVel, 0, 0, 0);
    }

    public bool IsOk()	// ha pasado Init?   ( m_pDatosRun != null )
    {
        return m_pDatosRun != null;
    }

    public TVector3 GetPos()	// posición de la particula
    {
        return m_vPosicion;
    }

    public TVector2 GetPosMapa(uint uCam) // posición de la particula en el mapa.
    {
        return m_avPosMapa[uCam];
    }

    public void SetPos(TVector3 Posicion) // actualiza posición de la particula
    {
        m_vPosicion = Posicion;
    }

    public void ApplyAccel(TVector3 vAccel) // lo que dice
    {
        GlobalMembers.AddVector(ref m_vVel, m_vVel, vAccel);
    }

    /// <summary>
    /// Despite the name, this replaces the velocity with vAccel instead of adding to it.
    /// </summary>
    public void SetAccel(TVector3 vAccel) // lo que dice
    {
        m_vVel = vAccel;
    }

    /// <summary>
    /// Needs Init first, because it reads m_pDatosRun. Accelerations are added, then friction
    /// scales the new velocity, then the position advances by it: with vRozamiento (0.5,1,1),
    /// velocity (4,0,0) and no acceleration, one call moves x by 2.
    /// </summary>
    public void Run(TVector3 vAceleracion)	// ejecuta un ciclo de cálculo.
    {
        m_Flags &= ~PARTICLE_HIT;

        GlobalMembers.AddVector(ref m_vVel, m_vVel, m_pDatosRun.vAceleracion);
        GlobalMembers.AddVector(ref m_vVel, m_vVel, vAceleracion);

        m_vVel.x *= m_pDatosRun.vRozamiento.x;
        m_vVel.y *= m_pDatosRun.vRozamiento.y;
        m_vVel.z *= m_pDatosRun.vRozamiento.z;

        GlobalMembers.AddVector(ref m_vPosicion, m_vPosicion, m_vVel);


        if (m_pPlanoColision != null)
        {
            float fDistancia;
            fDistancia = GlobalMembers.DistancePlane(m_pPlanoColision.Plane, m_vPosicion);
            // A distance of zero or less means the particle reached or crossed the plane, and both
            // flags may act on the same hit.
            if (fDistancia <= 0)
            {
                if ((m_pPlanoColision.Flags & TColisionPlane.PARTICLE_DISAPEAR) != 0)
                {
                    SetActiva(false);
                }
                if ((m_pPlanoColision.Flags & TColisionPlane.PARTICLE_BOING) != 0)
                {
                    TVector3 vCorreccion = new TVector3();
                    float fComponentePerpVel;
                    // Mirrors the position back across the plane by subtracting 2·d·normal; d is
                    // not positive here, so the point moves to the front side when the plane's xyz
                    // is a unit normal.
                    GlobalMembers.ScaleVector(ref vCorreccion, (TVector3)m_pPlanoColision.Plane, 2 * fDistancia);
                    GlobalMembers.SubVector(ref m_vPosicion, m_vPosicion, vCorreccion);

                    fComponentePerpVel = m_pPlanoColision.Plane.x * m_vVel.x + m_pPlanoColision.Plane.y * m_vVel.y + m_pPlanoColision.Plane.z * m_vVel.z;

                    // Removes (1+e) times the normal component: with normal (0,1,0), velocity
                    // (2,-3,0) and e 0.5, y becomes -3 + 1.5·3 = 1.5; e 1 mirrors fully, e 0 only
                    // stops the motion along the normal.
                    m_vVel.x -= (1 + m_pPlanoColision.fCoeficienteRebote) * fComponentePerpVel * m_pPlanoColision.Plane.x;
                    m_vVel.y -= (1 + m_pPlanoColision.fCoeficienteRebote) * fComponentePerpVel * m_pPlanoColision.Plane.y;
                    m_vVel.z -= (1 + m_pPlanoColision.fCoeficienteRebote) * fComponentePerpVel * m_pPlanoColision.Plane.z;
                }

                m_pPlanoColision = null;
            }
        }

        // The decrement happens before the test, so an lDuracion of 1 expires on the first Run.
        m_iDuracion--;

        if (m_iDuracion == 0) // llega al final de su vida
        {
            SetActiva(false);
        }
    }

    public uint GetColor()	// color de la partícula.
    {
        return m_uColorParticula;
    }

    /// <summary>
    /// Elapsed cycles: with lDuracion 100 and 40 left, this returns 60.
    /// </summary>
    public uint GetTiempoVida()	// ciclos que lleva viva la partícula.
    {
        return m_pDatosRun.lDuracion - m_iDuracion;
    }

    public uint GetVida()	// duración total de la partícula.
    {
        return m_pDatosRun.lDuracion;
    }

    /// <summary>
    /// The cast keeps only the low 16 bits, so 0x12345 is stored as 0x2345.
    /// </summary>
    public void SetId(uint uId)	// establece ID de usuario.
    {
        m_uUserId = (ushort)uId;
    }

    public uint GetId()	// obtiene ID de usuario.
    {
        return m_uUserId;
    }

    public bool IsActiva()	// inactiva si ha muerto o no se ha inicializado.	
    {
        return (m_Flags & PARTICLE_ON) != 0;
    }

    public void SetActiva(bool bActive)
    {
        if (bActive)
        {
            m_Flags |= PARTICLE_ON;
        }
        else
        {
            m_Flags &= ~PARTICLE_ON;
        }
    }

    /// <summary>
    /// The field order must match between save and load. With no plane, an empty plane is written
    /// in its place.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        int iResult = 0;

        // Each savType call returns the value to keep: it writes the field when saving and reads
        // it when loading.
        m_vVel = _pRW.savType(m_vVel);
        m_vPosicion = _pRW.savType(m_vPosicion);
        m_avPosMapa = _pRW.savStandardSerialise(m_avPosMapa);
        m_iDuracion = _pRW.savType(m_iDuracion);
        m_uColorParticula = _pRW.savType(m_uColorParticula);
        m_uAlfaParticula = _pRW.savType(m_uAlfaParticula);
        m_Flags = _pRW.savType(m_Flags);
        m_uUserId = _pRW.savType(m_uUserId);

        if (m_pPlanoColision != null)
        {
            m_pPlanoColision.Serialise(_pRW);
        }
        else
        {
            // The empty plane has Flags 0, so reading it back leaves m_pPlanoColision null; a
            // stored plane with a flag set is restored.
            TColisionPlane pPlano = new TColisionPlane();
            pPlano.Serialise(_pRW);
            if (pPlano.Flags != 0)
            {
                m_pPlanoColision = pPlano;
            }
        }

        return iResult;
    }

    /// <summary>
    /// Flags combine PARTICLE_DISAPEAR and PARTICLE_BOING; fCoeficienteRebote is the bounce factor
    /// e that Run uses.
    /// </summary>
    public class TColisionPlane
    {
        public const uint PARTICLE_DISAPEAR = 0x1;
        public const uint PARTICLE_BOING = 0x2;

        public TPlane3 Plane;
        public uint Flags;
        public float fCoeficienteRebote;

        public int Serialise(ISavRW _pRW)
        {
            Plane = _pRW.savType(Plane); //son tipos simples
            Flags = _pRW.savType(Flags);
            fCoeficienteRebote = _pRW.savType(fCoeficienteRebote);
            return 0;
        }

        public void CopyFrom(TColisionPlane aSrc)
        {
            Plane = aSrc.Plane;
            Flags = aSrc.Flags;
            fCoeficienteRebote = aSrc.fCoeficienteRebote;
        }
    };

    public class TDatosRunParticula3D
    {
        public byte cColor1R, cColor1G, cColor1B, cColor1A;
        public byte cColor2R, cColor2G, cColor2B, cColor2A;
        public float fInitialSize, fMaxSize;
        public uint nColores;
        public uint[] pPaleta;

        public float fMasa;
        public byte nPlanosColision;              // numero de planos sobre los que puede rebotar una particula
        public TColisionPlane paPlanosColision; // para que la particula rebote fuera de una caja
        public uint lDuracion;                     // duración...
        public TVector3 vAceleracion, vRozamiento;     // Aceleración Ctes.

        public uint lTipoParticula;
        public uint uUserId;

        /// <summary>
        /// Copies by value, except that pPaleta is always reset to null and the plane is
        /// deep-copied into this object's own instance, which is created if needed; a null source
        /// plane leaves the current one untouched.
        /// </summary>
        public void CopyFrom(TDatosRunParticula3D aSrc)
        {
            cColor1R = aSrc.cColor1R; cColor1G = aSrc.cColor1G; cColor1B = aSrc.cColor1B; cColor1A = aSrc.cColor1A;
            cColor2R = aSrc.cColor2R; cColor2G = aSrc.cColor2G; cColor2B = aSrc.cColor2B; cColor2A = aSrc.cColor2A;
            fInitialSize = aSrc.fInitialSize; fMaxSize = aSrc.fMaxSize;
            nColores = aSrc.nColores;
            pPaleta = null;
            fMasa = aSrc.fMasa;
            nPlanosColision = aSrc.nPlanosColision;
            if (aSrc.paPlanosColision != null)
            {
                if (paPlanosColision == null)
                {
                    paPlanosColision = new TColisionPlane();
                }
                paPlanosColision.CopyFrom(aSrc.paPlanosColision);
            }
            lDuracion = aSrc.lDuracion;
            vAceleracion = aSrc.vAceleracion;
            vRozamiento = aSrc.vRozamiento;
            lTipoParticula = aSrc.lTipoParticula;
            uUserId = aSrc.uUserId;
        }
    };
};
