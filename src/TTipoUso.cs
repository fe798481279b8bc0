public enum TTipoUso {
	/// <summary>
	/// Values are implicit and follow declaration order.
	/// </summary>
	USO_VEHICULO,
	USO_ARMA_ESTATICA,
	USO_APROXIMAR,
	USO_FORZAR_PUERTA,
	USO_FORZAR_CAJA_FUERTE,
	USO_DEGOLLAR,
	USO_GOLPEAR,
	USO_COGER,
	/// <summary>
	/// The window-jump members differ only in what the character lands on or grabs; each one is its
	/// own value.
	/// </summary>
	USO_SALTAR_POR_VENTANA,		//  bajar saltando por la ventana
	USO_SALTAR_POR_VENTANA_A_CANALON,//  salta por la ventana hacia el canalon y prepara el salto
	USO_SALTAR_POR_VENTANA_A_CABLE,	//  salta por la ventana y se agarra a la cuerda prepara el salto
	USO_SALTAR_POR_VENTANA_A_ESCALA,//  prepara para el salto (escala desenrollada)
	USO_SALTAR_POR_VENTANA_A_GANCHO,//  salta y se cuelga del gancho
	USO_DESENROLLAR_ESCALA_POR_VENTANA,// para tirar una escala por la ventana (en arquitectura g :)
	USO_COLGAR_GANCHO_DE_VENTANA,// para tirar un gancho por la ventana unido a una cuerda
	/// <summary>
	/// NUM_TIPOS_USO counts the use types (15) and must stay last.
	/// </summary>
	NUM_TIPOS_USO
};
