/*
 * Reads x, y, z and a scenario name from the first four entries of pMsb, maps the name to a
 * scenario id, and finds the 3D sector at that point in that scenario's map.
 */
using UnityEngine;
public static class InitFunciones
{
	public static int Init_Sector_Limpia(CMsb pMsb, ref TSector ppSector)
	{
		int r = 0;

		TSector t_pSector = null;

		if ( r == 0 )
		{
			// Cargar datos
			float x = pMsb.GetByIndex( 0 ).GetFloat();
			float y = pMsb.GetByIndex( 1 ).GetFloat();
			float z = pMsb.GetByIndex( 2 ).GetFloat();
			string szEscenario = pMsb.GetByIndex( 3 ).GetStr();

			// Buscamos el id del Nuevo Escenario
			int iIdEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName( szEscenario );

			if ( iIdEscenario == -1 )
			{
				r = 1;
			}

			if ( r == 0 )
			{
				t_pSector = Globals.g_pMundo.GetMundoSectores().GetMapa( iIdEscenario ).FindSector3D( x, y, z );
			}
		}

		// ppSector is always overwritten: it is null with r = 1 when the name lookup returns -1,
		// otherwise it holds FindSector3D's result with r = 0.
		ppSector = t_pSector;

		return r;
	} // int Init_Sector_Limpia
}
