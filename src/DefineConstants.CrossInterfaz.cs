internal static partial class DefineConstants
{
	/// <summary>
	/// Weights rise from world view 100 and its dramatic form 105 through interface 200, batch
	/// console 250 and inventory 300, with the scenario shortcut far above at 20000.
	/// </summary>
	public const int PESOVVISORMUNDO = 100;

	public const int PESOVVISORMUNDODRAMATICA = 105;

	public const int PESOVINTERFAZ = 200;

	public const int PESOVCONSOLABATCH = 250;

	public const int PESOVINVENTARIO = 300;

	public const int PESOATAJOESCENARIOS = 20000;

	/// <summary>
	/// Same-creature timer bounds: 25 minimum, 100 maximum.
	/// </summary>
	public const int TIMERMAXMISMOBICHO = 100;

	public const int TIMERMINMISMOBICHO = 25;

	public const float ZOOMLIMITEDMAXIMOVISOR2D = 4f;

	public const float ZOOMLIMITEDMINIMOVISOR2D = 0.001f;

	public const float ZOOMLIMITEDMAXIMOVISOR3D = 4f;

	public const double MARGENERRORRAMPAS = 0.99;
}
