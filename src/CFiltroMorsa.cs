/*
 * Poses a jointed body made of a root, chest, neck and four tail joints. The setters bind each
 * role to a joint index and store an angle for it, HayFiltroJoint tells whether a given joint has
 * a non-zero angle, and GetUnityJointModifier rotates that joint. The root only turns on Y, while
 * every other role twists on Z. The constructor does not set the joint indices, so they all start
 * at 0 and every role matches joint 0 until the joint setters are called.
 */
using UnityEngine;

//Clase que se usa para modificar los joints de la animación y obtener la deformación solicitada (suspensión)

/////////////////////////////// CFiltroMorsa  ///////////////////////////////
public class CFiltroMorsa : CFiltroInfoRotacional
{
    //************************************   variables   ************************************ 
    private float m_fInclinacion;
    private float m_fTorsionPecho;
    private float m_fTorsionCuello;
    private float m_fTorsionCola1;
    private float m_fTorsionCola2;
    private float m_fTorsionCola3;
    private float m_fTorsionCola4;

    /// <summary>
    /// Joint indices default to 0, and when several roles share an index, the first branch that
    /// matches in each method decides which angle applies.
    /// </summary>
    private uint m_nJointRaiz;
    private uint m_nJointCola1;
    private uint m_nJointCola2;
    private uint m_nJointCola3;
    private uint m_nJointCola4;
    private uint m_nJointPecho;
    private uint m_nJointCuello;

    //************************************   constructores   ************************************ 
    //----------------------------------------------------------
    public CFiltroMorsa()
    {
        m_fInclinacion = 0;
        m_fTorsionPecho = 0;
        m_fTorsionCuello = 0;
        m_fTorsionCola1 = 0;
        m_fTorsionCola2 = 0;
        m_fTorsionCola3 = 0;
        m_fTorsionCola4 = 0;
    }
    //************************************   métodos   ************************************ 

    //-----------------------------------------
    // mutadores que son interfaz participando de la misma clase.
    public void SetJointRaiz(uint nJoint) { m_nJointRaiz = nJoint; }
    public void SetJointCola1(uint nJoint) { m_nJointCola1 = nJoint; }
    public void SetJointCola2(uint nJoint) { m_nJointCola2 = nJoint; }
    public void SetJointCola3(uint nJoint) { m_nJointCola3 = nJoint; }
    public void SetJointCola4(uint nJoint) { m_nJointCola4 = nJoint; }
    public void SetJointPecho(uint nJoint) { m_nJointPecho = nJoint; }
    public void SetJointCuello(uint nJoint) { m_nJointCuello = nJoint; }

    //-----------------------------------------
    public override bool HayFiltroJoint(uint uJoint)
    {
        // Each joint is compared against the roles in turn and takes only the angle of the first
        // role it matches, so a joint bound to no role reports false.
        bool bHay = false;

        if (uJoint == m_nJointRaiz)
        {
            bHay = m_fInclinacion != 0;
        }
        else if (uJoint == m_nJointPecho)
        {
            bHay = m_fTorsionPecho != 0;
        }
        else if (uJoint == m_nJointCuello)
        {
            bHay = m_fTorsionCuello != 0;
        }
        else if (uJoint == m_nJointCola1)
        {
            bHay = m_fTorsionCola1 != 0;
        }
        else if (uJoint == m_nJointCola2)
        {
            bHay = m_fTorsionCola2 != 0;
        }
        else if (uJoint == m_nJointCola3)
        {
            bHay = m_fTorsionCola3 != 0;
        }
        else if (uJoint == m_nJointCola4)
        {
            bHay = m_fTorsionCola4 != 0;
        }
        return bHay;
    }

    //-----------------------------------------
    public override bool HayFiltroMaterial(uint uMat) { return false; }

    //-----------------------------------------
    public override bool HayAlgunFiltroMaterial() { return false; }

    //------------------------------------------------------------
    // mutadores de requisitos para el filtro
    //------------------------------------------------------------

    public void SetInclinacion(float fAngle) { m_fInclinacion = fAngle; }

    /// <summary>
    /// Angles are expected in radians, since GetUnityJointModifier converts them with Rad2Deg, and
    /// passing all zeros turns off every twist filter.
    /// </summary>
    public void SetTorsion(float fPecho, float fCuello, float fCola1, float fCola2, float fCola3, float fCola4)
    {
        m_fTorsionPecho = fPecho;
        m_fTorsionCuello = fCuello;
        m_fTorsionCola1 = fCola1;
        m_fTorsionCola2 = fCola2;
        m_fTorsionCola3 = fCola3;
        m_fTorsionCola4 = fCola4;
    }

    //-----------------------------------------

    //-----------------------------------------
    public override bool GetUnityJointModifier(int aJoint, ref  Quaternion aRotation, ref Vector3 aTranslation)
    {
        // The rotation is replaced rather than combined with the incoming value, translation is
        // left as received, and a joint bound to no role is left untouched.
        if (aJoint == m_nJointRaiz)
        {
            aRotation = Quaternion.Euler(0, m_fInclinacion * Mathf.Rad2Deg, 0);
        }
        else if (aJoint == m_nJointCuello)
        {
            // Twists go on the Z axis; for example, a neck twist of 0.5 rad becomes Euler(0, 0,
            // about 28.65 degrees).
            aRotation = Quaternion.Euler(0, 0, m_fTorsionCuello * Mathf.Rad2Deg);
        }
        else if (aJoint == m_nJointPecho)
        {
            aRotation = Quaternion.Euler(0, 0, m_fTorsionPecho * Mathf.Rad2Deg);
        }
        else if (aJoint == m_nJointCola1)
        {
            aRotation = Quaternion.Euler(0, 0, m_fTorsionCola1 * Mathf.Rad2Deg);
        }
        else if (aJoint == m_nJointCola2)
        {
            aRotation = Quaternion.Euler(0, 0, m_fTorsionCola2 * Mathf.Rad2Deg);
        }
        else if (aJoint == m_nJointCola3)
        {
            aRotation = Quaternion.Euler(0, 0, m_fTorsionCola3 * Mathf.Rad2Deg);
        }
        else if (aJoint == m_nJointCola4)
        {
            aRotation = Quaternion.Euler(0, 0, m_fTorsionCola4 * Mathf.Rad2Deg);
        }

        // The result is false on every path in this class.
        return false;
    }

}
