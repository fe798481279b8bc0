/*
 * Creates 3D animation controllers by name. The name is appended directly to the stored 3D path
 * with no separator added, the ABI entry is looked up and wrapped in new animation data, and that
 * data is handed to a fresh controller's Init. A new data object is built on every call.
 */
using UnityEngine;

public class CGestorDatosAnimacion
{
    string m_3dAnimsPath;
    public int Init(string pszPathAnimacionSprite, string pszPathAnimacion3d)
    {
        m_3dAnimsPath = pszPathAnimacion3d;

        return 0;
    }

    public bool IsOk()
    {
        return true;
    }

    public CControladorAnimacion3d CreaControladorAnimacion3d(string pszNombreAnimacion)
    {
        CDatosAnimacion3d pDatosAnimacion3d = PrecargaAnimacion3d(pszNombreAnimacion);
        if (pDatosAnimacion3d != null)
        {
            CControladorAnimacion3d pControladorAnimacion3d = new CControladorAnimacion3d();
            pControladorAnimacion3d.Init(pDatosAnimacion3d);
            return pControladorAnimacion3d;
        }

        return null;
    }
	
	public CDatosAnimacion3d PrecargaAnimacion3d(string pszNombreAnimacion, bool bCreaNormales = false)
	{
		return new CDatosAnimacion3d(GameToUnity.GetAbiEntry(m_3dAnimsPath + pszNombreAnimacion));
	}

}
