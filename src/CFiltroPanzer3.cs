/*
 * Poses a tracked vehicle: a root with free rotation, a body with suspension pitch, twist and
 * height, a turret, gun, recoiling barrel, two hatch halves, four drive wheels and twelve road
 * wheels, plus scrolling of the two track textures. Setter calls store angles, offsets and joint
 * or material bindings. HayFiltroJoint and HayFiltroMaterial report which joints or materials
 * currently have a non-zero value, GetUnityJointModifier writes rotation and translation for one
 * joint, and AplicarFiltroMaterial returns the texture offset for one material. The constructor
 * preloads a default joint layout that the joint setters can override.
 */
using UnityEngine;
using System;

//Clase que se usa para modificar los joints de la animación y obtener la deformación solicitada (suspensión)

/////////////////////////////// CFiltroPanzer3  ///////////////////////////////
public class CFiltroPanzer3 : CFiltroInfoRotacional
{
    private const float ANCHO_MUNDO = 10479.585f;
    private const float ESCALA_IMPORTACION = 1.0f;
    private const float ESCALA_EXPORTACION_MALLA = 0.27682394f;
    private const float ESCALA_EXPORTACION_ABI = 0.27682394f;
    /// <summary>
    /// Converts track advance into drive-wheel rotation in radians; for example, an advance of 10
    /// gives -10 * 0.080275655 = -0.8028 rad, about -46 degrees about Y.
    /// </summary>
    private const float FACTOR_AVANCE_TRACTORA = 0.080275655f;
    /// <summary>
    /// Converts track advance into a V texture offset, which AplicarFiltroMaterial further scales
    /// by 4096; for example, an advance of 1 gives 0.043 * 4096 = 176.128.
    /// </summary>
    private const float FACTOR_AVANCE_TEXTURA_CADENA = 0.043f;

    //************************************   variables   ************************************ 
    private float m_fArbitrarioX;
    private float m_fArbitrarioY;
    private float m_fArbitrarioZ;
    private float m_fAvanceCadenaL;
    private float m_fAvanceCadenaR;
    private float m_fGiroTorreta;
    private float m_fInclinacionCanon;
    private float m_fRetrocesoTubo;
    private float m_fAperturaTapa;
    private float m_fSuspInclinacion;
    private float m_fSuspTorcida;
    private float m_fPlataforma;
    private uint m_nJointRaiz;
    private uint m_nJointCarroceria;
    private uint m_nJointTorreta;
    private uint m_nJointCanon;
    private uint m_nJointTubo;
    /// <summary>
    /// Holds per-wheel vertical offsets, indexed like m_anJointRuedas, with left wheels at 0..5 and
    /// right wheels at 6..11.
    /// </summary>
    private float[] m_afSuspensionRuedas = new float[12];
    private uint[] m_anJointTapa = new uint[2];
    private uint[] m_anJointTractoras = new uint[4];
    private uint[] m_anJointRuedas = new uint[12];

    /// <summary>
    /// Right-side wheels start at index R_R, so right wheel n is stored at 6 + n.
    /// </summary>
    private const int N_R_LADO = 6;
    private const int R_L = 0;
    private const int R_R = N_R_LADO;
    private const int N_RUEDAS = 2 * N_R_LADO;


    /// <summary>
    /// These are slots in m_anJointTractoras; FL and RL follow the left track, and FR and RR follow
    /// the right one.
    /// </summary>
    private const int T_FL = 0;
    private const int T_FR = 1;
    private const int T_RL = 2;
    private const int T_RR = 3;
    private const int N_TRACTORAS = 4;

    private uint m_nMatCadenaL;
    private uint m_nMatCadenaR;


    //************************************   constructores   ************************************ 
    //----------------------------------------------------------
    public CFiltroPanzer3()
    {
        m_fArbitrarioX = 0;
        m_fArbitrarioY = 0;
        m_fArbitrarioZ = 0;
        m_fAvanceCadenaL = 0;
        m_fAvanceCadenaR = 0;
        m_fGiroTorreta = 0;
        m_fInclinacionCanon = 0;
        m_fRetrocesoTubo = 0;
        m_fAperturaTapa = 0;
        m_fSuspInclinacion = 0;
        m_fSuspTorcida = 0;
        m_fPlataforma = 0;
        m_nJointRaiz = 0;
        // The default joint layout is body 13, turret 14, gun 15, barrel 16, hatches 17 and 18,
        // drive wheels 19 to 22 and road wheels 1 to 12, with the root staying at 0.
        m_nJointCarroceria = 13;
        m_nJointTorreta = 14;
        m_nJointCanon = 15;
        m_nJointTubo = 16;

        m_anJointTractoras[0] = 19;
        m_anJointTractoras[1] = 20;
        m_anJointTractoras[2] = 21;
        m_anJointTractoras[3] = 22;

        m_anJointRuedas[0] = 1;
        m_anJointRuedas[1] = 6;
        m_anJointRuedas[2] = 7;
        m_anJointRuedas[3] = 8;
        m_anJointRuedas[4] = 9;
        m_anJointRuedas[5] = 10;

        m_anJointRuedas[6] = 2;
        m_anJointRuedas[7] = 3;
        m_anJointRuedas[8] = 4;
        m_anJointRuedas[9] = 5;
        m_anJointRuedas[10] = 11;
        m_anJointRuedas[11] = 12;

        m_anJointTapa[0] = 17; m_anJointTapa[1] = 18;
        // Until SetMaterialCadenaL/R are called, both chain materials are UInt32.MaxValue, so only
        // a material index equal to UInt32.MaxValue would match them.
        m_nMatCadenaR = UInt32.MaxValue; m_nMatCadenaL = UInt32.MaxValue;
    }

    //************************************   métodos   ************************************ 



    //-----------------------------------------
    // mutadores que son interfaz participando de la misma clase.
    public void SetJointRaiz(uint nJoint) { m_nJointRaiz = nJoint; }
    public void SetJointCarroceria(uint nJoint) { m_nJointCarroceria = nJoint; }
    public void SetJointTorreta(uint nJoint) { m_nJointTorreta = nJoint; }
    public void SetJointCanon(uint nJoint) { m_nJointCanon = nJoint; }
    public void SetJointTubo(uint nJoint) { m_nJointTubo = nJoint; }
    public void SetJointTapa(uint nJ1, uint nJ2) { m_anJointTapa[0] = nJ1; m_anJointTapa[1] = nJ2; }
    /// <summary>
    /// nRueda is a per-side index: 0..5 stays in the left half, 6..11 would land in the right half,
    /// and 12 or more throws IndexOutOfRangeException.
    /// </summary>
    public void SetJointRuedaL(uint nRueda, uint nJoint) { m_anJointRuedas[nRueda] = nJoint; }
    /// <summary>
    /// Right wheel n is stored at R_R + n, so nRueda 2 goes to index 8, and nRueda 6 or more
    /// throws.
    /// </summary>
    public void SetJointRuedaR(uint nRueda, uint nJoint) { m_anJointRuedas[R_R + nRueda] = nJoint; }
    public void SetJointTractoraFL(uint nJoint) { m_anJointTractoras[T_FL] = nJoint; }
    public void SetJointTractoraFR(uint nJoint) { m_anJointTractoras[T_FR] = nJoint; }
    public void SetJointTractoraRL(uint nJoint) { m_anJointTractoras[T_RL] = nJoint; }
    public void SetJointTractoraRR(uint nJoint) { m_anJointTractoras[T_RR] = nJoint; }
    public void SetMaterialCadenaL(uint nMatCadenaL) { m_nMatCadenaL = nMatCadenaL; }
    public void SetMaterialCadenaR(uint nMatCadenaR) { m_nMatCadenaR = nMatCadenaR; }

    //-----------------------------------------
    public override bool HayFiltroJoint(uint uJoint)
    {
        // Branches are tested in a fixed order starting with the root, so a joint index bound to
        // two roles reports only the first role's value.
        if (uJoint == m_nJointRaiz)
        {
            return m_fArbitrarioX != 0 || m_fArbitrarioY != 0 || m_fArbitrarioZ != 0;
        }
        else if (uJoint == m_nJointCarroceria)
        {
            return m_fSuspInclinacion != 0 || m_fSuspTorcida != 0 || m_fPlataforma != 0;
        }
        else if (uJoint == m_nJointTorreta)
        {
            return m_fGiroTorreta != 0;
        }
        else if (uJoint == m_nJointCanon)
        {
            return m_fInclinacionCanon != 0;
        }
        else if (uJoint == m_nJointTubo)
        {
            return m_fRetrocesoTubo != 0;
        }
        else if (uJoint == m_anJointTapa[0] || uJoint == m_anJointTapa[1])
        {
            return m_fAperturaTapa != 0;
        }
        else if (uJoint == m_anJointTractoras[T_FL] || uJoint == m_anJointTractoras[T_RL])
        {
            return m_fAvanceCadenaL != 0;
        }
        else if (uJoint == m_anJointTractoras[T_FR] || uJoint == m_anJointTractoras[T_RR])
        {
            return m_fAvanceCadenaR != 0;
        }
        else
        {
            // 1000 marks "not found", since no wheel index reaches it with 12 wheels, and the
            // first wheel slot holding the joint wins.
            uint j = 1000;
            for (uint i = 0; i < N_RUEDAS; i++)
            {
                if (m_anJointRuedas[i] == uJoint)
                {
                    j = i;
                    break;
                }
            }

            if (j == 1000)
                return false;
            return m_afSuspensionRuedas[j] != 0;
        }
    }

    //-----------------------------------------
    public override bool HayFiltroMaterial(uint uMat)
    {
        // A chain material counts only while its own track has a non-zero advance, and left is
        // checked first if both materials share an index.
        if (uMat == m_nMatCadenaL && m_fAvanceCadenaL != 0)
            return true;
        if (uMat == m_nMatCadenaR && m_fAvanceCadenaR != 0)
            return true;
        return false;
    }

    //-----------------------------------------
    public override bool HayAlgunFiltroMaterial()
    {
        // Reports true regardless of state, unlike HayFiltroMaterial, which depends on the chain
        // material and its advance.
        return true;
    }

    //------------------------------------------------------------

    //-----------------------------------------
    public override void AplicarFiltroMaterial(uint uMat, ref float pfDeltaX, ref float pfDeltaY)
    {
        // Esta clase es atípica, llama a este método siempre, incluso cuando no hay filtro de materiales para ella.
        // Y su funcionalidad es la habitual la mayor parte de las veces.
        // Por eso no se promueve HayAlgunFiltroMaterial() a HayFiltroMaterial().

        pfDeltaX = 0;
        // Both offsets are cleared first, so any material other than the two chain materials gets
        // (0, 0), and X is always 0.
        pfDeltaY = 0;

        // O materiais de orugas está situados nunha posición fixa na textura, polo que as coordenadas de textura
        // de calquera vértice sempre son as que indica a aniamción. Sen embargo, o que se move é a cadea, non a
        // textura, polo que si simulamos un avance de cadea, debemos mover as coordenadas de textura en sentido
        // contrario.
        if (uMat == m_nMatCadenaL)
        {
            // Only V moves; for example, a left advance of 0.5 gives 0.5 * 0.043 * 4096 = 88.064,
            // and if both chain materials share an index, the left branch wins.
            pfDeltaY = m_fAvanceCadenaL * FACTOR_AVANCE_TEXTURA_CADENA * 4096;
        }
        else if (uMat == m_nMatCadenaR)
        {
            // Only the right chain material takes the right chain offset. Other materials keep
            // a zero offset.
            pfDeltaY = m_fAvanceCadenaR * FACTOR_AVANCE_TEXTURA_CADENA * 4096;
        }
    }

    //------------------------------------------------------------
    // mutadores de requisitos para el filtro
    //------------------------------------------------------------

    public void SetGiroArbitrario(float fX, float fY, float fZ)
    {
        m_fArbitrarioX = fX;
        m_fArbitrarioY = fY;
        m_fArbitrarioZ = fZ;
    }
    public void SetAvanceCadenaL(float fAvance)
    {
        m_fAvanceCadenaL = fAvance;
    }

    public void SetAvanceCadenaR(float fAvance)
    {
        m_fAvanceCadenaR = fAvance;
    }

    public void SetGiroTorreta(float fAngle) { m_fGiroTorreta = fAngle; }

    public void SetInclinacionCanon(float fAngle) { m_fInclinacionCanon = fAngle; }

    /// <summary>
    /// The stored value is used as a translation along X on the barrel joint, not as a rotation.
    /// </summary>
    public void SetRetrocesoTubo(float fAngle) { m_fRetrocesoTubo = fAngle; }

    /// <summary>
    /// The opening is a fraction of a half turn, since GetUnityJointModifier multiplies it by PI:
    /// 0.5 opens each hatch half 90 degrees, in opposite directions.
    /// </summary>
    public void SetAperturaTapa(float fAngle)
    {
        m_fAperturaTapa = fAngle;
    }

    public void SetSuspensionRuedaL(uint nRueda, float fAltura)
    {
        m_afSuspensionRuedas[nRueda] = fAltura;
    }

    public void SetSuspensionRuedaR(uint nRueda, float fAltura)
    {
        m_afSuspensionRuedas[R_R + nRueda] = fAltura;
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

    //-----------------------------------------
    public override bool GetUnityJointModifier(int aJoint, ref  Quaternion aRotation, ref Vector3 aTranslation)
    {
        // Returns false on every path and writes only the channels each branch names. Rotation is
        // replaced and the named translation components are overwritten, not added, so other
        // components keep their incoming values.
        if (aJoint == m_nJointRaiz)
        {
            aRotation = Quaternion.Euler(m_fArbitrarioX * Mathf.Rad2Deg, m_fArbitrarioY * Mathf.Rad2Deg, m_fArbitrarioZ * Mathf.Rad2Deg);
        }
        else if (aJoint == m_nJointCarroceria)
        {
            // Applies suspension twist on X and pitch on Y, in radians converted to degrees, while
            // the platform height replaces translation Y.
            aRotation = Quaternion.Euler(m_fSuspTorcida * Mathf.Rad2Deg, m_fSuspInclinacion * Mathf.Rad2Deg, 0);
            aTranslation.y = m_fPlataforma;
        }
        else if (aJoint == m_nJointTorreta)
        {
            aRotation = Quaternion.Euler(0, 0, -m_fGiroTorreta * Mathf.Rad2Deg);
        }
        else if (aJoint == m_nJointCanon)
        {
            aRotation = Quaternion.Euler(0, m_fInclinacionCanon * Mathf.Rad2Deg, 0);
        }
        else if (aJoint == m_nJointTubo)
        {
            aTranslation.x = m_fRetrocesoTubo;
        }
        else if (aJoint == m_anJointTapa[0])
        {
            // The hatch halves mirror each other: half 0 rotates by minus, and half 1 by plus, the
            // opening times 180 degrees about X.
            aRotation = Quaternion.Euler(-m_fAperturaTapa * Mathf.PI * Mathf.Rad2Deg, 0, 0);
        }
        else if (aJoint == m_anJointTapa[1])
        {
            aRotation = Quaternion.Euler(m_fAperturaTapa * Mathf.PI * Mathf.Rad2Deg, 0, 0);
        }
        else if (aJoint == m_anJointTractoras[T_FL] || aJoint == m_anJointTractoras[T_RL])
        {
            aRotation = Quaternion.Euler(0, -m_fAvanceCadenaL * FACTOR_AVANCE_TRACTORA * Mathf.Rad2Deg, 0);
        }
        else if (aJoint == m_anJointTractoras[T_FR] || aJoint == m_anJointTractoras[T_RR])
        {
            aRotation = Quaternion.Euler(0, -m_fAvanceCadenaR * FACTOR_AVANCE_TRACTORA * Mathf.Rad2Deg, 0);
        }
        else
        {
            // Joints matching no role fall through to the wheel search. A joint that is not a
            // wheel is left untouched, and a wheel only gets its vertical offset while its
            // rotation stays as received.
            for (int i = 0; i < N_RUEDAS; i++)
            {
                if (aJoint == m_anJointRuedas[i])
                {
                    aTranslation.y = m_afSuspensionRuedas[i];
                    break;
                }
            }
        }
        return false;
    }
}
