//-------------------------------------------------------
public enum TTipoVehiculo
{
	/// <summary>
	/// Sixteen values from 0 to 15 and no count member; TV_WILLIS is the default.
	/// </summary>
	TV_WILLIS,
	TV_KUBEL,
	TV_SCOUT,
	TV_CAMION,
	TV_CAMION_JAPO,
	TV_CAMION_ROTO,
	TV_TANQUE,
	TV_ZODIAC,
	TV_CANION_ESTATICO,
	TV_CANION_ESTATICO_LIGERO,
	TV_CANION_ESTATICO_ANTIAEREO,
	TV_AMETRALLADORA_ESTATICA,
	TV_PATRULLERA,
	TV_BARCAZA,
	TV_LANCHA_MOTORA,
	/// <summary>
	/// Added last as 15, so it is not next to the other static cannons at 8 to 10.
	/// </summary>
	TV_CANION_ESTATICO_ANTIAEREO_SUBMARINO
};
//-------------------------------------------------------
