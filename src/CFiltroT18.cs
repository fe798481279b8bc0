/*
 * Turns stored pose values into joint rotations, joint translations and track texture offsets for
 * a tracked vehicle skeleton. Joint and material ids start at constructor defaults and can be
 * remapped by the SetJoint and SetMaterial methods, while the other setters store angles, advances
 * and wheel heights. HayFiltroJoint and HayFiltroMaterial report whether an id currently has a
 * nonzero value. GetUnityJointModifier and AplicarFiltroMaterial then compute the change for that
 * id. Each track advance drives two tractora joints and one material scroll.
 */
using UnityEngine;

public class CFiltroT18 : CFiltroInfoRotacional {
  private const float ANCHO_MUNDO = 10479.585f;

  private const float ESCALA_IMPORTACION = 1f;

  private const float ESCALA_EXPORTACION_MALLA = 0.27682394f;

  private const float ESCALA_EXPORTACION_ABI = 0.27682394f;

  private const float FACTOR_AVANCE_TRACTORA = 0.080275655f;

  private const float FACTOR_AVANCE_TEXTURA_CADENA = 0.043f;

  private const int N_R_LADO = 6;

  private const int R_L = 0;

  private const int R_R = 6;

  private const int N_RUEDAS = 12;

  private const int T_FL = 0;

  private const int T_FR = 1;

  private const int T_RL = 2;

  private const int T_RR = 3;

  private const int N_TRACTORAS = 4;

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

  private uint m_nJointTapa;

  private uint m_nMatCadenaL;

  private uint m_nMatCadenaR;

  /// <summary>
  /// Per-wheel Z offsets that share the index layout of m_anJointRuedas: slots 0 to 5 are the left
  /// side and 6 to 11 the right.
  /// </summary>
  private float[] m_afSuspensionRuedas = new float[12];

  /// <summary>
  /// Order is FL, FR, RL, RR, so indexes 0 and 2 follow the left advance and 1 and 3 the right.
  /// </summary>
  private uint[] m_anJointTractoras = new uint[4];

  private uint[] m_anJointRuedas = new uint[12];

  /// <summary>
  /// Default ids assume one fixed skeleton: root 0, wheels 1 to 12 (left slots 1,6,7,8,9,10; right
  /// slots 2,3,4,5,11,12), m_nJointCarroceria 13, m_nJointTorreta 14, m_nJointCanon 15,
  /// m_nJointTubo 16, m_nJointTapa 17 and tractoras 19 to 22.
  /// </summary>
  public CFiltroT18() {
    m_fArbitrarioX = 0f;
    m_fArbitrarioY = 0f;
    m_fArbitrarioZ = 0f;
    m_fAvanceCadenaL = 0f;
    m_fAvanceCadenaR = 0f;
    m_fGiroTorreta = 0f;
    m_fInclinacionCanon = 0f;
    m_fRetrocesoTubo = 0f;
    m_fAperturaTapa = 0f;
    m_fSuspInclinacion = 0f;
    m_fSuspTorcida = 0f;
    m_fPlataforma = 0f;
    m_nJointRaiz = 0u;
    m_nJointCarroceria = 13u;
    m_nJointTorreta = 14u;
    m_nJointCanon = 15u;
    m_nJointTubo = 16u;
    m_anJointTractoras[0] = 19u;
    m_anJointTractoras[1] = 20u;
    m_anJointTractoras[2] = 21u;
    m_anJointTractoras[3] = 22u;
    m_anJointRuedas[0] = 1u;
    m_anJointRuedas[1] = 6u;
    m_anJointRuedas[2] = 7u;
    m_anJointRuedas[3] = 8u;
    m_anJointRuedas[4] = 9u;
    m_anJointRuedas[5] = 10u;
    m_anJointRuedas[6] = 2u;
    m_anJointRuedas[7] = 3u;
    m_anJointRuedas[8] = 4u;
    m_anJointRuedas[9] = 5u;
    m_anJointRuedas[10] = 11u;
    m_anJointRuedas[11] = 12u;
    m_nJointTapa = 17u;
    // Material ids start at uint.MaxValue, so no ordinary material id matches a track until
    // SetMaterialCadenaL or SetMaterialCadenaR runs.
    m_nMatCadenaR = uint.MaxValue;
    m_nMatCadenaL = uint.MaxValue;
  }

  public void SetJointRaiz(uint nJoint) {
    m_nJointRaiz = nJoint;
  }

  public void SetJointCarroceria(uint nJoint) {
    m_nJointCarroceria = nJoint;
  }

  public void SetJointTorreta(uint nJoint) {
    m_nJointTorreta = nJoint;
  }

  public void SetJointCanon(uint nJoint) {
    m_nJointCanon = nJoint;
  }

  public void SetJointTubo(uint nJoint) {
    m_nJointTubo = nJoint;
  }

  public void SetJointTapa(uint nJoint) {
    m_nJointTapa = nJoint;
  }

  /// <summary>
  /// nRueda is a left slot from 0 to 5. Values 6 to 11 overwrite right-side slots, and 12 or more
  /// throws IndexOutOfRangeException.
  /// </summary>
  public void SetJointRuedaL(uint nRueda, uint nJoint) {
    m_anJointRuedas[(int)nRueda] = nJoint;
  }

  public void SetJointRuedaR(uint nRueda, uint nJoint) {
    m_anJointRuedas[6 + (int)nRueda] = nJoint;
  }

  public void SetJointTractoraFL(uint nJoint) {
    m_anJointTractoras[0] = nJoint;
  }

  public void SetJointTractoraFR(uint nJoint) {
    m_anJointTractoras[1] = nJoint;
  }

  public void SetJointTractoraRL(uint nJoint) {
    m_anJointTractoras[2] = nJoint;
  }

  public void SetJointTractoraRR(uint nJoint) {
    m_anJointTractoras[3] = nJoint;
  }

  public void SetMaterialCadenaL(uint nMatCadenaL) {
    m_nMatCadenaL = nMatCadenaL;
  }

  public void SetMaterialCadenaR(uint nMatCadenaR) {
    m_nMatCadenaR = nMatCadenaR;
  }

  /// <summary>
  /// Roles are tested in a fixed order and the first matching id returns, so if two roles share an
  /// id only the earlier one is reported.
  /// </summary>
  public override bool HayFiltroJoint(uint uJoint) {
    if (uJoint == m_nJointRaiz) {
      return m_fArbitrarioX != 0f || m_fArbitrarioY != 0f || m_fArbitrarioZ != 0f;
    }
    if (uJoint == m_nJointCarroceria) {
      return m_fSuspInclinacion != 0f || m_fSuspTorcida != 0f || m_fPlataforma != 0f;
    }
    if (uJoint == m_nJointTorreta) {
      return m_fGiroTorreta != 0f;
    }
    if (uJoint == m_nJointCanon) {
      return m_fInclinacionCanon != 0f;
    }
    if (uJoint == m_nJointTubo) {
      return m_fRetrocesoTubo != 0f;
    }
    if (uJoint == m_nJointTapa) {
      return m_fAperturaTapa != 0f;
    }
    if (uJoint == m_anJointTractoras[0] || uJoint == m_anJointTractoras[2]) {
      return m_fAvanceCadenaL != 0f;
    }
    if (uJoint == m_anJointTractoras[1] || uJoint == m_anJointTractoras[3]) {
      return m_fAvanceCadenaR != 0f;
    }
    // 1000 marks that no wheel was found, since a real match lies between 0 and 11.
    uint nRueda = 1000u;
    for (uint i = 0u; i < 12; i++) {
      if (m_anJointRuedas[i] == uJoint) {
        nRueda = i;
        break;
      }
    }
    if (nRueda == 1000) {
      return false;
    }
    // Wheel heights are reported here; GetUnityJointModifier applies them as a Z translation.
    return m_afSuspensionRuedas[nRueda] != 0f;
  }

  public override bool HayFiltroMaterial(uint uMat) {
    if (uMat == m_nMatCadenaL && m_fAvanceCadenaL != 0f) {
      return true;
    }
    if (uMat == m_nMatCadenaR && m_fAvanceCadenaR != 0f) {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Only the Y offset changes, and any id other than m_nMatCadenaL takes the right advance, so
  /// pass only ids that HayFiltroMaterial accepted. Example: an advance of 2 gives 2 × 0.043 × 4096
  /// = 352.256.
  /// </summary>
  public override void AplicarFiltroMaterial(uint uMat, ref float pfDeltaX, ref float pfDeltaY) {
    pfDeltaX = 0f;
    if (uMat == m_nMatCadenaL) {
      pfDeltaY = m_fAvanceCadenaL * 0.043f * 4096f;
    } else {
      pfDeltaY = m_fAvanceCadenaR * 0.043f * 4096f;
    }
  }

  public override bool HayAlgunFiltroMaterial() {
    return false;
  }

  public void SetGiroArbitrario(float fX, float fY, float fZ) {
    m_fArbitrarioX = fX;
    m_fArbitrarioY = fY;
    m_fArbitrarioZ = fZ;
  }

  public void SetAvanceCadenaL(float fAvance) {
    m_fAvanceCadenaL = fAvance;
  }

  public void SetAvanceCadenaR(float fAvance) {
    m_fAvanceCadenaR = fAvance;
  }

  public void SetGiroTorreta(float fAngle) {
    m_fGiroTorreta = fAngle;
  }

  public void SetInclinacionCanon(float fAngle) {
    m_fInclinacionCanon = fAngle;
  }

  public void SetRetrocesoTubo(float fAngle) {
    m_fRetrocesoTubo = fAngle;
  }

  public void SetAperturaTapa(float fAngle) {
    m_fAperturaTapa = fAngle;
  }

  public void SetSuspensionRuedaL(uint nRueda, float fAltura) {
    m_afSuspensionRuedas[(int)nRueda] = fAltura;
  }

  public void SetSuspensionRuedaR(uint nRueda, float fAltura) {
    m_afSuspensionRuedas[6 + (int)nRueda] = fAltura;
  }

  public void SetSuspension(float inc, float torcida) {
    m_fSuspInclinacion = inc;
    m_fSuspTorcida = torcida;
  }

  public void SetPlataforma(float h) {
    m_fPlataforma = h;
  }

  /// <summary>
  /// Uses the same role order as HayFiltroJoint and writes only the components its role changes,
  /// leaving the rest of aRotation and aTranslation as passed in. Stored radians are multiplied by
  /// 57.29578 (180/π) because Quaternion.Euler takes degrees. The int id is widened to long against
  /// the uint fields, so a negative id matches nothing.
  /// </summary>
  public override bool GetUnityJointModifier(int aJoint, ref Quaternion aRotation, ref Vector3 aTranslation) {
    if (aJoint == m_nJointRaiz) {
      aRotation = Quaternion.Euler(m_fArbitrarioX * 57.29578f, m_fArbitrarioY * 57.29578f, m_fArbitrarioZ * 57.29578f);
    } else if (aJoint == m_nJointCarroceria) {
      aRotation = Quaternion.Euler(m_fSuspTorcida * 57.29578f, m_fSuspInclinacion * 57.29578f, 0f);
      aTranslation.z = m_fPlataforma;
    } else if (aJoint == m_nJointTorreta) {
      aRotation = Quaternion.Euler(0f, 0f, (0f - m_fGiroTorreta) * 57.29578f);
    } else if (aJoint == m_nJointCanon) {
      aRotation = Quaternion.Euler(0f, m_fInclinacionCanon * 57.29578f, 0f);
    } else if (aJoint == m_nJointTubo) {
      aTranslation.x = m_fRetrocesoTubo;
    } else if (aJoint == m_nJointTapa) {
      // The opening is a fraction of a half turn, because π × 57.29578 = 180. An opening of 0.5
      // gives 90 degrees about X, and 1 gives 180.
      aRotation = Quaternion.Euler(m_fAperturaTapa * Mathf.PI * 57.29578f, 0f, 0f);
    } else if (aJoint == m_anJointTractoras[0] || aJoint == m_anJointTractoras[2]) {
      // Both left tractora joints turn about Y by the negated advance times FACTOR_AVANCE_TRACTORA
      // radians. An advance of 10 gives −0.8028 rad, about −46 degrees.
      aRotation = Quaternion.Euler(0f, (0f - m_fAvanceCadenaL) * 0.080275655f * 57.29578f, 0f);
    } else if (aJoint == m_anJointTractoras[1] || aJoint == m_anJointTractoras[3]) {
      aRotation = Quaternion.Euler(0f, (0f - m_fAvanceCadenaR) * 0.080275655f * 57.29578f, 0f);
    } else {
      for (int i = 0; i < N_RUEDAS; i++) {
        if (m_anJointRuedas[i] == aJoint) {
          aTranslation.z = m_afSuspensionRuedas[i];
          break;
        }
      }
    }
    return false;
  }
}
