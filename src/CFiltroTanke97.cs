/*
 * Maps a tracked vehicle's pose values onto skeleton joints and track materials. The constructor
 * fixes default joint and material ids, and the SetJoint and SetMaterial calls can replace them
 * before any pose values are set. The Hay methods tell a caller which ids currently carry a
 * nonzero value. GetUnityJointModifier and AplicarFiltroMaterial produce the rotation, translation
 * or texture offset for those ids. One m_fAperturaTapa value opens two tapa joints in opposite
 * directions, and each track advance moves two tractora joints and scrolls one material.
 */
using UnityEngine;

public class CFiltroTanke97 : CFiltroInfoRotacional {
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

  private float m_fAperturaTapa;

  private float m_fSuspInclinacion;

  private float m_fSuspTorcida;

  private float m_fPlataforma;

  private uint m_nJointRaiz;

  private uint m_nJointCarroceria;

  private uint m_nJointTorreta;

  private uint m_nJointCanon;

  private uint m_nMatCadenaL;

  private uint m_nMatCadenaR;

  private float[] m_afSuspensionRuedas = new float[N_RUEDAS];

  /// <summary>
  /// Two tapa joints driven by one m_fAperturaTapa. Index 0 turns by the negated angle and index 1
  /// by the positive one.
  /// </summary>
  private uint[] m_anJointTapa = new uint[2];

  private uint[] m_anJointTractoras = new uint[N_TRACTORAS];

  private uint[] m_anJointRuedas = new uint[N_RUEDAS];

  /// <summary>
  /// Defaults: root 0, wheels 1 to 12 (left slots 1,6,7,8,9,10; right slots 2,3,4,5,11,12),
  /// m_nJointCarroceria 13, m_nJointTorreta 14, m_nJointCanon 15, tapa 17 and 18, tractoras 19 to
  /// 22.
  /// </summary>
  public CFiltroTanke97() {
    m_fArbitrarioX = 0f;
    m_fArbitrarioY = 0f;
    m_fArbitrarioZ = 0f;
    m_fAvanceCadenaL = 0f;
    m_fAvanceCadenaR = 0f;
    m_fGiroTorreta = 0f;
    m_fInclinacionCanon = 0f;
    m_fAperturaTapa = 0f;
    m_fSuspInclinacion = 0f;
    m_fSuspTorcida = 0f;
    m_fPlataforma = 0f;
    m_nJointRaiz = 0u;
    m_nJointCarroceria = 13u;
    m_nJointTorreta = 14u;
    m_nJointCanon = 15u;
    m_anJointTractoras[T_FL] = 19u;
    m_anJointTractoras[T_FR] = 20u;
    m_anJointTractoras[T_RL] = 21u;
    m_anJointTractoras[T_RR] = 22u;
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
    m_anJointTapa[0] = 17u;
    m_anJointTapa[1] = 18u;
    // Starting at uint.MaxValue means no ordinary material id matches either track before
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

  public void SetJointTapa(uint nJ1, uint nJ2) {
    m_anJointTapa[0] = nJ1;
    m_anJointTapa[1] = nJ2;
  }

  public void SetJointRuedaL(uint nRueda, uint nJoint) {
    m_anJointRuedas[(int)nRueda] = nJoint;
  }

  /// <summary>
  /// R_R is 6, so right slot 0 lands at index 6 and slot 5 at 11. Slots above 5 throw
  /// IndexOutOfRangeException.
  /// </summary>
  public void SetJointRuedaR(uint nRueda, uint nJoint) {
    m_anJointRuedas[R_R + (int)nRueda] = nJoint;
  }

  public void SetJointTractoraFL(uint nJoint) {
    m_anJointTractoras[T_FL] = nJoint;
  }

  public void SetJointTractoraFR(uint nJoint) {
    m_anJointTractoras[T_FR] = nJoint;
  }

  public void SetJointTractoraRL(uint nJoint) {
    m_anJointTractoras[T_RL] = nJoint;
  }

  public void SetJointTractoraRR(uint nJoint) {
    m_anJointTractoras[T_RR] = nJoint;
  }

  public void SetMaterialCadenaL(uint nMatCadenaL) {
    m_nMatCadenaL = nMatCadenaL;
  }

  public void SetMaterialCadenaR(uint nMatCadenaR) {
    m_nMatCadenaR = nMatCadenaR;
  }

  /// <summary>
  /// Returns on the first role whose id matches, in the same order GetUnityJointModifier uses, so a
  /// shared id reports only the earlier role.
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
    if (uJoint == m_anJointTapa[0] || uJoint == m_anJointTapa[1]) {
      return m_fAperturaTapa != 0f;
    }
    if (uJoint == m_anJointTractoras[T_FL] || uJoint == m_anJointTractoras[T_RL]) {
      return m_fAvanceCadenaL != 0f;
    }
    if (uJoint == m_anJointTractoras[T_FR] || uJoint == m_anJointTractoras[T_RR]) {
      return m_fAvanceCadenaR != 0f;
    }
    // 1000 means no wheel was found, since real indexes run from 0 to 11.
    uint nRueda = 1000u;
    for (uint i = 0u; i < N_RUEDAS; i++) {
      if (m_anJointRuedas[i] == uJoint) {
        nRueda = i;
        break;
      }
    }
    if (nRueda == 1000) {
      return false;
    }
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
  /// Answers true regardless of ids or advances. Per-material checks go through HayFiltroMaterial.
  /// </summary>
  public override bool HayAlgunFiltroMaterial() {
    return true;
  }

  /// <summary>
  /// Only the Y offset changes, and any id other than m_nMatCadenaL is treated as the right track.
  /// With an advance of 1 the offset is 1 × 0.043 × 4096 = 176.128.
  /// </summary>
  public override void AplicarFiltroMaterial(uint uMat, ref float pfDeltaX, ref float pfDeltaY) {
    pfDeltaX = 0f;
    if (uMat == m_nMatCadenaL) {
      pfDeltaY = m_fAvanceCadenaL * FACTOR_AVANCE_TEXTURA_CADENA * 4096f;
    } else {
      pfDeltaY = m_fAvanceCadenaR * FACTOR_AVANCE_TEXTURA_CADENA * 4096f;
    }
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

  public void SetAperturaTapa(float fAngle) {
    m_fAperturaTapa = fAngle;
  }

  public void SetSuspensionRuedaL(uint nRueda, float fAltura) {
    m_afSuspensionRuedas[(int)nRueda] = fAltura;
  }

  public void SetSuspensionRuedaR(uint nRueda, float fAltura) {
    m_afSuspensionRuedas[R_R + (int)nRueda] = fAltura;
  }

  public void SetSuspension(float inc, float torcida) {
    m_fSuspInclinacion = inc;
    m_fSuspTorcida = torcida;
  }

  public void SetPlataforma(float h) {
    m_fPlataforma = h;
  }

  /// <summary>
  /// Changes only the fields its role needs and leaves the rest of aRotation and aTranslation as
  /// passed in. Stored radians are scaled by 57.29578 (180/π) for Quaternion.Euler, which expects
  /// degrees.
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
    } else if (aJoint == m_anJointTapa[0]) {
      // The two tapa joints mirror each other. Since π × 57.29578 = 180, an opening of 0.5 gives
      // −90 degrees about X here and +90 on the second joint.
      aRotation = Quaternion.Euler((0f - m_fAperturaTapa) * 3.1415927f * 57.29578f, 0f, 0f);
    } else if (aJoint == m_anJointTapa[1]) {
      aRotation = Quaternion.Euler(m_fAperturaTapa * 3.1415927f * 57.29578f, 0f, 0f);
    } else if (aJoint == m_anJointTractoras[T_FL] || aJoint == m_anJointTractoras[T_RL]) {
      // FACTOR_AVANCE_TRACTORA turns the advance into radians of Y rotation, which is then
      // negated. An advance of 10 gives about −46 degrees on both left tractora joints.
      aRotation = Quaternion.Euler(0f, (0f - m_fAvanceCadenaL) * FACTOR_AVANCE_TRACTORA * 57.29578f, 0f);
    } else if (aJoint == m_anJointTractoras[T_FR] || aJoint == m_anJointTractoras[T_RR]) {
      aRotation = Quaternion.Euler(0f, (0f - m_fAvanceCadenaR) * FACTOR_AVANCE_TRACTORA * 57.29578f, 0f);
    } else {
      // Unclaimed ids fall through to the wheel search, which changes only the Z translation. An
      // id that matches no wheel leaves both outputs as given.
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
