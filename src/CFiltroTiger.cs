/*
 * Drives the per-frame pose of a tracked vehicle's skeleton and the scrolling of its two track
 * materials from a set of scalar values. Callers bind joint and material indices through the
 * SetJoint and SetMaterial methods, with the constructor supplying defaults, then feed animation
 * values through the other setters. The host asks HayFiltroJoint or HayFiltroMaterial whether an
 * index is affected, then calls GetUnityJointModifier or AplicarFiltroMaterial to get the Unity
 * rotation, translation or texture offset. Lookups test roles in a fixed order, so if two roles
 * share an index the first one matched wins.
 */
using UnityEngine;

public class CFiltroTiger : CFiltroInfoRotacional
{
    private const float ANCHO_MUNDO = 10479.585f;
    private const float ESCALA_IMPORTACION = 1.0f;
    private const float ESCALA_EXPORTACION_MALLA = 0.27682394f;
    private const float ESCALA_EXPORTACION_ABI = 0.27682394f;

    /// <summary>
    /// Scales track advance into the drive-sprocket roll, in radians, that GetUnityJointModifier
    /// applies about y.
    /// </summary>
    private const float FACTOR_AVANCE_TRACTORA = 0.080275655f;
    /// <summary>
    /// Scales track advance into texture scroll: an advance of 1.0 gives a V offset of 0.023 * 4096
    /// = 94.208.
    /// </summary>
    private const float FACTOR_AVANCE_TEXTURA_CADENA = (0.023f);

    float m_fArbitrarioX;
    float m_fArbitrarioY;
    float m_fArbitrarioZ;
    float m_fAvanceCadenaL;
    float m_fAvanceCadenaR;
    float m_fGiroTorreta;
    float m_fInclinacionCanon;
    float m_fRetrocesoTubo;
    float m_fAperturaTapa;
    float m_fSuspInclinacion;
    float m_fSuspTorcida;
    float m_fPlataforma;


    uint m_nJointRaiz;
    uint m_nJointCarroceria;
    uint m_nJointTorreta;
    uint m_nJointCanon;
    uint m_nJointTubo;
    uint m_nJointTapa;

    /// <summary>
    /// Left wheels occupy indices 0..5 of both wheel arrays and right wheels 6..11.
    /// </summary>
    const int N_R_LADO = 6;
    const int R_L = 0;
    const int R_R = N_R_LADO;
    const int N_RUEDAS = 2 * N_R_LADO;
    /// <summary>
    /// Vertical offset per wheel, indexed like m_anJointRuedas; a zero entry means HayFiltroJoint
    /// does not report that wheel.
    /// </summary>
    float[] m_afSuspensionRuedas = new float[N_RUEDAS];

    const int T_FL = 0;
    const int T_FR = 1;
    const int T_RL = 2;
    const int T_RR = 3;
    const int N_TRACTORAS = 4;
    uint[] m_anJointTractoras = new uint[N_TRACTORAS];
    uint[] m_anJointRuedas = new uint[N_RUEDAS];
    uint m_nMatCadenaL;
    uint m_nMatCadenaR;

    public CFiltroTiger()
    {
        m_fArbitrarioX = 0f;
        m_fArbitrarioY = 0f;
        m_fArbitrarioZ = 0f;
        m_fAvanceCadenaL = 0.0f;
        m_fAvanceCadenaR = 0.0f;
        m_fGiroTorreta = 0.0f;
        m_fInclinacionCanon = 0.0f;
        m_fRetrocesoTubo = 0.0f;
        m_fAperturaTapa = 0.0f;
        m_fSuspInclinacion = 0.0f;
        m_fSuspTorcida = 0.0f;
        m_fPlataforma = 0.0f;
        m_nJointRaiz = 0;
        // Default joint layout: wheels take 1..12, body 13, turret 14, gun 15, barrel 16 and
        // sprockets 19..22, with the root at 0; each can be rebound with the setters below.
        m_nJointCarroceria = 13;
        m_nJointTorreta = 14;
        m_nJointCanon = 15;
        m_nJointTubo = 16;
        m_anJointTractoras[T_FL] = 19;
        m_anJointTractoras[T_FR] = 20;
        m_anJointTractoras[T_RL] = 21;
        m_anJointTractoras[T_RR] = 22;
        m_anJointRuedas[R_L + 0] = 1;
        m_anJointRuedas[R_L + 1] = 6;
        m_anJointRuedas[R_L + 2] = 7;
        m_anJointRuedas[R_L + 3] = 8;
        m_anJointRuedas[R_L + 4] = 9;
        m_anJointRuedas[R_L + 5] = 10;
        m_anJointRuedas[R_R + 0] = 2;
        m_anJointRuedas[R_R + 1] = 3;
        m_anJointRuedas[R_R + 2] = 4;
        m_anJointRuedas[R_R + 3] = 5;
        m_anJointRuedas[R_R + 4] = 11;
        m_anJointRuedas[R_R + 5] = 12;
        // uint.MaxValue marks the lid joint and both track materials as unbound until a setter
        // assigns them. GetUnityJointModifier compares against an int, which C# widens to long, so
        // this value never matches a joint there.
        m_nJointTapa = uint.MaxValue;
        m_nMatCadenaR = uint.MaxValue;
        m_nMatCadenaL = uint.MaxValue;
    }

    //////////////////////////////////////////////////
    public void SetJointRaiz(uint nJoint)
    {
        m_nJointRaiz = nJoint;
    }

    public void SetJointCarroceria(uint nJoint)
    {
        m_nJointCarroceria = nJoint;
    }
    public void SetJointTorreta(uint nJoint)
    {
        m_nJointTorreta = nJoint;
    }
    public void SetJointCanon(uint nJoint)
    {
        m_nJointCanon = nJoint;
    }
    public void SetJointTubo(uint nJoint)
    {
        m_nJointTubo = nJoint;
    }
    public void SetJointTapa(uint nJoint)
    {
        m_nJointTapa = nJoint;
    }
    public void SetJointRuedaL(uint nRueda, uint nJoint)
    {
        // nRueda must be 0..5 so the write stays inside the left half of the 12-entry array.
        m_anJointRuedas[R_L + nRueda] = nJoint;
    }
    public void SetJointRuedaR(uint nRueda, uint nJoint)
    {
        m_anJointRuedas[R_R + nRueda] = nJoint;
    }
    public void SetJointTractoraFL(uint nJoint)
    {
        m_anJointTractoras[T_FL] = nJoint;
    }
    public void SetJointTractoraFR(uint nJoint)
    {
        m_anJointTractoras[T_FR] = nJoint;
    }
    public void SetJointTractoraRL(uint nJoint)
    {
        m_anJointTractoras[T_RL] = nJoint;
    }
    public void SetJointTractoraRR(uint nJoint)
    {
        m_anJointTractoras[T_RR] = nJoint;
    }
    public void SetMaterialCadenaL(uint nMatCadenaL)
    {
        m_nMatCadenaL = nMatCadenaL;
    }
    public void SetMaterialCadenaR(uint nMatCadenaR)
    {
        m_nMatCadenaR = nMatCadenaR;
    }
    /////////////////////////////////////////////////
    public override bool HayFiltroJoint(uint uJoint)
    {
        // Reports whether the current values change this joint, so joints with all-zero inputs can
        // be skipped. The order is root, body, turret, gun, barrel, lid, then sprockets, and the
        // wheels come last.
        if (uJoint == m_nJointRaiz)
            return ((m_fArbitrarioX != 0) || (m_fArbitrarioY != 0) || (m_fArbitrarioZ != 0));
        if (uJoint == m_nJointCarroceria)
            return ((m_fSuspInclinacion != 0) || (m_fSuspTorcida != 0) || (m_fPlataforma != 0));
        if (uJoint == m_nJointTorreta)
            return (m_fGiroTorreta != 0);
        if (uJoint == m_nJointCanon)
            return (m_fInclinacionCanon != 0);
        if (uJoint == m_nJointTubo)
            return (m_fRetrocesoTubo != 0);
        if (uJoint == m_nJointTapa)
            return (m_fAperturaTapa != 0);
        if ((uJoint == m_anJointTractoras[T_FL]) || (uJoint == m_anJointTractoras[T_RL]))
            return (m_fAvanceCadenaL != 0);
        if ((uJoint == m_anJointTractoras[T_FR]) || (uJoint == m_anJointTractoras[T_RR]))
            return (m_fAvanceCadenaR != 0);
        else
        {
            // 1000 is a not-found sentinel, outside the 0..11 wheel range.
            uint i = 1000;
            for (uint u = 0; u < N_RUEDAS; u++)
            {
                if (m_anJointRuedas[u] == uJoint)
                {
                    i = u;
                    break;
                }
            }
            if (i == 1000)
            {
                return false;
            }
            return (m_afSuspensionRuedas[i] != 0);
        }
    }

    public override bool HayFiltroMaterial(uint uMat)
    {
        // A material counts only when it is bound to a track and that track is moving; unbound
        // materials hold uint.MaxValue.
        if ((uMat == m_nMatCadenaL) && (m_fAvanceCadenaL != 0))
            return true;
        if ((uMat == m_nMatCadenaR) && (m_fAvanceCadenaR != 0))
            return true;
        return false;
    }
    public override bool HayAlgunFiltroMaterial()
    {
        // Returns true whatever the state, so the host always goes on to query individual
        // materials.
        return true;
    }

    public override void AplicarFiltroMaterial(uint uMat, ref float pfDeltaX, ref float pfDeltaY)
    {
        // Only the V offset scrolls. Any material other than the left track takes the right
        // track's advance, so this relies on HayFiltroMaterial having selected the material first.
        pfDeltaX = 0;
        if (uMat == m_nMatCadenaL)
        {
            pfDeltaY = m_fAvanceCadenaL * FACTOR_AVANCE_TEXTURA_CADENA * 4096.0f;
        }
        else
        {
            pfDeltaY = m_fAvanceCadenaR * FACTOR_AVANCE_TEXTURA_CADENA * 4096.0f;
        }
    }//End callback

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
    public void SetGiroTorreta(float fAngle)
    {
        m_fGiroTorreta = fAngle;
    }
    public void SetInclinacionCanon(float fAngle)
    {
        m_fInclinacionCanon = fAngle;
    }
    public void SetRetrocesoTubo(float fAngle)
    {
        m_fRetrocesoTubo = fAngle;
    }
    public void SetAperturaTapa(float fAngle)
    {
        m_fAperturaTapa = fAngle;
    }
    public void SetSuspensionRuedaL(uint nRueda, float fAltura)
    {
        // nRueda is 0..5, as in SetJointRuedaL; a nonzero height makes HayFiltroJoint report that
        // wheel.
        m_afSuspensionRuedas[R_L + nRueda] = fAltura;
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

    public override bool GetUnityJointModifier(int aJoint, ref UnityEngine.Quaternion aRotation, ref UnityEngine.Vector3 aTranslation)
    {
        // Exactly one branch runs, and outputs it does not assign keep the caller's values. Lid
        // opening is in half-turns: 0.5 becomes 0.5 * PI rad, which is 90 degrees about x. The
        // barrel branch leaves both outputs untouched.
        if ((aJoint == m_nJointRaiz))
        { //Raiz
            // Setters take radians while Quaternion.Euler expects degrees, hence each Rad2Deg
            // conversion in this method.
            aRotation = Quaternion.Euler(m_fArbitrarioX * Mathf.Rad2Deg, m_fArbitrarioY * Mathf.Rad2Deg, m_fArbitrarioZ * Mathf.Rad2Deg);
        }
        else if ((aJoint == m_nJointCarroceria))
        { //Carroceria, tiene que ir "plana" (sin heredar ninguna transformacion de la raiz). Además, tiene que desplazarse para situar el quad que "sostiene" los fuegos por encima del suelo.
            // Suspension tilt and twist are not applied here; only the platform height moves the
            // body, along y.
            aRotation = Quaternion.Euler(0, 0, 0);
            aTranslation.y = m_fPlataforma;
        }
        else if ((aJoint == m_nJointTorreta))
        { //Torreta
            //El giro de la torreta es respecto al eje z, pero hay que siciar al volver a unity (dextrogiro). Medido el angulo en el sentido antihorario como el modelo cpp
            aRotation = Quaternion.Euler(0, 0, -m_fGiroTorreta * Mathf.Rad2Deg);
        }
        else if ((aJoint == m_nJointCanon))
        { //Canon
            //Inclinacion en el eje y. En Unity positivo.
            aRotation = Quaternion.Euler(0, m_fInclinacionCanon * Mathf.Rad2Deg, 0);
        }
        else if ((aJoint == m_nJointTubo))
        { //Tubo
            //Retroceso en z. Se hace directamente en los vertices
        }
        else if ((aJoint == m_nJointTapa))
        { //Tapa
            //Apertura de la tapa
            aRotation = Quaternion.Euler(m_fAperturaTapa * Mathf.PI * Mathf.Rad2Deg, 0, 0);
        }
        else if ((aJoint == m_anJointTractoras[T_FL]) || (aJoint == m_anJointTractoras[T_RL]))
        { //Avance cadenas
            // Both left sprockets roll by the same amount: an advance of 10 gives -10 * 0.0803 =
            // -0.803 rad, about -46 degrees about y.
            aRotation = Quaternion.Euler(0, -m_fAvanceCadenaL * FACTOR_AVANCE_TRACTORA * Mathf.Rad2Deg, 0);
        }
        else if ((aJoint == m_anJointTractoras[T_FR]) || (aJoint == m_anJointTractoras[T_RR]))
        { //Avance cadenas
            // Right sprockets mirror the left branch using the right track's advance.
            aRotation = Quaternion.Euler(0, -m_fAvanceCadenaR * FACTOR_AVANCE_TRACTORA * Mathf.Rad2Deg, 0);
        }
        else
        { //Ruedas
            // Only translation y changes; a joint matching no wheel falls through with rotation
            // and translation untouched.
            for (int i = 0; i < N_RUEDAS; i++)
            {
                if (aJoint == m_anJointRuedas[i])
                {
                    aTranslation.y = m_afSuspensionRuedas[i];
                    break;
                }
            }
        }
        // Returns false in every case; the effect travels only through the ref parameters.
        return false;
    }//End callback




}//End class
