/// <summary>
/// Creature data flags as the crowd ally's script names them. FLAG_ESMISION_BASE_ARMABLE is a
/// special-mission flag (CBicho.GetFlagsEspecialMision) that lets a script ally be recruited: a
/// crowd ally that starts without a weapon and can be armed,
/// CBicho.TFlagsEspecialesMision.FL_ESP_ALIADO_CHUSMA_DESARMADO.
/// </summary>
public class CGameData
{
	public class Data
	{
		public class CBicho
		{
			public enum FBichoFlags : uint
			{
				FLAG_ESMISION_BASE_ARMABLE = global::CBicho.TFlagsEspecialesMision.FL_ESP_ALIADO_CHUSMA_DESARMADO
			}
		}
	}
}
