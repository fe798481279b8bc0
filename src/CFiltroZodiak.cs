/*
 * Applies suspension to a single root joint: twist about x, tilt about y and a platform offset
 * along z. HayFiltroJoint reports the root only when at least one value is nonzero, and no
 * materials are filtered.
 */
using UnityEngine;


public class CFiltroZodiak : CFiltroInfoRotacional
{
    float m_fSuspInclinacion;
    float m_fSuspTorcida;
    float m_fPlataforma;

    uint m_nJointRaiz;
    public CFiltroZodiak()
    {
        m_fSuspInclinacion = 0.0f;
        m_fSuspTorcida = 0.0f;
        m_fPlataforma = 0.0f;
        m_nJointRaiz = 0;
    }


    public void SetJointRaiz(uint nJoint)
    {
        m_nJointRaiz = nJoint;
    }
    /////////////////////////////////////////////////
    public override bool HayFiltroJoint(uint uJoint)
    {
        return (m_nJointRaiz == uJoint) && ((m_fSuspInclinacion != 0) || (m_fSuspTorcida != 0) || (m_fPlataforma != 0));
    }

    public override bool HayFiltroMaterial(uint uMat)
    {
        return false;
    }
    public override bool HayAlgunFiltroMaterial()
    {
        return false;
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
        if (aJoint == m_nJointRaiz)
        {
            // Inputs are radians converted to degrees; the root defaults to joint 0.
            aRotation = Quaternion.Euler(m_fSuspTorcida * Mathf.Rad2Deg, m_fSuspInclinacion * Mathf.Rad2Deg, 0);
            aTranslation.z = m_fPlataforma;
        }

        return false;
    }//End callback
}
