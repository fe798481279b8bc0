/*
 * Applies a suspension pose to one root joint. SetSuspension and SetPlataforma store pitch, twist
 * and height. HayFiltroJoint reports whether that joint currently has any non-zero value, and
 * GetUnityJointModifier turns the stored values into a rotation and a height offset for it. No
 * material filtering is done.
 */
using UnityEngine;

//Clase que se usa para modificar los joints de la animación y obtener la deformación solicitada (suspensión)

/////////////////////////////// CFiltroLanchaMotora  ///////////////////////////////
public class CFiltroLanchaMotora : CFiltroInfoRotacional
{
    //************************************   variables   ************************************ 
    private float m_fSuspInclinacion;
    private float m_fSuspTorcida;
    private float m_fPlataforma;
    private uint m_nJointRaiz;
    //************************************   constructores   ************************************ 
    //----------------------------------------------------------
    public CFiltroLanchaMotora()
    {
        m_fSuspInclinacion = m_fSuspTorcida = m_fPlataforma = 0;
        m_nJointRaiz = 0;
    }
    //************************************   métodos   ************************************ 

    //-----------------------------------------
    // mutadores que son interfaz participando de la misma clase.
    public void SetJointRaiz(uint nJoint) { m_nJointRaiz = nJoint; }

    //-----------------------------------------
    public override bool HayFiltroJoint(uint uJoint)
    {
        // Only the root joint is ever filtered, and only while at least one of the three values is
        // non-zero, so resetting all three to 0 switches the filter off.
        return uJoint == m_nJointRaiz && (m_fSuspInclinacion != 0 || m_fSuspTorcida != 0 || m_fPlataforma != 0);
    }

    //-----------------------------------------
    public override bool HayFiltroMaterial(uint uMat) { return false; }

    //-----------------------------------------
    public override bool HayAlgunFiltroMaterial() { return false; }

    //------------------------------------------------------------
    // Mutadores

    //-----------------------------------------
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
        if (aJoint == m_nJointRaiz)
        {
            // Angles are kept in radians and converted to degrees, with the twist negated on X and
            // the pitch on Y; for example, an inclination of 0.1 rad gives about 5.73 degrees. The
            // platform height is added to the incoming Z rather than replacing it.
            aRotation = Quaternion.Euler(-m_fSuspTorcida * Mathf.Rad2Deg, m_fSuspInclinacion * Mathf.Rad2Deg, 0);
            aTranslation.z += m_fPlataforma;
        }

        return false;
    }
}
