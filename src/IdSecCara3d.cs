/// <summary>
/// Numbers the face sequence kinds from 0 to 11; the getters accept only values strictly between
/// IDSEC_PRIMERO and IDSEC_ULTIMO.
/// </summary>
public class IdSecCara3d 
{
   public enum Val 
    { 
        IDSEC_PRIMERO = 0					,
        IDSEC_QUIETO     					,
        IDSEC_INQUIETO   					,
        IDSEC_HABLAR     					,
        IDSEC_AFIRMACION 					,
        IDSEC_ESFUERZO   					,
        IDSEC_HERIDO     					,
        IDSEC_NEGACION   					,
		IDSEC_SIGILO					  	,
		IDSEC_CALAVERA_QUIETO				,
		IDSEC_CALAVERA_INQUIETO				,
		IDSEC_ULTIMO    
    }
}
