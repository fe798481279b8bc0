/*
 * Poses a four-wheeled vehicle's skeleton. The body joint gets suspension tilt, twist and an
 * optional yaw about z, and each wheel joint gets roll, a slide along z and, for front wheels,
 * steering. Callers bind joint indices and set values, then the host uses HayFiltroJoint to pick
 * affected joints and GetUnityJointModifier to get each one's rotation and translation. No
 * material is ever filtered.
 */
using UnityEngine;


public class CFiltroWillis : CFiltroInfoRotacional
{
    /// <summary>
    /// Wheel slots are ordered rear-left, rear-right, front-right, front-left, and both wheel
    /// arrays use this order.
    /// </summary>
    private const int R_RL = 0;
    private const int R_RR = 1;
    private const int R_FR = 2;
    private const int R_FL = 3;


    float m_fGiroRuedas;
    float m_fSuspInclinacion;
    float m_fSuspTorcida;
    float m_fPlataforma;
    uint m_nJointCarroceria;

    /// <summary>
    /// Set by SetEjeGiroEnZ and cleared by QuitaEjeGiroEnZ; the body applies m_fAngulo as a z
    /// rotation only while this is true.
    /// </summary>
    bool m_bGirarSobreEjeZ;
    TVector3 m_v3EjeZ;
    float m_fAngulo;


    class TRuedaInfo
    {
        public float fAvance;
        public float fDelta;
    };
    TRuedaInfo[] m_aInfoRuedas = Arrays.NewArray<TRuedaInfo>(4);
    uint[] m_anJointRuedas = new uint[4];

    public CFiltroWillis()
    {
        m_fGiroRuedas = 0.0f;
        m_fSuspInclinacion = 0.0f;
        m_fSuspTorcida = 0.0f;
        m_fPlataforma = 0.0f;
        m_nJointCarroceria = 0;
        for (uint uRueda = 0; uRueda < 4; uRueda++)
        {
            // Defaults map slots 0..3 to joints 1..4, with the body at joint 0.
            m_anJointRuedas[uRueda] = uRueda + 1;
        }
        m_bGirarSobreEjeZ = false;
        m_fAngulo = 0;
        m_v3EjeZ = TVector3.Zero;
    }
    public void SetJointCarroceria(uint nJoint)
    {
        m_nJointCarroceria = nJoint;
    }
    public void SetJointRuedaFL(uint nJoint)
    {
        m_anJointRuedas[R_FL] = nJoint;
    }
    public void SetJointRuedaFR(uint nJoint)
    {
        m_anJointRuedas[R_FR] = nJoint;
    }
    public void SetJointRuedaRL(uint nJoint)
    {
        m_anJointRuedas[R_RL] = nJoint;
    }
    public void SetJointRuedaRR(uint nJoint)
    {
        m_anJointRuedas[R_RR] = nJoint;
    }
    /////////////////////////////////////////////////
    public override bool HayFiltroJoint(uint uJoint)
    {
        if (uJoint == m_nJointCarroceria)
            return ((m_fSuspInclinacion != 0) || (m_fSuspTorcida != 0) || (m_fPlataforma != 0) || (m_fAngulo != 0));
        else
        {
            uint uRueda = 1000;
            for (uint u = 0; u < 4; u++)
            {
                if (m_anJointRuedas[u] == uJoint)
                {
                    uRueda = u;
                    break;
                }
            }
            if (uRueda == 1000)
            {
                return false;
            }
            // A nonzero m_fAngulo marks every wheel, although GetUnityJointModifier does not read
            // it for wheels; front wheels are also reported while steering is nonzero.
            if ((m_aInfoRuedas[uRueda].fAvance != 0) || (m_aInfoRuedas[uRueda].fDelta != 0) || (m_fAngulo != 0))
                return true;
            else if ((uRueda == R_FL) || (uRueda == R_FR))
                return (m_fGiroRuedas != 0);
        }
        return false;
    }

    public override bool HayFiltroMaterial(uint uMat)
    {
        return false;
    }
    public override bool HayAlgunFiltroMaterial()
    {
        return false;
    }

    public void SetAvanceRuedas(float fAngle)
    {
        m_aInfoRuedas[R_FL].fAvance = m_aInfoRuedas[R_FR].fAvance = m_aInfoRuedas[R_RL].fAvance = m_aInfoRuedas[R_RR].fAvance = fAngle;
    }
    public void SetGiroRuedas(float fAngle)
    {
        m_fGiroRuedas = fAngle;
    }
    public void SetAvanceRuedaFL(float fAngle)
    {
        m_aInfoRuedas[R_FL].fAvance = fAngle;
    }
    public void SetAvanceRuedaFR(float fAngle)
    {
        m_aInfoRuedas[R_FR].fAvance = fAngle;
    }
    public void SetAvanceRuedaRL(float fAngle)
    {
        m_aInfoRuedas[R_RL].fAvance = fAngle;
    }
    public void SetAvanceRuedaRR(float fAngle)
    {
        m_aInfoRuedas[R_RR].fAvance = fAngle;
    }
    public void SetDeltaRuedaFL(float fDelta)
    {
        m_aInfoRuedas[R_FL].fDelta = fDelta;
    }
    public void SetDeltaRuedaFR(float fDelta)
    {
        m_aInfoRuedas[R_FR].fDelta = fDelta;
    }
    public void SetDeltaRuedaRL(float fDelta)
    {
        m_aInfoRuedas[R_RL].fDelta = fDelta;
    }
    public void SetDeltaRuedaRR(float fDelta)
    {
        m_aInfoRuedas[R_RR].fDelta = fDelta;
    }
    public void SetSuspension(float inc, float torcida)
    {
        m_fSuspInclinacion = inc;
        m_fSuspTorcida = torcida;
    }
    public void SetPlataforma(float h)
    {
        m_fPlataforma = h;
    }
    public void SetEjeGiroEnZ(TVector3 pRefPos)
    {
        m_v3EjeZ = pRefPos;
        m_bGirarSobreEjeZ = true;
    }
    public void SetAnguloEjeGiroEnZ(TAngulo Ang)
    {
        // Stored in radians. It stays set after QuitaEjeGiroEnZ, so HayFiltroJoint keeps reporting
        // body and wheels while the angle is nonzero.
        m_fAngulo = Ang.GetRadianes();
    }
    public void QuitaEjeGiroEnZ()
    {
        m_bGirarSobreEjeZ = false;
    }

    public override bool GetUnityJointModifier(int aJoint, ref UnityEngine.Quaternion aRotation, ref UnityEngine.Vector3 aTranslation)
    {
        if (aJoint == m_nJointCarroceria)
        {
            // Tilt and twist are scaled by this factor rather than Rad2Deg: a twist of 0.1 gives
            // -0.573 degrees about x.
            float factor = 5.729578f;
            //Correct trig direction unity
            aRotation = Quaternion.Euler(-m_fSuspTorcida * factor, m_fSuspInclinacion * factor, m_bGirarSobreEjeZ ? m_fAngulo * Mathf.Rad2Deg : 0);
        }
        else
        {
            // If no slot matches, uRueda stays 0 and the joint is posed with the rear-left wheel's
            // values.
            uint uRueda = 0;
            for (uint u = 0; u < 4; u++)
            {
                if (m_anJointRuedas[u] == aJoint)
                {
                    uRueda = u;
                    break;
                }
            }
            // The right-hand quaternion is applied first, so the wheel rolls about its own y axis
            // and is then steered about z; swapping the operands would make the roll tilt the
            // steering axis.
            if ((uRueda == R_FL) || (uRueda == R_FR))
            {
                //In unity we use euler angles: all the rotations are done in the order: z,x,y. In this case we must change to x,y,z order
                aRotation = Quaternion.Euler(0, 0, -m_fGiroRuedas * Mathf.Rad2Deg) * Quaternion.Euler(0, -m_aInfoRuedas[uRueda].fAvance * Mathf.Rad2Deg, 0);
            }
            else
            {
                aRotation = Quaternion.Euler(0, -m_aInfoRuedas[uRueda].fAvance * Mathf.Rad2Deg, 0);
            }
            // The delta slides every wheel along z, front or rear.
            aTranslation.z = m_aInfoRuedas[uRueda].fDelta;
        }

        // Returns false in every case; results flow only through the ref parameters.
        return false;
    }//End callback
}
