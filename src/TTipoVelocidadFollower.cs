//-------------------------------------------------------
//-------------------------------------------------------
public enum TTipoVelocidadFollower
{
	/// <summary>
	/// Values run from 0 to 7 in order; TVF_ANDAR is 0 and so the default.
	/// </summary>
	TVF_ANDAR,
	TVF_CORRER,
	TVF_ARRASTRARSE,

	TVF_NADAR,
	TVF_NADAR_RAPIDO,
	TVF_BUCEAR,
	TVF_BUCEAR_RAPIDO,

    /// <summary>
    /// The last member is 7, and no count member follows.
    /// </summary>
    TVF_TREPAR
};

//-------------------------------------------------------
