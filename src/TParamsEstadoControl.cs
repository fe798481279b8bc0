/// <summary>
/// What a HUD control shows (TEstadoControl.Parametros), one group of fields for each kind of
/// control that TEstadoControl's setters fill and ControlTerminal reads.
/// </summary>
public struct TParamsEstadoControl
{
	public struct TItem
	{
		public bool bIluminado;
		public bool bBloqueado;
		public int iSec;
		public int iNum;
		public bool bNumRojo;
		public TJVKey JVKey;
	}

	public struct TCara
	{
		public bool bIluminado;
		public bool bVivo;
		public int iPorcentajeVida;
		public IdAliado.Val iIdAliado;
		public int iAspectoFacial;
	}

	public struct TBalas
	{
		public int iNumBalas;
	}

	public struct TCaraSeleccionada
	{
		public IdElem.Val IdElemCaraSeleccionada;
	}

	public struct TBarra
	{
		public int iPorcentaje;
	}

	/// <summary>
	/// Three parallel bars (oxygen, effort, resistance), each with its own availability flag,
	/// percentage and weight, plus one flag for the main interface group.
	/// </summary>
	public struct TTriBarras
	{
		public bool bGrupoPrincipalInterfazActivo;
		public bool bDisponibleOxigeno;
		public bool bDisponibleEsfuerzo;
		public bool bDisponibleResistencia;
		public int iPorcentajeOxigeno;
		public int iPorcentajeEsfuerzo;
		public int iPorcentajeResistencia;
		public int iPesoOxigeno;
		public int iPesoEsfuerzo;
		public int iPesoResistencia;
	}

	/// <summary>
	/// The time is split into minutes, seconds and tenths; bMuestraMins is a separate flag that
	/// these fields do not derive from iMinutos.
	/// </summary>
	public struct TContador
	{
		public int iMinutos;
		public int iSegundos;
		public int iDecimas;
		public bool bMuestraMins;
	}

	/// <summary>
	/// Each group is a struct held by value, so copying a TParamsEstadoControl copies every group,
	/// and a group that is never set reads as zeros and false.
	/// </summary>
	public TItem Item;
	public TCara Cara;
	public TBalas Balas;
	public TCaraSeleccionada CaraSeleccionada;
	public TBarra Barra;
	public TTriBarras TriBarras;
	public TContador Contador;
}
