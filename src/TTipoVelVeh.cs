//-------------------------------------------------------
public enum TTipoVelVeh
{
	/// <summary>
	/// Three speed levels from 0 to 2, with VEL_NORMAL as the default.
	/// </summary>
	VEL_NORMAL,
	VEL_TURBO,
	VEL_SUPER_TURBO
};

//-------------------------------------------------------
