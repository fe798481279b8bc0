// The player commando's behaviour (CComporUsuario) on a bare commando: a world with no map (the load's
// first step), the path tool registry, a commando that walks and is arrested.
using Xunit;

public class ComporUsuarioTests
{
	/// <summary>
	/// Sets up a fresh global world and path manager on each call, after the game's one-time start,
	/// and asserts that every init and attach step returns 0.
	/// </summary>
	static CComporUsuario Commando(CBicho bicho)
	{
		GameStart.Ensure();
		Globals.g_pMundo = new CMundo();
		Globals.g_pMundo.InitPreLoad(null, null, "");
		PathManager.PM_Init(8);
		// The inline script gives the behaviour the two actions these tests reach.
		CInfoCMsb info = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer("[ .ACCIONES ( ( AUGoTo [ ] ) ( AUDetenido [ ] ) ) ]"));
		CComporUsuario compor = new CComporUsuario();
		Assert.Equal(0, compor.Init(info.GetMsb()));
		Assert.Equal(0, bicho.Init("COMANDO", "ALIADO", null, null));
		Globals.g_pMundo.MeteBichoEnMundo(bicho);
		Assert.Equal(0, compor.Attach(bicho));
		return compor;
	}

	[Fact]
	public void ALoadedCommandoReadsItsWholeRecordAndKeepsItsActions()
	{
		CBicho bicho = new CBicho();
		CComporUsuario compor = Commando(bicho);
		ISavRW w = new SavW("COMANDO.SAV");
		CCompor.sav_registro(w, compor);
		// A sentinel after the record: reading it back right after the record shows the read took
		// exactly what was written.
		w.savType(12345);
		w.End();
		// Cleared so only the read can restore it; oxygen 100 then comes from the record.
		bicho.SetInfoAliado(null);

		ISavRW r = new SavR("COMANDO.SAV");
		CComporUsuario leido = (CComporUsuario)CCompor.sav_registro(r, null);
		Assert.Equal(12345, r.savType(0));
		r.End();
		Assert.NotNull(bicho.GetInfoAliado());
		Assert.Equal(100f, bicho.GetInfoAliado().nOxigeno);
		// A detention message switching to the detained action shows the loaded behaviour kept its
		// actions.
		leido.RecibeMensaje((int)TMensaje.MSG_PATRULLA_ESTAS_DETENIDO, new CEntePatrulla());
		Assert.Equal(IdAU.Val.ID_AU_DETENIDO, leido.GetActiveAUScript().GetId());
	}

	[Fact]
	public void AHitOnAnIdleCommandoGoesToDeathAloneNotToEachIdleAction()
	{
		CBicho bicho = new CBicho();
		CComporUsuario compor = Commando(bicho);
		CImpacto impacto = new CImpacto();
		impacto.Set(CImpacto.TTipoImpacto.RIFLE);
		compor.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, new TMsgImpacto { pImpacto = impacto });
		Assert.True(bicho.EstaMuertoOMuriendo());
	}
}
