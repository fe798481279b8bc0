/*
 * Enumerations for the message system: how an event is to be handled, the predefined
 * end-of-mission message codes, their priority levels and the outcome kinds.
 */
using System;

// Enumerados para el sistema de mensajes

public enum EAccionEv
{
	/// <summary>
	/// As zero, this is the default value of the enum, so an unassigned field starts out as not yet
	/// evaluated.
	/// </summary>
	AEV_SIN_EVALUAR = 0,
	AEV_ATENDER,
	AEV_IGNORAR,
}

//____________________________________________________________________________________________________//

public enum EMsgFM:uint
{
	MFM_HUIDA_PERO_OBJETIVOS_NO_CONSEGUIDOS=0,	
	MFM_TODO_CONSEGUIDO_PERO_VIPS_OLVIDADOS,		// 1
	MFM_UN_VIP_MUERTO,								// 2
	MFM_TODOS_VIPS_MUERTOS,							// 3
	MFM_TODO_CONSEGUIDO_PERO_VEHICULO_OLVIDADO,		//4
	MFM_TODO_CONSEGUIDO_PERO_ALGUN_MUERTO,			// 5
	MFM_VEHICULO_HUIDA_DESTRUIDO_CONTINUA,			// 6
	MFM_VEHICULO_HUIDA_DESTRUIDO_NO_CONTINUA,		// 7
	MFM_OBJETIVOS_ESPECIALES_ABORTADOS,				// 8	
	MFM_MISION_CONSEGUIDA,							//9
	MFM_VICTORIA,									// 10
	MFM_DERROTA,									// 11
	MFM_MISION_FRACASADA,							// 12
	/// <summary>
	/// Sits after the twelve numbered messages, so its value, 13, equals the count of predefined
	/// messages.
	/// </summary>
	MFM_CANT_MENSAJES_PREDEFINIDOS,					// 13

	/// <summary>
	/// Set to the largest uint, far outside the 0 to 13 range.
	/// </summary>
	MFM_INDEFINIDO=UInt32.MaxValue
};

public enum EPrioridadMFM
{
	BAJA=0,			
	MEDIA, 
	ALTA, 
	MAXIMA_A,
	MAXIMA_B, 
	MAXIMA_C,		
};

public enum ETipoMFM
{
	MISION_ABORTADA= 0,			
	CONTINUAR,			
	MISION_CONSEGUIDA,			
	MISION_FINALIZADA,
};
