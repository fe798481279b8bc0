/*
 * Poses a wheeled vehicle with a suspended body, turret, three hatches and eight wheels that both
 * spin and steer. Setters bind joints and store angles, and per-wheel data lives in TRuedaInfo
 * entries indexed like m_anJointRuedas. HayFiltroJoint reports whether a joint has any non-zero
 * value, and GetUnityJointModifier builds its rotation or translation. Wheels 0..3 are left and
 * 4..7 are right; within each side, the first two follow m_fGiroRuedas and the last two follow
 * m_fGiroRuedasTraseras. The constructor does not set joint indices, so they start at 0.
 */
using UnityEngine;

//Clase que se usa para modificar los joints de la animación y obtener la deformación solicitada (suspensión)

/////////////////////////////// CFiltroSDK  ///////////////////////////////
public class CFiltroSDK : CFiltroInfoRotacional
{
    //************************************   variables   ************************************ 
    private float m_fGiroRuedas;
    private float m_fGiroRuedasTraseras;
    private float m_fGiroTorreta;
    private float m_fAperturaTapaTorreta;
    private float m_fAperturaTapaTrasera;
    private float m_fSuspInclinacion;
    private float m_fSuspTorcida;
    private float m_fPlataforma;
    private uint m_nJointRaiz;
    private uint m_nJointCarroceria;
    private uint m_nJointTorreta;
    /// <summary>
    /// Holds one entry per wheel with its spin (fAvance) and vertical offset (fDelta), in the same
    /// order as m_anJointRuedas.
    /// </summary>
    private TRuedaInfo[] m_aInfoRuedas = Arrays.NewArray<TRuedaInfo>(8);
    private uint[] m_anJointTapa = new uint[3];
    private uint[] m_anJointRuedas = new uint[8];

    private const int N_R_LADO = 4;
    private const int R_L = 0;
    private const int R_R = N_R_LADO;
    private const int N_RUEDAS = 2 * N_R_LADO;

    //************************************   constructores   ************************************ 
    //----------------------------------------------------------
    public CFiltroSDK()
    {
        m_fGiroRuedas = 0;
        m_fGiroRuedasTraseras = 0;
        m_fGiroTorreta = 0;
        m_fAperturaTapaTorreta = 0;
        m_fAperturaTapaTrasera = 0;
        m_fSuspInclinacion = 0;
        m_fSuspTorcida = 0;
        m_fPlataforma = 0;
    }
    //************************************   métodos   ************************************ 


    //-----------------------------------------
    // mutadores que son interfaz participando de la misma clase.
    public void SetJointRaiz(uint nJoint) { m_nJointRaiz = nJoint; }
    public void SetJointCarroceria(uint nJoint) { m_nJointCarroceria = nJoint; }
    public void SetJointTorreta(uint nJoint) { m_nJointTorreta = nJoint; }
    /// <summary>
    /// Slot 0 is the turret hatch, and slots 1 and 2 are the two rear hatches, which share one
    /// opening value.
    /// </summary>
    public void SetJointTapas(uint nJTorr, uint nJBackL, uint nJBackR) { m_anJointTapa[0] = nJTorr; m_anJointTapa[1] = nJBackL; m_anJointTapa[2] = nJBackR; }

    public void SetJointRuedaL(uint nRueda, uint nJoint) { m_anJointRuedas[nRueda] = nJoint; }
    /// <summary>
    /// Right wheel n goes to index 4 + n, so nRueda 1 goes to 5, and nRueda 4 or more throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void SetJointRuedaR(uint nRueda, uint nJoint) { m_anJointRuedas[R_R + nRueda] = nJoint; }

    //-----------------------------------------
    public override bool HayFiltroJoint(uint uJoint)
    {           
        if (uJoint == m_nJointCarroceria)
        {
            return m_fSuspInclinacion != 0 || m_fSuspTorcida != 0 || m_fPlataforma != 0;
        }
        else if (uJoint == m_nJointTorreta)
        {
            return m_fGiroTorreta != 0;
        }
        else if (uJoint == m_anJointTapa[0])
        {
            return m_fAperturaTapaTorreta != 0;
        }
        else if (uJoint == m_anJointTapa[1] || uJoint == m_anJointTapa[2])
        {
            return m_fAperturaTapaTrasera != 0;
        }
        else
        {
            // 1000 marks "not found", since with eight wheels no real index reaches it.
            uint u8 = 1000;
            for (uint i = 0; i < N_RUEDAS; i++)
            {
                if (m_anJointRuedas[i] == uJoint)
                {
                    u8 = i;
                    break;
                }
            }

            if (u8 == 1000)
                return false;
            // A wheel with a non-zero vertical offset is filtered regardless of steering.
            if (m_aInfoRuedas[u8].fDelta != 0)
                return true;
            // Per-side slots 0 and 1 steer with m_fGiroRuedas (u8 = 5 is right slot 1), while
            // slots 2 and 3 use m_fGiroRuedasTraseras (u8 = 6 is right slot 2).
            if ((u8 >= R_L && u8 <= R_L + 1) || (u8 >= R_R && u8 <= R_R + 1))
            {
                if (m_fGiroRuedas != 0)
                    return true; // Ruedas directrices
            }
            else if ((u8 >= R_R + 2 && u8 <= R_R + 3) || (u8 >= R_L + 2 && u8 <= R_L+3))
            {
                if (m_fGiroRuedasTraseras != 0)
                    return true; // Ruedas traseras directrices
            }
            return false;
        }
    }


    //-----------------------------------------
    public override bool HayFiltroMaterial(uint uMat) { return false; }

    //-----------------------------------------
    public override bool HayAlgunFiltroMaterial() { return false; }

    //------------------------------------------------------------
    // mutadores de requisitos para el filtro
    //------------------------------------------------------------

    public void SetAvanceRuedas(float fAngle)
    { 
        // Equivalente más rápido que un bucle for:
        m_aInfoRuedas[0].fAvance = m_aInfoRuedas[1].fAvance = m_aInfoRuedas[4].fAvance = m_aInfoRuedas[5].fAvance = fAngle;
        // All eight wheels share one spin angle, with front and rear pairs written in separate
        // statements.
        m_aInfoRuedas[2].fAvance = m_aInfoRuedas[3].fAvance = m_aInfoRuedas[6].fAvance = m_aInfoRuedas[7].fAvance = fAngle;
    }

    public void SetGiroRuedas(float fAngle) { m_fGiroRuedas = fAngle; }
    public void SetGiroRuedasTraseras(float fAngle) { m_fGiroRuedasTraseras = fAngle; }
    public void SetGiroTorreta(float fAngle) { m_fGiroTorreta = fAngle; }
    public void SetAperturaTapa_Torreta(float fAngle)
    {
        m_fAperturaTapaTorreta = fAngle;
    }
    public void SetAperturaTapa_Trasera(float fAngle)
    {
        m_fAperturaTapaTrasera = fAngle;
    }

    public void SetSuspensionRuedaL(uint nRueda, float fAltura)
    {
        m_aInfoRuedas[nRueda].fDelta = fAltura;
    }

    public void SetSuspensionRuedaR(uint nRueda, float fAltura)
    {
        m_aInfoRuedas[R_R + nRueda].fDelta = fAltura;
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

    //-----------------------------------------
    public override bool GetUnityJointModifier(int aJoint, ref  Quaternion aRotation, ref Vector3 aTranslation)
    {
        // Each branch replaces the rotation, the body branch also overwrites translation Y, and
        // false is returned on every path.
        if (aJoint == m_nJointCarroceria)
        {
            aRotation = Quaternion.Euler(m_fSuspTorcida * Mathf.Rad2Deg, m_fSuspInclinacion * Mathf.Rad2Deg, 0); // sdk3
            aTranslation.y = m_fPlataforma; // sdk3
        }
        else if (aJoint == m_nJointTorreta)
        {
            aRotation = Quaternion.Euler(0, 0, -m_fGiroTorreta * Mathf.Rad2Deg);

        }
        else if (aJoint == m_anJointTapa[0])
        {
            // The hatch opening is a fraction of a half turn, so 0.5 gives 90 degrees. The turret
            // hatch turns about Y, and the rear pair turn about X in opposite directions.
            aRotation = Quaternion.Euler(0, -m_fAperturaTapaTorreta * Mathf.PI * Mathf.Rad2Deg, 0);
        }
        else if (aJoint == m_anJointTapa[1])
        {
            aRotation = Quaternion.Euler(m_fAperturaTapaTrasera * Mathf.PI * Mathf.Rad2Deg, 0, 0);
        }
        else if (aJoint == m_anJointTapa[2])
        {
            aRotation = Quaternion.Euler(-m_fAperturaTapaTrasera * Mathf.PI * Mathf.Rad2Deg, 0, 0);
        }
        else
        {
            // Rueda
            uint u8 = 0;
            // The first slot holding the joint wins when an index appears more than once.
            for (uint i = 0; i < N_RUEDAS; i++)
            {
                if (m_anJointRuedas[i] == aJoint)
                {
                    u8 = i;
                    break;
                }
            }
            float fGiroRuedas;
            // Front slots (0, 1, 4 and 5) take the negated front steering, and every other slot
            // takes the negated rear steering.
            if ((u8 >= R_L && u8 <= R_L + 1) || (u8 >= R_R && u8 <= R_R + 1))
            {
                fGiroRuedas = -m_fGiroRuedas;
            }
            else
            {
                fGiroRuedas = -m_fGiroRuedasTraseras;
            }
            // Steering about Z is multiplied on the left of the spin about Y, so the spin happens
            // in the wheel's own frame and the steering is applied after it. For example, a
            // steering of 0.1 rad and an advance of 1 rad give Z -5.73 degrees and Y -57.3
            // degrees.
            aRotation = Quaternion.Euler(0, 0, fGiroRuedas * Mathf.Rad2Deg) * Quaternion.Euler(0, -m_aInfoRuedas[u8].fAvance * Mathf.Rad2Deg, 0);

        }
        return false;
    }
    private class TRuedaInfo
    {
        public float fAvance;       // info NO usada en enviar delta, para mínimo cambio posterior si es del caso.
        /// <summary>
        /// Holds the vertical offset, and HayFiltroJoint treats any non-zero value as a reason to
        /// filter the wheel.
        /// </summary>
        public float fDelta;
    }
}
