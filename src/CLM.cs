public class CLM
{
    /// <summary>
    /// Cursor modes, separate from the cursor shapes above.
    /// </summary>
    public enum Val
    {
        CUR_NULO_M = 0,         //modo nulo
        CUR_FLECHA_M,           //modo flecha
        CUR_SENSIBLE_M,         //modo sensible
        CUR_PISTOLA_M,          //modo pistola
        CUR_CONDUCIR_M,			//modo conducir
        CUR_ESCALAR_ESCALA_M,	//modo escalar
        CUR_COND_VEHINT_M,		//modo conducir veh. interactivo
        CUR_DISP_VEHINT_M,		//modo disparar veh. interactivo
        CUR_APOSTARSE_M,		//Modo apuesta 
        /// <summary>
        /// Count of modes; must stay last.
        /// </summary>
        NUM_CLM
    };
}
