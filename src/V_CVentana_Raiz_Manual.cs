/*
 * Forwards commands raised by child windows to the global manual object, if one is set.
 */
using UnityEngine;
using UnityEngine.UI;
public class V_CVentana_Raiz_Manual : V_CVentana
{
	public override void OnCommand( V_CVentana pVentanaHijaNotificadora, uint nCommand, uint uParam )
	{
		// Commands are dropped without effect while no manual exists.
		if ( Globals.g_pManual != null )
		{
			Globals.g_pManual.OnCommand( pVentanaHijaNotificadora, nCommand, uParam );
		}
	}
}
