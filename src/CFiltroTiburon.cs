/*
 * Stores pitch and twist angles for a root joint and four further joints and converts them into
 * Unity rotations on request. The constructor leaves every joint id at 0, so the SetJoint methods
 * must run before use: until then every check matches the root first. HayFiltroJoint reports a
 * joint as affected when any of its angles is nonzero. No material is ever affected.
 */
using UnityEngine;

public class CFiltroTiburon : CFiltroInfoRotacional {
  private float m_fInclinacion;

  private float m_fTorsionCabeza;

  private float m_fTorsionDorsal;

  private float m_fTorsionAntecola;

  private float m_fTorsionCola;

  private float m_fInclinacionCabeza;

  private float m_fInclinacionDorsal;

  private float m_fInclinacionAntecola;

  private float m_fInclinacionCola;

  private uint m_nJointRaiz;

  private uint m_nJointCabeza;

  private uint m_nJointDorsal;

  private uint m_nJointAntecola;

  private uint m_nJointCola;

  public CFiltroTiburon() {
    m_fInclinacion = 0f;
    m_fTorsionCabeza = 0f;
    m_fTorsionDorsal = 0f;
    m_fTorsionAntecola = 0f;
    m_fTorsionCola = 0f;
    m_fInclinacionCabeza = 0f;
    m_fInclinacionDorsal = 0f;
    m_fInclinacionAntecola = 0f;
    m_fInclinacionCola = 0f;
  }

  public void SetJointRaiz(uint nJoint) {
    m_nJointRaiz = nJoint;
  }

  public void SetJointCabeza(uint nJoint) {
    m_nJointCabeza = nJoint;
  }

  public void SetJointDorsal(uint nJoint) {
    m_nJointDorsal = nJoint;
  }

  public void SetJointAntecola(uint nJoint) {
    m_nJointAntecola = nJoint;
  }

  public void SetJointCola(uint nJoint) {
    m_nJointCola = nJoint;
  }

  /// <summary>
  /// Checks raiz, cabeza, dorsal, antecola and cola in that order and reports only the first match.
  /// </summary>
  public override bool HayFiltroJoint(uint uJoint) {
    bool result = false;
    if (uJoint == m_nJointRaiz) {
      result = m_fInclinacion != 0f;
    } else if (uJoint == m_nJointCabeza) {
      result = m_fTorsionCabeza != 0f || m_fInclinacionCabeza != 0f;
    } else if (uJoint == m_nJointDorsal) {
      result = m_fTorsionDorsal != 0f || m_fInclinacionDorsal != 0f;
    } else if (uJoint == m_nJointAntecola) {
      result = m_fTorsionAntecola != 0f || m_fInclinacionAntecola != 0f;
    } else if (uJoint == m_nJointCola) {
      result = m_fTorsionCola != 0f || m_fInclinacionCola != 0f;
    }
    return result;
  }

  public override bool HayFiltroMaterial(uint uMat) {
    return false;
  }

  public override bool HayAlgunFiltroMaterial() {
    return false;
  }

  public void SetInclinacion(float fAngle) {
    m_fInclinacion = fAngle;
  }

  /// <summary>
  /// Twist angles become Z rotations in GetUnityJointModifier.
  /// </summary>
  public void SetTorsion(float fCabeza, float fDorsal, float fAntecola, float fCola) {
    m_fTorsionCabeza = fCabeza;
    m_fTorsionDorsal = fDorsal;
    m_fTorsionAntecola = fAntecola;
    m_fTorsionCola = fCola;
  }

  /// <summary>
  /// This overload sets the per-joint Y angles, while the one-argument SetInclinacion sets only the
  /// root.
  /// </summary>
  public void SetInclinacion(float fCabeza, float fDorsal, float fAntecola, float fCola) {
    m_fInclinacionCabeza = fCabeza;
    m_fInclinacionDorsal = fDorsal;
    m_fInclinacionAntecola = fAntecola;
    m_fInclinacionCola = fCola;
  }

  /// <summary>
  /// Radians are scaled by 57.29578 for Quaternion.Euler. Each joint takes Y from its inclinación
  /// value and Z from its torsión value, and X stays zero. Translation is never written, and an
  /// unmatched id leaves aRotation as passed in.
  /// </summary>
  public override bool GetUnityJointModifier(int aJoint, ref Quaternion aRotation, ref Vector3 aTranslation) {
    if (aJoint == m_nJointRaiz) {
      aRotation = Quaternion.Euler(0f, m_fInclinacion * 57.29578f, 0f);
    } else if (aJoint == m_nJointCabeza) {
      aRotation = Quaternion.Euler(0f, m_fInclinacionCabeza * 57.29578f, m_fTorsionCabeza * 57.29578f);
    } else if (aJoint == m_nJointDorsal) {
      aRotation = Quaternion.Euler(0f, m_fInclinacionDorsal * 57.29578f, m_fTorsionDorsal * 57.29578f);
    } else if (aJoint == m_nJointAntecola) {
      aRotation = Quaternion.Euler(0f, m_fInclinacionAntecola * 57.29578f, m_fTorsionAntecola * 57.29578f);
    } else if (aJoint == m_nJointCola) {
      aRotation = Quaternion.Euler(0f, m_fInclinacionCola * 57.29578f, m_fTorsionCola * 57.29578f);
    }
    return false;
  }
}
