/*
 * Poses a model with a suspension root and a rotating turret. SetSuspension and SetPlataforma
 * store pitch, twist and height for the root, and SetGiroTorreta stores the turret angle.
 * HayFiltroJoint tells whether a joint has a non-zero value, and GetUnityJointModifier writes the
 * matching rotation and translation. No material filtering is done.
 */
using UnityEngine;

//Clase que se usa para modificar los joints de la animación y obtener la deformación solicitada (suspensión)

/////////////////////////////// CFiltroPatrullera  ///////////////////////////////
public class CFiltroPatrullera : CFiltroInfoRotacional
{

    //************************************   variables   ************************************ 
    private float m_fGiroTorreta;
    private float m_fSuspInclinacion;
    private float m_fSuspTorcida;
    private float m_fPlataforma;
    private uint m_nJointRaiz;
    private uint m_nJointTorreta;
    private uint m_nJointFogonazo1;
    private uint m_nJointFogonazo2;

    //************************************   constructores   ************************************ 
    //----------------------------------------------------------
    public CFiltroPatrullera()
    {
        m_fGiroTorreta = 0;
        m_fSuspInclinacion = 0;
        m_fSuspTorcida = 0;
        m_fPlataforma = 0;
        // The default layout is root 0, turret 1, and 2 and 3 for the two Fogonazo joints, and the
        // setters can change each one.
        m_nJointRaiz = 0;
        m_nJointTorreta = 1;
        m_nJointFogonazo1 = 2;
        m_nJointFogonazo2 = 3;
    }

    //************************************   métodos   ************************************ 

    //-----------------------------------------
    // mutadores que son interfaz participando de la misma clase.
    public void SetJointRaiz(uint nJoint) { m_nJointRaiz = nJoint; }
    public void SetJointTorreta(uint nJoint) { m_nJointTorreta = nJoint; }
    public void SetJointFogonazo1(uint nJoint) { m_nJointFogonazo1 = nJoint; }
    public void SetJointFogonazo2(uint nJoint) { m_nJointFogonazo2 = nJoint; }

    //-----------------------------------------
    public override bool HayFiltroJoint(uint uJoint)
    {
        // The root is tested first, so if the root and turret share an index, the suspension
        // values decide.
        if (uJoint == m_nJointRaiz)
        {
            return m_fSuspInclinacion != 0 || m_fSuspTorcida != 0 || m_fPlataforma != 0;
        }
        else if (uJoint == m_nJointTorreta)
        {
            return m_fGiroTorreta != 0;
        }
        return false;
    }

    //-----------------------------------------
    public override bool HayFiltroMaterial(uint uMat) { return false; }

    //-----------------------------------------
    public override bool HayAlgunFiltroMaterial() { return false; }

    //------------------------------------------------------------
    // mutadores de requisitos para el filtro
    //------------------------------------------------------------

    public void SetGiroTorreta(float fAngle) { m_fGiroTorreta = fAngle; }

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
            aRotation = Quaternion.Euler(m_fSuspTorcida * Mathf.Rad2Deg, m_fSuspInclinacion * Mathf.Rad2Deg, 0);
            // Height is written into Z, replacing the incoming value, while twist goes on X and
            // pitch on Y; for example, a pitch of 0.1 rad gives about 5.73 degrees.
            aTranslation.z = m_fPlataforma;
        }

        else if (aJoint == m_nJointTorreta)
        {
            // The turret angle is negated on Z, the rotation is replaced, and translation is left
            // as received.
            aRotation = Quaternion.Euler(0, 0, -m_fGiroTorreta * Mathf.Rad2Deg);
        }

        // The result is false on every path in this class.
        return false;
    }

}
